/*
 * Column-placed named group of actual value entries. The collection is get-only, so it is never
 * replaced, and entries are added, inserted at an index or removed through the methods.
 */
using System.Collections.ObjectModel;
using TelleVel.ViewModels.ProjectComponents;

namespace TelleVel.Models.DataStructures.Interfaces
{
    public interface IActualValuesPropertyGroup
    {
        short ColumnIndex { get; set; }
        string Name { get; set; }
        ObservableCollection<IActualValueModuleEntry> ActualValuesModuleEntries { get; }

        void AddActualValueModuleEntry(IActualValueModuleEntry actualValueModuleEntry);

        void InsertActualValueModuleEntry(int index, IActualValueModuleEntry actualValueModuleEntry);

        void RemoveActualValueModuleEntry(IActualValueModuleEntry actualValueModuleEntry);
    }
}
