namespace MelviLix.Audio.Components.Models
{
    /// <summary>
    /// Short filter modes; values are the filter type codes.
    /// </summary>
    public enum FilterModesShort
    {
        LShelf = 2,
        HShelf = 3,
        PK1Oct = 4
    }
}
