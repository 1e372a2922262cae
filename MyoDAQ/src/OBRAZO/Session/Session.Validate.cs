using System.IO;
using System.Linq;

using PELRETO.Flatbuffers;

namespace OBRAZO.Session
{
    public partial class Session
    {
        /// <summary>
        /// Checks the session directory an earlier run left: a recording writes _ProductInfo.txt
        /// and the session file there. The mode is the one stored in the session file, None when
        /// the directory is not a valid session.
        /// </summary>
        private SessionErrors ValidateSessionDir(out DataMode dataMode)
        {
            dataMode = DataMode.None;

            if (!Directory.EnumerateFiles(SessionDir).Any())
            {
                return SessionErrors.EmptySessionDir;
            }

            if (!File.Exists(Path.Combine(SessionDir, "_ProductInfo.txt")))
            {
                return SessionErrors.MissingProductInfo;
            }

            var sessionFile = Path.Combine(SessionDir, SessionFile);
            if (!File.Exists(sessionFile))
            {
                return SessionErrors.MissingSessionFile;
            }

            _sv.Load();
            dataMode = _sv.Data.DataMode;
            return SessionErrors.Ok;
        }
    }
}
