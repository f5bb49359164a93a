/*
 * Reads media metadata for a URL through FFmpeg. The constructor only stores the URL and registers
 * FFmpeg's formats. Open runs OpenSynchronously on the thread pool and returns its result as a
 * task. Duration reads the format context and gives zero while that context is null.
 */
namespace gardaLia.Engine
{
    using System;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Threading.Tasks;

    public partial class MediaFormat : IDisposable
    {
        private string m_url;
        /// <summary>
        /// Starts null; Duration treats null as nothing opened yet.
        /// </summary>
        private unsafe AVFormatContext* m_context;

        public unsafe MediaFormat(string url)
        {
            this.m_url = url;
            this.m_context = null;
            // Formats are registered for every new instance, before any open attempt can run.
            Module1.av_register_all();
            GC.KeepAlive(this);
        }

        public Task<bool> Open()
        {
            // Task.Run moves the blocking open onto a thread-pool thread; the returned task
            // completes with OpenSynchronously's bool result.
            Task<bool> task = Task.Run<bool>(new Func<bool>(this.OpenSynchronously));
            GC.KeepAlive(this);
            return task;
        }

        public unsafe TimeSpan Duration
        {
            get
            {
                AVFormatContext* m_context = this.m_context;
                if(m_context != null)
                {
                    // FFmpeg stores duration in AV_TIME_BASE units of one microsecond, so a
                    // duration of 90,000,000 becomes 90 seconds.
                    var duration = TimeSpan.FromSeconds((double)m_context->duration / (double)1000000);
                    GC.KeepAlive(this);
                    return duration;
                }
                GC.KeepAlive(this);
                return TimeSpan.Zero;
            }
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // dmq runs only on the explicit disposing path.
            if (disposing)
            {
                this.dmq();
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
