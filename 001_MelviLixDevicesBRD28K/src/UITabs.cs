using MelviLix.Devices.BRD28K.UI.ViewModels;

namespace MelviLix.Devices.BRD28K
{
    /// <summary>
    /// Keys of the screens the UI plug-in exports. UIFactory looks a screen up by the int Guid of
    /// the device's UI entity, so each key is the UIGuid that its screen declares.
    /// </summary>
    static class UITabs
    {
        public const int Matrix = (int)Brd28KUITypes.AllChannels;
        public const int Input = (int)Brd28KUITypes.Input;
        public const int Output = (int)Brd28KUITypes.Output;
        public const int Generic = (int)Brd28KUITypes.Factory;
        public const int InputH = (int)Brd28KUITypes.General;
        public const int Configuration = (int)Brd28KUITypes.Configuration;
        public const int Ausio = (int)Brd28KUITypes.OutputConfiguration;
        public const int DetailedMatrix = (int)Brd28KUITypes.Preset;
    }
}
