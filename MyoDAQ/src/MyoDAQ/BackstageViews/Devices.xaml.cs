namespace MyoDAQ.BackstageViews
{
    using System.Windows;
    using System.Windows.Controls;
    
    public partial class Devices : UserControl
    {
        /// <summary>
        /// Code-behind for the devices backstage page; the markup binds to the backstage's
        /// MainWindowBackstageViewModel, which it inherits as DataContext.
        /// </summary>
        public Devices()
        {
            InitializeComponent();
        }
    }
}
