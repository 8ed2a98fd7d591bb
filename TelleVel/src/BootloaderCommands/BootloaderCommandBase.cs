using System;
using System.Collections.Generic;
using lanbenia.techbase.numeric;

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

        /// <summary>
        /// Reads a firmware file as the commands it is made of, one after another to its end; a
        /// 16-byte header is a version 3 command. Throws ArgumentException for a file that is empty,
        /// cut short or holds a header that is not allowed.
        /// </summary>
        public static List<BootloaderCommand> ParseFile(byte[] file)
        {
            var commands = new List<BootloaderCommand>();
            for (int offset = 0; offset < file.Length;)
            {
                if (file.Length - offset < 8)
                {
                    throw new ArgumentException("The file ends inside a command header.");
                }
                BootloaderCommand command = BinaryConvertor.ToUInt16(file, offset, true) == 16
                    ? new BootloaderVersion3Command(file, offset)
                    : new BootloaderGeneralCommand(file, offset);
                commands.Add(command);
                offset += command.HeaderLength + command.DataLength;
            }
            if (commands.Count == 0)
            {
                throw new ArgumentException("The file holds no commands.");
            }
            return commands;
        }
    }
}
