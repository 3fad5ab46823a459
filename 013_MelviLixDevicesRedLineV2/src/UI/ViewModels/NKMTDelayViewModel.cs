/*
 * Defines a Brd28kUIViewModelBase screen named "Delay" with UI id 38. It adds no behaviour of its
 * own.
 */
using System.ComponentModel.Composition;
using Caliburn.Micro;
using MelviLix.Devices.BRD28K.UI.ViewModels;
using MelviLix.Devices.RedLineV2.ViewModels;
using Core.Framework;

namespace MelviLix.Devices.RedLineV2.UI.ViewModels
{
    [Export(typeof (NKMTDelayViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class NKMTDelayViewModel: Brd28kUIViewModelBase
    {
        public override uint UIGuid
        {
            get { return 38; }
        }

        public override string Name
        {
            get { return "Delay"; }
        }

        public NKMTDelayViewModel()
        {

        }
    }
}
