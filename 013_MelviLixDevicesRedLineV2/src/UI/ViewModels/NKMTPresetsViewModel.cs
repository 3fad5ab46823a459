/*
 * Lets the user manage the preset slots of a device: load, save under a name, erase, export to a
 * .mkip file and import from one. Root users also get a raw binary import. Two collection views
 * drive it: the default view over ViewModel.Presets tracks the selected preset, and the view over
 * UserSlots tracks the slot a save writes to. Each action method is paired with a Can property
 * that Caliburn.Micro uses as its guard, and these guards are raised again whenever the preset
 * selection moves. SetManageableViewModel must supply the device model before OnInitialize, which
 * reads its Presets.
 */
using Caliburn.Micro;
using MelviLix.Devices.BRD28K;
using MelviLix.Devices.BRD28K.Audio.Components.Models;
using MelviLix.Devices.BRD28K.Audio.Components.ViewModels;
using MelviLix.Devices.BRD28K.Presets;
using MelviLix.Devices.BRD28K.UI.ViewModels;
using MelviLix.Devices.RedLineV2.ViewModels;
using MelviLix.Protocols.Zalsara;
using Microsoft.Win32;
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
    /// <summary>
    /// NonShared gives each import its own instance, with its own views and privilege subscription.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(NKMTPresetsViewModel))]
    public class NKMTPresetsViewModel : Brd28kUIViewModelBase
    {
        /// <summary>
        /// Value of the last entry in UserSlots.
        /// </summary>
        private const int PRESET_MAX_NUMBER = 32;
        private const string DEFAULT_PRESET_EXTENSION = ".mkip";
        private const string DEFAULT_PRESET_FILENAME = "preset";

        /// <summary>
        /// Default view of ViewModel.Presets. Its current position is the preset index passed to
        /// load, export and import, and its current item is the selected preset.
        /// </summary>
        private ICollectionView m_viewUserPreset;
        /// <summary>
        /// View over UserSlots whose current position picks the slot ID that SaveUserPreset writes
        /// to.
        /// </summary>
        private ICollectionView m_viewUserSlots;
        private string m_userPresetName;
        /// <summary>
        /// When true, ExportUserPreset also writes the raw preset bytes next to the exported file.
        /// </summary>
        private bool m_isExportAsBinaryEnable;
        private List<int> m_userSlots;

        public override uint UIGuid
        {
            get
            {
                return 35;
            }
        }

        public override string Name
        {
            get
            {
                return "Device Presets";
            }
        }

        public List<int> UserSlots
        {
            get { return m_userSlots; }
            set { m_userSlots = value; }
        }

        /// <summary>
        /// Starts false in the constructor and is changed afterwards only by User_PrivilegeChanged.
        /// </summary>
        private bool m_binaryImportVisibility;

        public bool BinaryImportVisibility
        {
            get { return m_binaryImportVisibility; }
            private set { m_binaryImportVisibility = value; }
        }


        public NKMTPresetsViewModel()
        {
            // Slot IDs offered as save targets: 0 to 31 followed by PRESET_MAX_NUMBER, 33 entries
            // in all. A position in the slot view indexes this list to get the ID.
            UserSlots = new List<int>() { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30, 31, PRESET_MAX_NUMBER };
            // The view is taken over the list built here, so a list assigned later through the
            // UserSlots setter is not seen by m_viewUserSlots.
            m_viewUserSlots = CollectionViewSource.GetDefaultView(UserSlots);
            BinaryImportVisibility = false;
            // The binary import is shown while the user is Root and hidden again when the
            // privilege drops.
            Core.Modules.UserPrivileges.User.PrivilegeChanged += new EventHandler<Core.Modules.UserPrivileges.UserPrivilegeChangedEventArgs>(User_PrivilegeChanged);
        }

        protected virtual void User_PrivilegeChanged(object sender, Core.Modules.UserPrivileges.UserPrivilegeChangedEventArgs e)
        {
            // Any privilege other than Root hides the binary import. The explicit notification is
            // needed because the private setter raises none.
            BinaryImportVisibility = e.NewValue == Core.Modules.UserPrivileges.Privileges.Root;
            NotifyOfPropertyChange(() => BinaryImportVisibility);
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // GetDefaultView returns the same view for the same collection, so a selection made in
            // a list bound to Presets shows up here as the current item.
            m_viewUserPreset = CollectionViewSource.GetDefaultView(ViewModel.Presets);
            m_viewUserPreset.CurrentChanged += new EventHandler(m_viewUserPreset_CurrentChanged);
        }


        public override void TryClose()
        {
            // Delegate equality compares target and method, so a new delegate removes the handler
            // added in OnInitialize. Without this, the shared default view would keep referencing
            // this screen and keep calling it.
            m_viewUserPreset.CurrentChanged -= new EventHandler(m_viewUserPreset_CurrentChanged);
            base.TryClose();
        }

        public override bool SetManageableViewModel(object model)
        {
            if (base.SetManageableViewModel(model))
            {
                // Example: ID 2 and Name "Main" give the title "Preset : 2-Main".
                if (ViewModel != null)
                    this.DisplayName = "Preset : " + ViewModel.ID + "-" + ViewModel.Name;
                return true;
            }
            return false;
        }

        void m_viewUserPreset_CurrentChanged(object sender, EventArgs e)
        {
            // Caliburn.Micro treats a Can property as the guard of the action with the same name,
            // so these notifications make bound controls check availability again after the
            // selection moves.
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
            // CurrentPosition is negative when nothing is selected, and then nothing is loaded.
            if (m_viewUserPreset.CurrentPosition >= 0)
            {
                ViewModel.LoadPreset(m_viewUserPreset.CurrentPosition);
            }
        }

        public void SaveUserClick()
        {
            // Fills in the name of the last loaded preset and moves the slot view to the selected
            // preset's position, so by default the save targets that index. With no selection, the
            // first slot, ID 0, is proposed.
            UserPresetName = ViewModel.LastLoadedPresets.PresetName;
            if (m_viewUserPreset.CurrentPosition >= 0)
                m_viewUserSlots.MoveCurrentToPosition(m_viewUserPreset.CurrentPosition);
            else
                m_viewUserSlots.MoveCurrentToFirst();
        }

        public void SaveUserPreset()
        {
            // Without a current slot, nothing is saved and no prompt appears.
            if (m_viewUserSlots.CurrentPosition >= 0)
            {
                // The preset already stored in the chosen slot, if any.
                var slot = ViewModel.Presets.FirstOrDefault(x => x.PresetID == UserSlots[m_viewUserSlots.CurrentPosition]);
                // Yes is the default so that a skipped prompt counts as consent.
                MessageBoxResult result = MessageBoxResult.Yes;
                if (slot != null)
                {
                    // The overwrite prompt appears only when the target slot holds a Valid preset.
                    // Empty or invalid slots are overwritten without asking.
                    if (slot.Validity == PresetValidity.Valid)
                    {
                        result = MessageBox.Show("the preset in the current position will be deleted, continue?",
                        "K-framework",
                        MessageBoxButton.YesNo, MessageBoxImage.Information);
                    }
                }
                if (result == MessageBoxResult.Yes)
                {
                    // The name check covers all presets, including the one in the target slot, so
                    // saving a slot again under its own name still asks.
                    var presetName = ViewModel.Presets.FirstOrDefault(x => x.PresetName == UserPresetName);
                    MessageBoxResult result2 = MessageBoxResult.Yes;
                    if (presetName != null)
                    {
                        result2 = MessageBox.Show("One preset whit the same name exist, continue ?",
                        "K-framework",
                        MessageBoxButton.YesNo, MessageBoxImage.Information);
                    }
                    // Example: slot view at position 5 gives UserSlots[5] = 5, so SavePreset(5,
                    // name) is called.
                    if (result2 == MessageBoxResult.Yes)
                    {
                        // The target is the slot chosen in the slot list.
                        ViewModel.SavePreset(
                                             UserSlots[m_viewUserSlots.CurrentPosition],
                                             UserPresetName);
                    }
                }

            }
        }

        /// <summary>
        /// This is async void, so an exception from ExportPreset or from writing the file is
        /// caught here and shown as an export error.
        /// </summary>
        public async void ExportUserPreset()
        {
            // The suggested file name is the selected preset's name, or "preset" when nothing is
            // selected. The dialog adds .mkip when the user types no extension.
            SaveFileDialog sfd = new SaveFileDialog();
            SigmaPresetInfoViewModel item = m_viewUserPreset.CurrentItem as SigmaPresetInfoViewModel;
            if (item != null)
                sfd.FileName = item.PresetName;
            else
                sfd.FileName = DEFAULT_PRESET_FILENAME;
            sfd.DefaultExt = DEFAULT_PRESET_EXTENSION;
            sfd.Filter = "Portable Preset PELRITO (.mkip)|*.mkip";
            bool? result = sfd.ShowDialog();

            // A cancelled dialog or an empty name skips the whole try block, so nothing is
            // exported and no message is shown.
            if (result == true && !string.IsNullOrEmpty(sfd.FileName))
            try
            {
                // The selected preset's position is the index sent to the device. When called from
                // the UI thread, the await resumes there, so the message boxes below run on it.
                var args = await ViewModel.ExportPreset(m_viewUserPreset.CurrentPosition, sfd.FileName);
                // The raw bytes from the export are read back into a preset info object using the
                // device's type and firmware version. A null result is reported as an export
                // error.
                Brd28KConfigurablePresetInfo exportedPreset = DevicePresetMarshaller.FromBinaryToPresetInfo<Brd28KConfigurablePresetInfo>(args.PresetRawData.ToArray(), ViewModel.Type, ViewModel.FirmVersion);
                if (exportedPreset != null)
                {
                    exportedPreset.FilePath = args.FileName;
                    // args.FileName, not the dialog's text, is recorded on the preset before it is
                    // handed to PresetProvider.Save.
                    PresetProvider.Save(exportedPreset, false);
                    if (IsExportAsBinaryEnable)
                        File.WriteAllBytes(Path.ChangeExtension(args.FileName, ".bin"), args.PresetRawData.ToArray());
                    MessageBox.Show("Preset Exported", "K-framework", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                    MessageBox.Show("Error exporting preset", "K-framework", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            catch (Exception)
            {
                MessageBox.Show("Error exporting preset", "K-framework", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        public void ImportUserPreset()
        {
            // This needs a selected preset, which CanImportUserPreset checks.
            SigmaPresetInfoViewModel presetSlot = ViewModel.Presets.FirstOrDefault(x => x.PresetID == ((SigmaPresetInfoViewModel)m_viewUserPreset.CurrentItem).PresetID);
            // The selected preset is looked up again by PresetID. If no entry has that ID, the
            // import is skipped without any message.
            if (presetSlot != null)
            {
                MessageBoxResult result = MessageBoxResult.Yes;
                if (presetSlot.Validity == PresetValidity.Valid)
                {
                    result = MessageBox.Show("the preset in the current position will be deleted, continue?",
                    "K-framework",
                    MessageBoxButton.YesNo);
                }
                if (result == MessageBoxResult.Yes)
                {
                    OpenFileDialog ofd = new OpenFileDialog();
                    ofd.FileName = DEFAULT_PRESET_FILENAME;
                    ofd.DefaultExt = DEFAULT_PRESET_EXTENSION;
                    ofd.Filter = "Portable Preset PELRITO (.mkip)|*.mkip";
                    bool? result2 = ofd.ShowDialog();
                    if (result2 == true && !string.IsNullOrEmpty(ofd.FileName))
                    {
                        // The .mkip file is loaded and turned into raw bytes. A null result shows
                        // an upload error, and nothing reaches the device.
                        var rawData = DevicePresetMarshaller.FromPresetInfoToBinary(PresetProvider.Load<Brd28KConfigurablePresetInfo>(ofd.FileName), null);
                        if (rawData != null)
                        {
                            // The bytes go to the selected preset's position in the view, not to
                            // its PresetID.
                            ViewModel.ImportPreset(
                                                    m_viewUserPreset.CurrentPosition,
                                                    rawData);
                        }
                        else
                        {
                            MessageBox.Show("Error Uploading preset", "K-framework", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                    }
                }
            }
        }

        public void EraseUserPreset()
        {
            // An empty or non-Valid slot reports "empty" instead of erasing.
            SigmaPresetInfoViewModel presetSlot = ViewModel.Presets.FirstOrDefault(x => x.PresetID == ((SigmaPresetInfoViewModel)m_viewUserPreset.CurrentItem).PresetID);
            // Erase passes PresetID, unlike load and import, which pass the view position.
            if (presetSlot != null && presetSlot.Validity == PresetValidity.Valid)
            {
                MessageBoxResult result = MessageBox.Show("do you want delete this preset ? ",
                                                            "K-framework",
                                                            MessageBoxButton.YesNo, MessageBoxImage.Information);
                if (result == MessageBoxResult.Yes)
                {
                    ViewModel.ErasePreset(presetSlot.PresetID);
                }
            }
            else
                MessageBox.Show("The slot is empty ", "K-framework", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public void ImportBinaryPreset()
        {
            // Here PresetID is compared with the view position, so the lookup succeeds only when
            // some preset's ID equals the selected position. Otherwise nothing happens.
            SigmaPresetInfoViewModel presetSlot = ViewModel.Presets.FirstOrDefault(x => x.PresetID == m_viewUserPreset.CurrentPosition);
            if (presetSlot != null)
            {
                MessageBoxResult result = MessageBoxResult.Yes;
                if (presetSlot.Validity == PresetValidity.Valid)
                {
                    result = MessageBox.Show("the preset in the current position will be deleted, continue?",
                    "K-framework",
                    MessageBoxButton.YesNo);
                }
                if (result == MessageBoxResult.Yes)
                {
                    OpenFileDialog ofd = new OpenFileDialog();
                    // No filter or default name is set, so any file can be chosen, and its whole
                    // content is sent unchanged as the preset data.
                    bool? result2 = ofd.ShowDialog();
                    if (result2 == true && !string.IsNullOrEmpty(ofd.FileName))
                    {

                        byte[] rawData = File.ReadAllBytes(ofd.FileName);

                        ViewModel.ImportPreset(
                                                m_viewUserPreset.CurrentPosition,
                                                rawData);
                    }
                }
            }
        }

        /// <summary>
        /// Every guard that reads Validity first checks that a preset is selected.
        /// </summary>
        public bool CanLoadUserPreset
        {
            get
            {
                // Actions are disabled while the device is Busy. Load, export and
                // erase also need a Valid preset.
                if (ViewModel.Status.SubState != Core.Framework.Services.Device.DeviceState.Busy &&
                    m_viewUserPreset.CurrentPosition >= 0 &&
                    ((SigmaPresetInfoViewModel)m_viewUserPreset.CurrentItem).Validity == PresetValidity.Valid)
                    return true;
                return false;
            }
        }

        public bool CanSaveUserClick
        {
            get
            {
                // Save needs no selection here, because SaveUserPreset itself does nothing when no
                // slot is current.
                if (ViewModel.Status.SubState != Core.Framework.Services.Device.DeviceState.Busy)
                    return true;
                return false;
            }
        }

        public bool CanSaveUserPreset
        {
            get
            {
                if (ViewModel.Status.SubState != Core.Framework.Services.Device.DeviceState.Busy)
                    return true;
                return false;
            }
        }

        public bool CanExportUserPreset
        {
            get
            {
                if (ViewModel.Status.SubState != Core.Framework.Services.Device.DeviceState.Busy &&
                    m_viewUserPreset.CurrentPosition >= 0 &&
                    ((SigmaPresetInfoViewModel)m_viewUserPreset.CurrentItem).Validity == PresetValidity.Valid)
                    return true;
                return false;
            }
        }

        public bool CanImportUserPreset
        {
            get
            {
                // Import needs a selection but not a Valid preset, so empty or invalid slots can
                // be filled.
                if (ViewModel.Status.SubState != Core.Framework.Services.Device.DeviceState.Busy &&
                    m_viewUserPreset.CurrentPosition >= 0)
                    return true;
                return false;
            }
        }

        public bool CanEraseUserPreset
        {
            get
            {
                // Erase uses the same condition as load and export.
                if (ViewModel.Status.SubState != Core.Framework.Services.Device.DeviceState.Busy &&
                    m_viewUserPreset.CurrentPosition >= 0 &&
                    ((SigmaPresetInfoViewModel)m_viewUserPreset.CurrentItem).Validity == PresetValidity.Valid)
                    return true;
                return false;
            }
        }

        public bool IsExportAsBinaryEnable
        {
            get
            {
                return m_isExportAsBinaryEnable;
            }

            set
            {
                m_isExportAsBinaryEnable = value;
                NotifyOfPropertyChange(() => IsExportAsBinaryEnable);
            }
        }


    }
}
