/*
 * Persists a tree of items to a SQLite file and rebuilds it from one. Export serializes every node
 * with XmlSerializer into BLOBs, keeps one DataStructures row per node keyed by its ID, and
 * replaces the Relations rows tagged with the root's ID; node and blob writes share one
 * transaction. Import deserializes each stored node whose type resolves and that has content, lets
 * each node migrate itself, picks the root, and builds the tree only from relations reachable
 * below it. It then repairs and initializes the items and clears their modified flags.
 * IsProjectMigrated is reset at each import and set when a node migrates into another object.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using TelleVel.DataAccessLayer;
using TelleVel.Models;
using TelleVel.Models.DataEntries;
using TelleVel.Models.DataStructures;
using TelleVel.Models.Entities;
using TelleVel.Tree;
using TelleVel.Tree.Interfaces;

namespace TelleVel.DataManagement.Managers
{
    /// <summary>
    /// Writes a data structure (a project, system, modules group, module, controls group or
    /// oscilloscope) to a SQLite file and reads it back: one DataStructures row per node, the
    /// node's XML body (and the value of a BLOB data entry) in BLOBs, the tree in Relations.
    /// </summary>
    public class DatabaseManager
    {
        /// <summary>
        /// Whether the last import changed nodes of an older version (see <see cref="Item.Migrate"/>).
        /// </summary>
        public bool IsProjectMigrated { get; set; }

        /// <summary>
        /// Writes the structure to the file. With <paramref name="updateExisting"/> an existing file
        /// is updated in place (rows keep their creation dates, nodes gone are deleted);
        /// otherwise the file is written anew.
        /// </summary>
        public void ExportToFile(DataStructure dataStructure, string fileName, bool updateExisting)
        {
            // The nodes are gathered first so that ProcessBeforeSave runs on all of them, with the
            // whole structure at hand, before any node is serialized.
            List<Item> nodes = dataStructure.GetAllItems().ToList();
            nodes.OfType<IProcessableBeforeSaving>().ToList().ForEach(n => n.ProcessBeforeSave(dataStructure));

            // Without updateExisting the old file is removed so no rows of it survive; with it,
            // the stored rows are matched by ID below.
            if (!updateExisting && File.Exists(fileName))
            {
                File.Delete(fileName);
            }

            using (SQLiteConnection connection = Open(fileName))
            {
                var structures = new SQLiteRepository<DataStructureEntity>(connection);
                var blobs = new SQLiteRepository<BlobEntity>(connection);
                var relations = new SQLiteRepository<ParentChildRelationshipEntity>(connection);
                // CreateDatabase uses IF NOT EXISTS, so it sets up a new file and leaves an
                // existing one as it is.
                structures.CreateDatabase();

                // All stored rows, keyed by ID. Each written node takes its ID out of this map, so
                // the rows left after the loop are deleted. Example: stored A, B, C and nodes A, C
                // leave B to be deleted.
                Dictionary<Guid, DataStructureEntity> stored = structures.GetAll<DataStructureEntity>().ToDictionary(e => e.ID);
                DateTime now = DateTime.Now;
                using (SQLiteTransaction transaction = connection.BeginTransaction())
                {
                    foreach (Item node in nodes)
                    {
                        // A DataStructure keeps its own creation date; every other item carries
                        // the export time in that field.
                        var entity = new DataStructureEntity
                        {
                            ID = node.ID,
                            DataStructureType = TypeName(node.GetType()),
                            DataStructureName = node.Name ?? string.Empty,
                            CreationDate = (node as DataStructure)?.CreationDate ?? now,
                            LastUpdate = now,
                            LastAccess = now
                        };
                        // Remove both chooses update over insert and marks the row as kept, in one
                        // step.
                        if (stored.Remove(node.ID))
                        {
                            structures.Update(entity);
                        }
                        else
                        {
                            structures.Insert(entity);
                        }

                        // The owner's old blobs are cleared first. Import takes the owner's first
                        // blob as the XML body and the second as the BlobDataEntry value, so the
                        // body is written before the value.
                        blobs.Delete<BlobEntity>(node.ID.ToString());
                        blobs.Insert(new BlobEntity { OwnerID = node.ID, Content = Serialize(node) });
                        if (node is BlobDataEntry blobDataEntry && blobDataEntry.Value != null)
                        {
                            blobs.Insert(new BlobEntity { OwnerID = node.ID, Content = blobDataEntry.Value });
                        }
                    }

                    // These IDs belong to rows no node of this structure has; their blobs go with
                    // them.
                    foreach (Guid removedID in stored.Keys)
                    {
                        structures.Delete<DataStructureEntity>(removedID.ToString());
                        blobs.Delete<BlobEntity>(removedID.ToString());
                    }
                    transaction.Commit();
                }

                // Update deletes the relations tagged with this structure's ID, but only when
                // there were old ones, and inserts the new ones in its own transaction. Setting
                // StructureID on each new relation lets the next export find and replace them.
                string structureID = dataStructure.ID.ToString();
                List<ParentChildRelationshipEntity> oldRelations = relations.GetAll<ParentChildRelationshipEntity>(structureID).ToList();
                List<ParentChildRelationshipEntity> newRelations = dataStructure.GetRelationships();
                newRelations.ForEach(r => r.StructureID = dataStructure.ID);
                relations.Update(oldRelations, newRelations, structureID);
            }
        }

        /// <summary>
        /// Reads the structure of type <typeparamref name="T"/> that is the root of the file.
        /// </summary>
        public T ImportFromFile<T>(string fileName) where T : DataStructure => Import<T>(fileName, null);

        /// <summary>
        /// Reads the structure with the given ID, with all nodes below it, from the file;
        /// a null ID takes the root of the file.
        /// </summary>
        public T Import<T>(string fileName, string id) where T : DataStructure
        {
            // Opening a SQLite connection on a missing path would create a new file, so the check
            // comes first.
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException(fileName, fileName);
            }

            IsProjectMigrated = false;
            List<INode<Item>> nodes = new List<INode<Item>>();
            List<ParentChildRelationshipEntity> relations;
            using (SQLiteConnection connection = Open(fileName))
            {
                var structures = new SQLiteRepository<DataStructureEntity>(connection);
                var blobs = new SQLiteRepository<BlobEntity>(connection);
                structures.CreateDatabase();

                // A lookup yields an empty sequence for an owner without blobs, so such nodes are
                // skipped below instead of failing.
                ILookup<Guid, byte[]> contents = blobs.GetAll<BlobEntity>().ToLookup(b => b.OwnerID, b => b.Content);
                foreach (DataStructureEntity entity in structures.GetAll<DataStructureEntity>())
                {
                    // Type.GetType with false returns null for a name it cannot resolve. Those
                    // rows, and rows without a blob, are left out, and RelationsBelow later drops
                    // the relations that point to them.
                    Type type = Type.GetType(entity.DataStructureType, false);
                    byte[][] content = contents[entity.ID].ToArray();
                    if (type == null || content.Length == 0)
                    {
                        continue;
                    }
                    Item node = Deserialize(type, content[0]);
                    if (node is DataStructure structure)
                    {
                        structure.CreationDate = entity.CreationDate;
                    }
                    if (node is BlobDataEntry blobDataEntry && content.Length > 1)
                    {
                        blobDataEntry.Value = content[1];
                    }
                    // Every deserialized item is added to the list as a tree node.
                    nodes.Add((INode<Item>)node);
                }
                relations = new SQLiteRepository<ParentChildRelationshipEntity>(connection).GetAll<ParentChildRelationshipEntity>().ToList();
            }

            // Migrate returns the node itself when it is unchanged, another object that takes its
            // place, or null when the node is dropped together with the relations in which it is
            // the child. After RemoveAt, i-- keeps the index on the next node.
            for (int i = 0; i < nodes.Count; i++)
            {
                Item node = (Item)nodes[i];
                Item migrated = node.Migrate(relations, nodes);
                if (migrated == null)
                {
                    relations.RemoveAll(r => r.ChildID == node.ID);
                    nodes.RemoveAt(i--);
                }
                else if (!ReferenceEquals(migrated, node))
                {
                    nodes[i] = (INode<Item>)migrated;
                    IsProjectMigrated = true;
                }
            }

            // With an ID, the root is the node of type T with that ID; Guid.Parse throws on a
            // malformed ID. Without one, the root is the first node of type T that is no
            // relation's child.
            Guid rootID = id != null ? Guid.Parse(id) : Guid.Empty;
            T root = nodes.OfType<T>().FirstOrDefault(n => id != null ? n.ID == rootID : relations.All(r => r.ChildID != n.ID));
            if (root == null)
            {
                return null;
            }

            // Only the relations reachable from the root are passed on, so other structures kept
            // in the same file don't attach to this tree.
            root.BuildStructure(nodes, RelationsBelow(root.ID, nodes, relations));

            // Items are repaired first, then given folders and initialized. Clearing IsModified
            // last keeps loading from counting as an edit.
            List<Item> items = root.GetAllItems().ToList();
            items.OfType<IRepairable>().ToList().ForEach(r => r.Repair(root));
            // Entries without a project folder get the same fixed sub-folder of the project
            // service's default folder. CreateDirectory does nothing when the folder already
            // exists.
            foreach (var nanoJ in items.OfType<TelleVel.ViewModels.ProjectComponents.NanoJModuleEntry>().Where(n => n.ProjectFolder == null))
            {
                // A NanoJ program is unpacked for editing into the projects' NanoJ folder.
                nanoJ.ProjectFolder = Path.Combine(CommonServiceLocator.ServiceLocator.Current.GetInstance<TelleVel.Data.IProjectService>().DefaultNanoJFolder, "NanoJ project");
                Directory.CreateDirectory(nanoJ.ProjectFolder);
            }
            items.OfType<IInitiiable>().ToList().ForEach(i => i.Init());
            items.ForEach(i => i.IsModified = false);
            return root;
        }

        /// <summary>
        /// The binary contents the file holds for an owner, in the order they were written.
        /// </summary>
        public IEnumerable<byte[]> GetBlobItems(string fileName, string ownerID)
        {
            // Unlike Import, a missing file yields an empty sequence.
            if (!File.Exists(fileName))
            {
                return Enumerable.Empty<byte[]>();
            }
            using (SQLiteConnection connection = Open(fileName))
            {
                // ToList reads the blobs before the connection closes; a lazy sequence would be
                // enumerated only after the using block ends.
                return new SQLiteRepository<BlobEntity>(connection).GetAll<BlobEntity>(ownerID).Select(b => b.Content).ToList();
            }
        }

        private static SQLiteConnection Open(string fileName)
        {
            var connection = new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = fileName }.ConnectionString);
            connection.Open();
            return connection;
        }

        /// <summary>
        /// The relations of the nodes below the root (in the file several structures may be kept),
        /// without those whose nodes are missing.
        /// </summary>
        private static List<ParentChildRelationshipEntity> RelationsBelow(Guid rootID, List<INode<Item>> nodes, List<ParentChildRelationshipEntity> relations)
        {
            // Walks down from the root one level per pass. Each pass takes a snapshot of the
            // pending relations whose parent was reached before that pass. Example: with root→A,
            // A→B and X→Y, pass 1 takes root→A, pass 2 takes A→B, and pass 3 takes nothing, which
            // ends the loop; X→Y is never reached.
            var known = new HashSet<Guid>(nodes.Select(n => n.ID));
            var reached = new HashSet<Guid> { rootID };
            var result = new List<ParentChildRelationshipEntity>();
            // Relations whose parent or child is not among the loaded nodes are dropped here.
            var pending = relations.Where(r => known.Contains(r.ParentID) && known.Contains(r.ChildID)).ToList();
            bool added = true;
            while (added)
            {
                added = false;
                // A relation back to an already reached child is skipped, so a cycle can't keep
                // the loop going. Each taken relation leaves pending, so the loop ends.
                foreach (ParentChildRelationshipEntity relation in pending.Where(r => reached.Contains(r.ParentID) && !reached.Contains(r.ChildID)).ToList())
                {
                    reached.Add(relation.ChildID);
                    result.Add(relation);
                    pending.Remove(relation);
                    added = true;
                }
            }
            return result;
        }

        /// <summary>
        /// The name is the full type name plus the assembly's simple name, without version, which
        /// Type.GetType resolves in Import.
        /// </summary>
        private static string TypeName(Type type) => type.FullName + ", " + type.Assembly.GetName().Name;

        /// <summary>
        /// The serializer is built for the node's runtime type, the same type that is stored in the
        /// DataStructures row.
        /// </summary>
        private static byte[] Serialize(Item node)
        {
            using (var stream = new MemoryStream())
            {
                new XmlSerializer(node.GetType()).Serialize(stream, node);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// The type comes from the row, so the XML body is read as the class it was written from.
        /// </summary>
        private static Item Deserialize(Type type, byte[] content)
        {
            using (var stream = new MemoryStream(content))
            {
                return (Item)new XmlSerializer(type).Deserialize(stream);
            }
        }
    }
}
