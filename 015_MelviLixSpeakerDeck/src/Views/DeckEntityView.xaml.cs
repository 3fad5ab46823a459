using System.Windows.Controls;

namespace MelviLix.SpeakerDeck.Views
{
    /// <summary>
    ///     Interaction logic for DeckEntityView.xaml
    /// </summary>
    public partial class DeckEntityView : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML markup; the view has no other logic.
        /// </summary>
        public DeckEntityView()
        {
            InitializeComponent();
        }
    }
}
