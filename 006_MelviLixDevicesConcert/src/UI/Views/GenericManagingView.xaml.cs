/*
 * Code-behind for a tabbed managing view. After the control loads, it reads the bound view model
 * and removes one tab when the device model is not a KH5Model.
 */
using Core.Framework;
using MelviLix.Devices.Concert.UI.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace MelviLix.Devices.Concert.UI.Views
{
    /// <summary>
    /// Interaction logic for GenericManagingView.xaml
    /// </summary>
    public partial class GenericManagingView : UserControl
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public GenericManagingView()
        {
            this.InitializeComponent();
            this.Loaded += GenericManagingView_Loaded;
        }

        void GenericManagingView_Loaded(object sender, RoutedEventArgs e)
        {
            GenericManagingViewModel vm = this.DataContext as GenericManagingViewModel;
            if (vm != null)
            {
                var model = ((GenericDeviceViewModel)vm.ViewModel).GetModel();
                // The tab at index 5 is removed only when exactly seven tabs exist, so a repeated
                // Loaded event (count now six) leaves the tabs alone.
                if (model is KH5Model == false)
                {
                    // hide STRETCH TAB
                    if (this.ManagingTabs.Items.Count == 7)
                        this.ManagingTabs.Items.RemoveAt(5);
                }
            }
        }
    }
}
