namespace TelleVel.ViewModels.Widgets.Interfaces
{
    /// <summary>
    /// A widget whose value a group reads, writes and validates together with its siblings.
    /// </summary>
    public interface IWriteValue
    {
        void OnReadValueCommand();

        void OnWriteValueCommand();

        void OnValidationCheckCommand();

        void OnUnValidationCheckCommand();
    }
}
