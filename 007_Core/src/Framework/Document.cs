using System.Windows.Input;
using Caliburn.Micro;

namespace Core.Framework
{
    /// <summary>
    /// Base for the screens the shell shows as documents; closing one asks its conductor to close
    /// it through TryClose.
    /// </summary>
    public abstract class Document : Screen, IDocument
    {
        private ICommand _closeCommand;

        public ICommand CloseCommand
        {
            get { return _closeCommand ?? (_closeCommand = new RelayCommand(p => TryClose(), p => true)); }
        }
    }
}
