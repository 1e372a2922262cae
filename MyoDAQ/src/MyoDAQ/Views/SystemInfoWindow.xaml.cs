using OBRAZO.Config;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Telerik.Windows.Controls;

namespace MyoDAQ.Views
{
    /// <summary>
    /// Interaction logic for SystemInfoWindow.xaml: the program, the runtime, the OS and the
    /// folders the program keeps its data in, one name and value a line.
    /// </summary>
    public partial class SystemInfoWindow : RadWindow
    {
        public SystemInfoWindow()
        {
            var s = Shared.Instance();
            DataContext = new Dictionary<string, string>()
            {
                { "Program", s.ProductInformation.Name },
                { "Version", s.ProductInformation.Version },
                { ".NET runtime", RuntimeInformation.FrameworkDescription },
                { "Operating system", RuntimeInformation.OSDescription },
                { "Program folder", s.AppDir },
                { "Local data folder", s.LocalDataDir },
                { "Shared data folder", s.SharedDataDir },
                { "Session folder", s.SessionDir },
                { "Temporary folder", s.TempDir }
            };
            InitializeComponent();
        }
    }
}
