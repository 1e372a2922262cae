// Plain stand-in for Telerik UI for WPF's RadObservableCollection: an ObservableCollection.
using System.Collections.ObjectModel;

namespace Telerik.Windows.Data
{
    public class RadObservableCollection<T> : ObservableCollection<T>
    {
    }
}
