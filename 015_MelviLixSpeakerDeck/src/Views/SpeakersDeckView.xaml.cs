using System.Windows.Controls;

namespace MelviLix.SpeakerDeck.Views
{
    /// <summary>
    /// Interaction logic for SpeakersDeckView.xaml
    /// </summary>
    public partial class SpeakersDeckView : UserControl
    {
        /// <summary>
        /// The ScrollViewer named DesignerScrollViewer only exists after InitializeComponent has
        /// loaded the XAML.
        /// </summary>
        public SpeakersDeckView()
        {
            InitializeComponent();
        }
    }
}
