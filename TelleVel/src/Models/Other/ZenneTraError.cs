using System.Collections.Generic;
using TelleVel.Models.DataEntries;
using TelleVel.ViewModels.ProjectComponents;

namespace TelleVel.Models.Other
{
    /// <summary>
    /// One entry of the conflicts list: what went wrong, and the data entry and module entry it
    /// concerns (either may be null).
    /// </summary>
    public class ZenneTraError
    {
        public string Description { get; set; }

        public DataEntryBase DataEntry { get; set; }

        public ModuleEntry ModuleEntry { get; set; }

        public override string ToString() => Description;
    }

    /// <summary>
    /// Several entries that collide with each other, shown as one group in the conflicts list.
    /// </summary>
    public class ZenneTraConflict : ZenneTraError
    {
        public List<ZenneTraError> Errors { get; } = new List<ZenneTraError>();
    }
}
