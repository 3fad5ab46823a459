/*
 * Carries one step's Input, Output and Next state between a machine and its states; dictionary
 * entries stay across steps until the context is replaced.
 */
using System.Collections.Generic;

namespace Core.Framework.GenericStateMachine
{
    public class Context : Dictionary<string, object>, IContext
    {
        #region Implementation of IContext

        public object Input
        {
            get;
            set;
        }

        public object Output { get;set;}

        public State Next { get; set;}

        #endregion
    }
}
