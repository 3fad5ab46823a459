/*
 * Plain settings for a peak compressor: hold, decay and curve byte.
 */
namespace MelviLix.Audio.Components
{
    public class PeakCompressor
    {
        public float Hold { get; set; }
        public float Decay { get; set; }
        public byte Curve { get; set; }
    }
}
