/*
 * Static helpers for formatting and checking numbers and durations, and for running an action on
 * the WPF dispatcher thread. Each method stands alone, with no shared state.
 */
using System;
using System.Windows;
using System.Threading;

namespace OBRAZO
{
  public static class Stuff
  {
    /// <summary>
    /// Truncates to tenths, then adds 0.05 if the dropped remainder rounds up. For example, 1.27
    /// gives floor 12, remainder 0.7 rounds to 1, so (12 + 0.5) / 10 = 1.25. With 1.22 the
    /// remainder rounds to 0, giving 1.2. An exact 0.5 remainder rounds to even (0), so 1.25 gives
    /// 1.2.
    /// </summary>
    public static double RoundNumber(double r)
    {
      return (Math.Floor(r * 10) + (Math.Round(r * 10 - Math.Floor(r * 10)) * 5) / 10) / 10;
    }

    /// <summary>
    /// The argument is read as milliseconds. For example, 65250 gives "1:05.250", 1500 gives "1.500
    /// s" and 0 gives "0 ms".
    /// </summary>
    public static string DurationToString(ulong e)
      => DurationToString(TimeSpan.FromMilliseconds(e));

    public static string DurationToString(TimeSpan t)
      => t.Hours == 0 && t.Minutes == 0 ? (t.Seconds == 0 ? $"{t.Milliseconds} ms" : (t.Milliseconds > 0 ? $"{t.Seconds}.{t.Milliseconds:D3} s" : $"{t.Seconds} s")) : (t.Hours == 0 ? (t.Milliseconds > 0 ? $"{t.Minutes}:{t.Seconds:D2}.{t.Milliseconds:D3}" : $"{t.Minutes}:{t.Seconds:D2}") : (t.Milliseconds > 0 ? $"{t.Hours}:{t.Minutes:D2}:{t.Seconds:D2}.{t.Milliseconds:D3}" : $"{t.Hours}:{t.Minutes:D2}:{t.Seconds:D2}"));

    /// <summary>
    /// Returns an empty string when hours, minutes and seconds are all zero, so any duration under
    /// one second prints nothing.
    /// </summary>
    public static string DurationToStringWithoutMilliseconds(TimeSpan t)
      => t.Hours == 0 && t.Minutes == 0 && t.Seconds != 0 ? $"{t.Seconds} s" : (t.Hours == 0 && t.Minutes != 0 ? $"{t.Minutes}:{t.Seconds:D2}" : (t.Hours > 0 ? $"{t.Hours}:{t.Minutes:D2}:{t.Seconds:D2}" : string.Empty));

    /// <summary>
    /// The same layout as DurationToString without units. For example, 250 ms gives ".250", zero
    /// gives "0" and 65.25 s gives "1:05.250".
    /// </summary>
    public static string DurationToStringWithoutUnit(TimeSpan t)
      => t.Hours == 0 && t.Minutes == 0 ? (t.Seconds == 0 ? (t.Milliseconds == 0 ? "0" : t.ToString("\\.fff")) : (t.Milliseconds > 0 ? t.ToString("s\\.fff") : t.ToString("%s"))) : (t.Hours == 0 ? (t.Milliseconds > 0 ? t.ToString("m\\:ss\\.fff") : t.ToString("m\\:ss")) : (t.Milliseconds > 0 ? t.ToString("h\\:mm\\:ss\\.fff") : t.ToString("h\\:mm\\:ss")));

    /// <summary>
    /// Dispatcher.Invoke is synchronous, so the caller blocks until the action has run on the UI
    /// thread.
    /// </summary>
    public static void InvokeOnMainThread( Action a)
    {
      if (Application.Current.Dispatcher.Thread != Thread.CurrentThread)
        Application.Current.Dispatcher.Invoke(a);
      else
        a();
    }

    /// <summary>
    /// Both bounds are exclusive. With the defaults, 10000 and -100000 are rejected but 9999.9 is
    /// accepted.
    /// </summary>
    public static bool IsValidNumber(double v, double min = -100000, double max = 10000)
    {
      if (System.Double.IsNaN(v) || v ==  System.Double.NegativeInfinity
          || v == System.Double.PositiveInfinity
          || v == System.Double.MinValue || v == System.Double.MaxValue)
        return false;
      if (v <= min || v >= max)
        return false;
      return true;
    }
  }

}
