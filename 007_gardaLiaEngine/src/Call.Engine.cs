using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using gardaLia.Devices;

namespace gardaLia.Engine
{
    // The call's native operations, its properties read from the native call, and the AppNotify
    // messages turned into its static and per-call events.
    public unsafe partial class Call
    {
        private string _relayLanguage;
        private bool _turnedAway;

        public Call(IstiCall* call)
        {
            pCall = call;
            disconnectedResetEvent = new AutoResetEvent(false);
            tcs = new TaskCompletionSource<bool>();
            Refresh();
            // The native DHVI state signal feeds DhviStateChanged; removing a handler disposes it.
            m_dhviCallStateCallback = new IntSignalHandler(state => dhviCallStateChanged((IstiCall.DhviState)state), pCall->DhviStateSignalGet());
        }

        /// <summary>Starts the hang-up; false when the engine has no such call to end.</summary>
        public bool BeginHangUp()
        {
            m_isDestructing = true;
            return pCall != null && pCall->HangUp();
        }

        public bool BeginReject()
        {
            m_isDestructing = true;
            return pCall != null && pCall->Reject();
        }

        public void Answer() { pCall->Answer(); }

        public void Hold() { if (IsHoldable) pCall->Hold(); }

        public void Resume() { pCall->Resume(); }

        /// <summary>Transfers the remote party to another number; false when this call cannot be transferred (a transfer the engine refuses leaves the call in its previous state).</summary>
        public bool Transfer(string dialString)
        {
            if (!CanTransfer || string.IsNullOrEmpty(dialString))
                return false;
            CallState previous = State;
            State = CallState.InitiatingTransfer;
            bool started;
            fixed (byte* text = System.Text.Encoding.UTF8.GetBytes(dialString + "\0"))
                started = pCall->Transfer((sbyte*)text);
            if (!started)
                State = previous;
            return started;
        }

        /// <summary>Lets a call the user confirmed at a dialing prompt go on dialing.</summary>
        public void ContinueDial()
        {
            pCall->ContinueDial();
            Action<Call> action = CallContinueDial;
            if (action != null)
                action(this);
        }

        public void SendDtmfTone(sbyte digit)
        {
            pCall->DtmfToneSend(GetDtmfDigit(digit));
        }

        /// <summary>Sends text to the shared-text area of both ends.</summary>
        public void SendText(string text, SharedTextSource source)
        {
            if (string.IsNullOrEmpty(text))
                return;
            fixed (byte* bytes = System.Text.Encoding.UTF8.GetBytes(text + "\0"))
                pCall->TextSend((sbyte*)bytes);
        }

        /// <summary>Sends a contact card to the remote end.</summary>
        public void ShareContact(SharedContact contact)
        {
            if (contact == null)
                return;
            SstiSharedContact* native = (SstiSharedContact*)Module1.@new((uint)sizeof(SstiSharedContact));
            StandIn.Strings.Write(&native->Name, contact.Name);
            StandIn.Strings.Write(&native->Company, contact.CompanyName);
            StandIn.Strings.Write(&native->Number, contact.DialString);
            native->PhoneNumberType = (int)contact.NumberType;
            pCall->ContactShare(native);
            Module1.delete(native, (uint)sizeof(SstiSharedContact));
        }

        public void RemoteLightRingFlash()
        {
            if (CanFlashRemoteLightRing())
                pCall->RemoteLightRingFlash();
        }

        public bool IsDtmfSupported { get { return pCall->IsConnected(); } }
        public bool IsTransferable { get { return pCall->IsConnected() && !pCall->IsHeldLocal(); } }
        public bool IsSipProtocol { get { return pCall != null; } }
        public bool IsHoldable { get { return pCall->IsConnected() && !pCall->IsHeldLocal(); } }
        public bool IsRemoteSVRSDevice { get { return pCall->IsRemoteOnNetwork(); } }
        public bool IsRemoteVideoPhone { get { return pCall->IsRemoteOnNetwork(); } }
        public bool IsRemoteHoldServer { get { return pCall->RemoteKindGet() == IstiCall.RemoteKind.HoldServer; } }
        public bool IsRemoteInterpreter { get { return pCall->RemoteKindGet() == IstiCall.RemoteKind.Interpreter; } }
        public bool IsRemoteTechSupport { get { return pCall->RemoteKindGet() == IstiCall.RemoteKind.TechSupport; } }
        public bool IsRemoteVRI { get { return pCall->RemoteKindGet() == IstiCall.RemoteKind.VRI; } }
        public bool IsDirectSignMail { get { return pCall->IsDirectSignMail(); } }
        public bool IsSignMailInitiated { get { return pCall->LeftMessage(); } }

        public bool IsInContacts
        {
            get
            {
                ContactManager contacts = VideoPhoneEngine.Instance.Contacts;
                return contacts != null && contacts.IsContact(DialString);
            }
        }

        public string DialString { get { return _dialString; } }
        public string NewDialString { get { return _newDialString; } }
        public string RemoteName { get { return _remoteName; } }
        public string CalledName { get { return _calledName; } }
        public string IntendedDialString { get { return _intendedDialString; } }
        public string RelayLanguage { get { return _relayLanguage; } }
        public CallResult Result { get { return (CallResult)pCall->ResultGet(); } }

        internal void Dialed(string dialString, string calledName, string relayLanguage)
        {
            _intendedDialString = dialString;
            _calledName = calledName;
            _relayLanguage = relayLanguage;
        }

        private void Refresh()
        {
            _dialString = new string(pCall->DialStringGet());
            _remoteName = new string(pCall->RemoteNameGet());
            _newDialString = new string(pCall->NewDialStringGet());
            OriginalDialString = _dialString;
        }

        /// <summary>Turns one engine notification about this call into its state and events.</summary>
        internal void OnAppNotify(CCIAppNotifyEnum message, uint eventParam)
        {
            Refresh();
            if (_turnedAway)
            {
                if (message == CCIAppNotifyEnum.Disconnected)
                    using (new ScopeLock(_callMap))
                        _callMap.Remove(InstanceId);
                return;
            }
            switch (message)
            {
                case CCIAppNotifyEnum.IncomingCall:
                    if (ConferenceManager.IncomingCallsBlocked)
                    {
                        // An incoming call the user does not take now is rejected unseen.
                        _turnedAway = true;
                        pCall->Reject();
                        return;
                    }
                    State = CallState.Incoming;
                    CallIncoming?.Invoke(this);
                    break;
                case CCIAppNotifyEnum.Dialing:
                    State = CallState.Connecting;
                    CallDialing?.Invoke(this);
                    break;
                case CCIAppNotifyEnum.AnsweringCall:
                    State = CallState.Connecting;
                    break;
                case CCIAppNotifyEnum.Conferencing:
                    ConferencingTime = DateTime.Now;
                    State = CallState.Connected;
                    CallConnecting?.Invoke(this);
                    Connected?.Invoke();
                    break;
                case CCIAppNotifyEnum.HeldCallLocal:
                    State = CallState.HoldLocal;
                    PlacedCallOnHold?.Invoke();
                    break;
                case CCIAppNotifyEnum.HeldCallRemote:
                    State = CallState.HoldRemote;
                    CallPlacedOnHoldRemotely?.Invoke(this);
                    PlacedOnHoldRemotely?.Invoke();
                    break;
                case CCIAppNotifyEnum.ResumedCallLocal:
                    State = CallState.Connected;
                    CallResumedLocally?.Invoke(this);
                    Resumed?.Invoke();
                    break;
                case CCIAppNotifyEnum.ResumedCallRemote:
                    State = CallState.Connected;
                    CallResumedRemotely?.Invoke(this);
                    Resumed?.Invoke();
                    break;
                case CCIAppNotifyEnum.LeaveMessage:
                    CallLeaveMessage?.Invoke(this);
                    LeaveMessage?.Invoke();
                    break;
                case CCIAppNotifyEnum.Transferring:
                    State = CallState.Transfering;
                    CallTransferring?.Invoke(this);
                    Transferring?.Invoke();
                    break;
                case CCIAppNotifyEnum.TransferFailed:
                    State = CallState.Connected;
                    TransferFailed?.Invoke((TransferFailedReason)eventParam);
                    break;
                case CCIAppNotifyEnum.Disconnecting:
                    State = CallState.Disconnecting;
                    Disconnecting?.Invoke();
                    break;
                case CCIAppNotifyEnum.Disconnected:
                    State = CallState.Disconnected;
                    using (new ScopeLock(_callMap))
                        _callMap.Remove(InstanceId);
                    CallDisconnected?.Invoke(this);
                    Disconnected?.Invoke();
                    break;
                case CCIAppNotifyEnum.DirectoryResolveResult:
                    ConferenceManager.OnDialPrompt(this, (IstiCall.DialPrompt)eventParam);
                    break;
                case CCIAppNotifyEnum.CallInformationChanged:
                    string text = new string(pCall->RemoteSharedTextGet());
                    if (text != (_remoteSharedText ?? ""))
                    {
                        _remoteSharedText = text;
                        RaiseSharedTextReceived(text);
                    }
                    CallInformationChanged?.Invoke();
                    break;
            }
        }
    }
}
