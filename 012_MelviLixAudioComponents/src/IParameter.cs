/*
 * A remotable value with bounds. The generic form types the value and bounds and links to
 * parameters of the same type.
 */
using Core.Framework.Services.Device;

namespace MelviLix.Audio.Components
{
    public interface IParameter: IRemotableComponent
    {
        object Maximum { get; set; }
        object Minimum { get; set; }
    }

    public interface IParameter<T>: IParameter,ILinkable<IParameter<T>>, IRemotableComponent<T>
    {
        T Maximum { get; set; }
        T Minimum { get; set; }
    }


}
