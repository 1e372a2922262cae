/*
 * Declares two sample callbacks: one gets an array with its length, the other a start index, a
 * pointer and a count.
 */
using OBRAZO.CommUpdate;
using System;
using Latest = OBRAZO.CommUpdate.Latest;

namespace OBRAZO.Session
{
    public delegate void SessionResponseFunction(double[] samples, int length);
    public unsafe delegate void SessionResponseFunctionSingle(UInt64 index, double* sample, UInt64 count);
}
