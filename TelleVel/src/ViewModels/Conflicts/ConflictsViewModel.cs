/*
 * Collects errors announced through ErrorMessage into an observable list for display and reports
 * whether any are present. Setting IsActive in the constructor registers the instance with the
 * messenger, after which Receive clears entries, adds them, or both. Every change to Errors runs
 * on the UI dispatcher.
 */
#region Using Directives
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using TelleVel.Models.Other;
using TelleVel.ViewModels.Messages;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;

#endregion //Using Directives

namespace TelleVel.ViewModels.Conflicts
{
	/// <summary>
	/// Represenation of a ConflictsViewModel.
	/// </summary>
	public class ConflictsViewModel : ObservableRecipient, IRecipient<ErrorMessage>
	{
		#region Properties
		/// <summary>
		/// Gets or sets the errors.
		/// </summary>
		public ObservableCollection<ConflictingItemViewModel> Errors { get; set; } = new ObservableCollection<ConflictingItemViewModel>();
        #endregion //Properties

		#region ctor
		/// <summary>
		/// Initializes a new instance of the <see cref="ConflictsViewModel"/> class.
		/// </summary>
		public ConflictsViewModel()
		{
			IsActive = true;
		}
		#endregion //ctor

		#region Public Properties
		/// <summary>
		/// Derived on each read, so change notification for it is raised by hand wherever Errors
		/// changes.
		/// </summary>
		public bool ErrorsAvailable
		{
			get
			{
				return this.Errors != null && this.Errors.Count > 0;
			}
		}
		#endregion //Public Properties

		#region Private Methods
		private void AddErrors(List<ZenneTraError> errors)
		{
			Application.Current.Dispatcher.BeginInvoke((System.Action)(() =>
			{
				// Conflicts become group entries with their own children; other errors become
				// single items.
				errors.ForEach(e => this.Errors.Add((e is ZenneTraConflict) ? 
					new ConflictViewModel(e as ZenneTraConflict) : new ConflictingItemViewModel(e)));
				OnPropertyChanged("Errors");
				OnPropertyChanged("ErrorsAvailable");
			}));
		}

		private void ClearErrors()
		{
			Application.Current.Dispatcher.Invoke((System.Action)(() =>
			{
				this.Errors.Clear();
				OnPropertyChanged("Errors");
				OnPropertyChanged("ErrorsAvailable");
			}));
		}

		/// <summary>
		/// Recieves a message 
		/// </summary>
		/// <param name="message"></param>
		public void Receive(ErrorMessage message)
		{
			// Clearing is dispatched synchronously and adding is queued afterwards. A message
			// carrying both therefore replaces the old list rather than clearing the new errors.
			if (message.Clear == true)
			{
				ClearErrors();
			}

			if (message.Errors != null)
			{
				AddErrors(message.Errors);
			}
		}
		#endregion //Private Methods
	}
}
