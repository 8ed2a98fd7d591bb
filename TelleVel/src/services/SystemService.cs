/*
 * Reboots a device and waits for it to reconnect. If the Reboot call fails, this throws. Otherwise
 * the device is disconnected, given two seconds, reconnected, and polled once a second.
 */
using TelleVel.Data;
using Serilog;
using System;
using System.Diagnostics;
using System.ServiceModel.Configuration;
using System.Threading;

namespace TelleVel.services
{
    public class SystemService
    {
        public bool RestartDevice(ISystemDevice systemDevice, ICommService commService)
        {
            bool bRetval = true;

            if (!systemDevice.Reboot(300))
            {
                throw new Exception(Properties.Resources.MainViewModel_RestartController_Unable_to_restart_device);
            }
            systemDevice.Disconnect();
            // Wait some time needed for restarting
            Thread.Sleep(2000);

            Stopwatch stopWatch = new Stopwatch();
            systemDevice.ConnectSync();
            stopWatch.Restart();

            // Polling ends when the device reports a connection, when the adapter is no longer
            // connected (still returning true), or after about 20 seconds, which returns false.
            while (commService.IsAdapterConnected && !systemDevice.IsConnectedAny)
            {
                Thread.Sleep(1000);
                if (stopWatch.ElapsedMilliseconds > 20000)
                {
                    bRetval = false;
                    break;
                }
            }


            Log.Information(Properties.Resources.MainViewModel_RestartController_Restart_finished_);

            return bRetval;

        }

    }
}
