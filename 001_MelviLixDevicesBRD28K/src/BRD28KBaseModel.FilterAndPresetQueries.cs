using System;
using MelviLix.Audio.Components;
using Core.Framework;
using Caliburn.Micro;
using Core.Framework.Services.Events;
using System.Windows;
using System.Windows.Threading;
using MelviLix.Protocols.Zalsara;
using System.Threading.Tasks;
namespace MelviLix.Devices.BRD28K
{
    public abstract partial class BRD28KBaseModel : DeviceBase,
        IHandle<ConnectionResponse>
    {
        /// <summary>
        /// Turns on one filter band on DSP A (dspid 0) or DSP B (any other id). The band uses three
        /// consecutive slots: paramid is frequency, paramid + 1 is gain, paramid + 2 is slope or Q.
        /// Indexes paramid to paramid + 2 must exist in that DSP's Parameters.
        /// </summary>
        public async Task<ParamValueEventArgs> EnableFilter(int dspid, int paramid, FilterType type)
        {
            var dsp = dspid == 0 ? DspA : DspB;
            // Local defaults are written before the device hears anything, so the model already
            // shows 1000 Hz, 0 gain and the shape value while the awaits below run.
            dsp.Parameters[paramid].Value = 1000f;
            dsp.Parameters[paramid + 1].Value = 0;

            // Shelving kinds (BAND, LSBOOST) get 0.8 in the third slot; every other kind gets 1.41
            // there.
            if (type == FilterType.BAND || type == FilterType.LSBOOST)
                dsp.Parameters[paramid + 2].Value = 0.8f;
            else
                dsp.Parameters[paramid + 2].Value = 1.41f;

            // Every slot is registered with the same filter type, and the third slot is SLOPE for
            // shelving kinds and Q for the rest. A FilterType not listed here registers nothing,
            // but the defaults above are still set and the frequency below is still sent.
            switch (type)
            {
                // BAND is registered under the HS filter type with the high-shelf frequency
                // subtype.
                case FilterType.BAND:
                    await SetParameterInfo(dspid, paramid, BRD28KAvailableParametersType.TYPE_HS_FILTER, BRD28KAvailableParametersType.SUBTYPE_FREQ_HS);
                    await SetParameterInfo(dspid, paramid + 1, BRD28KAvailableParametersType.TYPE_HS_FILTER, BRD28KAvailableParametersType.SUBTYPE_BOOST);
                    await SetParameterInfo(dspid, paramid + 2, BRD28KAvailableParametersType.TYPE_HS_FILTER, BRD28KAvailableParametersType.SUBTYPE_SLOPE);
                    break;
                case FilterType.LSBOOST:
                    await SetParameterInfo(dspid, paramid, BRD28KAvailableParametersType.TYPE_LS_FILTER, BRD28KAvailableParametersType.SUBTYPE_FREQ_LS);
                    await SetParameterInfo(dspid, paramid + 1, BRD28KAvailableParametersType.TYPE_LS_FILTER, BRD28KAvailableParametersType.SUBTYPE_BOOST);
                    await SetParameterInfo(dspid, paramid + 2, BRD28KAvailableParametersType.TYPE_LS_FILTER, BRD28KAvailableParametersType.SUBTYPE_SLOPE);
                    break;
                case FilterType.NOTCH:
                    await SetParameterInfo(dspid, paramid, BRD28KAvailableParametersType.TYPE_PK_FILTER, BRD28KAvailableParametersType.SUBTYPE_FREQ_PEAK);
                    await SetParameterInfo(dspid, paramid + 1, BRD28KAvailableParametersType.TYPE_PK_FILTER, BRD28KAvailableParametersType.SUBTYPE_BOOST);
                    await SetParameterInfo(dspid, paramid + 2, BRD28KAvailableParametersType.TYPE_PK_FILTER, BRD28KAvailableParametersType.SUBTYPE_Q);
                    break;
                case FilterType.HPBUTT:
                    await SetParameterInfo(dspid, paramid, BRD28KAvailableParametersType.TYPE_HP_FILTER, BRD28KAvailableParametersType.SUBTYPE_FREQ);
                    await SetParameterInfo(dspid, paramid + 1, BRD28KAvailableParametersType.TYPE_HP_FILTER, BRD28KAvailableParametersType.SUBTYPE_BOOST);
                    await SetParameterInfo(dspid, paramid + 2, BRD28KAvailableParametersType.TYPE_HP_FILTER, BRD28KAvailableParametersType.SUBTYPE_Q);
                    break;
                case FilterType.LPBUTT:
                    await SetParameterInfo(dspid, paramid, BRD28KAvailableParametersType.TYPE_LP_FILTER, BRD28KAvailableParametersType.SUBTYPE_FREQ);
                    await SetParameterInfo(dspid, paramid + 1, BRD28KAvailableParametersType.TYPE_LP_FILTER, BRD28KAvailableParametersType.SUBTYPE_BOOST);
                    await SetParameterInfo(dspid, paramid + 2, BRD28KAvailableParametersType.TYPE_LP_FILTER, BRD28KAvailableParametersType.SUBTYPE_Q);
                    break;
                case FilterType.HPBUTTFORT:
                    await SetParameterInfo(dspid, paramid, BRD28KAvailableParametersType.TYPE_HP_BUTT_FILTER, BRD28KAvailableParametersType.SUBTYPE_FREQ);
                    await SetParameterInfo(dspid, paramid + 1, BRD28KAvailableParametersType.TYPE_HP_BUTT_FILTER, BRD28KAvailableParametersType.SUBTYPE_BOOST);
                    await SetParameterInfo(dspid, paramid + 2, BRD28KAvailableParametersType.TYPE_HP_BUTT_FILTER, BRD28KAvailableParametersType.SUBTYPE_Q);
                    break;
                case FilterType.LPBUTTFORT:
                    await SetParameterInfo(dspid, paramid, BRD28KAvailableParametersType.TYPE_LP_BUTT_FILTER, BRD28KAvailableParametersType.SUBTYPE_FREQ);
                    await SetParameterInfo(dspid, paramid + 1, BRD28KAvailableParametersType.TYPE_LP_BUTT_FILTER, BRD28KAvailableParametersType.SUBTYPE_BOOST);
                    await SetParameterInfo(dspid, paramid + 2, BRD28KAvailableParametersType.TYPE_LP_BUTT_FILTER, BRD28KAvailableParametersType.SUBTYPE_Q);
                    break;
            }
            // Only the frequency is sent to the device. Its result is what the caller gets, and it
            // is sent after all the SetParameterInfo calls have finished.
            return await SetParameter(dspid, paramid, 1000f);

        }


        /// <summary>
        /// When offline, the third argument is the simulated answer: an OK status and the name
        /// "DEMO_PRESET".
        /// </summary>
        public async Task<PresetNameLoadedEventArgs> GetPresetName(int presetId)
        {
            return await StatusDependentCommandInvokerHelper<PresetNameLoadedEventArgs>
                (KarbusRequestFactory.MicroGetPresetName(ID, presetId),
                OnPresetNameLoaded,
                new PresetNameLoadedEventArgs(KarbusProtocolManager.KARBUS_OK, presetId,
                       "DEMO_PRESET"));
        }

#if BRD28K_ABSENT_CALLS
        /// <summary>
        /// When offline, the simulated answer always reports the preset as valid, with an OK
        /// status.
        /// </summary>
        public async Task<PresetValidityCompletedEventArgs> PresetValidityCompletedCheck(int presetId)
        {
            return await StatusDependentCommandInvokerHelper<PresetValidityCompletedEventArgs>
                (KarbusRequestFactory.MicroCheckValidity(presetId, 0x00000001),
                OnPresetValidityCompleted,
                new PresetValidityCompletedEventArgs(KarbusProtocolManager.KARBUS_OK, presetId, true));
        }
#endif


    }
}
