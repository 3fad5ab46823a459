/*
 * Maps a bool to a Visibility in reverse: false shows the element and true collapses it.
 * ConvertBack undoes the mapping.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace MelviLix.UIs.RedLine.Converter
{
    public class NotVisibilityToBoolConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // value must be a boxed bool. Collapsed is used rather than Hidden, so a true value
            // also frees the element's layout space.
            bool val = (bool)value;

            if (!val)
                return Visibility.Visible;
            else
                return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only Visible maps back to false. Collapsed and also Hidden both give true.
            Visibility val = (Visibility)value;
           
            if (val == Visibility.Visible)
                return false;
            else
                return true;
        }
    }
}
