/*
 * Exported to MEF as a module. At initialization it resolves the UI, device and preset-manager
 * factories from the IoC container.
 */
using System.ComponentModel.Composition;
using Core.Framework.Plugins;
using Core.Modules.Factory;
using MelviLix.Audio;
using Caliburn.Micro;
using Core.Framework;

namespace Core.Modules
{
    [Export(typeof(IModule))]
    public class Module : ModuleBase
    {
        public override void Initialize()
        {
            UIFactory factory = IoC.Get<UIFactory>();
            DeviceFactory dFactory = IoC.Get<DeviceFactory>();
            PresetManagerFactory presetMngFactory = IoC.Get<PresetManagerFactory>();
           
        }
    }
}
