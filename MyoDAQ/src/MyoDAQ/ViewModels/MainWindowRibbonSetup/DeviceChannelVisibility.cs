/*
 * Builds, for one device, a list of its channels, each with a visibility flag. A channel counts as
 * visible when the session holds a trace type with the same device id and channel number. The
 * constructor runs the build on the thread pool, waits for the result, then assigns Channels
 * through the application dispatcher.
 */
using OBRAZO;
using PELRETO.Flatbuffers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using OBRAZO.CommUpdate;

namespace MyoDAQ.ViewModels.MainWindowRibbonSetup
{
    public class DeviceChannelVisibility : NotifyPropertyChanged
    {
        private List<DeviceChannelChannelVisibility> _channels;
        private IDevice _device;

        public string Name
        {
            get
            {
                return _device.DeviceInfo.FriendlyName;
            }
        }

        public List<DeviceChannelChannelVisibility> Channels
        {
            get { return _channels; }
            set
            {
                if (BeginUpdate(nameof(Channels)))
                {
                    _channels = value;
                    OnNotifyPropertyChanged(nameof(Channels));
                    EndUpdate(nameof(Channels));
                }
            }
        }


        public DeviceChannelVisibility(IDevice device)
        {
            _device = device;

            // The constructing thread waits on Result for as long as the DeviceInfo polling below
            // takes.
            var dcv = UpdateChannelsAsync()
            .Result;

            Application.Current.Dispatcher.Invoke(() => Channels = dcv);
        }

        private async Task<List<DeviceChannelChannelVisibility>> UpdateChannelsAsync()
        {
            return await UpdateChannelsOnThreadPool();
        }

        private Task<List<DeviceChannelChannelVisibility>> UpdateChannelsOnThreadPool()
        {
            return Task.Run(() =>
            {
                // The pre-decrement lets count run 9, 8, ... 1, so there are at most nine 10 ms
                // sleeps, about 90 ms, before giving up.
                int count = 10;
                while (_device.DeviceInfo == null && --count > 0)
                {
                    Thread.Sleep(10);
                }

                if (_device.DeviceInfo == null)
                {
                    // When there is still no DeviceInfo, the result is null, and the constructor
                    // then sets Channels to null.
                    return null;
                }

                List<DeviceChannelChannelVisibility> channels = new List<DeviceChannelChannelVisibility>();

                using (var l = new OBRAZO.Config.SessionDataLock())
                {
                    ObservableCollection<OBRAZO.Session.TraceType> tt = l.D.TraceTypes;

                    foreach (var channel in _device.DeviceInfo?.Channels)
                    {
                        // A channel is visible when any session trace type matches its device id
                        // and channel number.
                        var visible = tt.Where(x => x.DeviceId == _device.DeviceInfo.DeviceId && x.Channel == channel.Number).Any();

                        channels.Add(new DeviceChannelChannelVisibility(_device, channel, visible));
                    }
                }

                return channels;

            });
        }
    }
}
