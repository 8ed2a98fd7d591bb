/*
 * Tests the recent-projects, template and help services and the theme store, each against its own
 * temporary folder. The constructor points AppConfig.Paths at a new folder under the temp
 * directory before each test, and Dispose deletes that folder afterwards. Files written by one
 * test therefore never reach another. The services announce changes through
 * WeakReferenceMessenger.Default. A test registers a throwaway recipient, keeps the last announced
 * collection and unregisters it once done.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using CommunityToolkit.Mvvm.Messaging;
using lanbenia.pnds.core;
using lanbenia.pnds.model.files;
using lanbenia.pnds.service.files;
using lanbenia.pnds.service.help;
using lanbenia.pnds.view.style.Themes;
using lanbenia.wpfbase.messages;
using Xunit;

namespace lanbenia.pnds.service.Tests
{
    // One class: the tests share AppConfig.Paths and the default messenger, so they must not run in parallel.
    public class ServiceTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new class instance for every test, so each test gets a fresh GUID folder
        /// holding docs and appdata.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "pnds-tests-" + Guid.NewGuid().ToString("N"));

        public ServiceTests() => AppConfig.Paths = new AppPaths(Path.Combine(_root, "docs"), Path.Combine(_root, "appdata"));

        public void Dispose()
        {
            // Deleting a missing folder throws, so existence is checked first; the recursive
            // delete removes everything the services wrote.
            if (Directory.Exists(_root)) Directory.Delete(_root, true);
        }

        [Fact]
        public void LoadedProjectsAreKeptLatestFirstAndPersistedWithTheTheme()
        {
            var service = new RecentProjectsManagementService();
            var recipient = new object();
            ObservableCollection<NprjFile> announced = null;
            // The handler keeps only the latest collection, so the assertions see the state after
            // the last add.
            WeakReferenceMessenger.Default.Register<RecentFilesChangedMessage>(recipient, (r, m) => announced = m.Value);

            service.AddRecentFile(new NprjFile { FilePath = "/p/a.nprj", ProjectName = "a" });
            service.AddRecentFile(new NprjFile { FilePath = "/p/b.nprj", ProjectName = "b" });
            // Adding a.nprj again moves it to the front rather than listing it twice, so the
            // expected order is a, b.
            service.AddRecentFile(new NprjFile { FilePath = "/p/a.nprj", ProjectName = "a" });
            service.UpdateTheme("Dark");
            WeakReferenceMessenger.Default.UnregisterAll(recipient);

            Assert.Equal(new[] { "a", "b" }, announced.Select(f => f.ProjectName));
            // A second instance reads from the same appdata folder, which shows the list and the
            // theme were written to disk and not only kept in memory.
            var reloaded = new RecentProjectsManagementService();
            Assert.Equal(new[] { "/p/a.nprj", "/p/b.nprj" }, reloaded.GetRecentFiles().Select(f => f.FilePath));
            Assert.Equal("Dark", reloaded.ThemeName);
        }

        [Fact]
        public void CustomTemplatesAreAddedAndRemovedThroughMessages()
        {
            var service = new TemplateManagementService();
            var recipient = new object();
            ObservableCollection<NprjFile> announced = null;
            WeakReferenceMessenger.Default.Register<TemplateListChangedMessage>(recipient, (r, m) => announced = m.Value);
            string project = Path.Combine(AppConfig.Paths.ProjectFolder, "Axis.nprj");
            File.WriteAllText(project, "project");

            // The service handles this message itself; the announced template is a separate file
            // with the same content, since the source file still exists at the end.
            WeakReferenceMessenger.Default.Send(new AddTemplateMessage(project));
            NprjFile template = Assert.Single(announced);
            Assert.Equal("Axis", template.ProjectName);
            Assert.Equal("project", File.ReadAllText(template.FilePath));

            // Removing by the source path leaves the template, because the template lives at its
            // own path.
            WeakReferenceMessenger.Default.Send(new RemoveTemplateMessage(new NprjFile { FilePath = project }));
            Assert.Single(service.GetTemplateList());
            WeakReferenceMessenger.Default.Send(new RemoveTemplateMessage(template));
            WeakReferenceMessenger.Default.UnregisterAll(recipient);
            // The service registered itself with the default messenger, so it is unregistered too
            // and does not keep receiving messages after this test.
            WeakReferenceMessenger.Default.UnregisterAll(service);

            Assert.Empty(announced);
            Assert.True(File.Exists(project));
        }

        [Fact]
        public void HelpTopicsAreLoadedAndHistoryGoesBack()
        {
            var help = new HelpService();

            string controlword = help.LoadHelpTopic("od_6040_00");
            Assert.Equal("6040h Controlword", help.CurrentHelpInfo.Caption);
            Assert.Equal(0x6040, help.CurrentHelpInfo.OdIndex);
            Assert.True(File.Exists(new Uri(controlword).LocalPath));

            // An index with no help page falls back to the index page but still records the parsed
            // index.
            string missing = help.LoadHelpTopic("od_1000_00");
            Assert.EndsWith("/help/index.html", missing);
            Assert.Equal((ushort)0x1000, help.CurrentHelpInfo.OdIndex);
            // Loading the topic that is already current adds no history entry, so history holds
            // only the 6040 topic.
            help.LoadHelpTopic("od_1000_00");
            Assert.Single(help.History);

            // Moving back one step returns the earlier URI and removes that entry from history.
            Assert.Equal(controlword, help.HistoryMoveBack(1));
            Assert.Equal("od_6040_00", help.CurrentHelpInfo.Topic);
            Assert.Empty(help.History);

            // An empty topic returns null and clears the current info.
            Assert.Null(help.LoadHelpTopic(string.Empty));
            Assert.Null(help.CurrentHelpInfo);
        }

        [Fact]
        public void ThemesAreCreatedSavedAndDeleted()
        {
            // The store is expected to start with exactly one theme, the standard one.
            Theme standard = Assert.Single(Theme.LoadThemes());

            Theme created = Theme.CreateTheme();
            created.Colors["ReferenceErrorBrush"] = "#FF000000";
            created.Name = "Mine";
            Theme.SaveTheme(created);
            // Afterwards only the standard theme and "Mine" are expected, so nothing saved under
            // the default name remains.
            Theme.DeleteTheme("New theme");

            Assert.Equal(new[] { standard.Name, "Mine" }, Theme.LoadThemes().Select(t => t.Name));
            Assert.Equal("#FF000000", Theme.LoadThemes().Single(t => t.Name == "Mine").Colors["ReferenceErrorBrush"]);
            Theme.DeleteTheme("Mine");
            // Deleting the standard theme still leaves one theme with its colors, so the standard
            // theme is restored.
            Theme.DeleteTheme(standard.Name);
            Assert.Equal(standard.Colors, Assert.Single(Theme.LoadThemes()).Colors);
        }
    }
}
