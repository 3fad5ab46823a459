/*
 * Passes a FilterType through unchanged on Convert and turns it into its int value on ConvertBack;
 * a value that is not a boxed FilterType makes either cast throw.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using MelviLix.Audio.Components;

namespace UIControl.Converters
{
    public class FilterTypeToTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            FilterType _filterType = (FilterType)value;

            return _filterType;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            FilterType _type = (FilterType)value;
            return (int)_type;
        }
    }
}
