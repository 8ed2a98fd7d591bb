/*
 * Tags a module entry as the autosetup kind and hands an emergency stop to whatever callback is
 * set; it adds no data entries of its own.
 */
using System.Xml.Serialization;
using TelleVel.Common;
using TelleVel.Models;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;

namespace TelleVel.ViewModels.ProjectComponents;

/// <summary>
///     Represents a autosetup module entry.
/// </summary>
[Serializable]

public class AutosetupModuleEntry : ComplexModuleEntry, IEmergencyStoppable
{
    [XmlIgnore]
    public EmergencyStopActivated OnEmergencyStopActivated { get; set; }

    public override void CreateDefaultDataEntries()
    {
        Type = ModuleEntryType.Autosetup;
    }

    public override Item Clone(Item item = null, bool newID = false)
    {
        // A new instance is made only when the caller passes none, so the base copy always fills
        // an object of this type.
        item ??= new AutosetupModuleEntry();
        item = base.Clone(item, newID);

        return item;
    }

    public void EmergencyStopActivated()
    {
        OnEmergencyStopActivated?.Invoke();
    }
}
