namespace lanbenia.pnds.service.help
{
    /// <summary>
    /// A help topic as shown: its id, caption, page address and, for an object dictionary topic, the entry it describes.
    /// </summary>
    public class HelpInfo
    {
        public string Topic { get; set; }

        public string Caption { get; set; }

        /// <summary>Absolute URI of the topic page.</summary>
        public string Address { get; set; }

        public ushort OdIndex { get; set; }

        public byte OdSubIndex { get; set; }
    }
}
