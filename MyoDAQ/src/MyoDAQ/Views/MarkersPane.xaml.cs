using MyoDAQ.ViewModels;
using OBRAZO.Config;
using OBRAZO.Session;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace MyoDAQ.Views
{
    /// <summary>
    /// Interaction logic for MarkersPane.xaml: every marker of the session in time order.
    /// Choosing one moves the view to its time; the list follows the session's marker changes.
    /// </summary>
    public partial class MarkersPane : RadPane
    {
        private WindowSliderViewModel _windowSlider;
        private SessionView _asv;

        public MarkersPane(WindowSliderViewModel windowSlider)
        {
            _windowSlider = windowSlider;
            _asv = Shared.Instance().ActiveSessionView;
            InitializeComponent();
            _asv.PropertyChanged += Asv_PropertyChanged;
            Refresh();
        }

        /// <summary>
        /// The markers for all devices once, then each device's own markers. The session data
        /// lock is not taken: a marker from the engine is added on the UI thread while the polling
        /// thread holds it.
        /// </summary>
        private void Refresh()
        {
            markerList.ItemsSource = Shared.Instance().SessionData.Devices.Keys
                .SelectMany(x => _asv.GetMarkersForDevice(x, false))
                .Concat(_asv.GetMarkersForDevice(Constants.AllDevices))
                .OrderBy(x => x.Time)
                .ToArray();
        }

        /// <summary>
        /// Marker changes may be raised off the UI thread (a mode change runs on a worker).
        /// </summary>
        private void Asv_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "_Markers")
            {
                Dispatcher.InvokeAsync(Refresh);
            }
        }

        private void MarkerList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (markerList.SelectedItem is Marker m)
            {
                _windowSlider.SliderCurrentPosition = m.Time;
            }
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            if (markerList.SelectedItem is Marker m)
            {
                _asv.DeleteMarker(m);
            }
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            _asv.PropertyChanged -= Asv_PropertyChanged;
            ItemsControl.ItemsControlFromItemContainer(this).Items.Remove(this);
        }
    }
}
