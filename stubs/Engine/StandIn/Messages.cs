// Stand-in for the native message manager and message viewer (IstiMessageManager, IstiMessageViewer)
// and the message service behind them: each account's SignMail channel, filled by SignMail calls
// made to it, with viewed flags, pause points, download URLs, greeting preferences and playback;
// the provider's Video Center channels listed in Served/videocenter.txt (shipped with it); the
// recording of a personal greeting. The clips it serves are copies of a blank placeholder clip
// (Served/blank.mp4) under the data folder: signmail/<number>-<id>.mp4, greetings/, videocenter/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using gardaLia.Engine;

namespace StandIn
{
    public class Message
    {
        public int Id, Seconds, PauseSeconds, ViewId;
        public string FromNumber, FromName, Owner;
        public DateTime Time;
        public bool Viewed;
        public string Url { get { return Messages.Address("signmail", Owner + "-" + Id); } }
    }

    /// <summary>A Video Center channel, or a program (sub-category) of one.</summary>
    public class VideoChannel
    {
        public uint Id;
        public string ShortName, LongName;
        public readonly List<VideoChannel> Programs = new List<VideoChannel>();
        public readonly List<Video> Videos = new List<Video>();
    }

    public class Video
    {
        public int Id, Seconds;
        public string Title, Clip;
        public DateTime Time;
    }

    /// <summary>What an account has seen of the Video Center.</summary>
    public class VideoCenterSeen
    {
        public readonly HashSet<int> Viewed = new HashSet<int>();
        public DateTime LastViewed;
    }

    public static unsafe class Messages
    {
        /// <summary>The one channel an account has: its SignMail inbox.</summary>
        public const uint SignMailChannel = 1;
        public const int MaxSignMail = 100;
        static DateTime viewerOpened;
        static MessageViewerStates viewerState;
        /// <summary>The account whose personal greeting is being recorded (or was, until kept or discarded).</summary>
        static Account greetingRecorder;
        static List<VideoChannel> channels;
        static readonly Dictionary<Account, VideoCenterSeen> seen = new Dictionary<Account, VideoCenterSeen>();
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

        /// <summary>The signed-in account's message list is known (after sign-in) or has changed; the count of new Video Center videos goes with it.</summary>
        public static void ListChanged(string itemId)
        {
            Notify(MessageResponseEnum.MessageListGetResult, itemId);
            NewVideosSignal();
        }

        /// <summary>A SignMail left by <paramref name="from"/> (default: the signed-in account; a test may name another) in the mailbox of <paramref name="toNumber"/>; false when that number has no mailbox or it is full.</summary>
        public static bool Deliver(string toNumber, int seconds, Account from = null)
        {
            Account to;
            from = from ?? A;
            if (from == null || !Host.Accounts.TryGetValue(SimCall.Digits(toNumber), out to)) return false;
            var m = new Message { FromNumber = from.Number, FromName = from.Name, Seconds = seconds, Time = DateTime.UtcNow, Owner = to.Number };
            lock (to) { if (to.Messages.Count >= MaxSignMail) return false; m.Id = to.NextId++; to.Messages.Add(m); }
            Clip("signmail", to.Number + "-" + m.Id, "blank.mp4", true);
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
            if (FindVideo(id) != null)
            {
                VideoCenterSeen s = Seen(A);
                if (s == null) return;
                lock (s) { s.Viewed.Add(id); s.LastViewed = DateTime.UtcNow; }
                Notify(MessageResponseEnum.MessageViewedResult, id.ToString());
                if (Host.Signals != null) Signals.Raise(Host.Signals.LastViewedVideoCenter, new DateTimeOffset(s.LastViewed).ToUnixTimeSeconds());
                NewVideosSignal();
                return;
            }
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
            Video v = FindVideo(id);
            string url = m != null ? m.Url : v != null ? Clip("videocenter", v.Id.ToString(), v.Clip, false) : null;
            if (url != null) Notify(list ? MessageResponseEnum.MessageDownloadUrlListGetResult : MessageResponseEnum.MessageDownloadURLGetResult, new object[] { requestId, url, m != null ? m.ViewId + 1 : 1 });
        }

        /// <summary>Seconds of the message at this URL, or -1.</summary>
        public static int DurationOf(string url)
        {
            foreach (Account a in Host.Accounts.Values)
                lock (a) foreach (Message m in a.Messages) if (m.Url == url) return m.Seconds;
            foreach (Video v in AllVideos())
                if (Address("videocenter", v.Id.ToString()) == url) return v.Seconds;
            return -1;
        }

        public static void ViewerOpen() { viewerOpened = DateTime.UtcNow; }
        /// <summary>Closes the viewer: a recording stops, a greeting recorded and not kept is dropped.</summary>
        public static void ViewerClose()
        {
            viewerOpened = default(DateTime);
            Host.Media.Recording = false;
            if (greetingRecorder != null) Drop(GreetingPath(greetingRecorder, "recorded"));
            greetingRecorder = null;
            viewerState = MessageViewerStates.Closed;
        }
        /// <summary>Milliseconds since the viewer opened, 0 when closed.</summary>
        public static long ViewerTime() { return viewerOpened == default(DateTime) ? 0 : (long)(DateTime.UtcNow - viewerOpened).TotalMilliseconds; }

        /// <summary>Recording while the engine records (a SignMail or a greeting), else the viewer's last reported state.</summary>
        public static MessageViewerStates ViewerState() { return Host.Media.Recording ? MessageViewerStates.Recording : viewerState; }

        static void Report(MessageViewerStates state)
        {
            viewerState = state;
            Host.Notify(CCIAppNotifyEnum.FilePlayState, (uint)state, 0);
        }

        // Clips: files under the data folder, written from a placeholder shipped in Served/.
        public static string Address(string folder, string name) { return new Uri(Path.Combine(PropertyStore.DataFolder, folder, name + ".mp4")).AbsoluteUri; }

        /// <summary>Writes the shipped <paramref name="clip"/> to &lt;data&gt;/folder/name.mp4 (kept if there and not <paramref name="overwrite"/>); returns its address.</summary>
        public static string Clip(string folder, string name, string clip, bool overwrite)
        {
            string path = new Uri(Address(folder, name)).LocalPath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            if (overwrite || !File.Exists(path))
                using (Stream from = typeof(Messages).Assembly.GetManifestResourceStream("StandIn." + clip))
                using (FileStream to = File.Create(path))
                    from.CopyTo(to);
            return Address(folder, name);
        }

        // Greetings: the provider's default one, and the personal one an account records and keeps.
        static string GreetingPath(Account a, string kind) { return new Uri(Address("greetings", a.Number + "-" + kind)).LocalPath; }
        static void Drop(string path) { if (File.Exists(path)) File.Delete(path); }

        /// <summary>Both addresses of a greeting clip; the program adds its own query arguments to them.</summary>
        static SignMailGreetingInfoItem Greeting(string url) { return new SignMailGreetingInfoItem { Url1 = url + "?greeting", Url2 = url + "?greeting" }; }

        public static SignMailGreetingInfoItem DefaultGreeting() { return Greeting(Clip("greetings", "default", "blank.mp4", false)); }

        /// <summary>The account's personal greeting, null until one has been recorded and kept.</summary>
        public static SignMailGreetingInfoItem PersonalGreeting(Account a)
        {
            return a != null && File.Exists(GreetingPath(a, "personal")) ? Greeting(new Uri(GreetingPath(a, "personal")).AbsoluteUri) : null;
        }

        /// <summary>The greeting recorded and not yet kept, or null.</summary>
        public static SignMailGreetingInfoItem RecordedGreeting()
        {
            Account a = greetingRecorder;
            return a != null && !Host.Media.Recording && File.Exists(GreetingPath(a, "recorded")) ? Greeting(new Uri(GreetingPath(a, "recorded")).AbsoluteUri) : null;
        }

        /// <summary>Records a personal greeting for the signed-in account; a new take replaces the last one.</summary>
        public static void GreetingRecord()
        {
            Account a = A;
            if (a == null || Host.Media.Recording) return;
            Drop(GreetingPath(a, "recorded"));
            greetingRecorder = a;
            Host.Media.Recording = true;
            Report(MessageViewerStates.Recording);
        }

        /// <summary>Stops a greeting recording; the take is kept aside until it is uploaded or dropped.</summary>
        public static void RecordStop()
        {
            Account a = greetingRecorder;
            if (a == null || !Host.Media.Recording) return;
            Host.Media.Recording = false;
            Clip("greetings", a.Number + "-recorded", "blank.mp4", true);
            Report(MessageViewerStates.RecordFinished);
        }

        /// <summary>Uploads the take: it becomes the account's personal greeting.</summary>
        public static void GreetingUpload()
        {
            Account a = greetingRecorder;
            if (a == null || RecordedGreeting() == null) { Report(MessageViewerStates.Error); return; }
            Report(MessageViewerStates.Uploading);
            File.Copy(GreetingPath(a, "recorded"), GreetingPath(a, "personal"), true);
            File.Delete(GreetingPath(a, "recorded"));
            greetingRecorder = null;
            Report(MessageViewerStates.UploadComplete);
        }

        // The Video Center: channels, their programs and videos, read once from Served/videocenter.txt.
        public const uint FirstVideoChannel = 100, FirstProgram = 1000;
        public const int FirstVideo = 100000;

        public static List<VideoChannel> Channels()
        {
            lock (seen)
            {
                if (channels != null) return channels;
                channels = new List<VideoChannel>();
                int programs = 0, videos = 0;
                using (Stream s = typeof(Messages).Assembly.GetManifestResourceStream("StandIn.videocenter.txt"))
                using (var r = new StreamReader(s))
                    for (string line; (line = r.ReadLine()) != null;)
                    {
                        string[] f = line.Split('\t');
                        if (line.StartsWith("#") || f.Length < 7) continue;
                        VideoChannel c = channels.FirstOrDefault(x => x.ShortName == f[0]);
                        if (c == null) channels.Add(c = new VideoChannel { Id = FirstVideoChannel + (uint)channels.Count, ShortName = f[0], LongName = f[1] });
                        if (f[2].Length > 0)
                        {
                            VideoChannel p = c.Programs.FirstOrDefault(x => x.LongName == f[2]);
                            if (p == null) c.Programs.Add(p = new VideoChannel { Id = FirstProgram + (uint)programs++, ShortName = f[2], LongName = f[2] });
                            c = p;
                        }
                        c.Videos.Add(new Video { Id = FirstVideo + videos++, Title = f[3], Seconds = int.Parse(f[4]), Time = DateTime.UtcNow.Date.AddDays(-int.Parse(f[5])), Clip = f[6] });
                    }
                return channels;
            }
        }

        static IEnumerable<VideoChannel> AllChannels() { return Channels().SelectMany(c => c.Programs.Prepend(c)); }
        static IEnumerable<Video> AllVideos() { return AllChannels().SelectMany(c => c.Videos); }

        /// <summary>The channel or program with this id, or null.</summary>
        public static VideoChannel Channel(uint id) { return AllChannels().FirstOrDefault(c => c.Id == id); }

        public static Video FindVideo(int id) { return AllVideos().FirstOrDefault(v => v.Id == id); }

        public static VideoCenterSeen Seen(Account a)
        {
            if (a == null) return null;
            lock (seen) return seen.TryGetValue(a, out VideoCenterSeen s) ? s : seen[a] = new VideoCenterSeen();
        }

        public static bool Viewed(int videoId) { VideoCenterSeen s = Seen(A); if (s == null) return false; lock (s) return s.Viewed.Contains(videoId); }

        /// <summary>Sends the count of videos the signed-in account has not viewed, posted since it last viewed one.</summary>
        static void NewVideosSignal()
        {
            VideoCenterSeen s = Seen(A);
            if (s == null || Host.Signals == null) return;
            int count;
            lock (s) count = AllVideos().Count(v => !s.Viewed.Contains(v.Id) && v.Time > s.LastViewed);
            Signals.Raise(Host.Signals.NewVideoCenterMessages, count);
        }
    }
}
