/*
 * Named protocol message that holds a settable command string and a parameter array.
 */
using System;

namespace Core.Framework.Services.Connection
{
    public interface IProtocol
    {
        string Command { get; set; }
        String Name { get;}
        object[] Params { get; set; }
    }
}
