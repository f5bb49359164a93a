/*
 * Links the long callback handle to a native signal connection and releases both when disposed.
 * DisconnectSignal passes the connection to Module1 and nulls the field, so further calls skip the
 * release. Dispose disconnects first and frees the delegate handle in a finally block, so the
 * handle is released even if the disconnect throws.
 */
namespace gardaLia.Engine
{
    using System;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    internal partial class LongSignalHandler : LongCallbackHandle
    {
        private unsafe CstiSignalConnection* m_signalConnection;

        private void Release()
        {
            this.DisconnectSignal();
        }

        /// <summary>
        /// Called from Release and from both Dispose branches; it does nothing while the field is
        /// null.
        /// </summary>
        private unsafe void DisconnectSignal()
        {
            CstiSignalConnection* m_signalConnection = this.m_signalConnection;
            if (m_signalConnection != null)
            {
                CstiSignalConnection* ptrPtr = m_signalConnection;
                Module1.bdm(ptrPtr);
                Module1.delete((void*)ptrPtr, 40);
                // Nulling the field keeps a second call from releasing the same connection twice.
                this.m_signalConnection = null;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisconnectSignal();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                    this.DisconnectSignal();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }

        /// <summary>
        /// Callback shape for signals that deliver a single long.
        /// </summary>
        public delegate void Delegate(long value);
    }
}
