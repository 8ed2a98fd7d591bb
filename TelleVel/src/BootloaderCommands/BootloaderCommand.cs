/*
 * Parses and builds bootloader command packets: a header of 16-bit fields for header length,
 * header version, command and data length, followed by the payload. The byte-array constructors
 * check the header, work out how many payload bytes follow and copy them into Data. The
 * parameterless constructor plus caller-set properties prepare a packet that ToByteArray writes
 * out. BootloaderVersion3Command reuses that output logic but parses a 16-byte header with version
 * 0x300.
 */
using System;
using lanbenia.techbase.numeric;

namespace TelleVel.BootloaderCommands
{
    public class BootloaderGeneralCommand : BootloaderCommand
    {
        /// <summary>
        /// An array of commands to help determine Data Flash Commands.
        /// </summary>
        private static ushort[] dataFlashCommands = { 0xDFDF, 0xDFCC, 0xDFEE, 0xDFEB };

        /// <summary>
        /// Defaults for a packet built in code; Command, DataLength and Data are left to the
        /// caller, and Data must hold at least DataLength bytes before ToByteArray runs.
        /// </summary>
        public BootloaderGeneralCommand()
        {
            HeaderLength = 8;
            HeaderVersion = 0x200;
        }

        public BootloaderGeneralCommand(byte[] data, int offset)
        {
            this.HeaderLength = BinaryConvertor.ToUInt16(data, offset, true);

            // The length is checked before the version, so a packet wrong in both reports the
            // length.
            if (this.HeaderLength != 8)
            {
                throw new ArgumentException(Properties.Resources.BootloaderGeneralCommand_BootloaderGeneralCommand_The_header_length_has_to_be_8_but_is_ + this.HeaderLength);
            }

            this.HeaderVersion = BinaryConvertor.ToUInt16(data, offset + 2, true);

            if (this.HeaderVersion != 0x100 && this.HeaderVersion != 0x200)
            {
                throw new ArgumentException(string.Format(Properties.Resources.BootloaderFakeFatCommand_BootloaderFakeFatCommand_The_header__0__is_not_allowed_, this.HeaderVersion));
            }

            this.Command = BinaryConvertor.ToUInt16(data, offset + 4, true);

            // The mask keeps only the 0xDF bits of the high byte, so any command whose high byte
            // has them set (0xDF, but also 0xFF) takes the data-flash path. On that path the
            // payload size comes from the low byte, and the length field at offset 6 is not read.
            if ((this.Command & 0xDF00) == 0xDF00)
            {
                switch (this.Command & 0xFF)
                {
                    case 0xDF:
                        this.DataLength = 0;
                        break;
                    case 0xCC:
                        // For example, command 0xDFCC gives a fixed 1024-byte payload.
                        this.DataLength = 0x400;
                        break;
                    case 0xEE:
                        this.DataLength = 0;
                        break;
                    case 0xEB:
                        this.DataLength = 0;
                        break;
                    default:
                        throw new ArgumentException(string.Format(Properties.Resources.BootloaderGeneralCommand_BootloaderGeneralCommand_Unknown_Data_Flash_Command__0__, this.Command));
                }
            }
            else
            {
                this.DataLength = BinaryConvertor.ToUInt16(data, offset + 6, true);
            }

            this.Data = new byte[this.DataLength];
            // Array.Copy throws ArgumentException when data holds fewer than offset + 8 +
            // DataLength bytes.
            Array.Copy(data, offset + 8, this.Data, 0, this.DataLength);
        }

        public override byte[] ToByteArray()
        {
            // Example: an 8-byte header with DataLength 0x400 gives a 1032-byte array.
            byte[] returnValue = new byte[this.HeaderLength + this.DataLength];

            Array.Copy(BitConverter.GetBytes(BinaryConvertor.ChangeEndian(this.HeaderLength)), 0, returnValue, 0, 2);
            Array.Copy(BitConverter.GetBytes(BinaryConvertor.ChangeEndian(this.HeaderVersion)), 0, returnValue, 2, 2);
            Array.Copy(BitConverter.GetBytes(BinaryConvertor.ChangeEndian(this.Command)), 0, returnValue, 4, 2);
            Array.Copy(BitConverter.GetBytes(BinaryConvertor.ChangeEndian(this.DataLength)), 0, returnValue, 6, 2);
            // The payload starts at HeaderLength, so for a 16-byte header bytes 8 to 15 stay zero.
            Array.Copy(this.Data, 0, returnValue, this.HeaderLength, this.DataLength);

            return returnValue;
        }
    }

    public class BootloaderVersion3Command : BootloaderGeneralCommand
    {
        /// <summary>
        /// The implicit base constructor first sets HeaderLength 8 and HeaderVersion 0x200, and
        /// both are overwritten here. There is no data-flash case: DataLength is always read from
        /// offset 6, and the payload begins at offset + 16.
        /// </summary>
        public BootloaderVersion3Command(byte[] data, int offset)
        {
            this.HeaderLength = BinaryConvertor.ToUInt16(data, offset, true);

            if (this.HeaderLength != 16)
            {
                throw new ArgumentException(Properties.Resources.BootloaderVersion3Command_BootloaderVersion3Command_The_header_length_has_to_be_32_but_is_ + this.HeaderLength);
            }

            this.HeaderVersion = BinaryConvertor.ToUInt16(data, offset + 2, true);

            if (this.HeaderVersion != 0x300)
            {
                throw new ArgumentException(string.Format(Properties.Resources.BootloaderVersion3Command_BootloaderVersion3Command_The_header_version_has_to_be_0x0300_but_is__0_, this.HeaderVersion));
            }

            this.Command = BinaryConvertor.ToUInt16(data, offset + 4, true);
            this.DataLength = BinaryConvertor.ToUInt16(data, offset + 6, true);

            this.Data = new byte[this.DataLength];
            Array.Copy(data, offset + 16, this.Data, 0, this.DataLength);
        }
    }
}
