using System.ComponentModel.Composition;
using Core.Framework.Plugins;
using MelviLix.Devices.Concert.UI.ViewModels;

namespace MelviLix.Devices.Concert
{
    /// <summary>
    /// Class UIPlugin
    /// </summary>
    [Export(typeof(IUIPlugin))]
    public class UIPlugin : UIPluginBase
    {
        public override void Initialize()
        {
            // Panels are keyed by each view model's DisplayTagId.
            ExportedUI.Add(GenericManagingViewModel.DisplayTagId, typeof(GenericManagingViewModel));
            ExportedUI.Add(GeneralViewModel.DisplayTagId, typeof(GeneralViewModel));
        }
    }
}
