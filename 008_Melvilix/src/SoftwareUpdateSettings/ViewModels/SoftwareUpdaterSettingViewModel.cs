/*
 * Settings page for software updates, exported both as itself and as an ISetting so the settings
 * screen imports it with the other pages. On construction it builds an update checker from the
 * stored update URL, loads the automatic-update flag and starts a check at once if that flag is
 * set. Save persists only the flag. A manual check disables its command until the checker reports
 * a found update.
 */
using AutoUpdater;
using Caliburn.Micro;
using Core.Framework;
using Core.Framework.Services.Settings;
using System;
using System.ComponentModel.Composition;



namespace Melvilix.SoftwareUpdateSettings.ViewModels
{
    [Export(typeof(SoftwareUpdaterSettingViewModel))]
    [Export(typeof(ISetting))]

    class SoftwareUpdaterSettingViewModel : SettingViewModelBase
    {

        const string UPDATE_URL = @"https://updates.example/soft_updater/Version.xml";

		const string DEBUG_REMOTE_URL = @"https://updates-debug.example/UpdateNew2/Version.xml";


        public override string DisplayName
        {
            get
            {
                return "Software Updater Settings";
            }

            // The setter discards every value, so the page title stays fixed.
            set
            {
            }
        }


        private bool m_isAutomaticUpdate;
        private AutoUpdater.UpdateChecker m_updateChecker;


        public bool IsAutomaticUpdate
        {
            get { return m_isAutomaticUpdate; }
            set
            {
                // Change notification is raised only when the value actually changes.
                if(m_isAutomaticUpdate != value)
                { 
                    m_isAutomaticUpdate = value;
                    NotifyOfPropertyChange(() => IsAutomaticUpdate);
                    
                }
            }
        }


        public SoftwareUpdaterSettingViewModel()
        {
            CanCheckUpdate = true;


            // The checker's URL is read from the user-scoped UpdateUrl setting.
            m_updateChecker = new AutoUpdater.UpdateChecker(Properties.Settings.Default.UpdateUrl);


            m_updateChecker.UpdateFounded += updateChecker_UpdateFounded;

            IsAutomaticUpdate = Properties.Settings.Default.AutoUpdateEnable;
            // The startup check passes false, while the manual check passes true.
            if (IsAutomaticUpdate)
                m_updateChecker.CheckUpdate(false);
        }

        void updateChecker_UpdateFounded(object sender, AutoUpdater.UpdateChecker.VersionStateEventArgs e)
        {
            // After CheckUpdate, this handler is the only code that enables the check command
            // again.
            CanCheckUpdate = true;
            NotifyOfPropertyChange(() => CanCheckUpdate);
        }




        /// <summary>
        /// Writes the setting to the user config file, so the next start follows it.
        /// </summary>
        public override void Save()
        {
            Properties.Settings.Default.AutoUpdateEnable = this.IsAutomaticUpdate;
            Properties.Settings.Default.Save();
        }


        public void CheckUpdate()
        {
            // Disabling the command before the check starts stops the button from starting a
            // second check while this one runs.
            CanCheckUpdate = false;
            NotifyOfPropertyChange(() => CanCheckUpdate);
            m_updateChecker.CheckUpdate(true);
        }





        /// <summary>
        /// Caliburn uses this as the guard for CheckUpdate; because the setter is private and
        /// automatic, each change is announced by hand after assignment.
        /// </summary>
        public bool CanCheckUpdate { get; private set; }



    }
}
