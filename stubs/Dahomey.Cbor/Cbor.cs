// Working stand-in for Dahomey.Cbor (not served here): serializing and deserializing the object
// model MyoDAQ calls; the CBOR encoding and decoding are done by System.Formats.Cbor.
using System;
using System.Buffers;
using System.Formats.Cbor;
using Dahomey.Cbor.ObjectModel;

namespace Dahomey.Cbor
{
    /// <summary>
    /// Writes a CborValue tree as CBOR and reads CBOR back into one.
    /// </summary>
    public static class Cbor
    {
        /// <summary>
        /// Encodes the value, which has to be a CborValue (in MyoDAQ a CborObject command), into the buffer.
        /// </summary>
        public static void Serialize<T>(T input, IBufferWriter<byte> buffer)
        {
            CborWriter writer = new CborWriter();
            ((CborValue)(object)input).Write(writer);
            buffer.Write(writer.Encode());
        }

        /// <summary>
        /// Decodes one CBOR data item into the object model; T is the type the item decodes to
        /// (CborObject for a map). The bytes are copied, so the span may point at memory that is
        /// released after the call.
        /// </summary>
        public static T Deserialize<T>(ReadOnlySpan<byte> buffer, CborOptions options = null)
        {
            CborReader reader = new CborReader(buffer.ToArray());
            return (T)(object)CborValue.Read(reader);
        }
    }

    /// <summary>
    /// Options of a deserialization. Callers pass none (null), so it holds no setting.
    /// </summary>
    public class CborOptions
    {
    }
}
