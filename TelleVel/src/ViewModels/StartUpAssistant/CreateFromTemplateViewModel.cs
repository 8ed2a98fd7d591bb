/*
 * Backs a screen for creating a project from a template. The template list is loaded from
 * TemplateManagementService at construction and replaced whenever a TemplateListChangedMessage
 * arrives. Choosing a template proposes a project name and sets the name-focus flag. The create
 * command checks that a template and a name are both present, then sends a
 * CreateFromTemplateMessage with a new NprjFile and the template's path. Deleting and adding
 * templates only send messages on the weak-reference messenger. This class never edits FilesList
 * itself; it only replaces it from those two sources.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using CommonServiceLocator;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using TelleVel.Properties;
using lanbenia.pnds.core;
using lanbenia.pnds.model.files;
using lanbenia.pnds.service.files;
using lanbenia.wpfbase.messages;
using lanbenia.wpfbase.messages.responces;

namespace TelleVel.ViewModels.StartUpAssistant;
/// <summary>
/// Receives TemplateListChangedMessage once activated in the constructor.
/// </summary>
public class CreateFromTemplateViewModel : ObservableRecipient, IRecipient<TemplateListChangedMessage>
{
    #region fields

    /// <summary>
    /// Set only by OnSelectedItemChanged. While it stays null, project creation is refused.
    /// </summary>
    private NprjFile _selectedTemplate;
    private ObservableCollection<NprjFile> _filesList;
    private string _projectName = "";
    /// <summary>
    /// Set to true when a template is chosen and back to false on lost focus. SetProperty notifies
    /// only on a real change, so the reset lets the next selection notify again.
    /// </summary>
    private bool _isProjectNameFocused = false;


    // Commands
    private ICommand _selectedItemChangedCommand;
    private ICommand _createProjectCommand;
    private ICommand _deleteCustomTemplateCommand;
    private ICommand _addCustomTemplateCommand;
    private ICommand _projectNameLostFocusCommand;

    #endregion

    #region constructor
    public CreateFromTemplateViewModel()
    {
        // Activating the recipient registers it with the messenger, so template-list updates reach
        // Receive.
        IsActive = true;

        TemplateManagementService templateManagementService = ServiceLocator.Current.GetInstance<TemplateManagementService>();
        FilesList = templateManagementService.GetTemplateList();
        string value = TelleVel.Properties.Settings.Default.LastUsedCreateFromTemplateFolder;
    }

    #endregion

    #region properties
    public ObservableCollection<NprjFile> FilesList
    {
        get => _filesList;
        private set => SetProperty(ref _filesList, value);
    }
    public string ProjectName { get => _projectName; set => SetProperty(ref _projectName, value); }
    public bool IsProjectNameFocused { get => _isProjectNameFocused; set =>  SetProperty(ref _isProjectNameFocused, value);}

    #endregion

    #region commands
    /// <summary>
    /// Gets the selected item changed command.
    /// </summary>
    public ICommand SelectedItemChangedCommand => _selectedItemChangedCommand ?? (_selectedItemChangedCommand = new RelayCommand<NprjFile>(OnSelectedItemChanged));
    /// <summary>
    /// A null item is ignored, which keeps the previous template and name.
    /// </summary>
    private void OnSelectedItemChanged(NprjFile item)
    {
        if (item == null) return;
        // Replaces any name the user typed with a proposal built from the resource format and the
        // template's project name.
        ProjectName = string.Format(Resources.CreateFromTemplateViewModel_OnSelectedItemChanged_ProjectNameTemplate, item.ProjectName);
        _selectedTemplate = item;
        IsProjectNameFocused = true;
    }

    /// <summary>
    /// Gets the create project command.
    /// </summary>
    public ICommand CreateProjectCommand => _createProjectCommand ?? (_createProjectCommand = new RelayCommand(OnCreateProjectClick));

    /// <summary>
    /// Method after create project button clicked
    /// </summary>
    private void OnCreateProjectClick()
    {
        // The template is checked before the name. Each failure shows a warning message box and
        // creates nothing.
        if (_selectedTemplate == null)
        {
            WeakReferenceMessenger.Default.Send(new DisplayMessageBoxMessage(Resources.CreateFromTemplateViewModel_OnCreateProjectClick_NoTemplateSeleced_MessageBox_Text,
                Resources.CreateFromTemplateViewModel_OnCreateProjectClick_NoTemplateSeleced_MessageBox_Caption, MessageBoxButton.OK, MessageBoxImage.Exclamation));
        }
        else if (string.IsNullOrEmpty(ProjectName))
        {
            WeakReferenceMessenger.Default.Send(new DisplayMessageBoxMessage(Resources.CreateFromTemplateViewModel_OnCreateProjectClick_NoProjectName_MessageBox_Text,
                Resources.CreateFromTemplateViewModel_OnCreateProjectClick_NoProjectName_MessageBox_Caption, MessageBoxButton.OK, MessageBoxImage.Exclamation));
        }
        else
        {
            string fileName = string.Format(Resources.ProjectFile_Format, ProjectName);
            // Every character that is invalid in a file name is replaced by '-', so a ':' or '?'
            // in the project name becomes '-'.
            fileName = Path.GetInvalidFileNameChars().Aggregate(fileName, (current, badChar) => current.Replace(badChar, '-'));

            NprjFile file = new NprjFile
            {
                ProjectName = ProjectName,
            };

            // Only the new file and the template path are sent; whichever recipient handles the
            // message does the actual creation.
            WeakReferenceMessenger.Default.Send(new CreateFromTemplateMessage(file, _selectedTemplate.FilePath));
        }
    }

    /// <summary>
    /// Gets the delete template command.
    /// </summary>
    public ICommand DeleteCustomTemplateCommand => _deleteCustomTemplateCommand ?? (_deleteCustomTemplateCommand = new RelayCommand<NprjFile>(OnDeleteCustomTemplate));

    /// <summary>
    /// Deletes the custom template on button click.
    /// </summary>
    /// <param name="file"></param>
    private static void OnDeleteCustomTemplate(NprjFile file)
    {
        // Send returns the message after its recipients have handled it, so the user's answer is
        // read from it. Only Yes sends RemoveTemplateMessage.
        DisplayMessageBoxMessage msg = WeakReferenceMessenger.Default.Send(new DisplayMessageBoxMessage(
            string.Format(Resources.CreateFromTemplateViewModel_OnDeleteCustomTemplate_DeletionConformationMessageBox_Text, file.ProjectName),
            Resources.CreateFromTemplateViewModel_OnDeleteCustomTemplate_DeletionConformationMessageBox_Caption,
            MessageBoxButton.YesNo, MessageBoxImage.Question));

        if (msg == MessageBoxResult.Yes)
        {
            WeakReferenceMessenger.Default.Send(new RemoveTemplateMessage(file));
        }
    }

    /// <summary>
    /// Gets the add custom template command.
    /// </summary>
    public ICommand AddCustomTemplateCommand => _addCustomTemplateCommand ?? (_addCustomTemplateCommand = new RelayCommand(OnAddCustomTemplateClicked));

    private static void OnAddCustomTemplateClicked()
    {
        // The dialog opens in the configured project folder with the project-file filter. Only an
        // OK result forwards the chosen file name.
        OpenFileDialogMessageResponse response = WeakReferenceMessenger.Default.Send<OpenFileDialogMessage>(
            new OpenFileDialogMessage(AppConfig.Paths.ProjectFolder, Resources.OpenFileDialog_LanbeniaProjects_Filter, false));
        if (response.DialogResult == DialogResult.OK)
        {
            WeakReferenceMessenger.Default.Send(new AddTemplateMessage(response.FileName));
        }
    }
    public ICommand ProjectNameLostFocusCommand => _projectNameLostFocusCommand ?? (_projectNameLostFocusCommand = new RelayCommand(ProjectNameLostFocus));

    private void ProjectNameLostFocus()
    {
        // Clearing the flag lets the next template selection set it to true as a real change.
        IsProjectNameFocused = false;
    }



    #endregion

    #region interface overrides

    /// <summary>
    /// Contain a list of templates
    /// </summary>
    /// <param name="message"></param>
    public void Receive(TemplateListChangedMessage message) => FilesList = message.Value;
    #endregion
}
