/*
 * Lists system states. Disconnected is fixed at -1, so Idle becomes 0 and RealTimeInterNet becomes
 * 8.
 */
namespace TelleVel.Enums
{
    public enum SystemState
    {
        Disconnected = -1,
        Idle,
        Autosetup,
        MovingTest,
        FirmwareUpdate,
        NanoJ,
        Busy,
        Error,
        RealTimeIntraNet,
        RealTimeInterNet
    }
}
