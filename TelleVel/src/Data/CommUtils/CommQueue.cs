/*
 * Jobs wait in arrival order; every member locks the list, so several threads can add, remove and
 * take jobs at once, and IsQueued tells whether a collection still has a copy inside.
 */
using System.Collections.Generic;

namespace TelleVel.Data.CommUtils
{
    /// <summary>
    /// A thread-safe first-in first-out queue of comm jobs, shared by a device's scheduler and executor.
    /// </summary>
    public class CommQueue
    {
        private readonly LinkedList<CommObjectEntryCollection> items = new LinkedList<CommObjectEntryCollection>();

        public int Count
        {
            get
            {
                lock (items)
                {
                    return items.Count;
                }
            }
        }

        public void Enqueue(CommObjectEntryCollection collection)
        {
            lock (items)
            {
                items.AddLast(collection);
                collection.IsQueued = true;
            }
        }

        /// <summary>
        /// Drops every queued occurrence of the collection.
        /// </summary>
        public void Remove(CommObjectEntryCollection collection)
        {
            lock (items)
            {
                // LinkedList.Remove drops one occurrence per call, so the loop repeats until none
                // is left and a collection enqueued twice is gone completely.
                while (items.Remove(collection))
                {
                }
                collection.IsQueued = false;
            }
        }

        public bool TryDequeue(out CommObjectEntryCollection collection)
        {
            lock (items)
            {
                if (items.Count == 0)
                {
                    collection = null;
                    return false;
                }
                collection = items.First.Value;
                items.RemoveFirst();
                // A collection enqueued twice stays marked as queued after its first copy is
                // taken, because its second copy is still waiting.
                collection.IsQueued = items.Contains(collection);
                return true;
            }
        }
    }
}
