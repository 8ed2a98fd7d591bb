/*
 * Opens modal dialogs for view models by looking up the view type registered for the view model's
 * type, creating that view and showing it over the main window. A view model closes its dialog by
 * raising CloseRequested, and the service wires a one-shot handler for that event. Around each
 * dialog it sends true, then false, on the default messenger under the token "ModalDialogActive".
 * The false is sent from the Closing handler.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using TelleVel.Controls.Dialogs;
#endregion //Using Directives

namespace TelleVel.ViewModels.DlgService
{
    /// <summary>
    /// Represenation of a DialogService.
    /// </summary>
    public class DialogService : IDialogService
    {
        #region Members
        /// <summary>
        /// Taken from the application's main window at construction, so every dialog this instance
        /// shows is owned by that window.
        /// </summary>
        private readonly Window owner;
		private readonly IMessenger _messengerInstance = null;
        #endregion //Members

        #region Properties
        /// <summary>
        /// Gets the default application mappings.
        /// </summary>
        public IDictionary<Type, Type> Mappings { get; }
        #endregion //Properties

        #region ctor
        /// <summary>
        /// Initializes a new instance of the <see cref="DialogService"/> class.
        /// </summary>
        public DialogService()
        {
            this.owner = Application.Current.MainWindow;
            this.Mappings = new Dictionary<Type, Type>();
			_messengerInstance = Messenger.Default;
		}
		#endregion //ctor

		#region Public Methods
		/// <summary>
		/// Registers the specified view types in conjunction with the given view model types.
		/// </summary>
		public void Register<TViewModel, TView>() 
            where TViewModel : IDialogRequestClose 
            where TView : IDialog
        {
            // A second registration for the same view model type is ignored, so the first mapping
            // stays.
            if (!this.Mappings.ContainsKey(typeof(TViewModel)))
            {
                this.Mappings.Add(typeof(TViewModel), typeof(TView));
            }
        }

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        public bool? ShowDialog<TViewModel>(TViewModel viewModel) 
            where TViewModel : IDialogRequestClose
        {
            // The indexer throws KeyNotFoundException when the view model type was never
            // registered.
            var viewType = this.Mappings[typeof(TViewModel)];
			var dialog = (IDialog)Activator.CreateInstance(viewType);

			EventHandler<DialogCloseRequestEventArgs> handler = null;
            // Unsubscribes itself on its first call. A request with a result hands that result to
            // the visible dialog. A request without a result, or one for a dialog that is no
            // longer visible, calls Close instead.
            handler = (sender, e) =>
            {
                viewModel.CloseRequested -= handler;
                if (e.DialogResult.HasValue && dialog != null && ((UIElement)dialog).IsVisible)
                {
                    dialog.DialogResult = e.DialogResult;
                }
                else
                {
                    dialog?.Close();
                }
			};
            viewModel.CloseRequested -= handler;
            viewModel.CloseRequested += handler;

            dialog.DataContext = viewModel;
            dialog.Closing += Dialog_Closing;
            dialog.Owner = this.owner;
            _messengerInstance.Send<bool>(true, "ModalDialogActive");
            var dialogResult = dialog.ShowDialog();
            // Detaches the handler also when the dialog was closed without a request from the view
            // model.
            viewModel.CloseRequested -= handler;
            dialog.Owner.Activate();

			return dialogResult;
        }
        #endregion //Public Methods

        private void Dialog_Closing(object sender, CancelEventArgs e)
        {
            // dialogs from ColorListDialogService and SimpleDialog follows
            // and call Close() on BusyView by purpose
            if ((sender.GetType() != typeof(SimpleDialogWindow)) && (sender.GetType() != typeof(ColorControlListDialogWindow)))
            {
                _messengerInstance.Send<bool>(false, "ModalDialogActive");
            }
        }
    }
}
