/*
 * Holds the log lines that Logger appends and shows them as a document titled Log. It can also
 * write them to a text file the user picks.
 */
using System;
using System.ComponentModel.Composition;
using Caliburn.Micro;
using Core.Framework;
using Core.Framework.Services;
using Microsoft.Win32;
using System.IO;

namespace Core.Modules.Log.ViewModels
{
    [Export(typeof(LogViewModel))]
    public class LogViewModel : Document
    {
        public BindableCollection<string> LogMessages { get; private set; }

        public override string DisplayName { get { return "Log"; } }

        public LogViewModel()
        {
            LogMessages = new BindableCollection<string>();
        }

        public void SaveLogAs()
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.FileName = "Log";
            dialog.DefaultExt = "txt";
            dialog.Filter = "Portable Preset PELRITO ( txt )|*txt";
            bool? result = dialog.ShowDialog();
            // ShowDialog yields true, false or null, and only an explicit false (cancel) skips the
            // write. WriteAllLines replaces any existing file with one line per message.
            if (result != false)
            {
                if (!String.IsNullOrEmpty(dialog.FileName)) File.WriteAllLines(dialog.FileName, LogMessages);
            }
        }
    }
}
