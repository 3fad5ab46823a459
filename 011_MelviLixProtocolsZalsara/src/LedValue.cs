/*
 * Names LED states; Good and LED_RING_ALL_OFF are aliases of On and Off.
 */
namespace MelviLix.Protocols.Zalsara
{
    public enum LedValue
    {
        Off = 0,
        On = 1,
        Good = On,
        LED_RING_ALL_OFF = Off,
    }
}
