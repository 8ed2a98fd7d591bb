namespace TelleVel.BootloaderCommands
{
    /// <summary>
    /// A command of a firmware file for the device's bootloader: a big-endian header (length,
    /// version, command code, data length) followed by the data.
    /// </summary>
    public abstract class BootloaderCommand
    {
        public ushort HeaderLength { get; set; }

        public ushort HeaderVersion { get; set; }

        public ushort Command { get; set; }

        public ushort DataLength { get; set; }

        public byte[] Data { get; set; } = new byte[0];

        /// <summary>The command as it is sent: header and data.</summary>
        public abstract byte[] ToByteArray();
    }
}
