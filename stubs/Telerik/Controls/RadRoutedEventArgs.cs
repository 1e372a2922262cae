// Plain stand-in for Telerik UI for WPF's RadRoutedEventArgs.
using System.Windows;

namespace Telerik.Windows
{
    public class RadRoutedEventArgs : RoutedEventArgs
    {
    }
}
