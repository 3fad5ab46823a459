/*
 * Describes a UI entity by its name and an integer Guid.
 */
using System;
using Core.Framework.Services.Preset;

namespace Core.Framework.Services.UI
{
    public interface IUIEntityInfo
    {
        String Name { get; set; }
        int Guid { get; set; }
    }
}
