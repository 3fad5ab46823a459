namespace MelviLix.Devices.BlueLine.Views.Kb
{
    /// <summary>
    /// Interaction logic for Deck.xaml
    /// </summary>
    public partial class Deck
    {
        public Deck()
        {
            // Builds the visual tree declared in Deck.xaml.
            InitializeComponent();
        }
    }
}
