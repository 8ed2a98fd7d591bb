using System.Collections.Generic;

namespace lanbenia.pnds.model.console
{
    /// <summary>
    /// The saved state of one device's console tab: its command history and its output.
    /// </summary>
    public class TabContent
    {
        /// <summary>The ID of the system (device) the tab belongs to.</summary>
        public string SystemID { get; set; }

        public List<string> Commands { get; set; } = new List<string>();

        public string Content { get; set; } = string.Empty;
    }
}
