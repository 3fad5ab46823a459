namespace MelviLix.Devices.BlueLine.Views.Kb
{
    /// <summary>
    /// Interaction logic for NetworkBrowser.xaml
    /// </summary>
    public partial class NetworkBrowser
    {
        public NetworkBrowser()
        {
            // Builds the visual tree declared in NetworkBrowser.xaml.
            InitializeComponent();
        }
    }
}
