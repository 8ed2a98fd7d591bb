#region Using Directives
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using TelleVel.Views.Dialogs;
#endregion //Using Directives

namespace TelleVel.ViewModels.DlgService
{
	/// <summary>
	/// Represenation of a ModelessDialogService.
	/// </summary>
	public class ModelessDialogService : IModelessDialogService
	{
		#region Members
		private readonly IMessenger _messengerInstance = null;

		private IDictionary<Type, Type> Mappings = new Dictionary<Type, Type>();
		#endregion //Members

		#region ctor
		/// <summary>
		/// Initializes a new instance of the <see cref="ModelessDialogService"/> class.
		/// </summary>
		public ModelessDialogService()
		{
			_messengerInstance = Messenger.Default;
		}

		#endregion //ctor

		#region IDialogService Member
		/// <summary>
		/// Registers the specified view types in conjunction with the given view model types.
		/// </summary>
		public void Register<TViewModel, TView>() where TView : IModelessDialog
		{
			var viewModelType = typeof(TViewModel);
			if (!Mappings.ContainsKey(viewModelType))
			{
				Mappings.Add(viewModelType, typeof(TView));
			}
		}

		/// <summary>
		/// Returns information whether the <see cref="ModelessDialogService"/> is active for the given dialog view data type.
		/// </summary>
		/// <param name="dataContextType">The dialog view data type.</param>
		/// <returns>Returns true if a dialog for the given dialog view data type is open, otherwise false.</returns>
		public bool IsActive(Type dataContextType)
		{
			var openModelessDialogs = GetOpenModelessDialogs(dataContextType);

			return openModelessDialogs.Any();
		}

		/// <summary>
		/// Shows a modeless dialog for the given view model, or updates the data context of
		/// already open dialogs of that view model type. <paramref name="setLocation"/> centres a new
		/// dialog over its owner, <paramref name="noDecorationBorder"/> takes away its sizing border,
		/// <paramref name="changeActiveState"/> activates the dialog (a new or an updated one), and
		/// <paramref name="setFocusedElementOnDialogOpen"/> false opens it without taking the focus.
		/// </summary>
		public void Show(object viewModel, bool createDialog = true, bool modal = true, bool dependent = true,
						 bool setLocation = false, bool noDecorationBorder = false, bool changeActiveState = false,
						 bool setFocusedElementOnDialogOpen = true)
		{
			if (UpdateDataContexts(viewModel) > 0)
			{
				if (changeActiveState)
				{
					GetOpenModelessDialogs(viewModel.GetType()).OfType<Window>().ToList().ForEach(w => w.Activate());
				}
			}
			else
			{
				if (createDialog)
				{
					Type viewType = null;
					if (Mappings.TryGetValue(viewModel.GetType(), out viewType))
					{
						var dialog = Activator.CreateInstance(viewType) as IModelessDialog;
						if (dialog != null)
						{
							dialog.DataContext = viewModel;

							if(dependent)
							{
								dialog.Owner = Application.Current.MainWindow;
							}

							if (modal)
							{
								_messengerInstance.Send<bool>(true, "ModalDialogActive");
							}

							dialog.Closing += delegate (object sender, CancelEventArgs e)
							{
								if (modal)
								{
									_messengerInstance.Send<bool>(false, "ModalDialogActive");
								}
							};
							if (dialog is Window window)
							{
								if (setLocation)
								{
									window.WindowStartupLocation = window.Owner != null
										? WindowStartupLocation.CenterOwner
										: WindowStartupLocation.CenterScreen;
								}

								if (noDecorationBorder)
								{
									window.ResizeMode = ResizeMode.NoResize;
								}

								window.ShowActivated = setFocusedElementOnDialogOpen;
								if (setFocusedElementOnDialogOpen)
								{
									window.Loaded += (sender, e) => window.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
								}
							}

							dialog.Show();

							if (changeActiveState)
							{
								(dialog as Window)?.Activate();
							}
						}
					}
				}
			}
		}

		/// <summary>Calls the public <c>Show(viewModel, createDialog, modal, dependent)</c> method with 
		/// <paramref name="modal"/> and <paramref name="dependent"/> set to <b>true</b>.</summary>
		public void Show(object viewModel, bool createDialog)
		{
			Show(viewModel, createDialog, true, true);
		}

		/// <summary>
		/// Updates all data contexts of all modeless dialogs by the given datacontext view model of the modeless dialog services only.
		/// Moreover, ensures that a modeless dialog is not set as minimized when the user updates its contents.
		/// </summary>
		public uint UpdateDataContexts(object viewModel)
		{
			uint i = 0;
			if (viewModel != null)
			{
				var openModelessDialogs = GetOpenModelessDialogs(viewModel.GetType());

				if (openModelessDialogs.Any())
				{
					var openModelessDialogList = openModelessDialogs.ToList();

					openModelessDialogList.ForEach(d => d.DataContext = viewModel);
					i = (uint)openModelessDialogList.Count();

					openModelessDialogList.Cast<Window>().Where(w => w.WindowState == WindowState.Minimized)
						.ToList().ForEach(w => w.WindowState = WindowState.Normal);
				}
			}

			return i;
		}

		/// <summary>
		/// Closes all modeless dialogs or by a given data object.
		/// </summary>
		public void CloseModelessDialogs(object viewModel, object dataObject)
		{
			var openModelessDialogs = GetOpenModelessDialogs(viewModel?.GetType())?.ToList();

			if (!openModelessDialogs.Any()) return;

			if (dataObject != null)
			{
				openModelessDialogs = openModelessDialogs.Where(d => IsModelessDialogDataObjectMatch(d, dataObject)).ToList();
				if (!openModelessDialogs.Any()) return;
			}

			openModelessDialogs.ToList().ForEach(d => CloseModelessDialog(d));
		}

		/// <summary>
		/// Returns true if a dialog of a given view model type is open, otherwise false.
		/// </summary>
		public bool IsDialogOpen(Type viewModelType)
		{
			return GetOpenModelessDialogs(viewModelType).Count() > 0;
		}

		//------------------------ Member functions ---------------------------------//
		#region Member functions

		private IEnumerable<IModelessDialog> GetOpenModelessDialogs(Type dataContextType)
		{
			IEnumerable<Window> windows = Application.Current.Windows.Cast<Window>();
			var openModelessDialogs = windows.Where(w => w is IModelessDialog).Cast<IModelessDialog>();
			if (openModelessDialogs.Any() && dataContextType != null)
			{
				Type viewType = null;

				Mappings.TryGetValue(dataContextType, out viewType);
				if (viewType == null)
				{
					return new List<IModelessDialog>();
				}

				// matching UI-dialog type found? => further narrow search
				if (viewType == typeof(PropertiesDialogView))
				{
					// data context match not applicable!
					openModelessDialogs = openModelessDialogs.Where(d => d.GetType() == viewType);
				}
				else
				{
					openModelessDialogs = openModelessDialogs.Where(d => d.GetType() == viewType
																		 && d.DataContext != null
																		 && d.DataContext.GetType() == dataContextType);
				}
			}

			return openModelessDialogs;
		}
		private static bool IsModelessDialogDataObjectMatch(IModelessDialog modelessDialog, object dataObject)
		{
			var modelessDlgDataContext = modelessDialog.DataContext;
			if (modelessDlgDataContext == null) return false;

			var dataObeProp = modelessDlgDataContext.GetType().GetProperty("DataObject");
			var modelessDlgDataObject = dataObeProp?.GetValue(modelessDlgDataContext, null);
			if (modelessDlgDataObject == null) return false;

			return dataObject == modelessDlgDataObject;
		}

		private static void CloseModelessDialog(IModelessDialog modelessDialog)
		{
			modelessDialog.Close();
			modelessDialog.DataContext = null;
		}
		#endregion //Member functions
		//----------------------------------------------------------------------------//
		#endregion
	}
}
