using TelleVel.ViewModels.DlgService;

namespace TelleVel.Views.Dialogs
{
    /// <summary>
    ///     Interaction logic for ComplexParameters.xaml.
    /// </summary>
    public partial class ComplexParameters : IDialog, IBaseDialog
    {
        /// <summary>
        ///     Initializes a new instance of the ComplexParameters class.
        /// </summary>
        public ComplexParameters()
        {
            this.InitializeComponent();
        }
    }
}
