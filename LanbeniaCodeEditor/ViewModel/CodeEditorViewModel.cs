using System.IO;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using LanbeniaCodeEditor.Models;

namespace LanbeniaCodeEditor.ViewModel
{
    /// <summary>
    /// The code editor: the open project, its files, and the text of the file being edited. The
    /// text is kept apart from the file until it is taken over by ProjectFilesRefreeshTextContent,
    /// which happens before the project is stored and when another file is selected.
    /// </summary>
    public class CodeEditorViewModel : ViewModelBase
    {
        private ProjectModel project;
        private FileModel selectedFile;
        private string text;
        private string newFileName;

        public CommandsExecutor CommandsExecutor { get; set; } = new CommandsExecutor();

        public ProjectModel Project
        {
            get => project;
            set
            {
                ProjectFilesRefreeshTextContent();
                project = value;
                RaisePropertyChanged(nameof(Project));
                SelectedFile = project?.ProjectFiles.FirstOrDefault();
            }
        }

        public FileModel SelectedFile
        {
            get => selectedFile;
            set
            {
                ProjectFilesRefreeshTextContent();
                selectedFile = value;
                text = selectedFile?.Content;
                RaisePropertyChanged(nameof(SelectedFile));
                RaisePropertyChanged(nameof(Text));
            }
        }

        /// <summary>The text being edited; a change marks the project as modified.</summary>
        public string Text
        {
            get => text;
            set
            {
                if (text != value && selectedFile != null)
                {
                    text = value;
                    project.IsModified = true;
                    RaisePropertyChanged(nameof(Text));
                }
            }
        }

        public string NewFileName
        {
            get => newFileName;
            set => Set(ref newFileName, value);
        }

        /// <summary>Adds an empty file of the name typed, in the project folder.</summary>
        public RelayCommand AddFileCommand => new RelayCommand(
            () =>
            {
                if (project == null || string.IsNullOrWhiteSpace(NewFileName))
                {
                    return;
                }
                var file = new FileModel { Name = Path.GetFileName(NewFileName.Trim()), Directory = project.Directory };
                project.AddFile(file, null, string.Empty);
                project.IsModified = true;
                NewFileName = string.Empty;
                SelectedFile = file;
            });

        public RelayCommand StoreCommand => new RelayCommand(
            () =>
            {
                if (project != null)
                {
                    ProjectFilesRefreeshTextContent();
                    CommandsExecutor.StoreProject(project);
                }
            });

        /// <summary>Takes the edited text over into the selected file.</summary>
        public void ProjectFilesRefreeshTextContent()
        {
            if (selectedFile != null && text != null)
            {
                selectedFile.Content = text;
            }
        }
    }
}
