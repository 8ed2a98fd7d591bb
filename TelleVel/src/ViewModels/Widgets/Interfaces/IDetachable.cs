namespace TelleVel.ViewModels.Widgets.Interfaces
{
    /// <summary>
    /// A view model that unhooks itself from the services and messengers it subscribed to.
    /// </summary>
    public interface IDetachable
    {
        void Detach();
    }
}
