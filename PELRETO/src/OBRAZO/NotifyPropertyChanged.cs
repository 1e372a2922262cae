/*
 * Provides property-change notification, a per-property guard against nested updates, and a
 * dispose hook for derived classes. Callers pair BeginUpdate and EndUpdate under the same name,
 * which defaults to the calling member's name. Dispose and the finalizer both route to DoDispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace OBRAZO
{
    public class NotifyPropertyChanged : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnNotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Maps each property name to whether an update is in progress. An entry is added on its
        /// first BeginUpdate and is never removed.
        /// </summary>
        private Dictionary<string, bool> _busyUpdating = new Dictionary<string, bool>();

        /// <summary>
        /// Returns true only when the name was not already busy. For example, BeginUpdate("X")
        /// returns true, a second call returns false, and after EndUpdate("X") it returns true
        /// again.
        /// </summary>
        protected bool BeginUpdate([CallerMemberName] string propertyName = "")
        {
            lock (this._busyUpdating)
            {
                if (!this._busyUpdating.ContainsKey(propertyName)) this._busyUpdating.Add(propertyName, false);
                if (!this._busyUpdating[propertyName])
                {
                    this._busyUpdating[propertyName] = true;
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        protected void EndUpdate([CallerMemberName] string propertyName = "")
        {
            lock (this._busyUpdating)
            {
                // A name that never went through BeginUpdate is ignored rather than added.
                if (this._busyUpdating.ContainsKey(propertyName)) this._busyUpdating[propertyName] = false;
            }
        }

        protected virtual void DoDispose(bool isDisposing)
        {
            //nothing here, placeholder for decending classes
        }

        ~NotifyPropertyChanged()
        {
            DoDispose(false);
        }

        public void Dispose()
        {
            // DoDispose gets true here and false from the finalizer. SuppressFinalize then stops
            // the finalizer from calling it a second time.
            DoDispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
