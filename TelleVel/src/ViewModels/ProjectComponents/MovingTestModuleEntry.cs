/*
 * Models a motor moving test as step data entries in three modes: velocity, positioning and
 * torque. It also holds the cycle count, the loop type and the mode type. Each entry added through
 * AddDataEntry is sorted by runtime type into one of three typed lists and is also kept in the
 * shared DataEntries list. The typed lists are not serialized, so Init rebuilds them from
 * DataEntries after loading. Clone copies the three settings onto the base copy, and an emergency
 * stop is passed on to the callback if one is set.
 */
using System.Xml.Serialization;
using TelleVel.Common;
using TelleVel.Models;
using TelleVel.Models.DataEntries;
using TelleVel.Models.DataEntries.MovingTest;
using TelleVel.Properties;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using TelleVel.Tree.Interfaces;

namespace TelleVel.ViewModels.ProjectComponents;

/// <summary>
///     Represents a motor moving test module entry.
/// </summary>
[Serializable]
public class MovingTestModuleEntry : ComplexModuleEntry, IEmergencyStoppable, IInitiiable
{
    public MovingTestModuleEntry()
    {
        Type = ModuleEntryType.MovingTest;
        ClassVersion = 2;
    }

    [XmlIgnore]
    public List<MovingTestVelocityModeDataEntry> VelocityModeDataEntries { get; set; } = [];

    [XmlIgnore]
    public List<MovingTestPositioningModeDataEntry> PositioningModeDataEntries { get; set; } = [];

    [XmlIgnore]
    public List<MovingTestTorqueModeDataEntry> TorqueModeDataEntries { get; set; } = [];

    /// <summary>
    /// Not serialized, so after loading it stays null until it is assigned again.
    /// </summary>
    [XmlIgnore]
    public EmergencyStopActivated OnEmergencyStopActivated { get; set; }

    /// <summary>
    ///     The number of cycles for keep alive message.
    /// </summary>
    [XmlElement]
    public int NumOfCycles { get; set; }

    /// <summary>
    ///     The motor moving test loop type.
    /// </summary>
    [XmlElement]
    public MovingTestLoopType LoopType { get; set; }

    /// <summary>
    ///     The type of mode.
    /// </summary>
    [XmlElement]
    public MovingTestType ModeType { get; set; }

    /// <summary>
    /// Seeds two checked steps for each mode, and each pair shares the Move 1 and Move 2 names. In
    /// velocity mode the second step differs only by a deceleration of 500 instead of 200. In
    /// positioning mode the second step also moves to 1500 instead of 500. The two torque steps
    /// have the same values.
    /// </summary>
    public override void CreateDefaultDataEntries()
    {
        AddDataEntry(new MovingTestVelocityModeDataEntry
        {
            Name = Resources.MovingTestModuleEntry_CreateDefaultDataEntries_Move_1,
            IsChecked = true,
            Velocity = 50,
            Acceleration = 200,
            Deceleration = 200,
            Pause = 1000
        });
        AddDataEntry(new MovingTestVelocityModeDataEntry
        {
            Name = Resources.MovingTestModuleEntry_CreateDefaultDataEntries_Move_2,
            IsChecked = true,
            Velocity = 50,
            Acceleration = 200,
            Deceleration = 500,
            Pause = 1000
        });

        AddDataEntry(new MovingTestPositioningModeDataEntry
        {
            Name = Resources.MovingTestModuleEntry_CreateDefaultDataEntries_Move_1,
            IsChecked = true,
            Position = 500,
            Velocity = 50,
            Acceleration = 200,
            Deceleration = 200,
            Pause = 1000
        });
        AddDataEntry(new MovingTestPositioningModeDataEntry
        {
            Name = Resources.MovingTestModuleEntry_CreateDefaultDataEntries_Move_2,
            IsChecked = true,
            Position = 1500,
            Velocity = 50,
            Acceleration = 200,
            Deceleration = 500,
            Pause = 1000
        });

        AddDataEntry(new MovingTestTorqueModeDataEntry
        {
            Name = Resources.MovingTestModuleEntry_CreateDefaultDataEntries_Move_1,
            IsChecked = true,
            TargetTorque = 500,
            MaxTorque = 1000,
            TorqueSlope = 200,
            Pause = 1000
        });
        AddDataEntry(new MovingTestTorqueModeDataEntry
        {
            Name = Resources.MovingTestModuleEntry_CreateDefaultDataEntries_Move_2,
            IsChecked = true,
            TargetTorque = 500,
            MaxTorque = 1000,
            TorqueSlope = 200,
            Pause = 1000
        });
    }

    public override void AddDataEntry(DataEntryBase entry, DeviceObjectDictionary.ObjectDictionary DeviceDictionary = null)
    {
        // Positioning is checked before velocity, the same order Init uses when it keeps
        // positioning entries out of the velocity list. An entry of none of the three types goes
        // only into DataEntries.
        if (entry is MovingTestPositioningModeDataEntry positioningModeDataEntry)
        {
            PositioningModeDataEntries.Add(positioningModeDataEntry);
        }
        else if (entry is MovingTestVelocityModeDataEntry velocityModeDataEntry)
        {
            VelocityModeDataEntries.Add(velocityModeDataEntry);
        }
        else if (entry is MovingTestTorqueModeDataEntry torqueModeDataEntry)
        {
            TorqueModeDataEntries.Add(torqueModeDataEntry);
        }

        // The base call appends to DataEntries, stamps the owner ID and marks this module
        // modified. Each typed list therefore keeps the same relative order as DataEntries.
        base.AddDataEntry(entry);
    }

    public override Item Clone(Item item = null, bool newID = false)
    {
        item ??= new MovingTestModuleEntry();
        item = base.Clone(item, newID);
        // The settings are copied only when the item is a MovingTestModuleEntry. Otherwise they
        // are skipped.
        if (item is MovingTestModuleEntry clone)
        {
            clone.NumOfCycles = NumOfCycles;
            clone.LoopType = LoopType;
            clone.ModeType = ModeType;
        }

        return item;
    }

    /// <summary>
    ///     Sorts the data entries of a loaded project into the three step lists.
    /// </summary>
    public void Init()
    {
        // The lists are replaced, not appended to, so calling Init twice or after AddDataEntry
        // does not duplicate entries.
        PositioningModeDataEntries = DataEntries.OfType<MovingTestPositioningModeDataEntry>().ToList();
        // The extra filter keeps any positioning entry out of the velocity list, so each step
        // lands in exactly one list, as it does in AddDataEntry.
        VelocityModeDataEntries = DataEntries.OfType<MovingTestVelocityModeDataEntry>().Where(entry => entry is not MovingTestPositioningModeDataEntry).ToList();
        TorqueModeDataEntries = DataEntries.OfType<MovingTestTorqueModeDataEntry>().ToList();
    }

    public void EmergencyStopActivated()
    {
        // With no callback set, the call does nothing.
        OnEmergencyStopActivated?.Invoke();
    }
}
