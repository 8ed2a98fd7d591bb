using System.IO;
using LanbeniaCodeEditor.Models;

namespace LanbeniaCodeEditor.ViewModel
{
    /// <summary>
    /// Carries out the editor's project commands.
    /// </summary>
    public class CommandsExecutor
    {
        /// <summary>
        /// Writes the files of the project into its folder, when it has one, and marks the project as
        /// unmodified.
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
        }
    }
}
