using Caliburn.Micro;
using Core.Framework.Instruments;
using Core.Framework.Menus;

namespace Core.Framework.Services
{
    /// <summary>
    /// The main window as the modules see it: its menu, status bar and instruments, the tool
    /// panes and the open documents.
    /// </summary>
    public interface IShell : IMenagedShell
    {
        IScreen ActiveItem { get; }
        IMenu MainMenu { get; }
        IStatusBar StatusBar { get; }
        IInstrumentBar Instruments { get; }

        void ShowTool(ITool model);
        void OpenDocument(IDocument model);
        void CloseDocument(IDocument document);
        void ActivateDocument(IDocument document);
        void Close();

        IObservableCollection<IScreen> GetDocuments();
    }
}
