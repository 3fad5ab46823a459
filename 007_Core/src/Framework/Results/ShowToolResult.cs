/*
 * Coroutine step that opens a tool pane through the shell and completes only when that tool is
 * later deactivated. Optional setup callbacks run before the pane is shown, and a shutdown
 * callback runs on deactivation.
 */
using Caliburn.Micro;
using Core.Framework.Services;
using System.ComponentModel.Composition;
using System;

namespace Core.Framework.Results
{
    public class ShowToolResult<TTool> : OpenResultBase<TTool> where TTool : ITool
    {
        /// <summary>
        /// By default the tool is resolved from the IoC container when Execute runs; the second
        /// constructor replaces this with a fixed instance.
        /// </summary>
        private readonly Func<TTool> _toolLocator = () => IoC.Get<TTool>();

        [Import]
        private IShell _shell;

  

        public ShowToolResult()
        {

        }

        public ShowToolResult(TTool tool)
        {
            _toolLocator = () => tool;
        }

        public override void Execute(ActionExecutionContext context)
        {
            var tool = _toolLocator();
            

            if (_setData != null)
                _setData(tool);

            if (_onConfigure != null)
                _onConfigure(tool);

            // Declared before it is assigned so the handler can unsubscribe itself, which makes
            // completion fire only once.
            EventHandler<DeactivationEventArgs> onDeactivated = null;
            onDeactivated =
              (s, e) =>
              {
                  tool.Deactivated -= onDeactivated;

                  if (_onShutDown != null)
                      _onShutDown(tool);

                  OnCompleted(null);
              };
            tool.Deactivated += onDeactivated;

            _shell.ShowTool(tool);

        }
    }
}
