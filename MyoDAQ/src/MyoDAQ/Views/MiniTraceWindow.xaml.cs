using MyoDAQ.ViewModels;
using OBRAZO.CommUpdate;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace MyoDAQ.Views
{
    /// <summary>
    /// Interaction logic for MiniTraceWindow.xaml: the live value of one channel, kept up to date
    /// by whoever holds the model (the trace's ForceRangeForChannelViewModel).
    /// </summary>
    public partial class MiniTraceWindow : RadPane
    {
        private MiniTraceWindowViewModel _model;

        public MiniTraceWindow(MiniTraceWindowViewModel model, IDevice device, int channel)
        {
            _model = model;
            DataContext = model;
            InitializeComponent();
        }

        /// <summary>
        /// Takes the pane out of its group and tells the model's listeners, which then stop
        /// feeding it values.
        /// </summary>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            ItemsControl.ItemsControlFromItemContainer(this).Items.Remove(this);
            _model.PaneWasClosed = true;
        }
    }
}
