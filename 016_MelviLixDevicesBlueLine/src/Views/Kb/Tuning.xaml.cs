namespace MelviLix.Devices.BlueLine.Views.Kb
{
    /// <summary>
    /// Interaction logic for Tuning.xaml
    /// </summary>
    public partial class Tuning
    {
        public Tuning()
        {
            // Builds the visual tree declared in Tuning.xaml.
            InitializeComponent();
        }
    }
}
