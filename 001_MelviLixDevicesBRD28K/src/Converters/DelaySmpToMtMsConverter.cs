/*
 * WPF value converter that divides a float delay by 48, and also multiplies it by 0.343 when the
 * parameter is "MT", returning a truncated int; ConvertBack undoes the chosen scaling from a
 * double to a float.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace MelviLix.Devices.BRD28K.Converters
{
    public class DelaySmpToMtMsConverter:IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            float valueF = (float)value;
            string param = (string)parameter;
            // Example: 4800 gives 100, or 34 with "MT", because the int cast drops the fraction of
            // 34.3.
            if (param == "MT")
                return (int)((valueF / 48.0) * 0.343);
            else return (int)(valueF / 48.0f);
           
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Expects a boxed double; unboxing any other numeric type throws InvalidCastException.
            Double valueF = (Double)value;
            string param = (string)parameter;
            if (param == "MT")
                return (float)((valueF / 0.343f) * 48.0);
            return (float)(valueF*48.0f);
        }
    }
}
