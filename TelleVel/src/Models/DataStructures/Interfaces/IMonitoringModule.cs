/*
 * Named module of actual value groups. The collection is get-only, while groups are added,
 * inserted at an index or removed through the methods.
 */
using System.Collections.ObjectModel;

namespace TelleVel.Models.DataStructures.Interfaces
{
    public interface IMonitoringModule
    {
        string Name { get; set; }
        ObservableCollection<ZenneTraActualValuesGroup> ActualValuesGroups { get; }

        void AddActualValuesGroup(ZenneTraActualValuesGroup actualValuesGroup);

        void InsertActualValuesGroup(int index, ZenneTraActualValuesGroup actualValuesGroup);

        void RemoveActualValuesGroup(ZenneTraActualValuesGroup actualValuesGroup);
    }
}
