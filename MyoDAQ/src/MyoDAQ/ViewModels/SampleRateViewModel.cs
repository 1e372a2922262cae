/*
 * Keeps a sample-rate picker in step with the active session view. The constructor subscribes to
 * the view's PropertyChanged and works out IsEnabled and the selection. A DataMode change
 * recomputes both, and a ValidSampleRates change recomputes the selection. Refresh compares the
 * configured rate while idle, or the session's current rate otherwise, against the valid list, and
 * DoDispose removes the subscription.
 */
using System;
using System.ComponentModel;

namespace MyoDAQ.ViewModels
{
    /// <summary>
    /// Exposes the session's valid sample rates and tracks which one is selected. The selection is
    /// only changeable while the session is in Idle mode.
    /// </summary>
    public class SampleRateViewModel : OBRAZO.NotifyPropertyChanged
    {
        /// <summary>
        /// Raised only when the SelectedIndex setter receives a different value; Refresh writes the
        /// field directly, so it never raises this event.
        /// </summary>
        public event EventHandler<EventArgs> SampleRateChanged;

        private OBRAZO.Session.SessionView _asv = OBRAZO.Config.Shared.Instance().ActiveSessionView;
        private bool _enabled = false;
        public bool IsEnabled { get { return _enabled; } }

        private int _selected = -1;
        public int SelectedIndex 
        { 
            get 
            { 
                return _selected;
            } 
            set 
            {
                if (_selected != value)
                {
                    _selected = value;
                    OnNotifyPropertyChanged("SelectedIndex");
                    SampleRateChanged?.Invoke(this, EventArgs.Empty);
                }
            } 
        }

        public uint SelectedSampleRate
        {
            get
            {
                // -1 means Refresh found no match, so the configured rate is returned instead:
                // with valid rates {100, 500, 1000} and a configured 250, the result is 250.
                if (SelectedIndex == -1)
                {
                    return OBRAZO.Config.Shared.Instance().Config.SampleRate;
                }
                return SampleRates[SelectedIndex];
            }
        }

        public uint[] SampleRates
        {
            get
            {
                return _asv.ValidSampleRates;
            }
        }
       
        public SampleRateViewModel() : base()
        {
            _asv.PropertyChanged += _asv_PropertyChanged;
            _enabled = _asv.DataMode == PELRETO.Flatbuffers.DataMode.Idle;
            Refresh();
        }

        protected override void DoDispose(bool isDisposing)
        {
            if (isDisposing)
            {
                // Detaching here stops the shared session view from calling back into a disposed
                // instance.
                _asv.PropertyChanged -= _asv_PropertyChanged;
            }
            base.DoDispose(isDisposing);
        }


        private void _asv_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "DataMode")
            {
                _enabled = _asv.DataMode == PELRETO.Flatbuffers.DataMode.Idle;
                OnNotifyPropertyChanged("IsEnabled");
                Refresh();
            }
            else if (e.PropertyName == "ValidSampleRates")
            {
                Refresh();
            }
        }

        /// <summary>
        /// With valid rates {100, 500, 1000} and a configured 500 while idle, the loop stops at
        /// index 1; both notifications are raised even when the index did not change.
        /// </summary>
        private void Refresh()
        {
            _selected = -1; 
            var sr = _asv.DataModeIsIdle ? OBRAZO.Config.Shared.Instance().Config.SampleRate : _asv.SampleRate;

            for (var i=0; i<_asv.ValidSampleRates.Length; ++i)
            {
                if (_asv.ValidSampleRates[i] == sr)
                {
                    _selected = i;
                    break;
                }
            }
            OnNotifyPropertyChanged("SampleRates");
            OnNotifyPropertyChanged("SelectedIndex");
        }
    }
}
