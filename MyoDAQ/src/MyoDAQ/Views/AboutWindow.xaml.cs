/*
 * Shows the About window, setting a new AboutViewModel as data context before InitializeComponent
 * so the bindings resolve against it.
 */
using MyoDAQ.ViewModels;
using Telerik.Windows.Controls;

namespace MyoDAQ.Views
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : RadWindow
    {
        public AboutWindow()
        {
            DataContext = new AboutViewModel();
            InitializeComponent();
        }
    }
}
