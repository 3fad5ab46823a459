/*
 * Immutable value holding an amplifier's impedance, power and description, all fixed when the
 * constructor runs.
 */
namespace Core.Framework
{
    public struct Amplifier
    {
        public readonly int Impedance;
        public readonly int Power;
        public readonly string Description;

        public Amplifier(int imp, int power, string desc)
        {
           Impedance = imp;
           Power = power;
           Description = desc;
        }
    }
}
