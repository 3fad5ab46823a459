/*
 * Exported as the instrument bar. It is itself a bindable collection of instruments, so the items
 * live in the inherited collection.
 */
using Caliburn.Micro;
using Core.Framework.Instruments;
using System.ComponentModel.Composition;

namespace Core.Modules.Shell.ViewModels
{
    [Export(typeof(IInstrumentBar))]
    public class MainToolBarViewModel : BindableCollection<IInstrument>, IInstrumentBar
    {
        public MainToolBarViewModel()
        {
        }

        public void Add(IInstrumentBar instruemt)
        {
        }
    }
}
