/*
 * Two shared, writable static fields: a 64-bit and a 16-bit unsigned value.
 */
using System;

namespace OBRAZO.Session
{
    public static class Constants
    {
        public static UInt64 AllDevices;
        public static UInt16 AllChannels;
    }
}
