/*
 * Hosts the imported ISetting pages in one screen conductor and activates each of them once the
 * view loads. Save and Apply call Save on every page in Items; Save and Cancel also close the
 * window.
 */
using System.ComponentModel.Composition;
using System.Linq;
using Caliburn.Micro;
using System.Collections.Generic;
using Core.Framework;
using Core.Framework.Services.Settings;




namespace Melvilix.Settings.ViewModels
{
    [Export(typeof(SettingsViewModel))]
    class SettingsViewModel : Conductor<ISetting>.Collection.OneActive
    {
        [ImportMany]
        private IEnumerable<ISetting> m_settings;





        public override string DisplayName
        {
            // The getter ignores the base value, so assigning DisplayName never changes the title
            // shown.
            get { return "Settings"; }
            set
            {
                base.DisplayName = value;
            }
        }


        public SettingsViewModel()
        {
            
        }


        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            // Activating a page adds it to Items, which Save and Apply later walk. With OneActive,
            // each activation replaces the previous active page.
            foreach (var setting in m_settings)
                ActivateItem(setting);

            // The page flagged IsDefault is activated again so that it ends up shown; if none is
            // flagged, the last page activated above stays active.
            var defaultSetting = m_settings.FirstOrDefault(x => x.IsDefault);
            if (defaultSetting != null)
                ActivateItem(defaultSetting);
        }


        protected override void OnActivate()
        {
            base.OnActivate();
        }




        public void Add(ISetting setting)
        {
            if (!this.Items.Contains(setting))
            {
            }
        }





        public void Save()
        {
            foreach (var setting in this.Items)
            {
                setting.Save();
            }
            TryClose();
        }



        public void Cancel()
        {
            TryClose();
        }



        /// <summary>
        /// Saves like Save but leaves the window open.
        /// </summary>
        public void Apply()
        {
            foreach (var setting in this.Items)
            {
                setting.Save();
            }
        }
    }
}
