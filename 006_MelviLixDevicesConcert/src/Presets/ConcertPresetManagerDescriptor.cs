/*
 * Describes the Concert preset manager to the framework: it gives the preset file extension, a
 * display name and the list of device type codes whose presets it handles.
 */
using System;
using System.Collections.Generic;
using Core.Framework.Services.Preset;
using Core.Framework.Services.Device;

namespace MelviLix.Devices.Concert.Presets
{
    internal sealed class ConcertPresetManagerDescriptor : IPresetManagerInfo
    
    {
        /// <summary>
        /// The extension is static so it can be read without an instance; DefaultExtension returns
        /// the same value.
        /// </summary>
        internal static string DefaultExt { get { return ".khp"; } }

        public IList<int> SupportedDevices { get; private set; }

        public string DefaultExtension { get { return DefaultExt; } }


        public int Type
        {
            get { return 0x00; }
        }

        public string PresetName
        {
            get { return "Concert Series Presets"; }
        }

        //Default constructor
        public ConcertPresetManagerDescriptor()
        {
            // Three entries come from the model constants (13, 15, 14); 12 is given as a literal.
            SupportedDevices = new List<int>(new int[] { KH2Model.DeviceType, 12, KS5Model.DeviceType, KH3Model.DeviceType });
        }
    }
}
