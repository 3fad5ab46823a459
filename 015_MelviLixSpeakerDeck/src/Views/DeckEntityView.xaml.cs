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
            // The deck aligns and distributes by the entity's size: it is the size shown here.
            SizeChanged += (s, e) =>
            {
                var entity = DataContext as IDeckEntity;
                if (entity != null)
                {
                    entity.Width = e.NewSize.Width;
                    entity.Height = e.NewSize.Height;
                }
            };
        }
    }
}
