/*
 * Imports the protocol type that the read callback delegate receives.
 */
using Core.Framework.Services.Connection;

namespace MelviLix.Connection.USB
{
    public delegate void ReadCallback(IProtocol protocol);
}
