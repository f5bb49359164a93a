/*
 * Tests drive the engine end to end, sharing one engine per process that starts with its data
 * folder in a fresh temporary directory. StartEngine guards start-up with a lock and the
 * ConferenceManager.Initialized flag, so every test can call it but only the first call starts
 * anything. SignIn builds on StartEngine and asserts the login took effect. Await and Wait turn
 * engine events into blocking calls: they subscribe a handler, run the action that should raise
 * the event, wait up to five seconds, and always unsubscribe. Because the tests share static
 * engine state, such as the signed-in account and property values, later steps depend on what
 * earlier calls left behind.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using gardaLia.Engine;
using StandIn;
using Xunit;

namespace gardaLia.Tests
{
    /// <summary>
    /// Putting both test classes in the "Engine" collection stops xUnit from running them in
    /// parallel, so they never touch the shared static engine at the same time.
    /// </summary>
    [Collection("Engine")]
    public class EngineTests
    {
        /// <summary>
        /// These are the account numbers and PINs the tests sign in with; the wrong-PIN test relies
        /// on "0000" differing from AlexPin.
        /// </summary>
        private const string Alex = "18015550101", AlexPin = "1234", Blair = "18015550102", BlairPin = "5678";
        /// <summary>
        /// Serializes StartEngine, so two tests starting at once cannot both see Initialized as
        /// false.
        /// </summary>
        private static readonly object engineLock = new object();

        /// <summary>Starts the engine once, with its data folder in a temporary directory.</summary>
        internal static void StartEngine()
        {
            lock (engineLock)
            {
                // After the first start this returns at once, so the data folder is chosen only
                // once per process and every test shares it.
                if (ConferenceManager.Initialized)
                    return;
                // The "N" format gives 32 hex digits with no hyphens, so each run gets a new,
                // empty folder; it is assigned before Initialize is called.
                PropertyStore.DataFolder = Path.Combine(Path.GetTempPath(), "gardaLia.EngineTests." + Guid.NewGuid().ToString("N"));
                ConferenceManager.Initialize(new Version(1, 0, 0));
            }
        }

        /// <summary>
        /// Asserts LoggedIn right after Login returns, so it expects the login to finish
        /// synchronously; tests call it again with another account to switch users.
        /// </summary>
        internal static void SignIn(string number, string pin)
        {
            StartEngine();
            CoreService.Login(number, pin);
            Assert.True(CoreService.LoggedIn);
        }

        /// <summary>
        /// Subscribing before act runs means an event raised synchronously inside act is still
        /// caught; if the event does not arrive within 5000 ms, the assert fails with "event not
        /// raised".
        /// </summary>
        internal static T Await<T>(Action<Action<T>> subscribe, Action<Action<T>> unsubscribe, Action act)
        {
            using var got = new ManualResetEventSlim();
            T value = default(T);
            // The value is stored before Set, so once Wait returns true the caller sees the value
            // the event delivered.
            Action<T> handler = v => { value = v; got.Set(); };
            subscribe(handler);
            try
            {
                act();
                Assert.True(got.Wait(5000), "event not raised");
                return value;
            }
            finally
            {
                // Unsubscribing in finally removes the handler even when act or the assert throws;
                // it runs before the using declaration disposes the event, so no later raise can
                // reach a disposed event.
                unsubscribe(handler);
            }
        }

        /// <summary>
        /// This is the same pattern as Await, for events that carry no value.
        /// </summary>
        internal static void Wait(Action<Action> subscribe, Action<Action> unsubscribe, Action act)
        {
            using var got = new ManualResetEventSlim();
            Action handler = got.Set;
            subscribe(handler);
            try
            {
                act();
                Assert.True(got.Wait(5000), "event not raised");
            }
            finally
            {
                unsubscribe(handler);
            }
        }

        [Fact]
        public void PropertyWrittenAndFlushedIsReadBackAfterTheStoreRestarts()
        {
            StartEngine();
            // ForceSave writes the values and Restart reloads the store, so the asserts read what
            // came back from disk rather than values cached in memory.
            PropertyManager.InternetSearchZipCode.Value = "84101";
            PropertyManager.LDAPServerPort.Value = 636;
            PropertyManager.ForceSave();

            PropertyStore.Restart();

            Assert.Equal("84101", PropertyManager.InternetSearchZipCode.Value);
            Assert.Equal(636, PropertyManager.LDAPServerPort.Value);
            // Shows the properties are stored in PropertyTable.txt inside the temporary data
            // folder.
            Assert.True(File.Exists(Path.Combine(PropertyStore.DataFolder, "PropertyTable.txt")));
        }

        [Fact]
        public void EngineNotificationReachesItsManagedEvent()
        {
            StartEngine();
            // The notification is queued with code CbDtmfRecvd and the value 7, and DtmfReceived
            // delivers that 7 as the digit.
            uint digit = Await<uint>(h => ConferenceManager.DtmfReceived += h, h => ConferenceManager.DtmfReceived -= h,
                () => ConferenceManager.EnqueueAppNotifyMessage((int)CCIAppNotifyEnum.CbDtmfRecvd, 7, 0));
            Assert.Equal(7u, digit);
        }

        [Fact]
        public void SignalReachesItsHandler()
        {
            StartEngine();
            int raised = 0;
            Action handler = () => raised++;
            VideoPhoneEngine.Instance.Contacts.ContactAddError += handler;
            // The first raise reaches the handler; the second comes after it has been removed, so
            // a count of exactly 1 shows that removal really detaches it.
            Host.Signals.RaiseContact(IstiContactManager.Response.eCONTACT_ADD_ERROR);
            VideoPhoneEngine.Instance.Contacts.ContactAddError -= handler;
            Host.Signals.RaiseContact(IstiContactManager.Response.eCONTACT_ADD_ERROR);
            Assert.Equal(1, raised);
        }

        [Fact]
        public void SignInIsAcceptedForTheAccountAndRefusedForAWrongPin()
        {
            StartEngine();
            // A wrong PIN must raise LoginFailed with InvalidCredentials, leave LoggedIn false and
            // keep no PIN.
            LoginFailureReason reason = Await<LoginFailureReason>(h => CoreService.LoginFailed += h, h => CoreService.LoginFailed -= h,
                () => CoreService.Login(Alex, "0000"));
            Assert.Equal(LoginFailureReason.InvalidCredentials, reason);
            Assert.False(CoreService.LoggedIn);
            Assert.Null(CoreService.Pin);

            SignIn(Alex, AlexPin);
            Assert.Equal("Alex Sample", CoreService.AccountInfo.Name);
            Assert.Equal(Alex, CoreService.AccountInfo.LocalNumber);
        }

        [Fact]
        public void PlacedCallConnectsHoldsResumesAndHangsUpIntoTheCallHistory()
        {
            SignIn(Alex, AlexPin);
            // The call is awaited through CallConnecting and should already be Connected by the
            // time that event is handled; the last DialCall argument becomes CalledName.
            Call call = Await<Call>(h => Call.CallConnecting += h, h => Call.CallConnecting -= h,
                () => ConferenceManager.DialCall(Blair, "English", DialSource.DialPad, false, "Blair"));
            Assert.Equal(CallState.Connected, call.State);
            Assert.Equal("Blair", call.CalledName);

            // The Hold and Resume method groups are passed as the action, and each state is
            // checked only after its event fires.
            Wait(h => call.PlacedCallOnHold += h, h => call.PlacedCallOnHold -= h, call.Hold);
            Assert.Equal(CallState.HoldLocal, call.State);
            Wait(h => call.Resumed += h, h => call.Resumed -= h, call.Resume);
            Assert.Equal(CallState.Connected, call.State);

            // HangUp returns a task of bool; .Result blocks until the hang-up completes, after
            // which the call must be in the Dialed history.
            Assert.True(call.HangUp().Result);
            Assert.Equal(CallState.Disconnected, call.State);
            Assert.Equal(CallResult.LocalHangup, call.Result);
            Assert.Contains(VideoPhoneEngine.Instance.CallHistory.GetCallList(CallListType.Dialed).Items, i => i.DialString == Blair);
        }

        [Fact]
        public void IncomingCallIsAnsweredAndAnotherRejected()
        {
            SignIn(Alex, AlexPin);
            // SimCall.Ring makes the engine see an incoming call from Blair, which CallIncoming
            // hands over while it is still Incoming.
            Call incoming = Await<Call>(h => Call.CallIncoming += h, h => Call.CallIncoming -= h, () => SimCall.Ring(Blair, "Blair Sample"));
            Assert.Equal(CallState.Incoming, incoming.State);
            Wait(h => incoming.Connected += h, h => incoming.Connected -= h, incoming.Answer);
            Assert.True(incoming.HangUp().Result);

            // A second ring that is rejected ends with CallResult.Rejected and is listed under
            // Missed.
            Call second = Await<Call>(h => Call.CallIncoming += h, h => Call.CallIncoming -= h, () => SimCall.Ring(Blair, "Blair Sample"));
            Assert.True(second.Reject().Result);
            Assert.Equal(CallResult.Rejected, second.Result);
            Assert.Contains(VideoPhoneEngine.Instance.CallHistory.GetCallList(CallListType.Missed).Items, i => i.DialString == Blair);
        }

        [Fact]
        public void PrivacySettingsTakeEffect()
        {
            StartEngine();
            // Starting from false makes the following true a change of state, which is what raises
            // LocalVideoPrivacyEvent.
            ConferenceManager.SetVideoPrivacy(false);
            bool local = Await<bool>(h => VideoLink.LocalVideoPrivacyEvent += h, h => VideoLink.LocalVideoPrivacyEvent -= h, () => ConferenceManager.SetVideoPrivacy(true));
            Assert.True(local);
            Assert.True(ConferenceManager.GetVideoPrivacy());

            ConferenceManager.AudioPrivacy = false;
            // Turning audio privacy on must also clear the EnableAudio property.
            Wait(h => ConferenceManager.AudioPrivacyChanged += h, h => ConferenceManager.AudioPrivacyChanged -= h, () => ConferenceManager.AudioPrivacy = true);
            Assert.False(PropertyManager.EnableAudio.Value);
        }

        [Fact]
        public void ContactIsAddedEditedFoundAndDeleted()
        {
            SignIn(Alex, AlexPin);
            var contact = new CallListItem { Name = "Casey", Type = CallListType.Contact };
            contact.PhoneNumberSet(PhoneNumberType.Home, "18015550150");
            // ContactItemAdd supplies the new contact's id; with only a Home number set, that
            // number becomes the default dial string.
            string id = Await<string>(h => CoreService.ContactItemAdd += h, h => CoreService.ContactItemAdd -= h, () => CoreService.AddCallListItem(contact));
            Assert.Equal("18015550150", CoreService.GetContact(id).GetDefaultDialString());

            contact.Name = "Casey Sample";
            // The same object is edited, so the list lookup matches on the new name together with
            // the original id.
            Await<string>(h => CoreService.ContactItemChanged += h, h => CoreService.ContactItemChanged -= h, () => CoreService.EditCallListItem(contact));
            Assert.Contains(CoreService.GetContactList().Items, c => c.Name == "Casey Sample" && c.ItemId.ToString() == id);
            Assert.True(VideoPhoneEngine.Instance.Contacts.IsContact("18015550150"));

            // Once the removal event fires, GetContact returns null for the deleted id.
            Await<string>(h => CoreService.ContactItemRemove += h, h => CoreService.ContactItemRemove -= h, () => CoreService.DeleteCallListItem(contact));
            Assert.Null(CoreService.GetContact(id));
        }

        [Fact]
        public void FavoritesAreAddedAndOrdered()
        {
            SignIn(Alex, AlexPin);
            var contact = new CallListItem { Name = "Drew", Type = CallListType.Contact };
            contact.PhoneNumberSet(PhoneNumberType.Home, "18015550160");
            contact.PhoneNumberSet(PhoneNumberType.Work, "18015550161");
            CoreService.AddCallListItem(contact);
            FavoritesManager favorites = VideoPhoneEngine.Instance.Favorites;
            // The test treats index 0 as the Home number and index 1 as the Work number, in the
            // order they were set.
            string home = contact.ContactPhoneNumbers[0].PublicId, work = contact.ContactPhoneNumbers[1].PublicId;
            foreach (string id in new[] { home, work })
                Await<Favorite>(h => favorites.AddFavoriteEvent += h, h => favorites.AddFavoriteEvent -= h, () => favorites.AddFavorite(id, true));
            // Adding a number that is already a favorite returns false.
            Assert.False(favorites.AddFavorite(home, true));

            Favorite first = favorites.GetFavoriteList().First(f => f.PhoneNumberPublicID == home);
            Favorite second = favorites.GetFavoriteList().First(f => f.PhoneNumberPublicID == work);
            Assert.True(first.IsContact());
            // Moving home one past work's position (for example, work at 2 puts home at 3) and
            // then calling FavoriteListSet must put work ahead of home in the list.
            first.PositionSet(second.PositionGet().Value + 1);
            favorites.FavoriteListSet();
            var order = favorites.GetFavoriteList().Select(f => f.PhoneNumberPublicID).ToList();
            Assert.True(order.IndexOf(work) < order.IndexOf(home));
        }

        [Fact]
        public void NumberIsBlockedOnceAndTheDuplicateRefused()
        {
            SignIn(Alex, AlexPin);
            var blocked = new CallListItem { Name = "Pest", Type = CallListType.Blocked, DialString = "18015550170" };
            // BlockedItemsChanged has a different delegate type, so h.Invoke adapts the handler;
            // removal works because a delegate made from the same target and method compares
            // equal.
            Await<string>(h => CoreService.BlockedItemsChanged += h.Invoke, h => CoreService.BlockedItemsChanged -= h.Invoke, () => Assert.True(CoreService.AddCallListItem(blocked)));
            var again = new CallListItem { Name = "Pest again", Type = CallListType.Blocked, DialString = "18015550170" };
            BlockListManager blockList = VideoPhoneEngine.Instance.BlockList;
            // A second entry with the same dial string returns false and raises
            // BlockedNumberExistsError, and the list keeps only one entry.
            Wait(h => blockList.BlockedNumberExistsError += h, h => blockList.BlockedNumberExistsError -= h, () => Assert.False(CoreService.AddCallListItem(again)));
            Assert.Single(CoreService.GetBlockList().Items, b => b.DialString == "18015550170");
            // Ringing from a blocked number yields no call.
            Assert.Null(SimCall.Ring("18015550170", "Pest"));
        }

        [Fact]
        public void SignMailIsListedMarkedViewedAndDeleted()
        {
            SignIn(Alex, AlexPin);
            Call call = null;
            // The call is assigned inside the action, and StartVideoRecord firing shows recording
            // has begun.
            Await<VideoSettings>(h => ConferenceManager.StartVideoRecord += h, h => ConferenceManager.StartVideoRecord -= h,
                () => call = MessageViewer.SendSignMail(Blair, "Blair", DialSource.SignMail));
            Assert.True(call.IsDirectSignMail);
            Assert.True(call.HangUp().Result);

            // Signing in as Blair switches accounts; the count is only checked as at least 1,
            // because earlier tests can leave other messages.
            SignIn(Blair, BlairPin);
            int count = MessageService.GetSignMailCount();
            Assert.True(count >= 1);
            Channel channel = MessageService.GetChannelByIndex(0);
            // Reads the first message of the first channel and expects it to be the one Alex just
            // sent.
            MessageListItem message = MessageService.GetMessageListItemByIndex(channel.ItemId, 0);
            Assert.Equal(Alex, message.DialString);
            Assert.False(message.Viewed);

            Await<string>(h => CoreService.VideoMessagesChanged += h, h => CoreService.VideoMessagesChanged -= h, () => MessageService.MarkMessageAsViewed(message));
            Assert.True(MessageService.GetMessageListItemByIndex(channel.ItemId, 0).Viewed);
            Await<string>(h => CoreService.VideoMessagesChanged += h, h => CoreService.VideoMessagesChanged -= h, () => MessageService.DeleteMessage(message));
            Assert.Equal(count - 1, MessageService.GetSignMailCount());
        }

        [Fact]
        public void SignMailCallRecordsAfterTheGreetingAndIsSentOnHangUpUnlessTheMailboxIsFull()
        {
            // Records Blair's count first, so the delivery can be checked as exactly one more.
            SignIn(Blair, BlairPin);
            int count = MessageService.GetSignMailCount();
            SignIn(Alex, AlexPin);
            Call call = null;
            Assert.NotNull(Await<VideoSettings>(h => ConferenceManager.StartVideoRecord += h, h => ConferenceManager.StartVideoRecord -= h,
                () => call = MessageViewer.SendSignMail(Blair, "Blair", DialSource.SignMail)));
            bool hungUp = false;
            Action onHangUp = () => hungUp = true;
            // SignMailHangUp is subscribed by hand because Wait is already waiting on
            // SignMailSentSuccessfully during the hang-up.
            ConferenceManager.SignMailHangUp += onHangUp;
            Wait(h => ConferenceManager.SignMailSentSuccessfully += h, h => ConferenceManager.SignMailSentSuccessfully -= h, () => Assert.True(call.HangUp().Result));
            ConferenceManager.SignMailHangUp -= onHangUp;
            Assert.True(hungUp);

            SignIn(Blair, BlairPin);
            Assert.Equal(count + 1, MessageService.GetSignMailCount());
            Assert.Equal(Alex, MessageService.GetMessageListItemByIndex(MessageService.GetChannelByIndex(0).ItemId, 0).DialString);

            // Gray's mailbox is full: it answers the direct SignMail (CallServicesModel makes the call
            // active on Conferencing), then says it is full while that call is the direct SignMail; nothing is recorded.
            var seen = new System.Collections.Generic.List<string>();
            Call active = null;
            Action<Call> answered = c => { active = c; seen.Add("Conferencing"); };
            // The entry records the captured call's IsDirectSignMail, so "MailboxFull True" shows
            // the flag was set when the full notice came; a missing "Record" entry shows nothing
            // was recorded.
            Action full = () => seen.Add("MailboxFull " + active?.IsDirectSignMail);
            Action<VideoSettings> record = v => seen.Add("Record");
            Call.CallConnecting += answered; ConferenceManager.RemoteMailBoxFull += full; ConferenceManager.StartVideoRecord += record;
            Call gray = Await<Call>(h => Call.CallDisconnected += h, h => Call.CallDisconnected -= h,
                () => MessageViewer.SendSignMail("18015550122", "Gray", DialSource.SignMail));
            Call.CallConnecting -= answered; ConferenceManager.RemoteMailBoxFull -= full; ConferenceManager.StartVideoRecord -= record;
            Assert.Equal(new[] { "Conferencing", "MailboxFull True" }, seen);
            Assert.Same(active, gray);
            Assert.False(gray.IsSignMailInitiated);
        }

        [Fact]
        public void SignMailPausePointSentIsWhereTheNextViewingResumes()
        {
            SignIn(Alex, AlexPin);
            // The handler itself is posted onto EventQueue, so it runs only after the work already
            // queued from the sign-in; this relies on the queue running posts in order.
            Wait(h => EventQueue.Instance.PostEvent(h, new object[0]), h => { }, () => { }); // the sign-in's own list change is done
            string id = Await<string>(h => CoreService.VideoMessagesChanged += h, h => CoreService.VideoMessagesChanged -= h, () => Messages.Deliver(Alex, 12, Host.Accounts[Blair]));
            Channel inbox = MessageService.GetChannelByIndex(0);
            // Scans every message in the inbox for the matching id instead of assuming a position;
            // Single fails if the message is missing or appears twice.
            Func<MessageListItem> get = () => Enumerable.Range(0, MessageService.GetMessageCount(inbox.ItemId))
                .Select(i => MessageService.GetMessageListItemByIndex(inbox.ItemId, i)).Single(m => m.ItemId.ToString() == id);
            MessageListItem message = get();
            message.PausePoint = TimeSpan.FromSeconds(5);
            // The five-second pause point is saved, then read back through a fresh lookup.
            MessageService.UpdatePausePoint(message);
            Assert.Equal(TimeSpan.FromSeconds(5), get().PausePoint);
        }

        [Fact]
        public void LowDiskWarningIsShownBelowAMinimumByDefault()
        {
            StartEngine();
            Assert.True(PropertyManager.ShowLowDiskSpaceWarning.Value);
            // InRange is inclusive, so any default from 100 to 10000 MB passes.
            Assert.InRange(PropertyManager.MinimumDiskSpaceMB.Value, 100, 10000);
        }
    }
}
