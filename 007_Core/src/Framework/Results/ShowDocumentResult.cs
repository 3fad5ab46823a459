using System.ComponentModel.Composition;
using Caliburn.Micro;
using Core.Framework.Services;

namespace Core.Framework.Results
{
    /// <summary>
    /// Opens the document the IoC container gives for TDocument in the shell and completes at
    /// once.
    /// </summary>
    public class ShowDocumentResult<TDocument> : OpenResultBase<TDocument> where TDocument : IDocument
    {
        [Import]
        private IShell _shell;

        public override void Execute(ActionExecutionContext context)
        {
            var document = IoC.Get<TDocument>();

            if (_setData != null)
                _setData(document);

            if (_onConfigure != null)
                _onConfigure(document);

            _shell.OpenDocument(document);
            OnCompleted(null);
        }
    }
}
