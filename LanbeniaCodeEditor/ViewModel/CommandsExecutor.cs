using System;
using System.IO;
using LanbeniaCodeEditor.Models;

namespace LanbeniaCodeEditor.ViewModel
{
    /// <summary>
    /// Carries out the editor's project commands.
    /// </summary>
    public class CommandsExecutor
    {
        /// <summary>Raised after a project was stored, for the owner of the project to keep it.</summary>
        public event Action<ProjectModel> ProjectStored;

        /// <summary>
        /// Writes the files of the project into its folder, when it has one, marks the project as
        /// unmodified and tells the owner through <see cref="ProjectStored"/>.
        /// </summary>
        public void StoreProject(ProjectModel project)
        {
            if (!string.IsNullOrEmpty(project.Directory))
            {
                foreach (var file in project.ProjectFiles)
                {
                    string path = Path.Combine(project.Directory, file.RelativeName ?? file.Name);
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllText(path, file.Content);
                }
            }
            project.IsModified = false;
            ProjectStored?.Invoke(project);
        }
    }
}
