/*
 * Numeric identifiers for UI sections and channel selections, with each channel enum reserving 0
 * for None.
 */
namespace MelviLix.Devices.RedLineV2.UI.ViewModels
{
    /// <summary>
    /// FactorySpk and Factory share the value 5, so they compare equal, and converting 5 back to a
    /// name may give either one.
    /// </summary>
    internal enum PelritoUITypes
    {
        Input = 2,
        Output = 3,
        Routing = 4,
        FactorySpk = 5,
        Factory = 5,
        FactorySub = 6,
        FactoryXlr = 7,
        Preset = 8,
        Delay = 9,
        InputKrm33 = 12,
        Configuration = 13,
        NewPortableRouting = 32,
        NKMTConfiguration = 33,
        NKMTOutputConf = 34,
        NKMTPreset = 35,
        NKMTChannelPresets = 36,
        NKMTFactoryGeneral = 37,
        NKMTDelay = 38
    }

    public enum InputChannels
    {
        None = 0,
        Ch1 = 1,
        Ch2 = 2,
        Ch3 = 3,
        Ch4 = 4
    }

    public enum OutputChannels
    {
        None = 0,
        Out1 = 1,
        Out2 = 2,
        Out3 = 3,
    }

    public enum FactoryChannels
    {
        None = 0,
        Ch1 = 1,
        Ch2 = 2,
        Ch3 = 3
    }
}
