using Caliburn.Micro;

namespace Core.Framework
{
    /// <summary>
    /// A coroutine result that hands back a value once it has completed.
    /// </summary>
    public interface IResult<T> : IResult
    {
        T Result { get; }
    }
}
