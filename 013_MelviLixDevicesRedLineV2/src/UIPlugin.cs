/*
 * Exported through MEF as IUIPlugin, this plugin tells the host which view-model type to use for
 * each UIPluginId. Initialize fills m_ExportedUI, a table inherited from UIPluginBase, with
 * thirteen entries. Only types are recorded here and nothing is instantiated.
 */
#region

using System.ComponentModel.Composition;
using Core.Framework.Plugins;
using MelviLix.Devices.RedLineV2.UI.ViewModels;

#endregion

namespace MelviLix.Devices.RedLineV2
{
    /// <summary>
    ///     Description of Plugin.
    /// </summary>
    [Export(typeof(IUIPlugin))]
    public class UIPlugin : UIPluginBase
    {
        /// <summary>
        /// Each UIPluginId key is added once; adding a new tab means adding one more key-to-type
        /// entry.
        /// </summary>
        public override void Initialize()
        {
            //Register the tab page types
            m_ExportedUI.Add(UIPluginId.InputViewModel, typeof(InputViewModel));
            m_ExportedUI.Add(UIPluginId.OutputViewModel, typeof(OutputViewModel));
            m_ExportedUI.Add(UIPluginId.RoutingViewModel, typeof(RoutingViewModel));
            m_ExportedUI.Add(UIPluginId.PresetsViewModel, typeof(PresetsViewModel));
            m_ExportedUI.Add(UIPluginId.DelayViewModel, typeof(DelayViewModel));
            m_ExportedUI.Add(UIPluginId.FactoryViewModel, typeof(FactoryViewModel));
            m_ExportedUI.Add(UIPluginId.ConfigurationViewModel, typeof(ConfigurationViewModel));

            // The second group registers the NKMT, output configuration, channel preset manager
            // and factory general views.
            m_ExportedUI.Add(UIPluginId.NKMTConfigurationViewModel, typeof(NKMTConfigurationViewModel));
            m_ExportedUI.Add(UIPluginId.OutputConfigurationViewModel, typeof(OutputConfigurationViewModel));
            m_ExportedUI.Add(UIPluginId.NKMTPresetsViewModel, typeof(NKMTPresetsViewModel));
            m_ExportedUI.Add(UIPluginId.ChannelPresetManagerViewModel, typeof(ChannelPresetManagerViewModel));
            m_ExportedUI.Add(UIPluginId.FactoryGeneralViewModel, typeof(FactoryGeneralViewModel));
            m_ExportedUI.Add(UIPluginId.NKMTDelayViewModel, typeof(NKMTDelayViewModel));
        }
    }
}
