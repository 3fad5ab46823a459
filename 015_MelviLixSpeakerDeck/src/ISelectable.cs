/*
 * Gives each deck entity a read-write selection flag, which IDeckEntity inherits.
 */
namespace MelviLix.SpeakerDeck
{
    public interface ISelectable
    {
        bool IsSelected { get; set; }
    }
}
