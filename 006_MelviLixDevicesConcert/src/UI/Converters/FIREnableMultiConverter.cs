/*
 * Maps two float binding values to a single bool and back again. The pair (0, 1) means true, and
 * any other pair means false.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Linq;
namespace MelviLix.Devices.Concert.UI.Converters
{
	class FIREnableMultiConverter : IMultiValueConverter
	{
        public object Convert(object[] values, System.Type targetType, object parameter, CultureInfo culture)
        {
            
            // Any binding that has not yet resolved supplies UnsetValue, and the converter then
            // returns false without casting.
            if (values.All((x) => x != System.Windows.DependencyProperty.UnsetValue))
            {
                // Both values must be boxed floats, because a direct unboxing cast throws for any
                // other type.
                float out1 = (float)values[0];
                float out2 = (float)values[1];

                // For example, (0f, 1f) gives true, while (1f, 0f) or (0f, 0f) gives false.
                if (out2 == 1f && out1 == 0f)
                    return true;
                else return false;
            }
            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // This mirrors Convert: true writes (0, 1), which Convert turns back into true, and
            // false writes (1, 0).
            bool fir1 = (bool)value;
            object[] outputs = new object[2];

            if (!fir1)
            {
                outputs[0] = 1f;
                outputs[1] = 0f;
            }
            else
            {
                outputs[0] = 0f;
                outputs[1] = 1f;
            }
            
            return outputs;
        }
	}
}
