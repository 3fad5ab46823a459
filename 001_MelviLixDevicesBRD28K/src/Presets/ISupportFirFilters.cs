/*
 * Two internal contracts, each exposing a settable list: FIR filters in one, factory preset user
 * configuration entries in the other.
 */
using System.Collections.Generic;
using MelviLix.Audio.Components;

namespace MelviLix.Devices.BRD28K.Presets
{
    internal interface ISupportFirFilters
    {
        List<FIRFilter> FirFilters { get; set; }
    }

    internal interface IOutputConfigurablePreset
    {
        List<FactoryPresetUserConfigurationInfo> Configurations { get; set; }
    }
}
