/*
 * Tests bootloader commands read from a byte array at an offset, the header checks of general
 * commands, and the static CRC32/MPEG-2 checksum over little-endian words.
 */
using System;
using System.Collections.Generic;
using TelleVel.BootloaderCommands;
using TelleVel.Utils;
using Xunit;

namespace TelleVel.Tests
{
    public class FirmwareFileTests
    {
        /// <summary>
        /// Builds a command: header length 8 as a big-endian 16-bit field, then version, code and
        /// data length the same way, then the data.
        /// </summary>
        private static byte[] Command(ushort version, ushort code, params byte[] data)
        {
            var bytes = new List<byte> { 0, 8, (byte)(version >> 8), (byte)version, (byte)(code >> 8), (byte)code, (byte)(data.Length >> 8), (byte)data.Length };
            bytes.AddRange(data);
            return bytes.ToArray();
        }

        [Fact]
        public void CommandsOfAFileAreParsedOneAfterAnotherAndWrittenBackUnchanged()
        {
            byte[] first = Command(0x200, 0x0102, 1, 2, 3, 4);
            byte[] second = Command(0x100, 0x0A0B, 9);
            var file = new byte[first.Length + second.Length];
            first.CopyTo(file, 0);
            second.CopyTo(file, first.Length);

            var commands = new List<BootloaderGeneralCommand>();
            for (int offset = 0; offset < file.Length;)
            {
                var command = new BootloaderGeneralCommand(file, offset);
                commands.Add(command);
                // A command ends at its header length plus data length, where the next begins;
                // here the 4-byte command starts at 0 and the 1-byte one at 8 + 4 = 12.
                offset += command.HeaderLength + command.DataLength;
            }

            Assert.Equal(2, commands.Count);
            Assert.Equal(0x0102, commands[0].Command);
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, commands[0].Data);
            Assert.Equal(0x100, commands[1].HeaderVersion);
            Assert.Equal(first, commands[0].ToByteArray());
            Assert.Equal(second, commands[1].ToByteArray());
        }

        [Fact]
        public void DataFlashCommandsTakeTheirLengthFromTheCode()
        {
            var file = new byte[8 + 0x400];
            // The header says no data, but code 0xDFCC makes the command take 0x400 bytes after
            // its header.
            Command(0x200, 0xDFCC).CopyTo(file, 0);
            file[8] = 0x55;

            var command = new BootloaderGeneralCommand(file, 0);

            Assert.Equal(0x400, command.DataLength);
            Assert.Equal(0x55, command.Data[0]);
            // A command with code 0xDF01 and no data after its header is refused.
            Assert.Throws<ArgumentException>(() => new BootloaderGeneralCommand(Command(0x200, 0xDF01), 0));
        }

        [Fact]
        public void HeadersOfAnotherLengthOrVersionAreRejected()
        {
            byte[] wrongLength = Command(0x200, 1);
            // A header length of 16, or version 0x300, is refused by the general command.
            wrongLength[1] = 16;
            Assert.Throws<ArgumentException>(() => new BootloaderGeneralCommand(wrongLength, 0));
            Assert.Throws<ArgumentException>(() => new BootloaderGeneralCommand(Command(0x300, 1), 0));
        }

        [Fact]
        public void ChecksumIsTheCrc32Mpeg2OfTheLittleEndianWords()
        {
            // The checksum is kept in static state, so each calculation starts with Reset.
            CRC32MPEG2.Reset();
            // Offset 1 skips the leading 0x00, and bytes 78 56 34 12 form the word 0x12345678.
            CRC32MPEG2.CalculateChecksum(new byte[] { 0x00, 0x78, 0x56, 0x34, 0x12 }, 1, 4);
            Assert.Equal(0xDF8A8A2Bu, CRC32MPEG2.result);

            // A range that ends inside a word hashes that word padded with zeros.
            CRC32MPEG2.Reset();
            // The three bytes give the word 0x00345678.
            CRC32MPEG2.CalculateChecksum(new byte[] { 0x00, 0x78, 0x56, 0x34 }, 1, 3);
            Assert.Equal(0x94848F51u, CRC32MPEG2.result);
        }
    }
}
