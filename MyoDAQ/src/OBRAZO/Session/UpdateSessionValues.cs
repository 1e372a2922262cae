/*
 * Reports false for any session directory without reading it.
 */
using PELRETO.Flatbuffers;
using Newtonsoft.Json;


namespace OBRAZO.Session
{
    static class UpdateSessionValues
    {
        static public bool UpdateOldVersionsToNewVersion(string sessionDir)
        {
            return false;
        }
    }
}
