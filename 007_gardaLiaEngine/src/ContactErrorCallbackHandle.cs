/*
 * Holds a delegate for native contact-error callbacks. Allocating a GCHandle keeps the delegate
 * from being collected, and the function pointer taken from it is what native code can call.
 * Disposing frees the handle, after which the pointer must no longer be used. GC.KeepAlive(this)
 * at the end of each method keeps the object alive while the handle is touched.
 */
namespace gardaLia.Engine
{
    using System;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    internal class ContactErrorCallbackHandle : IDisposable
    {
        private IntPtr m_managedPointer = IntPtr.Zero;
        /// <summary>
        /// Normal GCHandle that roots the delegate for as long as it is allocated.
        /// </summary>
        private GCHandle m_gcHandle;

        public ContactErrorCallbackHandle(Delegate del)
        {
            IntPtr functionPointerForDelegate;
            GCHandle handle = GCHandle.Alloc(del);
            this.m_gcHandle = handle;
            // Taken after the handle is allocated, so the delegate cannot be collected between
            // creating the pointer and storing it.
            functionPointerForDelegate = Marshal.GetFunctionPointerForDelegate(del);
            this.m_managedPointer = functionPointerForDelegate;
            GC.KeepAlive(this);
        }

        private void ReleaseHandle()
        {
            this.m_gcHandle.Free();
            GC.KeepAlive(this);
        }

        private void ReleaseHandleOnFinalize()
        {
            this.m_gcHandle.Free();
            GC.KeepAlive(this);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The disposing and finalizer paths free the same handle; they differ only in the
            // route they take.
            if (disposing)
            {
                this.m_gcHandle.Free();
                GC.KeepAlive(this);
            }
            else
            {
                this.ReleaseHandleOnFinalize();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
