using TelleVel.ViewModels.DlgService;

namespace TelleVel.Views.Dialogs
{
    /// <summary>
    ///     Interaction logic for ActualValuesWizard.xaml.
    /// </summary>
    public partial class ActualValuesWizard : IDialog, IBaseDialog
    {
        /// <summary>
        ///     Initializes a new instance of the ActualValuesWizard class.
        /// </summary>
        public ActualValuesWizard()
        {
            this.InitializeComponent();
        }
    }
}
