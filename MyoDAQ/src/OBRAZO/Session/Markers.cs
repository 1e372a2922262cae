/*
 * Keeps one device's markers grouped by channel and saves them through SerializedData after each
 * change. LoadFile must run first: it creates the storage object that every other member locks and
 * reads. It also passes the highest loaded Id to the shared configuration's Clock. Each change
 * saves at once and raises a change for MarkersArray, so bindings rebuild the flat list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using OBRAZO.Config;
using OBRAZO.Utils;

namespace OBRAZO.Session
{
    /// <summary>
    /// Marker also serves as a non-generic equality comparer that treats two objects as equal when
    /// their Ids match.
    /// </summary>
    public class Marker : IEqualityComparer
    {
        public ulong Id { get; set; }
        public double Time { get; set; }
        public DateTime DateTime { get; set; } = DateTime.MinValue;
        public ulong DeviceId { get; set; }
        public ushort Channel { get; set; }
        public ushort Action { get; set; } = (ushort)MarkerActions.Text;
        public string Text { get; set; }

        public bool CanMove { get; set; } = true;

        public bool Equals(object? x, object? y)
        {
            return (x as Marker)?.Id == (y as Marker)?.Id;
        }

        public int GetHashCode(object obj)
        {
            return Id.GetHashCode();
        }
    }

    public class Markers : NotifyPropertyChanged
    {
        /// <summary>
        /// The list index is the channel number, and each dictionary maps a marker Id to its
        /// marker. The storage object's Lock guards all access.
        /// </summary>
        private SerializedData<List<Dictionary<ulong, Marker>>> _markers;

        public string Path { get; set; }

        public ulong DeviceId
        {
            get; set;
        }

        protected string CompletePath
        {
            get
            {
                return System.IO.Path.Combine(Path, $"Markers_{DeviceId}.db");
            }
        }

        /// <summary>
        /// Builds a new array on every read, channel by channel and under the lock, so callers get
        /// a snapshot.
        /// </summary>
        public Marker[] MarkersArray
        {
            get
            {
                lock (_markers.Lock)
                {
                    var res = new List<Marker>();

                    foreach (var d in _markers.Data)
                    {
                        res.AddRange(d.Values);
                    }
                    return res.ToArray();
                }
            }
        }


        public void LoadFile()
        {
            // The storage object is created only on the first call; later calls reload into the
            // same object.
            _markers ??= new SerializedData<List<Dictionary<ulong, Marker>>>()
            {
                DataDir = this.Path,
                FileName = $"Markers_{DeviceId}.json"
            };

            _markers.Load();

            ulong maxId = 0;
            foreach (var d in _markers.Data)
            {
                // Null or empty channel entries are skipped, and maxId stays 0 when there are no
                // markers.
                maxId = (d != null && d.Values.Count > 0) ? Math.Max(maxId, d.Values.Max(x => x.Id)) : maxId;
            }

            Config.Shared.Instance().Clock(maxId);
        }

        public void AppendMarker(Marker marker)
        {
            lock (_markers.Lock)
            {
                // The list grows until the channel index exists. For example, channel 3 on an
                // empty list adds four dictionaries, at indices 0 to 3.
                while (_markers.Data.Count <= marker.Channel)
                {
                    _markers.Data.Add(new Dictionary<ulong, Marker>());
                }
                // Assigning by Id replaces any marker that already has the same Id instead of
                // adding a duplicate.
                _markers.Data[marker.Channel][marker.Id] = marker;
                _markers.SaveNow(true);
                OnNotifyPropertyChanged("MarkersArray");
            }
        }

        public void MoveMarker(Marker marker, double time)
        {
            lock (_markers.Lock)
            {
                // Data[marker.Channel] must exist or the indexing throws. An unknown Id is simply
                // ignored.
                if (_markers.Data[marker.Channel].ContainsKey(marker.Id))
                {
                    _markers.Data[marker.Channel].Remove(marker.Id);
                }
            }
            // The time is set only after removal, and the marker is re-added through AppendMarker,
            // which saves and notifies. The removal and the re-add each take the lock separately.
            marker.Time = time;
            AppendMarker(marker);
        }

        public void DeleteMarker(Marker marker)
        {
            lock (_markers.Lock)
            {
                if (_markers.Data[marker.Channel].ContainsKey(marker.Id))
                {
                    _markers.Data[marker.Channel].Remove(marker.Id);
                }
                // Saves and notifies even when nothing was removed.
                _markers.SaveNow(true);
                OnNotifyPropertyChanged("MarkersArray");
            }
        }

        protected override void DoDispose(bool isDisposing)
        {

            base.DoDispose(isDisposing);
        }
    }
}
