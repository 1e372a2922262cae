/*
 * Holds the Shared instance's lock from construction until Dispose, for use in a using block, and
 * exposes that instance.
 */
using System;

namespace OBRAZO
{
    namespace Config
    { 
        public class SharedLock : IDisposable
        {
            public SharedLock()
            {
                Shared.Instance().Lock();
            }

            public void Dispose()
            {
                Shared.Instance().Unlock();
            }

            public Shared Instance { get { return Shared.Instance(); } }
        }
    }
}
