using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace MelviLix.Devices.RedLineV2.UI.Views
{
    /// <summary>
    /// Interaction logic for PresetsView.xaml
    /// </summary>
    public partial class PresetsView : UserControl
    {
        /// <summary>
        /// LoadUserPreset, SaveUserClick and SaveUserPreset bind to view model members of the same
        /// names.
        /// </summary>
        public PresetsView()
        {
            InitializeComponent();
        }
    }
}
