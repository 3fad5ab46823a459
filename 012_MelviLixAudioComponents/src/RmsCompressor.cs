/*
 * Plain settings for an RMS compressor: time constant, hold, decay and curve.
 */
namespace MelviLix.Audio.Components
{
    public class RMSCompressor
    {
        public float RMSTc { get; set; }
        public float Hold { get; set; }
        public float Decay { get; set; }
        public byte Curve { get; set; }
    }
}
