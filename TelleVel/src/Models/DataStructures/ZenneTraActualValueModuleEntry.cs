/*
 * Turns an existing module entry into an actual-value entry by copying its descriptive fields and
 * cloning its data entry. It then reads the object dictionary index and subindex from that cloned
 * data entry. The Index and Subindex setters mark the entry modified and raise change
 * notifications. Clone runs the base clone first and then copies the three fields declared here.
 */
using System;
using GalaSoft.MvvmLight;
using TelleVel.Models.DataEntries;
using TelleVel.ViewModels.ProjectComponents;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;

namespace TelleVel.Models.DataStructures
{
  [Serializable]
  public class ZenneTraActualValueModuleEntry : ModuleEntry, IActualValueModuleEntry
  {
    public ZenneTraActualValueModuleEntry() { }

    public ZenneTraActualValueModuleEntry(ModuleEntry source, Item parent) : base()
            {
      this.Name = source.Name;
      this.IsVisible = source.IsVisible;
      this.IsEditable = source.IsEditable;
      this.Accessibility = source.Accessibility;
      this.Editability = source.Editability;
      this.Version = source.Version;
      this.Type = source.Type;
      this.ODFormat = source.ODFormat;
      this.HelpTopicIndex = source.HelpTopicIndex;
      this.AutoRefresh = source.AutoRefresh;
      this.Parent = parent;
      // The data entry is cloned, not shared with the source; the true argument matches the newID
      // parameter of this class's own Clone.
      this.DataEntry = (DataEntryBase)source.DataEntry.Clone(null, true);
      IObjectDictionaryElement element = this.DataEntry as IObjectDictionaryElement;
      if (element != null)
                {
        // IsSafeValue is cleared only when the cloned data entry implements
        // IObjectDictionaryElement.
        element.IsSafeValue = false;
      }

      // These go through the property setters, so a freshly built entry already has IsModified set
      // and has raised Index and Subindex notifications.
      this.Index = (this.DataEntry as IObjectDictionaryElement).Index;
      this.Subindex = (this.DataEntry as IObjectDictionaryElement).SubIndex;

      // Every entry built from a source starts with the standard text control, whatever the source
      // used.
      this.ControlType = ActualValuesControlTypeEnum.StandardTextControl;
    }

    private int index;
    private int subIndex;

    [System.Xml.Serialization.XmlElement]
    public int Index
    {
      get 
      {
        return index; 
      }
      set
      {
        index = value;
        IsModified = true;
        RaisePropertyChanged("Index");
      }
    }

    [System.Xml.Serialization.XmlElement]
    public int Subindex
    {
      get 
      {
        return subIndex; 
      }
      set
      {
        subIndex = value;
        IsModified = true;
        RaisePropertyChanged("Subindex");
      }
    }

    [System.Xml.Serialization.XmlElement]
    public ActualValuesControlTypeEnum ControlType { get; set; }

    public override Item Clone(Item item = null, bool newID = false)
    {
      // A passed item is reused as the target; otherwise a new empty entry is created before the
      // base clone fills the inherited fields.
      ZenneTraActualValueModuleEntry a = (ZenneTraActualValueModuleEntry)item ?? new ZenneTraActualValueModuleEntry();
      a = (ZenneTraActualValueModuleEntry)base.Clone(a, newID);

      // Copying through the setters marks the clone as modified.
      a.Index = this.Index;
      a.Subindex = this.Subindex;
      a.ControlType = this.ControlType;

      return a;
    }
  }
}
