/*
 * Carries the outcome of a private data read: an integer result code and the raw bytes read, both
 * fixed at construction.
 */
using System;


namespace MelviLix.Devices.BlueLine
{
    public class ReadPrivateDataCompletedEventArgs : EventArgs
    {
        private int result;

        public int Result
        {
            get { return this.result; }
            private set { this.result = value; }
        }

        private byte[] privateData;

        public byte[] PrivateData
        {
            get { return this.privateData; }
            private set { this.privateData = value; }
        }

        public ReadPrivateDataCompletedEventArgs(int result, byte[] privateData)
        {
            Result = result;
            // Keeps the caller's array reference itself, so later changes to that array show
            // through PrivateData.
            PrivateData = privateData;
        }
    }
}
