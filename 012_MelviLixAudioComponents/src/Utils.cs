/*
 * Reads a text file of filter coefficients, one per line, and packs each into four big-endian
 * bytes after scaling by 2^23 and rounding. Parsing runs under the invariant culture, and the
 * previous culture is restored in finally even after an exception. A missing file or any exception
 * yields an empty array, with the exception written to the console.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace MelviLix.Audio.Components
{
    public static class Utils
    {
        public static byte[] CSVToFirConverter(string filepath)
        {
            var result = new byte[0];

            var currentCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

            try
            {
            if (File.Exists(filepath))
            {
                const double scale = 8388608.0; // pow (2, 23)
                // Empty and whitespace-only lines are dropped, so they leave no slot in the
                // output.
                var validData = new List<string>(from x in File.ReadAllLines(filepath) where !string.IsNullOrEmpty(x) && !string.IsNullOrWhiteSpace(x) select x).ToArray();
                var filter_d = new double[validData.Count()];
                var filter_i = new int[validData.Count()];
                var filter_f = new double[validData.Count()];
                var filter_b = new byte[validData.Count() * 4];

                for (var i = 0; i < validData.Count(); i++)
                {
                    double val = 0;
                    double iPreFilter = 0;

                    // Commas become dots, so "0,5" parses as 0.5; a line that fails to parse
                    // leaves four zero bytes in its slot.
                    if (double.TryParse(validData[i].Replace(',', '.'), out val))
                    {
                        filter_d[i] = val;
                        // Scale and round to the nearest integer value.
                        var temp = val * scale;
                        iPreFilter = Math.Round(val * scale);
                        filter_f[i] =  (Math.Round(val * scale));
                        filter_i[i] = (int) iPreFilter;
                        // Example: 0.5 scales to 4194304 = 0x00400000, stored as 00 40 00 00, most
                        // significant byte first; -0.5 becomes 0xFFC00000, stored as FF C0 00 00.
                        filter_b[i * 4] = (byte)((filter_i[i] & 0xFF000000) >> 24);
                        filter_b[i * 4 + 1] = (byte) ((filter_i[i] & 0x00FF0000) >> 16);
                        filter_b[i * 4 + 2] = (byte) ((filter_i[i] & 0x0000FF00) >> 8);
                        filter_b[i * 4 + 3] = (byte) (filter_i[i] & 0x000000FF);

                        Debug.WriteLine("[DBG] taps[{0}] = double {1}  uint 0x{2:X}  ",i,filter_d[i],filter_i[i]);
                    }
                }

                // result is assigned only after every line is handled, so an exception never
                // returns a partly filled array.
                result = filter_b;
            }
        }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }

            finally
            {
                Thread.CurrentThread.CurrentCulture = currentCulture;
            }

            return result;
        }
    }
}
