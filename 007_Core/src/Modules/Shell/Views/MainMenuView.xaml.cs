using System.Windows;
using System.Windows.Controls;

namespace Core.Modules.Shell.Views
{
    /// <summary>
    /// The main menu over MainMenuViewModel's items; a click runs the clicked item.
    /// </summary>
    public partial class MainMenuView : UserControl
    {
        public MainMenuView()
        {
            InitializeComponent();
        }

        private void OnItemClick(object sender, RoutedEventArgs e)
        {
            var element = e.OriginalSource as FrameworkElement;
            var item = element != null ? element.DataContext as Core.Framework.Menus.MenuItem : null;
            if (item != null)
                item.Execute();
        }
    }
}
