// Working stand-in for Dahomey.Cbor (not served here): the simple CBOR items of the object model
// (text string, number, boolean, null), written with System.Formats.Cbor.
using System.Formats.Cbor;

namespace Dahomey.Cbor.ObjectModel
{
    /// <summary>
    /// A CBOR text string.
    /// </summary>
    public class CborString : CborValue
    {
        private readonly string _value;

        public CborString(string value)
        {
            _value = value;
        }

        internal override object Content => _value;

        internal override void Write(CborWriter writer) => writer.WriteTextString(_value);
    }

    /// <summary>
    /// A CBOR number: a positive or negative integer, or a floating point value.
    /// </summary>
    public class CborNumber : CborValue
    {
        private readonly object _value;

        public CborNumber(long value)
        {
            _value = value;
        }

        public CborNumber(ulong value)
        {
            _value = value;
        }

        public CborNumber(double value)
        {
            _value = value;
        }

        internal override object Content => _value;

        internal override void Write(CborWriter writer)
        {
            switch (_value)
            {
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

    /// <summary>
    /// A CBOR boolean.
    /// </summary>
    public class CborBoolean : CborValue
    {
        private readonly bool _value;

        public CborBoolean(bool value)
        {
            _value = value;
        }

        internal override object Content => _value;

        internal override void Write(CborWriter writer) => writer.WriteBoolean(_value);
    }

    /// <summary>
    /// The CBOR null.
    /// </summary>
    public class CborNull : CborValue
    {
        internal override void Write(CborWriter writer) => writer.WriteNull();
    }
}
