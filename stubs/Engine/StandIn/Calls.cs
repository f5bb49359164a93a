// Stand-in for the native IstiCall objects: a placed call rings and connects, an incoming call rings
// until answered or rejected; hold, resume, transfer, DTMF, shared text and hang-up report the
// AppNotify messages the engine sends (a SignMail call records after the greeting and is sent on hang-up, unless the viewer was closed), and a finished call is added to the account's call history.
// What the provider's servers work out while dialing comes from the callee's and the caller's records
// in accounts.txt (marks "noanswer", "mailboxfull", "encryptionrequired", "forward=NUMBER",
// "selfcertification") and from the properties the program set (interface mode, device location type).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using gardaLia.Engine;

namespace StandIn
{
    public unsafe class SimCall
    {
        public static readonly List<SimCall> All = new List<SimCall>();
        public readonly IstiCall* Ptr;
        public readonly bool Incoming;
        public readonly DateTime Start = DateTime.UtcNow;
        /// <summary>SharedText is what the user sent; RemoteText what the far end sent.</summary>
        public string DialString, RemoteName, NewDialString = "", SharedText = "", RemoteText = "";
        public bool Connected, Ended, HeldLocal, HeldRemote, DirectSignMail, LeftMessage, Encrypted;
        public IstiCall.RemoteKind Kind;
        /// <summary>The prompt the call waits on while dialing, and those the user has answered.</summary>
        public IstiCall.DialPrompt Prompt;
        readonly HashSet<IstiCall.DialPrompt> answered = new HashSet<IstiCall.DialPrompt>();
        DateTime recordStart;
        /// <summary>How long one ring of an unanswered call lasts, and the blank greeting clip plays.</summary>
        public const int RingMilliseconds = 1000, GreetingClipMilliseconds = 2000;
        public int LightRingFlashes;
        public readonly List<SharedContact> SharedContacts = new List<SharedContact>();
        public CallResult Result = CallResult.Unknown;
        public readonly List<char> Dtmf = new List<char>();
        readonly std.fq* strings = (std.fq*)NativeMemory.AllocZeroed(24 * 4);
        public readonly CstiSignal* DhviState = Signals.New();

        SimCall(string dialString, string name, bool incoming)
        {
            DialString = dialString ?? "";
            RemoteName = name ?? "";
            Incoming = incoming;
            Ptr = Handles.New<IstiCall>(this);
            lock (All) All.Add(this);
        }

        public static List<SimCall> Active() { lock (All) return All.ToList(); }
        public uint H { get { return Handles.Of(Ptr); } }
        public static SimCall Of(int h) { return Handles.Get<SimCall>(h); }
        void Notify(CCIAppNotifyEnum code, uint ev = 0) { Host.Notify(code, ev, H); if (code == CCIAppNotifyEnum.Conferencing) Core.CallConnected(this); }

        public sbyte* Str(int slot, string value) { Strings.Write(strings + slot, value); return strings[slot].c_str(); }

        /// <summary>The callee is one of the accounts the stand-in serves.</summary>
        public bool RemoteIsAccount { get { return Host.Accounts.ContainsKey(Digits(DialString)); } }
        public static string Digits(string s) { return new string((s ?? "").Where(char.IsDigit).ToArray()); }
        Account Callee { get { Account a; return Host.Accounts.TryGetValue(Digits(DialString), out a) ? a : null; } }
        /// <summary>A service number (911, 411, 611): it rings and connects.</summary>
        bool IsServiceNumber { get { string d = Digits(DialString); return d.Length == 3 && d.EndsWith("11"); } }
        /// <summary>A phone number no account answers: the call goes through relay (VRS).</summary>
        static bool IsRelay(string dialString) { return !Host.Accounts.ContainsKey(Digits(dialString)) && !dialString.Any(char.IsLetter) && Host.Normal(Digits(dialString)).Length == 11; }

        /// <summary>
        /// Places a call. A relay call from an interface mode that forbids relay is refused
        /// (<paramref name="refused"/>); otherwise the call asks its prompts, then dials.
        /// </summary>
        public static IstiCall* Dial(string dialString, string name, bool directSignMail, bool encrypted, out CallResult refused)
        {
            refused = CallResult.Unknown;
            if (Host.Current == null) return null;
            var mode = (InterfaceMode)PropertyStore.GetInt("UserInterfaceMode", 0, out _);
            if (IsRelay(dialString ?? "") && (mode == InterfaceMode.HearingMode || mode == InterfaceMode.InterpreterMode || mode == InterfaceMode.VRIMode))
            {
                refused = CallResult.VRSCallNotAllowed;
                return null;
            }
            var c = new SimCall(dialString, name, false) { DirectSignMail = directSignMail, Encrypted = encrypted };
            c.Go();
            return c.Ptr;
        }

        /// <summary>The prompt this call still needs, worked out from the accounts and the program's properties.</summary>
        IstiCall.DialPrompt NextPrompt()
        {
            string forward = Callee?.Marks.FirstOrDefault(m => m.StartsWith("forward=", StringComparison.OrdinalIgnoreCase));
            if (forward != null && !answered.Contains(IstiCall.DialPrompt.Redirected))
            {
                NewDialString = forward.Substring("forward=".Length);
                return IstiCall.DialPrompt.Redirected;
            }
            if (!IsRelay(DialString)) return IstiCall.DialPrompt.None;
            if (Host.Current?.Marks.Contains("selfcertification") == true) return IstiCall.DialPrompt.SelfCertification;
            var location = (DeviceLocationType)PropertyStore.GetInt("DeviceLocationType", (int)DeviceLocationType.Campus, out _);
            bool shared = location == DeviceLocationType.SharedWorkspace || location == DeviceLocationType.SharedLivingSpace || location == DeviceLocationType.OtherSharedSpace;
            return shared && !answered.Contains(IstiCall.DialPrompt.PublicPhone) ? IstiCall.DialPrompt.PublicPhone : IstiCall.DialPrompt.None;
        }

        /// <summary>
        /// Asks the next prompt (the call waits for ContinueDial or a hang-up), or dials: a connected
        /// call is held, the callee rings; an unanswered call goes to SignMail, an unencrypted call to a
        /// callee requiring encryption ends (a SignMail to it is taken), an invalid number is unreachable.
        /// </summary>
        void Go()
        {
            Prompt = NextPrompt();
            if (Prompt != IstiCall.DialPrompt.None) { Notify(CCIAppNotifyEnum.DirectoryResolveResult, (uint)Prompt); return; }
            foreach (SimCall other in Active()) if (other != this && other.Connected) other.Hold();
            Notify(CCIAppNotifyEnum.Dialing);
            Account callee = Callee;
            if (Digits(DialString).Length < 7 && !IsServiceNumber) { End(CallResult.RemoteSystemUnreachable); return; }
            Notify(CCIAppNotifyEnum.RemoteRingCount, 1);
            if (DirectSignMail) { Task.Run(() => ToSignMail(callee)); return; }
            if (callee != null && callee.Marks.Contains("encryptionrequired") && !Encrypted) { End(CallResult.EncryptionRequired); return; }
            if (callee != null && callee.Marks.Contains("noanswer")) { Task.Run(() => Unanswered(callee)); return; }
            Connected = true;
            Notify(CCIAppNotifyEnum.Conferencing);
        }

        /// <summary>The callee's rings before its greeting (its user setting, else its Core setting, else 8), then SignMail.</summary>
        void Unanswered(Account callee)
        {
            string value;
            int rings;
            lock (callee) if (!callee.UserSettings.TryGetValue("RingsBeforeGreeting", out value)) callee.CoreSettings.TryGetValue("RingsBeforeGreeting", out value);
            if (!int.TryParse(value, out rings)) rings = 8;
            for (int ring = 2; ring <= rings; ring++)
            {
                System.Threading.Thread.Sleep(RingMilliseconds);
                if (Ended) return;
                Notify(CCIAppNotifyEnum.RemoteRingCount, (uint)ring);
            }
            System.Threading.Thread.Sleep(RingMilliseconds);
            ToSignMail(callee);
        }

        /// <summary>The callee's mailbox takes the call: full (a direct SignMail is first answered by it), or LeaveMessage, the greeting, then RecordMessage.</summary>
        void ToSignMail(Account callee)
        {
            if (Ended) return;
            bool full;
            if (callee != null) lock (callee) full = callee.Marks.Contains("mailboxfull") || callee.Messages.Count >= Messages.MaxSignMail;
            else full = false;
            if (full)
            {
                // A direct SignMail is answered by the callee's mailbox, which then says it is full.
                if (DirectSignMail) { Connected = true; Notify(CCIAppNotifyEnum.Conferencing); }
                Notify(CCIAppNotifyEnum.MailboxFull);
                End(CallResult.RemoteHangup);
                return;
            }
            LeftMessage = true;
            Notify(CCIAppNotifyEnum.LeaveMessage);
            System.Threading.Thread.Sleep(callee == null ? 0 : GreetingMilliseconds(Messages.Greeting(callee)));
            if (Ended) return;
            recordStart = DateTime.UtcNow;
            Host.Media.Recording = true;
            Notify(CCIAppNotifyEnum.RecordMessage);
        }

        /// <summary>None when off; a text greeting is read at about 15 characters a second; a video greeting plays its clip.</summary>
        static int GreetingMilliseconds(SignMailPreferences greeting)
        {
            if (!greeting.GreetingEnabled || greeting.GreetingType == SignMailGreetingType.NONE) return 0;
            if (greeting.GreetingType == SignMailGreetingType.TEXT) return Math.Max(1000, (greeting.GreetingText ?? "").Length * 1000 / 15);
            return GreetingClipMilliseconds;
        }

        /// <summary>The user answered the prompt: the call goes on (to the new number when redirected).</summary>
        public void ContinueDial()
        {
            IstiCall.DialPrompt prompt = Prompt;
            if (prompt == IstiCall.DialPrompt.None || Ended) return;
            answered.Add(prompt);
            if (prompt == IstiCall.DialPrompt.Redirected) DialString = NewDialString;
            Account me = Host.Current;
            if (prompt == IstiCall.DialPrompt.SelfCertification && me != null) lock (me) me.Marks.Remove("selfcertification");
            Go();
        }

        /// <summary>Test hook: a call from <paramref name="from"/> (a person, or an interpreter, tech support, VRI or a hold server) arrives; a blocked number is turned away.</summary>
        public static SimCall Ring(string from, string name, IstiCall.RemoteKind kind = IstiCall.RemoteKind.Person)
        {
            Account a = Host.Current;
            if (a == null) return null;
            lock (a) if (a.Blocked.Any(b => b.ContainsDialString(from))) return null;
            var c = new SimCall(from, name, true) { Kind = kind };
            c.Notify(CCIAppNotifyEnum.IncomingCall);
            c.Notify(CCIAppNotifyEnum.Ringing, 1);
            c.Notify(CCIAppNotifyEnum.FlashLightRing);
            return c;
        }

        public void Answer()
        {
            if (!Incoming || Connected || Ended) return;
            Connected = true;
            Notify(CCIAppNotifyEnum.AnsweringCall);
            Notify(CCIAppNotifyEnum.Conferencing);
        }

        public bool HangUp() { return End(Connected ? CallResult.LocalHangup : CallResult.LocalHangupBeforeAnswer); }
        public bool Reject() { return Incoming && !Connected && End(CallResult.Rejected); }

        public void Hold()
        {
            if (!Connected || HeldLocal) return;
            HeldLocal = true;
            Notify(CCIAppNotifyEnum.HeldCallLocal);
        }

        public void Resume()
        {
            if (!HeldLocal) return;
            HeldLocal = false;
            Notify(CCIAppNotifyEnum.ResumedCallLocal);
        }

        /// <summary>Hands the remote party to <paramref name="to"/>; this call then ends.</summary>
        public bool Transfer(string to)
        {
            if (!Connected || Digits(to).Length < 7) return false;
            NewDialString = to;
            Notify(CCIAppNotifyEnum.Transferring);
            return End(CallResult.CallTransferring);
        }

        public void DtmfSend(EstiDTMFDigit digit)
        {
            if (Connected) Dtmf.Add("0123456789*#"[(int)digit]);
        }

        public void TextSend(string text)
        {
            if (!Connected) return;
            SharedText += text;
            Notify(CCIAppNotifyEnum.CallInformationChanged);
        }

        /// <summary>Test hook: the far end sends shared text.</summary>
        public void RemoteTextSend(string text)
        {
            if (!Connected) return;
            RemoteText += text;
            Notify(CCIAppNotifyEnum.CallInformationChanged);
        }

        /// <summary>Test hook: the deaf-hearing interpreting service reports its state for this call.</summary>
        public void DhviStateSet(IstiCall.DhviState state) { Signals.Raise(DhviState, (int)state); }

        /// <summary>Test hooks: the remote end holds, resumes or hangs up.</summary>
        public void RemoteHold()
        {
            if (!Connected || HeldRemote) return;
            HeldRemote = true;
            Notify(CCIAppNotifyEnum.HeldCallRemote);
        }

        public void RemoteResume()
        {
            if (!HeldRemote) return;
            HeldRemote = false;
            Notify(CCIAppNotifyEnum.ResumedCallRemote);
        }

        public bool RemoteHangUp() { return End(Connected ? CallResult.RemoteHangup : CallResult.RemoteSystemRejected); }

        /// <summary>Test hook: the remote end shares a contact card.</summary>
        public void ReceiveContact(string name, string company, string number, PhoneNumberType type)
        {
            if (!Connected) return;
            var contact = (SstiSharedContact*)NativeMemory.AllocZeroed((nuint)sizeof(SstiSharedContact));
            Strings.Write(&contact->Name, name); Strings.Write(&contact->Company, company); Strings.Write(&contact->Number, number);
            contact->PhoneNumberType = (int)type;
            Host.Signals?.RaisePointer(Host.Signals.SharedContact, contact);
            NativeMemory.Free(contact);
        }

        /// <summary>Ends the call: Disconnecting, the call-history entry, Disconnected.</summary>
        public bool End(CallResult result, bool notify = true)
        {
            lock (All) { if (Ended) return false; Result = result; Ended = true; All.Remove(this); }
            if (notify) Notify(CCIAppNotifyEnum.Disconnecting);
            Lists.AddHistory(this);
            if (LeftMessage && Host.Media.Recording)
            {
                Host.Media.Recording = false;
                bool sent = Messages.Deliver(DialString, (int)(DateTime.UtcNow - recordStart).TotalSeconds);
                if (notify) Host.Notify(CCIAppNotifyEnum.MessageResponse, (uint)MessageResponseEnum.SignMailSendResult, Host.Post(sent));
            }
            if (notify) Notify(CCIAppNotifyEnum.Disconnected);
            return true;
        }
    }
}

public unsafe partial struct IstiCall
{
    StandIn.SimCall C { get { return StandIn.SimCall.Of(_h); } }
    public void Answer() { C?.Answer(); }
    public bool HangUp() { return C != null && C.HangUp(); }
    public bool Reject() { return C != null && C.Reject(); }
    public void Hold() { C?.Hold(); }
    public void Resume() { C?.Resume(); }
    public bool Transfer(sbyte* dialString) { return C != null && C.Transfer(new string(dialString)); }
    public void DtmfToneSend(EstiDTMFDigit digit) { C?.DtmfSend(digit); }
    public void TextSend(sbyte* text) { C?.TextSend(new string(text)); }
    public sbyte* DialStringGet() { var c = C; return c == null ? null : c.Str(0, c.DialString); }
    public sbyte* RemoteNameGet() { var c = C; return c == null ? null : c.Str(1, c.RemoteName); }
    public sbyte* NewDialStringGet() { var c = C; return c == null ? null : c.Str(2, c.NewDialString); }
    public sbyte* RemoteSharedTextGet() { var c = C; return c == null ? null : c.Str(3, c.RemoteText); }
    public bool IsIncoming() { return C != null && C.Incoming; }
    public bool IsConnected() { return C != null && C.Connected && !C.Ended; }
    public bool IsHeldLocal() { return C != null && C.HeldLocal; }
    public bool IsRemoteOnNetwork() { return C != null && C.RemoteIsAccount; }
    public bool IsDirectSignMail() { return C != null && C.DirectSignMail; }
    public bool LeftMessage() { return C != null && C.LeftMessage; }
    public int ResultGet() { return C == null ? 0 : (int)C.Result; }
    public void ContinueDial() { C?.ContinueDial(); }
    public RemoteKind RemoteKindGet() { return C == null ? RemoteKind.Person : C.Kind; }
    /// <summary>Who answers at the far end.</summary>
    public enum RemoteKind { Person, Interpreter, TechSupport, VRI, HoldServer }
    /// <summary>What a dialing call waits for the user to answer (DirectoryResolveResult's event parameter).</summary>
    public enum DialPrompt { None, PublicPhone, SelfCertification, Redirected }
}

public unsafe partial struct IstiCall
{
    public void ContactShare(SstiSharedContact* contact)
    {
        var c = C;
        if (c != null && c.Connected) c.SharedContacts.Add(new gardaLia.Engine.SharedContact(contact));
    }
    public CstiSignal* DhviStateSignalGet() { var c = C; return c == null ? StandIn.Signals.New() : c.DhviState; }
    public void RemoteLightRingFlash() { var c = C; if (c != null && c.Connected) c.LightRingFlashes++; }
}

public unsafe partial struct IstiVideophoneEngine
{
    public void SignalsConnect(System.IntPtr sharedContact, System.IntPtr serviceOutage, System.IntPtr externalCameraUse)
    {
        StandIn.EngineSignals s = StandIn.Host.Signals;
        s.SharedContact->Connect(sharedContact);
        s.ServiceOutage->Connect(serviceOutage);
        s.ExternalCameraUse->Connect(externalCameraUse);
    }
    /// <summary>Reports start-up complete, the core service and the SIP transport connected.</summary>
    public void Startup()
    {
        StandIn.Host.Notify(gardaLia.Engine.CCIAppNotifyEnum.ConferenceManagerStartupComplete, 0, 0);
        StandIn.Host.Notify(gardaLia.Engine.CCIAppNotifyEnum.CoreServiceConnected, 0, 0);
        StandIn.Host.Notify(gardaLia.Engine.CCIAppNotifyEnum.RadvisionTcpConnectionStateChanged, (uint)RvSipTransportConnectionState.RVSIP_TRANSPORT_CONN_STATE_TCP_CONNECTED, 0);
    }
    /// <summary>Null when the call cannot be placed; <paramref name="refused"/> then says why, if the servers refused it.</summary>
    public IstiCall* CallDial(string dialString, string calledName, bool directSignMail, bool encrypted, out gardaLia.Engine.CallResult refused)
    {
        return StandIn.SimCall.Dial(dialString, calledName, directSignMail, encrypted, out refused);
    }
    public void Logout() { StandIn.Host.Logout(); }
    public void TunnelApplicationEventSet(IstiTunnelManager.EApplicationState state) { StandIn.Host.NetworkUp = state == IstiTunnelManager.EApplicationState.estiTUNNEL_STATE_NETWORK_UP; }
}
