/*
 * Scoped soft lock on the Shared instance. By default it only tries to enter and records whether
 * that worked; with soft false it enters unconditionally. Callers of the default form check
 * IsLocked before relying on the lock.
 */
using System;

namespace OBRAZO
{
    namespace Config
    {
        public class SoftLock : IDisposable
        {
            bool _locked = false;

            /// <summary>
            /// SoftLock class is initialized.
            /// </summary>
            /// <param name="soft">true to only try to enter the lock.</param>
            public SoftLock(bool soft = true)
            {
                if (soft)
                    _locked = Shared.Instance().TryEnterSoftLock();
                else
                {
                    _locked = true;
                    Shared.Instance().EnterSoftLock();
                }
            }

            public bool IsLocked
            {
                get { return _locked; }
            }

            public void Dispose()
            {
                // Skipped when TryEnterSoftLock failed, so the object never leaves a lock it does
                // not hold.
                if (_locked)
                    Shared.Instance().LeaveSoftLock();
            }
        }
    }
}
