using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using lanbenia.pnds.core;
using Newtonsoft.Json;

namespace lanbenia.pnds.view.style.Themes
{
    /// <summary>
    /// A colour theme: a name and the colour code ("#AARRGGBB") of each reference brush, kept as {Name}.json in the
    /// theme folder. Applying a theme puts its brushes into the application's resources under the colour names.
    /// </summary>
    public class Theme
    {
        /// <summary>The name of the theme written when the theme folder holds none.</summary>
        private const string DefaultThemeName = "Default";

        /// <summary>The reference brushes and their colours in the default theme.</summary>
        internal static readonly IReadOnlyDictionary<string, string> DefaultColors = new Dictionary<string, string>
        {
            ["ReferencePrimaryBrush"] = "#FF0063B1",
            ["ReferenceHighlightBrush"] = "#FF00B7C3",
            ["ReferenceSuccessBrush"] = "#FF10893E",
            ["ReferenceWarningBrush"] = "#FFF7A800",
            ["ReferenceErrorBrush"] = "#FFD13438",
            ["ReferenceShadeBrush2"] = "#FFC8C8C8",
            ["ReferenceShadeBrush3"] = "#FF8A8A8A"
        };

        public string Name { get; set; }

        /// <summary>Colour code by brush name.</summary>
        public Dictionary<string, string> Colors { get; set; } = new Dictionary<string, string>();

        /// <summary>All themes in the theme folder, sorted by name; the default theme is written first when there is none.</summary>
        public static List<Theme> LoadThemes()
        {
            string folder = AppConfig.Paths.ThemeFolder;
            if (!Directory.EnumerateFiles(folder, "*.json").Any())
            {
                SaveTheme(new Theme { Name = DefaultThemeName, Colors = DefaultColors.ToDictionary(c => c.Key, c => c.Value) });
            }

            return Directory.GetFiles(folder, "*.json")
                .Select(f => JsonConvert.DeserializeObject<Theme>(File.ReadAllText(f)))
                .OrderBy(t => t.Name)
                .ToList();
        }

        /// <summary>Writes the theme, replacing the one of the same name.</summary>
        public static void SaveTheme(Theme theme) =>
            File.WriteAllText(FileOf(theme.Name), JsonConvert.SerializeObject(theme, Formatting.Indented));

        /// <summary>Writes and returns a new theme with the default colours and a name not yet used.</summary>
        public static Theme CreateTheme()
        {
            List<string> names = LoadThemes().Select(t => t.Name).ToList();
            string name = "New theme";
            for (int i = 2; names.Contains(name); i++)
            {
                name = "New theme " + i;
            }

            var theme = new Theme { Name = name, Colors = DefaultColors.ToDictionary(c => c.Key, c => c.Value) };
            SaveTheme(theme);
            return theme;
        }

        public static void DeleteTheme(string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                File.Delete(FileOf(name));
            }
        }

        /// <summary>Applies the saved theme of that name; false when there is none.</summary>
        public static bool ApplyTheme(string name)
        {
            Theme theme = LoadThemes().FirstOrDefault(t => t.Name == name);
            return theme != null && ApplyTheme(theme);
        }

        /// <summary>Puts the theme's brushes into the application's resources; false when no application runs.</summary>
        public static bool ApplyTheme(Theme theme)
        {
            if (Application.Current == null)
            {
                return false;
            }

            foreach (KeyValuePair<string, string> color in theme.Colors)
            {
                var brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(color.Value));
                brush.Freeze();
                Application.Current.Resources[color.Key] = brush;
            }

            return true;
        }

        private static string FileOf(string name) =>
            Path.Combine(AppConfig.Paths.ThemeFolder, Path.GetInvalidFileNameChars().Aggregate(name, (n, c) => n.Replace(c, '-')) + ".json");
    }
}
