using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using Core.Framework.Services;
using Core.Modules.ExportImport;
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

      
    }
}
