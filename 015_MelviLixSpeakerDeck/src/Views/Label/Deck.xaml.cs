using System.Windows.Controls;

namespace MelviLix.SpeakerDeck.Views.Label
{
    /// <summary>
    /// Interaction logic for Deck.xaml
    /// </summary>
    public partial class Deck : UserControl
    {
        /// <summary>
        /// The view is markup only; InitializeComponent must run before any child is reached.
        /// </summary>
        public Deck()
        {
            InitializeComponent();
        }
    }
}
