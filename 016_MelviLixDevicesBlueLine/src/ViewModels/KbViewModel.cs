/*
 * Extends the generic device view model so that, for a KBDevice, UI entities are loaded once the
 * device reports initialization completed; any other device gets only the base model setup.
 */
using System;
using System.ComponentModel.Composition;
using System.Dynamic;
using Caliburn.Micro;
using Core.Framework.Services;
using Core.Framework.Services.Device;
using Core.Framework.Services.UI;
using Core.Framework.Services.Preset;
using Core.Framework;

namespace MelviLix.Devices.BlueLine.ViewModels
{
    [Export(typeof(KbViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class KbViewModel : GenericDeviceViewModel
    {
        public override void SetModel(IDevice device)
        {
            base.SetModel(device);
            KBDevice dev = device as KBDevice;
            if (dev != null)
            {
                // The handler takes plain EventArgs, which the generic EventHandler accepts
                // through delegate parameter contravariance.
                dev.InitializationCompleted += new EventHandler<InitializationArgs<IInitializationParameters>>(dev_InitializationCompleted);
            }
        }

        void dev_InitializationCompleted(object sender, EventArgs e)
        {
            LoadUIEntities();
        }
    }
}
