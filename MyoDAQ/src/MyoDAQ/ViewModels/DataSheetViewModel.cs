/*
 * Top-level data sheet model: an observable list of entries, though replacing the list itself
 * raises nothing.
 */
using System.Collections.ObjectModel;

namespace MyoDAQ.ViewModels
{
    public class DataSheetViewModel : OBRAZO.NotifyPropertyChanged
    {
        public ObservableCollection<DataSheetEntryViewModel> Entries { get; set; }
    }
}
