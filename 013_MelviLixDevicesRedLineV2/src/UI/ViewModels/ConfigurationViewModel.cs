/*
 * Backs the device configuration screen, where the user renames the device, switches the LCD and
 * its auto power-off, and starts a firmware update from a package picked in a list. When the
 * framework hands over a device model, SetManageableViewModel copies the device name and builds
 * the window title. OnInitialize then scans a firmware folder under the running executable's
 * folder and fills two things: the visible list of package names and a lookup from each name to
 * its full path. FwUpdate reads the current item of the collection view over that list and passes
 * the matching path to the device. Edits to Name stay local until SetName writes them back.
 */
using Core;
using Core.Framework;
using Core.Framework.Services.UI;
using MelviLix.Devices.BRD28K.UI.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace MelviLix.Devices.RedLineV2.UI.ViewModels
{
    [Export(typeof(IManagedUI))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(ConfigurationViewModel))]
    class ConfigurationViewModel : PelritoUIViewModelBase
    {
        private BitmapImage m_image;
        private bool m_progressBarVisibility;
        private double m_progressBarValue;
        private string m_Name;
        /// <summary>
        /// Maps each package name shown in AvailableFirmwars to its full file path, so FwUpdate can
        /// turn the selected name back into a file.
        /// </summary>
        private Dictionary<string, string> availableFullFirmwareFilePath;
        /// <summary>
        /// Default view over AvailableFirmwars. Its current item is the package FwUpdate will send,
        /// and CurrentPosition is -1 when nothing is selected.
        /// </summary>
        private ICollectionView availableFirmwareViewer;
        private AutoPowerOffMode m_LcdAutoPowerOff;
        /// <summary>
        /// Only Off and On are passed to the LCD; any other value is stored but leaves the device
        /// setting as it was.
        /// </summary>
        public AutoPowerOffMode LcdAutoPowerOff
        {
            get
            {
                return m_LcdAutoPowerOff;
            }
            set
            {
                m_LcdAutoPowerOff = value;
                switch (value)
                {
                    case AutoPowerOffMode.Off:
                        ViewModel.LCD.IsPowerOffAutomaitc = false;
                        break;
                    case AutoPowerOffMode.On:
                        ViewModel.LCD.IsPowerOffAutomaitc = true;
                        break;
                    default:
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

        public Caliburn.Micro.BindableCollection<string> AvailableFirmwars { get; private set; }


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
        /// <summary>
        /// Unlike the other setters, this one raises the change notification even when the value is
        /// unchanged. Typing here does not rename the device until SetName runs.
        /// </summary>
        public string Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                m_Name = value;
                NotifyOfPropertyChange(() => Name);
            }
        }
        public ConfigurationViewModel()
        {
            AvailableFirmwars = new Caliburn.Micro.BindableCollection<string>();
            // GetDefaultView returns the view WPF shares for this collection, so the selection
            // made in a bound list and the CurrentItem read in FwUpdate refer to the same
            // position.
            availableFirmwareViewer = CollectionViewSource.GetDefaultView(AvailableFirmwars);
            availableFullFirmwareFilePath = new Dictionary<string, string>();
            m_image = new BitmapImage();
        }

        public override bool SetManageableViewModel(object model)
        {
            // ViewModel is read only after the base accepts the model; on rejection the name and
            // title are left untouched. For example, ID 3 and name Amp give the title
            // "Configuration : 3-Amp".
            if (base.SetManageableViewModel(model))
            {
                Name = ViewModel.Name;
                this.DisplayName = String.Concat("Configuration : ", ViewModel.ID, "-", ViewModel.Name);
                return true;
            }
            return false;
        }

        public override uint UIGuid
        {
            get { return 13; }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // Firmware is looked up relative to the executable's folder, not the working
            // directory, giving <exe folder>\Firmware\<Model>.
            string currentDirectory = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            string devicesAvailableFirmwareDirectory = String.Concat(currentDirectory, @"\", @"Firmware", @"\", ViewModel.Model);
            // Directory.GetFiles throws if the model's firmware folder does not exist, so in that
            // case the list is left empty.
            string[] firmwarePackageFiles = Directory.Exists(devicesAvailableFirmwareDirectory)
                ? Directory.GetFiles(devicesAvailableFirmwareDirectory, @"*.rfwpk")
                : new string[0];
            foreach (var firmwarePackageFilePath in firmwarePackageFiles)
            {

                // The list shows the name without the .rfwpk extension, and the dictionary keeps
                // the full path under that same name.
                string packageFilename = Path.GetFileNameWithoutExtension(firmwarePackageFilePath);
                AvailableFirmwars.Add(packageFilename);
                availableFullFirmwareFilePath.Add(packageFilename, firmwarePackageFilePath);
            }
            // Preselects the last package in the list, so FwUpdate has a target without any user
            // action. With no files the view has no current item.
            if (AvailableFirmwars.Count > 0)
                availableFirmwareViewer.MoveCurrentToLast();
            // Resets the mode to the enum's zero value. Per the setter, this reaches the LCD only
            // if that value is Off or On.
            LcdAutoPowerOff = default(AutoPowerOffMode);
        }

        #region LCD Configuration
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
            // Turns the LCD off and then on ten times in direct succession with no pause between
            // writes, then sets it on once more so the display ends lit.
            for (int i = 0; i < 10; i++)
            {
                ViewModel.LCD.IsOn = false;
                ViewModel.LCD.IsOn = true;
            }
            ViewModel.LCD.IsOn = true;

        }

        #endregion
        public void SetName()
        {
            ViewModel.Name = Name;
        }
        public void FwUpdate()
        {
            // With nothing selected, no update is attempted.
            if (availableFirmwareViewer.CurrentPosition < 0) return;
            // CurrentItem is the name without extension; the dictionary turns it back into the
            // path found in OnInitialize.
            string selectedFilePath = availableFullFirmwareFilePath[(string)availableFirmwareViewer.CurrentItem];
            ViewModel.UpdateSystemFirmware(selectedFilePath);
        }
    }
}
