using Caliburn.Micro;

namespace MelviLix.SpeakerDeck
{
    /// <summary>
    /// Combines Caliburn.Micro screen lifecycle with selection and grouping, so one deck item
    /// carries all three.
    /// </summary>
    public interface IDeckEntity : IScreen, ISelectable, IGroupable
    {
        /// <summary>
        ///     Positie van het object in (pixels) Left
        /// </summary>
        double X { get; set; }

        /// <summary>
        ///     Positie Top van het object in (pixels).
        /// </summary>
        double Y { get; set; }

        /// <summary>
        ///     Gets or sets the Z index. Positie op layout van de deck.
        /// </summary>
        /// <value>The Z index.</value>
        int ZIndex { get; set; }

        /// <summary>
        ///     Hoogte in pixels
        /// </summary>
        double Height { get; set; }

        /// <summary>
        ///     Breedte in pixels
        /// </summary>
        double Width { get; set; }

        /// <summary>
        /// Untyped content, so the deck can handle items whose content type differs.
        /// </summary>
        object Content { get; }
    }

    public interface IDeckEntity<T> : IDeckEntity
    {
        /// <summary>
        /// Hides the untyped Content; an implementer must return the same object from both.
        /// </summary>
        new T Content { get; }
    }
}
