using System;

namespace lanbenia.pnds.core
{
    /// <summary>
    /// The program's configuration.
    /// </summary>
    public static class AppConfig
    {
        /// <summary>The folders the program keeps its files in: the user's documents and application data.</summary>
        public static AppPaths Paths { get; set; } = new AppPaths(
            Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
    }
}
