/*
 * Marker kinds as explicit 16-bit codes from 98 to 30000, so reordering the members leaves every
 * value unchanged.
 */
using System;

namespace OBRAZO.Session
{
    public enum MarkerActions : UInt16
    {
        Generic = 98,
        Text = 99,
        Start = 100,
        Pause = 101,
        Stop = 102,
        Connected = 103,
        Disconnected = 104,
        StimulatorStart = 999,
        StimulatorStop = 1000,
        StimulatorPulse = 1001,
        RealtimeMarker = 1002,
        Custom = 30000

    }
}
