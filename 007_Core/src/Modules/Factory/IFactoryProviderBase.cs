namespace Core.Modules.Factory
{
    /// <summary>
    /// Marks the factories that answer requests on the event aggregator.
    /// </summary>
    public interface IFactoryProviderBase
    {
    }
}
