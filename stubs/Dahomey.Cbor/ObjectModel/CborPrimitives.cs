// Working stand-in for Dahomey.Cbor (not served here): the simple CBOR items of the object model
// (text string, number, boolean, null), written with System.Formats.Cbor.
using System.Formats.Cbor;

namespace Dahomey.Cbor.ObjectModel
{
    /// <summary>
    /// A simple CBOR item: a text string, an integer (long or ulong), a floating point value, a
    /// boolean, or null.
    /// </summary>
    internal class CborPrimitive : CborValue
    {
        private readonly object _value;

        public CborPrimitive(object value)
        {
            _value = value;
        }

        internal override object Content => _value;

        internal override void Write(CborWriter writer)
        {
            switch (_value)
            {
                case null:
                    writer.WriteNull();
                    break;
                case string s:
                    writer.WriteTextString(s);
                    break;
                case bool b:
                    writer.WriteBoolean(b);
                    break;
                case ulong u:
                    writer.WriteUInt64(u);
                    break;
                case long l:
                    writer.WriteInt64(l);
                    break;
                default:
                    writer.WriteDouble((double)_value);
                    break;
            }
        }
    }
}
