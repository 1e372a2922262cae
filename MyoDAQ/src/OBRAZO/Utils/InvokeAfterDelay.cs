/*
 * InvokeAfterDelay coalesces bursts of Run calls into one delayed call of Func. InvokeAfterTime
 * reports whether at least the set interval has passed since it last returned true.
 */
using System;
using System.Threading.Tasks;

namespace OBRAZO.Utils
{
  public class InvokeAfterDelay
  {
    public delegate void FunctionToInvoke();
    int _clock = 0;
    public FunctionToInvoke Func { get; set; }
    public TimeSpan Delay { get; set; } = new TimeSpan(0,0,0,0,50);

    /// <summary>
    /// Each call advances _clock and schedules a check. Only a check whose prevClock + 1 still
    /// equals _clock calls Func, so calls less than Delay apart produce one call, Delay after the
    /// last. Func runs on a pool thread while holding the lock.
    /// </summary>
    public void Run()
    {
      int prevClock;
      lock (this)
      {
        prevClock = _clock;
        _clock++;

        Task.Delay(Delay).ContinueWith(t =>
        {
          lock (this)
            if (prevClock+1 == _clock)
              Func?.Invoke();
        });
      }
    }
  }

  
  public class InvokeAfterTime
  {
    TimeSpan _delay = TimeSpan.MinValue;
    DateTime _lastInvoke = DateTime.MinValue;

    public InvokeAfterTime(TimeSpan? delay = null) {
      if (delay != null)
        _delay = (TimeSpan)delay;
      else
        _delay = TimeSpan.FromMilliseconds(200);
    }
    /// <summary>
    /// With the default 200 ms, calls at 0 ms and 150 ms return true then false, and a call at 250
    /// ms returns true again.
    /// </summary>
    public Boolean Invoke()
    {
      lock (this)
      {
        if (DateTime.Now > _lastInvoke + _delay)
        {
          _lastInvoke = DateTime.Now;

          return true;
        }
      }
      return false;
    }
  }
}
