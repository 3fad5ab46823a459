using System;

namespace MelviLix.Protocols.Zalsara
{
    // "Karbus" is the older name of this protocol. The device parts call the types below by
    // that name and cast between the two, so each pair is one type: one name derives from the
    // other and adds nothing but the constructors and constants its callers use.

    /// <summary>
    /// The request every builder of ZalsaraRequestFactory creates.
    /// </summary>
    public class ZalsaraRequest : KarbusRequest
    {
    }

    /// <summary>
    /// The reply every decoder of ByteToProtocolConverter creates.
    /// </summary>
    public class ZalsaraResponce : KarbusResponce
    {
    }

    public class KarbusEventArgs : ZalsaraEventArgs
    {
        public KarbusEventArgs()
            : this(KarbusProtocolManager.KARBUS_OK)
        {
        }

        public KarbusEventArgs(int result)
            : this(result, Guid.Empty)
        {
        }

        public KarbusEventArgs(int result, Guid tagid)
            : base(result, tagid)
        {
        }

        public KarbusEventArgs(int result, string message)
            : this(result)
        {
            Message = message;
        }

        /// <summary>
        /// Text that goes with the result, e.g. why an operation was cancelled.
        /// </summary>
        public string Message { get; private set; }
    }

    public class KarbusAvailableParameters : ZalsaraAvailableParameters
    {
    }

    public abstract class KarbusRequestFactory : ZalsaraRequestFactory
    {
    }

    /// <summary>
    /// Not exported: the MEF exports stay on ZalsaraProtocolManager.
    /// </summary>
    public class KarbusProtocolManager : ZalsaraProtocolManager
    {
        public static readonly int KARBUS_OK = ZALSARA_OK;
        public static readonly int KARBUS_ERROR = ZALSARA_ERROR;
    }
}
