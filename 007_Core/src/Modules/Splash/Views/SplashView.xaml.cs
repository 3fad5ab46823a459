using System.Windows;

namespace Core.Modules.Splash.Views
{
    /// <summary>
    /// Interaction logic for SplashView
    /// </summary>
    public partial class SplashView : Window
    {
        /// <summary>
        /// Loads the XAML markup that defines the splash window.
        /// </summary>
        public SplashView()
        {
            InitializeComponent();
        }
    }
}
