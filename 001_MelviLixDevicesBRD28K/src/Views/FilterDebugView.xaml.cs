using System.Windows.Controls;

namespace MelviLix.Devices.BRD28K.Views
{
    /// <summary>
    /// Interaction logic for FilterDebugView.xaml
    /// </summary>
    public partial class FilterDebugView : UserControl
    {
        /// <summary>
        /// Code-behind only. The XAML declares no content.
        /// </summary>
        public FilterDebugView()
        {
            this.InitializeComponent();
        }
    }
}
