/*
 * Generic event carrying a name, a command string and a string-keyed parameter dictionary.
 */
using System;
using System.Collections.Generic;

namespace Core.Framework.Services.Events
{
    public interface IGenericEvents
    {
        String Name { get; set; }
        String Command { get; set; }
        Dictionary<string, Object> Parameters { get; set; }
    }
}
