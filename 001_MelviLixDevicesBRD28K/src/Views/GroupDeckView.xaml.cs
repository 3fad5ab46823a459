using System.Windows.Controls;

namespace MelviLix.Devices.BRD28K.Views
{
    /// <summary>
    /// Deck view of a BRD28KGroupBase, hosted by the group Deck views of the device families.
    /// </summary>
    public partial class GroupDeckView : UserControl
    {
        public GroupDeckView()
        {
            this.InitializeComponent();
        }
    }
}
