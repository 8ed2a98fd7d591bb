using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using DeviceObjectDictionary;
using TelleVel.Models.DataEntries;

namespace TelleVel.Data.CommUtils
{
    /// <summary>
    /// A named group of objects that a device reads or writes in one job, once or at an interval.
    /// Readers and the device's executor take <see cref="SyncRoot"/> while they use the entries;
    /// <see cref="Wait"/> blocks until the job is marked completed.
    /// </summary>
    public class CommObjectEntryCollection : IEnumerable<CommObjectEntryBase>, ICommObjectEntryParent
    {
        private readonly List<CommObjectEntryBase> entries = new List<CommObjectEntryBase>();

        private readonly ManualResetEventSlim completed = new ManualResetEventSlim(false);

        public CommObjectEntryCollection(string name)
        {
            Name = name;
        }

        public event EventHandler<CommEventCompletedEventArgs> OnOperationCompleted;

        public string Name { get; }

        public object SyncRoot { get; } = new object();

        public object Lock => SyncRoot;

        /// <summary>
        /// True while a <see cref="CommQueue"/> holds the collection.
        /// </summary>
        public bool IsQueued { get; internal set; }

        public bool IsHighPriority { get; set; }

        /// <summary>
        /// Milliseconds between scheduled reads.
        /// </summary>
        public long Interval { get; set; }

        /// <summary>
        /// Scheduler time, in milliseconds, from which the next read is counted.
        /// </summary>
        public long Timestamp { get; set; }

        public bool IsOperationCompleted { get; private set; }

        public int Count => entries.Count;

        public CommObjectEntryBase this[int index] => entries[index];

        public void AddNewFor(ObjectSubEntryBase subEntry)
        {
            entries.Add(CommObjectEntryBase.Create(subEntry.ParentEntry.Index, subEntry.SubIndex, subEntry.DataType));
        }

        public void AddNewFor(ObjectSubEntryBase subEntry, int value)
        {
            AddNewFor(subEntry);
            entries[entries.Count - 1].SetValueFromInt(value);
        }

        public void AddNewFor(IObjectDictionaryElement element)
        {
            CommObjectEntryBase entry = CommObjectEntryBase.Create(element.Index, element.SubIndex, element.ValueType);
            entry.LinkedOdElement = element;
            entries.Add(entry);
        }

        public void Clear()
        {
            entries.Clear();
        }

        /// <summary>
        /// Prepares the collection for a new job.
        /// </summary>
        public void Reset()
        {
            IsOperationCompleted = false;
            completed.Reset();
        }

        /// <summary>
        /// Marks the job done, releases the waiters and raises <see cref="OnOperationCompleted"/>.
        /// </summary>
        public void OperationCompleted()
        {
            IsOperationCompleted = true;
            completed.Set();
            OnOperationCompleted?.Invoke(this, new CommEventCompletedEventArgs(this));
        }

        public void Wait()
        {
            completed.Wait();
        }

        public IEnumerator<CommObjectEntryBase> GetEnumerator() => entries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
