namespace MelviLix.Audio.Components
{
    /// <summary>
    /// Result which can be returned if the link is called
    /// </summary>
    public enum LinkResult
    {
        /// <summary>
        /// Error is 0, the default value.
        /// </summary>
        Error,
        Successful,
    }
}
