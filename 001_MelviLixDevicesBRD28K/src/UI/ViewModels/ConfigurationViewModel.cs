namespace MelviLix.Devices.BRD28K.UI.ViewModels
{
    using Caliburn.Micro;
    using Core.Modules.UserPrivileges;
    using Microsoft.Win32;
    using System;
    using System.IO;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using System.Linq;
    using System.Timers;
    using System.Windows.Data;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using Timer = System.Timers.Timer;

#if BRD28K_SECOND_COPY
    public enum AutoPowerOffMode
    {
        None = 0,
        Off,
        On
    }
#endif

    /// <summary>
    /// NonShared gives every import its own instance, each with its own timer, firmware list and
    /// selection.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(ConfigurationViewModel))]
    public class ConfigurationViewModel : Brd28kUIViewModelBase, IHandle<UserPrivilagesChangeEvent>
    {
        #region private field

        DispatcherTimer m_Timer;
        BitmapImage m_image;
        bool m_progressBarVisibility;
        double m_progressBarValue;
        private Dictionary<string, string> availableFullFirmwareFilePath;
        private ICollectionView availableFirmwareViewer;
        private AutoPowerOffMode m_LcdAutoPowerOff;
        private IEventAggregator m_eventAggregator;
        private bool m_IsUpdating;
        private BindableCollection<string> availableFirmwars;
        private bool isAdministrator;

        #endregion

        #region property
        public AutoPowerOffMode LcdAutoPowerOff
        {
            get
            {
                return m_LcdAutoPowerOff;
            }
            set
            {
                m_LcdAutoPowerOff = value;
                // Only Off and On write to the device; None just records the mode.
                switch(value)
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

        public BindableCollection<string> AvailableFirmwars
        {
            get { return availableFirmwars; }
            private set { availableFirmwars = value; }
        }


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


        public bool IsAdministrator
        {
            get { return isAdministrator; }
            private set { isAdministrator = value; }
        }





        #endregion

        [ImportingConstructor]
        public ConfigurationViewModel(IEventAggregator aggre)
        {
            m_eventAggregator = aggre;
            // Subscribing routes privilege changes to Handle.
            m_eventAggregator.Subscribe(this);
            AvailableFirmwars = new BindableCollection<string>();
            // The default view tracks the current item, and FwUpdate reads the chosen firmware
            // from this view rather than from a property.
            availableFirmwareViewer = CollectionViewSource.GetDefaultView(this.AvailableFirmwars);
            availableFullFirmwareFilePath = new Dictionary<string, string>();
            m_image = new BitmapImage();
            m_Timer = new DispatcherTimer();
            m_Timer.Interval = new TimeSpan(0, 0, 5);
            m_Timer.Tick += m_Timer_Tick;
        }

        /// <summary>
        /// Every five seconds, reads channels 1 to 6 one after another. As an async void handler,
        /// an exception from a read goes to the dispatcher rather than to a caller.
        /// </summary>
        private async void m_Timer_Tick(object sender, EventArgs e)
        {
            await ViewModel.ReadAdc(1);
            await ViewModel.ReadAdc(2);
            await ViewModel.ReadAdc(3);
            await ViewModel.ReadAdc(4);
            await ViewModel.ReadAdc(5);
            await ViewModel.ReadAdc(6);

        }

        /// <summary>
        /// Any privilege other than Administrator clears the flag, and the view is notified in both
        /// cases.
        /// </summary>
        public void Handle(UserPrivilagesChangeEvent message)
        {
            if (message.Privileges.NewValue == Privileges.Administrator)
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

        private async void m_Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            await ViewModel.ReadAdc(1);
            await ViewModel.ReadAdc(2);
            await ViewModel.ReadAdc(3);
            await ViewModel.ReadAdc(4);
            await ViewModel.ReadAdc(5);
            await ViewModel.ReadAdc(6);
        }

        #region implement IScreen
        private const uint Guid = 41;
        public override uint UIGuid
        {
            get { return Guid; }
        }

        public override string Name
        {
            get { return "Configuration"; }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // Firmware packages are looked up in a folder named after the model under a Firmware
            // folder beside the running program, such as Firmware\X next to the executable for
            // model X.
            string parentPath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            string filepath = parentPath + "\\Firmware\\" + ViewModel.Model;
            if (Directory.Exists(filepath))
            {
                string[] availableFiles = Directory.GetFiles(filepath, "*.fpk");

                foreach (string aFullFile in availableFiles)
                {
                    string fwname = Path.GetFileNameWithoutExtension(aFullFile);
                    this.AvailableFirmwars.Add(fwname);
                    availableFullFirmwareFilePath.Add(fwname, aFullFile);
                }

                // Preselects the last file in the order Directory.GetFiles returned them, so
                // FwUpdate has a selection without the user choosing one.
                if (AvailableFirmwars.Count > 0)
                    availableFirmwareViewer.MoveCurrentToLast();
            }

            // With None the setter matches no case, so opening the screen leaves the device's auto
            // power-off setting as it is.
            LcdAutoPowerOff = AutoPowerOffMode.None;
        }


        protected override void OnActivate()
        {
            base.OnActivate();
            if (!m_IsUpdating)
            {
                // Polling starts only when the device reports both temperatures and protections.
                if (ViewModel.Temperatures.Count() > 0 && ViewModel.Protections.Count() > 0)
                    m_Timer.Start();
            }

        }

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            // Polling stops whenever the screen is left, whether or not it is being closed.
            m_Timer.Stop();
        }
        #endregion

        #region public method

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

            // Turns the display off and on ten times in a row and always leaves it on.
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

        public async void LcdDump()
        {

            var saveFileDiaglog = new SaveFileDialog();
            saveFileDiaglog.Filter = "Bitmap ( .bbmp )|*.bmp";
            var result = saveFileDiaglog.ShowDialog();

            // A cancelled dialog returns false and nothing is written. An empty file name is also
            // skipped below.
            if (result == false)
            {
                return;
            }
            if (!String.IsNullOrEmpty(saveFileDiaglog.FileName))
            {
                await ((BRD28KBaseModel)ViewModel.GetModel()).LcdDumpImg(saveFileDiaglog.FileName);
            }
        }

        public void FwUpdate()
        {
            // CurrentPosition is -1 when nothing is selected, which includes the case where the
            // folder was missing or held no .fpk files.
            if (availableFirmwareViewer.CurrentPosition < 0)
                return;

            // The displayed name is the lookup key; each name was added together with its full
            // path in OnInitialize.
            string firmwareFile = availableFullFirmwareFilePath[(string)availableFirmwareViewer.CurrentItem];
            ViewModel.UpdateSystemFirmware(firmwareFile);
            // OnActivate checks this flag, so once an update has been started here, returning to
            // the screen does not restart polling.
            m_IsUpdating = true;
            m_Timer.Stop();
        }




        #endregion
    }
}
