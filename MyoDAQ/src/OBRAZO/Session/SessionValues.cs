/*
 * Holds session settings that are serialized as JSON fields. SessionValues derives from
 * SessionValuesV1, so it stores Window as a double defaulting to 15. SessionValuesV2 stores Window
 * as a TimeSpan defaulting to 60 minutes.
 */
using System;

using Newtonsoft.Json;

using PELRETO.Flatbuffers;


namespace OBRAZO.Session
{
    class SessionValues : SessionValuesV1
    {
    }

    class SessionValuesV1
    {
        public DateTime Created = DateTime.Now;
        public DateTime LastModified = DateTime.Now;
        public DateTime Start = DateTime.Now;
        public uint SampleRate = 1000;
        public double Window = 15;
        public DataMode OldDataMode = DataMode.None;
        public DataMode DataMode = DataMode.None;
        /// <summary>
        /// IdleSampleRate is not serialized, so it is back to 100 after every load.
        /// </summary>
        [JsonIgnore]
        public uint IdleSampleRate = 100;
    }

    class SessionValuesV2
    {
        public DateTime Created = DateTime.Now;
        public DateTime LastModified = DateTime.Now;
        public DateTime Start = DateTime.Now;
        public uint SampleRate = 1000;
        public TimeSpan Window = new TimeSpan(0, 0, 60, 0);
        public DataMode OldDataMode = DataMode.None;
        public DataMode DataMode = DataMode.None;
        [JsonIgnore]
        public uint IdleSampleRate = 100;
    }
}
