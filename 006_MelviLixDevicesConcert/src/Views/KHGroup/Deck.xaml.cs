using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using MelviLix.Devices.BRD28K.Views;

namespace MelviLix.Devices.Concert.Views.KHGroup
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
            // Builds the group deck panel from its XAML.
            this.InitializeComponent();
        }
    }
}
