/*
 * Plain data holder for a session file's version, creation time, unique id and file name, all with
 * empty defaults.
 */
using System;

using Newtonsoft.Json;

namespace OBRAZO.Session
{
    class SessionFileValues
    {
        public uint Version;
        public DateTime CreationDateTime = DateTime.MinValue;
        public Guid Uuid = Guid.Empty;

        public string FileName = String.Empty;
    }
}
