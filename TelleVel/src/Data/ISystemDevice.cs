/*
 * Declares the device contract that combines emergency stop, object dictionary communication and
 * property-change notification. It exposes identity and status values read from the device, and
 * connect and disconnect calls. Objects are read and written by index and subindex, singly or as
 * registered entry collections. Firmware, bootloader and program images can be uploaded, and the
 * interface also carries motor commands. The SystemConnectionState enum and two handler delegates
 * for state updates are declared with it.
 */
using Nlc;
using TelleVel.Common;
using System;
using System.ComponentModel;
using TelleVel.Data.CommUtils;
using DeviceObjectDictionary;
using DorlaDor;
namespace TelleVel.Data
{
    public interface ISystemDevice : IEmergencyStoppable, IObjectDictionaryComm, INotifyPropertyChanged
    {
        bool IsConnectedAny { get; }
        DeviceConnectionStateInfo ConnectionState { get; }
        ISystemDeviceBusId Id { get; }
        IDeviceSampler Sampler { get; }
        string DeviceName { get; }
        uint ProductCode { get; }
        string HardwareVersion { get; }
        string FirmwareBuildId { get; }
        string BootloaderBuildId { get; }
        byte[] Uid { get; }
        uint BootloaderVersion { get; }
        /// <summary>
        /// Nullable, so a device can report no hardware group, unlike the plain uint identity
        /// values around it.
        /// </summary>
        uint? HardwareGroup { get; }
        string SerialNumber { get; }
        ushort ActualErrorCode { get; }
        ushort StatusWord { get; }
        int NanoJStatus { get; }
        int SupportedModes { get; }
        uint NanoJVersion { get; }
        bool FirmwareSamplerSupported { get; }

        /// <summary>
        /// Separate from ConnectionState above, and typed by the SystemConnectionState enum
        /// declared at the end of this file.
        /// </summary>
        SystemConnectionState SystemConnectionState {get;}

        ObjectDictionary DeviceDictionary { get; }

        void Connect();
        void ConnectSync();
        void Disconnect();
        void DisconnectSync();
        void FreeSampler();

        /// <summary>
        /// The only property on this interface with a setter; all others are read-only to callers.
        /// </summary>
        bool AutoConnect { get; set; }      
        bool Reboot(uint timeOut);

        bool AddCommObjectEntryCollection(CommObjectEntryCollection objectEntryCollection, long interval);
        bool RemoveCommObjectEntryCollection(CommObjectEntryCollection objectEntryCollection);
        bool ReadCommObjects(CommObjectEntryCollection objectEntryCollection);
        bool WriteCommObjects(CommObjectEntryCollection objectEntryCollection);

        /// <summary>
        /// Numeric reads come back as int, while strings and raw bytes have their own readers; all
        /// address an object by a 16-bit index and an 8-bit subindex.
        /// </summary>
        int ReadObject(ushort index, byte subIndex);
        bool ObjectExistsOnDevice(ushort index, byte subindex);
        string ReadString(ushort index, byte subIndex);
        byte[] ReadBytes(ushort index, byte subIndex); 
        bool WriteObject(ushort index, byte subIndex, int value);
        void WriteObjectEx(ushort index, byte subIndex, int value);
        bool WriteObjectDictionaryBytes(ushort index, byte subIndex, byte[] bytes);
        bool WriteObjectDictionaryElement(Models.DataEntries.IObjectDictionaryElement elm, byte[] bytes);
        bool WriteObjectDictionaryElement(Models.DataEntries.IObjectDictionaryElement elm, int value);
        bool WriteObjectAsync(ushort index, byte subIndex, int value);
        string GetBusDeviceState();
        void SetBusDeviceState(string busState);
        /// <summary>
        /// The firmware, bootloader and program uploads each take the whole image as a byte array
        /// plus a TransferUpdateEventHandler.
        /// </summary>
        void UpdateFirmware(byte[] firmwareData, TransferUpdateEventHandler transferUpdateEventHandler);
        void UpdateBootloader(byte[] bootloaderData, TransferUpdateEventHandler transferUpdateEventHandler);
        void UpdateNanoJ(byte[] nanoJData, TransferUpdateEventHandler transferUpdateEventHandler);

        TelleVel.Enums.NanoJProgramStatus RunNanoJProgram(); 

        void MotorJogVelocity(int velocity, int acceleration, int deceleration);
        void SetVelocityProfileMode();
        bool OperationEnable();
        bool SwitchedOn();
        void SetVolocityParameters(int velocity, int acceleration, int deceleration);
        bool MoveTorqueMode(int targetTorque, int maxTorque, int torqueSlope);
        void MotorJogPosition(int position, int velocity, bool relative);
        void MotorStop();
        void MotorQuickStop();
        void MotorAutoSetup();
        bool MoveToPosition(int targetPosition, int targetVelocity, int accleration, int deceleration, bool relative);

        /// <summary>
        /// Both parameters are optional, so a bare call passes odXML as null and isCustomOD as
        /// false.
        /// </summary>
        void SetObjectDictionary(string odXML = null, bool isCustomOD = false);

   
    }

    /// <summary>
    /// Members have no explicit values, so Disconnected is 0 and Disconnecting is 4; reordering or
    /// inserting members shifts any stored numeric value.
    /// </summary>
    public enum SystemConnectionState
    {
          Disconnected,
          Connecting,
          ConnectedToFirmware,
          ConnectedToBootloader,
          Disconnecting,
    }
    /// <summary>
    /// Handlers receive the sender and a SystemConnectionState; the next delegate passes the
    /// IsConnectedAny flag instead.
    /// </summary>
    public delegate  void SystemDeviceConnectionStateUpdatedHandler(Object sender, SystemConnectionState systemConnectionState);
    public delegate void SystemDeviceIsConnectedAnyUpdatedHandler(Object sender, bool isConnectedAny);
}
