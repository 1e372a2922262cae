/*
 * Trace kinds as 16-bit codes with None at 0, and device units as byte codes from 1.
 */
using System;

namespace OBRAZO.CommUpdate
{
    public enum TraceTypes : UInt16
    {
        None = 0,
        Force = 1,
        Temp = 2,
        X = 3
    }

    public enum DeviceUnits : Byte
    {
        mN = 1,
        Gram = 2,
        DegreesCelcius = 3
    }

}
