/*
 * Tracks errors as ZenneTraErrorType values, set or cleared singly or in batches. The interface
 * separates errors local to the object from the tree-wide HasErrors view.
 */
using TelleVel.Models.Enums;
using System.Collections.Generic;

namespace TelleVel.Tree.Interfaces
{
    public interface IErrorReporter
    {
        bool HasErrors { get; }
        bool HasLocalErrors { get; }

        void SetError(ZenneTraErrorType errorType);
        void SetErrors(IEnumerable<ZenneTraErrorType> errorTypes);

        void ClearError(ZenneTraErrorType errorType);
        void ClearErrors(IEnumerable<ZenneTraErrorType> errorTypes);
        void ClearAllErrors();

        IReadOnlyList<ZenneTraErrorType> GetErrors();

        /// <summary>
        /// Returns a mutable List, while GetErrors returns a read-only list.
        /// </summary>
        List<ZenneTraErrorType> CollectTreeErrors();

        bool HasLocalError(ZenneTraErrorType errorType);

    }
}
