/*
 * Registers as an exported module. Initialize resolves the models tool, adds an AvailableModels
 * entry under the View menu, posts a status message and shows the tool at once. Picking the menu
 * entry runs a one-step coroutine that shows the tool again.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Core.Framework.Plugins;
using Core.Framework.Services;
using Caliburn.Micro;
using Core.Framework.Services.Events;
using Core.Framework.Menus;
using Core.Framework.Results;
using MelviLix.Models.ViewModels;

namespace MelviLix.Models.NetworkBrowser
{
    [Export(typeof(IModule))]
    public class Module : ModuleBase
    {
        public override void Initialize()
        {



            ModelsViewModel networkBrowserViewModel = IoC.Get<ModelsViewModel>();

            // First throws if no top-level menu is named View.
            MainMenu.All.First(x => x.Name == "View").Add(new MenuItemBase[]
            {
                new MenuItem("AvailableModels", OpenNetworkBrowser)
                
            });


            Shell.StatusBar.Message = "Available Models Loaded";

            Shell.ShowTool(networkBrowserViewModel);
        }

        private IEnumerable<IResult> OpenNetworkBrowser()
        {
            yield return Show.Tool<ModelsViewModel>();
        }


    }
}
