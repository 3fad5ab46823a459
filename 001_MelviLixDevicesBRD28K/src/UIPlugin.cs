/*
 * Exports the device's UI plugin to MEF as IUIPlugin; Initialize registers a view model type for
 * each of eight UITabs keys in the inherited m_ExportedUI.
 */
using System.ComponentModel.Composition;
using Core.Framework.Plugins;
using MelviLix.Devices.BRD28K.ViewModels;
using System.Windows;
using Core;
using MelviLix.Devices.BRD28K.UI.ViewModels;

namespace MelviLix.Devices.BRD28K
{
    [Export(typeof(IUIPlugin))]
    public class UIPlugin : UIPluginBase
    {

        #region IUiPlugin Members

        public override void Initialize()
        {
            // Types are registered here, not instances. The UI.ViewModels prefix resolves against
            // the enclosing namespace to MelviLix.Devices.BRD28K.UI.ViewModels, not to the
            // also-imported MelviLix.Devices.BRD28K.ViewModels.
            m_ExportedUI.Add(UITabs.Matrix, typeof(UI.ViewModels.ChannelsViewModel));
            m_ExportedUI.Add(UITabs.Input, typeof(UI.ViewModels.InputViewModel));
            m_ExportedUI.Add(UITabs.Output, typeof(UI.ViewModels.OutputViewModel));
            m_ExportedUI.Add(UITabs.Generic, typeof(UI.ViewModels.FactoryViewModel));

            m_ExportedUI.Add(UITabs.InputH, typeof(UI.ViewModels.GenericViewModel));
            m_ExportedUI.Add(UITabs.Configuration, typeof(UI.ViewModels.ConfigurationViewModel));
            m_ExportedUI.Add(UITabs.Ausio, typeof(UI.ViewModels.OutputConfigurationViewModel));
            m_ExportedUI.Add(UITabs.DetailedMatrix, typeof(UI.ViewModels.PresetsViewModel));
        }

        #endregion
       
    }
}
