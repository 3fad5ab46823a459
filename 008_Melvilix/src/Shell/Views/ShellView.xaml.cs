/*
 * Code-behind for the main shell window; it only loads its XAML content.
 */
using MahApps.Metro.Controls;
using System.Windows.Controls;


namespace Melvilix.Shell.Views
{

    public partial class ShellView : MetroWindow
    {

        public ShellView()
        {
            this.InitializeComponent();
            
        }
    }
}
