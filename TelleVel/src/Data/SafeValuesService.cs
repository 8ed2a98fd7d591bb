/*
 * Collects the object-dictionary entries that a system marks as safe values, either as a plain
 * filtered list for reading or as a validated list for writing. The writing path first clears old
 * ValidationConflict marks. It then adds placeholder entries for the CANopen PDO parameter ranges
 * and merges bit-level entries that share an Index/SubIndex into one temporary entry each. Finally
 * it reports every collision as a ZenneTraConflict, which is converted to errors. Temporary
 * entries carry Guid.Empty as their ID, and the later duplicate check relies on that to tell them
 * apart from real ones.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;
using TelleVel.Models;
using TelleVel.Models.DataEntries;
using TelleVel.Models.DataEntries.Interfaces;
using TelleVel.Models.DataStructures;
using TelleVel.Models.Enums;
using TelleVel.Models.Other;
using TelleVel.Properties;
using TelleVel.ViewModels.ProjectComponents;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


namespace TelleVel.Data
{
    /// <summary>
    /// Holds no state; every call works only on the system passed in and on new lists.
    /// </summary>
    public class SafeValuesService : ISafeValuesService
    {
        /// <summary>
        /// Only entries whose device object exists are returned, so items carrying the
        /// DeviceOdDoesNotExist warning are left out. Bit entries are returned as they are and not
        /// combined.
        /// </summary>
        public ICollection< IObjectDictionaryElement> GetSafeValuesForReading(ZenneTraSystem system)
        {
            List<IObjectDictionaryElement>  result = system.GetAllItems().OfType<IObjectDictionaryElement>().Where(de => de.IsSafeValue && !de.HasLocalWarning(ZenneTraWarningType.DeviceOdDoesNotExist)).ToList();
            return result;
        }

        /// <summary>
        /// The returned list never holds the PDO placeholders, because they only serve to detect
        /// user values placed on PDO indexes. Each call replaces errors with a new list.
        /// </summary>
        public List<IObjectDictionaryElement> GetSafeValuesForWriting(ZenneTraSystem system, out List<ZenneTraError> errors)
        {
            errors = new List<ZenneTraError>();
            List<ZenneTraConflict> conflictsList = new List<ZenneTraConflict>();
            List<IObjectDictionaryElement>  safeValuesList = new List<IObjectDictionaryElement>();

            // This must run before the checks below, which set ValidationConflict again on module
            // entries. Without it, marks from an earlier run would stay after the conflict was
            // gone.
            system.GetAllItems().ToList().ForEach(item => { item.ClearError(ZenneTraErrorType.ValidationConflict); });

            List<IObjectDictionaryElement> allItems = system.GetAllItems().OfType<IObjectDictionaryElement>().Where(de => de.IsSafeValue && !de.HasLocalWarning(ZenneTraWarningType.DeviceOdDoesNotExist)).ToList();
            // Each safe PDO mapping module adds 208 placeholders. Two such modules therefore
            // collide with each other on every placeholder index.
            List<IObjectDictionaryElement> pdoEntries = PdosDataEntries(system.ModuleEntries).ToList();
            allItems.AddRange(pdoEntries);

            // This also appends conflicts for mismatched value types and for values the combined
            // entry rejects.
            var combinedBitDataEntries = CombineBitDataEntries(system, allItems, conflictsList).ToList();

            // This runs on the uncombined list, so overlaps are checked bit by bit and not on the
            // merged entries.
            CheckBitDataEntriesForDuplications(system, allItems, conflictsList);

            // This removes every bit container, including ones that CombineBitDataEntries skipped
            // because they had warnings. The combined entries take the place of those it kept.
            allItems.RemoveAll(item => item is IBitContainerDataEntry);
            safeValuesList.AddRange(allItems);
            safeValuesList.AddRange(combinedBitDataEntries);

            errors = conflictsList.ConvertAll(o => ( ZenneTraError )o);
            // This runs after the bit checks, so a combined entry can still collide with a plain
            // entry on the same Index/SubIndex.
            errors.AddRange(CheckForSafeValuesConflicts(system, safeValuesList).ConvertAll(o => ( ZenneTraError )o));

            // Except removes the placeholder objects that were added from pdoEntries.
            return safeValuesList.Except(pdoEntries).ToList();
        }

        /// <summary>
        /// Groups the values by Index/SubIndex and creates one conflict for each group with more
        /// than one member. Because the parameter is reassigned, the caller's list is not emptied.
        /// </summary>
        private List<ZenneTraConflict> CheckForSafeValuesConflicts(ZenneTraSystem system, List<IObjectDictionaryElement> safeValues)
        {
            List<ZenneTraConflict> result = new List<ZenneTraConflict>();

            // Each pass removes the whole group of the first item, so the loop ends after one pass
            // per distinct Index/SubIndex.
            while(safeValues.Count > 0)
            {
                var item = safeValues[0];
                var duplicatesForThisValue = safeValues.FindAll(sv => sv.Index == item.Index && sv.SubIndex == item.SubIndex);

                // If the group holds a Guid.Empty entry, any ObjectDictionaryBitDataEntry members
                // are dropped before counting, so those bits are not reported a second time.
                duplicatesForThisValue = CheckBitDataEntriesAgainstCombainedDataEntries(duplicatesForThisValue);

                if(duplicatesForThisValue.Count > 1)
                {
                    ZenneTraConflict conflict = new ZenneTraConflict();
                    duplicatesForThisValue.ForEach(i =>
                    {
                        // A combined entry is expanded, so the user sees one error for each source
                        // bit entry and not for the temporary object. These errors get no Owner
                        // fallback, so ModuleEntry stays null when the entry has no parent.
                        if(i is TempBitListDataEntry bitDataEntry)
                        {
                            bitDataEntry.CombinedDataEntries.ToList().ForEach(b =>
                            {
                                conflict.Errors.Add(new ZenneTraError() { DataEntry = b as DataEntryBase, ModuleEntry = system.GetAllParents(b as DataEntryBase).ToList().Count > 0 ? system.GetAllParents(b as DataEntryBase).ToList()[0] : null, Description = "Collision between Marked Values [" + (b as DataEntryBase).Name + "] on Index: 0x" + b.Index.ToString(Resources.String_Format_X).PadLeft(4, '0') + ", Subindex : 0x" + b.SubIndex.ToString(Resources.String_Format_X).PadLeft(2, '0') });
                                conflict.Errors.Last().ModuleEntry?.SetError(ZenneTraErrorType.ValidationConflict);
                            });
                        }
                        else
                        {
                            // When no parent is found, the entry's Owner is used instead. PDO
                            // placeholders, for example, report their PdoMappingModuleEntry. Index
                            // and SubIndex are padded with zeros to four and two characters.
                            conflict.Errors.Add(new ZenneTraError() { DataEntry = i as DataEntryBase, ModuleEntry = system.GetAllParents(i as DataEntryBase).ToList().Count > 0 ? system.GetAllParents(i as DataEntryBase).ToList()[0] : (i as DataEntryBase).Owner as ModuleEntry, Description = "Collision between Marked Values [" + (i as DataEntryBase).Name + "] on Index: 0x" + i.Index.ToString(Resources.String_Format_X).PadLeft(4, '0') + ", Subindex : 0x" + i.SubIndex.ToString(Resources.String_Format_X).PadLeft(2, '0') });
                            conflict.Errors.Last().ModuleEntry?.SetError(ZenneTraErrorType.ValidationConflict);
                        }
                    });

                    result.Add(conflict);
                }

                // This drops the whole original group, including members removed from the filtered
                // copy above.
                safeValues = safeValues.Except(duplicatesForThisValue).ToList();
            }

            return result;
        }

        /// <summary>
        /// Compares every pair of safe bit containers, including those with warnings. Each entry
        /// that overlaps another gets its own conflict, with one error for each entry it overlaps.
        /// For example, if A overlaps B and C, A's conflict holds two errors, and B and C each get
        /// one more.
        /// </summary>
        private void CheckBitDataEntriesForDuplications(ZenneTraSystem system, List<IObjectDictionaryElement> allItems, List<ZenneTraConflict> output)
        {
            List<IBitContainerDataEntry> bitDataEntries = new List<IBitContainerDataEntry>();
            bitDataEntries.AddRange(allItems.OfType<ObjectDictionaryBitDataEntry>().Where(item => item.IsSafeValue).ToList());
            bitDataEntries.AddRange(allItems.OfType<ObjectDictionaryMaskedListDataEntry>().Where(item => item.IsSafeValue).ToList());

            for(int i = 0; i < bitDataEntries.Count; i++)
            {
                ZenneTraConflict conflict = new ZenneTraConflict();
                // Both orders of a pair are visited, so a single overlap between A and B produces
                // two errors, one on each side.
                for(int j = 0; j < bitDataEntries.Count; j++)
                {
                    if(i == j)
                        continue;

                    if(bitDataEntries[i].IsOverlap(bitDataEntries[j]))
                    {
                        conflict.Errors.Add(new ZenneTraError() { DataEntry = bitDataEntries[i] as DataEntryBase, ModuleEntry = system.GetAllParents(bitDataEntries[i] as DataEntryBase).FirstOrDefault() ?? null, Description = String.Format(Resources.SafeValuesService_CheckBitDataEntriesForDuplications_Collision_between_bit_control_objects___0___on_Index__0x_1___Subindex___0x_2_, bitDataEntries[i].ToString(), bitDataEntries[j].ToString()) });
                        conflict.Errors.Last().ModuleEntry?.SetError(ZenneTraErrorType.ValidationConflict);
                    }
                }

                // Entries that overlap nothing add no empty conflicts.
                if(conflict.Errors.Count > 0)
                    output.Add(conflict);
            }
        }

        /// <summary>
        /// Returns one TempBitListDataEntry for each Index/SubIndex whose bit entries all share a
        /// value type. Problems are appended to conflictsOutput. Bit entries with warnings are not
        /// combined.
        /// </summary>
        private ICollection< IObjectDictionaryElement> CombineBitDataEntries(ZenneTraSystem system, List<IObjectDictionaryElement> allItems, List<ZenneTraConflict> conflictsOutput)
        {
            List<IObjectDictionaryElement>  safeValuesList = new List<IObjectDictionaryElement>();

            List<IBitContainerDataEntry> bitDataEntries = new List<IBitContainerDataEntry>();
            bitDataEntries.AddRange(allItems.OfType<ObjectDictionaryBitDataEntry>().Where(item => item.IsSafeValue && !item.HasWarnings).ToList());
            bitDataEntries.AddRange(allItems.OfType<ObjectDictionaryMaskedListDataEntry>().Where(item => item.IsSafeValue && !item.HasWarnings).ToList());

            while(bitDataEntries.Count > 0)
            {
                IBitContainerDataEntry bitEntry = bitDataEntries[0];
                // For example, two bit entries on 0x2000/0x01 form one group, while an entry on
                // 0x2000/0x02 forms a group of its own.
                var duplicatedEntries = bitDataEntries.FindAll(bi => bi.Index == bitEntry.Index && bi.SubIndex == bitEntry.SubIndex);

                TempBitListDataEntry newEntry = new TempBitListDataEntry()
                {
                    Name = string.Format(Resources.SafeValuesService_CombineBitDataEntries_Combined_bits_object__0__, bitEntry.ToString()),
                    Index = bitEntry.Index,
                    SubIndex = bitEntry.SubIndex,
                    IsSafeValue = true,
                    ValueType = bitEntry.ValueType,
                    DataEntryType = DataEntryType.Temporary
                };
                // Guid.Empty marks this entry as temporary;
                // CheckBitDataEntriesAgainstCombainedDataEntries looks for exactly this value.
                newEntry.SetID(Guid.Empty);

                //Skip if types are not the same, just add to the generated Errrors List
                bool valueTypeIsSame = true;
                duplicatedEntries.ForEach(i =>
                {
                    if(i.ValueType != bitEntry.ValueType) valueTypeIsSame = false;
                });

                // Every member is compared with the first entry of the group, so one mismatch is
                // enough to reject the whole group.
                if(valueTypeIsSame)
                {
                    duplicatedEntries.ForEach(i =>
                    {
                        try
                        {
                            // A member whose value cannot be applied is reported alone, and the
                            // loop goes on with the rest of the group.
                            newEntry.ApplyValueFromBitContainer(i);
                        }
                        catch
                        {
                            ZenneTraConflict conflict = new ZenneTraConflict();
                            conflict.Errors.Add(new ZenneTraError() { DataEntry = i as DataEntryBase, ModuleEntry = system.GetAllParents(i as DataEntryBase).ToList().Count > 0 ? system.GetAllParents(i as DataEntryBase).ToList()[0] : null, Description = "Invalid input value in [" + (i as DataEntryBase).Name + "] on Index: 0x" + i.Index.ToString(Resources.String_Format_X).PadLeft(4, '0') + ", Subindex : 0x" + i.SubIndex.ToString(Resources.String_Format_X).PadLeft(2, '0') });
                            i.SetError(ZenneTraErrorType.InputValueError);
                            conflict.Errors.Last().ModuleEntry?.SetError(ZenneTraErrorType.ValidationConflict);
                            conflictsOutput.Add(conflict);
                        }
                    });
                    // The combined entry is added even if some members failed; it then holds only
                    // the bits that were applied.
                    safeValuesList.Add(newEntry);
                }
                else
                {
                    // No combined entry is produced here. The group's bits are therefore missing
                    // from the write result, and one conflict lists every member.
                    ZenneTraConflict conflict = new ZenneTraConflict();
                    duplicatedEntries.ForEach(i =>
                    {
                        conflict.Errors.Add(new ZenneTraError() { DataEntry = i as DataEntryBase, ModuleEntry = system.GetAllParents(i as DataEntryBase).ToList().Count > 0 ? system.GetAllParents(i as DataEntryBase).ToList()[0] : null, Description = "OD Type is not the same accross the Marked Values [" + (i as DataEntryBase).Name + "] on Index: 0x" + i.Index.ToString(Resources.String_Format_X).PadLeft(4, '0') + ", Subindex : 0x" + i.SubIndex.ToString(Resources.String_Format_X).PadLeft(2, '0') });
                        conflict.Errors.Last().ModuleEntry?.SetError(ZenneTraErrorType.ValidationConflict);
                    });
                    conflictsOutput.Add(conflict);
                }

                //Clear processed Bit Data Entries
                bitDataEntries = bitDataEntries.Except(duplicatedEntries).ToList();
            }
            return safeValuesList;
        }

        /// <summary>
        /// Creates Int32 placeholders owned by each safe PDO mapping module, covering the CANopen
        /// PDO communication and mapping indexes, so any user safe value on those indexes shows up
        /// as a collision.
        /// </summary>
        private List<IObjectDictionaryElement> PdosDataEntries(IEnumerable<ModuleEntry> moduleEntries)
        {
            List<IObjectDictionaryElement>DataEntries = new List<IObjectDictionaryElement>();

            List<PdoMappingModuleEntry> entries = moduleEntries.OfType<PdoMappingModuleEntry>().Where(me => me.IsSafeValue).ToList();
            foreach(var item in entries)
            {
                // Receive PDO communication parameters: 8 indexes times subindexes 1 to 2 gives 16
                // entries.
                for(ushort index = 0x1400; index <= 0x1407; index++)
                {
                    for(byte subindex = 0x01; subindex <= 0x02; subindex++)
                    {
                        var dataEntry = new ObjectDictionaryDataEntry<int>()
                        {
                            Name = Resources.SafeValuesService_PdosDataEntries_PDO_object_from_CANopen_PDO_mapping,
                            Index = index,
                            SubIndex = subindex,
                            IsSafeValue = true,
                            ValueType = DeviceObjectDictionary.ObjectEntryDataType.I32,
                            DataEntryType = DataEntryType.Temporary,
                            Owner = item
                        };
                        dataEntry.SetID(Guid.Empty);
                        DataEntries.Add(dataEntry);
                    }
                }
                // Receive PDO mapping: 8 indexes times subindexes 0 to 8 gives 72 entries.
                for(ushort index = 0x1600; index <= 0x1607; index++)
                {
                    for(byte subindex = 0x00; subindex <= 0x08; subindex++)
                    {
                        var dataEntry = new ObjectDictionaryDataEntry<int>()
                        {
                            Name = Resources.SafeValuesService_PdosDataEntries_PDO_object_from_CANopen_PDO_mapping,
                            Index = index,
                            SubIndex = subindex,
                            IsSafeValue = true,
                            ValueType = DeviceObjectDictionary.ObjectEntryDataType.I32,
                            DataEntryType = DataEntryType.Temporary,
                            Owner = item
                        };
                        dataEntry.SetID(Guid.Empty);
                        DataEntries.Add(dataEntry);
                    }
                }
                // Transmit PDO communication parameters: 8 indexes times subindexes 1 to 6 gives
                // 48 entries.
                for(ushort index = 0x1800; index <= 0x1807; index++)
                {
                    for(byte subindex = 0x01; subindex <= 0x06; subindex++)
                    {
                        var dataEntry = new ObjectDictionaryDataEntry<int>()
                        {
                            Name = Resources.SafeValuesService_PdosDataEntries_PDO_object_from_CANopen_PDO_mapping,
                            Index = index,
                            SubIndex = subindex,
                            IsSafeValue = true,
                            ValueType = DeviceObjectDictionary.ObjectEntryDataType.I32,
                            DataEntryType = DataEntryType.Temporary,
                            Owner = item
                        };
                        dataEntry.SetID(Guid.Empty);
                        DataEntries.Add(dataEntry);
                    }
                }
                // Transmit PDO mapping: 8 indexes times subindexes 0 to 8 gives 72 entries, for a
                // total of 208 per module.
                for(ushort index = 0x1A00; index <= 0x1A07; index++)
                {
                    for(byte subindex = 0x00; subindex <= 0x08; subindex++)
                    {
                        var dataEntry = new ObjectDictionaryDataEntry<int>()
                        {
                            Name = Resources.SafeValuesService_PdosDataEntries_PDO_object_from_CANopen_PDO_mapping,
                            Index = index,
                            SubIndex = subindex,
                            IsSafeValue = true,
                            ValueType = DeviceObjectDictionary.ObjectEntryDataType.I32,
                            DataEntryType = DataEntryType.Temporary,
                            Owner = item
                        };
                        dataEntry.SetID(Guid.Empty);
                        DataEntries.Add(dataEntry);
                    }
                }
            }
            return DataEntries;
        }

        /// <summary>
        /// Changes the given list in place and returns the same list. Any Guid.Empty entry counts
        /// as temporary, whether it is a combined bit entry or a PDO placeholder.
        /// </summary>
        private List<IObjectDictionaryElement> CheckBitDataEntriesAgainstCombainedDataEntries(List<IObjectDictionaryElement> items)
        {
            List<IObjectDictionaryElement> tempBitArrays = items.Where(i => (i as DataEntryBase).ID == Guid.Empty).ToList();
            List<ObjectDictionaryBitDataEntry> bitEntries = items.OfType<ObjectDictionaryBitDataEntry>().ToList();

            //If there is a temporary bitarray, remove the bit entries
            foreach (var t in tempBitArrays)
            {
                // The inner loop gives the same result for each temporary entry, so the outcome
                // only depends on whether at least one temporary entry is present.
                foreach(ObjectDictionaryBitDataEntry i in bitEntries)
                {
                    if(items.Contains(i))
                    {
                        items.Remove(i);
                    }
                }
            }

            return items;
        }
    }
}
