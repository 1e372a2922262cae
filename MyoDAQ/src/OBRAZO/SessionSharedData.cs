/*
 * SessionSharedData keeps the session's devices, latest data and trace types, and one monitor
 * guards them. The collection getters take no lock themselves, so callers reach the collections
 * through a SessionDataLock held for a using block. That wrapper enters the monitor once, counts
 * nested Lock calls and releases the monitor on Dispose. Around change notifications it briefly
 * unlocks, so handlers run without the lock. SessionSharedDataUnlockAndInvoke does the reverse: it
 * gives up one level of a held SessionDataLock for its scope and retakes it on Dispose.
 */
using OBRAZO.CommUpdate;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using OBRAZO.Session;
using System.Windows;
using System.Collections.ObjectModel;

namespace OBRAZO
{
    namespace Config
    {
        public class SessionSharedData : NotifyPropertyChanged
        {
            private Stack<int> _threads = new Stack<int>();
            private int _mainThreadId = 0;

            private Dictionary<ulong, CommUpdate.IDevice> _devices;
            public Dictionary<ulong, CommUpdate.Latest.IData> _latest;
            private ObservableCollection<TraceType> _traceTypes;
            private bool _destroyed = false;

            /// <summary>
            /// Exit message has been received.
            /// </summary>
            public bool Destroyed
            {
                get { return _destroyed; }
                private set
                {
                    if (_destroyed != value)
                    {
                        // The value changes and is notified only when BeginUpdate accepts the
                        // update; otherwise the set is silently dropped.
                        if (this.BeginUpdate("Destroyed"))
                        {
                            _destroyed = value;
                            this.OnNotifyPropertyChanged("Destroyed");
                            this.EndUpdate("Destroyed");
                        }
                    }
                }
            }

            public SessionSharedData()
            {
                _latest = new Dictionary<ulong, CommUpdate.Latest.IData>();
                _devices = new Dictionary<ulong, IDevice>();
                _traceTypes = new ObservableCollection<TraceType>();
                // The monitor object must exist before any Lock, DeviceCount or SessionDataLock
                // call uses it.
                _mutex = new object();
            }

            // Readonly things
            public ObservableCollection<TraceType> TraceTypes { get { return _traceTypes; } }
            public Dictionary<ulong, CommUpdate.IDevice> Devices { get { return _devices; } }
            public Dictionary<ulong, CommUpdate.Latest.IData> Latest { get { return _latest; } }
            public int DeviceCount { 
                get
                {
                    int count = 0;
                    // Skipping the lock when this thread holds it keeps this getter usable from
                    // code that already holds the lock.
                    if (System.Threading.Monitor.IsEntered(_mutex))
                    {
                        count = _devices.Count;
                    } else {
                        this.Lock();
                        count = _devices.Count;
                        this.Unlock();
                    }
                    return count; 
                }
            }

            /// <summary>
            /// Exposes the protected notification so that SessionDataLock can raise property
            /// changes from outside the class.
            /// </summary>
            public void Notify(string n)
            {
                base.OnNotifyPropertyChanged(n);
            }

            public void SetDestroyed()
            {
                Destroyed = true;
            }

            private object _mutex;
            /// <summary>
            /// The counter only changes while the monitor is held, so it tracks the owning thread's
            /// nesting depth.
            /// </summary>
            private int _mutexCounter = 0;
            /// <summary>
            /// Monitor.Enter is reentrant, so the same thread may call Lock several times, and each
            /// call needs a matching Unlock before other threads can enter.
            /// </summary>
            public void Lock()
            {
                System.Threading.Monitor.Enter(_mutex);
                _mutexCounter++;
            }

            public void Unlock()
            {
                // The counter is lowered while the monitor is still held; Exit throws
                // SynchronizationLockException when the calling thread does not hold the monitor.
                _mutexCounter--;
                System.Threading.Monitor.Exit(_mutex);
            }
        }

        public class SessionDataLock : IDisposable
        {
            public SessionSharedData D { get { return _data; } }
            private SessionSharedData _data;
            /// <summary>
            /// This is the nesting count for this wrapper alone. Only the 0-to-1 step enters the
            /// monitor and only the 1-to-0 step leaves it.
            /// </summary>
            private int _locked;

            /// <summary>
            /// Flag bits for NotifyAll. Sync combines all three (1 | 2 | 4 = 7).
            /// </summary>
            public enum DataTypes : ushort
            {
                Devices = (1 << 0),
                Latest = (1 << 1),
                TraceTypes = (1 << 2),
                Sync = Devices | Latest | TraceTypes
            }

            /// <summary>
            /// Use like this
            /// using (var data = new SessionDataLock())
            /// var device = data.D.Devices[deviceId];
            /// </summary>
            public SessionDataLock(SessionSharedData data = null)
            {
                // A null argument falls back to the session held by the Shared instance.
                _data = data != null ? data : Shared.Instance().SessionData;
                // The lock is taken in the constructor, so the using block starts out holding it.
                Lock();
            }

            public void Dispose()
            {
                Unlock();
            }


            /// <summary>
            /// Invokes a notify call to the session class on the given property.
            /// </summary>
            /// <param name="n">Name of the property.</param>
            public void Notify(string n)
            {
                // Unlock drops only one level. With _locked at 1 the monitor is released during
                // the notify and retaken afterwards, but with _locked at 2 the count goes to 1 and
                // handlers run while the lock is still held.
                Unlock();
                _data.Notify(n);
                Lock();
            }

            /// <summary>
            /// Each bit is tested on its own. For example, t = Devices | TraceTypes (5) raises
            /// "Devices" and "TraceTypes" but not "Latest". The default is the same as Sync.
            /// </summary>
            public void NotifyAll(DataTypes t = DataTypes.Devices | DataTypes.Latest | DataTypes.TraceTypes)
            {
                Unlock();
                if ((t & DataTypes.Devices) == DataTypes.Devices) _data.Notify("Devices");
                if ((t & DataTypes.Latest) == DataTypes.Latest) _data.Notify("Latest");
                if ((t & DataTypes.TraceTypes) == DataTypes.TraceTypes) _data.Notify("TraceTypes");
                Lock();
            }

            public void Unlock()
            {
                // Extra Unlock calls at zero do nothing, so a Dispose after a manual Unlock does
                // not leave the monitor a second time.
                if (_locked > 0)
                {
                    _locked = Math.Max(0, _locked - 1);
                    if (_locked == 0)
                    {
                        _data.Unlock();
                    }
                }
            }

            public void Lock()
            {
                if (_locked == 0)
                {
                    _data.Lock();
                }

                _locked++;
            }
        }

        public class SessionSharedDataUnlockAndInvoke : IDisposable
        {
            // session_data has been locked before calling this. Thus there is a need to unlock the lock first.
            private SessionDataLock _data;

            /// <summary>
            /// One level of the wrapper's count is dropped here, and the monitor is actually
            /// released only if that count was 1.
            /// </summary>
            public SessionSharedDataUnlockAndInvoke(SessionDataLock data)
            {
                _data = data;
                _data.Unlock();
            }

            public void InvokeOnMainThread(Action a)
            {
                Stuff.InvokeOnMainThread(a);
            }

            /// <summary>
            /// Because this is async void, the caller regains control once the task is started and
            /// cannot await it. The action runs on the thread pool and may still be running after
            /// Dispose has retaken the lock.
            /// </summary>
            public async void Invoke(Action a)
            {
                await System.Threading.Tasks.Task.Run(a);
            }

            /// <summary>
            /// Retakes the level the constructor dropped, restoring the caller's lock state.
            /// </summary>
            public void Dispose()
            {
                _data.Lock();
            }
        }
    }
}
