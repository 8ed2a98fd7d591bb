namespace lanbenia.pnds.model.files
{
    /// <summary>
    /// A project file as listed among recent files and templates.
    /// </summary>
    public class NprjFile
    {
        /// <summary>Full path of the project file.</summary>
        public string FilePath { get; set; }

        /// <summary>Name of the project shown to the user.</summary>
        public string ProjectName { get; set; }
    }
}
