/*
 * Documents are Caliburn screens that also expose a command for closing them.
 */
using System.Windows.Input;
using Caliburn.Micro;

namespace Core.Framework
{
    public interface IDocument : IScreen
    {
        ICommand CloseCommand { get; }
        
    }  
}
