using System.Windows.Controls;

namespace MelviLix.SpeakerDeck.Views.Label
{
    /// <summary>
    /// Interaction logic for Tuning.xaml
    /// </summary>
    public partial class Tuning : UserControl
    {
        /// <summary>
        /// The view is markup only; InitializeComponent must run before any child is reached.
        /// </summary>
        public Tuning()
        {
            InitializeComponent();
        }
    }
}
