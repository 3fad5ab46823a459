/*
 * Names the two possible outcomes of a speaker deck preset: exported or error.
 */
namespace MelviLix.SpeakerDeck
{
    public enum SpeakerDeckPresetResult
    {
        SuccesfullExported,

        Error
    }
}
