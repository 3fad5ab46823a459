/*
 * Declares a request type whose only member is a constructor that calls ConnectionRequest's
 * parameterless constructor.
 */
using Core.Framework.Services.Events;

namespace MelviLix.Protocols.Zalsara
{
    public class KarbusRequest : ConnectionRequest
    {
        public KarbusRequest()
            : base()
        {
        }
    }
}
