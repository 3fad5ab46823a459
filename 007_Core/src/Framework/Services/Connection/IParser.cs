/*
 * Contract for parsing an IProtocol into an integer result.
 */
namespace Core.Framework.Services.Connection
{
    public interface IParser
    {
        int Parse(IProtocol protocol);
    }
}
