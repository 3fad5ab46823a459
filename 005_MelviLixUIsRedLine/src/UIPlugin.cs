/*
 * Exported through MEF as an IUIPlugin; Initialize registers the input view model type under key
 * 12 in m_ExportedUI.
 */
using System.ComponentModel.Composition;
using Core.Framework.Plugins;
using System.Windows;

namespace MelviLix.UIs.RedLine
{
    [Export(typeof(IUIPlugin))]
    public class UIPlugin : UIPluginBase
    {  
        public override void Initialize()
        {
            m_ExportedUI.Add(12, typeof(MelviLix.UIs.RedLine.Krm33.ViewModels.InputViewModel));                      
        }
    }
}
