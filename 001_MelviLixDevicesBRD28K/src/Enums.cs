/*
 * Defines V1000Mode with explicit byte values and two KPots members.
 */
namespace MelviLix.Devices.BRD28K
{
    public enum V1000Mode
    {
        Delay = 0x01,
        Fx = 0x00,
        None = 0x02
    }

    public enum KPots
    {
        Kpot1,
        Kpot2
    }
}
