/*
 * Carries the values used to initialise the device: presets, V1000 mode, last loaded preset and
 * two delay values. The constructor stores each in a property and also puts the first three into a
 * string-keyed Parameters dictionary under the constants declared here. The dictionary holds the
 * values given at construction. The property setters only replace their backing fields, so
 * assigning Presets, Mode or LastLoadedPreset later does not change the dictionary entries.
 */
using System.Collections.Generic;
using MelviLix.Devices.BRD28K.Audio.Components.Models;
using Core.Framework.Services.Device;
using Core.Framework.Services;
using MelviLix.Protocols.Zalsara;
using Core.Framework;

namespace MelviLix.Devices.BRD28K
{
    public class Brd28KInitializationParamters : IInitializationParameters
    {
        /// <summary>
        /// Last loaded preset
        /// </summary>
        public const string PARAMETERS_LAST_LOADED_PRESET = "Parameters-LastLoadedPreset";

        /// <summary>
        /// Mode
        /// </summary>
        public const string PARAMETERS_V1000MODE = "Parameters-V1000Mode";

        public const string PARAMETERS_PRESETS = "Parameters-Presets";

        public Brd28KInitializationParamters(IEnumerable<SigmaPresetModel> presets, V1000Mode mode, SigmaPresetModel lastLoadedPreset, int v1000DelayA, int v1000DelayB)
        {
            this.Presets = presets;
            this.Mode = mode;
            this.LastLoadedPreset = lastLoadedPreset;
            Parameters = new Dictionary<string, object>();
            // Each key is added once, and the three constants are distinct, so Add does not throw
            // here. A null preset list or last preset is stored as a null value.
            Parameters.Add(PARAMETERS_PRESETS, this.Presets);
            Parameters.Add(PARAMETERS_V1000MODE, this.Mode);
            Parameters.Add(PARAMETERS_LAST_LOADED_PRESET, this.LastLoadedPreset);

            // The two delays are kept only as properties and have no entry in Parameters.
            this.V1000DelayA = v1000DelayA;
            this.V1000DelayB = v1000DelayB;
        }

        public Dictionary<string, object> Parameters { get; private set; }

        /// <summary>
        /// The setter changes only p_presets, not the entry already stored under
        /// PARAMETERS_PRESETS.
        /// </summary>
        public IEnumerable<SigmaPresetModel> Presets
        {
            get { return p_presets; }
            set { p_presets = value; }

        }

        public V1000Mode Mode
        {
            get { return p_mode; }
            set { p_mode = value; }
        }

        public SigmaPresetModel LastLoadedPreset
        {
            get { return p_lastLoadedPreset; }
            set { p_lastLoadedPreset = value; }
        }

        public int V1000DelayA { get; private set; }
        public int V1000DelayB { get; private set; }

        #region ATTRIBUTES
        private IEnumerable<SigmaPresetModel> p_presets;

        private V1000Mode p_mode;

        private SigmaPresetModel p_lastLoadedPreset;
        #endregion
    }
}
