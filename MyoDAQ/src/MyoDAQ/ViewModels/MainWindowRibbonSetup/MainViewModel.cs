using OBRAZO.Config;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Dispatcher = System.Windows.Threading.Dispatcher;

namespace MyoDAQ.ViewModels.MainWindowRibbonSetup
{
  /// <summary>
  /// Mirrors the connected devices of the current session data for the ribbon; built only through
  /// Create so Init runs after the constructor has hooked the shared events.
  /// </summary>
  public class MainViewModel : OBRAZO.NotifyPropertyChanged
  {
    // This view model infrastructure is used in button enablement and other things

    // Commands

    public ICommand ShowDevicesPopup { get; set; }
    public ICommand ShowChannelSetupPopup { get; set; }

    private List<DeviceChannelVisibility> _allDevicesVisibility;

    private ObservableCollection<DevicesViewModel> _devices;

    private OBRAZO.Config.Shared _shared;
    private OBRAZO.Session.SessionView _asv;
    private OBRAZO.Config.SessionSharedData _ssd;
    /// <summary>
    /// Guards _ssd and the reads of _devices off the UI thread; _devices itself is changed only on
    /// the UI thread.
    /// </summary>
    private Object _lock;
    /// <summary>
    /// Lets one device sync run at a time. Unlike _lock it stays held while the sync waits for the
    /// main thread, which never takes it.
    /// </summary>
    private Object _syncLock;

    public ObservableCollection<DevicesViewModel> Devices => _devices;
    public int DevicesCount => _devices?.Count ?? 0;
    public List<DeviceChannelVisibility> AllDevicesVisibility { get { return _allDevicesVisibility; } set { if (this.BeginUpdate()) { _allDevicesVisibility = value; OnNotifyPropertyChanged(); this.EndUpdate(); } } }
    public bool AnyDevices => DevicesCount > 0;

    /// <summary>
    /// Private so that callers go through Create, which also runs Init.
    /// </summary>
    private MainViewModel()
    {
      _lock = new object();
      _syncLock = new object();
      _shared = OBRAZO.Config.Shared.Instance();
      _shared.PropertyChanged += shared_PropertyChanged;

      _asv = OBRAZO.Config.Shared.Instance().ActiveSessionView;
      _asv.PropertyChanged += asv_PropertyChanged;

      _ssd = _shared.SessionData;
      _ssd.PropertyChanged += ssd_PropertyChanged;
    }

    /// <summary>
    /// Unhooks every handler added in the constructor or on a session swap; _ssd may already be
    /// null after a Destroyed notification.
    /// </summary>
    protected override void DoDispose(bool isDisposing)
    {
      base.DoDispose(isDisposing);
      if (isDisposing)
      {
        _shared.PropertyChanged -= shared_PropertyChanged;

        _asv.PropertyChanged -= asv_PropertyChanged;

        if (_ssd != null)
          _ssd.PropertyChanged -= ssd_PropertyChanged;
      }
    }

    private void shared_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (e.PropertyName == nameof(OBRAZO.Config.Shared.SessionData))
      {
        // Moves the handler from the old session data to the new one so that device changes keep
        // arriving and the old object is no longer referenced from here.
        lock (_lock)
        {
          if (_ssd != null)
            _ssd.PropertyChanged -= ssd_PropertyChanged;

          _ssd = _shared.SessionData;
          _ssd.PropertyChanged += ssd_PropertyChanged;
        }
        // The new session data may already hold devices.
        HandleDeviceChangeAsync();
      }
    }

    private void asv_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
    }

    private void ssd_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      switch (e.PropertyName)
      {
        // The session data is going away: drop the subscription and the reference so
        // HandleDeviceChange sees null and stops, then empty the device list.
        case nameof(SessionSharedData.Destroyed):
          lock (_lock)
          {
            _ssd.PropertyChanged -= ssd_PropertyChanged;
            _ssd = null;
            Clear();
          }
          break;
        case nameof(SessionSharedData.Devices):
          // Runs on a worker thread so the session-data lock and the marshalling to the main
          // thread do not block the sender of the event.
          HandleDeviceChangeAsync();
          break;
      }
    }

    /// <summary>
    /// Syncs _devices with the session's device ids: removes view models whose id is gone, adds
    /// ones for new ids, then refreshes channel visibility and command state if anything changed.
    /// </summary>
    private void HandleDeviceChange()
    {
      ulong[] deviceIds, existing;
      bool changed = false;
      OBRAZO.Config.SessionSharedData data;

      // handle any change in size or content of SessionSharedData.Devices
      // _lock is held only to read _ssd and _devices, never while waiting for the session lock or
      // the main thread: the main thread takes it on a session teardown or swap.
      lock (_lock)
      {
        if (_ssd == null)
          return; // probably destroying

        data = _ssd;
        existing = _devices.Select(x => x.Device.DeviceId).ToArray();
      }

      using (OBRAZO.Config.SessionDataLock dataLock = new OBRAZO.Config.SessionDataLock(data))
      {
        // The device ids are snapshotted under the session lock; no other sync edits _devices
        // until this one ends, so the removal and add passes compare against one consistent
        // picture (a Clear on teardown only empties it).
        deviceIds = dataLock.D.Devices.Select(x => x.Value.DeviceId).ToArray();

        // remove entries that are gone (disconnected)
        if (existing.Length > 0)
        {
          // The list edits happen on the main thread because _devices is bound to the UI; the
          // wrap is used so the session lock is not held while waiting for the main thread.
          using (OBRAZO.Config.SessionSharedDataUnlockAndInvoke wrap = new(dataLock))
          {
            wrap.InvokeOnMainThread(() =>
            {
              foreach (ulong id in existing)
              {
                if (!deviceIds.Contains(id))
                {
                  DevicesViewModel toRemove = _devices.FirstOrDefault(x => x.Device.DeviceId == id);
                  if (toRemove != null)
                  {
                    // Disposed before removal so the view model releases what it holds before it
                    // leaves the list.
                    toRemove.Dispose();
                    _devices.Remove(toRemove);
                    changed = true;
                  }
                }
              }
            });
          }
        }

        // add entries that are new (connected)
        using (OBRAZO.Config.SessionSharedDataUnlockAndInvoke wrap = new(dataLock))
        {
          wrap.InvokeOnMainThread(() =>
          {
            foreach (ulong id in deviceIds)
            {
              if (!existing.Contains(id))
              {
                // Looked up again by id; the null check skips a device that vanished between the
                // snapshot and this pass.
                var dev = dataLock.D.Devices.FirstOrDefault(x => x.Value.DeviceId == id).Value;
                if (dev != null)
                {
                  DevicesViewModel item = DevicesViewModel.Create(dev, data);
                  _devices.Add(item);
                  changed = true;
                }
              }
            }
          });
        }
      }

      // Runs outside the session lock and _lock; both calls dispatch to the UI thread.
      if (changed)
      {
        UpdateAllDeviceChannels();
        InvalidateCommands();
      }
    }

    /// <summary>
    /// The collection must exist before the first device sync, which reads and fills it.
    /// </summary>
    private void Init()
    {
      lock (_lock)
      {
        _devices = new ObservableCollection<DevicesViewModel>();
      }
      // need to handle current list of devices after shared is initialised
      HandleDeviceChangeAsync();
    }

    private void Clear()
    {
      lock (_lock)
      {
        foreach (DevicesViewModel dvm in _devices)
        {
          dvm.Dispose();
        }
        _devices.Clear();
      }
    }

    private void UpdateAllDeviceChannels()
    {
      // Built from a copy taken under the lock and assigned in one step on the UI thread, so
      // bindings never see a list that is still being filled.
      // DeviceChannelVisibility waits for the session lock and the UI thread, so it is built
      // outside _lock.
      List<DeviceChannelVisibility> chans = new List<DeviceChannelVisibility>();
      List<DevicesViewModel> devices;
      lock (_lock)
      {
        devices = _devices.ToList();
      }
      foreach (DevicesViewModel dvm in devices)
      {
        chans.Add(new DeviceChannelVisibility(dvm.Device));
      }

      Application.Current.Dispatcher.Invoke(() => AllDevicesVisibility = chans);
    }

    public static MainViewModel Create()
    {
      MainViewModel ret = new MainViewModel();
      ret.Init();
      return ret;
    }

    private void HandleDeviceChangeAsync()
    {
      Task.Run(() =>
      {
        lock (_syncLock)
        {
          HandleDeviceChange();
        }
      });
    }

    private void InvalidateCommands()
    {
      Application.Current.Dispatcher.Invoke(InvalidateCommandsOnUiThread);
    }

    void InvalidateCommandsOnUiThread()
    {
      (ShowDevicesPopup as DelegateCommand)?.InvalidateCanExecute();
      (ShowChannelSetupPopup as DelegateCommand)?.InvalidateCanExecute();

      OnNotifyPropertyChanged(nameof(DevicesCount));
      OnNotifyPropertyChanged(nameof(AnyDevices));
    }
  }
}
