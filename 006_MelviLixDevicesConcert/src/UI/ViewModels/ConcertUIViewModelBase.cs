/*
 * A base for Concert UI panels that narrows the managed view model to KHViewModelBase.
 */
using MelviLix.Devices.BRD28K.Audio.Components.ViewModels;
using MelviLix.Devices.BRD28K.UI.ViewModels;
using MelviLix.Devices.Concert.ViewModels;

namespace MelviLix.Devices.Concert.UI.ViewModels
{
    public abstract class ConcertUIViewModelBase : Brd28kUIViewModelBase
    {
        public ConcertUIViewModelBase()
        {
        }

        /// <summary>
        /// Any other object, or null, leaves ViewModel null and returns false.
        /// </summary>
        public override bool SetManageableViewModel(object model)
        {
            ViewModel = model as KHViewModelBase;

            if(ViewModel==null) return false;
            return true;
        }
    }
}
