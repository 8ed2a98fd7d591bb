using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using CommunityToolkit.Mvvm.Messaging;
using lanbenia.pnds.core;
using lanbenia.pnds.model.files;
using lanbenia.wpfbase.messages;

namespace lanbenia.pnds.service.files
{
    /// <summary>
    /// Lists the project templates: those shipped in the program's Templates folder and the user's own in
    /// the template folder. A custom template is added as a copy of a project file (<see cref="AddTemplateMessage"/>)
    /// and removed by deleting that copy (<see cref="RemoveTemplateMessage"/>).
    /// </summary>
    public class TemplateManagementService : IRecipient<AddTemplateMessage>, IRecipient<RemoveTemplateMessage>
    {
        private const string TemplatePattern = "*.nprj";

        private static readonly string ProgramTemplateFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Templates");

        public TemplateManagementService()
        {
            WeakReferenceMessenger.Default.Register<AddTemplateMessage>(this);
            WeakReferenceMessenger.Default.Register<RemoveTemplateMessage>(this);
        }

        /// <summary>The shipped templates, then the custom ones, each sorted by name.</summary>
        public ObservableCollection<NprjFile> GetTemplateList()
        {
            var shipped = Directory.Exists(ProgramTemplateFolder)
                ? Directory.GetFiles(ProgramTemplateFolder, TemplatePattern).OrderBy(f => f)
                : Enumerable.Empty<string>();
            var custom = Directory.GetFiles(AppConfig.Paths.TemplateFolder, TemplatePattern).OrderBy(f => f);

            return new ObservableCollection<NprjFile>(shipped.Concat(custom).Select(f => new NprjFile
            {
                FilePath = f,
                ProjectName = Path.GetFileNameWithoutExtension(f)
            }));
        }

        /// <summary>Copies the project file into the template folder.</summary>
        public void Receive(AddTemplateMessage message)
        {
            File.Copy(message.FilePath, Path.Combine(AppConfig.Paths.TemplateFolder, Path.GetFileName(message.FilePath)), true);
            WeakReferenceMessenger.Default.Send(new TemplateListChangedMessage(GetTemplateList()));
        }

        /// <summary>Deletes a custom template; shipped templates stay.</summary>
        public void Receive(RemoveTemplateMessage message)
        {
            string folder = Path.GetFullPath(AppConfig.Paths.TemplateFolder);
            if (string.Equals(Path.GetDirectoryName(Path.GetFullPath(message.File.FilePath)), folder, StringComparison.OrdinalIgnoreCase))
            {
                File.Delete(message.File.FilePath);
            }

            WeakReferenceMessenger.Default.Send(new TemplateListChangedMessage(GetTemplateList()));
        }
    }
}
