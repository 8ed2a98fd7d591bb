using System;
using System.Xml.Serialization;
using TelleVel.Models.DataEntries.Interfaces;
using TelleVel.Models.Enums;

namespace TelleVel.Models.Other
{
    /// <summary>
    /// The COB-ID word of a PDO (sub index 1 of its communication parameter): the CAN identifier
    /// in the low 11 bits, bit 31 set while the PDO is off. The first four PDOs of each direction
    /// have a fixed identifier, the default one plus the node id, which the device keeps.
    /// </summary>
    [Serializable]
    public class PdoCobID : Item
    {
        private uint value;

        [XmlElement]
        public uint Value
        {
            get => value;
            set
            {
                if (SetProperty(ref this.value, value))
                {
                    RaisePropertyChanged(nameof(CanID));
                }
            }
        }

        [XmlElement]
        public bool IsFixedCobId { get; set; }

        [XmlIgnore]
        public ushort CanID
        {
            get => (ushort)(value & 0x7FF);
            set => Value = (this.value & ~0x7FFu) | (value & 0x7FFu);
        }

        /// <summary>
        /// Checks that the free identifier of a PDO in use lies in the range CANopen leaves to PDOs
        /// (0x180 to 0x57F).
        /// </summary>
        public bool Validate(bool isInUse)
        {
            if (!isInUse || IsFixedCobId || (CanID >= 0x180 && CanID <= 0x57F))
            {
                ClearError(ZenneTraErrorType.PdoInvalidCobId);
                return true;
            }
            SetError(ZenneTraErrorType.PdoInvalidCobId);
            return false;
        }

        /// <summary>
        /// Makes the identifier the default one plus the node id of the system (0 without one).
        /// </summary>
        internal void SetFixedPdoCobId(ICanOpenNodeIdProvider nodeIdProvider, ushort defaultCobId)
        {
            IsFixedCobId = true;
            CanID = (ushort)(defaultCobId + (nodeIdProvider?.CanOpenNodeId ?? 0));
        }

        public override Item Clone(Item item = null, bool newID = false)
        {
            var clone = (PdoCobID)base.Clone(item ?? new PdoCobID(), newID);
            clone.IsFixedCobId = IsFixedCobId;
            clone.Value = Value;
            return clone;
        }
    }
}
