using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;
using Core.Framework.Instruments;

namespace Core.Modules.Shell.Views
{
    /// <summary>
    /// The instruments of MainToolBarViewModel as buttons; a click runs the instrument's results.
    /// </summary>
    public partial class MainToolBarView : UserControl
    {
        public MainToolBarView()
        {
            InitializeComponent();
        }

        private void OnInstrumentClick(object sender, RoutedEventArgs e)
        {
            var instrument = ((FrameworkElement)sender).DataContext as IInstrument;
            if (instrument != null)
                Coroutine.BeginExecute(instrument.Execute().GetEnumerator());
        }
    }
}
