namespace MyoDAQ.BackstageViews
{
    using System.Windows;
    using System.Windows.Controls;
    
    public partial class Devices : UserControl
    {
        /// <summary>
        /// Code-behind for the devices backstage page; the markup declares no content, so only
        /// InitializeComponent runs.
        /// </summary>
        public Devices()
        {
            InitializeComponent();
        }
    }
}
