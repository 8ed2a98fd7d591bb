using System.Collections.ObjectModel;
using System.Linq;
using TelleVel.Models.Helpers;

namespace TelleVel.Utils.ChmParser
{
    /// <summary>
    /// Reads the value table of an entry's help page: each row of two or more cells that does not describe a bit
    /// gives a value (first cell) and its meaning (second cell). A hexadecimal value written "0006h" becomes "0x0006".
    /// Values are read when first asked for if ParseCHM was not called.
    /// </summary>
    public class ChmListParser : IChmListParser
    {
        private ReadOnlyCollection<KeyValuePair> values;

        public ushort Index { get; set; }
        public byte SubIndex { get; set; }

        public ReadOnlyCollection<KeyValuePair> Values
        {
            get
            {
                if (values == null) ParseCHM();
                return values;
            }
        }

        public void ParseCHM()
        {
            values = HelpPage.ReadRows(Index, SubIndex)
                .Where(cells => cells.Count >= 2 && !HelpPage.IsBitRow(cells[0], out _))
                .Select(cells => new KeyValuePair(HelpPage.NormalizeValue(cells[0]), cells[1]))
                .ToList().AsReadOnly();
        }
    }
}
