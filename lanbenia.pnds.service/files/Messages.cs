using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.Messaging.Messages;
using lanbenia.pnds.model.files;

namespace lanbenia.pnds.service.files
{
    /// <summary>Sent when the list of recently used project files changed; the value is the new list.</summary>
    public class RecentFilesChangedMessage : ValueChangedMessage<ObservableCollection<NprjFile>>
    {
        public RecentFilesChangedMessage(ObservableCollection<NprjFile> value) : base(value)
        {
        }
    }

    /// <summary>Sent when the list of project templates changed; the value is the new list.</summary>
    public class TemplateListChangedMessage : ValueChangedMessage<ObservableCollection<NprjFile>>
    {
        public TemplateListChangedMessage(ObservableCollection<NprjFile> value) : base(value)
        {
        }
    }
}
