/*
 * Backs a small window that shows one channel's live reading with a header, title and unit, plus
 * flags that tell whether its parent or its pane was closed. Value is the only property that skips
 * unchanged assignments; the string and flag setters announce every assignment. ValueString is
 * derived from Value and the channel's type, so DeviceChannel must be set before ValueString is
 * first read.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using OBRAZO;

namespace MyoDAQ.ViewModels
{
    public class MiniTraceWindowViewModel : NotifyPropertyChanged
    {
        private string _title = string.Empty;
        private double _value = 0;
        private string _unit = string.Empty;
        private string _header = string.Empty;
        private bool _parentClosed = false;
        private bool _paneWasClosed = false;

        public string Header
        {
            get { return _header; }
            set { _header = value; OnNotifyPropertyChanged("Header"); }
        }
        public string Title
        {
            get { return _title; }
            set { _title = value; OnNotifyPropertyChanged("Title"); }
        }

        public string ValueString
        {
            get
            {
                // Temperature shows one decimal and every other type two, formatted in the current
                // culture: 3.14159 reads 3.14 for Force and 3.1 for Temperature.
                return DeviceChannel.ChannelType switch
                {
                    PELRETO.Flatbuffers.ChannelTypes.Force => string.Format("{0:F2}", Value),
                    PELRETO.Flatbuffers.ChannelTypes.Temperature => string.Format("{0:F1}", Value),
                    PELRETO.Flatbuffers.ChannelTypes.Tension => string.Format("{0:F2}", Value),
                    _ => string.Format("{0:F2}", Value),
                };
            }
        }

        public double Value 
        { 
            get 
            { 
                return _value; 
            } 
            set 
            {
                // Equal values are ignored before BeginUpdate is asked, and an update it refuses
                // is dropped; ValueString is announced too because it is computed from Value.
                if (_value != value && BeginUpdate("Value")) 
                { 
                    _value = value;
                    OnNotifyPropertyChanged("Value");
                    OnNotifyPropertyChanged("ValueString");
                    EndUpdate("Value");
                } 
            } 
        }

        public string Unit
        {
            get { return _unit; }
            set { _unit = value; OnNotifyPropertyChanged("Unit"); }
        }

        public bool ParentClosed
        { 
            get 
            {
                return _parentClosed;
            } 
            set 
            {
                _parentClosed = value;
                OnNotifyPropertyChanged("ParentClosed");
                // ParentNotificationVisibility is computed from this flag, so it is announced
                // along with it.
                OnNotifyPropertyChanged("ParentNotificationVisibility");
            } 
        }

        public Visibility ParentNotificationVisibility
        {
            get
            {
                return _parentClosed ? Visibility.Visible : Visibility.Collapsed;
            }
        }
       
        public PELRETO.Flatbuffers.DeviceChannelT DeviceChannel { get; set; }

        /// <summary>
        /// Unlike ParentClosed, this flag has no derived property, so only its own change is
        /// announced.
        /// </summary>
        public bool PaneWasClosed
        {
            get
            {
                return _paneWasClosed;
            }
            set
            {
                _paneWasClosed = value;
                OnNotifyPropertyChanged("PaneWasClosed");
            }
        }
    }
}
