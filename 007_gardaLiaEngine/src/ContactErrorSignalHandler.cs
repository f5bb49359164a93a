/*
 * Ties the contact callback handle to a native signal connection and releases both on disposal.
 * DisconnectSignal hands the connection to Module1 and resets the field. The overriding Dispose
 * disconnects first and frees the delegate handle in a finally block, so the handle goes even if
 * the disconnect throws.
 */
namespace gardaLia.Engine
{
    using System;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    internal partial class ContactErrorSignalHandler : ContactErrorCallbackHandle
    {
        private unsafe CstiSignalConnection* m_signalConnection;

        private void Release()
        {
            this.DisconnectSignal();
        }

        /// <summary>
        /// Shared by Release and both Dispose paths; once the field is null the body is skipped.
        /// </summary>
        private unsafe void DisconnectSignal()
        {
            CstiSignalConnection* m_signalConnection = this.m_signalConnection;
            if (m_signalConnection != null)
            {
                CstiSignalConnection* ptrPtr = m_signalConnection;
                Module1.bdm(ptrPtr);
                Module1.delete((void*)ptrPtr, 40);
                // Resetting the field prevents a second release of the same native connection.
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
        /// Contact callback shape: a response and an hResult, with no item id;
        /// ContactManager.ContactErrorCallback and FavoritesManager.ErrorDelegate take the same two
        /// parameters.
        /// </summary>
        public delegate void Delegate(IstiContactManager.Response response, stiHResult hResult);
    }
}
