using System;
using System.Collections.Generic;
using Core.Framework.Services.Preset;

namespace Core.Devices.RedLine.Preset
{
    /// <summary>
    /// Represents the keyboard preset manager info
    /// </summary>
    internal sealed class KBPresetManagerInfo : IPresetManagerInfo
    {
        /// <summary>
        /// DeviceType ids this manager accepts; filled once in the constructor.
        /// </summary>
        private List<int> _supportedDevices;

        /// <summary>
        /// Get the default extension of the manager type.        
        /// </summary>
        internal static string DefaultExt
        {
            // File extension for saved presets, including the leading dot.
            get { return ".kbp"; }
        }

        /// <summary>
        /// Get DeviceType Ids of the device supported by the preset manager.
        /// </summary>
        public IList<int> SupportedDevices
        {
            get { return _supportedDevices; }
        }

        /// <summary>
        /// Get the custom extension of the preset manager.
        /// </summary>
        public string DefaultExtension
        {
            get
            {
                return DefaultExt;
            }
        }

        /// <summary>
        /// Get the preset manager type (always 0).
        /// </summary>
        public int Type
        {
            get { return 0; }
        }

        /// <summary>
        /// The list is handed out through SupportedDevices, so callers can change it at runtime.
        /// </summary>
        public KBPresetManagerInfo()
        {
            _supportedDevices = new List<int>(new int[]{ 
                2,
                8,
                4,
                5
            });
        }


        public string PresetName
        {
            // Fixed display name, the same for every instance.
            get { return "KBPreset"; }
        }
    }
}
