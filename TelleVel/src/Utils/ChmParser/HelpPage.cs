using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace TelleVel.Utils.ChmParser
{
    /// <summary>
    /// The help page of an object dictionary entry: help/od_{index:X4}_{subindex:X2}.html beside the program
    /// (the topic names of the help service), read as the text of its table rows.
    /// </summary>
    internal static class HelpPage
    {
        private static readonly Regex Row = new Regex("<tr[^>]*>(.*?)</tr>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex Cell = new Regex("<td[^>]*>(.*?)</td>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex Tag = new Regex("<[^>]+>");
        private static readonly Regex BitCell = new Regex(@"^bit\s*(\d+)$", RegexOptions.IgnoreCase);
        private static readonly Regex HexValue = new Regex("^([0-9A-Fa-f]+)h$");

        private static readonly string Folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "help");

        /// <summary>The cells of each data row (header rows have no td cells and are left out).</summary>
        internal static List<List<string>> ReadRows(ushort index, byte subIndex)
        {
            var page = Path.Combine(Folder, $"od_{index:X4}_{subIndex:X2}.html");
            if (!File.Exists(page)) return new List<List<string>>();

            return Row.Matches(File.ReadAllText(page)).Cast<Match>()
                .Select(row => Cell.Matches(row.Groups[1].Value).Cast<Match>()
                    .Select(cell => WebUtility.HtmlDecode(Tag.Replace(cell.Groups[1].Value, string.Empty)).Trim()).ToList())
                .Where(cells => cells.Count > 0)
                .ToList();
        }

        internal static bool IsBitRow(string firstCell, out int bit)
        {
            var match = BitCell.Match(firstCell);
            bit = match.Success ? int.Parse(match.Groups[1].Value) : -1;
            return match.Success;
        }

        internal static string NormalizeValue(string value)
        {
            var match = HexValue.Match(value);
            return match.Success ? "0x" + match.Groups[1].Value : value;
        }
    }
}
