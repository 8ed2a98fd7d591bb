using DeviceObjectDictionary;
using lanbenia.pnds.model.enums;
using TelleVel.Data;
using TelleVel.Models.DataEntries.Interfaces;
using TelleVel.Models.DataEntries.Helpers;
using TelleVel.Models.DataStructures;
using TelleVel.Models.DataStructures.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using System.Xml.Serialization;
using lanbenia.techbase.general;
using TelleVel.Tree.Interfaces;
using TelleVel.Properties;
using TelleVel.Models.Interfaces;
using TelleVel.Models.Helpers;
using TelleVel.Models.Enums;
using System.Collections.Specialized;

namespace TelleVel.Models.DataEntries
{
	/// <summary>
	/// Provides a data entry that represents the entity of an oscilloscope channel that is made up not only from ObjectDictionaryDataEntry members but also indices relative to them.
	/// </summary>
	[Serializable]
	public class OscilloscopeChannelDataEntry : ObjectDictionaryDataEntry<int>, IOscilloscopeChannel
	{
		#region properties

		/// <summary>
		/// [IOscilloscopeChannel] Collection of the available channel bindings and their descriptions.
		/// </summary>
		[XmlIgnore]
		public ReadOnlyObservableCollection< KeyValuePair< object, string > > Bindings
		{
			get
			{
				if ( _bindingsReadOnly == null )
				{
					if ( _bindings == null )
					{
						_bindings = new ObservableCollection< KeyValuePair< object, string > >( EnumHelper.AllValuesAndDescriptions( typeof( OscilloscopeChannelBinding ) ) );

						if ( IsBindedToOtherChannel() )
						{
							UpdateBindedToChannelDescription();
						}
						else
						{
							RemoveBindedToChannelDescription();
						}
					}

					_bindingsReadOnly = new ReadOnlyObservableCollection< KeyValuePair< object, string > >( _bindings );
				}

				return _bindingsReadOnly;
			}
		}

		/// <summary>
		/// [IOscilloscopeChannel] Collection of system names from all systems of the project (from which this channel is part of) plus the current (if it is not already in the project).
		/// </summary>
		[XmlIgnore]
		public IEnumerable< KeyValuePair< object, string > > SystemNames
		{
			get
			{
				if ( _systemNames == null )
				{
					if ( _rowNumber != 0 && !Disposed )
					{
						IOscilloscope oscilloscope = Oscilloscope;
						if ( oscilloscope != null )
						{
							_systemNames = oscilloscope.GetOtherSystemNamesAndCurrent();
							if ( _systemNames != null )
							{
								( ( INotifyCollectionChanged )_systemNames ).CollectionChanged += OnSystemNamesCollectionChanged;
							}
						}
					}
				}

				return _systemNames;
			}
		}

		/// <summary>
		/// [IOscilloscopeChannel] All available oscilloscope colors as enumerable or null on error.
		/// </summary>
		[XmlIgnore]
		public IEnumerable< System.Windows.Media.Color > OscilloscopeColors => OscilloscopeColorHelper.OscilloscopeColors;

		/// <summary>
		/// [IOscilloscopeChannel] Ordinal number of the oscilloscope channel in the oscilloscope channels of the device (starting from 1).
		/// </summary>
		[XmlIgnore]
		public uint RowNumber
		{
			get => _rowNumber;
			set
			{
				if ( SetProperty( ref _rowNumber, value, SetPropertyFlag.RaisePropertyChanged ) )
				{
					if ( _clonedChannelID != Guid.Empty )
					{
						if ( FixOtherChannelsBindedToThis( _clonedChannelID ) )
						{
							_clonedChannelID = Guid.Empty;
						}
					}
				}
			}
		}

		/// <summary>
		/// [IOscilloscopeChannel] Reference to the sampled system to which the channel belongs.
		/// </summary>
		[XmlIgnore]
		public IZenneTraSystem ChannelSystem => GetSystem();

		/// <summary>
		/// [IOscilloscopeChannel] Name of the sample system to which the channel belongs.
		/// </summary>
		[XmlIgnore]
		public string ChannelSystemName => GetSystem()?.Name;

		/// <summary>
		/// [IOscilloscopeChannel] Reference to the oscilloscope (module) it belongs to.
		/// </summary>
		[XmlIgnore]
		public IOscilloscope Oscilloscope => Parent as IOscilloscope;

		/// <summary>
		/// [IOscilloscopeChannel] Name of the sampled unit.
		/// </summary>
		[XmlIgnore]
		public string ChannelName
		{
			get
			{
				string name = GetName();
				return name;
			}
		}

		/// <summary>
		/// [IOscilloscopeChannel] The address to which the sampling activity is directed in hexadecimal format.
		/// </summary>
		[XmlIgnore]
		public string ChannelOD
		{
			get
			{
				string od = GetAddress();
				return od;
			}
		}

		/// <summary>
		/// [IOscilloscopeChannel] The order (starting from 0) in which the channel is viewed in the ViewFrame(ZenneTra) or graph (PC). -1 means no view.
		/// </summary>
		[XmlIgnore]
		public sbyte ViewIndex
		{
			get
			{
				if (!_enabled)
				{
					return -1;
				}

				switch ( _binding )
				{
					case OscilloscopeChannelBinding.View0:
					case OscilloscopeChannelBinding.View1:
					case OscilloscopeChannelBinding.View2:
						return ( sbyte )( ( int )_binding - 1 );

					case OscilloscopeChannelBinding.BindedToChannel:
					{
						IOscilloscopeChannel boundChannel = GetBoundChannel();
						return boundChannel != null ? boundChannel.ViewIndex : ( sbyte ) -1;
					}
				}

				return -1;
			}
		}

		/// <summary>
		/// [IOscilloscopeChannel] True if the channel is enabled for drawing and false otherwise.
		/// </summary>
		[XmlElement]
		public bool Enabled
		{
			get => _enabled;
			set
			{
				if ( Set( ref _enabled, value ) )
					RaisePropertyChanged( "ViewIndex" );
			}
		}

		/// <summary>
		/// [IOscilloscopeChannel] The ID of the sampled system to which the channel belongs.
		/// </summary>
		[XmlElement]
		public Guid SystemID
		{
			get => _systemID;
			set
			{
				if ( value == Guid.Empty && _systemID == Guid.Empty )
					return;
				if ( SetProperty( ref _systemID, value, SetPropertyFlag.DontRaisePropertyChanged ) )
				{
					SystemChanged();

					RaisePropertyChanged( "SystemID" );
					IsModified = true;
					RaisePropertyChanged( "RealSystemID" );
				}
			}
		}

		/// <summary>
		/// [IOscilloscopeChannel] ID of the sampled system to which this channel belongs (even if the system does not exist).
		/// </summary>
		[XmlIgnore]
		public Guid RealSystemID
		{
			get
			{
				if (_systemID == Guid.Empty)
				{
					var system = GetSystem();
					if ( system != null )
						return system.ID;
				}
				return _systemID;
			}
			set
			{
				if (value == RealSystemID)
					value = Guid.Empty;
				SystemID = value;
			}
		}

		[XmlIgnore]
		public string SystemToolTip
		{
			get
			{
				var system = GetSystem();
				return system != null ? system.Name : string.Empty;
			}
		}

		/// <summary>
		/// [IOscilloscopeChannel] Assigned color for the recorded data.
		/// </summary>
		[XmlElement( typeof( XmlWindowsMediaColor ) )]
		public Color Color
		{
			get => _color;
			set
			{
				if (Set( ref _color, value ))
					_colorValue = XmlWindowsMediaColor.ColorToUint( _color );
			}
		}

		/// <summary>
		/// [IOscilloscopeChannel] Assigned color for the recorded data (as ARGB encoded uint).
		/// </summary>
		[XmlIgnore]
		public uint ColorValue
		{
			get => _colorValue;
			set
			{
				if (Set( ref _colorValue, value ))
					Color = XmlWindowsMediaColor.ColorFromUint( _colorValue );
			}
		}

		/// <summary>
		/// [IOscilloscopeChannel]Determines the binding for sampled data.
		/// </summary>
		[XmlElement]
		public OscilloscopeChannelBinding Binding
		{
			get => _binding;
			set
			{
				if ( _binding != value )
				{
					switch ( value )
					{
						case OscilloscopeChannelBinding.View0:
						case OscilloscopeChannelBinding.View1:
						case OscilloscopeChannelBinding.View2:
							if ( IsBindedToOtherChannel() )
							{
								BindedToChannelID = Guid.Empty;
							}

							break;

						case OscilloscopeChannelBinding.BindedToChannel:
							if ( !IsBindedToOtherChannel() )
							{
								if ( RowNumber != 0u )
									throw new ArgumentException( Resources.OscilloscopeChannelDataEntry_Binding_The_channel_is_not_binded_to_other_channel_ );
							}

							break;

						case OscilloscopeChannelBinding.BindToAnotherChannel:
							Oscilloscope?.PostBindChannelToAnother( this );
							return;

						default:
							return;
					}

					SetBinding( value );
				}
			}
		}

		/// <summary>
		/// [IOscilloscopeChannel] ToolTip for the channel binding.
		/// </summary>
		[XmlIgnore]
		public string BindingToolTip
		{
			get
			{
				switch ( _binding )
				{
					case OscilloscopeChannelBinding.View0:
					case OscilloscopeChannelBinding.View1:
					case OscilloscopeChannelBinding.View2:
						return string.Format( Resources.OscilloscopeChannelDataEntry_BindingToolTip_The_data_will_be_displayed_in_view__0__, ( int ) _binding );

					case OscilloscopeChannelBinding.BindedToChannel:
					{
						IOscilloscopeChannel boundChannel = GetBoundChannel();
						if ( boundChannel != null )
							return string.Format( Resources.OscilloscopeChannelDataEntry_BindingToolTip_With___0____1__of__2__, boundChannel.RowNumber, boundChannel.ChannelName, boundChannel.ChannelSystemName );
					}

					break;
				}

				return string.Empty;
			}
		}

		/// <summary>
		/// [IOscilloscopeChannel] Specifies the channel to which the sampled data is bound.
		/// </summary>
		[XmlElement]
		public Guid BindedToChannelID
		{
			get => _bindedToChannelID;
			set
			{
				bool bindingWasChanged = NotBindedToChannel;
				bool axisColumnsWereEnabled = AxisColumnsEnabled;
				sbyte viewIndex = ViewIndex;

				if ( Set( ref _bindedToChannelID, value ) )
				{
					if ( _boundChannel != null )
					{
						_boundChannel.PropertyChanged -= OnBoundChannePropertyChanged;
						_boundChannel = null;
					}

					OscilloscopeChannelBinding binding = Binding;
					switch ( binding )
					{
						case OscilloscopeChannelBinding.View0:
						case OscilloscopeChannelBinding.View1:
						case OscilloscopeChannelBinding.View2:
							break;

						default:
							// set default binding
							binding = OscilloscopeChannelBinding.View0;
							break;
					}

					// update UI
					bool haveBoundChannel = NotBindedToChannel;
					if (haveBoundChannel)
					{
						RemoveBindedToChannelDescription();
					}
					else
					{
						IOscilloscopeChannel boundChannel = GetBoundChannel();
						if ( boundChannel != null )
						{
							UpdateBindedToChannelDescription();
							binding = OscilloscopeChannelBinding.BindedToChannel;

							// on changing the binding binder UI is already updated
							if ( Binding == OscilloscopeChannelBinding.BindedToChannel )
								RaisePropertyChanged( "Binding" );

							// this channel is mirror to the bound one
							// do not call callbacks that change the bound channel
							Enabled = boundChannel.Enabled;
							AutoScaling = boundChannel.AutoScaling;
							MinYAxis = boundChannel.MinYAxis;
							MaxYAxis = boundChannel.MaxYAxis;
							SetProperty( ref _descentYAxis, boundChannel.DescentYAxis, SetPropertyFlag.RaisePropertyChanged, "DescentYAxis" );
							SetProperty( ref _ascentYAxis, boundChannel.AscentYAxis, SetPropertyFlag.RaisePropertyChanged, "AscentYAxis" );
						}
						else if ( RowNumber == 0 )
						{
							// the channel was newly created so it keeps its current binding
							binding = Binding;
						}
					}

					SetBinding( binding );

					if ( haveBoundChannel != bindingWasChanged )
					{
						RaisePropertyChanged( "NotBindedToChannel" );
					}
					if ( axisColumnsWereEnabled != AxisColumnsEnabled )
					{
						RaisePropertyChanged( "AxisColumnsEnabled" );
					}
					if ( ViewIndex != viewIndex )
					{
						RaisePropertyChanged( "ViewIndex" );
					}
				}
			}
		}

		/// <summary>
		/// [IOscilloscopeChannel] True if the channel is not binded to other channel.
		/// </summary>
		[XmlIgnore]
		public bool NotBindedToChannel => !IsBindedToOtherChannel();

		/// <summary>
		/// [IOscilloscopeChannel] Depending on this value, the Y-axis scaling is determined automatically (true) or manually (false).
		/// </summary>
		[XmlElement]
		public bool AutoScaling
		{
			get => _autoScaling;
			set
			{
				bool axisColumnsWereEnabled = AxisColumnsEnabled;
				if ( Set( ref _autoScaling, value ) )
				{
					AutoScalingChanged();
					if ( AxisColumnsEnabled != axisColumnsWereEnabled )
					{
						RaisePropertyChanged( "AxisColumnsEnabled" );
					}
				}
			}
		}

		[XmlIgnore]
		public bool AxisColumnsEnabled => !_autoScaling && !IsBindedToOtherChannel();

		/// <summary>
		/// [IOscilloscopeChannel] Min Y-axis limits scaling value.
		/// </summary>
		[XmlElement]
		public int MinYAxis
		{
			get => !_autoScaling ? _minYAxis : 0;
			set
			{
				if ( !_autoScaling )
				{
					if ( Set( ref _minYAxis, value ) )
					{
						RaisePropertyChanged( "DescentYAxis" );
					}
				}
			}
		}

		/// <summary>
		/// [IOscilloscopeChannel] Max Y-axis limits scaling value.
		/// </summary>
		[XmlElement]
		public int MaxYAxis
		{
			get => !_autoScaling ? _maxYAxis : 0;
			set
			{
				if ( !_autoScaling )
				{
					if ( Set( ref _maxYAxis, value ) )
					{
						RaisePropertyChanged( "AscentYAxis" );
					}
				}
			}
		}

		/// <summary>
		/// [IOscilloscopeChannel] Ascent y-axis limits scaling value - if AutoScaling is False returns MaxYAxis.
		/// </summary>
		/// <remarks>This property does not support XmlSerialization</remarks>
		[XmlIgnore]
		public int AscentYAxis => _autoScaling ? _ascentYAxis : _maxYAxis;

		/// <summary>
		/// [IOscilloscopeChannel] Descent y-axis limits scaling value - if AutoScaling is False MinYAxis.
		/// </summary>
		/// <remarks>This property does not support XmlSerialization</remarks>
		[XmlIgnore]
		public int DescentYAxis => _autoScaling ? _descentYAxis : _minYAxis;

		/// <summary>
		/// [IOscilloscopeChannel] True if any data (Active Curve or the history curves) is collected for this channel.
		/// </summary>
		[XmlIgnore]
		public bool HaveCollectedData => _activeCurve?.Count > 0 || _curvesHistoryReadOnly?.Count > 0;

		/// <summary>
		/// [IOscilloscopeChannel] The current curve that the channel is sampling.
		/// </summary>
		[XmlIgnore]
		public IObservableSampledValuesCollection ActiveCurve => _activeCurve;

		/// <summary>
		/// [IOscilloscopeChannel] The the ordered the list of samples from the oldest (at index 0) to the latest (at index Count - 1).
		/// </summary>
		[XmlIgnore]
		public ReadOnlyObservableCollection< ISampledValuesCollection > CurvesHistory => _curvesHistoryReadOnly;
		#endregion

		#region methods

		/// <summary>
		///[IOscilloscopeChannel]  Called when the oscilloscope changes its sampling state.
		/// </summary>
		/// <param name="samplingContextRunningState">True if the oscilloscope is sampling after the call.</param>
		public void HandleSamplingContextRunningStateChanged( bool samplingContextRunningState )
		{
			if ( samplingContextRunningState ) // if oscilloscope started to sample data clear the previous data
			{
				ClearCollectedData();
			}
		}

		/// <summary>
		///[IOscilloscopeChannel] Called when a new chunk with sampled data is available for this channel.
		/// </summary>
		/// <param name="sampledData">Sampled data.</param>
		public void ProcessSampledData( ISampledObjectDictionaryElement sampledData )
		{
			bool haveCollectedData = HaveCollectedData;

			// the second curve and next must start look as a continuation of the first one
			// so we will not reset the AutoYAxis values until the first iteration sample arrives
			ObservableSampledValuesCollection activeCurve;
			bool curveResetDetected = false;
			if ( _activeCurve == null && sampledData.SamplerIteration == 0 )
			{
				ulong latestIteration = 0;
				if ( _curvesHistory != null )
				{
					int lastIndex = _curvesHistory.Count - 1;
					if ( lastIndex >= 0 )
					{
						latestIteration = _curvesHistory[lastIndex].SamplerIteration;
					}
				}
				curveResetDetected = latestIteration >= 0;
			}

			int value = ( int )sampledData.Value;

			// process curve reset
			if ( curveResetDetected )
			{
				_autoYAxisReset = false;

				if ( !IsBindedToOtherChannel() )
				{
					// bound channels not reset their the AutoYAxis and the bound ones are responsible for this
					ResetAutoYAxis( value );
				}
			}
			else
			{
				UpdateAutoYAxis( value );
			}

			activeCurve = GetActiveCurve( sampledData.SamplerIteration );
			activeCurve.Add( sampledData );

			if ( !haveCollectedData )
			{
				RaisePropertyChanged( "HaveCollectedData" );
			}
		}

		/// <summary>
		/// [IOscilloscopeChannel] Removes the active curve and the curves history.
		/// </summary>
		public void ClearCollectedData()
		{
			bool haveCollectedData = HaveCollectedData;

			ResetActiveCurve( null );
			SetProperty( ref _curvesHistoryReadOnly, null, SetPropertyFlag.RaisePropertyChanged, "CurvesHistory" );
			_curvesHistory = null;

			if ( haveCollectedData )
			{
				RaisePropertyChanged( "HaveCollectedData" );
			}
		}

		public static byte GetODAddressBitLength( ObjectEntryDataType objectEntryDataType )
		{
			switch ( objectEntryDataType )
			{
				case ObjectEntryDataType.Bool:
					return 1;

				// 8-bit types
				case ObjectEntryDataType.I8:
				case ObjectEntryDataType.U8:
					return 8;

				// 16-bit types
				case ObjectEntryDataType.I16:
				case ObjectEntryDataType.U16:
				case ObjectEntryDataType.DEVICE_ASSIGNMENT:  // UNSIGNED16
				case ObjectEntryDataType.LANGUAGE_CODE_ISO_ENCODED:  // UNSIGNED16
				case ObjectEntryDataType.MODULAR_VENDOR_ASSIGNMENT: // UNSIGNED16
					return 16;
				
				// 32-bit types
				case ObjectEntryDataType.I32:
				case ObjectEntryDataType.U32:
				case ObjectEntryDataType.IEC_61131_3_TIME:
				case ObjectEntryDataType.MODULE_SERIAL_NUMBER:
				case ObjectEntryDataType.SOFTLOAD_RESTART:
					return 32;
			}

			return 0; // other types
		}

		/// <summary>
		/// Returns the signed or unsigned range of the specified OD address type
		/// </summary>
		/// <param name="objectEntryDataType">OD address type</param>
		/// <returns>C# Tuple with low value as Item1 and high value as Item2</returns>
		public static Tuple< long, long > GetODAddressRange( ObjectEntryDataType objectEntryDataType, bool bitsRange = false )
		{
			if ( bitsRange )
				return GetODAddressBitsRange( objectEntryDataType );

			long low, high;

			switch ( objectEntryDataType )
			{
				case ObjectEntryDataType.Bool:
					low = 0;
					high = 1;
					break;

				// 8-bit types
				case ObjectEntryDataType.U8:
					low = 0;
					high = 0xFF;
					break;

				case ObjectEntryDataType.I8:
					low = SByte.MinValue;
					high = SByte.MaxValue;
					break;

				// 16-bit types
				case ObjectEntryDataType.U16:
				case ObjectEntryDataType.DEVICE_ASSIGNMENT:  // UNSIGNED16
				case ObjectEntryDataType.LANGUAGE_CODE_ISO_ENCODED:  // UNSIGNED16
				case ObjectEntryDataType.MODULAR_VENDOR_ASSIGNMENT: // UNSIGNED16
					low = 0;
					high = ushort.MaxValue;
					break;

				case ObjectEntryDataType.I16:
					low = Int16.MinValue;
					high = Int16.MaxValue;
					break;

				// 32-bit types
				case ObjectEntryDataType.U32:
				case ObjectEntryDataType.IEC_61131_3_TIME:
				case ObjectEntryDataType.MODULE_SERIAL_NUMBER:
				case ObjectEntryDataType.SOFTLOAD_RESTART:
					low = 0;
					high = UInt32.MaxValue;
					break;

				case ObjectEntryDataType.I32:
					low = Int32.MinValue;
					high = Int32.MaxValue;
					break;

				default:
					low = high = 0;
					break;

			}

			return new Tuple< long, long >( low, high );
		}

		public static Tuple< long, long > GetODAddressBitsRange( ObjectEntryDataType objectEntryDataType )
		{
			long low = 0;
			long high;

			switch ( objectEntryDataType )
			{
				case ObjectEntryDataType.Bool:
					high = 0;
					break;

				case ObjectEntryDataType.U8:
				case ObjectEntryDataType.I8:
					high = HighBitIndex( sizeof( byte ) );
					break;

				case ObjectEntryDataType.U16:
				case ObjectEntryDataType.I16:
				case ObjectEntryDataType.DEVICE_ASSIGNMENT:  // UNSIGNED16
				case ObjectEntryDataType.LANGUAGE_CODE_ISO_ENCODED:  // UNSIGNED16
				case ObjectEntryDataType.MODULAR_VENDOR_ASSIGNMENT: // UNSIGNED16
					high = HighBitIndex( sizeof( short ) );
					break;

				case ObjectEntryDataType.U32:
				case ObjectEntryDataType.I32:
				case ObjectEntryDataType.IEC_61131_3_TIME:
				case ObjectEntryDataType.MODULE_SERIAL_NUMBER:
				case ObjectEntryDataType.SOFTLOAD_RESTART:
					high = HighBitIndex( sizeof( int ) );
					break;

				default:
					high = low = 0;
					break;
			}

			return new Tuple< long, long >( low, high );
		}

		public static byte HighBitIndex( uint sizeInBytes )
		{
			uint maskWidthInBits = sizeInBytes << 3; // x8
			uint highBit = maskWidthInBits - 1;
			return ( byte ) highBit;
		}

		/// <summary>
		/// Validates the given OD parameters, to ensure them to be readable
		/// </summary>
		/// <param name="objectEntryName">Name of sampling object entry</param>
		/// <param name="objectEntryDataType">OD entry type of sampling object</param>
		/// <param name="objectAccess">Sampling object access specifier(read/write)</param>
		/// <returns>Error message or string.Empty if validation is OK</returns>
		public static string ValidateSamplerODAddress( string objectEntryName, ObjectEntryDataType objectEntryDataType, ObjectAccess objectAccess )
		{
			byte odEntryBitLength = GetODAddressBitLength( objectEntryDataType );
			if ( odEntryBitLength < 1 || odEntryBitLength > 32 )
				return string.Format( Resources.OscilloscopeChannelDataEntry_ValidateSamplerODAddress_Object_Dictionary_entry__0__is_of_an_unsupported_type_, objectEntryName ); // do not accept unknown length of object dictionary entry

			switch ( objectAccess )
			{
				case ObjectAccess.ReadWrite:
				case ObjectAccess.ReadOnly:
					break;

				default:
					return string.Format( Resources.OscilloscopeChannelDataEntry_ValidateSamplerODAddress_Object_Dictionary_entry__0__is_not_readable_, objectEntryName ); // can be either None or WriteOnly
			}

			return string.Empty;
		}


		/// <summary>
		/// [IOscilloscopeChannel] Set the new ID of the channel.
		/// </summary>
		/// <param name="newID">The new channel ID.</param>
		public override void SetID( Guid newID )
		{
			if ( !ID.Equals( newID ) )
			{
				Guid clonedChannelID = _clonedChannelID == Guid.Empty ? ID : Guid.Empty;

				// change the id
				base.SetID( newID );

				if ( clonedChannelID != Guid.Empty )
				{
					FixOtherChannelsBindedToThis( clonedChannelID );
				}
			}
		}

		/// <summary>
		/// [IOscilloscopeChannel] Create deep copy of this object entry which need to be disposed by user after usage.
		/// </summary>
		/// <param name="item">[optional] Create deep copy of this object entry to the target object entry class inherited from Item. If target entry is null then the target entry will be created.</param>
		/// <param name="newID">[optional] Re-Create ID of clone item</param>
		/// <returns>deep copy of this object entry or target object entry class inherited from Item if item param is not null</returns>
		/// <remarks>Override for clone items and call this base method first</remarks>
		public override Item Clone( Item item = null, bool newID = false )
		{
			// prepare the clone target item
			OscilloscopeChannelDataEntry clone = (OscilloscopeChannelDataEntry)item ?? new OscilloscopeChannelDataEntry();
			// create a base clone
			clone = (OscilloscopeChannelDataEntry) base.Clone( clone, newID );

			if ( clone._clonedChannelID == Guid.Empty )
			{
				clone._clonedChannelID = _clonedChannelID == Guid.Empty ? ID : _clonedChannelID;
			}
			clone._enabled = _enabled;
			clone._systemID = _systemID;
			clone.ColorValue = _colorValue;
			clone._binding = _binding;
			clone._bindedToChannelID = _bindedToChannelID;
			clone._autoScaling = _autoScaling;
			clone._minYAxis = _minYAxis;
			clone._maxYAxis = _maxYAxis;


			return clone;
		}

		/// <summary>
		/// [IOscilloscopeChannel] Validates a single field for the correct values.
		/// </summary>
		/// <param name="fieldName">Name of the field to validate.</param>
		/// <returns>Empty string if all is OK and error message if the validation fails. </returns>
		public string ValidateField( string fieldName )
		{
			if ( fieldName == "Enabled" )
				return string.Empty;

			if ( fieldName == "SystemID" )
			{
				if ( Enabled && GetSystem() == null )
				{
					return Resources.OscilloscopeChannelDataEntry_ValidateField_Invalid_system_;
				}
			}
			else if ( fieldName == "ChannelName" )
			{
				if ( Enabled )
				{
					var channelOdObject = GetObjectSubEntryBase();
					if ( channelOdObject == null )
						return Resources.OscilloscopeChannelDataEntry_ValidateField_Invalid_Object_Dictionary_entry_;

					return ValidateSamplerODAddress( string.Format( Resources.OscilloscopeChannelDataEntry_ValidateField__0_X4___1_X2_, Index, SubIndex ), channelOdObject.DataType, channelOdObject.Access );
				}
			}
			else if ( fieldName == "Color" )
			{
				if ( Enabled )
				{
					IEnumerable< System.Windows.Media.Color > colors = OscilloscopeColors;
					if ( !colors.Contains( _color ) )
					{
						return "Invalid color.";
					}
				}
			}
			else if ( fieldName == "Binding" )
			{
				switch ( Binding )
				{
					case OscilloscopeChannelBinding.View0:
					case OscilloscopeChannelBinding.View1:
					case OscilloscopeChannelBinding.View2:
						break;

					case OscilloscopeChannelBinding.BindedToChannel:
						if ( !IsBindedToOtherChannel() )
							return Resources.OscilloscopeChannelDataEntry_ValidateField_Invalid_ID_of_bound_channel_;
						break;

					default:
						return Resources.OscilloscopeChannelDataEntry_ValidateField_Invalid_view_;
				}
			}
			else if ( fieldName == "BindedToChannelID" )
			{
				if (IsBindedToOtherChannel() && GetBoundChannel() == null)
					return Resources.OscilloscopeChannelDataEntry_ValidateField_Bound_channel_could_not_be_found_;
			}
			else if ( fieldName == "MinYAxis" || fieldName == "MaxYAxis" )
			{
				if ( Enabled && !AutoScaling )
				{
					if ( _minYAxis >= _maxYAxis )
						return Resources.OscilloscopeChannelDataEntry_ValidateField_The_minimum_Y_axis_scaling_value_must_be_less_than_the_maximum_;
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// [IOscilloscopeChannel] Validates the values of all fields.
		/// </summary>
		/// <returns>Empty string if all is OK and error message if the validation fails. </returns>
		public string Validate()
		{
			if ( Enabled )
			{
				string validationResult = ValidateField( "SystemID" );
				if ( !string.IsNullOrEmpty( validationResult ) )
					return validationResult;

				validationResult = ValidateField( "ChannelName" );
				if ( !string.IsNullOrEmpty( validationResult ) )
					return validationResult;

				// Fetch all the properties of an object
				Type type = GetType();
				PropertyInfo[] properties = type.GetProperties( BindingFlags.Public | BindingFlags.Instance );

				foreach ( PropertyInfo propertie in properties )
				{
					string propertyName = propertie.Name;

					// validate the field values
					if ( propertyName != "Enabled" && propertyName != "SystemID" )
					{
						PropertyInfo property = type.GetProperty( propertyName );

						object[] attributes = property.GetCustomAttributes( typeof( XmlElementAttribute ), false );
						if ( attributes.Any() )
						{
							// validate the value using the field validation method
							validationResult = ValidateField( propertyName );
							if ( !string.IsNullOrEmpty( validationResult ) )
								return validationResult;
						}
					}
				}
			}

			return string.Empty;
		}

		public IZenneTraSystem GetSystem()
		{
			if ( _system == null && !Disposed )
			{
				if ( _systemID == Guid.Empty )
				{
					// on parameter change _systemID will be undone
					// and will remember its current value that
					// can be Guid.Empty

					//  system to which the communication channel is attached
					_system = GetRealHardwareConnectivity() as IZenneTraSystem;
				}
				else
				{
					//	system id is specified manually
					IZenneTraProject projectOwner = Oscilloscope?.ProjectOwner;
					if ( projectOwner != null )
					{
						IEnumerable< IZenneTraSystem > systems = projectOwner.SystemsEnumerable;
						_system = systems.FirstOrDefault( s => s.ID.Equals( _systemID ) );
					}
				}

				if ( _system != null )
				{
					_system.PropertyChanged += OnSystemPropertyChanged;
				}
			}

			return _system;
		}

		public ISystemDevice GetDevice()
		{
			if ( _device == null )
			{
				IZenneTraSystem system = GetSystem();
				if ( system != null )
					_device = system.SystemDevice;
			}

			return _device;
		}

		public ObjectDictionary GetSystemObjectDictionary()
		{
			ISystemDevice systemDevice = GetDevice();
			return systemDevice != null ? systemDevice.DeviceDictionary : null;
		}

		public ObjectSubEntryBase GetObjectSubEntryBase()
		{
			ObjectDictionary systemObjectDictionary = GetSystemObjectDictionary();
			if ( systemObjectDictionary != null )
			{
				ushort index = Index;
				byte subIndex = SubIndex;
				if ( systemObjectDictionary.IsObjectExist( index, subIndex ) )
				{
					ObjectSubEntryBase objectSubEntryBase = systemObjectDictionary.GetObject( index, subIndex );
					return objectSubEntryBase;
				}
			}
			return null;
		}
		#endregion

		#region internal implementation
		private Guid _clonedChannelID = Guid.Empty;

		[NonSerialized]
		private ReadOnlyObservableCollection< KeyValuePair< object, string > > _systemNames = null;
		[NonSerialized]
		private ObservableCollection< KeyValuePair< object, string > > _bindings = null;
		[NonSerialized]
		private ReadOnlyObservableCollection< KeyValuePair< object, string > > _bindingsReadOnly = null;
		[NonSerialized]
		private IZenneTraSystem _system = null;
		[NonSerialized]
		private ISystemDevice _device = null;

		private bool _enabled = true; /// <see cref="IOscilloscopeChannel.Enabled"/>

		[NonSerialized]
		private IOscilloscopeChannel _boundChannel = null;

		private	Guid _systemID = Guid.Empty; /// <see cref="IOscilloscopeChannel.SystemID"/>

		[NonSerialized]
		private Color _color = OscilloscopeColorHelper.DefaultOscilloscopeColor;

		private uint _colorValue = XmlWindowsMediaColor.ColorToUint( OscilloscopeColorHelper.DefaultOscilloscopeColor );

		private OscilloscopeChannelBinding _binding = OscilloscopeChannelBinding.View0; /// <see cref="IOscilloscopeChannel.Binding"/>

		private Guid _bindedToChannelID = Guid.Empty; /// <see cref="IOscilloscopeChannel.BindedToChannelID"/>

		private bool _autoScaling = true;/// <see cref="IOscilloscopeChannel.AutoScaling"/>

		private int _minYAxis = 0; /// <see cref="IOscilloscopeChannel.MinYAxis"/>

		private int _maxYAxis = 0; /// <see cref="IOscilloscopeChannel.MaxYAxis"/>

		private int _ascentYAxis = 0;  /// <see cref="IOscilloscopeChannel.AscentYAxis"/>

		private int _descentYAxis = 0; /// <see cref="IOscilloscopeChannel.DescentYAxis"/>

		private bool _autoYAxisReset = false; // Helps to determine if the AscentYAxis and DescentYAxis are recalculated or just updated

		[NonSerialized]
		private uint _rowNumber = 0; /// <see cref="IOscilloscopeChannel.RowNumber"/>

		[NonSerialized]
		private ObservableSampledValuesCollection _activeCurve = null; /// <see cref="IOscilloscopeChannel.ActiveCurve"/>

		[NonSerialized]
		private ObservableCollection< ISampledValuesCollection > _curvesHistory = null; /// <see cref="IOscilloscopeChannel.CurvesHistory"/>

		[NonSerialized]
		private ReadOnlyObservableCollection< ISampledValuesCollection > _curvesHistoryReadOnly = null;

		public OscilloscopeChannelDataEntry()
		{
		}

		public OscilloscopeChannelDataEntry( IObjectDictionaryElement objectDictionaryElement )
		{
			Index = objectDictionaryElement.Index;
			SubIndex = objectDictionaryElement.SubIndex;
			Name = objectDictionaryElement.Name;
			ValueType = objectDictionaryElement.ValueType;
			IsModified = false;
		}


		internal override bool Dispose( bool disposing )
		{
			if ( Disposed )
				return false;

			if ( disposing )
			{
				// release managed references
				if ( _systemNames != null )
				{
					( ( INotifyCollectionChanged )_systemNames ).CollectionChanged -= OnSystemNamesCollectionChanged;
					_systemNames = null;
				}

				if ( _system != null )
				{
					_system.PropertyChanged -= OnSystemPropertyChanged;
					_system = null;
				}

				if ( _boundChannel != null )
				{
					_boundChannel.PropertyChanged -= OnBoundChannePropertyChanged;
					_boundChannel = null;
				}

				// release managed PropertyChange publishers
				PropertyChangedPublisher.RemoveSubscribers( _activeCurve );
				PropertyChangedPublisher.RemoveSubscribers( _curvesHistory );
			}

			// Data entries have no unmanaged resources to release

			return base.Dispose( disposing );
		}

		protected override void HandleParentsChanged()
		{
			bool systemNamesWereUsed = _systemNames != null;
			if( systemNamesWereUsed )
			{
				( ( INotifyCollectionChanged )_systemNames ).CollectionChanged -= OnSystemNamesCollectionChanged;
				_systemNames = null;
			}

			base.HandleParentsChanged();

			if ( systemNamesWereUsed )
			{
				RaisePropertyChanged( "SystemNames" );
			}

			SystemChanged();
		}

		protected void ResetAutoYAxis( int resetBase = 0, bool force = false )
		{
			if ( _autoScaling )
			{
				if ( !_autoYAxisReset || force )
				{
					IOscilloscopeChannel boundChannel = force ? IsBindedToOtherChannel() ? GetBoundChannel() : null : null;
					if (boundChannel != null )
					{
						// update the bound channel instead of this one
						( ( OscilloscopeChannelDataEntry )boundChannel ).ResetAutoYAxis( resetBase, force );
					}
					else
					{
						SetProperty( ref _ascentYAxis, resetBase, SetPropertyFlag.RaisePropertyChanged, "AscentYAxis" );
						SetProperty( ref _descentYAxis, resetBase, SetPropertyFlag.RaisePropertyChanged, "DescentYAxis" );
						_autoYAxisReset = true;
					}
				}
			}
			else
			{
				if ( // bound channels with manual AutoScaling not reset their the AutoYAxis and the bound ones are responsible for this
					!IsBindedToOtherChannel() &&
					// Reset only once per curve start unless forced
					( !_autoYAxisReset || force )
				)
				{
					_ascentYAxis = resetBase;
					_descentYAxis = resetBase;
				}
			}
		}

		/// <summary>
		/// Makes the values bounds to include the given input.
		/// </summary>
		/// <param name="value">The value to be included in the bounds (AscentYAxis and DescentYAxis).</param>
		protected void UpdateAutoYAxis( int value )
		{
			if ( _autoScaling )
			{ 
				// redirect all AutoYAxis updates to the bound channel if it exists
				if ( IsBindedToOtherChannel() )
				{
					UpdateBoundChannelAutoYAxis( value );
				}
				else
				{
					UpdateThisAutoYAxis( value );
				}
			}
			else
			{
				// The manual scaling of the Y axis does not support resizing to fit the data
				// but the bounds of the received values are still tracked

				//update the AutoYAxis values
				UpdateThisAutoYAxis( value );
			}
		}

		private void UpdateThisAutoYAxis( int value )
		{
			if ( value > _ascentYAxis )
			{
				_ascentYAxis = value;
				if ( _autoScaling )
				{
					RaisePropertyChanged( "AscentYAxis" );
				}
			}

			if ( value < _descentYAxis )
			{
				_descentYAxis = value;
				if (_autoScaling)
				{
					RaisePropertyChanged( "DescentYAxis" );
				}
			}
		}

		private void UpdateBoundChannelAutoYAxis( int value )
		{
			// redirect all AutoYAxis updates to the bound channel if it exists
			OscilloscopeChannelDataEntry boundChannel = ( OscilloscopeChannelDataEntry )GetBoundChannel();
			if ( boundChannel != null )
				boundChannel.UpdateAutoYAxis( value );
		}

		private bool FixOtherChannelsBindedToThis( Guid invalidBindingToThis )
		{
			if ( !ID.Equals( invalidBindingToThis ) ) // fixing propagation loop protection
			{
				IEnumerable< IOscilloscopeChannel > channels = GetOscilloscopeChannels();
				if ( channels == null )
					return false;

				// fix other channels bound to this channel
				// that referes to invalidBindingToThis

				Guid thisID = ID;
				IEnumerable< IOscilloscopeChannel > channelsBindedToThis = channels.Where( c => c.ID != thisID && c.BindedToChannelID == invalidBindingToThis );

				if ( channelsBindedToThis.Any() )
				{
					channelsBindedToThis.ToList().ForEach( c => ( ( OscilloscopeChannelDataEntry )c ).BindedToChannelID = thisID );
				}
			}

			return true;
		}

		private string GetAddress()
		{
			return string.Format( Resources.OscilloscopeChannelDataEntry_ValidateField__0_X4___1_X2_, Index, SubIndex );
		}

		private string GetName()
		{
			string name = Name;
			return string.IsNullOrEmpty( name ) ? UpdateName() : name;
		}

		/// <summary>
		/// Called on system change to update the _Name, avoid auto loop call to this function My any chance.
		/// </summary>
		private void SystemChanged()
		{
			if ( _system != null )
			{
				_system.PropertyChanged -= OnSystemPropertyChanged;
				_system = null;
			}

			DeviceChanged();

			RaisePropertyChanged( "ChannelSystemName" );
		}

		private void DeviceChanged()
		{
			_device = null;
			UpdateName();
		}

		/// <summary>
		/// Called on AutoScaling change to update the dependent properties.
		/// Avoids auto loop call to this function by any chance.
		/// </summary>
		private void AutoScalingChanged()
		{
			// AscentYAxis and DescentYAxis are recalculated and MinYAxis and MaxYAxis are not included
			if ( _minYAxis != 0 )
				RaisePropertyChanged( "MinYAxis" );

			// AscentYAxis and DescentYAxis are recalculated and MinYAxis and MaxYAxis are not included
			if ( _maxYAxis != 0 )
				RaisePropertyChanged( "MaxYAxis" );

			RaisePropertyChanged( "DescentYAxis" );
			RaisePropertyChanged( "AscentYAxis" );
		}

		private string UpdateName()
		{
			// Called on system change to update the _Name
			// and avoid auto loop call to this function
			ObjectSubEntryBase objectSubEntry = GetObjectSubEntryBase();

			if ( objectSubEntry == null )
				return string.Empty;

			string name = objectSubEntry.Name;
			if ( !name.Equals( Name ) )
			{
				Name = name;
#pragma warning disable IDE1005 // Delegate invocation can be simplified.
#pragma warning disable IDE1005 // Delegate invocation can be simplified.
				RaisePropertyChanged( "ChannelName" );
				RaisePropertyChanged( "Description" );
#pragma warning restore IDE1005 // Delegate invocation can be simplified.
#pragma warning restore IDE1005 // Delegate invocation can be simplified.
			}

			return name;
		}

		private void OnSystemNamesCollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
		{
			if ( e.Action == NotifyCollectionChangedAction.Remove )
			{
				System.Collections.IList oldItems = e.OldItems;
				foreach ( object item in oldItems )
				{
					if ( ( item as KeyValuePair< object, string >?)?.Key is Guid systemID && systemID.Equals( _systemID ) )
					{
						SystemChanged();
						break;
					}
				}
			}
		}

		private void OnSystemPropertyChanged( object sender, PropertyChangedEventArgs e )
		{
			if ( e.PropertyName == "SystemDevice" )
			{
				DeviceChanged();
			}
		}

		private bool IsBindedToOtherChannel()
		{
			return _bindedToChannelID != Guid.Empty;
		}

		private void SetBinding(OscilloscopeChannelBinding binding)
		{
			if ( _binding != binding ) // we need to raise event on undo change
			{
				sbyte viewIndex = ViewIndex;

				_binding = binding;
				RaisePropertyChanged( "Binding" );
				RaisePropertyChanged( "BindingToolTip" );

				// ViewIndex change could be raises with first if but could be not with second
				if ( ViewIndex != viewIndex ||
					( binding.Equals( OscilloscopeChannelBinding.BindedToChannel ) &&
						ViewIndex == viewIndex )
				)
				{
					RaisePropertyChanged( "ViewIndex" );
				}
			}
		}

		private IEnumerable< IOscilloscopeChannel > GetOscilloscopeChannels()
		{
			IOscilloscope oscilloscope = Oscilloscope;
			if ( oscilloscope == null )
				return null;

			Item oscilloscopeAsItem = ( Item )oscilloscope;
			IEnumerable< IOscilloscopeChannel > channels = oscilloscopeAsItem.Siblings.OfType< IOscilloscopeChannel >().Where( c => c.Oscilloscope == oscilloscope );
			return channels;
		}

		private IOscilloscopeChannel GetBoundChannel()
		{
			if ( !IsBindedToOtherChannel() )
				return null;

			if ( _boundChannel == null )
			{
				IEnumerable< IOscilloscopeChannel > channels = GetOscilloscopeChannels();
				if ( channels != null )
				{
					_boundChannel = channels.FirstOrDefault( c => c.ID.Equals( _bindedToChannelID ) );
					if ( _boundChannel != null )
					{
						_boundChannel.PropertyChanged += OnBoundChannePropertyChanged;
					}
				}
			}

			return _boundChannel;
		}

		private void OnBoundChannePropertyChanged( object sender, PropertyChangedEventArgs e )
		{ 
			IOscilloscopeChannel boundChannel = GetBoundChannel();

			if ( boundChannel != null )
			{
				switch ( e.PropertyName )
				{
					case "BindedToChannelID": // the binded channel is bound to another channel
						BindedToChannelID = boundChannel.BindedToChannelID;
						break;

					case "Binding":
						if ( boundChannel.Binding == OscilloscopeChannelBinding.BindedToChannel  )
						{
							BindedToChannelID = boundChannel.BindedToChannelID;
						}
						break;

					case "Enabled":
						// mirror the value
						Enabled = boundChannel.Enabled;
						break;

					case "SystemID":
					case "ChannelName":
						RaisePropertyChanged( "BindingToolTip" );
						break;

					case "AutoScaling":
						{
							bool autoScaling = boundChannel.AutoScaling;
							_autoYAxisReset = false;
							AutoScaling = autoScaling;
						}
						break;

					case "MinYAxis":
						MinYAxis = boundChannel.MinYAxis;
						break;

					case "MaxYAxis":
						MaxYAxis = boundChannel.MaxYAxis;
						break;

					case "ViewIndex":
						RaisePropertyChanged( "ViewIndex" );
						break;

					case "AscentYAxis":
						{
							int ascentYAxis = boundChannel.AscentYAxis;
							if ( !_autoYAxisReset )
							{
								SetProperty( ref _ascentYAxis, ascentYAxis, SetPropertyFlag.RaisePropertyChanged, "AscentYAxis" );
								SetProperty( ref _descentYAxis, boundChannel.DescentYAxis, SetPropertyFlag.RaisePropertyChanged, "DescentYAxis" );
								_autoYAxisReset = true; // do not recalculate this channels AutoYAxis's with new value anymore unless started new curve
							}
							else
							{
								UpdateThisAutoYAxis( ascentYAxis );
							}
						}
						break;

					case "DescentYAxis":
						{
							int descentYAxis = boundChannel.DescentYAxis;
							if ( !_autoYAxisReset )
							{
								SetProperty( ref _ascentYAxis, boundChannel.AscentYAxis, SetPropertyFlag.RaisePropertyChanged, "AscentYAxis" );
								SetProperty( ref _descentYAxis, descentYAxis, SetPropertyFlag.RaisePropertyChanged, "DescentYAxis" );
								_autoYAxisReset = true; // do not recalculate this channels AutoYAxis's with new value anymore unless started new curve
							}
							else
							{
								UpdateThisAutoYAxis( descentYAxis );
							}
						}
						break;

					case "RowNumber":
						UpdateBindedToChannelDescription();
						break;
				}
			}
		}

		private void RemoveBindedToChannelDescription()
		{
			if ( _bindings != null )
			{
				OscilloscopeChannelBinding bindedToChannel = OscilloscopeChannelBinding.BindedToChannel;
				int bindedToIndex = _bindings.IndexOf( _bindings.FirstOrDefault( od => od.Key != null && od.Key.Equals( bindedToChannel ) ) );
				if ( bindedToIndex >= 0 )
					_bindings.RemoveAt( bindedToIndex );
			}
		}

		private void UpdateBindedToChannelDescription()
		{
			if ( _bindings != null && IsBindedToOtherChannel() )
			{
				IOscilloscopeChannel boundChannel = GetBoundChannel();
				string boundToRow = boundChannel?.RowNumber.ToString() ?? "?";

				string bindingDescription = string.Format( Resources.OscilloscopeChannelDataEntry_UpdateBindedToChannelDescription_With_Ch___0__, boundToRow );
				object enumKey = OscilloscopeChannelBinding.BindedToChannel;

				int bindingIndex = -1;
				try
				{
					bindingIndex = _bindings.IndexOf( _bindings.First( ( KeyValuePair< object, string > od ) => od.Key.Equals( enumKey ) ) );
				}
				catch
				{
					bindingIndex = -1;
				}

				bool mustBeInserted = bindingIndex < 0;
				if ( mustBeInserted )
				{
					object nextEnumKey = OscilloscopeChannelBinding.BindToAnotherChannel;
					bindingIndex = _bindings.IndexOf( _bindings.First( ( KeyValuePair< object, string > od ) => od.Key.Equals( nextEnumKey ) ) );
				}
				else if ( _bindings[ bindingIndex ].Value.Equals( bindingDescription ) ) // no need of change
				{
					return;
				}

				KeyValuePair< object, string > bindedToChannelBinding = new KeyValuePair< object, string >( enumKey, bindingDescription );

				if ( mustBeInserted )
				{
					_bindings.Insert( bindingIndex, bindedToChannelBinding );
				}
				else
				{
					_bindings[ bindingIndex ] = bindedToChannelBinding;
				}

#pragma warning disable IDE1005 // Delegate invocation can be simplified.
#pragma warning disable IDE1005 // Delegate invocation can be simplified.
				RaisePropertyChanged( "Binding" );
				RaisePropertyChanged( "BindingToolTip" );
#pragma warning restore IDE1005 // Delegate invocation can be simplified.
#pragma warning restore IDE1005 // Delegate invocation can be simplified.
			}
		}

		private ObservableSampledValuesCollection ResetActiveCurve( ObservableSampledValuesCollection newActiveCurve )
		{
			// remember the previous curve
			if ( _activeCurve != null )
			{
				if ( _curvesHistory == null )
				{
					_curvesHistory = new ObservableCollection< ISampledValuesCollection >();
					_curvesHistoryReadOnly = new ReadOnlyObservableCollection< ISampledValuesCollection >( _curvesHistory );
					RaisePropertyChanged( "CurvesHistory" );
				}

				ISampledValuesCollection activeCurve = _activeCurve;

				// remember the last finished curve
				_curvesHistory.Add( activeCurve );

				// there is no point to have larger history than the overlaps circle
				int maxHistorySize = ( sbyte )Enum.GetValues( typeof( OscilloscopeOverlap ) ).Cast< OscilloscopeOverlap >().Max() - 1;
				if ( _curvesHistory.Count > maxHistorySize )
				{
					// trim the oldest  history entry
					_curvesHistory.RemoveAt( 0 );
				}

				PropertyChangedPublisher.RemoveSubscribers( activeCurve );
			}

			SetProperty( ref _activeCurve, newActiveCurve, SetPropertyFlag.RaisePropertyChanged, "ActiveCurve" );
			return newActiveCurve;
		}

		private ObservableSampledValuesCollection GetActiveCurve( ulong samplerIteration )
		{
			if ( _activeCurve == null || _activeCurve.SamplerIteration != samplerIteration )
			{
				// The beginning of the new curve. Stores the current as history
				return ResetActiveCurve( new ObservableSampledValuesCollection( samplerIteration ) );
			}

			return _activeCurve;
		}
		#endregion

	}
}
