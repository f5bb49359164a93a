/*
 * Roots a delegate that takes an int so native code can call it through a function pointer. The
 * constructor allocates a GCHandle on the delegate and keeps the pointer built from it; disposal
 * frees the handle. Ending each method with GC.KeepAlive(this) keeps the object from being
 * finalized while its handle is in use.
 */
namespace gardaLia.Engine
{
    using System;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    internal class IntCallbackHandle : IDisposable
    {
        private IntPtr m_managedPointer = IntPtr.Zero;
        /// <summary>
        /// While this handle is allocated the delegate cannot be collected, and the pointer in
        /// m_managedPointer stays usable.
        /// </summary>
        private GCHandle m_gcHandle;

        public IntCallbackHandle(Delegate del)
        {
            IntPtr functionPointerForDelegate;
            GCHandle handle = GCHandle.Alloc(del);
            this.m_gcHandle = handle;
            // Obtained only once the delegate is rooted, so the pointer never refers to a
            // collectable delegate.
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
            // Either branch frees the handle; the true branch is reached through the public
            // Dispose, which also suppresses finalization.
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
