/*
 * Peaking-band strategy, exported through MEF, that returns the complex transfer value at
 * frequency f for a band centred at fzero with the given boost in dB and Q.
 */
using System;
using System.ComponentModel.Composition;
using System.Numerics;

namespace MelviLix.Audio.Components
{
    [Export(typeof(IFilterStrategy))]
    public class PeakingCalculationStrategy : IFilterStrategy
    {
        public FilterType Type { get; private set; }

        public PeakingCalculationStrategy()
        {
            Type = FilterType.Peaking;
        }

        public Complex CalculateFilterFdt(double f, double fzero, double boost, double Q)
        {
            double A = 0;
            double w0 = 0;
            double fi = 0;

            A = Math.Pow(10, boost / 40);
            w0 = 2 * Math.PI * fzero;
            // fi reduces to f / fzero, the frequency relative to the band centre.
            fi = 2 * Math.PI * f / w0;

            // A non-positive frequency, centre or Q yields a zero complex value.
            if (f > 0 && fzero > 0 && Q > 0)
            {
                try
                {
                    double D = Math.Pow((1 - Math.Pow(fi, 2)), 2) + Math.Pow(fi * (1 / (A * Q)), 2);
                    double Imag = Math.Pow((fi / Q), 2) + Math.Pow((1 - Math.Pow(fi, 2)), 2);
                    double Real = (1 - Math.Pow(fi, 2)) * (A * fi / Q - fi / (A * Q));

                    // The quantity named Imag becomes the real part. At f = fzero, fi is 1, so the
                    // result is A squared: a boost of 6 dB gives A ≈ 1.413 and magnitude ≈ 2.0,
                    // which is 6 dB again.
                    return new Complex(Imag / D, Real / D);
                }
                catch
                {
                    return new Complex();
                }
            }
            else
            {
                return new Complex();
            }
        }
    }
}
