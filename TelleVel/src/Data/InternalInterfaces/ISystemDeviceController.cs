/*
 * Internal contract that connects a system device, returning a ConnectionResult, and disconnects
 * it.
 */
using lanbenia.pnds.model.enums;
using TelleVel.Enums;

namespace TelleVel.Data.InternalInterfaces
{
    internal interface ISystemDeviceController
    {
        ConnectionResult ConnectSystemDevice(ISystemDevice systemDevice);
        void DisconnectSystemDevice(ISystemDevice systemDevice);
    }
}
