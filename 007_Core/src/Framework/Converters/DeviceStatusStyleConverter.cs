/*
 * Multi-binding converter that picks a style by device status: values[0] supplies the element used
 * to look up resources, and values[1] supplies the status.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Data;
using Core.Framework.Services;
using Core.Framework.Services.Device;

namespace Core.Framework.Converters
{
    public class DeviceStatusStyleConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            FrameworkElement fe = values[0] as FrameworkElement;
            DeviceStatus status = values[1] as DeviceStatus;
            Style style;

            // Online and Demo both get the Ring style; a null status, Offline or any other state
            // gets Indeterminate. TryFindResource returns null when a key is not found, so the
            // binding can receive null.
            if (status != null && (status.State == DeviceLinkState.Online || status.State == DeviceLinkState.Demo))
            {
                style = (Style)fe.TryFindResource("Ring");
            }
            else
            {
                style = (Style)fe.TryFindResource("Indeterminate");
            }
            return style;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
