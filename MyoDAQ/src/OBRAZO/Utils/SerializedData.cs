using Newtonsoft.Json;
using System;
using System.IO;
using System.Threading.Tasks;

namespace OBRAZO.Utils
{
  /// <summary>
  /// Holds data that is saved as JSON a short time after it is marked dirty, so a burst of changes
  /// leads to a single write.
  /// </summary>
  public class SerializedData<T> : NotifyPropertyChanged where T : class, new()
  {
    int _delayBeforeWrite = 100;
    T _data = null;
    bool _dirty = false;
    object _lock = new object();

    public int DelayMilliSecondsBeforeWrite
    {
      set
      {
        if (_delayBeforeWrite != value)
        {
          _delayBeforeWrite = value;
          OnNotifyPropertyChanged("DelayMilliSecondsBeforeWrite");
        }
      }

      get => _delayBeforeWrite;
    }

    public string DataDir { get; set; }
    public string FileName { get; set; }

    string Path
    {
      get => System.IO.Path.Combine(this.DataDir, this.FileName);
    }

    public T Data
    {
      get { lock (_lock) { return _data; } }
      set { lock (_lock) { _data = value; } }
    }

    public object Lock { get => _lock; }

    public void Clear(bool removeDataFile = false)
    {
      lock (Lock)
      {
        Dirty = false;
        Data = new T();
        if (removeDataFile && File.Exists(Path))
          File.Delete(Path);
      }
    }
    public void Load()
    {
      lock (_lock)
      {
        try
        {
          // Writes out pending changes before reloading, so they are not overwritten by older file
          // contents; with serialization disabled nothing is written or read.
          if (_dirty)
          {
            if (_serializationIsEnabled) Save();
            _dirty = false;
          }

          Data = null;
          if (_serializationIsEnabled && File.Exists(Path))
            Data = JsonConvert.DeserializeObject<T>(File.ReadAllText(this.Path));
        }
        catch (FileNotFoundException) { }
        // A file that is missing, disabled or empty still leaves Data as a new, empty instance.
        if (Data == null)
          Data = new T();
      }
      OnNotifyPropertyChanged("Load");
    }

    bool Save()
    {
      try
      {
        File.WriteAllText(Path, JsonConvert.SerializeObject(Data, Formatting.Indented));
      }
      catch (Exception) { return false; }
      OnNotifyPropertyChanged("Save");
      return true;
    }


    public bool Dirty
    {
      private set
      {
        if (value || _dirty)
        {
          lock (_lock)
            _dirty = value;
          OnNotifyPropertyChanged("Dirty");
          // Whenever the flag changes, including to false, or is set again, a delayed save is
          // scheduled, so a change after a failed write writes again; it writes only if the flag
          // is still set when it runs.
          Task.Delay(DelayMilliSecondsBeforeWrite).ContinueWith(t =>
          {
            lock (_lock)
            {
              if (_dirty)
              {
                if (!_serializationIsEnabled || Save())
                  _dirty = false;
              }
            }
          });
        }
      }

      get => _dirty;
    }

    public void SetDirty(bool dirty = true, bool saveNow = false)
    {
      lock (_lock)
      {
        Dirty = dirty;
        if (saveNow) SaveNow(true);
      }
    }

    public void SaveNow(bool force = false)
    {
      // A failed write leaves the data dirty, so its changes are not taken as saved.
      if (_serializationIsEnabled && (Dirty || force) && !Save())
        return;
      Dirty = false;
    }

    bool _serializationIsEnabled = true;
    public bool SerializationIsEnabled
    {
      set
      {
        lock (_lock)
        {
          if (_serializationIsEnabled != value)
          {
            _serializationIsEnabled = value;
            OnNotifyPropertyChanged("SerializationIsEnabled");
          }
        }
      }

      get => _serializationIsEnabled;
    }
  }

}
