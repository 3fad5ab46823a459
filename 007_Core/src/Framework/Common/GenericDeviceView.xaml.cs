using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using Core.Framework.Services;
using Microsoft.Win32;
using System.Windows.Controls.Primitives;

namespace Core.Framework.Common
{
    /// <summary>
    /// Interaction logic for GenericDeviceView.xaml
    /// </summary>
    public partial class GenericDeviceView : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML layout; behaviour lives in the bound view model.
        /// </summary>
        public GenericDeviceView()
        {
            
            InitializeComponent();
            
        }

        /// <summary>
        /// A click on a UI entry asks the device view model to open that entry's panel.
        /// </summary>
        private void OpenUI(object sender, RoutedEventArgs e)
        {
            var model = DataContext as GenericDeviceViewModel;
            if (model != null)
                model.Open(((FrameworkElement)sender).DataContext, e);
        }

      
    }
}
