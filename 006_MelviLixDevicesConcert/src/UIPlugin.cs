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
            // Panels are keyed by the boxed int guid each view model declares as UIGuid.
            ExportedUI.Add((int)ConcertUIType.Generic, typeof(GenericManagingViewModel));
            ExportedUI.Add((int)ConcertUIType.General, typeof(GeneralViewModel));
        }
    }
}
