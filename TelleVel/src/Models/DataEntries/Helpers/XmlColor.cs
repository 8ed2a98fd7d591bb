using System.Drawing;
using System.Xml.Serialization;

namespace TelleVel.Models.DataEntries.Helpers
{
    /// <summary>
    /// Stands for a System.Drawing.Color in XML (Color itself has no public settable members):
    /// written as its ARGB value in hex, read back from it or from a colour name.
    /// </summary>
    public class XmlColor
    {
        private Color color = Color.Black;

        public XmlColor()
        {
        }

        public XmlColor(Color color)
        {
            this.color = color;
        }

        [XmlText]
        public string Argb
        {
            get => color.ToArgb().ToString("X8");
            set
            {
                if (int.TryParse(value, System.Globalization.NumberStyles.HexNumber, null, out int argb))
                {
                    color = Color.FromArgb(argb);
                }
                else
                {
                    color = Color.FromName(value);
                }
            }
        }

        public static implicit operator Color(XmlColor xmlColor) => xmlColor?.color ?? Color.Empty;

        public static implicit operator XmlColor(Color color) => new XmlColor(color);
    }
}
