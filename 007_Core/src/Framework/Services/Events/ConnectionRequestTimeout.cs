/*
 * Coarse timeout classes for connection requests, ordered from Short to LongLong.
 */
namespace Core.Framework.Services.Events
{
    public enum ConnectionRequestTimeout
    {
        Short, Normal, Long, LongLong
    }
}
