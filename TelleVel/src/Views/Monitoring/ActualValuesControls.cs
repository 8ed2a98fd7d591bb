using System.Windows.Controls;

namespace TelleVel.Views.Monitoring
{
    // The views of the actual-value controls, shown in the monitoring window and offered by the actual-values wizard,
    // which tells the control type chosen by the class name (TextActualValues, Led1ActualValues, ...).

    /// <summary>The monitoring panel: the monitoring modules of the current system, their groups and controls.</summary>
    public partial class ActualValuesView : UserControl
    {
        public ActualValuesView() { InitializeComponent(); }
    }

    public partial class TextActualValues : UserControl
    {
        public TextActualValues() { InitializeComponent(); }
    }

    public partial class Led1ActualValues : UserControl
    {
        public Led1ActualValues() { InitializeComponent(); }
    }

    public partial class Led8ActualValues : UserControl
    {
        public Led8ActualValues() { InitializeComponent(); }
    }

    public partial class MonitorTextValuesControl : UserControl
    {
        public MonitorTextValuesControl() { InitializeComponent(); }
    }
}
