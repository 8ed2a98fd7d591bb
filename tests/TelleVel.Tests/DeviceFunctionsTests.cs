/*
 * Tests the NanoJ build and firmware file parsing: a build turns //@ annotations in the source
 * into grouped variables and yields an image with a header, a failed build yields no image and
 * reports errors by file and line on the console, and a firmware byte array splits into commands
 * by header version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanbeniaCodeEditor.Models;
using LanbeniaCodeEditor.ViewModel;
using TelleVel.BootloaderCommands;
using TelleVel.Models.Enums;
using TelleVel.Models.NanoJ;
using TelleVel.NanoJ;
using Xunit;

namespace TelleVel.Tests
{
    public class DeviceFunctionsTests
    {
        /// <summary>
        /// Wraps source text as main.cpp of a one-file project.
        /// </summary>
        private static ProjectModel Project(string main)
        {
            var project = new ProjectModel { Name = "Demo", Version = "1.0.0" };
            project.AddFile(new FileModel { Name = "main.cpp" }, null, main);
            return project;
        }

        [Fact]
        public void ABuildGivesTheImageAndTheVariablesTheProgramDeclares()
        {
            var console = new MessageConsoleViewModel();
            // Each //@ line declares a group or a control with name, object address, quoted
            // description and options; the brace inside a comment and the one inside a string must
            // not upset the build.
            var project = Project("//@group Motion \"Motion settings\"\n"
                + "//@NG_CombBox Mode 0x2400:01 \"Mode\" value=1 values=0:Off|1:On\n"
                + "//@NG_8Din Inputs 0x2400:02 \"Inputs\" value=0301 readonly\n"
                + "void user() { /* { */ od_write(0x2400, \"}\"); }\n");

            NanoJBuildResult result = new NanoJBuilder(console).Build(project);

            Assert.Equal("NJB1", System.Text.Encoding.ASCII.GetString(result.Binary, 0, 4));
            // The four bytes after the "NJB1" magic hold the image length minus 12.
            Assert.Equal(result.Binary.Length - 12, BitConverter.ToInt32(result.Binary, 4));
            NanoJVariableArray group = Assert.Single(result.Variables);
            Assert.Equal("Motion settings", group.Description);
            Assert.Equal(new[] { "Off", "On" }, group.Variables[0].AllowedValues.Select(v => v.Name));
            Assert.Equal(1, group.Variables[0].GetValueAsInt());
            Assert.Equal(NanoJVisualComponents.NG_8Din, group.Variables[1].ControlType);
            // value=0301 is taken as 0x301 for the 8-input control, and readonly sets Enabled to
            // 0.
            Assert.Equal(0x301, group.Variables[1].GetValueAsInt());
            Assert.Equal(0, group.Variables[1].Enabled);
            Assert.StartsWith("Build succeeded", console.Messages.Last());
        }

        [Fact]
        public void ABuildWithErrorsGivesNoImageAndListsTheErrorsByLine()
        {
            var console = new MessageConsoleViewModel();
            // Errors sit on known lines: a missing include on 1, an unknown control on 2, an
            // address without subindex on 3 and an unclosed parenthesis on 5.
            var project = Project("#include \"missing.h\"\n//@NG_Slider Speed 0x2400:01 \"Speed\"\n//@NG_TextBox Speed 2400 \"Speed\"\nvoid user() {\n  if (x > 1 {\n}\n");

            NanoJBuildResult result = new NanoJBuilder(console).Build(project);

            Assert.Null(result.Binary);
            Assert.Contains("main.cpp(1): error: cannot open include file 'missing.h'", console.Messages);
            Assert.Contains(console.Messages, m => m.StartsWith("main.cpp(5): error: '('"));
            Assert.Contains("main.cpp(2): unknown control 'NG_Slider'", console.Messages);
            Assert.Contains(console.Messages, m => m.StartsWith("main.cpp(3): 'Speed' needs an object address"));
            // Five errors are counted, though only four are checked by their text here.
            Assert.StartsWith("Build failed: 5 error(s)", console.Messages.Last());
        }

        [Fact]
        public void AFirmwareFileIsReadAsItsCommandsWithVersion3HeadersAndRefusedWhenCut()
        {
            byte[] general = { 0, 8, 2, 0, 0, 1, 0, 2, 0xAA, 0xBB };
            byte[] version3 = { 0, 16, 3, 0, 0, 2, 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0xCC };
            byte[] file = general.Concat(version3).ToArray();

            // Each command's header decides its class: the first is a general command, the second
            // a version-3 command whose data is its last byte.
            List<BootloaderCommand> commands = BootloaderCommand.ParseFile(file);

            Assert.IsType<BootloaderGeneralCommand>(commands[0]);
            Assert.IsType<BootloaderVersion3Command>(commands[1]);
            Assert.Equal(new byte[] { 0xCC }, commands[1].Data);
            Assert.Equal(version3, commands[1].ToByteArray());
            // A file cut by one byte, a trailing header fragment or an empty array is refused.
            Assert.Throws<ArgumentException>(() => BootloaderCommand.ParseFile(file.Take(file.Length - 1).ToArray()));
            Assert.Throws<ArgumentException>(() => BootloaderCommand.ParseFile(general.Concat(new byte[] { 0, 8 }).ToArray()));
            Assert.Throws<ArgumentException>(() => BootloaderCommand.ParseFile(new byte[0]));
        }
    }
}
