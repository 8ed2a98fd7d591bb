/*
 * Defines shared enumerations for connection outcomes, application and project state, entry and
 * control kinds, value display formats, NanoJ status, OdErrors flags and moving test and autosetup
 * settings and results. Some carry Description attributes holding display text, and some carry
 * EnumMember values that DataContract serialization writes in place of the member name. Members
 * without explicit numbers take 0, 1, 2 in order, so inserting one shifts every later value.
 */
using System;
using System.ComponentModel;

namespace TelleVel.Enums
{
	/// <summary>
	/// Connection result during opening project
	/// </summary>
	public enum ConnectionResult
	{
		/// <summary>
		/// Members are implicitly 0 to 3, so Connected is the default value.
		/// </summary>
		Connected,
		AdapterNotConnected,
		InvalidNodeID,
		DeviceNotConnected
	}

	/// <summary>
	/// Application mode
	/// </summary>
	public enum ApplicationMode
	{
		[Description("Configuration mode")]
		ConfigurationMode,
		[Description("Commisioning mode")]
		CommisioningMode
	}

	/// <summary>
	/// Project state
	/// </summary>
	public enum ProjectState
	{
		/// <summary>
		/// Disconnected is -1, so default(ProjectState) is Idle, not Disconnected.
		/// </summary>
		Disconnected = -1,
		Idle = 0,
		SystemRunning = 1,
		SystemFault = 2,
		ReadOnly = 3
	}

	public enum DataEntryType
	{
		[Description("General")]
		General,
		[Description("ActualValue")]
		ActualValue,
		[Description("Temporary")]
		Temporary
	}

	public enum ModuleEntryType
	{
		/// <summary>
		/// Each EnumMember Value equals its member name, so renaming a member leaves the serialized
		/// text unchanged only if Value is kept.
		/// </summary>
		[System.Runtime.Serialization.EnumMember(Value = "Empty")]
		Empty,
		[System.Runtime.Serialization.EnumMember(Value = "ComboBox")]
		ComboBox,
		[System.Runtime.Serialization.EnumMember(Value = "SliderBox")]
		SliderBox,
		[System.Runtime.Serialization.EnumMember(Value = "YesNoRadioBox")]
		YesNoRadioBox,
		[System.Runtime.Serialization.EnumMember(Value = "YesNoCheckBox")]
		YesNoCheckBox,
		[System.Runtime.Serialization.EnumMember(Value = "TextBox")]
		TextBox,
		[System.Runtime.Serialization.EnumMember(Value = "ActualValuesText")]
		ActualValuesText,
		[System.Runtime.Serialization.EnumMember(Value = "ActualValuesLed")]
		ActualValuesLed,
		[System.Runtime.Serialization.EnumMember(Value = "JogMode")]
		JogMode,
		[System.Runtime.Serialization.EnumMember(Value = "Oscilloscope")]
		Oscilloscope,
		[System.Runtime.Serialization.EnumMember(Value = "Autosetup")]
		Autosetup,
		[System.Runtime.Serialization.EnumMember(Value = "MovingTest")]
		MovingTest,
		[System.Runtime.Serialization.EnumMember(Value = "FirmwareUpdate")]
		FirmwareUpdate,
		[System.Runtime.Serialization.EnumMember(Value = "SimpleTextBox")]
		SimpleTextBox,
		[System.Runtime.Serialization.EnumMember(Value = "NanoJ")]
		NanoJ,
		[System.Runtime.Serialization.EnumMember(Value = "CanSettings")]
		CanSettings,
		[System.Runtime.Serialization.EnumMember(Value = "ModbusRTUSettings")]
		ModbusRTUSettings,
		[System.Runtime.Serialization.EnumMember(Value = "ModbusTCPSettings")]
		ModbusTCPSettings,
		[System.Runtime.Serialization.EnumMember(Value = "BitControl")]
		BitControl,
        [System.Runtime.Serialization.EnumMember(Value = "ListBoxMaskControl")]
        ListBoxMaskControl,
        [System.Runtime.Serialization.EnumMember(Value = "ReadOnlyKeyValueList")]
        ReadOnlyKeyValueList,
        [System.Runtime.Serialization.EnumMember(Value = "MemoTextControl")]
        MemoTextControl,
        [System.Runtime.Serialization.EnumMember(Value = "PdoMappingControl")]
        PdoMappingControl,
        [System.Runtime.Serialization.EnumMember(Value = "ReadOnlyTableViewControl")]
        ReadOnlyTableViewControl
    }

	/// <summary>
	/// Internal, so it is visible only inside this assembly.
	/// </summary>
	internal enum JogMode { AbsolutePosition, RelativePosition, Current, EngineSpeed };

	/// <summary>
	/// OD Format 
	/// </summary>
	public enum ODFormatEnum
	{
		/// <summary>
		/// Only DEC is numbered explicitly; the rest run 1 to 21 in declaration order, and the
		/// Description text differs from the name for Binary ("BIN") and Hex_Multi_Ascii ("HEX
		/// ASCII").
		/// </summary>
		[Description("DEC")]
		DEC = 0,
		[Description("HEX")]
		HEX,
		[Description("DEC2")]
		DEC2,
		[Description("DEC4")]
		DEC4,
		[Description("HEX2")]
		HEX2,
		[Description("HEX4")]
		HEX4,
		[Description("REAL32")]
		REAL32,
		[Description("REAL32Exp")]
		REAL32Exp,
		[Description("ASCII")]
		ASCII,
		[Description("BIN")]
		Binary,
		[Description("INT")]
		Int,
		[Description("DEC5")]
		Dec5,
		[Description("DEC6")]
		Dec6,
		[Description("HEX8")]
		Hex8,
		[Description("DP16S")]
		Dp16s,
		[Description("DP32S")]
		Dp32s,
		[Description("DPOS16S")]
		DpOs16s,
		[Description("DPOS32S")]
		DpOs32s,
		[Description("HEXDP16U")]
		HexDp16u,
		[Description("HEXDP32U")]
		HexDp32u,
		[Description("HEXDP32U1")]
		HexDp32u1,
		[Description("HEX ASCII")]
		Hex_Multi_Ascii
	}

	public enum NanoJProgramStatus
	{
		/// <summary>
		/// Values 2 and 3 have no member, so a raw status of 2 or 3 casts to an unnamed value.
		/// </summary>
		AlreadyStarted = -2,
		StartFail = -1,
		Stopped = 0,
		Started = 1,
		StoppedWithError = 4
	}

	/// <summary>
	/// NanoJ Project Status
	/// </summary>
	public enum NanoJProjectStatusEnum
	{
		[Description("New NanoJ project")]
		New = 0,
		[Description("NanoJ Project in development mode.")]
		Development,
		[Description("NanoJ Project in publish mode.")]
		Published,
		[Description("NanoJ Project in published byt still is in developing mode.")]
		PublishedUnderDevelopment,
	}

	/// <summary>
	/// Single-bit flags that combine with bitwise OR; XmlOdAllErrors is 0x0007, the three XmlOd
	/// bits.
	/// </summary>
	[Flags]
	public enum OdErrors
	{
		NoError = 0,
		XmlOdDoesNotExist = 0x0001,
		XmlOdTypeMismatch = 0x0002,
		XmlOdInvalidAccess = 0x0004,
		XmlOdAllErrors = XmlOdDoesNotExist | XmlOdTypeMismatch | XmlOdInvalidAccess,
		DeviceOdDoesNotExist = 0x0008,
		DeviceOdTypeMismatch = 0x0010,
		DeviceOdNoReadAccess = 0x0020,
		DeviceOdNoWriteAccess = 0x0040,
		DeviceOdUnsupportedAccess = 0x0080,
		DeviceOdInvalidValue = 0x0100,
		InputValueError = 0X200,
		ValidationConflict = 0X400,
		/// <summary>
		/// Covers only the 0x0008 bit.
		/// </summary>
		AllWarnings = DeviceOdDoesNotExist,
		/// <summary>
		/// 0x7D0 is 0x400, 0x200, 0x100, 0x080, 0x040 and 0x010 combined; it excludes
		/// DeviceOdDoesNotExist, DeviceOdNoReadAccess and every XmlOd bit.
		/// </summary>
		AllErrors = 0x7D0
	}

	/// <summary>
	/// Serialized text differs from member names, for example DigitalInput is written as "8Din" and
	/// Value as "val".
	/// </summary>
	public enum PndsType
	{
		[System.Runtime.Serialization.EnumMember(Value = "val")]
		Value,
		[System.Runtime.Serialization.EnumMember(Value = "DinVar")]
		DigitalInputs,
		[System.Runtime.Serialization.EnumMember(Value = "DoutVar")]
		DigitalOutputs,
		[System.Runtime.Serialization.EnumMember(Value = "8Din")]
		DigitalInput,
		[System.Runtime.Serialization.EnumMember(Value = "8Dout")]
		DigitalOutput,
		[System.Runtime.Serialization.EnumMember(Value = "CmdVar")]
		Command,
		[System.Runtime.Serialization.EnumMember(Value = "OpMode")]
		OperationMode,
	}

	/// <summary>
	/// NumberOfCycles is 3, and no member has the value 2.
	/// </summary>
	public enum MovingTestLoopType
	{
		Once = 0,
		Endless = 1,
		NumberOfCycles = 3
	}

	/// <summary>
	/// Error is -1 and NotConnected is 3, so values above 0 do not all mean the drive is moving.
	/// </summary>
	public enum MovingTestMovingStatus
	{
		Error = -1,
		NotMoving = 0,
		Moving = 1,
		OnPosition = 2,
		NotConnected = 3
	}

	public enum EncryptionType
	{
		None = 0,
		Simple = 1
	}

	/// <summary>
	/// Values 0 to 7 are explicit, so reordering members leaves stored numbers unchanged.
	/// </summary>
	public enum MovingTestType
	{
		AbsolutePositioning = 0,
		RelativePositioning = 1,
		VelocityMovingTest = 2,
		SingleRunRelativePositioningMode = 3,
		SingleRunVeocityMode = 4,
		SingleRunAbsolutePositioningMode = 5,
		TorqueMovingTest = 6,
		SingleRunTorqueMode = 7
	}

	/// <summary>
	/// Implicitly 0 to 4 in declaration order, with Done as the default.
	/// </summary>
	public enum AutosetupResult
	{
		Done,
		Cancelled,
		Error,
		DeviceNotConnected,
		Stopped
	}
}
