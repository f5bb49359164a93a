using System.Windows.Threading;

namespace gardaLia.Views.ExtensionMethods
{
    public static class DispatcherEM
    {
        /// <summary>
        /// True when the calling thread is not the dispatcher's thread.
        /// </summary>
        public static bool IsInvokeRequired(this Dispatcher dispatcher)
        {
            return !dispatcher.CheckAccess();
        }
    }
}
