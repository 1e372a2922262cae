/*
 * Shows the Shared wait cursor from construction until Dispose when show is true. With show false
 * it does nothing, so callers can make the cursor conditional without branching.
 */
using OBRAZO.Config;
using System;

namespace OBRAZO
{
    namespace Config
    {
        /// <summary>
        /// Shows the wait cursor while in scope.
        /// </summary>
        public class WaitCursor : IDisposable
        {
            bool _show = false;
            public WaitCursor(bool show = true)
            {
                _show = show;

                if (show)
                    Shared.Instance().ShowWaitCursor();
            }

            public void Dispose()
            {
                // Hides the cursor only if the constructor showed it.
                if (_show)
                    Shared.Instance().HideWaitCursor();
            }
        }
    }
}
