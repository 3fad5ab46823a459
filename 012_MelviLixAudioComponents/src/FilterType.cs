namespace MelviLix.Audio.Components
{
    /// <summary>
    /// Values are explicit and must not be renumbered.
    /// </summary>
    public enum FilterType
    {
        Peaking = 4,

        HighShelving = 3,
        LowShelving = 2,
        
        HpButterworth = 16,
        LpButterworth = 48,
        
        LowPass = 17,
        HighPass = 18
    }


}
