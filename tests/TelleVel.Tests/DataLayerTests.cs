/*
 * Tests the data layer against a simulated device dictionary read from a resource of the Nanolib
 * assembly: entries built from dictionary objects, access checks, PDO settings, error texts,
 * device restart, console commands, bus ids and monitor dumps. The test class passes itself as the
 * dictionary's communication object, and Fake stands in for services, answering members by name
 * and recording each call so a test can check their order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using DeviceObjectDictionary;
using lanbenia.pnds.model.enums;
using TelleVel.Data;
using TelleVel.Data.Utils;
using lanbenia.pnds.model.enums.console;
using TelleVel.Models.DataEntries;
using TelleVel.Models.Enums;
using TelleVel.Models.Other;
using TelleVel.services;
using Xunit;

namespace TelleVel.Tests
{
    /// <summary>
    /// Implements IObjectDictionaryComm so an instance can be handed to the ObjectDictionary
    /// constructor.
    /// </summary>
    public class DataLayerTests : IObjectDictionaryComm
    {
        private static ObjectDictionary SimulatedDeviceDictionary(IObjectDictionaryComm comm)
        {
            // Reads the embedded XML of the simulated device into a byte array sized to the stream
            // and builds a dictionary bound to the given communication object.
            using (var stream = typeof(Nlc.Nanolib).Assembly.GetManifestResourceStream("Nlc.SimulatedDevice.xml"))
            {
                var xml = new byte[stream.Length];
                stream.Read(xml, 0, xml.Length);
                return new ObjectDictionary(xml, comm);
            }
        }

        public void SetObjectDictionaryAccessor(ObjectDictionaryAccessor accessor)
        {
        }

        [Fact]
        public void DataEntriesAreCreatedByTheTypeOfTheDictionaryObject()
        {
            var od = SimulatedDeviceDictionary(this);
            IObjectDictionaryElement source = new ObjectDictionaryDataEntry<int> { IsSafeValue = true, Value = 42 };

            // 0x6040:0 is U16 in the simulated dictionary, so the factory makes a ushort entry
            // that keeps the source's safe-value flag and ID.
            var controlword = DataEntryFactory.CreateDataEntry(source, od.GetObject(0x6040, 0));
            Assert.IsType<ObjectDictionaryDataEntry<ushort>>(controlword);
            Assert.Equal((0x6040, 0, ObjectEntryDataType.U16, true), (controlword.Index, controlword.SubIndex, controlword.ValueType, controlword.IsSafeValue));
            Assert.Equal(source.ID, controlword.ID);

            // Changing the type of an entry keeps its value.
            var text = (ObjectDictionaryDataEntry<string>)DataEntryFactory.CreateDataEntry(source, ObjectEntryDataType.VS);
            // Given a target type instead of an object, the int 42 is carried over as the text
            // "42"; an UNKNOWN type gives no entry.
            Assert.Equal("42", text.Value);
            Assert.Null(DataEntryFactory.CreateDataEntry(source, ObjectEntryDataType.UNKNOWN));
        }

        [Fact]
        public void OdCheckTakesTheAccessOfTheDeviceObject()
        {
            var od = SimulatedDeviceDictionary(this);
            var statusword = new ObjectDictionaryDataEntry<ushort> { Index = 0x6041, SubIndex = 0, Access = ObjectAccess.ReadWrite };
            var missing = new ObjectDictionaryDataEntry<ushort> { Index = 0x5555, SubIndex = 0, Access = ObjectAccess.ReadWrite };

            // The check overwrites the entry's access with the device object's, read-only for
            // 0x6041; an index the dictionary lacks gets NoAccess.
            statusword.DataEntryToOdCheck(od);
            missing.DataEntryToOdCheck(od);

            Assert.Equal(ObjectAccess.ReadOnly, statusword.Access);
            Assert.Equal(ObjectAccess.NoAccess, missing.Access);
        }

        [Fact]
        public void PdoSettingsAreCheckedAgainstWhatAPdoCanCarry()
        {
            var unused = new PdoSettingsDataEntry { CobID = new PdoCobID { Value = 0x80000000 } };
            // Bit 31 set marks the PDO as unused, so it passes validation with no mapped objects.
            Assert.True(unused.Validate());

            var pdo = new PdoSettingsDataEntry { CobID = new PdoCobID { Value = 0x201 }, IsActive = true, TransmissionType = 255 };
            Assert.False(pdo.Validate());
            Assert.True(pdo.HasLocalError(ZenneTraErrorType.PdoMappedObjectCountZero));
            // 0x60410010 packs index 0x6041 in the top 16 bits, subindex 0 in the next 8 and the
            // length of 16 bits in the low 8.
            pdo.MappedObjects.Add(new CanAddress(0x60410010));
            Assert.True(pdo.Validate());
            Assert.Equal((0x6041, 0, 16), (pdo.MappedObjects[0].Index, pdo.MappedObjects[0].SubIndex, pdo.MappedObjects[0].ObjectLength));
            Assert.Equal(0x60410010, pdo.MappedObjects[0].ToPdoMappingParameter());

            // Each setting below breaks a separate rule: transmission type 245, COB-ID 0x601,
            // mappings totalling 16 + 4 × 32 = 144 bits, and an inhibit time text of 70000.
            pdo.TransmissionType = 245;
            pdo.CobID.Value = 0x601;
            foreach (var _ in Enumerable.Range(0, 4))
            {
                pdo.MappedObjects.Add(new CanAddress(0x607A0020));
            }
            pdo.InhibitTimeAsString = "70000";

            Assert.False(pdo.Validate());
            Assert.True(pdo.HasLocalError(ZenneTraErrorType.PdoInvalidTransmissionType));
            Assert.True(pdo.HasLocalError(ZenneTraErrorType.PdoMappedObjectsSizeExceedsMaximum));
            Assert.True(pdo.CobID.HasLocalError(ZenneTraErrorType.PdoInvalidCobId));
            Assert.True(pdo.InhibitTimeErrorsWarnings.HasLocalError(ZenneTraErrorType.InputValueError));
            // Refused inhibit time text is flagged on its own error holder and leaves InhibitTime
            // at 0.
            Assert.Equal(0, pdo.InhibitTime);
        }

        [Fact]
        public void APdoIsActiveWhileBit31OfItsCobIdIsClear()
        {
            var pdo = new PdoSettingsDataEntry { CobID = new PdoCobID(), IsActive = false };
            // While the PDO is inactive, setting the CAN ID keeps bit 31 set, so 0x180 becomes
            // 0x80000180.
            pdo.CobID.CanID = 0x180;
            Assert.Equal(0x80000180u, pdo.CobID.Value);

            pdo.CobID.Value = 0x281;
            Assert.True(pdo.IsActive);
            pdo.CobID.Value = 0x80000281;
            Assert.False(pdo.IsActive);
            // Activating clears bit 31 and keeps the CAN ID, and a clone keeps the active state.
            pdo.IsActive = true;
            Assert.Equal(0x281u, pdo.CobID.Value);
            Assert.True(((PdoSettingsDataEntry)pdo.Clone()).IsActive);
        }

        [Fact]
        public void DeviceErrorsAreExplainedToTheUser()
        {
            var translation = new NanolibTranslationService();

            // Known abort codes map to fixed texts and unknown ones to a generic text; the
            // improved message keeps the object address and appends the source name in
            // parentheses.
            Assert.Equal("Object does not exist in the object dictionary.", translation.TranslateErrorCode(0x06020000));
            Assert.Equal("Unknown error.", translation.TranslateErrorCode(0x01234567));
            Assert.Equal("0x2303:0x01 (NanoJ)", translation.ImproveNanolibErrorMessage("read of 0x2303:0x01 failed", "NanoJ"));
        }

        [Fact]
        public void RestartRebootsTheDeviceAndConnectsItAgain()
        {
            var commService = new Fake<ICommService>().On("get_IsAdapterConnected", _ => true);
            var refusing = new Fake<ISystemDevice>().On("Reboot", _ => false);
            // A refused reboot makes RestartDevice throw before it disconnects.
            Assert.Throws<Exception>(() => new SystemService().RestartDevice(refusing.Object, commService.Object));
            Assert.DoesNotContain("Disconnect", refusing.Calls);

            bool connected = true;
            var device = new Fake<ISystemDevice>()
                .On("Reboot", args => (uint)args[0] == 300)
                .On("Disconnect", _ => connected = false)
                .On("ConnectSync", _ => connected = true)
                .On("get_IsConnectedAny", _ => connected);

            Assert.True(new SystemService().RestartDevice(device.Object, commService.Object));
            // Only the first three calls are compared, so later polls such as get_IsConnectedAny
            // may follow in any number.
            Assert.Equal(new[] { "Reboot", "Disconnect", "ConnectSync" }, device.Calls.Take(3));
        }

        [Fact]
        public void ConsoleCommandsReadAndWriteDeviceObjects()
        {
            var writes = new List<object[]>();
            var device = new Fake<ISystemDevice>()
                .On("ReadObject", args => (ushort)args[0] == 0x6041 ? 0x637 : throw new InvalidOperationException("no such object"))
                .On("WriteObjectEx", args => { writes.Add(args); return null; });

            var read = CanConsoleCommand.Execute(device.Object, "r 0x6041");
            // A read prints the address with a two-digit hex subindex and the value in decimal and
            // hex: 0x637 is 1591.
            Assert.Equal((ConsoleResponseType.DEFAULT, "0x6041:00 = 1591 (0x637)"), (read.Type, read.Text));

            Assert.Equal(ConsoleResponseType.DEFAULT, CanConsoleCommand.Execute(device.Object, "w 0x6040 0 4294967295").Type);
            // The written value 4294967295 arrives as the int -1, the same 32 bits, after the
            // index as ushort and the subindex as byte.
            Assert.Equal(new object[] { (ushort)0x6040, (byte)0, -1 }, writes.Single());

            var failed = CanConsoleCommand.Execute(device.Object, "r 0x1234 1");
            // An exception from the device becomes an ERROR response prefixed with the address.
            Assert.Equal((ConsoleResponseType.ERROR, "0x1234:01: no such object"), (failed.Type, failed.Text));
            // Subindex 256 does not fit in the byte a subindex takes, and "x" is no command; both
            // give a warning.
            Assert.Equal(ConsoleResponseType.WARNING, CanConsoleCommand.Execute(device.Object, "r 0x6041 256").Type);
            Assert.Equal(ConsoleResponseType.WARNING, CanConsoleCommand.Execute(device.Object, "x").Type);
        }

        [Fact]
        public void ASystemLinkedToAScannedDeviceKeepsItsAddressPerBusType()
        {
            // The bus type is a captured local that the fake provider returns on each call, so
            // changing it later switches which id the system shows.
            var busType = DorlaDor.BusType.CAN_BUS;
            var bus = new Fake<IBusTypeProvider>().On("get_SelectedBusType", _ => busType);
            var descriptor = new TelleVel.Data.Descriptors.DeviceDescriptor();
            var id = new SystemDeviceBusId(bus.Object, descriptor, null);
            var scanned = new ScannedDeviceBusId(5, string.Empty, DorlaDor.BusType.CAN_BUS, "Drive");

            Assert.False(id.IsValid);
            // Assigning a scanned device makes the id valid and equal to it, and writes node id 5
            // into the descriptor under the CANopen node id key.
            id.Assign(scanned);
            Assert.True(id.IsValid && id.Equals(scanned));
            Assert.Equal("5", descriptor[DeviceDescriptorBusIdKeys.CanOpenNodeId]);

            id.BusId = "0x7F";
            // The text "0x7F" is read as hex, giving node id 127.
            Assert.True(id.GetAsUInt(out uint nodeId));
            Assert.Equal(127u, nodeId);

            busType = DorlaDor.BusType.MODBUS_TCP;
            // No address was stored for Modbus TCP, so the id reads "not specified" there.
            Assert.Equal("not specified", id.BusId);
            id.BusId = "192.168.0.2";
            Assert.True(id.GetAsUInt(out uint address));
            // A dotted IPv4 address packs into one uint with its first octet in the highest byte.
            Assert.Equal(0xC0A80002u, address);
            id.SecondaryBusId = "01-02-03";
            Assert.False(id.IsValidSecondaryBusId);
        }

        [Fact]
        public void OdMonitorShowsAndDumpsValuesByTheirType()
        {
            var vendorId = new CanOpenObject(SimulatedDeviceDictionary(this).GetObject(0x1018, 1));

            vendorId.SetValueFromInt(-1);

            // The object 0x1018:01 is U32, so the int -1 is kept as its 32 bits and shown as
            // 4294967295.
            Assert.Equal("4294967295", vendorId.Value);
            // The dump line joins index:subindex in hex, the object name, its type and the value
            // with tabs.
            Assert.Equal("1018:01\tVendor-ID\tU32\t4294967295", vendorId.ToDumpFormattedString());
        }

        /// <summary>
        /// An interface whose members answer with the given functions, or with default values.
        /// </summary>
        private class Fake<T> : RealProxy
        {
            /// <summary>
            /// Answers are keyed by member name alone, so overloads of one name share an answer and
            /// a later On for the same name replaces it.
            /// </summary>
            private readonly Dictionary<string, Func<object[], object>> members = new Dictionary<string, Func<object[], object>>();

            public Fake() : base(typeof(T))
            {
            }

            /// <summary>
            /// Names of the members called on the proxy in call order, property getters as
            /// get_Name.
            /// </summary>
            public List<string> Calls { get; } = new List<string>();

            public T Object => (T)GetTransparentProxy();

            public Fake<T> On(string member, Func<object[], object> answer)
            {
                members[member] = answer;
                return this;
            }

            /// <summary>
            /// Records the call, then runs the answer, if any, with the call's arguments. An
            /// exception from the answer goes back inside the ReturnMessage, so the caller sees it
            /// thrown. A void member returns nothing whatever the answer gave, and a value type
            /// with no answer returns its default, such as false or 0, since null could not be
            /// unboxed.
            /// </summary>
            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                Calls.Add(call.MethodName);
                var returnType = ((System.Reflection.MethodInfo)call.MethodBase).ReturnType;
                object result;
                try
                {
                    result = members.TryGetValue(call.MethodName, out var answer) ? answer(call.Args) : null;
                }
                catch (Exception ex)
                {
                    return new ReturnMessage(ex, call);
                }
                if (returnType == typeof(void))
                {
                    result = null;
                }
                else if (result == null && returnType.IsValueType)
                {
                    result = Activator.CreateInstance(returnType);
                }
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
