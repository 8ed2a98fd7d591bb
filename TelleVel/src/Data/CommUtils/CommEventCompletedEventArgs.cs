/*
 * Event data that hands the collection whose comm job just completed to each OnOperationCompleted
 * handler.
 */
using System;

namespace TelleVel.Data.CommUtils
{
    public class CommEventCompletedEventArgs : EventArgs
    {
        public CommEventCompletedEventArgs(CommObjectEntryCollection collection)
        {
            Collection = collection;
        }

        public CommObjectEntryCollection Collection { get; }
    }
}
