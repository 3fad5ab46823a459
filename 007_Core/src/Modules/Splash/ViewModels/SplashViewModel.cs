/*
 * A Caliburn screen that serves as the splash view model. It holds no state of its own and relies
 * on the Screen base class for its lifecycle.
 */
using System.ComponentModel.Composition;
using Caliburn.Micro;
using Core.Framework;
using Core.Framework.Services;
using Core.Framework.Services.Events;
using Core.Modules.Log;
using Core.Framework.Plugins;
using Core.Modules.Log.ViewModels;
using System.Xml.Serialization;
using System.Windows;
using Core.Modules.UserPrivileges;
using Core.Properties;

namespace Core.Modules.Splash.ViewModels
{
    public class SplashViewModel : Screen
    {

        public SplashViewModel()
        {
            
        }
    }
}
