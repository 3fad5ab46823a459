/*
 * Converts a float value v into the double 20 / ln(10) / (v / 1000), and ConvertBack applies the
 * same formula to a double; the formula is its own inverse.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace MelviLix.UIs.RedLine.Converter
{
    public class DbpsToDs : IValueConverter
    {
        public object Convert(object value, Type targetType,
                              object parameter, CultureInfo culture)
        {
            // value must be a boxed float. For v = 1000 the result is 20 / 2.302585 / 1, about
            // 8.686. A value of 0 gives positive infinity.
            double val = 20 / System.Math.Log(10) / ((float)value / System.Math.Pow(10, 3));

            return val;
        }

        public object ConvertBack(object value, Type targetType,
                                  object parameter, CultureInfo culture)
        {
            // This is the same formula as Convert (20000 / (ln(10) * x)), so a round trip returns
            // the starting value. The input must be a boxed double.
            return (20 / (System.Math.Log(10) * (double)value)) * System.Math.Pow(10, 3);
        }
    }
}
