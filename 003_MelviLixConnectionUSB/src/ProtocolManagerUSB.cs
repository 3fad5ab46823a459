/*
 * Passes outgoing commands to USBManager's queue and relays numeric progress from the native
 * library. The constructor registers a hidden TextBox's window handle with KaslibApi. Each text
 * change on that box is read as an integer and passed to the static ProgressChanging action, which
 * FwUpdate_Command sets only while a firmware update runs.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Forms;
using Core.Framework.Services.Connection;
using Caliburn.Micro;

namespace MelviLix.Connection.USB
{
    [Export(typeof(ProtocolManagerUSB))]
    class ProtocolManagerUSB
    {
        public ReadCallback Callback;
        private TextBox T;
        /// <summary>
        /// Static, so one progress receiver serves every instance; while it is null, progress
        /// changes are discarded.
        /// </summary>
        internal static Action<int> ProgressChanging;
        private ILog m_Log;
        public ProtocolManagerUSB()
        {
            m_Log = LogManager.GetLog(GetType());

            T = new TextBox();
            T.TextChanged += new EventHandler(T_TextChanged);
            // Reading Handle forces the TextBox's window handle to be created on the constructing
            // thread before it is registered.
            int result = KaslibApi.KASLIB_RegUserControl(T.Handle);
        }

        private void T_TextChanged(object sender, EventArgs e)
        {
            // Convert.ToInt32 throws FormatException on empty or non-numeric text.
            int value = Convert.ToInt32(T.Text);
            if (ProgressChanging != null) ProgressChanging(value);
        }


        public string Name
        {
            get { return "FT2232D USB Protocol Manager"; }

        }

        private IProtocol m_Message;
        public IProtocol Message
        {
            get
            {
                return m_Message;
            }
            set
            {
                m_Message = value;
            }
        }

        private IParser m_Parser;

        public IParser Parser
        {
            get
            {
                return m_Parser;
            }
            set
            {
                m_Parser = value;
            }
        }


        public virtual void Read()
        {
        }

        /// <summary>
        /// Only queues the message and always returns 0. The real outcome arrives later through
        /// USBManager.Callback.
        /// </summary>
        public virtual int Write(IProtocol Message)
        {
            USBManager.AddToQueue(Message);
            return 0;
        }
    }
}
