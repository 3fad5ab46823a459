/*
 * WPF binding converter that maps a device status to a solid brush, with one opaque color each for
 * the Demo, Online and Offline link states; conversion back is not supported.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Core.Framework.Services;
using Core.Framework.Services.Device;

namespace Core.Framework.Converters
{
    public class DeviceStatusSolidColorBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            DeviceStatus status = (DeviceStatus)value;
            SolidColorBrush brush = new SolidColorBrush();
            // A null status yields the brush created without a color.
            if (status == null)
                return brush;

            // Any state other than these three also falls through and returns that colorless
            // brush.
            if (status.State == DeviceLinkState.Demo)
                brush = new SolidColorBrush(Color.FromArgb(255, 51, 51, 51));
            else if (status.State == DeviceLinkState.Online)
                brush = new SolidColorBrush(Color.FromArgb(255, 26, 102, 0));
            else if (status.State == DeviceLinkState.Offline)
                brush = new SolidColorBrush(Color.FromArgb(255, 102, 26, 0));

            return brush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
