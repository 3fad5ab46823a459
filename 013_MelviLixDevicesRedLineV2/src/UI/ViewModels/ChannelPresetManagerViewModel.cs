/*
 * Lists the factory preset files (*.kafk) found in a Presets\Factory folder beside the entry
 * assembly and writes them to the device. Each preset is also read back by index. OnInitialize
 * loads every file and keeps a header view model per preset, mapped to its full FactoryPresetInfo.
 * The headers are shown sorted by Id. Merge writes the selected preset to the device model under
 * its header Id. MergeAll hands every cached preset to the parent KMTMKIViewModel in one group
 * write. IsAdministrator starts from the current user's privilege and follows privilege-change
 * events from the event aggregator.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using Caliburn.Micro;
using MelviLix.Devices.BRD28K;
using MelviLix.Devices.BRD28K.Presets;
using MelviLix.Devices.BRD28K.UI.ViewModels;
using MelviLix.Devices.RedLineV2.ViewModels;
using Core.Framework;
using Core.Framework.Services.Device;
using Core.Framework.Utility;
using Core.Modules.UserPrivileges;




namespace MelviLix.Devices.RedLineV2.UI.ViewModels
{
    [Export(typeof (ChannelPresetManagerViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ChannelPresetManagerViewModel : Brd28kUIViewModelBase, IHandle<UserPrivilagesChangeEvent>
    {
        #region Ctors

        [ImportingConstructor]
        public ChannelPresetManagerViewModel(IEventAggregator aggre)
        {
            m_eventAggregator = aggre;
            // Subscribing here lets Handle receive UserPrivilagesChangeEvent for this instance's
            // lifetime.
            m_eventAggregator.Subscribe(this);

            m_PresetsCache = new Dictionary<PresetFactoryHeaderViewModel, FactoryPresetInfo>();

            // This is the initial value only, and no change notification is raised. Later changes
            // arrive through Handle.
            if (User.Privilege == Privileges.Administrator) IsAdministrator = true;
        }

        #endregion

        #region IGenericStateViewModel Members

        public override uint UIGuid
        {
            get { return 36; }
        }

        public override string Name
        {
            get { return "Channel Preset Manager"; }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            var presetPath = string.Format("{0}\\Presets\\Factory",
                Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));

            // If the folder is missing, OnPcPresets and m_PcPresetViewer stay null. Merge checks
            // for that.
            if (Directory.Exists(presetPath))
            {
                var files = Directory.GetFiles(presetPath, "*.kafk");

                var listx = new List<PresetFactoryHeaderViewModel>();

                foreach (var file in files)
                {
                    var loadedPreset = FactoryPresetProvider.Load(file);
                    var presetViewModel = new PresetFactoryHeaderViewModel(loadedPreset.Header);
                    listx.Add(presetViewModel);
                    // The key is the header view model instance itself. Merge looks up the presets
                    // through the same instances that OnPcPresets holds.
                    m_PresetsCache.Add(presetViewModel, loadedPreset);
                }

                OnPcPresets = new BindableCollection<PresetFactoryHeaderViewModel>(listx.OrderBy(x => x.Id));
                // The default view tracks the current selection, which Merge reads.
                m_PcPresetViewer = CollectionViewSource.GetDefaultView(OnPcPresets);
            }
        }

        #endregion

        #region Catched PC Presets

        private Dictionary<PresetFactoryHeaderViewModel, FactoryPresetInfo> m_PresetsCache;
        private ICollectionView m_PcPresetViewer;

        #endregion

        #region Merge

        public void Merge()
        {
            // CurrentPosition is -1 when nothing is selected, so nothing is written in that case.
            if (m_PcPresetViewer != null && m_PcPresetViewer.CurrentPosition >= 0)
            {
                var p = m_PcPresetViewer.CurrentItem as PresetFactoryHeaderViewModel;
                var presetCache = m_PresetsCache[p];
                (ViewModel.GetModel() as Brd28kFactoryPresettableBaseModel).WriteFactoryPreset(p.Id, presetCache);
            }
        }

        public void MergeAll()
        {
            // The list follows the dictionary's enumeration order, not the Id sort of OnPcPresets.
            // An empty cache sends an empty list.
            var list = new List<FactoryPresetInfo>();

            foreach (var x in m_PresetsCache)
            {
                FactoryPresetInfo preset = x.Value;



                list.Add(preset);
            }

            (ViewModel as KMTMKIViewModel).WriteFactoryPresetsGroup(list);
        }

        #endregion


        public void Delete()
        {
        }

        #region Binary Export

        public void BinaryExport()
        {
            // The selection's position in AvailableFactoryPresets is used as the preset index. For
            // example, if the third entry is selected, the position is 2 and ReadFactoryPreset(2)
            // is called.
            var presetViewer = CollectionViewSource.GetDefaultView((ViewModel as KMTMKIViewModel).AvailableFactoryPresets);

            if (presetViewer.CurrentPosition >= 0)
            {
                (ViewModel.GetModel() as Brd28kFactoryPresettableBaseModel).ReadFactoryPreset(presetViewer.CurrentPosition);
            }
        }

        public void BinaryExportAll()
        {
            // Reads each preset index from 0 to Count - 1 in turn.
            for(var i=0; i < (ViewModel as KMTMKIViewModel).AvailableFactoryPresets.Count;i++)
            {
                (ViewModel.GetModel() as Brd28kFactoryPresettableBaseModel).ReadFactoryPreset(i);
            }
        }

        #endregion

        #region User Privilages

        public bool IsAdministrator { get; private set; }

        public void Handle(UserPrivilagesChangeEvent message)
        {
            // Any privilege other than Administrator clears the flag. Both branches notify, so
            // bindings refresh either way.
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

        #endregion

        public BindableCollection<PresetFactoryHeaderViewModel> OnPcPresets { get; set; }

        #region Helpers

        private IEventAggregator m_eventAggregator;

        #endregion
    }
}
