using System.IO;

namespace lanbenia.pnds.core
{
    /// <summary>
    /// The program's folders below a documents root and an application-data root; each is created when it is read and missing.
    /// </summary>
    public class AppPaths
    {
        private const string ProgramFolderName = "TelleVel";

        private readonly string _documentsFolder;
        private readonly string _appDataFolder;

        public AppPaths(string documentsRoot, string appDataRoot)
        {
            _documentsFolder = Path.Combine(documentsRoot, ProgramFolderName);
            _appDataFolder = Path.Combine(appDataRoot, ProgramFolderName);
        }

        /// <summary>Where the user's project files are kept (documents).</summary>
        public string ProjectFolder => Ensure(Path.Combine(_documentsFolder, "Projects"));

        /// <summary>Where the user's own project templates are kept (application data).</summary>
        public string TemplateFolder => Ensure(Path.Combine(_appDataFolder, "Templates"));

        /// <summary>Where the colour themes are kept (application data).</summary>
        public string ThemeFolder => Ensure(Path.Combine(_appDataFolder, "Themes"));

        /// <summary>Where the program's settings files are kept (application data).</summary>
        public string SettingsFolder => Ensure(_appDataFolder);

        private static string Ensure(string folder)
        {
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
