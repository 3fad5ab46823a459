/*
 * Exported as the application's status bar. It holds one message string and raises a property
 * change on each set, so bound views refresh.
 */
using Caliburn.Micro;
using Core.Framework.Services;
using System.ComponentModel.Composition;


namespace Core.Modules.StatusBar
{
    [Export(typeof(Framework.Services.IStatusBar))]
    public class StatusBarViewModel : PropertyChangedBase, Framework.Services.IStatusBar
    {
       

        private string _message;

        public string Message
        {
            get { return _message; }
            set { _message = value; NotifyOfPropertyChange(() => Message); }
        }
        public StatusBarViewModel()
        {
           
        }

      
    }
}
