/*
 * Runs a per-device CANopen console. Typed commands go to projectService.ExecuteCanCommand for
 * SelectedDevice, and replies are added to ConsoleContent, prefixed when they are warnings or
 * errors. Commands is the history; after each send it ends with one empty entry that serves as the
 * fresh input line, and CommandsPointer walks it for up/down recall. Project-service events move
 * SelectedDevice along with the current system and reset everything when the project changes.
 * TabContent entries save and restore each device's history and output when the selection changes,
 * and Siblings changes keep those tabs in step with the project's systems.
 */
using System.Collections.Generic;
using System.Data;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Newtonsoft.Json;
using lanbenia.pnds.model.console;
using lanbenia.pnds.model.enums.console;
using TelleVel.Data;
using TelleVel.Models;
using TelleVel.Models.DataStructures;
using TelleVel.Tree.Interfaces;
using System.Windows.Controls;
using TelleVel.Properties;
using System.Windows.Input;
using System;
using System.Linq;
using System.Collections;

namespace TelleVel.ViewModels;

public class CanOpenConsoleViewModel : ViewModelBase
{
    #region Console

    #region Resend and command history properties

    #region Buttons
    /// <summary>
    /// History of the selected device. SelectedDevice replaces it with the list stored in that
    /// device's TabContent, so the tab and this property share one list instance.
    /// </summary>
    public List<string> Commands { get; set; } = new();

    #endregion

    #region Commands And Properties

    private string consoleContent = Resources.CanOpenConsoleViewModel_Default_console_text;

    public string ConsoleContent
    {
        get => consoleContent;
        set
        {
            consoleContent = value;
            RaisePropertyChanged(nameof(ConsoleContent));
        }
    }

    private string consoleCommand = string.Empty;

    public string ConsoleCommand
    {
        get => consoleCommand;
        set
        {
            consoleCommand = value;
            RaisePropertyChanged(nameof(ConsoleCommand));
        }
    }

    private int commandsPointer = 0;

    /// <summary>
    /// The setter clamps the value into [0, Count-1] and loads that entry into ConsoleCommand.
    /// Example with ["a","b",""]: setting 1 gives "b", -1 clamps to 0 and gives "a", and 5 clamps
    /// to 2 and gives "".
    /// </summary>
    public int CommandsPointer
    {
        get => commandsPointer;
        set
        {
            commandsPointer = value;

            // Adds a blank entry to an empty history so that the index below is always valid.
            if (Commands.Count == 0)
            {
                Commands.Add(string.Empty);
            }

            if (commandsPointer < 0)
            {
                commandsPointer = 0;
            }

            if (commandsPointer >= Commands.Count)
            {
                commandsPointer = Commands.Count - 1;
            }

            ConsoleCommand = Commands.ToList()[commandsPointer];
            // The caret goes to the text length plus one: "abc" gives 4 and an empty command gives
            // 1.
            ConsoleCommandCaretIndex = (string.IsNullOrEmpty(ConsoleCommand) ? 0 : ConsoleCommand.Length) + 1;
        }
    }

    private int consoleCommandCaretIndex = 0;

    public int ConsoleCommandCaretIndex
    {
        get => consoleCommandCaretIndex;
        set
        {
            consoleCommandCaretIndex = value;
            RaisePropertyChanged(nameof(ConsoleCommandCaretIndex));
        }
    }


    /// <summary>
    /// Starts true. OnMyKeyDownCommand sets it back to true on any key except left Ctrl.
    /// </summary>
    private bool isConsoleCommandsTextBoxFocused = true;

    public bool IsConsoleCommandsTextBoxFocused
    {
        get => isConsoleCommandsTextBoxFocused;
        set
        {
            isConsoleCommandsTextBoxFocused = value;
            RaisePropertyChanged(nameof(IsConsoleCommandsTextBoxFocused));
        }
    }

    #endregion

    #region Constructors

    /// <summary>
    /// System ID of the selected device as a string. Null or empty means no device, and then
    /// switching saves nothing into a tab.
    /// </summary>
    private string selectedDevice;
    private readonly IProjectService projectService;

    /// <summary>
    /// Takes the global project service from a new ViewModelLocator and follows its property
    /// changes to track the current system and project.
    /// </summary>
    public CanOpenConsoleViewModel()
    {
        var viewModelLocator = new ViewModelLocator();

        projectService = viewModelLocator.GlobalProjectService;
        projectService.PropertyChanged += OnProjectServicePropertyChanged;
    }

    #endregion

    #endregion

    #region Commands

    /// <summary>
    /// Each read builds a new RelayCommand around the matching handler.
    /// </summary>
    public RelayCommand ClearConsoleCommand => new RelayCommand(OnClearConsoleCommand);

    public RelayCommand<object> PressReturnCommand => new RelayCommand<object>(OnPressReturnCommand);

    public RelayCommand PressUpCommand => new RelayCommand(OnPressUpCommand);

    public RelayCommand PressDownCommand => new RelayCommand(OnPressDownCommand);

    public RelayCommand ClearCommand => new RelayCommand(OnClearCommand);

    public RelayCommand<object> MyKeyDownCommand => new RelayCommand<object>(OnMyKeyDownCommand);

    #endregion

    #region OnCommands

    private void OnClearConsoleCommand()
    {
        ConsoleContent = Resources.CanOpenConsoleViewModel_Default_console_text;
    }

    /// <summary>
    /// Acts only when given a TextBox. If the box is empty, the last history entry is used instead.
    /// After a send that entry is "", so AddResponse resends the newest non-empty command. Example:
    /// with ["a","b",""] and an empty box, "b" is sent again.
    /// </summary>
    private void OnPressReturnCommand(object parameter)
    {
        if (parameter is TextBox { } tb)
        {
            string command = Commands.LastOrDefault();

            if (!string.IsNullOrEmpty(tb.Text))
            {
                command = tb.Text;
            }

            // Without an adapter, a current system, or a device that is not DeviceConnectedToNone, nothing
            // is sent and nothing goes into history.
            if (projectService.CommService.Adapter is not null && projectService.CurrentSystem is not null &&
                projectService.CurrentSystem.SystemDevice.ConnectionState != Nlc.DeviceConnectionStateInfo.DeviceConnectedToNone)
            {
                AddResponse(command);
            }
        }
    }

    /// <summary>
    /// Records the command, runs it on SelectedDevice, appends the reply, and resets the input line
    /// to a blank history entry.
    /// </summary>
    public void AddResponse(string command)
    {
        // An empty command does nothing when the history holds no non-empty entry. Otherwise the
        // newest non-empty history entry is used.
        if (string.IsNullOrEmpty(command))
        {
            if (Commands.Count == 0)
            {
                return;
            }

            command = Commands.Where(x => !string.IsNullOrEmpty(x)).LastOrDefault();

            if (string.IsNullOrEmpty(command))
            {
                return;
            }
        }

        // Remove then Add moves a repeated command to the end, so each text appears once. Example:
        // ["a","b",""] plus "a" gives ["b","","a"].
        Commands.Remove(command);
        Commands.Add(command);

        ConsoleResponse response = projectService.ExecuteCanCommand(SelectedDevice, command);

        var prefix = string.Empty;
        // DEFAULT gets no prefix. Any other unlisted type throws before output is written or the
        // input line is reset.
        switch (response.Type)
        {
            case ConsoleResponseType.DEFAULT:
                break;
            case ConsoleResponseType.WARNING:
                prefix = Resources.CanOpenConsoleViewModel_AddResponse_prefix_WARNING;
                break;
            case ConsoleResponseType.ERROR:
                prefix = Resources.CanOpenConsoleViewModel_AddResponse_prefix_ERROR;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        // A reply with empty text writes nothing, but the command stays in history.
        if (!string.IsNullOrEmpty(response.Text))
        {
            // The format resource gets the command, a newline, the prefixed reply and a newline as
            // arguments 0 to 3.
            ConsoleContent += string.Format(Resources.CanOpenConsoleViewModel_AddResponse____0__1____2__3_,
                command, System.Environment.NewLine, prefix + response.Text, System.Environment.NewLine);
        }

        // Moves the blank entry to the end and points at it, so the box shows an empty line.
        // Example: ["b","","a"] becomes ["b","a",""] with the pointer at 2.
        Commands.Remove(string.Empty);
        Commands.Add(string.Empty);
        CommandsPointer = Commands.Count() - 1;
        ConsoleCommand = string.Empty;
    }

    /// <summary>
    /// The setter's clamping stops Up at the oldest entry and Down at the last one.
    /// </summary>
    private void OnPressUpCommand()
    {
        CommandsPointer = CommandsPointer - 1;
    }

    private void OnPressDownCommand()
    {
        CommandsPointer = CommandsPointer + 1;
    }

    /// <summary>
    /// The setter first loads entry 0, then the text is blanked. The result is pointer 0 with an
    /// empty box.
    /// </summary>
    private void OnClearCommand()
    {
        CommandsPointer = 0;
        ConsoleCommand = string.Empty;
    }

    private void OnMyKeyDownCommand(object parameter)
    {
        if (parameter is KeyEventArgs eArgs)
        {
            if (eArgs.Key != Key.LeftCtrl)
            {
                IsConsoleCommandsTextBoxFocused = true;
            }
        }
    }

    #endregion

    #region SelectedDevice

    #region Tabs

    /// <summary>
    /// One TabContent per device, matched by SystemID, holding its saved history and output.
    /// </summary>
    private ICollection<TabContent> tabs = new List<TabContent>();
    /// <summary>
    /// The project whose PropertyChanged is subscribed, kept so the handler can be detached when
    /// the project changes.
    /// </summary>
    private ZenneTraProject currentProject = null;

    private void OnProjectServicePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            // A null current system gives a null SelectedDevice. The old device's state is saved,
            // but no new state is loaded.
            case nameof(IProjectService.CurrentSystem):
                SelectedDevice = projectService.CurrentSystem?.ID.ToString();
                break;

            case nameof(IProjectService.Project):
            {
                var project = projectService.Project;
                // Only a different project instance resets state. The old handler is detached.
                // Then tabs, history, the typed command, output and the selection are cleared, the
                // new current system is selected, which makes its tab, and the new project is
                // subscribed. Setting CommandsPointer to 0 leaves one blank history entry.
                if (currentProject != project)
                {
                    if (currentProject is not null)
                    {
                        currentProject.PropertyChanged -= OnProjectPropertyChanged;
                    }

                    tabs.Clear();
                    Commands.Clear();
                    ConsoleCommand = string.Empty;
                    ConsoleContent = Resources.CanOpenConsoleViewModel_Default_console_text;
                    selectedDevice = null;
                    SelectedDevice = project?.CurrentSystem?.ID.ToString();
                    CommandsPointer = 0;

                    currentProject = project;

                    if (currentProject is not null)
                    {
                        currentProject.PropertyChanged += OnProjectPropertyChanged;
                    }
                }

                break;
            }
        }
    }

    /// <summary>
    /// Rebuilds tabs when Siblings changes. Existing tabs are reused by system ID so their saved
    /// history survives, new systems get empty tabs, and systems that are gone drop out. Nodes that
    /// are not ZenneTraSystem are skipped.
    /// </summary>
    private void OnProjectPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // ZenneTraProject editing
        switch (e.PropertyName)
        {
            case nameof(ZenneTraProject.Siblings):
            {
                Dictionary<string, TabContent> currentTabs = new();
                foreach (TabContent tab in tabs)
                {
                    // Dictionary.Add throws ArgumentException if two tabs share a SystemID.
                    currentTabs.Add(tab.SystemID, tab);
                }

                tabs = new List<TabContent>();
                if (projectService.Project?.Siblings is { } siblings)
                {
                    foreach (ITreeNode<Item> item in siblings)
                    {
                        if (item is not ZenneTraSystem system)
                        {
                            continue;
                        }

                        string id = system.ID.ToString();
                        if (!currentTabs.TryGetValue(id, out TabContent tab))
                        {
                            tab = new TabContent { SystemID = id };
                        }

                        tabs.Add(tab);
                    }
                }

                if (string.IsNullOrEmpty(selectedDevice))
                {
                    return;
                }

                // If the selected device is no longer among the systems, it is deselected. Its tab
                // is gone, so the setter saves nothing for it.
                if (tabs.FirstOrDefault(tc => tc.SystemID == selectedDevice) is null)
                {
                    SelectedDevice = null;
                }

                break;
            }
        }
    }

    /// <summary>
    /// On a real change, the current history and output are stored in the old tab if one exists.
    /// Then the new device's tab is loaded, or an empty one is created, and the typed command is
    /// cleared. Example: after switching from "1" to "2" and back, "1" gets back its own history
    /// list.
    /// </summary>
    public string SelectedDevice
    {
        get => selectedDevice;
        set
        {
            if (selectedDevice != value)
            {
                if (!string.IsNullOrEmpty(selectedDevice))
                {
                    if (tabs.FirstOrDefault(tc => tc.SystemID == selectedDevice) is { } oldTab)
                    {
                        oldTab.Commands = Commands;
                        oldTab.Content = ConsoleContent;
                    }
                }

                // A null or empty value loads nothing, so Commands and ConsoleContent keep the
                // previous device's data.
                if (!string.IsNullOrEmpty(value))
                {
                    if (tabs.FirstOrDefault(tc => tc.SystemID == value) is not { } newTab)
                    {
                        newTab = new TabContent { SystemID = value };
                        tabs.Add(newTab);
                        Commands = new List<string>();
                        ConsoleContent = Resources.CanOpenConsoleViewModel_Default_console_text;
                    }
                    else
                    {
                        Commands = newTab.Commands;
                        ConsoleContent = newTab.Content;
                    }
                }

                selectedDevice = value;
                ConsoleCommand = string.Empty;
                RaisePropertyChanged(nameof(SelectedDevice));
            }
        }
    }

    #endregion

    #endregion

    #endregion
}
