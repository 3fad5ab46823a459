using System;

namespace MelviLix.SpeakerDeck
{
    /// <summary>
    ///     Controls entities, sides of an deck, that are groupable.
    /// </summary>
    public interface IGroupable
    {
        /// <summary>
        ///     Gets the ID. Unique ID of the entity
        /// </summary>
        Guid ID { get; }

        /// <summary>
        ///     Gets or sets the parent ID. Entity Dependecy.
        /// </summary>
        /// <value>The parent ID.</value>
        Guid ParentID { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance is part of a Group. Grouped.
        /// </summary>
        /// <value><c>true</c> if this instance is group; otherwise, <c>false</c>.</value>
        bool IsGroup { get; set; }
    }
}
