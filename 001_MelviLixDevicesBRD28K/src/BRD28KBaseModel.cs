/*
 * Defines the shared base for a device model: it stores the device's firmware versions, V1000
 * mode, two SigmaDsp objects, pending preset ids and amplifier control, and exposes completion
 * events for parameter, preset, mode and delay requests. It implements Caliburn.Micro's IHandle
 * for ConnectionResponse messages. Concrete subclasses supply configuration import and export.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Caliburn.Micro;
using Core.Framework;
using Core.Framework.Services.Events;
using Core.Framework.Services.Preset;
using MelviLix.Protocols.Zalsara;

namespace MelviLix.Devices.BRD28K
{
    [DebuggerDisplay("ID = {ID} Name = {Name} FW = {FirmVersion} MCU={McuFirmwareVersion} DSP = {DspFirmwareVersion} SN ={SerialNumber}")]
    public abstract partial class BRD28KBaseModel : DeviceBase, IHandle<ConnectionResponse>, IHandle
    {
        #region Fields
        const int LAST_PRESET_ID_ADDR = 12;

        /// <summary>
        /// The declaration binds a native export that writes its result through a float pointer.
        /// Callers therefore need an unsafe context and a fixed or stack-allocated float. If the
        /// DLL cannot be loaded, the first call throws DllNotFoundException.
        /// </summary>
        [DllImport("kasigmalib.dll", EntryPoint = "KASLIB_ConvToFloat")]
        private static extern unsafe int KASLIB_ConvToFloat(int subType, uint app_data,
                float* param_value, uint max_app_val);

        // Backing fields.
        Version m_McuFirmwareVersion;
        Version m_DspFirmwareVersion;
        V1000Mode m_V1KMode;
        SigmaDsp dsp1;
        SigmaDsp dsp2;
        int m_LoadChannelPresetId;
        int m_LoadV1KPresetId;
        int m_LoadMasterPresetId;
        bool m_LastRequestedStereoModeLink;

        Amplifier _ampControl;

        #endregion

        #region Abstract members

        /// <summary>
        /// Each concrete device model decides how a preset's contents map onto its own settings.
        /// </summary>
        public abstract void ImportConfiguration(IPresetInfo presetInfo);

        /// <summary>
        /// Export is asynchronous, so the resulting IPresetInfo is available only once the returned
        /// Task completes.
        /// </summary>
        public abstract Task<IPresetInfo> ExportConfiguration();

        #endregion

        #region Events

        /// <summary>
        /// Field-like events stay null until a handler subscribes, so code that raises them has to
        /// allow for no subscribers.
        /// </summary>
        public event EventHandler<ParamValueEventArgs> SetParamValueCompleted;

        public event EventHandler<ParamValueEventArgs> GetParamValueCompleted;

        public event EventHandler<GetParamInfoEventArgs> GetParamInfoCompleted;

        public event EventHandler<SetParamInfoEventArgs> SetParamInfoCompleted;

        public event EventHandler<FilterTypeChangedEventArgs> FilterTypeChenged;

        public event EventHandler<PresetNameLoadedEventArgs> PresetNameLoaded;

        public event EventHandler<PresetLoadedSavedEventArgs> PresetLoaded;

        public event EventHandler<PresetLoadedSavedEventArgs> PresetSaved;

        public event EventHandler<PresetLoadedSavedEventArgs> GetLastPresetIdCompleted;

        public event EventHandler<GetAnythingChangedEvetArgs> GetAnythingChangedCompleted;

        public event EventHandler<GetV1000ModeCompletedEventArgs> GetV1000ModeCompleted;

        public event EventHandler<SetV1000ModeCompletedEventArgs> SetV1000ModeCompleted;

        public event EventHandler<PresetLoadedSavedEventArgs> V1000PresetLoaded;

        public event EventHandler<PresetLoadedSavedEventArgs> GetLastV1000PresetIdCompleted;

        public event EventHandler<SetParameterCompletedEventArgs> SetV1000DelayCompleted;

        public event EventHandler<GetV1000DelayCompletedEventArgs> GetV1000DelayCompleted;

        #endregion
    }
}
