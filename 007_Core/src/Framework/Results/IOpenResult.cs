/*
 * Caliburn.Micro result with settable configure and shutdown callbacks that each take a TChild.
 */
using System;
using Caliburn.Micro;

namespace Core.Framework.Results
{
    public interface IOpenResult<TChild> : IResult
    {
        Action<TChild> OnConfigure { get; set; }
        Action<TChild> OnShutDown { get; set; }
    }
}
