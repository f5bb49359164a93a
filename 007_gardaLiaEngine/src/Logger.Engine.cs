using System;
using System.Collections.Generic;
using StandIn;

namespace gardaLia.Engine
{
    public partial class Logger
    {
        /// <summary>Trace text from the native engine.</summary>
        private static unsafe void UnmanagedTrace(std.cp* message)
        {
            Trace(Strings.Read(message), TraceCategory.Engine);
        }

        /// <summary>The trace categories that can be switched on in the trace window.</summary>
        public static IEnumerable<string> GetAllDebugTraces()
        {
            return Enum.GetNames(typeof(TraceCategory));
        }
    }

    public unsafe partial class MediaFormat
    {
        /// <summary>Opens the media; its duration is known for the engine's own SignMail messages.</summary>
        public bool OpenSynchronously()
        {
            int seconds = Messages.DurationOf(m_url);
            Uri uri;
            bool exists = Uri.TryCreate(m_url, UriKind.Absolute, out uri) && uri.IsFile && System.IO.File.Exists(uri.LocalPath);
            if (seconds < 0 && !exists)
                return false;
            dmq();
            m_context = (AVFormatContext*)Module1.@new((uint)sizeof(AVFormatContext));
            m_context->duration = Math.Max(seconds, 0) * 1000000L;
            return true;
        }

        private void dmq()
        {
            if (m_context != null)
            {
                Module1.delete(m_context, (uint)sizeof(AVFormatContext));
                m_context = null;
            }
        }
    }
}
