using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using CommonServiceLocator;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using lanbenia.pnds.model.files;
using lanbenia.pnds.service.files;
using lanbenia.wpfbase.messages;

namespace TelleVel.ViewModels.StartUpAssistant;

public class RecentFilesViewModel : ObservableRecipient, IRecipient<RecentFilesChangedMessage>
{
    #region fields

    private ObservableCollection<NprjFile> _fileList;
    private bool _isRecentButtonEnabled = true;

    // Commands
    private ICommand _selectedItemChangedCommand;
    private int _selectedItemIndex;

    private ICommand _openFileClickCommand;
    private ICommand _listItemDoubleClickCommand;

    #endregion

    #region constructor

    /// <summary>
    /// <see cref="RecentFilesViewModel"/> constructor.
    /// </summary>
    public RecentFilesViewModel()
    {
        IsActive = true;

        RecentProjectsManagementService recentProjectsManagementService = ServiceLocator.Current.GetInstance<RecentProjectsManagementService>();
        FileList = recentProjectsManagementService.GetRecentFiles();

        // if there are any projects set selected item to the first item
        if (FileList.Count > 0) SelectedIndex = 0;
    }


    #endregion

    #region properties

    public bool IsOpenRecentButtonEnabled
    {
        get => _isRecentButtonEnabled;
        set => SetProperty(ref _isRecentButtonEnabled, value);
    }
    /// <summary>
    /// Gets the file list.
    /// </summary>
    /// <value>
    /// The file list.
    /// </value>
    public ObservableCollection<NprjFile> FileList
    {
        get => _fileList;
        set
        {
            SetProperty(ref _fileList, value);
            IsOpenRecentButtonEnabled = FileList.Count > 0;
        }
    }

    /// <summary>
    /// Gets the selected item changed command.
    /// </summary>
    /// <value>
    /// The selected item changed command.
    /// </value>
    public ICommand SelectedItemChangedCommand => _selectedItemChangedCommand ?? (_selectedItemChangedCommand = new RelayCommand<NprjFile>(OnSelectedItemChanged));

    /// <summary>
    /// The command to trigger when a user clicks on more file list
    /// </summary>
    public ICommand OpenFileClickCommand => _openFileClickCommand ?? (_openFileClickCommand = new RelayCommand(OnOpenFileClicked));

    /// <summary>
    /// Gets the list item double click command.
    /// </summary>
    public ICommand ListItemDoubleClickCommand => _listItemDoubleClickCommand ?? new RelayCommand<NprjFile>(OnListItemDoubleClick);


    /// <summary>
    /// Gets the index of the selected.
    /// </summary>
    /// <value>
    /// The index of the selected.
    /// </value>
    public int SelectedIndex
    {
        get => _selectedItemIndex;
        set => SetProperty(ref _selectedItemIndex, value);
    }
    #endregion

    #region methods

    private void OnSelectedItemChanged(NprjFile file)
    {
       
    }

    /// <summary>
    /// Method to open a new filepath and open the nprj file or wiz file.
    /// </summary>
    private void OnOpenFileClicked()
    {
        WeakReferenceMessenger.Default.Send(new OpenProjectMessage());
    }

    /// <summary>
    /// List Item double click will invoke a loadfile action.
    /// </summary>
    /// <param name="selectedFile">The selected file.</param>
    private void OnListItemDoubleClick(NprjFile selectedFile)
    {
        if(selectedFile != null)
        {
            WeakReferenceMessenger.Default.Send(new LoadProjectMessage(selectedFile));
        }
    }
    #endregion

    #region interface overrides
    public void Receive(RecentFilesChangedMessage message) => FileList = message.Value;
    #endregion
}
