using System;
using Core.Framework.Services.Events;

namespace MelviLix.Protocols.Zalsara
{
    /// <summary>
    /// Reply type for this protocol; Args carries the event data of the reply. The decoders build
    /// ZalsaraResponce, the newer name of this type (KarbusNames.cs).
    /// </summary>
    public class KarbusResponce : ConnectionResponse
    {
        private EventArgs bt;
        public override string Name
        {
            get { return "ZalsaraProtocol"; }
        }
        public EventArgs Args { get => bt; set => bt = value; }
    }
}
