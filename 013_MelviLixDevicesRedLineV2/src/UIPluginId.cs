namespace MelviLix.Devices.RedLineV2
{
    /// <summary>
    /// Keys of the screens in UIPlugin: the int guid each screen declares as UIGuid, boxed as
    /// UIFactory looks it up (the values of PelritoUITypes, but OutputConfiguration's UIGuid is 99).
    /// </summary>
    internal static class UIPluginId
    {
        public const int InputViewModel = 2;
        public const int OutputViewModel = 3;
        public const int RoutingViewModel = 4;
        public const int FactoryViewModel = 5;
        public const int PresetsViewModel = 8;
        public const int DelayViewModel = 9;
        public const int ConfigurationViewModel = 13;
        public const int NKMTConfigurationViewModel = 33;
        public const int OutputConfigurationViewModel = 99;
        public const int NKMTPresetsViewModel = 35;
        public const int ChannelPresetManagerViewModel = 36;
        public const int FactoryGeneralViewModel = 37;
        public const int NKMTDelayViewModel = 38;
    }
}
