using System;
using System.Runtime.InteropServices;

namespace OBRAZO.Constants
{
    public static class Device840
    {
        public const int NumberOfChannels = 4;
        public const int NumberOfProtocols = 10;
        public const int NumberOfProtocolLines = 60;

    }

    public enum ForceUnits : int
    {
        MilliNewton = 0,
        Volt = 1
    }

}
namespace PELRETO
{
    /// <summary>
    /// Members after CBOR number on from 1, so JSON is 2 through BINARY at 7. Inserting a member
    /// shifts every later value.
    /// </summary>
    public enum DATA_TYPES : ushort
    {
        NONE = 0,
        CBOR =1,
        JSON,
        CBOR_COMPRESSED,
        JSON_COMPRESSED,
        FLATBUFFERS,
        PROTOCOLBUFFERS,
        BINARY,
        // Past the last mirrored member, so no value above shifts: 8, a LogMessage flatbuffer.
        PELRETO_LOG_DATA
    };

    /// <summary>
    /// Fields are laid out in declaration order for the callback. Reordering them or changing their
    /// widths changes the native layout.
    /// </summary>
    public struct DATA
    {
        public IntPtr Data;
        public UInt64 Size;
        public UInt16 Type;
        public IntPtr Payload;
        public UInt64 PayloadSize;
        public UInt16 PayloadType;
    };

    /// <summary>
    /// This delegate defines the function type of the call back.
    /// </summary>
    /// <param name="p">Datapack of type DATA.</param>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void ResponseFunction(PELRETO.DATA p);
}
