using GalaSoft.MvvmLight;

namespace LanbeniaCodeEditor.Models
{
    /// <summary>
    /// A source file of a code project: its name, the folder it is written to and its text.
    /// </summary>
    public class FileModel : ObservableObject
    {
        private string content = string.Empty;

        public string Name { get; set; }

        public string Directory { get; set; }

        /// <summary>The name relative to the project folder.</summary>
        public string RelativeName { get; set; }

        public string Content
        {
            get => content;
            set => Set(ref content, value ?? string.Empty);
        }
    }
}
