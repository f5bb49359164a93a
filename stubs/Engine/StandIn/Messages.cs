// Stand-in for the native message manager and message viewer (IstiMessageManager, IstiMessageViewer)
// and the message service behind them: each account's SignMail channel, filled by SignMail calls
// made to it, with viewed flags, pause points, download URLs, greeting preferences and playback.
using System;
using System.Collections.Generic;
using System.Linq;
using gardaLia.Engine;

namespace StandIn
{
    public class Message
    {
        public int Id, Seconds, PauseSeconds, ViewId;
        public string FromNumber, FromName;
        public DateTime Time;
        public bool Viewed;
        public string Url { get { return new Uri(System.IO.Path.Combine(PropertyStore.DataFolder, "signmail", Id + ".mp4")).AbsoluteUri; } }
    }

    public static class Messages
    {
        /// <summary>The one channel an account has: its SignMail inbox.</summary>
        public const uint SignMailChannel = 1;
        public const int MaxSignMail = 100;
        static DateTime viewerOpened;
        public static SignMailPreferences Greeting(Account a) { return a.GreetingPreferences ?? (a.GreetingPreferences = new SignMailPreferences { GreetingType = SignMailGreetingType.Default, GreetingEnabled = true, GreetingText = "" }); }

        static Account A { get { return Host.Current; } }
        static void Notify(MessageResponseEnum response, object payload) { Host.Notify(CCIAppNotifyEnum.MessageResponse, (uint)response, Host.Post(payload)); }

        public static List<Message> List()
        {
            Account a = A;
            if (a == null) return new List<Message>();
            lock (a) return a.Messages.OrderByDescending(m => m.Time).ToList();
        }

        public static Message Find(int id) { return List().FirstOrDefault(m => m.Id == id); }

        /// <summary>The signed-in account's message list is known (after sign-in) or has changed.</summary>
        public static void ListChanged(string itemId) { Notify(MessageResponseEnum.MessageListGetResult, itemId); }

        /// <summary>A SignMail left by <paramref name="from"/> (default: the signed-in account; a test may name another) in the mailbox of <paramref name="toNumber"/>; false when that number has no mailbox or it is full.</summary>
        public static bool Deliver(string toNumber, int seconds, Account from = null)
        {
            Account to;
            from = from ?? A;
            if (from == null || !Host.Accounts.TryGetValue(SimCall.Digits(toNumber), out to)) return false;
            var m = new Message { FromNumber = from.Number, FromName = from.Name, Seconds = seconds, Time = DateTime.UtcNow };
            lock (to) { if (to.Messages.Count >= MaxSignMail) return false; m.Id = to.NextId++; to.Messages.Add(m); }
            if (to == A) ListChanged(m.Id.ToString());
            return true;
        }

        public static bool Delete(int id)
        {
            Account a = A;
            if (a == null) return false;
            int n;
            lock (a) n = a.Messages.RemoveAll(m => m.Id == id);
            if (n > 0) Notify(MessageResponseEnum.MessageDeleteResult, id.ToString());
            return n > 0;
        }

        public static void DeleteAll()
        {
            Account a = A;
            if (a == null) return;
            lock (a) a.Messages.Clear();
            Notify(MessageResponseEnum.MessageDeleteAllResult, "");
        }

        public static void MarkViewed(int id)
        {
            Message m = Find(id);
            if (m == null || m.Viewed) return;
            m.Viewed = true;
            Notify(MessageResponseEnum.MessageViewedResult, id.ToString());
        }

        public static void PausePointSet(int id, int seconds, int viewId)
        {
            Message m = Find(id);
            if (m == null) return;
            m.PauseSeconds = Math.Max(0, Math.Min(seconds, m.Seconds));
            m.ViewId = viewId;
        }

        public static void UrlGet(int requestId, int id, bool list)
        {
            Message m = Find(id);
            if (m != null) Notify(list ? MessageResponseEnum.MessageDownloadUrlListGetResult : MessageResponseEnum.MessageDownloadURLGetResult, new object[] { requestId, m.Url, m.ViewId + 1 });
        }

        /// <summary>Seconds of the message at this URL, or -1.</summary>
        public static int DurationOf(string url)
        {
            foreach (Account a in Host.Accounts.Values)
                lock (a) foreach (Message m in a.Messages) if (m.Url == url) return m.Seconds;
            return -1;
        }

        public static void ViewerOpen() { viewerOpened = DateTime.UtcNow; }
        public static void ViewerClose() { viewerOpened = default(DateTime); Host.Media.Recording = false; }
        /// <summary>Milliseconds since the viewer opened, 0 when closed.</summary>
        public static long ViewerTime() { return viewerOpened == default(DateTime) ? 0 : (long)(DateTime.UtcNow - viewerOpened).TotalMilliseconds; }
    }
}
