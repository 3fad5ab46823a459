/*
 * Drives the preset screen: loading, saving, exporting, importing and erasing presets held on the
 * device, plus a raw binary import shown to Root users only. The device's preset list is wrapped
 * in a collection view, and its current position is the preset index passed to the device. Every
 * change of that position re-raises the Can guard properties so the buttons re-check their state.
 * Saving goes through a separate slot list of 8 to 32: SaveUserClick preselects a slot and a name,
 * then SaveUserPreset confirms any overwrite and writes. OnInitialize must run before TryClose,
 * since it creates the view that TryClose unsubscribes from.
 */
using Core;
using Core.Framework;
using Core.Framework.Services.UI;
using Core.Modules.UserPrivileges;
using MelviLix.Devices.BRD28K.Audio.Components.Models;
using MelviLix.Devices.BRD28K.Audio.Components.ViewModels;
using MelviLix.Devices.BRD28K.Presets;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace MelviLix.Devices.RedLineV2.UI.ViewModels
{
    [Export(typeof(PresetsViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    class PresetsViewModel : PelritoUIViewModelBase
    {
        private const int PRESET_MAX_NUMBER = 32;
        private const string DEFAULT_PRESET_EXTENSION = ".kmtp";
        private const string DEFAULT_PRESET_FILENAME = "preset";
        private ICollectionView m_viewUserPreset;
        private ICollectionView m_viewUserSlots;
        private string m_userPresetName;
        /// <summary>
        /// User-writable slot numbers 8 through 32, which is 25 entries. Positions 0 to 7 are left
        /// out, matching the "&gt; 7" checks in the guards.
        /// </summary>
        public List<int> UserSlots { get; set; }
        /// <summary>
        /// Starts hidden and is changed only by the privilege event.
        /// </summary>
        public bool BinaryImportVisibility { private set; get; }
        public PresetsViewModel()
        {
            UserSlots = new List<int>(new[] { 8, 9, 10, 11, 12, 13, 14, 15,
                                              16, 17, 18, 19, 20, 21, 22, 23, 
                                              24, 25, 26, 27, 28, 29, 30, 31, 32 });

            // Default view over UserSlots. Its current position indexes into UserSlots to give the
            // slot number that is saved to.
            m_viewUserSlots = CollectionViewSource.GetDefaultView(UserSlots);
            BinaryImportVisibility = false;

            // The screen follows privilege changes made after construction; binary import stays
            // hidden until the first event arrives.
            User.PrivilegeChanged += User_PrivilegeChanged;

        }

        protected virtual void User_PrivilegeChanged(object sender, UserPrivilegeChangedEventArgs e)
        {
            // Binary import is visible only while the new privilege is Root.
            this.BinaryImportVisibility = e.NewValue == Privileges.Root;
            // Raised explicitly because the auto-property setter does not notify.
            NotifyOfPropertyChange(() => BinaryImportVisibility);
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // Created after base initialization, once SetManageableViewModel has supplied the
            // model, since it wraps the device's preset list.
            m_viewUserPreset = CollectionViewSource.GetDefaultView(ViewModel.Presets);
            m_viewUserPreset.CurrentChanged += m_viewUserPreset_CurrentChanged;
        }

        public override void TryClose()
        {
            // Detaches the handler added in OnInitialize, so the shared default view of the preset
            // list no longer calls into a closed screen.
            m_viewUserPreset.CurrentChanged -= m_viewUserPreset_CurrentChanged;
            base.TryClose();
        }
        public override bool SetManageableViewModel(object model)
        {
            if (base.SetManageableViewModel(model))
            {
                if (ViewModel != null)
                    this.DisplayName = String.Concat("Preset : ", ViewModel.ID, "-", ViewModel.Name);
                return true;
            }
            else
                return false;
        }

        void m_viewUserPreset_CurrentChanged(object sender, EventArgs e)
        {
            // Caliburn.Micro ties each Can property to the action of the same name. Raising them
            // here makes the buttons re-check the new selection and link state.
            NotifyOfPropertyChange(() => CanLoadUserPreset);
            NotifyOfPropertyChange(() => CanSaveUserClick);
            NotifyOfPropertyChange(() => CanSaveUserPreset);
            NotifyOfPropertyChange(() => CanExportUserPreset);
            NotifyOfPropertyChange(() => CanImportUserPreset);
            NotifyOfPropertyChange(() => CanEraseUserPreset);
        }
        public string UserPresetName
        {
            get
            {
                return m_userPresetName;
            }
            set
            {
                m_userPresetName = value;
                NotifyOfPropertyChange(() => UserPresetName);
            }
            
        }
        public void LoadUserPreset()
        {
            // The preset's position in the list is what is sent as the load index.
            if (m_viewUserPreset.CurrentPosition >= 0)
            {
                ViewModel.LoadPreset(m_viewUserPreset.CurrentPosition);

            }

        }
        /// <summary>
        /// The slot matching the selected preset's position is chosen; the first slot is used when
        /// no slot matches.
        /// </summary>
        public void SaveUserClick()
        {
            // Proposes the name of the preset last loaded on the device as the name to save under.
            UserPresetName = ViewModel.LastLoadedPresets.PresetName;
            // Maps the selected preset position to its slot. Position 10 is found at index 2 of
            // UserSlots and selects slot 10, while position 3 is not in the list and falls back to
            // the first slot, 8.
            int slotIndex = UserSlots.IndexOf(m_viewUserPreset.CurrentPosition);
            if (slotIndex >= 0)
                m_viewUserSlots.MoveCurrentToPosition(slotIndex);
            else
                m_viewUserSlots.MoveCurrentToFirst();

        }
        /// <summary>
        /// The overwrite check and the save both use the slot number chosen in the slot list.
        /// </summary>
        public void SaveUserPreset()
        {
            if (m_viewUserSlots.CurrentPosition >= 0)
            {
                // The preset already stored in the chosen slot, if any.
                var existingPresetPosition = ViewModel.Presets.FirstOrDefault(x => x.PresetID == UserSlots[m_viewUserSlots.CurrentPosition]);


                MessageBoxResult mensaje = MessageBoxResult.Yes;
                // A confirmation is asked only when the target slot holds a valid preset; an empty
                // or invalid slot is overwritten without asking.
                if (existingPresetPosition != null)
                {
                    if (existingPresetPosition.Validity == PresetValidity.Valid)
                    {
                        mensaje = MessageBox.Show("the preset in the current position will be deleted, continue?", "K-framework", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                    }
                }
                if (mensaje == MessageBoxResult.Yes)
                {

                    // A second check, independent of the slot: any preset on the device already
                    // using the chosen name triggers a confirmation. Answering No to either dialog
                    // cancels the save.
                    var exist = ViewModel.Presets.FirstOrDefault(x => x.PresetName == this.UserPresetName);
                    MessageBoxResult mensaje2 = MessageBoxResult.Yes;
                    if (exist != null)
                    {
                        mensaje2 = MessageBox.Show("One preset whit the same name exist, continue ?", "K-framework", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);

                    }
                    if (mensaje2 == MessageBoxResult.Yes)
                    {
                        // Writes to the slot number taken from UserSlots, not to the list
                        // position.
                        ViewModel.SavePreset(UserSlots[m_viewUserSlots.CurrentPosition], this.UserPresetName);
                    }
                }
            }
        }
        public void ExportUserPreset()
        {
            var dialog = new Microsoft.Win32.SaveFileDialog();

            // The suggested file name is the selected preset's name, or "preset" when nothing is
            // selected or the current item is not a SigmaPresetInfoViewModel.
            SigmaPresetInfoViewModel viewModel = m_viewUserPreset.CurrentItem as SigmaPresetInfoViewModel;
            if (viewModel != null)
                dialog.FileName = viewModel.PresetName;
            else
                dialog.FileName = DEFAULT_PRESET_FILENAME;

            dialog.DefaultExt = DEFAULT_PRESET_EXTENSION;
            dialog.Filter = "Portable Preset PELRITO (.kmtp)|*.kmtp";

            bool? result = dialog.ShowDialog();
            // Proceeds when the dialog returns true or null; only an explicit false stops the
            // export.
            if (result != false)
            {
                if (!String.IsNullOrEmpty(dialog.FileName))
                {
                    // The export source is the current list position, read again after the dialog
                    // closes.
                    ViewModel.ExportPreset(m_viewUserPreset.CurrentPosition, dialog.FileName);
                }
            }
        }
        public void ImportUserPreset()
        {
            // Looks up the preset whose ID equals the selected list position. If no preset has
            // that ID, the import does nothing and shows no message.
            var viewModel = ViewModel.Presets.FirstOrDefault(x => x.PresetID == m_viewUserPreset.CurrentPosition);
            if (viewModel != null)
            {
                MessageBoxResult mensaje = MessageBoxResult.Yes;

                if (viewModel.Validity == PresetValidity.Valid)
                {
                    mensaje = MessageBox.Show("the preset in the current position will be deleted, continue?", "K-framework", MessageBoxButton.YesNo);

                }
                if (mensaje == MessageBoxResult.Yes)
                {
                    var dialog = new Microsoft.Win32.OpenFileDialog();
                    dialog.FileName = DEFAULT_PRESET_FILENAME;
                    dialog.DefaultExt = DEFAULT_PRESET_EXTENSION;
                    dialog.Filter = "Portable Preset PELRITO (.kmtp)|*.kmtp";
                    bool? value = dialog.ShowDialog();
                    // Here only true continues; a null or false result ends the import.
                    if (value != true)
                        return;
                    if (!String.IsNullOrEmpty(dialog.FileName))
                    {

                        // The file is read as a Brd28KPresetInfo and converted to the binary
                        // package that the device import takes, and that package is written into
                        // the selected position.
                        var presetInfo = PresetProvider.Load<MelviLix.Devices.BRD28K.Presets.Brd28KPresetInfo>(dialog.FileName);
                        var presetPack = DevicePresetMarshaller.FromPresetInfoToBinary(presetInfo, null);
                        ViewModel.ImportPreset(m_viewUserPreset.CurrentPosition, presetPack);
                    }
                }
            }
        }

        public void EraseUserPreset()
        {
            var viewModel = ViewModel.Presets.FirstOrDefault(x => x.PresetID == m_viewUserPreset.CurrentPosition);
            // Erasing needs a matching preset that is valid; any other case, including no match,
            // shows the empty-slot message instead.
            if (viewModel != null && viewModel.Validity == PresetValidity.Valid)
            {
                MessageBoxResult messageBoxResult = MessageBox.Show("do you want delete this preset ? ", "K-framework", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                if (messageBoxResult == MessageBoxResult.Yes)
                {
                    // Erases by the preset's own ID, which the lookup above made equal to the
                    // selected position.
                    ViewModel.ErasePreset(viewModel.PresetID);
                }
            }
            else
                MessageBox.Show("The slot is empty ", "K-framework", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        public void ImportBinaryPreset()
        {
            // Same lookup and overwrite confirmation as ImportUserPreset, but the dialog has no
            // filter and the chosen file is sent to the device byte for byte, without conversion.
            var viewModel = ViewModel.Presets.FirstOrDefault(x => x.PresetID == m_viewUserPreset.CurrentPosition);
            if (viewModel != null)
            {
                MessageBoxResult messageBoxResult = MessageBoxResult.Yes;

                if (viewModel.Validity == PresetValidity.Valid)
                {
                    messageBoxResult = MessageBox.Show("the preset in the current position will be deleted, continue?", "K-framework", MessageBoxButton.YesNo);

                }
                if (messageBoxResult == MessageBoxResult.Yes)
                {
                    var dialog = new Microsoft.Win32.OpenFileDialog();
                    bool? value = dialog.ShowDialog();
                    if (value != true)
                        return;
                    if (!String.IsNullOrEmpty(dialog.FileName))
                    {

                        var presetPackage = File.ReadAllBytes(dialog.FileName);
                        ViewModel.ImportPreset(m_viewUserPreset.CurrentPosition, presetPackage);
                    }
                }
            }
        }
        public bool CanLoadUserPreset
        {
            get
            {
                // Every guard is true only when the link is NOT Offline. The cast throws when
                // nothing is selected.
                if (ViewModel.Status.State != Core.Framework.Services.Device.DeviceLinkState.Offline && ((SigmaPresetInfoViewModel)m_viewUserPreset.CurrentItem).Validity == PresetValidity.Valid)
                    return true;
                return false;
            }
        }
        public bool CanSaveUserClick
        {
            get
            {
                // Saving, importing, exporting and erasing are offered only for positions above 7,
                // that is from the first user slot 8 onward; exporting and erasing also require a
                // valid preset.
                if (ViewModel.Status.State != Core.Framework.Services.Device.DeviceLinkState.Offline && m_viewUserPreset.CurrentPosition > 7)
                    return true;
                return false;
            }
        }

        public bool CanSaveUserPreset
        {
            get
            {
                // Only the link state is checked here; the allowed slots come from UserSlots.
                if (ViewModel.Status.State != Core.Framework.Services.Device.DeviceLinkState.Offline)
                    return true;
                return false;
            }
        }
        public bool CanExportUserPreset
        {
            get
            {
                // This casts the current item, which throws when nothing is selected. The position
                // check runs first, though, so a position of -1 returns false before the cast is
                // reached.
                if (ViewModel.Status.State != Core.Framework.Services.Device.DeviceLinkState.Offline && m_viewUserPreset.CurrentPosition > 7 && ((SigmaPresetInfoViewModel)m_viewUserPreset.CurrentItem).Validity == PresetValidity.Valid)
                    return true;
                return false;
            }
        }
        public bool CanImportUserPreset
        {
            get
            {
                if (ViewModel.Status.State != Core.Framework.Services.Device.DeviceLinkState.Offline && m_viewUserPreset.CurrentPosition > 7)
                    return true;
                return false;
            }
        }
        public bool CanEraseUserPreset
        {
            get
            {
                // Same short-circuit order as CanExportUserPreset: an offline link or a position
                // below 8 returns false without touching the current item.
                if (ViewModel.Status.State != Core.Framework.Services.Device.DeviceLinkState.Offline && m_viewUserPreset.CurrentPosition > 7 && ((SigmaPresetInfoViewModel)m_viewUserPreset.CurrentItem).Validity == PresetValidity.Valid)
                    return true;
                return false;
            }
        }
        public override uint UIGuid
        {
            get { return 8; }
        }
    }
}
