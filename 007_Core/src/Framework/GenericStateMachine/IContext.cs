/*
 * String-keyed dictionary context that gives a state its Input, and lets the state write Output
 * and set the Next state.
 */
using System;
using System.Collections.Generic;

namespace Core.Framework.GenericStateMachine
{
    public interface IContext : IDictionary<string, object>
    {
        Object Input { get; }
        Object Output { set; }
        State Next { set; }
    }
}
