/*
 * Code-behind of the status bar control; construction only loads its markup through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Core.Modules.StatusBar
{
    /// <summary>
    /// Shows StatusBarViewModel's message.
    /// </summary>
    public partial class StatusBarView : UserControl
    {
        public StatusBarView()
        {
            InitializeComponent();
        }
    }
}
