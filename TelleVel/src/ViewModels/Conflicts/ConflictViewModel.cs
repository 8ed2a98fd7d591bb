/*
 * Groups the errors of one conflict as child items under a single entry of the conflict list. The
 * constructor fills ConflictingItems from the conflict's errors, and RemoveItem and RemoveAllItems
 * shrink it. The last removal step reaches the list held by ConflictsViewModel through a
 * ViewModelLocator and takes this entry out of it.
 */
#region Using Directives
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TelleVel.Models.Other;
#endregion //Using Directives

namespace TelleVel.ViewModels.Conflicts
{
    /// <summary>
    /// Represenation of a ConflictViewModel.
    /// </summary>
    public class ConflictViewModel : ConflictingItemViewModel
    {
        #region Properties
        private ObservableCollection<ConflictingItemViewModel> conflictingItems = new ObservableCollection<ConflictingItemViewModel>();
        public ObservableCollection<ConflictingItemViewModel> ConflictingItems
        {
            get { return conflictingItems; }
            set { conflictingItems = value; RaisePropertyChanged("ConflictingItems"); }
        }
        #endregion //Properties

        #region ctor
        /// <summary>
        /// Initializes a new instance of the <see cref="ConflictViewModel"/> class.
        /// </summary>
        public ConflictViewModel(ZenneTraConflict conflict)
        {
            conflict.Errors.ForEach(c => this.ConflictingItems.Add(new ConflictingItemViewModel(c)));
        }
        #endregion //ctor

        #region Public Method
        public void RemoveItem(ConflictingItemViewModel item)
        {
            ConflictingItems.Remove(item);

            // When a removal leaves a single child, that child is dropped too and this group is
            // removed from the error list.
            if (ConflictingItems.Count == 1)
            {
                ConflictingItems.Clear();
                var ConflictsViewModel = new ViewModelLocator();
                ConflictsViewModel.ConflictsViewModel.Errors.Remove(this);
            }
        }

        public void RemoveAllItems()
        {
            // Iterates a copy, so removals don't change the collection being enumerated. With
            // three items, the first removal leaves two and the second leaves one, which clears
            // the group. The third removal then finds nothing to remove.
            ConflictingItems.ToList().ForEach(x => this.RemoveItem(x));
        }
        #endregion //Privat Methods
    }
}
