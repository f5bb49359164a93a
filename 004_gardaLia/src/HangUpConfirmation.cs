using System.Threading;
using System.Threading.Tasks;

namespace gardaLia
{
    /// <summary>
    /// Asks whether to end a call; the question is withdrawn (as "no") when the call ends by itself.
    /// </summary>
    public static class HangUpConfirmation
    {
        private static CancellationTokenSource _pending;

        public static async Task<bool> ShowConfirmation(string message, string caption)
        {
            var tokenSource = new CancellationTokenSource();
            _pending = tokenSource;
            try
            {
                return await MessageBoxEx.ShowConfirmation(message, caption, tokenSource.Token);
            }
            finally
            {
                if (_pending == tokenSource)
                    _pending = null;
            }
        }

        /// <summary>Closes an open confirmation.</summary>
        public static void Cancel()
        {
            _pending?.Cancel();
        }
    }
}
