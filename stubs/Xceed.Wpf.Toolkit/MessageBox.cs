// Stand-in for the Xceed Extended WPF Toolkit: MessageBox.Show, shown as the standard WPF message box.
using System.Windows;

namespace Xceed.Wpf.Toolkit
{
    public static class MessageBox
    {
        /// <summary>Shows a modal message box and returns the button pressed.</summary>
        public static MessageBoxResult Show(string messageText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return System.Windows.MessageBox.Show(messageText, caption, button, icon);
        }
    }
}
