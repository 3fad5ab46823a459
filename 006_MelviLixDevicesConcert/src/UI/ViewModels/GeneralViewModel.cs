/*
 * The view model for the General panel. When it initializes, it decides which of the two FIR
 * upload actions are available from the concrete device model type. SelectFIR1 and SelectFIR2 each
 * open a file dialog for a .csv file and await UploadFIRCoroutine on the device with different
 * fixed arguments. They report success or failure in a message box, judged by comparing the result
 * with KarbusProtocolManager.KARBUS_ERROR.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Diagnostics;
using Microsoft.Win32;

using Caliburn.Micro;
using System.ComponentModel.Composition;
using Core.Framework;
using Core.Framework.Utility;
using MelviLix.Devices.Concert;
using MelviLix.Protocols.Zalsara;
using MelviLix.Devices.BRD28K;

namespace MelviLix.Devices.Concert.UI.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(GeneralViewModel))]
    public class GeneralViewModel: ConcertUIViewModelBase
    {
        /// <summary>
        /// These defaults pre-fill both open-file dialogs.
        /// </summary>
        private const string DEFAULT_EXTENSION = ".csv";
        private const string DEFAULT_FILENAME = "fir";

        /// <summary>
        /// The setters are private and raise no notification themselves, so OnInitialize announces
        /// both values explicitly.
        /// </summary>
        public bool IsFIR1Available { get; private set; }
        public bool IsFIR2Available { get; private set; }

        public GeneralViewModel()
        {
            // This stays false for every model except KH5Model, because the else branch in
            // OnInitialize sets only IsFIR1Available.
            IsFIR2Available = false;
        }

        public override uint UIGuid
        {
            get { return 0x27; }
        }
        public override string Name 
        { 
            get { return "General"; }
        }

        /// <summary>
        /// The base initialization runs first, so ViewModel is in place before its model is
        /// inspected.
        /// </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();

            // The checks run in order: KH5Model enables both options, KS5Model disables both, and
            // any other model enables only FIR1.
            if (ViewModel.GetModel() is KH5Model)
            {
                IsFIR1Available = true;
                IsFIR2Available = true;
            }
            else if (ViewModel.GetModel() is KS5Model)
            {
                IsFIR1Available = false;
                IsFIR2Available = false;
            }
            else
            {
                IsFIR1Available = true;
            }
            
            // Without these calls, bindings would keep the values read before initialization.
            NotifyOfPropertyChange(() => IsFIR1Available);
            NotifyOfPropertyChange(() => IsFIR2Available);
        }

        public async void SelectFIR1()
        {
            var dlg = new OpenFileDialog();
            
            dlg.FileName = DEFAULT_FILENAME; // Default file name
            dlg.DefaultExt = DEFAULT_EXTENSION; // Default file extension
            dlg.Filter = "FIR Filter (.csv)|*.csv"; // Filter files by extension

            // ShowDialog returns a nullable bool, and only an explicit true, not false or null,
            // continues.
            bool? result = dlg.ShowDialog();

            // Process open file dialog box results 
            if (result == true)
            {
                if (!string.IsNullOrEmpty(dlg.FileName))
                {
                    // The model is cast directly to ConcertBaseModel. The upload arguments are 0,
                    // 0, 9, where SelectFIR2 uses 1, 0, 8.
                    SetParameterCompletedEventArgs setRes = await ((ConcertBaseModel)ViewModel.GetModel()).UploadFIRCoroutine(dlg.FileName, 0, 0, 9);

                    // Any result other than KARBUS_ERROR is reported as success.
                    if (setRes.Result != KarbusProtocolManager.KARBUS_ERROR)
                    {
                        MessageBox.Show("FIR uploaded correctly", "K-framework", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else
                    {
                        MessageBox.Show("Error uploading FIR", "K-framework", MessageBoxButton.OK, MessageBoxImage.Stop);
                    }
                }
            }
        }

        public async void SelectFIR2()
        {
            var dlg = new OpenFileDialog();

            dlg.FileName = DEFAULT_FILENAME; // Default file name
            dlg.DefaultExt = DEFAULT_EXTENSION; // Default file extension
            dlg.Filter = "FIR Filter (.csv)|*.csv"; // Filter files by extension

            bool? result = dlg.ShowDialog();

            // Process open file dialog box results 
            if (result == true)
            {
                if (!string.IsNullOrEmpty(dlg.FileName))
                {
                    // This is the same flow as SelectFIR1, differing only in these three
                    // arguments.
                    SetParameterCompletedEventArgs setRes = await ((ConcertBaseModel)ViewModel.GetModel()).UploadFIRCoroutine(dlg.FileName, 1, 0, 8);

                    if (setRes.Result != KarbusProtocolManager.KARBUS_ERROR)
                    {
                        MessageBox.Show("FIR uploaded correctly", "K-framework", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else
                    {
                        MessageBox.Show("Error uploading FIR", "K-framework", MessageBoxButton.OK, MessageBoxImage.Stop);
                    }
                }
            }
        }
    }
}
