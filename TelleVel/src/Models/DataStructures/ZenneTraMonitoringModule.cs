namespace TelleVel.Models.DataStructures
{
    using TelleVel.Models.DataStructures.Interfaces;
    using TelleVel.Properties;
    using TelleVel.Tree.Interfaces;
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Xml.Serialization;

    /// <summary>
    /// ZenneTra monitoring module.
    /// </summary>
    [Serializable]
    public class ZenneTraMonitoringModule : ZenneTraModule, IMonitoringModule
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ZenneTraMonitoringModule"/> class.
        /// </summary>
        public ZenneTraMonitoringModule()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ZenneTraMonitoringModule"/> class.
        /// </summary>
        /// <param name="source">Source module</param>
        public ZenneTraMonitoringModule(ZenneTraModule source)
        {
            this.Name = source.Name;
            this.IsVisible = source.IsVisible;
            this.IsEditable = source.IsEditable;
            this.Accessibility = source.Accessibility;
            this.Editability = source.Editability;
            this.Version = source.Version;
            this.Parent = source.Parent;

            source.Groups.ToList().ForEach(
                g =>
                    {
                        var group = new ZenneTraActualValuesGroup(g, this);
                        this.AddActualValuesGroup(group);
                    });
        }

        /// <summary>
        /// Gets or sets the list of actual values groups container
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<ZenneTraActualValuesGroup> ActualValuesGroups
        {
            get =>
                new ObservableCollection<ZenneTraActualValuesGroup>(
                    this.GetAllItems().OfType<ZenneTraActualValuesGroup>().ToList());
        }

        /// <summary>
        /// Gets the actual value group 0.
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<ZenneTraActualValuesGroup> ActualValuesGroup0
        {
            get =>
                new ObservableCollection<ZenneTraActualValuesGroup>(
                    this.ActualValuesGroups.Where(x => x.ColumnIndex == 0).ToList());
        }

        /// <summary>
        /// Gets the actual value group 1.
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<ZenneTraActualValuesGroup> ActualValuesGroup1
        {
            get =>
                new ObservableCollection<ZenneTraActualValuesGroup>(
                    this.ActualValuesGroups.Where(x => x.ColumnIndex == 1).ToList());
        }

        /// <summary>
        /// Gets the actual values group 2.
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<ZenneTraActualValuesGroup> ActualValuesGroup2
        {
            get =>
                new ObservableCollection<ZenneTraActualValuesGroup>(
                    this.ActualValuesGroups.Where(x => x.ColumnIndex == 2).ToList());
        }

        /// <summary>
        /// Gets the actual values group 3.
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<ZenneTraActualValuesGroup> ActualValuesGroup3
        {
            get =>
                new ObservableCollection<ZenneTraActualValuesGroup>(
                    this.ActualValuesGroups.Where(x => x.ColumnIndex == 3).ToList());
        }

        /// <summary>
        /// Add the node specified to the ZenneTraMonitoringModule module.
        /// </summary>
        /// <param name="actualValuesGroup">The ZenneTraActualValuesGroup to add.</param>
        public void AddActualValuesGroup(ZenneTraActualValuesGroup actualValuesGroup)
        {
            if (actualValuesGroup is ZenneTraPropertiesGroup)
            {
                this.AddGroup(actualValuesGroup as ZenneTraPropertiesGroup);
                this.RefreshColumns();
            }
            else
            {
                throw new ArgumentException(Resources.ZenneTraMonitoringModule_AddActualValuesGroup_Only_Properties_groups_could_be_added_to_the_project_);
            }
        }

        /// <summary>
        /// Inserts the node specified to the ZenneTraMonitoringModule module.
        /// </summary>
        /// <param name="index">Index of insertion</param>
        /// <param name="actualValuesGroup">The ZenneTraActualValuesGroup to include.</param>
        public void InsertActualValuesGroup(int index, ZenneTraActualValuesGroup actualValuesGroup)
        {
            if (actualValuesGroup is ZenneTraPropertiesGroup)
            {
                this.InsertGroup(index, actualValuesGroup as ZenneTraPropertiesGroup);
                this.RefreshColumns();
            }
            else
            {
                throw new ArgumentException(Resources.ZenneTraMonitoringModule_InsertActualValuesGroup_Only_Properties_groups_could_be_included_to_the_project_);
            }
        }

        /// <summary>
        /// Remove the ZenneTraActualValuesGroup from all its associations.
        /// </summary>
        /// <param name="actualValuesGroup">The ZenneTraActualValuesGroup to remove.</param>
        public void RemoveActualValuesGroup(ZenneTraActualValuesGroup actualValuesGroup)
        {
            if (actualValuesGroup is ZenneTraPropertiesGroup)
            {
                this.RemoveNode((INode<Item>)(actualValuesGroup as ZenneTraPropertiesGroup));
                this.RefreshColumns();
            }
            else
            {
                throw new ArgumentException(Resources.ZenneTraMonitoringModule_RemoveActualValuesGroup_Only_Properties_groups_could_be_handled_in_the_project_);
            }
        }

        /// <summary>
        /// Refreshes the properties related to the columns - so that the MVVC elements
        /// update themselves.
        /// </summary>
        public void RefreshColumns()
        {
            this.RaisePropertyChanged("ActualValuesGroup0");
            this.RaisePropertyChanged("ActualValuesGroup1");
            this.RaisePropertyChanged("ActualValuesGroup2");
            this.RaisePropertyChanged("ActualValuesGroup3");
        }

        /// <summary>
        /// Clone this item
        /// </summary>
        /// <param name="item">The item this object is cloned to</param>
        /// <param name="newID">If TRUE, try to generate a new ID. If FALSE, no new ID is generated</param>
        /// <returns>A reference to the object cloned.</returns>
        public override Item Clone(Item item = null, bool newID = false)
        {
            item = (ZenneTraMonitoringModule)item ?? new ZenneTraMonitoringModule();
            return (ZenneTraMonitoringModule)base.Clone(item, newID);
        }
    }
}
