/*
 * Carries the integer result code of a store operation, fixed at construction and read-only
 * afterwards.
 */
using System;

namespace MelviLix.Devices.BlueLine
{
    public class StoreCompletedEventArgs : EventArgs
    {
        private int result;

        public int Result
        {
            get { return this.result; }
            private set { this.result = value; }
        }

        public StoreCompletedEventArgs(int result)
        {
            Result = result;
        }
    }
}
