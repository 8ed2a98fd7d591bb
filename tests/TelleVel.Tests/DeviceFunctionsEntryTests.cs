/*
 * Tests function entries of a device project: a NanoJ program stored into its data entry and
 * rebuilt by a new entry, emergency stops on motion entries with no panel, copies of a moving
 * test, and editability rules by system state.
 */
using System.IO;
using System.Linq;
using LanbeniaCodeEditor.Models;
using TelleVel.Enums;
using TelleVel.ViewModels.ProjectComponents;
using TelleVel.ViewModels.VisualElementsManagement.Strategies.Editability;
using Xunit;

namespace TelleVel.Tests
{
    public class DeviceFunctionsEntryTests
    {
        [Fact]
        public void AStoredNanoJProgramIsReadBackWithItsFiles()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            var entry = new NanoJModuleEntry { ProjecVersion = "1.2.0", ProjectFolder = folder };
            entry.CreateDefaultDataEntries();
            entry.ProjectModel.Name = "Demo";
            entry.ProjectModel.AddFile(new FileModel { Name = "main.cpp" }, null, "void user() { }");
            // Storing writes the project into SourceCodeDataEntry; the second entry gets only that
            // value and must rebuild name, version and files from it in Init.
            entry.StoreSourceCode();

            var loaded = new NanoJModuleEntry { ProjecVersion = "1.2.0", ProjectFolder = folder };
            loaded.CreateDefaultDataEntries();
            loaded.SourceCodeDataEntry.Value = entry.SourceCodeDataEntry.Value;
            loaded.Init();

            Assert.Equal("Demo", loaded.ProjectModel.Name);
            // The version comes from the entry's ProjecVersion, set alike on both entries.
            Assert.Equal("1.2.0", loaded.ProjectModel.Version);
            Assert.Equal("void user() { }", loaded.ProjectModel.ProjectFiles.Single(f => f.Name == "main.cpp").Content);
        }

        [Fact]
        public void AnEmergencyStopPassesTheMotionEntriesWhosePanelIsNotShown()
        {
            // Passes when neither call throws while no panel of these entries exists.
            new MovingTestModuleEntry().EmergencyStopActivated();
            new AutosetupModuleEntry().EmergencyStopActivated();
        }

        [Fact]
        public void ACopiedMovingTestKeepsItsCyclesLoopAndMode()
        {
            var entry = new MovingTestModuleEntry { NumOfCycles = 7, LoopType = MovingTestLoopType.NumberOfCycles, ModeType = MovingTestType.TorqueMovingTest };

            var copy = (MovingTestModuleEntry)entry.Clone(null, true);

            Assert.Equal((7, MovingTestLoopType.NumberOfCycles, MovingTestType.TorqueMovingTest), (copy.NumOfCycles, copy.LoopType, copy.ModeType));
        }

        [Fact]
        public void AFirmwareFileIsNeitherLoadedNorRemovedWhileTheSystemIsInError()
        {
            var firmware = new StandardFirmwareUpdateEditabilityStrategy();

            // The strategies get null for their first two arguments, and here the system state
            // alone changes the answer.
            Assert.True(firmware.CheckLoadFromFileButtonEditability(null, null, SystemState.Idle));
            Assert.False(firmware.CheckLoadFromFileButtonEditability(null, null, SystemState.Error));
            Assert.False(firmware.CheckRemoveFromProjectButtonEditability(null, null, SystemState.Error));
        }

        [Fact]
        public void TheMovingTestGridIsLockedWhileTheTestRuns()
        {
            Assert.False(new StandardMovingTestEditabilityStrategy().CheckDataGridEditability(null, null, SystemState.MovingTest));
        }
    }
}
