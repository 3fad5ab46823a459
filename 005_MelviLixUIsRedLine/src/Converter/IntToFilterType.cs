/*
 * Turns a filter type, passed as an int, into a display label through a fixed table of seven
 * FilterType members. It works one way only.
 */
using System;
using MelviLix.Audio.Components;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace MelviLix.UIs.RedLine.Converter
{
    public class IntToFilterType : IValueConverter
    {

        ///<summary>Convert From int to filter type as string</summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // value must be a boxed int. Casting it to FilterType accepts any number, so values
            // with no matching member are possible.
            int val = (int)value;
            switch ((FilterType)val) {
                case FilterType.LowShelving:
                    return "Low Shelving";
                case FilterType.HighShelving:
                    return "High Shelving";
                case FilterType.HiPass:
                    return "High Pass";
                case FilterType.HiPassButterworth:
                    return "HP ButterWorth";
                case FilterType.LowPass:
                    return "Low Pass";
                case FilterType.LpPassButterworth:
                    return "LP ButterWorth";
                case FilterType.Peaking:
                    return "Peaking";
                // Any int that matches none of the seven cases gets this text instead of an
                // exception, including undefined enum numbers and members left out of the table.
                default:
                    return "Filter Type Error";
            }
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
