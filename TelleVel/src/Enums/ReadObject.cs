/*
 * Internal enum naming seven readable values with explicit codes 0 through 6.
 */
namespace TelleVel.Enums
{
    internal enum ReadObject
    {
        NodeId = 0,
        StatusWord = 1,
        ActualPosition = 2,
        ControlVoltage = 3,
        PowerVoltage = 4,
        ActualCurrent = 5,
        ActualSpeed = 6
    }
}
