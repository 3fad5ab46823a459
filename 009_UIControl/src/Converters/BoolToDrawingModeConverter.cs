/*
 * Converts a nullable bool to AudioFilterControl.DrawMode and back: true maps to the mode with
 * underlying value 1, false or null to 0, and only DrawMode.Fase converts back to true.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace UIControl.Converters
{
    public class BoolToDrawingModeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool? _mode = (bool?)value;
            return (AudioFilterControl.DrawMode)(_mode == true ? 1 : 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            AudioFilterControl.DrawMode _mode = (AudioFilterControl.DrawMode)value;

            return (_mode == AudioFilterControl.DrawMode.Fase ? 1 : 0) == 1;
        }
    }
}
