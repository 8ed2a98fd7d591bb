/*
 * Tests the help page parsers on a page they find by index and subindex in a help folder under the
 * base directory; the constructor writes the page before each test and Dispose deletes it.
 */
using System;
using System.IO;
using System.Linq;
using TelleVel.Utils.ChmParser;
using Xunit;

namespace TelleVel.Tests
{
    /// <summary>
    /// The value lists and bit labels the monitoring and widget controls read from an entry's help page.
    /// </summary>
    public class HelpPageParserTests : IDisposable
    {
        private readonly string page = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "help", "od_3F01_02.html");

        public HelpPageParserTests()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(page));
            File.WriteAllText(page, "<html><body><table><tr><th>Value</th><th>Meaning</th></tr>"
                + "<tr><td>0006h</td><td>Shutdown</td></tr><tr><td>12</td><td>Quick &amp; stop</td></tr>"
                + "<tr><td>Bit 3</td><td><b>Fault</b></td><td>Fault</td><td>No fault</td></tr></table></body></html>");
        }

        public void Dispose() => File.Delete(page);

        [Fact]
        public void ValuesAndBitLabelsAreReadFromTheEntrysHelpPage()
        {
            var list = new ChmListParser { Index = 0x3F01, SubIndex = 2 };
            // Values are read without an explicit ParseCHM call; a value with the suffix h is
            // shown as 0x hex, the &amp; entity is decoded, and the bit row is not a value.
            Assert.Equal(new[] { "0x0006=Shutdown", "12=Quick & stop" }, list.Values.Select(v => v.Key + "=" + v.Value));

            var bit = new ChmBitParser { Index = 0x3F01, SubIndex = 2, BitIndex = 3 };
            bit.ParseCHM();
            // The bit row gives its description with markup removed, then the labels for set and
            // for clear.
            Assert.Equal(("Fault", "Fault", "No fault"), (bit.BitDescription, bit.TrueBitLabel, bit.FalseBitLabel));

            bit.BitIndex = 4;
            bit.ParseCHM();
            // The page has no row for bit 4, so the description is empty.
            Assert.Equal(string.Empty, bit.BitDescription);
        }

        [Fact]
        public void AnEntryWithoutHelpPageHasNoValues()
        {
            var list = new ChmListParser { Index = 0x3F01, SubIndex = 3 };
            list.ParseCHM();
            Assert.Empty(list.Values);
        }
    }
}
