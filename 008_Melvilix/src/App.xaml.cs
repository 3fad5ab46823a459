/*
 * WPF application class whose startup only runs the base startup.
 */
using Core.Framework;
using System.Windows;

namespace Melvilix
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            
        }
    }
}
