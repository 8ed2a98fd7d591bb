using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using CommunityToolkit.Mvvm.Messaging;
using lanbenia.pnds.core;
using lanbenia.pnds.model.files;
using Newtonsoft.Json;

namespace lanbenia.pnds.service.files
{
    /// <summary>
    /// Keeps the recently loaded project files and the chosen theme in RecentProjects.json in the settings folder.
    /// A project file enters the list once it has loaded (the project loader adds it).
    /// </summary>
    public class RecentProjectsManagementService
    {
        private const int MaxRecentFiles = 10;

        private readonly string _settingsFile;
        private readonly Settings _settings;

        public RecentProjectsManagementService()
        {
            _settingsFile = Path.Combine(AppConfig.Paths.SettingsFolder, "RecentProjects.json");
            _settings = File.Exists(_settingsFile)
                ? JsonConvert.DeserializeObject<Settings>(File.ReadAllText(_settingsFile)) ?? new Settings()
                : new Settings();
        }

        /// <summary>The name of the theme last chosen, or null.</summary>
        public string ThemeName => _settings.Theme;

        /// <summary>The recently loaded project files, the latest first.</summary>
        public ObservableCollection<NprjFile> GetRecentFiles() => new ObservableCollection<NprjFile>(_settings.RecentFiles);

        /// <summary>Remembers the theme the user chose.</summary>
        public void UpdateTheme(string themeName)
        {
            _settings.Theme = themeName;
            Save();
        }

        /// <summary>Puts the loaded project file at the top of the list.</summary>
        public void AddRecentFile(NprjFile file)
        {
            _settings.RecentFiles.RemoveAll(f => string.Equals(f.FilePath, file.FilePath, StringComparison.OrdinalIgnoreCase));
            _settings.RecentFiles.Insert(0, new NprjFile
            {
                FilePath = file.FilePath,
                ProjectName = file.ProjectName ?? Path.GetFileNameWithoutExtension(file.FilePath)
            });
            _settings.RecentFiles = _settings.RecentFiles.Take(MaxRecentFiles).ToList();
            Save();

            WeakReferenceMessenger.Default.Send(new RecentFilesChangedMessage(GetRecentFiles()));
        }

        private void Save() => File.WriteAllText(_settingsFile, JsonConvert.SerializeObject(_settings, Formatting.Indented));

        private class Settings
        {
            public string Theme { get; set; }

            public List<NprjFile> RecentFiles { get; set; } = new List<NprjFile>();
        }
    }
}
