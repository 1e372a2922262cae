/*
 * Names the three ways a trace view can scroll; None is the default.
 */
namespace OBRAZO.CommUpdate.Latest
{
    public enum TraceScrollDirection
    {
        None,
        Left,
        Right
    }
}
