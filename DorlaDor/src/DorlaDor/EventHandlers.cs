using Nlc;

namespace DorlaDor
{
    /// <summary>
    /// Called during a bus scan with the scan step, the devices found so far and the progress; an error result aborts the scan.
    /// </summary>
    public delegate ResultVoid ScanEventHandler(object sender, BusScanInfo info, DeviceIdVector devicesFound, int data);

    /// <summary>
    /// Called during a data transfer to a device with the transfer step and the progress; an error result aborts the transfer.
    /// </summary>
    public delegate ResultVoid TransferUpdateEventHandler(DeviceHandle handle, DataTransferInfo info, int data);
}
