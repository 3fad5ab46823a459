/*
 * Plain settings for one filter band: frequency, boost, Q and type.
 */
using System;

namespace MelviLix.Audio.Components
{
    public class Filter
    {
        public float Frequency { get; set; }
        public float Boost { get; set; }
        public float Q { get; set; }
        public FilterType Type { get; set; }
    }
}
