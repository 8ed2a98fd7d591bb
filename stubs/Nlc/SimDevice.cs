// Stand-in for a device on a field bus: an in-memory object dictionary seeded from SimulatedDevice.xml, with
// CANopen-style access and type checks, a minimal CiA-402 state machine with a drive that follows the written mode of
// operation and targets in time, firmware/bootloader/NanoJ images.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using lanbenia.pnds.model.enums;
using lanbenia.pnds.model.files.od;

namespace Nlc
{
    /// <summary>
    /// SimCell holds one sub entry's value. Numbers sit in Raw, masked to Bits bits, and Value
    /// sign-extends them for signed types: with Bits 8, Raw 0xFF reads as -1. Strings sit in Text,
    /// and other types in Bytes. SimDevice keys the cells by index &lt;&lt; 8 | subIndex, seeds
    /// them from the embedded template and answers with CiA 301 SDO abort codes. Only number reads
    /// and writes call Advance, so position, velocity, torque and statusword bits 10 and 12 change
    /// only on those calls.
    /// </summary>
    internal class SimCell
    {
        internal ObjectEntryDataType Type;
        internal uint Bits;
        internal ObjectAccess Access;
        internal long Raw;
        internal string Text = string.Empty;
        internal byte[] Bytes = new byte[0];

        internal bool IsNumber => Type != ObjectEntryDataType.DATA_TYPE_VISIBLE_STRING && Type != ObjectEntryDataType.DATA_TYPE_OCTET_STRING && Type != ObjectEntryDataType.DATA_TYPE_DOMAIN;
        internal bool Signed => Type == ObjectEntryDataType.DATA_TYPE_INTEGER8 || Type == ObjectEntryDataType.DATA_TYPE_INTEGER16 || Type == ObjectEntryDataType.DATA_TYPE_INTEGER32
            || Type == ObjectEntryDataType.DATA_TYPE_NTCUNDEFINED_2 || Type == ObjectEntryDataType.DATA_TYPE_NTCUNDEFINED_4;
        internal long Mask(long v) => Bits == 0 || Bits >= 64 ? v : v & ((1L << (int)Bits) - 1);
        internal long Value => Signed && Bits > 0 && Bits < 64 ? (Raw << (64 - (int)Bits)) >> (64 - (int)Bits) : Raw;
    }

    internal class SimDevice
    {
        private static ObjectDictionaryFile template;
        private readonly Dictionary<int, SimCell> od = new Dictionary<int, SimCell>();
        private readonly uint nodeId;
        private readonly Stopwatch clock = Stopwatch.StartNew();
        private double lastTime, position, torque, target, setupTime;
        private bool setPoint;

        internal SimDevice(uint nodeId, ProfinetDevice dcp = null, byte[] extraId = null)
        {
            this.nodeId = nodeId;
            Dcp = dcp;
            ExtraId = new ByteVector(extraId ?? new byte[0]);
            foreach (var o in Template.Objects)
                foreach (var s in o.Sub)
                {
                    var c = new SimCell { Type = ObjectDictionaryLibrary.ParseType(s.DataType), Access = ObjectDictionaryLibrary.ParseAccess(s.Access) };
                    c.Bits = string.IsNullOrEmpty(s.BitLength) ? 0 : (uint)ObjectDictionaryFile.ParseNumber(s.BitLength);
                    if (c.IsNumber) c.Raw = c.Mask(ObjectDictionaryFile.ParseNumber(s.ValueDec ?? "0"));
                    else if (c.Type == ObjectEntryDataType.DATA_TYPE_VISIBLE_STRING) c.Text = s.ValueDec ?? string.Empty;
                    else c.Bytes = Enumerable.Range(0, (s.ValueHex ?? string.Empty).Length / 2).Select(i => Convert.ToByte(s.ValueHex.Substring(i * 2, 2), 16)).ToArray();
                    od[Key((ushort)ObjectDictionaryFile.ParseNumber(o.Index), Convert.ToByte(s.SubIndex, 16))] = c;
                }
            Set(0x1018, 4, 0x10000 + nodeId);
        }

        internal static ObjectDictionaryFile Template
        {
            get
            {
                if (template == null)
                    using (var stream = typeof(SimDevice).Assembly.GetManifestResourceStream("Nlc.SimulatedDevice.xml"))
                    {
                        var bytes = new byte[stream.Length];
                        stream.Read(bytes, 0, bytes.Length);
                        template = ObjectDictionaryLibrary.Parse(bytes);
                    }
                return template;
            }
        }

        /// <summary>On the REST bus a device is addressed by the IP address that Profinet DCP set up.</summary>
        internal uint Id => Dcp?.ipAddress ?? nodeId;
        internal ProfinetDevice Dcp;
        internal ByteVector ExtraId;
        internal string State = "OPERATIONAL";
        internal bool InBootloader;
        internal byte[] Firmware, Bootloader, NanoJ;
        internal string BootloaderBuildId = "BL-00000000";
        internal uint BootloaderVersion = 0x0100, HardwareGroup = 1;
        internal int BlinkCount;
        internal string Name => od.TryGetValue(Key(0x1008, 0), out var c) ? c.Text : string.Empty;

        private static int Key(ushort index, byte subIndex) => index << 8 | subIndex;

        private ResultState Find(OdIndex i, out SimCell c)
        {
            if (od.TryGetValue(Key(i.Index, i.SubIndex), out c)) return null;
            return od.Keys.Any(k => k >> 8 == i.Index)
                ? ResultState.Fail(NlcErrorCode.NlcErrorODError, $"Subindex does not exist {i}", 0x06090011)
                : ResultState.Fail(NlcErrorCode.NlcErrorODError, $"Object does not exist {i}", 0x06020000);
        }

        private ResultState Readable(OdIndex i, out SimCell c) => Find(i, out c) ?? (c.Access == ObjectAccess.WriteOnly || c.Access == ObjectAccess.NoAccess
            ? ResultState.Fail(NlcErrorCode.NlcErrorODAccessError, $"Attempt to read a write only object {i}", 0x06010001) : null);

        private ResultState Writable(OdIndex i, out SimCell c) => Find(i, out c) ?? (c.Access == ObjectAccess.ReadOnly || c.Access == ObjectAccess.NoAccess
            ? ResultState.Fail(NlcErrorCode.NlcErrorODAccessError, $"Attempt to write a read only object {i}", 0x06010002) : null);

        private static ResultState Mismatch(OdIndex i) => ResultState.Fail(NlcErrorCode.NlcErrorODTypeMismatch, $"Data type does not match {i}", 0x06070010);

        internal ResultState ReadNumber(OdIndex i)
        {
            Advance();
            return Readable(i, out var c) ?? (c.IsNumber ? ResultState.Ok(c.Value) : Mismatch(i));
        }

        internal ResultState ReadString(OdIndex i) => Readable(i, out var c) ?? (c.Type == ObjectEntryDataType.DATA_TYPE_VISIBLE_STRING ? ResultState.Ok(c.Text) : Mismatch(i));

        internal ResultState ReadBytes(OdIndex i) => Readable(i, out var c) ?? (c.Type == ObjectEntryDataType.DATA_TYPE_VISIBLE_STRING ? ResultState.Ok(new ByteVector(Encoding.UTF8.GetBytes(c.Text)))
            : c.IsNumber ? Mismatch(i) : ResultState.Ok(new ByteVector(c.Bytes)));

        internal ResultState WriteNumber(long value, OdIndex i, uint bitLength)
        {
            Advance();
            var error = Writable(i, out var c) ?? (c.IsNumber && bitLength == c.Bits ? null : Mismatch(i));
            if (error != null) return error;
            long old = c.Raw;
            c.Raw = c.Mask(value);
            switch (i.Index)
            {
                case 0x6040: // controlword drives the statusword; a rising bit 4 takes a new set-point, bit 6 makes the position relative
                    long cw = c.Raw;
                    // The statusword follows the controlword value alone, without the CiA 402
                    // transition order. For example, 0x0F written in switch on disabled goes
                    // straight to operation enabled (0x27), where a CiA 402 drive would first need
                    // the shutdown command.
                    long sw = (cw & 0x80) != 0 || (cw & 0x06) != 0x06 ? 0x40 : (cw & 0x0F) == 0x0F ? 0x27 : (cw & 0x0F) == 0x07 ? 0x23 : 0x21;
                    Set(0x6041, 0, sw);
                    if ((cw & ~old & 0x10) != 0)
                    {
                        setPoint = true;
                        setupTime = 0;
                        target = Get(0x607A) + ((cw & 0x40) != 0 ? Math.Round(position) : 0);
                    }
                    break;
                case 0x6060: // modes of operation is mirrored into its display
                    Set(0x6061, 0, c.Raw);
                    break;
                case 0x2300: // NanoJ control: bit 0 of the status shows a running program
                    Set(0x2301, 0, c.Raw == 1 && NanoJ != null ? 1 : 0);
                    break;
            }
            return ResultState.Ok();
        }

        internal ResultState WriteBytes(ByteVector data, OdIndex i)
        {
            var error = Writable(i, out var c) ?? (c.IsNumber ? Mismatch(i) : null);
            if (error != null) return error;
            if (c.Type == ObjectEntryDataType.DATA_TYPE_VISIBLE_STRING) c.Text = Encoding.UTF8.GetString(data.ToArray());
            else c.Bytes = data.ToArray();
            return ResultState.Ok();
        }

        internal void Set(ushort index, byte subIndex, long value)
        {
            if (od.TryGetValue(Key(index, subIndex), out var c)) c.Raw = c.Mask(value);
        }

        internal void SetText(ushort index, string text)
        {
            if (od.TryGetValue(Key(index, 0), out var c)) c.Text = text;
        }

        private long Get(ushort index) => od.TryGetValue(Key(index, 0), out var c) ? c.Value : 0;

        private static double Toward(double from, double to, double step) => Math.Abs(to - from) <= step ? to : from + Math.Sign(to - from) * step;

        /// <summary>
        /// Brings the motion up to now. With operation enabled the drive follows the mode of operation (0x6060): profile position (1)
        /// moves to the set-point at the profile velocity (0x6081), profile velocity (3) moves at 0x60FF, profile torque (4) ramps the
        /// torque (0x6077) to 0x6071 within 0x6072 at 0x6087 per second and turns at a velocity equal to it, auto setup (-2) completes
        /// 2 s after its set-point. Velocities are in position units per second. Otherwise the motor stands and set-points are dropped.
        /// Statusword bit 10 tells that the target is reached, bit 12 that the auto setup is complete.
        /// </summary>
        private void Advance()
        {
            double now = clock.Elapsed.TotalSeconds, dt = now - lastTime, start = position;
            lastTime = now;
            long mode = (Get(0x6041) & 0x6F) == 0x27 ? Get(0x6060) : 0;
            setPoint &= mode != 0;
            double limit = Get(0x6072), goal = Math.Max(-limit, Math.Min(limit, Get(0x6071)));
            torque = mode == 4 ? Toward(torque, goal, Get(0x6087) * dt) : 0;
            position = mode == 1 && setPoint ? Toward(position, target, Get(0x6081) * dt) : position + (mode == 3 ? Get(0x60FF) : torque) * dt;
            setupTime += mode == -2 && setPoint ? dt : 0;
            bool reached = mode == 1 ? !setPoint || position == target : mode != 4 || torque == goal;
            Set(0x6064, 0, (long)Math.Round(position));
            if (dt > 0) Set(0x606C, 0, (long)Math.Round((position - start) / dt));
            Set(0x6077, 0, (long)Math.Round(torque));
            Set(0x6041, 0, Get(0x6041) & ~0x1400L | (mode != 0 && reached ? 0x400 : 0) | (mode == -2 && setupTime >= 2 ? 0x1000 : 0));
        }

        internal static string BuildId(string prefix, byte[] image)
        {
            uint hash = 2166136261;
            foreach (var b in image) hash = (hash ^ b) * 16777619;
            return $"{prefix}-{hash:X8}";
        }

        internal byte[] Uid() => new[] { ReadNumber(new OdIndex(0x1018, 1)), ReadNumber(new OdIndex(0x1018, 2)), ReadNumber(new OdIndex(0x1018, 4)), ResultState.Ok((long)Id) }
            .SelectMany(r => BitConverter.GetBytes((uint)(long)r.Payload)).ToArray();
    }
}
