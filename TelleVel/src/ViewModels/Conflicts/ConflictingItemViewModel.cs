/*
 * Shows one error in the conflict list and reacts to the user. A click selects the module entry
 * the error belongs to; when the error has no module entry, it shows the name of its data entry in
 * a message box instead. The description comes from the error when the item is built from one. The
 * parameterless constructor leaves both error and description unset, and ConflictViewModel takes
 * that path as a group entry. A context-menu command empties a whole group by delegating to
 * ConflictViewModel.RemoveAllItems.
 */
#region Using Directives
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using lanbenia.wpfbase.dialogs;
using TelleVel.Models.Other;
using System.Windows;
#endregion //Using Directives


namespace TelleVel.ViewModels.Conflicts
{
    /// <summary>
    /// Represenation of a ConflictingItemViewModel.
    /// </summary>
    public class ConflictingItemViewModel : ViewModelBase
    {
        #region Features
        private readonly ZenneTraError error;

        private string itemDescription;
        public string ItemDescription
        {
            get { return itemDescription; }
            set { itemDescription = value; RaisePropertyChanged("ItemDescription"); }
        }
        #endregion //Features
        #region Properties
        /// <summary>
        /// Gets the error.
        /// </summary>
        public ZenneTraError Error { get => error; }
        public ConflictViewModel Owner { set; get; }
        #endregion //Properties

        #region Commands
        /// <summary>
        /// Gets the OnMouseClick.
        /// </summary>
        public RelayCommand OnMouseClick { get => new RelayCommand(MouseClick); }

        /// <summary>
        /// Each read builds a new command. The bound parameter is expected to be a
        /// ConflictViewModel, and anything else is ignored.
        /// </summary>
        public RelayCommand<object> ClearErrorListCommandMenu { get { return new RelayCommand<object>(OnClearErrorListCommandMenu); } }

        #endregion //Commands

        #region Private Methods
        private void MouseClick()
        {
            // Errors with a module entry are located in the project by the entry's ID; the rest
            // can only be reported by name.
            if (error.ModuleEntry != null)
            { 
                ViewModelLocator VMLocator = new ViewModelLocator();
                VMLocator.GlobalProjectService.Project.ChangeSelectedItem(error.ModuleEntry.ID);
            }
            else
            {
                MessageBoxHelper.Show(error.DataEntry.Name, "", MessageBoxButton.OK, MessageBoxImage.None);
            }
        }

        private void OnClearErrorListCommandMenu(object parameter)
        {
            ConflictViewModel selectedItem = parameter as ConflictViewModel;
            if (selectedItem != null)
            {
                selectedItem.RemoveAllItems();
            }
        }


        #endregion //Privat Methods

        #region Public Methods
        /// <summary>
        /// Returns a <see cref="String"/> that represents this <see cref="ConflictingItemViewModel"/>.
        /// </summary>
        public override string ToString()
        {
            // Returns null for an item built with the parameterless constructor.
            return ItemDescription;
        }

        #endregion //Public Methods
        #region ctor
        /// <summary>
        /// Initializes a new instance of the <see cref="ConflictingItemViewModel"/> class.
        /// </summary>
        public ConflictingItemViewModel()
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="ConflictingItemViewModel"/> class.
        /// </summary>
        public ConflictingItemViewModel(ZenneTraError error)
        {
            this.error = error;
            // The description is read once here, so later changes to the error's Description don't
            // reach ItemDescription.
            this.ItemDescription = error.Description;
        }
        #endregion //ctor
    }
}
