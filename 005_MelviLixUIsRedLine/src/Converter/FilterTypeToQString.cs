/*
 * Gives the caption for a filter's third parameter: "Slope" for the two shelving filter types and
 * "Q" for every other type.
 */
using System;
using MelviLix.Audio.Components;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace MelviLix.UIs.RedLine.Converter
{
    public class FilterTypeToQString : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // value must be a boxed FilterType.
            FilterType val = (FilterType)value;
            if (val == FilterType.LowShelving || val == FilterType.HighShelving)
                return "Slope";
            else
                return "Q";
        }
        /// <summary>
        /// The binding must be one-way, because ConvertBack throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
