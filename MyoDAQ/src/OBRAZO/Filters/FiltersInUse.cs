using System.Threading;

namespace OBRAZO.Filters
{
    /// <summary>
    /// The filters of a trace, run in order on each sample; empty (null) slots pass the sample on.
    /// Lock and Unlock hold off Process while filters are swapped, on the same thread.
    /// </summary>
    public class FiltersInUse : NotifyPropertyChanged, IFiltersInUse
    {
        private readonly object _lock = new object();

        public IFilter[] Filters { get; set; } = new IFilter[0];

        public double Process(double input)
        {
            lock (_lock)
            {
                foreach (var f in Filters)
                {
                    if (f != null)
                    {
                        input = f.Process(input);
                    }
                }
            }

            return input;
        }

        public void Lock()
        {
            Monitor.Enter(_lock);
        }

        public void Unlock()
        {
            Monitor.Exit(_lock);
        }

        /// <summary>
        /// Tells listeners that the filters or their parameters changed.
        /// </summary>
        public void Notify()
        {
            OnNotifyPropertyChanged(nameof(Filters));
        }
    }
}
