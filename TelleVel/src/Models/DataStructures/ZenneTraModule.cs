/*
 * Represents a module node in the project tree whose typed views (groups, module entries, data
 * entries) are all filtered from the items returned by GetAllItems. Each of those properties
 * builds a new collection on every read, so adding to or removing from the returned collection
 * does not change the tree; AddGroup and InsertGroup go through the tree-node methods instead. The
 * lookup methods walk up through Parent, allowing an optional modules group between the module and
 * its system.
 */
using TelleVel.Models.DataEntries;
using TelleVel.ViewModels.ProjectComponents;
using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace TelleVel.Models.DataStructures
{
  [Serializable]
  public class ZenneTraModule : ZenneTraProjectDataStructure, IModule
  {
    public ZenneTraModule() : base()
    {
    }

    #region Properties

    [XmlElement]
    public bool AutoImportActualValues { get; set; }

    [XmlIgnore]
    public ObservableCollection<ZenneTraPropertiesGroup> Groups
    {
      get
      {
        ObservableCollection<ZenneTraPropertiesGroup> groups = new ObservableCollection<ZenneTraPropertiesGroup>();
        ObservableCollection<Item> allItems = GetAllItems();
        foreach (Item item in allItems)
        {
          if (item is ZenneTraPropertiesGroup zenneTraPropertiesGroup)
          {
            groups.Add(zenneTraPropertiesGroup);
          }
        }
        return groups;
      }
    }

    [XmlIgnore]
    public override ObservableCollection<ModuleEntry> ModuleEntries
    {
      get
      {
        ObservableCollection<ModuleEntry> moduleEntries = new ObservableCollection<ModuleEntry>();
        ObservableCollection<Item> allItems = GetAllItems();
        foreach (Item item in allItems)
        {
          if (item is ModuleEntry moduleEntry)
          {
            moduleEntries.Add(moduleEntry);
          }
        }
        return moduleEntries;
      }
    }

    [XmlIgnore]
    public override ObservableCollection<DataEntryBase> DataEntries
    {
      get
      {
        ObservableCollection<DataEntryBase> dataEntries = new ObservableCollection<DataEntryBase>();
        ObservableCollection<Item> allItems = GetAllItems();
        foreach (Item item in allItems)
        {
          if (item is DataEntryBase dataEntry)
          {
            dataEntries.Add(dataEntry);
          }
        }
        return dataEntries;
      }
    }

    #endregion

    #region Members

    public void AddGroup(ZenneTraPropertiesGroup propertyGroup)
    {
      AddTreeNode(propertyGroup);
    }

    public void InsertGroup(int index, ZenneTraPropertiesGroup propertyGroup)
    {
      InsertTreeNode(index, propertyGroup);
    }

    public ZenneTraModulesGroup GetZenneTraModulesGroup()
    {
      if (Parent is ZenneTraModulesGroup)
      {
        return Parent as ZenneTraModulesGroup ?? null;
      }
      else
      {
        return null;
      };
    }

    /// <summary>
    /// With a modules group the system is two levels up (module → group → system), otherwise the
    /// direct Parent; a Parent of another type makes the cast throw.
    /// </summary>
    public ZenneTraSystem GetZenneTraSystem()
    {
      if (Parent is ZenneTraModulesGroup)
      {
        return (ZenneTraSystem)(Parent as ZenneTraModulesGroup).Parent ?? null;
      }
      else
      {
        return (ZenneTraSystem)Parent ?? null;
      };
    }

    /// <summary>
    /// Climbs one level above the system found the same way as in GetZenneTraSystem, so the same
    /// parent layout is required.
    /// </summary>
    public ZenneTraProject GetZenneTraProject()
    {
      if (Parent is ZenneTraModulesGroup)
      {
        return (ZenneTraProject)((ZenneTraSystem)(Parent as ZenneTraModulesGroup).Parent).Parent ?? null;
      }
      else
      {
        return (ZenneTraProject)((ZenneTraSystem)Parent).Parent ?? null;
      };
    }

    /// <summary>
    /// Defaults newID to false; the base clone runs first, then Name and AutoImportActualValues are
    /// copied onto the target.
    /// </summary>
    public override Item Clone(Item item = null, bool newID = false)
    {
      ZenneTraModule newModule = (ZenneTraModule)item ?? new ZenneTraModule();
      newModule = (ZenneTraModule)base.Clone(newModule, newID);
      newModule.Name = Name;
      newModule.AutoImportActualValues = AutoImportActualValues;
      return newModule;
    }
    #endregion
  }
}
