// Working stand-in for Dahomey.Cbor (not served here): a CBOR map with text keys, written with
// System.Formats.Cbor.
using System.Collections;
using System.Collections.Generic;
using System.Formats.Cbor;

namespace Dahomey.Cbor.ObjectModel
{
    /// <summary>
    /// A CBOR map from text keys to items, kept in the order the keys were added. Reading a key
    /// that is not there throws KeyNotFoundException.
    /// </summary>
    public class CborObject : CborValue, IEnumerable
    {
        private readonly Dictionary<string, CborValue> _pairs = new Dictionary<string, CborValue>();

        public CborValue this[string key]
        {
            get => _pairs[key];
            set => _pairs[key] = value;
        }

        public void Add(string key, CborValue value) => _pairs.Add(key, value);

        public bool ContainsKey(string key) => _pairs.ContainsKey(key);

        /// <summary>
        /// Makes the collection initializers of the program's commands compile.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator() => _pairs.GetEnumerator();

        internal override void Write(CborWriter writer)
        {
            writer.WriteStartMap(_pairs.Count);
            foreach (KeyValuePair<string, CborValue> pair in _pairs)
            {
                writer.WriteTextString(pair.Key);
                pair.Value.Write(writer);
            }
            writer.WriteEndMap();
        }
    }
}
