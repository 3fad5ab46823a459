/*
 * Code-behind for the network browser view; it only loads the XAML-defined layout, with behavior
 * and data supplied by the bound view model.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Timers;

using Caliburn.Micro;
using MelviLix.NetworkBrowser.ViewModels;

namespace MelviLix.NetworkBrowser.Views
{
    /// <summary>
    /// Interaction logic for NetworkBrowserView.xaml
    /// </summary>
    public partial class NetworkBrowserView : UserControl
    {
        public NetworkBrowserView()
        {
            InitializeComponent();
        }
    }
}
