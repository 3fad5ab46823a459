namespace MelviLix.SpeakerDeck.Controls
{
    /// <summary>
    /// Enumeration, Walk through of dependencyProperty AdornerPlacement for DragResizer
    /// </summary>
    public enum AdornerPlacement
    {
        /// <summary>
        /// Inside and Outside are the only placements; no value means no placement.
        /// </summary>
        Inside,
        Outside
    }
}
