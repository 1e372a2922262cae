/*
 * Shows a dialog that adds a marker at a given time to the active session, either to all devices
 * or to one device and some of its channels. Each device and each channel is an AddMarkerDevice
 * row whose IsEnabled flag is the selection, so one row type serves both lists. Choosing a device
 * row runs SelectDevice, which replaces the Chambers list with fresh, unselected channel rows. The
 * add command reads the enabled rows, hands them to the session view and closes the window.
 */
using OBRAZO;
using OBRAZO.CommUpdate;
using MyoDAQ.ViewModels;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;

namespace MyoDAQ.Views
{
    /// <summary>
    /// Row model shared by the device list and the channel list; Channel is 0 for device rows and
    /// for each list's leading "All" row.
    /// </summary>
    public class AddMarkerDevice : NotifyPropertyChanged
    {
        private IDevice _device = null;
        private uint _channel = 0;
        private string _name = string.Empty;
        private bool _enabled = false;

        /// <summary>
        /// Raises a change only when the value really differs, so bulk updates of the channel rows
        /// do not trigger redundant notifications.
        /// </summary>
        public bool IsEnabled { get { return _enabled; } set { if (value != _enabled) { _enabled = value; OnNotifyPropertyChanged(nameof(IsEnabled)); } } }
        public string Name { get { return _name; } set { _name = value; OnNotifyPropertyChanged(nameof(Name)); } }
        public uint Channel { get { return _channel; } set { if (_channel != value) { _channel = value; OnNotifyPropertyChanged(nameof(Channel)); } } }
        public System.Windows.Input.ICommand Command { get; set; }
        public OBRAZO.CommUpdate.IDevice Device { get { return _device; } set { _device = value; OnNotifyPropertyChanged("Device"); } }
    }

    public class AddMarkerViewModel : OBRAZO.NotifyPropertyChanged
    {
        private List<AddMarkerDevice> _chambers = null;
        private List<AddMarkerDevice> _devices = null; // The different devices / headstages
        private double _time = 0;
        private string _text = string.Empty;

        /// <summary>
        /// TimeString is computed from Time, so it is notified here too.
        /// </summary>
        public double Time { get { return _time; } set { _time = value; OnNotifyPropertyChanged(nameof(Time)); OnNotifyPropertyChanged(nameof(TimeString)); } }
        /// <summary>
        /// Time is scaled by 1000 and truncated, so 1.5 becomes 1500 before formatting.
        /// </summary>
        public string TimeString { get { return OBRAZO.Stuff.DurationToString((ulong)(Time * 1000)); } }
        public List<AddMarkerDevice> Devices { get { return _devices; } set { _devices = value; OnNotifyPropertyChanged("Devices"); } }
        public List<AddMarkerDevice> Chambers { get { return _chambers; } set { _chambers = value; OnNotifyPropertyChanged(nameof(Chambers)); } }
        public string Text { get { return _text; } set { _text = value; OnNotifyPropertyChanged(nameof(Text)); } }
        public System.Windows.Input.ICommand AddMarkerCommand { get; set; }
        public System.Windows.Input.ICommand CloseCommand { get; set; }
    }

    /// <summary>
    /// Interaction logic for AddMarker.xaml
    /// </summary>
    public partial class AddMarker : RadWindow
    {
        private AddMarkerViewModel _dc = null;

        /// <summary>
        /// The models must exist before InitializeComponent, because the DataContext is assigned
        /// inside InitModels.
        /// </summary>
        public AddMarker(OBRAZO.CommUpdate.IDevice[] devices, OBRAZO.CommUpdate.IDevice device = null, uint channel = 0, double time = 0)
        {
            InitModels(devices, time);

            if (device != null)
            {
                // If the requested device is not in the list, the dialog keeps the default "All"
                // selection.
                var row = _dc.Devices.Where(d => d.Device == device).FirstOrDefault();

                if (row != null)
                {
                    row.IsEnabled = true;
                    // Runs SelectDevice for this row, which rebuilds Chambers with every channel
                    // disabled.
                    row.Command.Execute(null);

                    if (channel > 0)
                    {
                        // Index 0 is the "All" row; a numbered row's Channel equals its position,
                        // so with channel 3 only the row named "3" ends up enabled.
                        foreach (var c in _dc.Chambers.Skip(1))
                        {
                            c.IsEnabled = c.Channel == channel;
                        }
                    }
                    else if (_dc.Chambers?.Count > 0)
                    {
                        // With no channel requested, only the "All" channel row is switched on.
                        _dc.Chambers.First().IsEnabled = true;
                    }
                }
            }


            InitializeComponent();
            // The text box field only exists after InitializeComponent has run.
            this.addmarkertext.Focus();
        }

        private void InitModels(IDevice[] devices, double time)
        {
            // Add is allowed when there are no channel rows (the "All" device is selected) or when
            // at least one channel row is enabled.
            _dc = new AddMarkerViewModel()
            {
                Chambers = new List<AddMarkerDevice>(),
                Devices = new List<AddMarkerDevice>(),
                Time = time,
                Text = string.Empty,
                AddMarkerCommand = new Telerik.Windows.Controls.DelegateCommand(o =>
                {
                    var text = addmarkertext.Text;
                    // The "All" device row has no Device, so its id is null and the session-wide
                    // AllDevices constant is used instead.
                    var device = _dc.Devices.Where(x => x.IsEnabled).Select(x => x.Device?.DeviceId).FirstOrDefault();

                    // Add marker using selected device and channel
                    var channels = _dc.Chambers.Skip(1).Where(x => x.IsEnabled).Select(x=>x.Channel).ToArray();
                    OBRAZO.Config.Shared.Instance().ActiveSessionView.AddMarker(device ?? OBRAZO.Session.Constants.AllDevices, channels, _dc.Time, text);
                    this.Close();
                }, o => _dc.Chambers.Count == 0 || _dc.Chambers.Any(x => x.IsEnabled)),
                CloseCommand = new Telerik.Windows.Controls.DelegateCommand(o => { this.Close(); })
            };

            // The "All" device row always comes first; other code reaches it as Devices[0].
            _dc.Devices.Add(new AddMarkerDevice() { Channel = 0, Device = null, IsEnabled = true, Name = "All", Command = new Telerik.Windows.Controls.DelegateCommand(o => {SelectDevice(_dc.Devices[0], 0); }) });

            foreach (var device in devices)
            {
                var amd = new AddMarkerDevice() { Channel = 0, Device = device, IsEnabled = true, Name = device.DeviceInfo.FriendlyName };
                // The command is attached after construction so the lambda can capture this row.
                amd.Command = new Telerik.Windows.Controls.DelegateCommand(o => { SelectDevice(amd, 0); });
                _dc.Devices.Add(amd);
            }

            // Every row starts enabled, so this call leaves only the "All" row selected; with no
            // devices, "All" stays enabled and Chambers stays empty.
            if (devices.Length > 0)
                SelectDevice(_dc.Devices[0], 0);

            this.DataContext = _dc;
        }

        // The new channel selection event / or happens when choosing different headstage
        private void SelectDevice(AddMarkerDevice selected, uint channel)
        {
            // Selects exactly one device row; for that row it builds a new channel list, which
            // stays empty for the "All" row.
            foreach (var row in _dc.Devices)
            {
                row.IsEnabled = row == selected;

                if (row.IsEnabled)
                {
                    List<AddMarkerDevice> chambers = new List<AddMarkerDevice>();

                    if (row.Device != null)
                    {
                        // The bound is inclusive, so a device with 4 channels gets 5 rows: "All",
                        // 1, 2, 3, 4.
                        for (var i = 0; i <= row.Device.DeviceInfo.Channels.Count; i++)
                        {
                            var chamber = new AddMarkerDevice()
                            { Channel = (uint)i, Device = row.Device, IsEnabled = false, Name = i == 0 ? "All" : $"{i}" };
                            chamber.Command = new Telerik.Windows.Controls.DelegateCommand(o =>
                            {
                                // Select / deselect
                                var clicked = o as AddMarkerDevice;

                                // The command parameter must be the clicked row; for anything else
                                // only the command state is refreshed.
                                if (clicked != null)
                                {
                                    // The "All" row copies its own state to every channel row.
                                    if (clicked.Channel == 0)
                                        _dc.Chambers.ForEach(x => x.IsEnabled = clicked.IsEnabled);
                                    else
                                    {
                                        // Turning off any numbered channel clears "All".
                                        if (!clicked.IsEnabled)
                                        {
                                            if (_dc.Chambers[0].IsEnabled)
                                                _dc.Chambers[0].IsEnabled = false;
                                        }


                                        // Once every numbered channel is on, "All" is switched on
                                        // as well.
                                        if (!_dc.Chambers.Skip(1).Any(x => x.IsEnabled == false))
                                            _dc.Chambers[0].IsEnabled = true;
                                    }
                                }

                                // The selection decides Add's CanExecute, so the buttons must be
                                // re-queried after each click.
                                InvalidateCanExecute();
                            });

                            chambers.Add(chamber);
                        }
                    }

                    _dc.Chambers = chambers;

                }
            }

            InvalidateCanExecute();
        }

        /// <summary>
        /// Both commands are created as DelegateCommand in InitModels, which is what makes these
        /// casts valid.
        /// </summary>
        void InvalidateCanExecute()
        {
            (_dc.AddMarkerCommand as Telerik.Windows.Controls.DelegateCommand).InvalidateCanExecute();
            (_dc.CloseCommand as Telerik.Windows.Controls.DelegateCommand).InvalidateCanExecute();
        }

        private void addmarkertext_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                // Return adds only when the Add button is enabled.
                if (_dc.AddMarkerCommand.CanExecute(null))
                    _dc.AddMarkerCommand.Execute(null);
                // Return is consumed even when Add is disabled, so it never reaches the text box.
                e.Handled = true;
            }
        }
    }
}
