/*
 * Binds an enum property to a bool, such as a radio button's IsChecked. The converter parameter
 * names one enum member, Convert reports whether the bound value equals it, and ConvertBack writes
 * that member back when the button is checked.
 */
using System;
using System.Windows.Data;

namespace MelviLix.UIs.RedLine.Converter
{
    public class EnumToBool: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string parameterString = parameter as string;
            if ( parameterString == null )
                return System.Windows.DependencyProperty.UnsetValue;
            // value must be a non-null enum, because GetType and IsDefined are called on it. A
            // value that matches no named member, such as a combined flag value, yields
            // UnsetValue.
            if ( !Enum.IsDefined(value.GetType(), value) )
                return System.Windows.DependencyProperty.UnsetValue;

            // Enum.Parse throws if the parameter string names no member of the value's enum type.
            // It matches names with case sensitivity.
            object parameterValue = Enum.Parse(value.GetType(), parameterString);
            return parameterValue.Equals(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string parameterString = parameter as string;
            if ( parameterString == null )
                return System.Windows.DependencyProperty.UnsetValue;
            // Unchecking a button leaves the bound property as it is; checking one returns the
            // parameter's enum value.
            if ( value is bool && !(bool)value )
                return Binding.DoNothing;
            // ConvertBack parses against targetType, the bound property's type, because no enum
            // value is passed in here.
            return Enum.Parse(targetType, parameterString);
        }
    }
}
