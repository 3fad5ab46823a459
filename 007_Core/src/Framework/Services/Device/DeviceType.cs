namespace Core.Framework.Services.Device
{
    /// <summary>
    /// Device type values with a meaning of their own; Unknown is no type byte a board reports.
    /// </summary>
    public enum DeviceType
    {
        Unknown = -1
    }
}
