using TelleVel.Models.DataEntries;
using TelleVel.Models.DataStructures;
using TelleVel.Models.Other;
using System.Collections.Generic;

namespace TelleVel.Data;

public interface ISafeValuesService {
    /// <summary>
    /// Reads and returns all 106x safe values for all modules of a system.
    /// </summary>
    /// <param name="system">The system.</param>
    ICollection<IObjectDictionaryElement> GetSafeValuesForReading(ZenneTraSystem system);

    /// <summary>
    /// Checks and returns all 106x safe values of all modules of a system.
    /// </summary>
    /// <param name="system">The system.</param>
    /// <param name="errors">Errors that occurred in the validation process.</param>
    List<IObjectDictionaryElement> GetSafeValuesForWriting(ZenneTraSystem system, out List<ZenneTraError> errors);
}
