using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace gardaLia
{
    /// <summary>
    /// Keeps one running copy of the program per user. A second start passes its command line to
    /// the first and ends: a protocol link ("scheme:number") is dialed, "/account number pin" (from
    /// the installer) is saved as a user, anything else just brings the first copy to the front.
    /// </summary>
    public static class WpfSingleInstance
    {
        public const string RestartArgument = "/restart";
        private const string AccountArgument = "/account";
        private static readonly string name = "gardaLia-" + Environment.UserName;
        private static Mutex mutex;
        private static CancellationTokenSource listening;

        public static event Action OnActivateApplication;
        public static event Action<string> OnProtocolUrlReceived;
        public static event Action<string, string> OnUserAccountReceived;

        /// <summary>
        /// True when this is the first copy (it then listens for later ones); otherwise the
        /// arguments have been handed to the first copy. A restart waits for the old copy to end.
        /// </summary>
        public static bool Make(string[] args)
        {
            bool created;
            mutex = new Mutex(true, name, out created);
            if (!created && args.Contains(RestartArgument))
            {
                try
                {
                    created = mutex.WaitOne(TimeSpan.FromSeconds(30));
                }
                catch (AbandonedMutexException)
                {
                    created = true;
                }
            }
            if (!created)
            {
                SendToFirstInstance(args);
                mutex.Dispose();
                mutex = null;
                return false;
            }
            listening = new CancellationTokenSource();
            Task.Run(() => Listen(listening.Token));
            return true;
        }

        public static void Release()
        {
            listening?.Cancel();
            if (mutex != null)
            {
                mutex.ReleaseMutex();
                mutex.Dispose();
                mutex = null;
            }
        }

        /// <summary>Raises the event the arguments stand for (also for the first copy's own command line).</summary>
        public static void ProcessArguments(string[] args)
        {
            args = args.Where(a => a != RestartArgument).ToArray();
            int account = Array.IndexOf(args, AccountArgument);
            if (account >= 0 && args.Length > account + 2)
            {
                OnUserAccountReceived?.Invoke(args[account + 1], args[account + 2]);
                return;
            }
            string link = args.FirstOrDefault(IsProtocolLink);
            if (link != null)
                OnProtocolUrlReceived?.Invoke(DialStringOf(link));
            else
                OnActivateApplication?.Invoke();
        }

        private static bool IsProtocolLink(string arg)
        {
            int colon = arg.IndexOf(':');
            // A colon after one letter is a drive ("C:\..."), not a scheme.
            return colon > 1 && arg.Take(colon).All(char.IsLetter);
        }

        /// <summary>"sip:" links are dialed whole; other schemes give what follows "scheme:" (and "//").</summary>
        private static string DialStringOf(string link)
        {
            if (link.StartsWith("sip:", StringComparison.OrdinalIgnoreCase) || link.StartsWith("sips:", StringComparison.OrdinalIgnoreCase))
                return link;
            return Uri.UnescapeDataString(link.Substring(link.IndexOf(':') + 1).TrimStart('/').TrimEnd('/'));
        }

        private static void SendToFirstInstance(string[] args)
        {
            try
            {
                using (var client = new NamedPipeClientStream(".", name, PipeDirection.Out))
                {
                    client.Connect(3000);
                    using (var writer = new StreamWriter(client))
                        writer.Write(string.Join("\n", args));
                }
            }
            catch (Exception ex) when (ex is IOException || ex is TimeoutException)
            {
            }
        }

        private static async Task Listen(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                try
                {
                    using (var server = new NamedPipeServerStream(name, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
                    {
                        await server.WaitForConnectionAsync(token);
                        using (var reader = new StreamReader(server))
                        {
                            string text = await reader.ReadToEndAsync();
                            ProcessArguments(text.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    return;
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
