/*
 * Describes this device's preset files to the preset framework as fixed values: the default
 * extension ".kmtp2", a display name, type 0, and the device codes the presets apply to.
 */
using System;
using System.Collections.Generic;
using Core.Framework.Services.Preset;

namespace MelviLix.Devices.RedLineV2.Presets
{
    sealed class PELRITOPresetManagerInfo : IPresetManagerInfo
    {
        internal static string DefaultExt
        {
            get
            {
                return ".kmtp2";
            }
        }

        public IList<int> SupportedDevices { get; private set; }

        public string DefaultExtension
        {
            get { return DefaultExt; }
        }

        public string PresetName
        {
            get { return "PELRITO Presets"; }
        }

        public int Type
        {
            get { return 0; }
        }

        public PELRITOPresetManagerInfo()
        {
            // The list is built once here, and the private setter stops outside code from
            // replacing it, though its contents can still be changed.
            SupportedDevices = new List<int>(new[] { 0x03, 0x0B, 0x7, 0x6 });
        }
    }
}
