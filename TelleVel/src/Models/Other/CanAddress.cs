using System;

namespace TelleVel.Models.Other
{
    /// <summary>
    /// An object mapped into a PDO. The mapping parameter packs it as index (16 bits), sub index
    /// (8 bits) and length in bits (8 bits): 0x60410010 is 0x6041:00 with 16 bits.
    /// </summary>
    [Serializable]
    public class CanAddress
    {
        public CanAddress()
        {
        }

        public CanAddress(int pdoMappingParameter)
        {
            Index = (ushort)((uint)pdoMappingParameter >> 16);
            SubIndex = (byte)(pdoMappingParameter >> 8);
            ObjectLength = (byte)pdoMappingParameter;
        }

        public ushort Index { get; set; }

        public byte SubIndex { get; set; }

        public byte ObjectLength { get; set; }

        public string Description { get; set; }

        public int ToPdoMappingParameter() => (Index << 16) | (SubIndex << 8) | ObjectLength;

        public override string ToString() => $"0x{Index:X4}:{SubIndex:X2} {Description}";
    }
}
