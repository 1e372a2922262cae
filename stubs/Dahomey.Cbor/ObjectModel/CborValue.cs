// Working stand-in for Dahomey.Cbor (not served here): the base of the CBOR object model, its
// conversions and the decoding of a data item (read with System.Formats.Cbor).
using System;
using System.Formats.Cbor;
using System.Globalization;

namespace Dahomey.Cbor.ObjectModel
{
    /// <summary>
    /// One CBOR data item: a map (CborObject), an array (CborArray), a text string, a number, a
    /// boolean or null.
    /// </summary>
    public abstract class CborValue
    {
        /// <summary>
        /// The .NET value a simple item holds (string, long, ulong, double, bool); null for maps,
        /// arrays and null.
        /// </summary>
        internal virtual object Content => null;

        /// <summary>
        /// The item's value converted to T: a number read as int, uint, ulong, double and so on (a
        /// value out of the range of T throws OverflowException), a boolean as bool, a text string
        /// as string.
        /// </summary>
        public T Value<T>()
        {
            return (T)Convert.ChangeType(Content, typeof(T), CultureInfo.InvariantCulture);
        }

        internal abstract void Write(CborWriter writer);

        /// <summary>
        /// Reads the next data item, with everything nested in it. Maps must have text keys.
        /// </summary>
        internal static CborValue Read(CborReader reader)
        {
            switch (reader.PeekState())
            {
                case CborReaderState.StartMap:
                    CborObject map = new CborObject();
                    reader.ReadStartMap();
                    while (reader.PeekState() != CborReaderState.EndMap)
                    {
                        string key = reader.ReadTextString();
                        map[key] = Read(reader);
                    }
                    reader.ReadEndMap();
                    return map;
                case CborReaderState.StartArray:
                    CborArray array = new CborArray();
                    reader.ReadStartArray();
                    while (reader.PeekState() != CborReaderState.EndArray)
                    {
                        array.Add(Read(reader));
                    }
                    reader.ReadEndArray();
                    return array;
                case CborReaderState.TextString:
                    return new CborPrimitive(reader.ReadTextString());
                case CborReaderState.UnsignedInteger:
                    return new CborPrimitive(reader.ReadUInt64());
                case CborReaderState.NegativeInteger:
                    return new CborPrimitive(reader.ReadInt64());
                case CborReaderState.HalfPrecisionFloat:
                case CborReaderState.SinglePrecisionFloat:
                case CborReaderState.DoublePrecisionFloat:
                    return new CborPrimitive(reader.ReadDouble());
                case CborReaderState.Boolean:
                    return new CborPrimitive(reader.ReadBoolean());
                case CborReaderState.Null:
                    reader.ReadNull();
                    return new CborPrimitive(null);
                default:
                    throw new NotSupportedException($"CBOR data item {reader.PeekState()} is not part of this object model");
            }
        }

        public static implicit operator CborValue(string value) => new CborPrimitive(value);
        public static implicit operator CborValue(bool value) => new CborPrimitive(value);
        public static implicit operator CborValue(sbyte value) => new CborPrimitive((long)value);
        public static implicit operator CborValue(byte value) => new CborPrimitive((long)value);
        public static implicit operator CborValue(ushort value) => new CborPrimitive((long)value);
        public static implicit operator CborValue(int value) => new CborPrimitive((long)value);
        public static implicit operator CborValue(uint value) => new CborPrimitive((long)value);
        public static implicit operator CborValue(ulong value) => new CborPrimitive(value);
    }
}
