/*
 * Code-behind for the selector view; it only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Core.Modules.Selector.Views
{
    /// <summary>
    /// Interaction logic for SelectorView
    /// </summary>
    public partial class SelectorView : UserControl
    {
        public SelectorView()
        {
            InitializeComponent();
            
        }
    }
}
