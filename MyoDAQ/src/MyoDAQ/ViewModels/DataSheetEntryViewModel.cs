/*
 * Groups the rows of one data sheet entry under a device id and name, with statistic column
 * captions preset to Mean, Max, Min, Slope and SD. None of its properties raise notifications, and
 * the row collection and delete command are assigned from outside.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace MyoDAQ.ViewModels
{
    public class DataSheetEntryViewModel : OBRAZO.NotifyPropertyChanged
    {
        public string TitleMean { get; set; } = "Mean";
        public string TitleMax { get; set; } = "Max";
        public string TitleMin { get; set; } = "Min";
        public string TitleSlope { get; set; } = "Slope";
        public string TitleSD { get; set; } = "SD";

        public ulong DeviceId { get; set; }

        public string Name { get; set; }

        public ObservableCollection<DataSheetEntryRowViewModel> Rows { get; set; }

        public object SelectedRow { get; set; }
          
        public ICommand DeleteRowCommand { get; set; }
    }
}
