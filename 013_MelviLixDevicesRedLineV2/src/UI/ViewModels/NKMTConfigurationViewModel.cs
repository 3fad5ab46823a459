/*
 * Controller for a device configuration screen that polls ADC channels, drives the display and
 * lists firmware packages for update. The constructor subscribes to privilege events and creates
 * an unstarted 5 s timer. OnInitialize fills the firmware list and selects its last entry.
 * OnActivate and OnDeactivate start and stop the polling timer. FwUpdate sets m_IsUpdating and
 * stops the timer before the update call, and while the flag is set OnActivate does not restart
 * polling. IsAdministrator follows each privilege change, and the rest are commands that write
 * straight to the device view model.
 */
using System;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;

using Caliburn.Micro;
using Microsoft.Win32;

using MelviLix.Devices.BRD28K;
using MelviLix.Devices.BRD28K.UI.ViewModels;

namespace MelviLix.Devices.RedLineV2.UI.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(NKMTConfigurationViewModel))]
    public class NKMTConfigurationViewModel : MelviLix.Devices.BRD28K.UI.ViewModels.Brd28kUIViewModelBase,
        IHandle<Core.Modules.UserPrivileges.UserPrivilagesChangeEvent>
    {
        /// <summary>
        /// Polls the ADC channels every 5 s while the screen is active and no firmware update has
        /// been started.
        /// </summary>
        private System.Timers.Timer m_Timer;
        private BitmapImage m_image;


        bool m_progressBarVisibility;
        double m_progressBarValue;


        /// <summary>
        /// Maps each display name in AvailableFirmwars to the full .fpk path, so FwUpdate can turn
        /// the selected name back into a file.
        /// </summary>
        Dictionary<string, string> availableFullFirmwareFilePath;
        /// <summary>
        /// The current item of this view is the firmware selection that FwUpdate reads.
        /// </summary>
        ICollectionView availableFirmwareViewer;


        /// <summary>
        /// Holds the last requested mode, not the mode read back from the device.
        /// </summary>
        AutoPowerOffMode m_LcdAutoPowerOff;

#region Events
        IEventAggregator m_eventAggregator;
#endregion Events
#region Variables

        /// <summary>
        /// Set by FwUpdate. While it is true, OnActivate leaves the polling timer stopped.
        /// </summary>
        private bool m_IsUpdating;
 #endregion Variables

#region Properties
        public MelviLix.Audio.Components.ViewModels.RemoteComponent<double> Temperature
        {
            get;
            protected set;
        }

        /// <summary>
        /// None leaves the display's auto power-off flag unchanged. Only On and Off write
        /// to the device.
        /// </summary>
        public AutoPowerOffMode LcdAutoPowerOff
        {
            get
            {
                return m_LcdAutoPowerOff;
            }
            set
            {
                // The mode is stored before the switch, so the getter returns None after a None
                // request even though nothing was written.
                m_LcdAutoPowerOff = value;
                switch (value)
                {
                    case AutoPowerOffMode.Off:
                        ViewModel.LCD.IsPowerOffAutomaitc = false;
                        break;

                    case AutoPowerOffMode.On:
                        ViewModel.LCD.IsPowerOffAutomaitc = true;
                        break;
                }
            }
        }

        public BitmapImage Image
        {
            get
            {
                return m_image;
            }
            set
            {
                if (m_image != value)
                {
                    m_image = value;
                    NotifyOfPropertyChange(() => Image);
                }
            }
        }

        public bool ProgressBarVisibility
        {
            get
            {
                return m_progressBarVisibility;
            }
            set
            {
                if (m_progressBarVisibility != value)
                {
                    m_progressBarVisibility = value;
                    NotifyOfPropertyChange(() => ProgressBarVisibility);
                }
            }
        }

        /// <summary>
        /// Firmware names without the .fpk extension, filled once in OnInitialize.
        /// </summary>
        public BindableCollection<string> AvailableFirmwars { get; private set; }

        public double ProgressBarValue 
        {
            get
            {
                return m_progressBarValue;
            }
            set
            {
                if (m_progressBarValue != value)
                {
                    m_progressBarValue = value;
                    NotifyOfPropertyChange(() => ProgressBarValue);
                }
            }
        }

		public bool IsAdministrator { get; private set; }

#endregion Properties

#region Constructor/Initializer
        [ImportingConstructor]
        public NKMTConfigurationViewModel(IEventAggregator aggre)
        {
		
		    m_eventAggregator = aggre;
		    // Subscribing routes UserPrivilagesChangeEvent messages to Handle.
		    m_eventAggregator.Subscribe(this);

			AvailableFirmwars = new BindableCollection<string>();
            // CurrentPosition is -1 on this view until something is selected, which FwUpdate
            // checks before reading CurrentItem.
            availableFirmwareViewer = CollectionViewSource.GetDefaultView(AvailableFirmwars);
            availableFullFirmwareFilePath = new Dictionary<string, string>();

            m_image = new BitmapImage();
            // The timer is created stopped and first runs when OnActivate calls Start.
            m_Timer = new System.Timers.Timer(5000);
            m_Timer.Elapsed += m_Timer_Elapsed;

        }

        public void Handle(Core.Modules.UserPrivileges.UserPrivilagesChangeEvent message)
        {
            // Any privilege other than Administrator clears the flag, and both branches raise a
            // change notification so bindings update either way.
            if (message.Privileges.NewValue == Core.Modules.UserPrivileges.Privileges.Administrator)
            {
                IsAdministrator = true;
                NotifyOfPropertyChange(() => IsAdministrator);
            }
            else
            {
                IsAdministrator = false;
                NotifyOfPropertyChange(() => IsAdministrator);
            }
        }

        /// <summary>
        /// async void, so an exception from a read is caught here, not by the timer. Channels 0 to 6
        /// are read one after another, never in parallel. If a cycle takes more than 5 s, the next
        /// Elapsed can overlap it.
        /// </summary>
        async void m_Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                await ViewModel.ReadAdc(0);
                await ViewModel.ReadAdc(1);
                await ViewModel.ReadAdc(2);
                await ViewModel.ReadAdc(3);
                await ViewModel.ReadAdc(4);
                await ViewModel.ReadAdc(5);
                await ViewModel.ReadAdc(6);
            }
            catch (Exception)
            {
                // A failed read is skipped; the next poll tries again.
            }
        }

        public override uint UIGuid
        {
            get { return 33u; }
        }

        public override string Name
        {
            get { return "Configuration"; }
        }


        protected override void OnInitialize()
        {
            base.OnInitialize();
            // The folder searched is <executable directory>\Firmware\<Model>, so each device model
            // has its own firmware folder.
            string appPath = System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName) ;
            string firmwarePath = appPath+"\\Firmware\\"+ViewModel.Model;
            
            if (Directory.Exists(firmwarePath))
            {
                // The search covers only the top folder. For example, "v2.fpk" becomes the display
                // name "v2".
                string[] availableFirmwares = Directory.GetFiles(firmwarePath,"*.fpk");
                foreach (var firmware in availableFirmwares)
                {
                    string name = Path.GetFileNameWithoutExtension(firmware);
                    AvailableFirmwars.Add(name);
                    availableFullFirmwareFilePath.Add(name, firmware);
                }
                // The default selection is the last file in the order Directory.GetFiles returns,
                // which is not guaranteed to be sorted. An empty folder leaves nothing selected.
                if (AvailableFirmwars.Count > 0)
                    availableFirmwareViewer.MoveCurrentToLast();
            }
			

            // Starting from None means that opening the screen writes nothing to the display's
            // auto power-off flag.
            LcdAutoPowerOff = AutoPowerOffMode.None;
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            // Once a firmware update has started, reactivating the screen does not restart ADC
            // polling.
            if(!m_IsUpdating)
                m_Timer.Start();
        }

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            m_Timer.Stop();
        }
#endregion Constructor/Initializer
#region Commands

        public void LcdOn()
        {
            ViewModel.LCD.IsOn = true;
        }

        public void LcdOff()
        {
            ViewModel.LCD.IsOn = false;
        }

        public void LcdBlink()
        {
            // The ten off/on pairs are written back to back with no delay. The final assignment
            // leaves the display on.
            for (int i = 0; i < 10; i++)
            {
                ViewModel.LCD.IsOn = false;
                ViewModel.LCD.IsOn = true;
            }
            ViewModel.LCD.IsOn = true;
        }

        public void SetName(string name)
        {
            ViewModel.Name = name;
        }

        public void LcdDump()
        {
            SaveFileDialog dlg = new SaveFileDialog();

            dlg.Filter = "Bitmap ( .bbmp )|*.bmp";

            bool? result = dlg.ShowDialog();
            // A null dialog result is treated like OK, so the empty-name check below is what stops
            // a dump without a target file.
            if (result == true || result == null)
            {
                if (!string.IsNullOrEmpty(dlg.FileName))
                {
                    ((BRD28KBaseModel)ViewModel.GetModel()).LcdDumpImg(dlg.FileName);
                }
            }
        }

        public void FwUpdate()
        {
            // Nothing happens without a selection. Otherwise the selected name is looked up in the
            // path map built in OnInitialize.
            if (availableFirmwareViewer.CurrentPosition >= 0)
            {
                var update = availableFullFirmwareFilePath[(string)availableFirmwareViewer.CurrentItem];
                // The flag and the timer stop come before the update call, so no new ADC reads are
                // started while it runs.
                m_IsUpdating = true;
                m_Timer.Stop();
                ViewModel.UpdateSystemFirmware(update);
            }
        }

        #endregion Commands    
    }
}
