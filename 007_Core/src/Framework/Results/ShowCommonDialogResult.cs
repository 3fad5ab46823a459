/*
 * Shows a Win32 common dialog modally as a Caliburn.Micro coroutine step and reports whether the
 * user confirmed it.
 */
using Caliburn.Micro;
using Microsoft.Win32;
using System;

namespace Core.Framework.Results
{
    public class ShowCommonDialogResult : IResult
    {
        private readonly CommonDialog _commonDialog;

        public event EventHandler<ResultCompletionEventArgs> Completed;

        public ShowCommonDialogResult(CommonDialog commonDialog)
        {
            _commonDialog = commonDialog;
        }

        public void Execute(ActionExecutionContext context)
        { 
            bool result;
            
            // ShowDialog returns a nullable bool, so both false and null count as cancelled.
            result = _commonDialog.ShowDialog() == true;
            
            Completed(this, new ResultCompletionEventArgs { WasCancelled = !result });
        }
    }
}
