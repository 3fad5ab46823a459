using System.Windows.Controls;
using System.Windows;
using Core.Framework.Services.SignalCache;
using Core.Framework.Menus;
using Core.Framework.Services.Alarms;
using Core.Framework.Services;
using Core.Framework.Services.Device;
using Caliburn.Micro;
using Core.Framework;
using Core.Framework.Services.Events;
using Core.Framework.ConnectionsInfo;

namespace MelviLix.Models.Views
{
    /// <summary>
    /// Interaction logic for ModelsView.xaml
    /// </summary>
    public partial class ModelsView : UserControl
    {
       
        /// <summary>
        /// View for ModelsViewModel, found by name convention. All behaviour lives in the view
        /// model.
        /// </summary>
        public ModelsView()
        {
            this.InitializeComponent();


        }
    }
}
