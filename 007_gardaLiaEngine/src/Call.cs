/*
 * Wraps a native call pointer in a managed Call object and keeps one wrapper per native pointer in
 * a static map, so repeated lookups return the same instance. Per-instance events report state,
 * ring count, hearing status and shared text to subscribers, while static events carry the Call
 * itself to listeners not tied to one instance. HangUp and Reject subscribe a private handler to
 * Disconnected, start the native shutdown, then block up to five seconds on a wait handle that the
 * handler sets. The returned task reports whether the disconnect arrived. Ring count updates copy
 * the map's values under a lock and then touch each call outside it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

using gardaLia.Devices;

namespace gardaLia.Engine
{
    public unsafe partial class Call : IDisposable
    {
        //The underlying call
        public IstiCall* pCall;

        //static members used to key into _callMap a map of native call to Call
        static Dictionary<int, Call> _callMap = new Dictionary<int, Call>();

        private String _dialString;
        private String _originalDialString;
        private String _intendedDialString;
        private String _callPublicID;
        private String _newDialString;
        private String _remoteName;
        private String _remoteAlternateName;
        private String _calledName;
        private String _remoteIpAddress;
        private String _remoteSharedText;
        private CallState _callState;
        private HearingCallStatus _hearingCallConnectionStatus;
        private int _ringCount;
        private Boolean _isCallHistoryCreated;

        private bool m_isDestructing;

        /// <summary>
        /// Set by _disconnectedHandler and waited on by HangUp or Reject; as an AutoResetEvent it
        /// resets itself after releasing one waiter, so each shutdown needs a fresh Set.
        /// </summary>
        private readonly AutoResetEvent disconnectedResetEvent;

        public static event Action<Engine.Call> CallIncoming;
        public static event Action<Engine.Call> CallDialing;
        public static event Action<Engine.Call> CallConnecting;
        public static event Action<Engine.Call> CallResumedLocally;
        public static event Action<Engine.Call> CallResumedRemotely;
        public static event Action<Engine.Call> CallDisconnected;
        public static event Action<Engine.Call> CallLeaveMessage;
        public static event Action<Engine.Call> CallTransferring;
        public static event Action<Engine.Call> CallRedirected;
        public static event Action<Engine.Call> CallPlacedOnHoldRemotely;
        public static event Action<Engine.Call> CallContinueDial;

        public event Action<String> SharedTextReceived;
        public event Action ClearSharedText;
        public event Action<CallState> CallStatusChanged;
        public event Action Connected;
        public event Action Disconnecting;
        public event Action Disconnected;
        public event Action PlacedOnHoldRemotely;
        public event Action PlacedCallOnHold;
        public event Action Resumed;
        public event Action<TransferFailedReason> TransferFailed;
        public event Action Transferring;
        public event Action LeaveMessage;
        public event Action Redirected;
        public event Action<int> RemoteRingCountChanged;
        public event Action<HearingCallStatus> HearingCallStatusChanged;
        public event Action ConferenceRoomAddAllowedChanged;
        public event Action CallInformationChanged;
        public event Action<EncryptionState> EncryptionStateChanged;

        /// <summary>
        /// Completed once per HangUp or Reject: true from _disconnectedHandler, false when the
        /// native begin call fails or the five-second wait runs out.
        /// </summary>
        private TaskCompletionSource<bool> tcs;
        private object m_dhviCallStateCallback;
        /// <summary>
        /// Holds the exact delegate added to Disconnected so the same instance can be removed
        /// later; removing a newly created delegate would not match the subscription.
        /// </summary>
        private Action _disconnectedAction;

        public String OriginalDialString
        {
            get { return _originalDialString; }
            // Only the first non-null value is kept. Setting "123" and then "456" leaves "123"; a
            // null assignment before that changes nothing, and the next non-null value is stored.
            private set { if (_originalDialString == null) _originalDialString = value; }
        }

        public String RemoteSharedText
        {
            get { return _remoteSharedText; }
            set { _remoteSharedText = value; }
        }

        public int InstanceId
        {
            // The native pointer read as an int, the same key GetCall uses in _callMap.
            get { return (int)pCall; }
        }

        public CallState State
        {
            get
            {
                return _callState;
            }
            // Raises CallStatusChanged on every assignment, even when the value is unchanged,
            // unlike HearingConnectionStatus below.
            internal set
            {
                _callState = value;
                if (CallStatusChanged != null)
                    CallStatusChanged(value);
            }
        }

        public DateTime? ConferencingTime { get; set; }

        public bool IsCallHistoryCreated
        {
            get { return _isCallHistoryCreated; }
            set { _isCallHistoryCreated = value; }
        }

        public HearingCallStatus HearingConnectionStatus
        {
            get { return _hearingCallConnectionStatus; }
            private set
            {
                // Subscribers hear only real transitions; assigning the current value again raises
                // nothing.
                if (value != _hearingCallConnectionStatus)
                {
                    _hearingCallConnectionStatus = value;
                    var action = HearingCallStatusChanged;
                    if (action != null)
                    {
                        action(value);
                    }
                }
            }
        }

        public int RingCount
        {
            get { return _ringCount; }
        }

        public bool IsDestructing
        {
            get { return this.m_isDestructing; }
        }

        internal IstiCall* UnmanagedCall
        {
            get { return pCall; }
        }

        /// <summary>
        /// Copying the values under the lock keeps the loop safe from a concurrent Add in GetCall
        /// and avoids holding the lock while updating calls. With a count of 3, a Connecting call
        /// gets 3 and a Connected call gets 0.
        /// </summary>
        internal static void OnLocalRingCountChanged(int localRingCount)
        {
            List<Call> calls;
            using (new ScopeLock(_callMap))
            {
                calls = new List<Call>(_callMap.Values);
            }
            foreach (Call call in calls)
            {
                if (call._callState == CallState.Connecting)
                {
                    call._ringCount = localRingCount;
                }
                else
                {
                    call._ringCount = 0;
                }
            }
        }

        /// <summary>
        /// Stores nothing and only raises RemoteRingCountChanged, passing the count to Connecting
        /// calls and 0 to all others.
        /// </summary>
        internal static void OnRemoteRingCountChanged(int remoteRingCount)
        {
            List<Call> calls;
            using (new ScopeLock(_callMap))
            {
                calls = new List<Call>(_callMap.Values);
            }
            foreach (Call call in calls)
            {
                if (call._callState == CallState.Connecting)
                {
                    var action = call.RemoteRingCountChanged;
                    if (action != null)
                    {
                        action(remoteRingCount);
                    }
                }
                else
                {
                    var action = call.RemoteRingCountChanged;
                    if (action != null)
                    {
                        action(0);
                    }
                }
            }
        }

        //Takes a native call pointer and returns an Engine.Call
        public static Call GetCall(IstiCall* call)
        {

            // A wrapper is created the first time a pointer is seen and reused after that. Because
            // a null pointer is never added, key 0 is never present, so a null argument always
            // returns null.
            using (new ScopeLock(_callMap))
            {
                if (!_callMap.ContainsKey((int)call))
                {
                    if (call != null)
                    {
                        _callMap.Add((int)call, new Call(call));
                    }
                    else
                    {
                        return null;
                    }
                }

                return _callMap[(int)call];
            }
        }

        /// <summary>
        /// Blocks the caller for up to five seconds. The handler sets the wait handle before
        /// storing true, so the task may finish just after it is returned; awaiting it covers that
        /// gap.
        /// </summary>
        public Task<bool> HangUp() 
        {
            // The handler is subscribed before BeginHangUp so a disconnect raised during that call
            // is not missed.
            Action handler = _disconnectedHandler;
            _disconnectedAction = handler;
            Disconnected += handler;

            //Begin the shutdown process
            if (BeginHangUp())
            {
                //Wait until either the calls exit window or 5 seconds elapse
                if (!disconnectedResetEvent.WaitOne(TimeSpan.FromSeconds(5)))
                {
                    Logger.TraceError("Call::HangUp fail");
                    // Unsubscribing on timeout stops a late Disconnected from running the handler
                    // for this attempt.
                    Disconnected -= _disconnectedAction;
                    tcs.SetResult(false);
                }
            }
            else
            {
                Disconnected -= _disconnectedAction;
                tcs.SetResult(false);
            }

            Task<bool> result = tcs.Task;

            // Keeps this wrapper reachable until the native call and the wait have finished.
            GC.KeepAlive(this);

            return result;
        }

        /// <summary>
        /// Same subscribe, begin, wait and unsubscribe sequence as HangUp, but starts the shutdown
        /// with BeginReject.
        /// </summary>
        public Task<bool> Reject()
        {
            Action handler = _disconnectedHandler;
            _disconnectedAction = handler;
            Disconnected += handler;

            //Begin the shutdown process
            if (BeginReject())
            {
                //Wait until either the calls exit window or 5 seconds elapse
                if (!disconnectedResetEvent.WaitOne(TimeSpan.FromSeconds(5)))
                {
                    Logger.TraceError("Call::Reject fail");
                    Disconnected -= _disconnectedAction;
                    tcs.SetResult(false);
                }
            }
            else
            {
                Disconnected -= _disconnectedAction;
                tcs.SetResult(false);
            }

            Task<bool> result = tcs.Task;

            GC.KeepAlive(this);

            return result;
        }

        public bool CanFlashRemoteLightRing()
        {
            // Requires a remote SVRS video phone that is neither a hold server nor an agent, as
            // IsRemoteAgent defines it below.
            return IsRemoteSVRSDevice && IsRemoteVideoPhone && !IsRemoteHoldServer && !IsRemoteAgent;
        }

        /// <summary>
        /// Characters outside 0-9, '#' and '*' are dropped by the regex, so "1-800#" sends 1, 8, 0,
        /// 0 and #. Nothing is sent when IsDtmfSupported is false.
        /// </summary>
        public void SendDtmfOnly(String value)
        {
            //Check if remote OR local endpoint supports DTMF
            if (IsDtmfSupported)
            {
                //Split digit string into individual DTMF digit commands
                foreach (Match match in dtmfChars.Matches(value))
                {
                    foreach (char digit in match.Value)
                    {
                        // Every matched character is ASCII, so the cast to sbyte keeps its code
                        // unchanged for GetDtmfDigit-style mapping.
                        SendDtmfTone((sbyte)digit);
                    }
                }
                
            }
            GC.KeepAlive(this);
        }

        public void RaiseRedirected()
        {
            {
                // The static event goes first and carries this call, then the instance event fires
                // without arguments; each is copied to a local so the null check and the invoke
                // see the same delegate.
                var action = CallRedirected;
                if (action != null)
                {
                    action(this);
                }
            }
            {
                var action = Redirected;
                if (action != null)
                {
                    action();
                }
            }
        }

        public void RaiseSharedTextReceived(String text)
        {
            {
                var action = SharedTextReceived;
                if (action != null)
                {
                    action(text);
                }
            }
        }

        public bool CanTransfer
        {
            get
            {
                // Transfer needs a transferable SIP call whose remote end is neither an agent nor
                // a hold server.
                return IsTransferable && !IsRemoteAgent && !IsRemoteHoldServer && IsSipProtocol;
            }
        }

        public bool IsRemoteAgent
        {
            get
            {
                // Interpreter, tech support and VRI endpoints all count as agents for CanTransfer
                // and CanFlashRemoteLightRing.
                return this.IsRemoteInterpreter || this.IsRemoteTechSupport || this.IsRemoteVRI;
            }
        }

        //Internal subscription methods to Native call events
        private void dhviCallStateChanged(IstiCall.DhviState state)
        {
            {
                // The native state is cast to DhviCallState by numeric value, so both enums must
                // keep matching values.
                var action = m_dhviCallStateEvent;
                if (action != null)
                    action((DhviCallState)state);
            }
        }

        event Action<DhviCallState> m_dhviCallStateEvent;
        public event Action<DhviCallState> DhviStateChanged
        {
            //This usage pattern supports being able to subscribe / unsubscribe without leaking memory / increasing reference count
            add
            {
                m_dhviCallStateEvent += value;
            }

            // Every removal disposes the stored callback object and clears it, even when other
            // subscribers remain.
            remove
            {
                IDisposable disposable = m_dhviCallStateCallback as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }

                m_dhviCallStateCallback = null;
                m_dhviCallStateEvent -= value;
            }
        }

        /// <summary>
        /// Unsubscribes itself first so it runs once per shutdown, then releases the thread waiting
        /// in HangUp or Reject and completes the task with true.
        /// </summary>
        private void _disconnectedHandler()
        {
            Disconnected -= _disconnectedAction;
            _disconnectedAction = null;
            disconnectedResetEvent.Set();
            tcs.SetResult(true);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Maps an ASCII digit, '*' or '#' to the native DTMF enum; any other value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private EstiDTMFDigit GetDtmfDigit(sbyte c)
        {
            switch(c)
            {
                case (sbyte)'0':
                    return EstiDTMFDigit.eDTMF_0;
                case (sbyte)'1':
                    return EstiDTMFDigit.eDTMF_1;
                case (sbyte)'2':
                    return EstiDTMFDigit.eDTMF_2;
                case (sbyte)'3':
                    return EstiDTMFDigit.eDTMF_3;
                case (sbyte)'4':
                    return EstiDTMFDigit.eDTMF_4;
                case (sbyte)'5':
                    return EstiDTMFDigit.eDTMF_5;
                case (sbyte)'6':
                    return EstiDTMFDigit.eDTMF_6;
                case (sbyte)'7':
                    return EstiDTMFDigit.eDTMF_7;
                case (sbyte)'8':
                    return EstiDTMFDigit.eDTMF_8;
                case (sbyte)'9':
                    return EstiDTMFDigit.eDTMF_9;
                case (sbyte)'*':
                    return EstiDTMFDigit.eDTMF_Star;
                case (sbyte)'#':
                    return EstiDTMFDigit.eDTMF_Octothorpe;
                default:
                    throw new ArgumentOutOfRangeException("c");

            }
        }

        #region IDisposable Support

        /// <summary>
        /// Only the wait handle is released, and only on the Dispose() path; with disposing false
        /// nothing happens.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                disconnectedResetEvent.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }
        #endregion


        /// <summary>
        /// Each match is a single character from the allowed DTMF set.
        /// </summary>
        private static Regex dtmfChars = new Regex("[0-9#*]");
    }

}
