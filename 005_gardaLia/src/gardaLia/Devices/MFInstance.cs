using System;
using MFUtilities;

namespace gardaLia.Devices
{
    /// <summary>
    /// Holds Media Foundation started (MFStartup) for as long as it lives; Dispose shuts it down once.
    /// </summary>
    public sealed class MFInstance : IDisposable
    {
        private bool m_started;

        public MFInstance()
        {
            int hr = Module1.MFStartup(Module1.MF_VERSION, 0);
            if (hr < 0)
                throw new MediaFoundationException(hr);
            m_started = true;
        }

        public void Dispose()
        {
            if (m_started)
                Module1.MFShutdown();
            m_started = false;
        }
    }
}
