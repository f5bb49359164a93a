// Stand-in for the native IstiCall objects: a placed call rings and connects, an incoming call rings
// until answered or rejected; hold, resume, transfer, DTMF, shared text and hang-up report the
// AppNotify messages the engine sends (a SignMail call records after the greeting and is sent on hang-up, unless the viewer was closed), and a finished call is added to the account's call history.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using gardaLia.Engine;

namespace StandIn
{
    public unsafe class SimCall
    {
        public static readonly List<SimCall> All = new List<SimCall>();
        public readonly IstiCall* Ptr;
        public readonly bool Incoming;
        public readonly DateTime Start = DateTime.UtcNow;
        public string DialString, RemoteName, NewDialString = "", SharedText = "";
        public bool Connected, Ended, HeldLocal, HeldRemote, DirectSignMail, LeftMessage;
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

        /// <summary>Places a call: Dialing, a remote ring, then Conferencing; an invalid number is unreachable.</summary>
        public static IstiCall* Dial(string dialString, string name, bool directSignMail)
        {
            if (Host.Current == null) return null;
            var c = new SimCall(dialString, name, false) { DirectSignMail = directSignMail };
            c.Notify(CCIAppNotifyEnum.Dialing);
            if (Digits(dialString).Length < 7) { c.End(CallResult.RemoteSystemUnreachable); return c.Ptr; }
            c.Notify(CCIAppNotifyEnum.RemoteRingCount, 1);
            c.Connected = true;
            c.Notify(CCIAppNotifyEnum.Conferencing);
            if (directSignMail)
            {
                c.LeftMessage = Host.Media.Recording = true;
                c.Notify(CCIAppNotifyEnum.LeaveMessage);
                c.Notify(CCIAppNotifyEnum.RecordMessage);
            }
            return c.Ptr;
        }

        /// <summary>Test hook: a call from <paramref name="from"/> arrives; a blocked number is turned away.</summary>
        public static SimCall Ring(string from, string name)
        {
            Account a = Host.Current;
            if (a == null) return null;
            lock (a) if (a.Blocked.Any(b => b.ContainsDialString(from))) return null;
            var c = new SimCall(from, name, true);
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
        public bool Reject() { return Incoming && !Connected && End(CallResult.LocalSystemRejected); }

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
                bool sent = Messages.Deliver(DialString, (int)(DateTime.UtcNow - Start).TotalSeconds);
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
    public sbyte* RemoteSharedTextGet() { var c = C; return c == null ? null : c.Str(3, c.SharedText); }
    public bool IsIncoming() { return C != null && C.Incoming; }
    public bool IsConnected() { return C != null && C.Connected && !C.Ended; }
    public bool IsHeldLocal() { return C != null && C.HeldLocal; }
    public bool IsRemoteOnNetwork() { return C != null && C.RemoteIsAccount; }
    public bool IsDirectSignMail() { return C != null && C.DirectSignMail; }
    public bool LeftMessage() { return C != null && C.LeftMessage; }
    public int ResultGet() { return C == null ? 0 : (int)C.Result; }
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
    public IstiCall* CallDial(string dialString, string calledName, bool directSignMail, bool encrypted)
    {
        return StandIn.SimCall.Dial(dialString, calledName, directSignMail);
    }
    public void Logout() { StandIn.Host.Logout(); }
    public void TunnelApplicationEventSet(IstiTunnelManager.EApplicationState state) { StandIn.Host.NetworkUp = state == IstiTunnelManager.EApplicationState.estiTUNNEL_STATE_NETWORK_UP; }
}
