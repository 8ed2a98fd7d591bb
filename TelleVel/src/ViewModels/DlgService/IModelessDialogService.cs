using System;

namespace TelleVel.ViewModels.DlgService
{
    /// <summary>
    /// Shows modeless dialogs for view models, each view model type mapped to its view type.
    /// </summary>
    public interface IModelessDialogService
    {
        void Register<TViewModel, TView>() where TView : IModelessDialog;

        bool IsActive(Type dataContextType);

        void Show(object viewModel, bool createDialog = true, bool modal = true, bool dependent = true,
                  bool setLocation = false, bool noDecorationBorder = false, bool changeActiveState = false,
                  bool setFocusedElementOnDialogOpen = true);

        void Show(object viewModel, bool createDialog);

        void CloseModelessDialogs(object viewModel, object dataObject);
    }
}
