/*
 * Holds a Monitor lock on the given object from construction until Dispose, so it is meant to
 * scope a using block. The lock is entered in the constructor and exited only in Dispose(true).
 */
namespace gardaLia.Devices
{
    using System;
    using System.Runtime.InteropServices;
    using System.Threading;

    public class ScopeLock : IDisposable
    {
        private object m_pObject;

        public ScopeLock(object pObj)
        {
            m_pObject = pObj;
            Monitor.Enter(m_pObject);
            GC.KeepAlive(this);
        }

        private void ___dispose()
        {
            Monitor.Exit(m_pObject);
            GC.KeepAlive(this);
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The finalizer path leaves the lock alone; Monitor.Exit only succeeds on the thread
            // that holds the lock.
            if (disposing)
            {
                ___dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
