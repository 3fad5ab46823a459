/*
 * Checks the peaking filter's frequency response in decibels and the conversion of a CSV of filter
 * taps into bytes.
 */
using System;
using System.IO;
using MelviLix.Audio.Components;
using Xunit;

namespace Melvilix.Tests.AudioComponents
{
    public class AudioComponentsTests
    {
        /// <summary>
        /// Converts a magnitude to decibels: a magnitude of 2 gives about 6.02 dB and 1 gives 0 dB.
        /// </summary>
        static double Db(System.Numerics.Complex c) { return 20 * Math.Log10(c.Magnitude); }

        [Fact]
        public void PeakingStrategyBoostsAtCentreOnly()
        {
            var peaking = new PeakingCalculationStrategy();
            Assert.Equal(6.0, Db(peaking.CalculateFilterFdt(1000, 1000, 6, 2)), 2);
            Assert.Equal(0.0, Db(peaking.CalculateFilterFdt(20, 1000, 6, 2)), 1);
            Assert.Equal(0.0, Db(peaking.CalculateFilterFdt(20000, 1000, 6, 2)), 1);
            // When the last argument is 0, the response magnitude is exactly 0.
            Assert.Equal(0.0, peaking.CalculateFilterFdt(1000, 1000, 6, 0).Magnitude);
        }

        [Fact]
        public void CsvTapsBecomeBigEndianFixedPoint()
        {
            var path = Path.GetTempFileName();
            File.WriteAllLines(path, new[] { "1.0", "", "0,5", "-1", "not a number" });
            try
            {
                // Each tap becomes four big-endian bytes scaled by 2^23: 1.0 gives 0x00800000,
                // "0,5" gives 0x00400000 and -1 gives 0xFF800000. The blank line yields nothing
                // and the unparsable line yields four zero bytes.
                Assert.Equal(new byte[] { 0x00, 0x80, 0x00, 0x00, 0x00, 0x40, 0x00, 0x00, 0xFF, 0x80, 0x00, 0x00, 0, 0, 0, 0 },
                    Utils.CSVToFirConverter(path));
            }
            finally { File.Delete(path); }
            // Once the file is deleted, the converter returns an empty array instead of throwing.
            Assert.Empty(Utils.CSVToFirConverter(path));
        }
    }
}
