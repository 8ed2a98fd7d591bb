/*
 * A dialog window whose title-bar commands are bound in its XAML to the handlers here. Close,
 * maximize, minimize and restore are always enabled. Each one is passed to the matching
 * SystemCommands call on this window.
 */
using lanbenia.wpfbase.controls;
using System.Windows;
using System.Windows.Input;

namespace TelleVel.Views.Admin;

public partial class ThemeEditorWindow : DialogWindow, ViewModels.DlgService.IModelessDialog, ViewModels.DlgService.IBaseDialog
{
    public ThemeEditorWindow()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Always true, so all four bound window commands stay available in every window state.
    /// </summary>
    private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        e.CanExecute = true;
    }
    private void CommandBinding_Executed_Minimize(object sender, ExecutedRoutedEventArgs e) => SystemCommands.MinimizeWindow(this);
    private void CommandBinding_Executed_Maximize(object sender, ExecutedRoutedEventArgs e) => SystemCommands.MaximizeWindow(this);

    private void CommandBinding_Executed_Restore(object sender, ExecutedRoutedEventArgs e) => SystemCommands.RestoreWindow(this);

    private void CommandBinding_Executed_Close(object sender, ExecutedRoutedEventArgs e) => SystemCommands.CloseWindow(this);
}
