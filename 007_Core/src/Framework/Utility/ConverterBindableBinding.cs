/*
 * Lets a XAML value converter get its parameter from a binding. The markup extension joins the
 * value binding and the parameter binding into one MultiBinding. The adapter then splits the two
 * results back into a single IValueConverter call. The adapter also keeps the latest parameter so
 * that ConvertBack can reuse it.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace Core.Framework.Utility
{
    public class ConverterBindableBinding : MarkupExtension
    {
        public Binding Binding { get; set; }

        public IValueConverter Converter { get; set; }

        public Binding ConverterParameterBinding { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var multiBinding =
                new MultiBinding();
            // Order matters: the adapter reads index 0 as the value and index 1 as the converter
            // parameter.
            multiBinding.Bindings.Add(Binding);
            multiBinding.Bindings.Add(ConverterParameterBinding);

            var adapter =
                new MultiValueConverterAdapter();
            adapter.Converter = Converter;

            multiBinding.Converter = adapter;
            return multiBinding.ProvideValue(serviceProvider);
        }
    }

    [ContentProperty("Converter")]
    public class MultiValueConverterAdapter : IMultiValueConverter
    {
        /// <summary>
        /// Holds the parameter from the last Convert call that had two or more values. ConvertBack
        /// reuses it, so it stays null until such a call has run.
        /// </summary>
        private object lastParameter;

        public IValueConverter Converter { get; set; }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (Converter == null)
                return values[0];

            if (values.Length >
                1)
                lastParameter = values[1];

            return Converter.Convert(values[0], targetType, lastParameter, culture);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            if (Converter == null)
                return new[] { value };

            return new[] { Converter.ConvertBack(value, targetTypes[0], lastParameter, culture) };
        }
    }
}
