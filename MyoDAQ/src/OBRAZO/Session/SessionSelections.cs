/*
 * Describes one selected time range on a device channel. ExportSelection multiplies Start and End
 * by the sample rate to get sample indices.
 */
namespace OBRAZO.Session
{
    public class SessionSelections
    {
        public ulong Id { get; set; }
        public ulong DeviceId { get; set; }
        /// <summary>
        /// Channel numbers are 1-based, so the default is the first channel.
        /// </summary>
        public uint Channel { get; set; } = 1;
        public bool AllChannels { get; set; } = false;
        public bool Visible { get; set; } = true;
        public double Start { get; set; }
        public double End { get; set; }
    }
}
