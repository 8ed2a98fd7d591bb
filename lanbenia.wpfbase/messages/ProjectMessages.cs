using lanbenia.pnds.model.files;

namespace lanbenia.wpfbase.messages
{
    /// <summary>Asks to load the project file it names.</summary>
    public class LoadProjectMessage
    {
        public LoadProjectMessage(NprjFile file) => File = file;

        public NprjFile File { get; }
    }

    /// <summary>Asks to choose a project file and open it.</summary>
    public class OpenProjectMessage
    {
    }

    /// <summary>Asks to create a project from a template file.</summary>
    public class CreateFromTemplateMessage
    {
        public CreateFromTemplateMessage(NprjFile file, string templatePath)
        {
            File = file;
            TemplatePath = templatePath;
        }

        public NprjFile File { get; }

        public string TemplatePath { get; }
    }

    /// <summary>Asks to add a project file to the custom templates.</summary>
    public class AddTemplateMessage
    {
        public AddTemplateMessage(string filePath) => FilePath = filePath;

        public string FilePath { get; }
    }

    /// <summary>Asks to remove a custom template.</summary>
    public class RemoveTemplateMessage
    {
        public RemoveTemplateMessage(NprjFile file) => File = file;

        public NprjFile File { get; }
    }

    /// <summary>Asks the start-up assistant's owner to close the main window.</summary>
    public class CloseMainWindowMessage
    {
    }
}
