/*
 * Shows a device's preset list and lets the user load, save, export, import and erase presets
 * through Caliburn actions with matching Can* guards. Two collection views carry the selection:
 * one over ViewModel.Presets picks the preset being acted on, and one over 32 slot numbers picks
 * the target slot for a save. The preset view is created in OnInitialize, so actions and guards
 * depend on that having run, and every selection change re-raises the guards. Import and erase
 * find the affected preset by matching PresetID to the selected position, ask for confirmation
 * before replacing a valid preset, then delegate to the view model's methods. A separate flag
 * follows the user's privilege to decide whether raw binary import is offered.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows.Data;
using Caliburn.Micro;
using Core.Framework.Services.Device;
using Core.Modules.UserPrivileges;
using MelviLix.Devices.BRD28K.Audio.Components.ViewModels;
using MelviLix.Devices.BRD28K.Presets;
using MelviLix.Devices.BRD28K.Audio.Components.Models;
using System.Windows;
using Microsoft.Win32;

namespace MelviLix.Devices.BRD28K.UI.ViewModels
{
    /// <summary>
    /// NonShared means MEF creates a fresh instance for each import, so selection state and the
    /// privilege subscription are never shared between windows.
    /// </summary>
    [Export(typeof(PresetsViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class PresetsViewModel : Brd28kUIViewModelBase
    {
        /// <summary>
        /// Count of slots offered as save targets; the constructor turns it into slot numbers 0 to
        /// 31.
        /// </summary>
        private const int PRESET_MAX_NUMBER = 32;
        private const int MAX_FACTORY_SLOT = 0;
        /// <summary>
        /// Used as both the default extension and the only filter in the export and import dialogs.
        /// </summary>
        private const string DEFAULT_PRESET_EXTENSION = ".kmtp";
        private const string DEFAULT_PRESET_FILENAME = "preset";

        /// <summary>
        /// Default view over ViewModel.Presets; it stays null until OnInitialize, yet every action
        /// and guard reads its CurrentPosition.
        /// </summary>
        ICollectionView m_viewUserPreset;
        /// <summary>
        /// Current position of this view is the slot index handed to SavePreset.
        /// </summary>
        ICollectionView m_viewUserSlots;
        /// <summary>
        /// Name passed to SavePreset; SaveUserClick prefills it and the user may edit it through
        /// the binding.
        /// </summary>
        string m_userPresetName;

        public List<int> UserSlots { get; set; }

        /// <summary>
        /// False until a privilege change reports Root.
        /// </summary>
        public bool BinaryImportVisibility { get; private set; }

        public override uint UIGuid
        {
            get { return 43; }
        }

        public override string Name
        {
            get { return "Presets"; }
        }

        #region Constructor
        /// <summary>
        /// Fills UserSlots with 0..31, so position and slot number are always equal in the slot
        /// view.
        /// </summary>
        public PresetsViewModel()
        {
            // User Preset
            UserSlots = new List<int>();

            for (int i = 0; i < PRESET_MAX_NUMBER; i++)
            {
                UserSlots.Add(i);
            }
            // GetDefaultView returns the same default view for the same list, so anything bound to
            // UserSlots shares this current position.
            m_viewUserSlots = CollectionViewSource.GetDefaultView(this.UserSlots);
            BinaryImportVisibility = false;
            // Binary import is shown while the user is Root and hidden again when the privilege
            // drops.
            User.PrivilegeChanged += User_PrivilegeChanged;
        }
        #endregion

        /// <summary>
        /// Any privilege other than Root hides binary import again; the notification lets the bound
        /// control update.
        /// </summary>
        protected virtual void User_PrivilegeChanged(object sender, UserPrivilegeChangedEventArgs e)
        {
            BinaryImportVisibility = e.NewValue == Privileges.Root;
            NotifyOfPropertyChange(() => BinaryImportVisibility);
        }

        /// <summary>
        /// ViewModel.Presets is read here, so the managed view model must already be set when the
        /// screen initializes.
        /// </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();

            m_viewUserPreset = CollectionViewSource.GetDefaultView(this.ViewModel.Presets);
            m_viewUserPreset.CurrentChanged += new EventHandler(m_viewUserPreset_CurrentChanged);
        }
        /// <summary>
        /// Removing a freshly created delegate still detaches the handler, because delegates
        /// compare equal by target and method.
        /// </summary>
        public override void TryClose()
        {
            m_viewUserPreset.CurrentChanged -= new EventHandler(m_viewUserPreset_CurrentChanged);
            base.TryClose();
        }
        /// <summary>
        /// The title is set only when the base accepts the model and it is non-null, e.g. ID 3 and
        /// Name "Main" give "Preset : 3-Main".
        /// </summary>
        public override bool SetManageableViewModel(object model)
        {
            if (base.SetManageableViewModel(model))
            {
                if (this.ViewModel != null)
                    this.DisplayName = "Preset : " + this.ViewModel.ID + "-" + this.ViewModel.Name;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Caliburn reads the Can* properties as guards for the same-named actions, so each must be
        /// re-raised when the selection moves.
        /// </summary>
        private void m_viewUserPreset_CurrentChanged(object sender, EventArgs e)
        {
            this.NotifyOfPropertyChange(() => CanLoadUserPreset);
            this.NotifyOfPropertyChange(() => CanSaveUserClick);
            this.NotifyOfPropertyChange(() => CanSaveUserPreset);
            this.NotifyOfPropertyChange(() => CanExportUserPreset);
            this.NotifyOfPropertyChange(() => CanImportUserPreset);
            this.NotifyOfPropertyChange(() => CanEraseUserPreset);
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
                this.NotifyOfPropertyChange(() => UserPresetName);
            }
        }

        #region User Preset
        /// <summary>
        /// Position -1 means nothing is selected; the preset's list position is passed to
        /// LoadPreset as its index.
        /// </summary>
        public void LoadUserPreset()
        {
            if (m_viewUserPreset.CurrentPosition >= 0)
            {
                this.ViewModel.LoadPreset(m_viewUserPreset.CurrentPosition);
            }
        } 
        /// <summary>
        /// Prepares a save: the name comes from the last loaded preset and the target slot follows
        /// the selected preset's position, or slot 0 when nothing is selected.
        /// </summary>
        public void SaveUserClick()
        {
            this.UserPresetName = this.ViewModel.LastLoadedPresets.PresetName;
            if (m_viewUserPreset.CurrentPosition >= 0)
                m_viewUserSlots.MoveCurrentToPosition(m_viewUserPreset.CurrentPosition);
            else
                m_viewUserSlots.MoveCurrentToFirst();
        }
        /// <summary>
        /// Two prompts can stop the save: replacing a valid preset in the target slot, then reusing
        /// an existing name. For example, slot 5 holding a valid preset and "Live" already in use
        /// gives two prompts, and only Yes to both saves to slot 5. A missing or invalid preset in
        /// the slot skips the first prompt.
        /// </summary>
        public void SaveUserPreset()
        {
            if (m_viewUserSlots.CurrentPosition >= 0)
            {
                // Looks up the preset in the chosen target slot, using the same ID-equals-position
                // lookup as import.
                var preset = this.ViewModel.Presets.FirstOrDefault(x => x.PresetID == m_viewUserSlots.CurrentPosition);
                var result = MessageBoxResult.Yes;
                if (preset != null)
                {
                    if (preset.Validity == PresetValidity.Valid)
                    {
                        result = MessageBox.Show("the preset in the current position will be deleted, continue?", "K-framework", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                    }
                }
                if (result == MessageBoxResult.Yes)
                {
                    // The name is checked against every preset, including the one in the target
                    // slot, so resaving a preset under its own name still asks.
                    var Currentpreset = this.ViewModel.Presets.FirstOrDefault(x => x.PresetName == this.UserPresetName);
                    MessageBoxResult result2 = MessageBoxResult.Yes;
                    if (Currentpreset != null)
                    {
                        result2 = MessageBox.Show("One preset whit the same name exist, continue ?", "K-framework", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                    }
                    if (result2 == MessageBoxResult.Yes)
                    {
                        this.ViewModel.SavePreset(m_viewUserSlots.CurrentPosition, UserPresetName);
                    }
                }
            }
        }

        /// <summary>
        /// The file name defaults to the selected preset's name, or "preset" when the selection is
        /// not a SigmaPresetInfoViewModel. Awaiting lets the export run without blocking the UI
        /// thread.
        /// </summary>
        public async void ExportUserPreset()
        {
            //Ask the name and Export the Preset
            var DialogSave = new SaveFileDialog();
            var preset = this.m_viewUserPreset.CurrentItem as SigmaPresetInfoViewModel;
            if (preset != null)
                DialogSave.FileName = preset.PresetName;
            else
                DialogSave.FileName = DEFAULT_PRESET_FILENAME;
            DialogSave.DefaultExt = DEFAULT_PRESET_EXTENSION;
            DialogSave.Filter = "Portable Preset PELRITO (" + DEFAULT_PRESET_EXTENSION + ")|*" + DEFAULT_PRESET_EXTENSION;

            // ShowDialog returns a nullable bool; this test goes on for true and for null.
            if (DialogSave.ShowDialog() != false)
            {
                if (!string.IsNullOrEmpty(DialogSave.FileName))
                {
                    if (m_viewUserPreset.CurrentPosition >= 0)
                    {
                        var args = await this.ViewModel.ExportPreset(m_viewUserPreset.CurrentPosition, DialogSave.FileName);
                    }
                }
            }
        }
        /// <summary>
        /// The target is the preset whose PresetID equals the selected position; when none matches,
        /// nothing happens. The chosen file is loaded as Brd28KPresetInfo, turned into bytes by the
        /// marshaller, and written to that slot.
        /// </summary>
        public void ImportUserPreset()
        {
            var preset = this.ViewModel.Presets.FirstOrDefault(x => x.PresetID == this.m_viewUserPreset.CurrentPosition);
            if (preset != null)
            {
                var result = MessageBoxResult.Yes;
                if (preset.Validity == PresetValidity.Valid)
                {
                    result = MessageBox.Show("the preset in the current position will be deleted, continue?", "K-framework", MessageBoxButton.YesNo);
                }
                if (result == MessageBoxResult.Yes)
                {
                    var DialogOpen = new OpenFileDialog();
                    DialogOpen.FileName = DEFAULT_PRESET_FILENAME;
                    DialogOpen.DefaultExt = DEFAULT_PRESET_EXTENSION;
                    DialogOpen.Filter = "Portable Preset PELRITO (" + DEFAULT_PRESET_EXTENSION + ")|*" + DEFAULT_PRESET_EXTENSION;
                    // Here a null dialog result counts as cancel.
                    if (DialogOpen.ShowDialog() ?? false)
                    {
                        if (!string.IsNullOrEmpty(DialogOpen.FileName))
                        {
                            // The marshaller receives the assembly of the concrete view model type
                            // along with the loaded preset.
                            var assembly = this.ViewModel.GetType().Assembly;
                            Byte[] data = DevicePresetMarshaller.FromPresetInfoToBinary(PresetProvider.Load<Brd28KPresetInfo>(DialogOpen.FileName), assembly);
                            this.ViewModel.ImportPreset(m_viewUserPreset.CurrentPosition, data);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only a valid preset can be erased, and it is erased by its own PresetID. A missing or
        /// invalid slot shows the empty-slot message instead.
        /// </summary>
        public void EraseUserPreset()
        {
            var selectedPreset = this.ViewModel.Presets.FirstOrDefault(x => x.PresetID == m_viewUserPreset.CurrentPosition);
            if (selectedPreset != null && selectedPreset.Validity == PresetValidity.Valid)
            {
                var result = MessageBox.Show("do you want delete this preset ? ", "K-framework", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                if (result == MessageBoxResult.Yes)
                {
                    this.ViewModel.ErasePreset(selectedPreset.PresetID);
                }
            }
            else
                MessageBox.Show("The slot is empty ", "K-framework", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Same confirmation flow as ImportUserPreset, but the file's raw bytes go to ImportPreset
        /// unchanged and the dialog has no filter. BinaryImportVisibility is the flag exposed for
        /// showing this action.
        /// </summary>
        public void ImportBinaryPreset()
        {
            var preset = this.ViewModel.Presets.FirstOrDefault(x => x.PresetID == this.m_viewUserPreset.CurrentPosition);
            if (preset != null)
            {
                var result = MessageBoxResult.Yes;
                if (preset.Validity == PresetValidity.Valid)
                {
                    result = MessageBox.Show("the preset in the current position will be deleted, continue?", "K-framework", MessageBoxButton.YesNo);
                }
                if (result == MessageBoxResult.Yes)
                {
                    var DialogOpen = new OpenFileDialog();
                    if (DialogOpen.ShowDialog() ?? false)
                    {
                        if (!string.IsNullOrEmpty(DialogOpen.FileName))
                        {
                            Byte[] data = File.ReadAllBytes(DialogOpen.FileName);
                            this.ViewModel.ImportPreset(m_viewUserPreset.CurrentPosition, data);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Needs a live link, a selection, and a selected item whose Validity, read as
        /// SigmaPresetInfoViewModel, is Valid.
        /// </summary>
        public bool CanLoadUserPreset
        {
            get
            {
                if (ViewModel.Status.State != DeviceLinkState.Offline &&
                    m_viewUserPreset.CurrentPosition >= 0 &&
                    ((SigmaPresetInfoViewModel)m_viewUserPreset.CurrentItem).Validity == PresetValidity.Valid)
                    return true;
                else
                    return false;
            }
        }
        /// <summary>
        /// Validity is not checked, so a save can start from an empty slot.
        /// </summary>
        public bool CanSaveUserClick
        {
            get
            {
                if (ViewModel.Status.State != DeviceLinkState.Offline &&
                    m_viewUserPreset.CurrentPosition >= 0)
                    return true;                
                return false;
            }
        }
        /// <summary>
        /// Only the link state counts; SaveUserPreset itself does nothing when no slot is selected.
        /// </summary>
        public bool CanSaveUserPreset
        {
            get
            {
                if (ViewModel.Status.State != DeviceLinkState.Offline)
                    return true;
                return false;
            }
        }
        /// <summary>
        /// Same conditions as loading: only a valid preset can be exported.
        /// </summary>
        public bool CanExportUserPreset
        {
            get
            {
                if (ViewModel.Status.State != DeviceLinkState.Offline &&
                    m_viewUserPreset.CurrentPosition >= 0 &&
                    ((SigmaPresetInfoViewModel)m_viewUserPreset.CurrentItem).Validity == PresetValidity.Valid)
                    return true;                
                
                return false;
            }
        }
        /// <summary>
        /// Empty slots are allowed as import targets, so only the link and a selection are checked.
        /// </summary>
        public bool CanImportUserPreset
        {
            get
            {
                if (ViewModel.Status.State != DeviceLinkState.Offline &&
                    m_viewUserPreset.CurrentPosition >= 0)
                    return true;

                return false;
            }
        }
        /// <summary>
        /// Same conditions as loading, so erase is disabled for empty or invalid slots.
        /// </summary>
        public bool CanEraseUserPreset
        {
            get
            {
                if (ViewModel.Status.State != DeviceLinkState.Offline &&
                    m_viewUserPreset.CurrentPosition >= 0 &&
                    ((SigmaPresetInfoViewModel)m_viewUserPreset.CurrentItem).Validity == PresetValidity.Valid)
                    return true;
                
                return false;
            }
        }
        #endregion
    }
}
