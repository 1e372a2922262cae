/*
 * Holds one channel's name and a visibility flag for a device. The name is read from the channel
 * data passed in, and the flag starts at the value given to the constructor.
 */
using OBRAZO;
using PELRETO.Flatbuffers;
using OBRAZO.CommUpdate;

namespace MyoDAQ.ViewModels.MainWindowRibbonSetup
{
    public class DeviceChannelChannelVisibility : NotifyPropertyChanged
    {
        private IDevice _device;
        private DeviceChannelT _channel;
        private bool _visible;

        public string Name
        {
            get
            {
                return _channel.Name;
            }
        }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                // The flag changes only when it differs and BeginUpdate returns true; EndUpdate
                // then closes the update.
                if (_visible != value && BeginUpdate(nameof(Visible)))
                {
                    _visible = value;

                    EndUpdate(nameof(Visible));
                }
            }
        }

        public DeviceChannelChannelVisibility(IDevice device, DeviceChannelT channel, bool visible)
        {
            _device = device;
            _channel = channel;
            _visible = visible;
        }
    }
}
