/*
 * A docking pane for one device channel that swaps the plot's default right-click handling for its
 * own two-item context menu, which opens on each right-click.
 */
using OBRAZO.CommUpdate;
using OBRAZO.Session;
using Telerik.Windows.Controls;
using System.Windows.Controls;
using System.Windows;

namespace MyoDAQ.Views
{
    /// <summary>
    /// Interaction logic for TracePane.xaml
    /// </summary>
    public partial class TracePane : RadPane
    {
        ~TracePane()
        {
        }

        /// <summary>
        /// Created once in the constructor and reused for every right-click.
        /// </summary>
        private ContextMenu _contextMenu;
        private IDevice _device;
        private int _channel;
        private SessionTraceView _stv;

        public TracePane(IDevice device, int channel)
        {
            _device = device;
            _channel = channel;
            // configure the context menu
            _contextMenu = new ContextMenu();
            _contextMenu.Items.Add(new MenuItem() { Header = "Add Sine Wave" });
            _contextMenu.Items.Add(new MenuItem() { Header = "Clear Plot" });
            InitializeComponent();
            // The default handler is detached before ours is attached, so the plot's built-in
            // right-click handling no longer runs.
            plot.RightClicked -= plot.DefaultRightClickEvent;
            plot.RightClicked += Plot_RightClicked;
        }

        private void _stv_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }

        private void Plot_RightClicked(object sender, RoutedEventArgs e)
        {
            // Setting IsOpen shows the shared menu.
            _contextMenu.IsOpen = true;
        }
    }
}
