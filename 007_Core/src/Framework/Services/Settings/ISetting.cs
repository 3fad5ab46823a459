/*
 * A setting that reports whether it is at its default and can save itself.
 */
using System;

namespace Core.Framework.Services.Settings
{
    public interface ISetting
    {
        Boolean IsDefault { get; }
        void Save();
    }
}
