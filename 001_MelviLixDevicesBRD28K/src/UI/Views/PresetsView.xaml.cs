using System.Windows.Controls;

namespace MelviLix.Devices.BRD28K.UI.Views
{
    /// <summary>
    /// Interaction logic for PresetsView.xaml
    /// </summary>
    public partial class PresetsView : UserControl
    {
        /// <summary>
        /// Has no MEF export attribute, unlike InputView and OutputView.
        /// </summary>
        public PresetsView()
        {
            this.InitializeComponent();
        }
    }
}
