/*
 * Stores the default view Position and Window as JSON in the local data directory, and falls back
 * to built-in defaults when the file cannot be used.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace OBRAZO.Session
{
    internal class DefaultSessionValues
    {
        [JsonIgnore]
        public static string FileName
        {
            get
            {
                return "DefaultSessionValues.json";
            }
        }

        public static string FilePath
        {
            get
            {
                return Path.Combine(Config.Shared.Instance().LocalDataDir, FileName);
            }
        }

        public ulong Position { get; set; } = 0;

        public uint Window { get; set; } = 15;

        /// <summary>
        /// A missing or empty file, or any read or parse error, yields a fresh instance with
        /// Position 0 and Window 15 instead of throwing.
        /// </summary>
        public static DefaultSessionValues Load(string path)
        {
            FileInfo fi = new FileInfo(path);

            if (fi.Exists && fi.Length > 0)
            {
                try
                {
                    string json = File.ReadAllText(path);

                    return JsonConvert.DeserializeObject<DefaultSessionValues>(json);
                }
                catch (Exception )
                {
                }
            }
            return new DefaultSessionValues();
        }

        /// <summary>
        /// Any write or serialization error is swallowed and reported as false; success returns
        /// true.
        /// </summary>
        public bool Save(string path)
        {
            try
            {
                File.WriteAllText(path, JsonConvert.SerializeObject(this));
                return true;
            }
            catch (Exception )
            {
            }
            return false;
        }
    }
}
