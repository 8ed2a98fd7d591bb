/*
 * A dialog window, built from its XAML, that marks itself as both a modeless dialog and a base
 * dialog.
 */
using lanbenia.wpfbase.controls;

namespace TelleVel.Views.Monitoring;

public partial class MonitoringWindow : DialogWindow, ViewModels.DlgService.IModelessDialog, ViewModels.DlgService.IBaseDialog
{
    public MonitoringWindow()
    {
        InitializeComponent();
    }
}
