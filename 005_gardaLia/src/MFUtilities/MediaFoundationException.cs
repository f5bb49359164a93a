/*
 * An exception whose message is built from its HRESULT and which holds a native module handle that
 * FreeLibrary releases on disposal. Static fields hold an error mask, a prefix and a description
 * length.
 */
namespace MFUtilities
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    public partial class MediaFoundationException : Exception, IDisposable
    {
        private unsafe HINSTANCE__* m_hErrorModule;
        private static uint m_dwMFErrorPrefix;
        private static uint m_dwErrorMask;
        private static uint m_dwDescriptionLength;

        [DllImport("kernel32.dll")]
        private static extern unsafe int FreeLibrary(HINSTANCE__* hLibModule);

        private void ___dispose()
        {
            dispose();
        }

        private unsafe void dispose()
        {
            FreeLibrary(m_hErrorModule);
            GC.KeepAlive(this);
        }

        public override string Message
        {
            get
            {
                // The text is produced from base.HResult on every read rather than stored.
                return HRToString(base.HResult);
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsMFError(int hr)
        {
            // Keeps only the upper 16 bits and compares them with 0xC00D. For example, 0xC00D0001
            // masks to 0xC00D0000 and matches, while 0x80004005 masks to 0x80000000 and does not.
            return ((hr & unchecked((int)0xFFFF0000)) == unchecked((int)0xC00D0000));
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both branches end in dispose, so the module is freed whether this is reached from
            // Dispose() or with disposing false.
            if (disposing)
            {
                ___dispose();
            }
            else
            {
                dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

        static MediaFoundationException()
        {
            m_dwDescriptionLength = 500;
            m_dwErrorMask = 0xffff0000;
            m_dwMFErrorPrefix = 0xc00d0000;
        }
    }
}
