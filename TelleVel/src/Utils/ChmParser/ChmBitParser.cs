using System.Linq;

namespace TelleVel.Utils.ChmParser
{
    /// <summary>
    /// Reads the description of one bit of an entry from the entry's help page: the row whose first cell is
    /// "Bit n" gives the description (second cell) and, where present, the labels of the set (third cell) and
    /// cleared (fourth cell) bit. Without such a row all three are empty.
    /// </summary>
    public class ChmBitParser
    {
        public ushort Index { get; set; }
        public byte SubIndex { get; set; }
        public int BitIndex { get; set; }

        public string BitDescription { get; private set; } = string.Empty;
        public string TrueBitLabel { get; private set; } = string.Empty;
        public string FalseBitLabel { get; private set; } = string.Empty;

        public void ParseCHM()
        {
            var cells = HelpPage.ReadRows(Index, SubIndex)
                .FirstOrDefault(c => c.Count >= 2 && HelpPage.IsBitRow(c[0], out var bit) && bit == BitIndex);

            BitDescription = cells?[1] ?? string.Empty;
            TrueBitLabel = cells?.Count > 2 ? cells[2] : string.Empty;
            FalseBitLabel = cells?.Count > 3 ? cells[3] : string.Empty;
        }
    }
}
