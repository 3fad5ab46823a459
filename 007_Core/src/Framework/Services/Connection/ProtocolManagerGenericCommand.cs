/*
 * Holds one shared, read-only command-name string for discovery.
 */
namespace Core.Framework.Services.Connection
{
	public class ProtocolManagerGenericCommand
	{
        public static readonly string DiscoveryCommand = "DiscoveryCommand";
	}
}
