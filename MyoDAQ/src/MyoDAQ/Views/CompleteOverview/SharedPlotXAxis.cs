/*
 * Holds an X window shared by plots as a start and a width. End is always Start plus Window.
 */
using OBRAZO;
namespace MyoDAQ.Views.CompleteOverview
{
    public class SharedPlotXAxis : NotifyPropertyChanged
    {
        private double _start;
        /// <summary>
        /// Default width of 15 until a user of the class sets Window.
        /// </summary>
        private double _window = 15;

        public double Start
        {
            get
            {
                return _start;
            }
            set
            {
                if (_start != value)
                {
                    _start = value;
                    OnNotifyPropertyChanged();
                    // End is derived from Start, so bindings to End are told as well. For example,
                    // Start 10 with Window 15 gives End 25.
                    OnNotifyPropertyChanged("End");
                }
            }
        }
        public double End
        {
            get
            {
                return _start + _window;
            }
        }
        public double Window
        {
            get
            {
                return _window;
            }
            set
            {
                if (_window != value)
                {
                    _window = value;
                    OnNotifyPropertyChanged();
                    // End also depends on Window, so bindings to End are told as well.
                    OnNotifyPropertyChanged("End");
                }
            }
        }
    }
}
