namespace MFUtilities
{
    using System;
    using System.Runtime.InteropServices;

    public partial class MediaFoundationException
    {
        public MediaFoundationException(int hr) : this(hr, null)
        {
        }

        public unsafe MediaFoundationException(int hr, Exception inner) : base(null, inner)
        {
            HResult = hr;
            m_hErrorModule = Module1.LoadLibraryW("mferror.dll");
        }

        /// <summary>
        /// The code in hex, then the system text for it; Media Foundation codes (0xC00Dxxxx)
        /// are marked as such.
        /// </summary>
        public string HRToString(int hr)
        {
            string text = IsMFError(hr) ? "Media Foundation error" : Marshal.GetExceptionForHR(hr)?.Message;
            string description = $"0x{(uint)hr:X8}: {text}";
            return description.Length > m_dwDescriptionLength ? description.Substring(0, (int)m_dwDescriptionLength) : description;
        }
    }
}
