/*
 * Holds a default view window of 15 and a default sample rate of 1000 as plain fields.
 */
namespace OBRAZO.Session
{
    internal class SessionViewDefaultValues
    {
        public uint Window = 15;
        public uint SampleRate = 1000;
    }
}
