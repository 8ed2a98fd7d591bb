/*
 * Tests saving a project tree to a SQLite file and loading it back through DatabaseManager:
 * whole-project export and import, updating an existing file, importing one sub-structure,
 * migrating or dropping nodes of an older kind, and refusing a missing file or another root type.
 * Tree builds project, system, module and a blob entry, and Names lists each item as a
 * slash-joined path so two trees compare as lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using TelleVel.DataManagement.Managers;
using TelleVel.Models;
using TelleVel.Models.DataEntries;
using TelleVel.Models.DataStructures;
using TelleVel.Tree;
using TelleVel.Tree.Interfaces;
using Xunit;

namespace TelleVel.Tests
{
    /// <summary>
    /// A project file is a SQLite database written and read by DatabaseManager through the
    /// repository and the entities' queries. The project classes need WPF (clipboard formats),
    /// which Mono lacks, so the tree here is a plain DataStructure of the same kind.
    /// </summary>
    public class ProjectPersistenceTests : IDisposable
    {
        /// <summary>
        /// A fresh file for each test instance, deleted in Dispose.
        /// </summary>
        private readonly string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".nprj");

        public void Dispose() => File.Delete(file);

        [Fact]
        public void SavedProjectLoadsBackWithSameTreeNamesAndEntries()
        {
            Node project = Tree(out Node system, out Node module, out BlobDataEntry entry);
            var created = new DateTime(2020, 5, 6, 7, 8, 9);
            // A fixed creation time checks that the date survives the round trip to the second.
            project.CreationDate = created;

            new DatabaseManager().ExportToFile(project, file, false);
            Node loaded = new DatabaseManager().ImportFromFile<Node>(file);

            Assert.Equal(project.ID, loaded.ID);
            Assert.Equal(created, loaded.CreationDate);
            Assert.Equal(Names(project), Names(loaded));
            var loadedEntry = (BlobDataEntry)loaded.GetByID(entry.ID);
            // The loaded entry hangs under the module with the same ID and keeps its bytes,
            // including 0xFE and 0xFF.
            Assert.Equal(module.ID, ((Item)loadedEntry.Parent).ID);
            Assert.Equal(new byte[] { 0, 1, 0xFE, 0xFF }, loadedEntry.Value);
            Assert.False(loaded.IsModified);
        }

        [Fact]
        public void SavingAgainUpdatesTheFileInPlace()
        {
            Node project = Tree(out Node system, out Node module, out _);
            project.CreationDate = new DateTime(2021, 1, 2, 3, 4, 5);
            var manager = new DatabaseManager();
            manager.ExportToFile(project, file, false);

            // The apostrophe in the new name must survive the update.
            system.Name = "It's renamed";
            project.RemoveNode(module);
            project.AddNode(system, new Node { Name = "Module 2" });
            // true updates the existing file: the removed module and its entry leave no rows, so
            // three structures remain (project, system, Module 2) with two relations.
            manager.ExportToFile(project, file, true);

            Node loaded = manager.ImportFromFile<Node>(file);
            Assert.Equal(Names(project), Names(loaded));
            Assert.Equal(new DateTime(2021, 1, 2, 3, 4, 5), loaded.CreationDate);
            using (var connection = new SQLiteConnection("Data Source=" + file))
            {
                connection.Open();
                Assert.Equal(3L, new SQLiteCommand("SELECT COUNT(*) FROM DataStructures", connection).ExecuteScalar());
                Assert.Equal(2L, new SQLiteCommand("SELECT COUNT(*) FROM Relations", connection).ExecuteScalar());
            }
        }

        [Fact]
        public void ImportTakesOneStructureOutOfTheFile()
        {
            Node project = Tree(out Node system, out _, out _);
            var manager = new DatabaseManager();
            manager.ExportToFile(project, file, false);

            // Import takes the structure with the given ID as a root with no parent.
            Node loaded = manager.Import<Node>(file, system.ID.ToString());

            Assert.Null(loaded.Parent);
            Assert.Equal(Names(system), Names(loaded));
            // The module is the system's first child and the entry the module's, and the blob is
            // read back by that module's ID.
            Assert.Equal(new byte[] { 0, 1, 0xFE, 0xFF }, manager.GetBlobItems(file, loaded.Siblings[0].Siblings[0].ID.ToString()).Last());
        }

        [Fact]
        public void OldNodesAreMigratedOrDroppedOnImport()
        {
            Node project = Tree(out Node system, out _, out _);
            // The OldNode with Replace becomes a NewNode on import; the other returns null from
            // Migrate and is dropped.
            project.AddNode(system, new OldNode { Name = "old", Replace = true });
            project.AddNode(system, new OldNode { Name = "broken" });
            var manager = new DatabaseManager();
            manager.ExportToFile(project, file, false);

            Node loaded = manager.ImportFromFile<Node>(file);

            Assert.True(manager.IsProjectMigrated);
            Assert.Equal(new[] { "Module", "old (migrated)" }, loaded.Siblings[0].Siblings.Select(s => ((Item)s).Name));
        }

        [Fact]
        public void MissingFileOrOtherStructureTypeIsRefused()
        {
            Assert.Throws<FileNotFoundException>(() => new DatabaseManager().ImportFromFile<Node>(file));

            new DatabaseManager().ExportToFile(new Node { Name = "other" }, file, false);
            // Asking for NewNode from a file whose root is a Node gives null.
            Assert.Null(new DatabaseManager().ImportFromFile<NewNode>(file));
        }

        private static Node Tree(out Node system, out Node module, out BlobDataEntry entry)
        {
            var project = new Node { Name = "Project" };
            system = new Node { Name = "System" };
            module = new Node { Name = "Module" };
            entry = new BlobDataEntry { Name = "FW file", Value = new byte[] { 0, 1, 0xFE, 0xFF } };
            project.AddNode(project, system);
            project.AddNode(system, module);
            project.AddNode(module, entry);
            return project;
        }

        private static List<string> Names(Item item) =>
            new[] { item.Name }.Concat(item.Siblings.SelectMany(s => Names((Item)s).Select(n => item.Name + "/" + n))).ToList();

        /// <summary>A tree node that keeps its children as tree nodes, like the project's structures.</summary>
        public class Node : DataStructure
        {
            public override void AddNode(INode<Item> node) => AddNode(this, node);

            /// <summary>
            /// Children are linked through the tree node interface, so parent and child must both
            /// implement ITreeNode&lt;Item&gt;.
            /// </summary>
            public override void AddNode(INode<Item> parent, INode<Item> node) => ((ITreeNode<Item>)parent).AddTreeNode((ITreeNode<Item>)node);

            /// <summary>
            /// Detaches the node from its own parent, whichever node this is called on.
            /// </summary>
            public override void RemoveNode(INode<Item> node) => ((ITreeNode<Item>)node).Parent.RemoveTreeNode((ITreeNode<Item>)node);

            /// <summary>
            /// Lists this node, then its descendants depth-first; nested structures add their own
            /// lists, other children only themselves.
            /// </summary>
            public override ObservableCollection<Item> GetAllItems() =>
                new ObservableCollection<Item>(new Item[] { this }.Concat(Siblings.SelectMany(s => s is DataStructure d ? d.GetAllItems() : new ObservableCollection<Item> { (Item)s })));

            public override ObservableCollection<INode<Item>> GetAllNodes() => new ObservableCollection<INode<Item>>(GetAllItems());

            /// <summary>
            /// Gathers the parent-child relations of every child, passing this node's ID as both
            /// arguments.
            /// </summary>
            public override List<ParentChildRelationshipEntity> GetRelationships() => Siblings.SelectMany(s => s.GetChildrenRelationships(ID, ID)).ToList();

            /// <summary>
            /// Relinks each saved relation by looking parent and child up by ID in the loaded
            /// items; First throws if one is missing.
            /// </summary>
            public override void BuildStructure(List<INode<Item>> items, List<ParentChildRelationshipEntity> relations) =>
                relations.ForEach(r => AddNode(items.First(i => i.ID == r.ParentID), items.First(i => i.ID == r.ChildID)));

            /// <summary>
            /// Returns false without writing; saving goes through DatabaseManager.
            /// </summary>
            public override bool SaveToFile(string fileName) => false;
        }

        /// <summary>A node of an older version: it migrates to a new one, or is dropped.</summary>
        public class OldNode : Node
        {
            public bool Replace { get; set; }

            /// <summary>
            /// Without Replace it returns null so the node is dropped; otherwise it gives a NewNode
            /// with the same ID and the name suffixed " (migrated)".
            /// </summary>
            public override Item Migrate(List<ParentChildRelationshipEntity> relations, IReadOnlyList<INode<Item>> nodes)
            {
                if (!Replace) return null;
                var node = new NewNode { Name = Name + " (migrated)" };
                node.SetID(ID);
                return node;
            }
        }

        public class NewNode : Node
        {
        }
    }
}
