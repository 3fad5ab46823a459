/*
 * Registers the network browser with the host shell through MEF. On initialization it resolves the
 * browser view model, adds a Network Browser item under the View menu, puts its discovery
 * instrument on the shell, sets a status message and shows the tool.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Core.Framework;
using Core.Framework.Menus;
using MelviLix.NetworkBrowser.ViewModels;
using MelviLix.NetworkBrowser.Views;
using Core.Framework.Services;
using Core.Framework.Plugins;
using Caliburn.Micro;
using Core.Framework.Instruments;
using Core.Framework.Results;
using Core.Framework.Services.Connection;

namespace MelviLix.NetworkBrowser
{
    [Export(typeof(IModule))]
    public class Module : ModuleBase
    {
        public override void Initialize()
        {
            var viewModel = IoC.Get<NetworkBrowserViewModel>();
            // First throws if no menu named MainMenus.View exists, so this module depends on that
            // menu being registered earlier.
            MainMenu.All.First(x => x.Name == MainMenus.View)
                .Add(new MenuItem("Network Browser", OpenNetworkBrowser)
                );
            Shell.Instruments.Add(viewModel.DiscoveryInstrument);
            Shell.StatusBar.Message = "Network Browser Loaded";
            Shell.ShowTool(viewModel);
        }
        /// <summary>
        /// Runs when the menu item is chosen and yields one result asking the shell to show the
        /// browser tool.
        /// </summary>
        IEnumerable<IResult> OpenNetworkBrowser()
        {
            yield return Show.Tool<NetworkBrowserViewModel>();
        }
    }
}
