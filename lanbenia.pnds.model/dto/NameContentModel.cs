namespace lanbenia.pnds.model.dto
{
    /// <summary>
    /// A named piece of content, such as a file of a NanoJ project stored in the project.
    /// </summary>
    public class NameContentModel
    {
        public string Name { get; set; }

        public byte[] Content { get; set; }
    }
}
