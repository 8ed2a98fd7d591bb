/*
 * Groups module entries under a module and keeps their order in each entry's PositionNo rather
 * than in the order of the tree nodes. ModuleEntries is rebuilt on every read and sorted by
 * PositionNo, and the add, insert and move methods number entries against that sorted view.
 * Numbers stay unique but can leave gaps. AddModuleEntry also points every data entry at the
 * project found by climbing to the owning module's system.
 */
using TelleVel.Models.DataEntries;
using TelleVel.ViewModels.ProjectComponents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;

namespace TelleVel.Models.DataStructures
{
  /// <summary>
  /// Defines a node for the project tree, which can contain subnodes.
  /// </summary>
  [Serializable]
  public class ZenneTraPropertiesGroup : ZenneTraProjectDataStructure, IPropertiesGroup
  {
    #region Constructors

    public ZenneTraPropertiesGroup() : base()
    {
    }

    public ZenneTraPropertiesGroup(string name) : base()
    {
      Name = name;
    }

    public ZenneTraPropertiesGroup(string name, List<ModuleEntry> moduleEntries) : this(name)
    {
      moduleEntries.ForEach(x => AddTreeNode(x));
    }

    /// <summary>
    /// Passes the same ModuleEntry objects, not copies, to AddTreeNode for the new group.
    /// </summary>
    public ZenneTraPropertiesGroup(ZenneTraPropertiesGroup initObject) : this(initObject.Name, initObject.ModuleEntries.ToList())
    {
    }
    #endregion

    #region Properties

    [XmlIgnore]
    public override ObservableCollection<ModuleEntry> ModuleEntries
    {
      get
      {
        ObservableCollection<ModuleEntry> moduleEntries = new ObservableCollection<ModuleEntry>();
        // Sorting by PositionNo makes index positions used by the add, insert and move methods
        // mean display order.
        List<ModuleEntry> list = GetAllItems().OfType<ModuleEntry>().OrderBy(me => me.PositionNo).ToList();
        foreach (ModuleEntry moduleEntry in list)
        {
          if (moduleEntry is ModuleEntry moduleEntry2)
          {
            moduleEntries.Add(moduleEntry2);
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

    public void AddModuleEntry(ModuleEntry moduleEntry)
    {
      // Next number is last sorted PositionNo plus one, or 0 when empty: entries numbered 0, 1, 4
      // give the new entry 5.
      moduleEntry.PositionNo = ModuleEntries.Count > 0 ? ModuleEntries[ModuleEntries.Count - 1].PositionNo + 1 : 0;
      AddTreeNode(moduleEntry);
      foreach (DataEntryBase dataEntry in DataEntries)
      {
        dataEntry.OwnerID = OwnerID;
        // Needs the group to sit under a ZenneTraModule inside a system, because the project is
        // reached through GetZenneTraSystem.
        dataEntry.Owner = GetZenneTraSystem().GetZenneTraProject();
      }
    }

    public void InsertModuleEntry(ModuleEntry moduleEntry, int position)
    {
      ObservableCollection<ModuleEntry> entries = ModuleEntries;
      // The new entry takes the number of the entry now at position, or follows the last one when
      // appending; entries 0, 1, 2 with position 1 give the new entry 1 and shift the old ones to
      // 2 and 3.
      moduleEntry.PositionNo = position < entries.Count ? entries[position].PositionNo : (position > 0 ? entries[position - 1].PositionNo + 1 : 0);
      for (int me = position; me < entries.Count; me++)
      {
        entries[me].PositionNo++;
      }
      InsertTreeNode(position, moduleEntry);
    }

    /// <summary>
    /// Moves a module entry from one position of the collection to another.
    /// </summary>
    /// <param name="oldPositon">Original position of the module entry.</param>
    /// <param name="newPosition">New position of the module entry.</param>
    public void MoveModuleEntry(int oldPositon, int newPosition)
    {
      // Out-of-range positions are ignored without any change.
      if ((oldPositon >= 0) && (oldPositon < ModuleEntries.Count)
          && (newPosition >= 0) && (newPosition < ModuleEntries.Count))
      {
        ModuleEntry movedEntry = ModuleEntries[oldPositon];
        ModuleEntry me2 = ModuleEntries[newPosition];
        // Moving up renumbers the target and everything after it; moving down only what follows
        // the target. Positions 0–3 moving 3 to 1: target 1 becomes 2, the others after it shift,
        // the moved entry gets 1.
        List<ModuleEntry> reorganizendMes = ModuleEntries.Where(me => (oldPositon > newPosition) ? me.PositionNo >= me2.PositionNo : me.PositionNo > me2.PositionNo).ToList();
        reorganizendMes.ForEach(me => me.PositionNo++);
        movedEntry.PositionNo = (oldPositon > newPosition) ? (me2.PositionNo - 1) : (me2.PositionNo + 1);
      }
    }

    /// <summary>
    /// Returns null when there is no parent; otherwise the parent is treated as a ZenneTraModule.
    /// </summary>
    public ZenneTraSystem GetZenneTraSystem()
      => this.Parent != null ? (this.Parent as ZenneTraModule).GetZenneTraSystem() : null;

    public override Item Clone(Item item = null, bool newID = false)
    {
      ZenneTraPropertiesGroup newProjectDataStructure = (ZenneTraPropertiesGroup)item ?? new ZenneTraPropertiesGroup();
      newProjectDataStructure = (ZenneTraPropertiesGroup)base.Clone(newProjectDataStructure, newID);
      return newProjectDataStructure;
    }
    #endregion
  }
}
