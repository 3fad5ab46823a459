/*
 * Carries one command or its result between the connection and USBManager. Command selects the
 * operation, Params is a positional array whose layout depends on the command, and ID is copied
 * from a request to its response so the two can be matched. ReadCallback is the signature of
 * USBManager.Callback.
 */
using System;
using System.Runtime.InteropServices;
using Core.Framework.Services;
using Core.Framework.Services.Events;
using Core.Framework.Services.Connection;

namespace MelviLix.Connection.USB
{
    public delegate void ReadCallback(IProtocol protocol);
    class ProtocolUSB : IProtocol
    {
        public String Name
        {
            get
            { return "USB Protocol"; }
        }
        private String m_command;
        public String Command
        {
            get
            {
                return m_command;
            }
            set
            {
                m_command = value;
            }
        }
        private Object[] m_params;
        public Object[] Params
        {
            get
            {
                return m_params;
            }
            set
            {
                m_params = value;
            }
        }
        private Guid m_ID;
        public Guid ID
        {
            get
            {
                return m_ID;
            }
            set
            {
                m_ID = value;
            }
        }
    }
}
