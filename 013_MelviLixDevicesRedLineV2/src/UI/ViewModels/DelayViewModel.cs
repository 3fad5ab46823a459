/*
 * Hosts the delay screen for a device. Beyond the shared base behaviour, it only sets its window
 * title from the device ID and name once a model is accepted.
 */
using Core;
using Core.Framework;
using Core.Framework.Services.UI;
using MelviLix.Devices.BRD28K.UI.ViewModels;
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;

namespace MelviLix.Devices.RedLineV2.UI.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(DelayViewModel))]
    class DelayViewModel : PelritoUIViewModelBase
    {
        public DelayViewModel()
        {
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
        }

        public override void TryClose()
        {
            base.TryClose();
        }
        public override bool SetManageableViewModel(object model)
        {
            if (base.SetManageableViewModel(model))
            {
                // The title is built only if the base left a device model in place, for example
                // "Delay : 3-Amp" for ID 3 named Amp.
                if (ViewModel != null)
                    this.DisplayName = String.Concat("Delay : ", ViewModel.ID, "-", ViewModel.Name);
                return true;
            }
            else
                return false;
        }

        public override uint UIGuid
        {
            get { return 9U; }
        }
    }
}
