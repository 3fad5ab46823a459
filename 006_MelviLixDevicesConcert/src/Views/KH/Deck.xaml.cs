using System.Windows;
using System.Windows.Controls;

namespace MelviLix.Devices.Concert.Views.KH
{
    /// <summary>
    /// Interaction logic for Deck.xaml
    /// </summary>
    public partial class Deck : UserControl
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public Deck()
        {
            // Builds the single-speaker deck panel from its XAML.
            this.InitializeComponent();
        }
    }
}
