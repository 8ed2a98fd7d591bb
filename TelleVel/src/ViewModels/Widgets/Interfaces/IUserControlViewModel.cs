namespace TelleVel.ViewModels.Widgets.Interfaces
{
    /// <summary>
    /// The view model of a property page user control; it is detached when its tree node goes.
    /// </summary>
    public interface IUserControlViewModel : IDetachable
    {
    }
}
