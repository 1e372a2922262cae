/*
 * Adapts one trace type and its owning device into the settings a backstage panel binds to for a
 * single channel: display name and type, the trace-type picker, tension length, visibility toggle
 * and force range. Range data is read from the device's channel info at index Channel - 1, because
 * Channel is 1-based, while a new range is written through the shared configuration. Type, length
 * and visibility are written straight into the trace type. The picker and tension visibilities
 * derive from the trace type's current type, so the type setter re-announces the tension
 * visibility.
 */
using OBRAZO;
using PELRETO.Flatbuffers;
using OBRAZO.CommUpdate;
using OBRAZO.Session;
using Newtonsoft.Json;
using System.Linq;
using System.Windows;
using OBRAZO.CommUpdate.Latest;

namespace MyoDAQ.ViewModels.MainWindowBackstage
{
    public class Channels : NotifyPropertyChanged
    {
        /// <summary>
        /// Picker entries in index order: position 0 is Force and position 1 is Tension, matching
        /// the indices TraceTypePickerSelectedIndex reads and writes, so reordering here means
        /// changing both switches too.
        /// </summary>
        private (string Name, sbyte Value)[] _traceTypesPickerItems = new[]{
            ("Force", (sbyte)PELRETO.Flatbuffers.ChannelTypes.Force),
            ("Tension", (sbyte)PELRETO.Flatbuffers.ChannelTypes.Tension),
        };

        private int _channel;
        private TraceType _traceType;
        private IDevice _device;
        private SessionView _asv = OBRAZO.Config.Shared.Instance().ActiveSessionView;

        /// <summary>
        /// Fixed to mN whatever unit the channel reports, and left out of JSON output.
        /// </summary>
        [JsonIgnore]
        public string ForceUnit 
        {
            get
            {
                return "mN";
            }
        }

        public string TraceType 
        {
            get
            {
                return _traceType.Type switch
                {
                    ChannelTypes.Unknown => "",
                    ChannelTypes.Force => "Force",
                    ChannelTypes.Temperature => "Temperature",
                    ChannelTypes.Tension =>"Tension",
                    _ => "",
                };
            }
        }

        /// <summary>
        /// Short unit labels for range text; an unknown unit gives an empty string, so a range then
        /// reads "0 to 50 " with no unit.
        /// </summary>
        private string UnitToString(PELRETO.Flatbuffers.ForceUnit u)
        {
            switch (u)
            {
                case PELRETO.Flatbuffers.ForceUnit.Mn:
                    return "mN";
                case PELRETO.Flatbuffers.ForceUnit.Gram:
                    return "g";
                case PELRETO.Flatbuffers.ForceUnit.DegreesCelcius:
                    return "°C";
                default:
                    return "";
            }
        }

        public int ForceRangeSelectedIndex 
        { 
            get
            {
                // Channel is 1-based, so channel 2 reads Channels[1]; the value is the index of
                // the active range in AvailableRangesUi.
                return _device.DeviceInfo.Channels[Channel - 1].Range;
            }
            set
            {
                // The new index goes to the shared configuration with the 1-based channel; nothing
                // is announced here, and the getter keeps returning whatever the device info
                // holds.
                OBRAZO.Config.Shared.Instance().SetForceRange(_device.DeviceInfo.DeviceId, Channel, value);
            }
        }

        public bool ForceRangeIsEnabled
        {
            get 
            {
                // Editable only when the channel allows changing its range and the active session
                // is in running data mode; this class announces neither condition.
                return _device.DeviceInfo.Channels[Channel - 1].CanChangeForceRange && _asv.DataModeIsRunning;
            }
        }

        public string[] ForceRangeItems
        {
            get
            {
                var unit = UnitToString(_device.DeviceInfo.Channels[Channel - 1].UnitUi);
                // One entry per available range, in the same order, so the picker index equals
                // Range; a range with Min 0, Max 50 and unit Mn reads "0 to 50 mN".
                return _device.DeviceInfo.Channels[Channel - 1].AvailableRangesUi.Select(x => string.Format("{0} to {1} {2}", x.Min, x.Max, unit)).ToArray();
            }
        }

        public string ForceRange 
        { 
            get
            {
                // Text of the current range, built the same way as ForceRangeItems; Range must be
                // a valid index into AvailableRangesUi or the lookup throws.
                var ci = Channel - 1;
                var channelInfo = _device.DeviceInfo.Channels[ci];
                var ri = channelInfo.Range;
                var r = channelInfo.AvailableRangesUi[ri];
                return string.Format("{0} to {1} {2}", r.Min, r.Max, UnitToString(channelInfo.UnitUi));
            }
        }

        public Visibility TraceTypePickerVisibility
        {
            get
            {
                // The picker shows only for Force and Tension, the two types it can select;
                // Temperature and Unknown hide it.
                return _traceType.Type == ChannelTypes.Tension || _traceType.Type == ChannelTypes.Force ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility TensionParametersVisibility
        {
            get
            {
                return _traceType.Type == ChannelTypes.Tension ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public int TraceTypePickerSelectedIndex
        {
            get
            {                
                // -1 leaves the picker with no selection for types it does not list.
                return _traceType.Type switch
                {
                    ChannelTypes.Unknown => -1,
                    ChannelTypes.Force => 0,
                    ChannelTypes.Tension => 1,
                    _ => -1,
                };
            }
            set
            {
                // Values other than 0 and 1 change nothing, but both notifications are still
                // raised, so bindings re-read the actual type.
                switch (value)
                {
                    case 0:
                        _traceType?.SetForce();
                        break;
                    case 1:
                        _traceType?.SetTension();
                        break;
                }
                OnNotifyPropertyChanged("TraceTypePickerSelectedIndex");
                OnNotifyPropertyChanged("TensionParametersVisibility");
            }
        }

        public string[] TraceTypePickerItems
        {
            get
            {
                return _traceTypesPickerItems.Select(x => x.Name).ToArray();
            }
        }

        public double TensionLength 
        { 
            get 
            { 
                // Reads 1 when the calculation is not a tension calculation; in that case the
                // setter discards the value but still announces it, so the field shows 1 again.
                return _traceType?.Calculation is TraceValueCalculationTension ? (_traceType.Calculation as TraceValueCalculationTension).Length : 1;
            } 
            set 
            { 
                if ( _traceType?.Calculation is TraceValueCalculationTension ) 
                { 
                    (_traceType.Calculation as TraceValueCalculationTension).Length = value; 
                } 
                OnNotifyPropertyChanged("TensionLength"); 
            } 
        }
        
        public bool IsEnabled 
        { 
            get
            {
                return _traceType.Visible;
            }
            set 
            {
                // Only a real change is written and announced; setting the same value again raises
                // nothing.
                if (_traceType != null && _traceType.Visible != value)
                {
                    _traceType.Visible = value;
                    OnNotifyPropertyChanged("IsEnabled"); 
                }
            }
        }
         
        [JsonIgnore]
        public string ChannelString
        {
            get
            {
                return _traceType.Name;
            }
        }
        
        public int Channel
        {
            get
            {
                return _traceType.Channel;
            }
        }

        /// <summary>
        /// Presupposes that device never changes which means that channels is cleared each time
        /// and that traceTypes never change
        /// </summary>
        /// <param name="tt"></param>
        /// <param name="device"></param>
        public Channels(TraceType tt, IDevice device)
        {
            _traceType = tt;
            _device = device;
        }
    }

}
