using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Caliburn.Micro;
using Core.Framework.Menus;
using Core.Framework.Plugins;
using Core.Framework.Results;
using MelviLix.SpeakerDeck.ViewModels;

namespace MelviLix.SpeakerDeck
{
    /// <summary>
    /// Adds View › Workspace and opens the workspace document as soon as the plugin loads.
    /// </summary>
    [Export(typeof(IModule))]
    public class Module : ModuleBase
    {
        public override void Initialize()
        {
            MainMenu.All.First(x => x.Name == MainMenus.View)
                .Add(new MenuItem("Workspace", OpenWorkspace));
            Shell.OpenDocument(IoC.Get<SpeakersDeckViewModel>());
        }

        IEnumerable<IResult> OpenWorkspace()
        {
            yield return Show.Document<SpeakersDeckViewModel>();
        }
    }
}
