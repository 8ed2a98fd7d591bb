namespace TelleVel.ViewModels.DlgService
{
    /// <summary>
    /// Shows modal dialogs for view models, each view model type mapped to its view type.
    /// </summary>
    public interface IDialogService
    {
        void Register<TViewModel, TView>()
            where TViewModel : IDialogRequestClose
            where TView : IDialog;

        bool? ShowDialog<TViewModel>(TViewModel viewModel)
            where TViewModel : IDialogRequestClose;
    }
}
