using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace LanbeniaCodeEditor.Models
{
    /// <summary>
    /// A code project: its name, version and folder, and its files. The project itself is stored as
    /// JSON without the files; each file is stored beside it under its relative name.
    /// </summary>
    public class ProjectModel
    {
        public string Name { get; set; }

        public string Version { get; set; }

        public string Directory { get; set; }

        public int NameMaxLength { get; set; }

        public List<string> FilesRelativeNames { get; set; } = new List<string>();

        public bool IsModified { get; set; }

        [JsonIgnore]
        public ObservableCollection<FileModel> ProjectFiles { get; } = new ObservableCollection<FileModel>();

        /// <summary>
        /// Adds a file with its text, in the given subfolder of the project (none for the top folder).
        /// A file of the same relative name is replaced.
        /// </summary>
        public void AddFile(FileModel file, string subFolder, string content)
        {
            file.RelativeName = string.IsNullOrEmpty(subFolder) ? file.Name : Path.Combine(subFolder, file.Name);
            file.Content = content;
            var old = ProjectFiles.FirstOrDefault(f => f.RelativeName == file.RelativeName);
            if (old != null)
            {
                ProjectFiles.Remove(old);
            }
            ProjectFiles.Add(file);
            if (FilesRelativeNames == null)
            {
                FilesRelativeNames = new List<string>();
            }
            if (!FilesRelativeNames.Contains(file.RelativeName))
            {
                FilesRelativeNames.Add(file.RelativeName);
            }
        }

        public ProjectModel Clone()
        {
            var clone = new ProjectModel { Name = Name, Version = Version, Directory = Directory, NameMaxLength = NameMaxLength, IsModified = IsModified };
            foreach (var file in ProjectFiles)
            {
                clone.AddFile(new FileModel { Name = file.Name, Directory = file.Directory }, Path.GetDirectoryName(file.RelativeName), file.Content);
            }
            return clone;
        }
    }
}
