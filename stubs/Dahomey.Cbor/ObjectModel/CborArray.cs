// Working stand-in for Dahomey.Cbor (not served here): a CBOR array, written with
// System.Formats.Cbor.
using System.Collections.Generic;
using System.Formats.Cbor;
using System.Linq;

namespace Dahomey.Cbor.ObjectModel
{
    /// <summary>
    /// A CBOR array of items.
    /// </summary>
    public class CborArray : CborValue
    {
        private readonly List<CborValue> _items = new List<CborValue>();

        /// <summary>
        /// Internal in this stub; Dahomey.Cbor's CborArray is a public list whose Add any caller
        /// may use.
        /// </summary>
        internal void Add(CborValue item) => _items.Add(item);

        public static CborArray FromCollection(IEnumerable<int> items) => FromValues(items.Select(i => (CborValue)i));

        public static CborArray FromCollection(IEnumerable<string> items) => FromValues(items.Select(s => (CborValue)s));

        private static CborArray FromValues(IEnumerable<CborValue> values)
        {
            CborArray array = new CborArray();
            array._items.AddRange(values);
            return array;
        }

        internal override void Write(CborWriter writer)
        {
            writer.WriteStartArray(_items.Count);
            foreach (CborValue item in _items)
            {
                item.Write(writer);
            }
            writer.WriteEndArray();
        }
    }
}
