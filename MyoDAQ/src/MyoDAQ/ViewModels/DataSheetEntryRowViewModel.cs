/*
 * Holds one row of a data sheet: device and channel, a time span kept both as seconds and as
 * display strings, a text note, and statistics kept twice, as formatted strings and as raw
 * doubles. Only Text raises a change notification; the other properties are plain auto-properties
 * that announce nothing.
 */
namespace MyoDAQ.ViewModels
{
    public class DataSheetEntryRowViewModel : OBRAZO.NotifyPropertyChanged
    {
        public ulong DeviceId { get; set; }
        public ulong SelectionId { get; set; }
        public string Channel { get; set; }
        public uint ChannelNumber { get; set; }
        public double StartSeconds { get; set; }
        public double EndSeconds { get; set; }
        public string Start { get; set; }
        public string End { get; set; }
        public string Duration { get; set; }
        public string Text 
        { 
            get 
            {
                return _text; 
            }
            set
            {
                // The value is stored and announced only when BeginUpdate accepts the Text update;
                // otherwise the assignment is dropped, and EndUpdate runs only on the accepted
                // path.
                if (BeginUpdate("Text"))
                {
                    _text = value;
                    OnNotifyPropertyChanged("Text");
                    EndUpdate("Text");
                }
            }
        }
        private string _text = "";
        public int Count { get; set; }
        public string Min { get; set; }
        public string Max { get; set; }
        public string Mean { get; set; }
        public string Slope { get; set; }
        public string StandardDeviation { get; set; }
        public double MinValue { get; set; }
        public double MaxValue { get; set; }
        public double MeanValue { get; set; }
        public double SlopeValue { get; set; }
        public double StandardDeviationValue { get; set; }
    }
}
