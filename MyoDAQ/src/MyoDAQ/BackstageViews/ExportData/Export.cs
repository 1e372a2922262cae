/*
 * Items that can be picked for an export: devices, channels, and time selections that each point
 * at a channel. IsSelected raises a change only when the value actually changes. Devices and
 * channels start selected, while time selections start unselected. A selection's Start and End are
 * milliseconds, and setting either also notifies its time span and its display name.
 */
using OBRAZO.CommUpdate;
using OBRAZO.CommUpdate.Latest;
using OBRAZO.Config;
using OBRAZO.Filters;
using OBRAZO.Session;
using OBRAZO.Utils;
using System;

namespace MyoDAQ.BackstageViews.ExportData
{
  public class DevicesInExport : OBRAZO.NotifyPropertyChanged
  {
    public string Name { get; set; }
    public ulong DeviceId { get; set; }
    public bool IsSelected { get => _isselected; set { if (_isselected != value) { _isselected = value; OnNotifyPropertyChanged(); } } }

    private bool _isselected = true;
  }
  public class SelectionsInExport : OBRAZO.NotifyPropertyChanged
  {
    public ChannelsInExport Channel { get; set; }

    private ulong _start;
    private ulong _end;
    /// <summary>
    /// Left at its default of false, unlike the device and channel flags, which start true.
    /// </summary>
    private bool _isSelected;

    public bool IsSelected { get => _isSelected; set { if (_isSelected != value) { _isSelected = value; OnNotifyPropertyChanged(); } } }
    public ulong Start { get => _start; set { if (_start != value) { _start = value; OnNotifyPropertyChanged(); OnNotifyPropertyChanged(nameof(StartTimeSpan)); OnNotifyPropertyChanged(nameof(Name)); } } }
    public ulong End { get => _end; set { if (_end != value) { _end = value; OnNotifyPropertyChanged(); OnNotifyPropertyChanged(nameof(EndTimeSpan)); OnNotifyPropertyChanged(nameof(Name)); } } }

    /// <summary>
    /// The ulong millisecond count is widened to double for FromMilliseconds.
    /// </summary>
    public TimeSpan StartTimeSpan => TimeSpan.FromMilliseconds(Start);
    public TimeSpan EndTimeSpan => TimeSpan.FromMilliseconds(End);
    /// <summary>
    /// Example: Start 61500 and End 3723004 give "00:01:01.500 - 01:02:03.004". The hh part is the
    /// hours within a day, so whole days do not appear.
    /// </summary>
    public string Name => StartTimeSpan.ToString(@"hh\:mm\:ss\.fff") + " - " + EndTimeSpan.ToString(@"hh\:mm\:ss\.fff");

  }
  public class ChannelsInExport : OBRAZO.NotifyPropertyChanged
  {
    public ulong DeviceId { get; set; }
    public int Channel { get; set; }

    public ITraceValueCalculation Calculation { get; set; }

    public IFiltersInUse Filter { get; set; }

    public string Unit { get; set; }
    public string Name { get; set; }
    public string DeviceAndTraceName { get; set; }
    public bool IsSelected { get => _isselected; set { if (_isselected != value) { _isselected = value; OnNotifyPropertyChanged(); } } }

    private bool _isselected = true;
  }
}
