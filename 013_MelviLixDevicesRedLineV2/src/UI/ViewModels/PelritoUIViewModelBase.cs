using Core.Framework;
using Core.Framework.Services.UI;
using MelviLix.Devices.RedLineV2.ViewModels;

namespace MelviLix.Devices.RedLineV2.UI.ViewModels
{
    /// <summary>
    /// Base for screens bound to a PELRITOViewModel. The manager passes the device model in through
    /// SetManageableViewModel.
    /// </summary>
    internal abstract class PelritoUIViewModelBase : Document, IManagedUI
    {
        public abstract uint UIGuid
        {
            get;
        }

        public PELRITOViewModel ViewModel
        {
            get;
            protected set;
        }

        public virtual bool SetManageableViewModel(object model)
        {
            // Any other model type leaves ViewModel null and reports failure.
            ViewModel = model as PELRITOViewModel;
            if (ViewModel == null)
                return false;
            return true;
        }

        public virtual object GetManageableViewModel()
        {
            return ViewModel;
        }
    }
}
