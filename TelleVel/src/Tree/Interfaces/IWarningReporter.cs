/*
 * Declares how warnings of ZenneTraWarningType are set, cleared singly, in groups or all at once,
 * read back as a read-only list, tested one at a time and collected over a tree.
 */
using TelleVel.Models.Enums;

namespace TelleVel.Tree.Interfaces
{
    public interface IWarningReporter
    {
        bool HasWarnings { get; }
        bool HasLocalWarnings { get; }

        void SetWarning(ZenneTraWarningType warningType);
        void SetWarnings(IEnumerable<ZenneTraWarningType> warningTypes);

        void ClearWarning(ZenneTraWarningType warningType);
        void ClearWarnings(IEnumerable<ZenneTraWarningType> warningTypes);
        void ClearAllWarnings();

        IReadOnlyList<ZenneTraWarningType> GetWarnings();

        List<ZenneTraWarningType> CollectTreeWarnings();

        bool HasLocalWarning(ZenneTraWarningType warningType);
    }
}
