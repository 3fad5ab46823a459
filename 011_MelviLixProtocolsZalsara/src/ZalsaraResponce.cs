using System;
using Core.Framework.Services.Events;

namespace MelviLix.Protocols.Zalsara
{
    /// <summary>
    /// Reply type for this protocol; Args carries the event data of the reply.
    /// </summary>
    public class ZalsaraResponce : ConnectionResponse
    {
        private EventArgs bt;
        public override string Name
        {
            get { return "ZalsaraProtocol"; }
        }
        public EventArgs Args { get => bt; set => bt = value; }
    }
}
