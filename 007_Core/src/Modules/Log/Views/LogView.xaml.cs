/*
 * Code-behind for the log view; it only loads the layout defined in XAML.
 */
using System.Windows.Controls;
using System.ComponentModel.Composition;

namespace Core.Modules.Log.Views
{
    /// <summary>
    /// Interaction logic for logView.xaml
    /// </summary>
    public partial class LogView : UserControl
    {
        public LogView()
        {
            InitializeComponent();           
        }
    }
}
