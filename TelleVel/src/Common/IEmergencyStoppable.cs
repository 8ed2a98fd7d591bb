namespace TelleVel.Common
{
    /// <summary>
    /// Something that stops its motion or bus traffic when the user presses emergency stop.
    /// </summary>
    public interface IEmergencyStoppable
    {
        void EmergencyStopActivated();
    }

    /// <summary>
    /// Called back by a module entry when emergency stop reaches it.
    /// </summary>
    public delegate void EmergencyStopActivated();

    /// <summary>
    /// Marks a control view model that enables and disables its controls by the device state.
    /// </summary>
    public interface IControlsStateController
    {
    }
}
