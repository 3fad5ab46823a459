/*
 * Two UI kinds, each pinned to an explicit integer code.
 */
namespace MelviLix.Devices.Concert.UI.ViewModels
{
    enum ConcertUIType : int
    {
        Generic = 27,
        General = 39,
    }
}
