/*
 * Exposes the device's routing screen under the fixed name "Routing". Unlike the other screens
 * here, it derives from Brd28kUIViewModelBase and adds nothing beyond its identifier and name.
 */
using Caliburn.Micro;
using MelviLix.Devices.BRD28K.UI.ViewModels;
using MelviLix.Devices.BRD28K.Audio.Components.Models;
using MelviLix.Devices.BRD28K.Audio.Components.ViewModels;
using Core.Framework.Services.UI;
using Core.Framework;
using System.ComponentModel.Composition;

namespace MelviLix.Devices.RedLineV2.UI.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(RoutingViewModel))]
    class RoutingViewModel : Brd28kUIViewModelBase
    {
        public override uint UIGuid
        {
            get { return 4; }
        }

        public override string Name
        {
            get { return "Routing"; }
        }

        public RoutingViewModel()
        {

        }

    }
}
