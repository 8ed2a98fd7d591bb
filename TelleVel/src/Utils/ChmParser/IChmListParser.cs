using System.Collections.ObjectModel;
using TelleVel.Models.Helpers;

namespace TelleVel.Utils.ChmParser
{
    /// <summary>
    /// Reads the list of values an object dictionary entry may take, with their meaning, from the entry's help page.
    /// </summary>
    public interface IChmListParser
    {
        ushort Index { get; set; }
        byte SubIndex { get; set; }

        /// <summary>The values (key) and their meaning (value); empty where the entry has no help page or list.</summary>
        ReadOnlyCollection<KeyValuePair> Values { get; }

        void ParseCHM();
    }
}
