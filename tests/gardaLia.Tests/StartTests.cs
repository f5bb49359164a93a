/*
 * Drives the program's start, sign-in, cached sign-in, home dial pad, contact search, sign-out,
 * interface mode, dial-string formatting, second-start argument and agreement flows through the
 * view-model and logic classes. Most tests call Start first, which brings up the engine, loads
 * properties and the update model, then logs out any session an earlier test left, so each test
 * begins signed out. Engine events are awaited through EngineTests.Wait and Await, which take an
 * add and a remove delegate for the event plus the action that should raise it. Handlers attached
 * directly to static events are removed in finally blocks, because the other tests in the "Engine"
 * collection share those events.
 */
using System;
using System.Collections.Generic;
using gardaLia.Engine;
using gardaLia.Logic.Logging;
using gardaLia.ViewModels;
using gardaLia.ViewModels.MainWindow;
using gardaLia.ViewModels.Settings;
using Xunit;

namespace gardaLia.Tests
{
    /// <summary>
    /// The program's start, sign-in, home dial pad, fast-search matching and sign-out, through
    /// 004's own classes as far as they stay off WPF (App, the windows and NavigationPresenter,
    /// which holds window fields, cannot load here).
    /// </summary>
    [Collection("Engine")]
    public class StartTests
    {
        /// <summary>
        /// Blair is also the 11-digit form that a ten-digit dial of 8015550102 must reach in the
        /// dial pad test.
        /// </summary>
        private const string Alex = "18015550101", AlexPin = "1234", Blair = "18015550102";

        /// <summary>What App.OnStartup and NavigationPresenter.Initialize do before the first window.</summary>
        private static void Start()
        {
            // Engine first, then properties, then the update model: the later steps read state the
            // earlier ones set up.
            EngineTests.StartEngine();
            LoginHelpers.PropertyInitialize();
            LoginHelpers.InitializeUpdateModel();
            // Logging out only when a session exists keeps each test independent of which test ran
            // before it.
            if (CoreService.LoggedIn)
                ConferenceManager.Logout();
        }

        [Fact]
        public void StartSignsInWithTheAccountAndTheNextStartSignsInFromTheCache()
        {
            Start();
            // With the stored passwords cleared, the cache sign-in must fail, so the later success
            // can only come from the user saved below.
            LoginHelpers.ClearUserPasswordProperties();
            Assert.False(CoreService.LogInUsingCache(LoginHelpers.LastUser, LoginHelpers.LastUserPassword));

            // The login window signs in, then keeps the user with Remember me on.
            EngineTests.Wait(h => UserAuthorization.Authorized += h, h => UserAuthorization.Authorized -= h, () => CoreServicesModel.SignIn(Alex, AlexPin));
            Assert.True(CoreServicesModel.LoggedIn);
            // Remember me is set before the user is added and saved, so the PIN is kept in the
            // properties.
            LoginHelpers.RememberMe = true;
            LoginHelpers.AddOrUpdateUser(new User(Alex, AlexPin));
            LoginHelpers.LastUser = Alex;
            LoginHelpers.Save();
            // If Password_1 were missing, the default (the PIN itself) would come back and fail
            // the check, so this shows the PIN is stored and not in plain form.
            Assert.NotEqual(AlexPin, PropertyManager.GetPropertyString("Password_1", AlexPin));

            ConferenceManager.Logout();
            // Logging out and then signing in from the cache repeats what the next start does,
            // with InstantLogIn recording the result.
            StartupLogic.Instance.InstantLogIn = CoreService.LogInUsingCache(LoginHelpers.LastUser, LoginHelpers.LastUserPassword);
            Assert.True(StartupLogic.Instance.InstantLogIn);
            // The account name comes back without a fresh sign-in, so it was served from the
            // cache.
            Assert.Equal("Alex Sample", CoreService.AccountInfo.Name);
        }

        [Fact]
        public void WrongPinIsRefusedAndAPinChangedElsewhereLeavesTheCache()
        {
            Start();
            // The wrong PIN "0000" must raise LoginFailed with its reason and leave the model
            // signed out.
            LoginFailureReason reason = EngineTests.Await<LoginFailureReason>(h => CoreService.LoginFailed += h, h => CoreService.LoginFailed -= h,
                () => CoreServicesModel.SignIn(Alex, "0000"));
            Assert.Equal(LoginFailureReason.InvalidCredentials, reason);
            Assert.False(CoreServicesModel.LoggedIn);

            // Storing "9999" for the same user stands for a PIN changed on another device.
            LoginHelpers.AddOrUpdateUser(new User(Alex, "9999"));
            LoginHelpers.LastUser = Alex;
            // LastUserPassword is looked up from the stored users by LastUser, so it yields the
            // newly stored PIN.
            Assert.Equal("9999", LoginHelpers.LastUserPassword);
            // The cache sign-in with the changed PIN must then be refused.
            Assert.False(CoreService.LogInUsingCache(LoginHelpers.LastUser, LoginHelpers.LastUserPassword));
        }

        [Fact]
        public void TenDigitNumberTypedInTheLoginWindowSignsIn()
        {
            Start();
            // UserLogin sends the number as CleanDialString leaves it: without its leading 1.
            string number = TextUtilities.CleanDialString("(801) 555-0101");
            // The ten-digit number still signs in.
            EngineTests.Wait(h => UserAuthorization.Authorized += h, h => UserAuthorization.Authorized -= h, () => CoreServicesModel.SignIn(number, AlexPin));
            // The account reports its local number in the 11-digit form.
            Assert.Equal(Alex, CoreService.AccountInfo.LocalNumber);
        }

        [Fact]
        public void StartWithNoPinRememberedMakesNoFailedSignIn()
        {
            Start();
            EngineTests.SignIn(Alex, AlexPin);
            ConferenceManager.Logout();
            // Signed in before without Remember me: the user is kept, its PIN is the INVALID marker.
            LoginHelpers.ClearUserPasswordProperties();
            // The user is kept with the INVALID marker as its PIN, so there is a user but no
            // usable PIN.
            LoginHelpers.AddOrUpdateUser(new User(Alex, LoginHelpers.INVALID));
            LoginHelpers.LastUser = Alex;
            int failed = 0;
            // Counts every LoginFailed raised while the cache sign-in runs.
            Action<LoginFailureReason> onFailed = r => failed++;
            CoreService.LoginFailed += onFailed;
            try
            {
                // The cache sign-in returns false without trying the marker as a PIN.
                Assert.False(CoreService.LogInUsingCache(LoginHelpers.LastUser, LoginHelpers.LastUserPassword));
            }
            finally
            {
                CoreService.LoginFailed -= onFailed;
            }
            // Checked after the handler is removed: no LoginFailed was raised, so no failed
            // sign-in was shown.
            Assert.Equal(0, failed);
        }

        [Fact]
        public void RegistrationDataClearsTheRequirementAndIsNotLogged()
        {
            Start();
            // This account needs registration data; the flag is the string "true".
            EngineTests.SignIn("18015550191", "1357");
            Assert.Equal("true", CoreService.AccountInfo.UserRegistrationDataRequired);

            // UserRegistrationWindowVM's submit, with the birthday and last four digits it validated.
            UserAccountInfo info = EngineTests.Await<UserAccountInfo>(h => CoreService.UserAccountInfoReceived += new UserAccountInfoEvent(h),
                h => CoreService.UserAccountInfoReceived -= new UserAccountInfoEvent(h),
                () => CoreService.SetUserRegistrationInfo(new DateTime(1971, 2, 3), "6789", true));
            // After the submit, the account info that comes back must no longer require
            // registration data.
            Assert.Equal("false", info.UserRegistrationDataRequired);
            // The remote log is read under a lock on the list itself. Neither the last four digits
            // nor the birth year may appear in any line.
            lock (StandIn.Core.RemoteLog)
                Assert.DoesNotContain(StandIn.Core.RemoteLog, line => line.Contains("6789") || line.Contains("1971"));
            ConferenceManager.Logout();
        }

        [Fact]
        public void NumberTypedOnTheHomeDialPadReachesTheEngine()
        {
            Start();
            EngineTests.SignIn(Alex, AlexPin);
            var dialPad = new DialPadVM();
            foreach (char digit in "8015550102")
                dialPad.KeyPadPressCmd.Execute(digit - '0');
            Assert.Equal("8015550102", dialPad.DialString);

            // HomePanelVM.PlaceCall: no dial code, so the number goes to Core in its full form
            // (CallServicesModel.StartCall's checks pass through NavigationPresenter's windows).
            Assert.False(DialCodes.ProcessDialCode(dialPad.DialString));
            // The ten digits gain their leading 1 for Core: "8015550102" becomes "18015550102".
            string dialString = TextUtilities.FormatDialStringForCore(dialPad.DialString);
            Call call = EngineTests.Await<Call>(h => Call.CallConnecting += h, h => Call.CallConnecting -= h,
                () => ConferenceManager.DialCall(dialString, ConferenceManager.RelayLanguagePreference, DialSource.DialPad, false, ""));
            // The connecting call carries the 11-digit form.
            Assert.Equal(Blair, call.DialString);
            // HangUp returns a task; Result blocks until it finishes and must report true.
            Assert.True(call.HangUp().Result);
        }

        [Fact]
        public void FastSearchMatchesAContactByNameAndByEachOfItsNumbers()
        {
            Start();
            EngineTests.SignIn(Alex, AlexPin);
            var item = new CallListItem { Name = "Blair Sample", Type = CallListType.Contact };
            item.PhoneNumberSet(PhoneNumberType.Home, Blair);
            // Two numbers on one contact, so the search text can be checked for all of them and
            // then for one.
            item.PhoneNumberSet(PhoneNumberType.Work, "18015550190");
            // The engine assigns the contact's id and reports it through ContactItemAdd; the
            // stored contact is then read back by that id.
            string id = EngineTests.Await<string>(h => CoreService.ContactItemAdd += h, h => CoreService.ContactItemAdd -= h, () => CoreService.AddCallListItem(item));
            CallListItem contact = CoreService.GetContact(id);

            // The search text holds the name upper-cased and the numbers in both dashed and plain
            // form.
            string all = TextUtilities.GetSearchString(contact);
            Assert.Contains("BLAIR", all);
            Assert.Contains("555-0102", all);
            Assert.Contains("8015550190", all);

            // Per number, as FastSearchResultPanelVM lists it: the work entry no longer matches 0102.
            contact.DialString = string.Empty;
            // Clearing the dial string and the home number leaves only the work number, as in one
            // result row per number.
            contact.PhoneNumberSet(PhoneNumberType.Home, string.Empty);
            string work = TextUtilities.GetSearchString(contact);
            Assert.Contains("BLAIR", work);
            Assert.DoesNotContain("0102", work);
            // Deletes the contact again so later tests in the collection start without it.
            CoreService.DeleteCallListItem(CoreService.GetContact(id));
        }

        [Fact]
        public void SignOutEndsTheSessionAndKeepsTheUserOffered()
        {
            Start();
            EngineTests.SignIn(Alex, AlexPin);
            // LastUser is set so the test can show that signing out leaves it in place.
            LoginHelpers.LastUser = Alex;
            var signOut = new SignOutCommand();
            // Sign-out is offered only while a session exists.
            Assert.True(signOut.CanExecute(null));

            // CoreServicesModel.SignOut: properties flushed, then Core is logged out.
            PropertyManager.FlushProperties();
            UserLoggedOutReason reason = EngineTests.Await<UserLoggedOutReason>(h => CoreService.UserLoggedOut += h, h => CoreService.UserLoggedOut -= h,
                ConferenceManager.Logout);
            Assert.Equal(UserLoggedOutReason.UserLoggedOut, reason);
            // Once logged out, the command can no longer run.
            Assert.False(signOut.CanExecute(null));
            Assert.Equal(Alex, LoginHelpers.LastUser);
        }

        [Fact]
        public void InterfaceModeDecidesWhatTheUserMay()
        {
            Start();
            EnabledUserSettingsVM settings = EnabledUserSettingsVM.Instance;
            // Kept so that the shared singleton and property are restored in the finally block.
            InterfaceMode before = PropertyManager.UserInterfaceMode.Value;
            var changes = new List<InterfaceMode>();
            // One delegate instance, so the same handler can be removed again.
            Action<InterfaceMode> record = changes.Add;
            settings.UserInterfaceModeChanged += record;
            try
            {
                PropertyManager.UserInterfaceMode.Value = InterfaceMode.Hearing;
                Assert.True(settings.IsHearingMode);
                Assert.False(settings.InterfaceModeAllowsVrsCalls);
                Assert.True(settings.InterfaceModeAllowsVideoPrivacy);

                PropertyManager.UserInterfaceMode.Value = InterfaceMode.InterpreterVRS;
                Assert.True(settings.IsAgentInterfaceMode);
                Assert.False(settings.InterfaceModeAllowsNotifications);
                Assert.False(settings.AllowUpdates);
                Assert.False(settings.InterfaceModeAllowsDetailsView);
                // Each assignment raised UserInterfaceModeChanged once, in order.
                Assert.Equal(new[] { InterfaceMode.Hearing, InterfaceMode.InterpreterVRS }, changes);
            }
            finally
            {
                settings.UserInterfaceModeChanged -= record;
                PropertyManager.UserInterfaceMode.Value = before;
            }
        }

        [Fact]
        public void DialStringsAreFormattedForTheUserAndForCore()
        {
            // The leading 1 is kept as a group of its own; without it, punctuation is dropped and
            // the digits are regrouped 3-3-4.
            Assert.Equal("1-801-555-0102", TextUtilities.FormatDialString("18015550102"));
            Assert.Equal("801-555-0102", TextUtilities.FormatDialString("(801) 555.0102"));
            // For Core, a ten-digit number gains its leading 1, and a SIP address is only trimmed.
            Assert.Equal("18015550102", TextUtilities.FormatDialStringForCore("801-555-0102"));
            Assert.Equal("sip:bob@example.invalid", TextUtilities.FormatDialStringForCore(" sip:bob@example.invalid "));
            // 911 passes by default but is refused when the second argument is false.
            Assert.True(Validator.ValidatePhone("911"));
            Assert.False(Validator.ValidatePhone("911", false));
            // 1411 counts as an N11 number.
            Assert.True(Validator.IsN11Number("1411"));
            Assert.False(Validator.ValidatePhone("1801555010x"));
            // A ZIP+4 is accepted; four digits are too few.
            Assert.True(Validator.ValidateZip("84101-1234"));
            Assert.False(Validator.ValidateZip("8410"));
        }

        [Fact]
        public void SecondStartHandsItsLinkOrAccountToTheFirst()
        {
            var dialed = new List<string>();
            var accounts = new List<string>();
            int activated = 0;
            // Collected so the test can assert the exact order and count of what each event
            // delivers.
            Action<string> onLink = dialed.Add;
            Action<string, string> onAccount = (user, pin) => accounts.Add(user + "/" + pin);
            Action onActivate = () => activated++;
            WpfSingleInstance.OnProtocolUrlReceived += onLink;
            WpfSingleInstance.OnUserAccountReceived += onAccount;
            WpfSingleInstance.OnActivateApplication += onActivate;
            try
            {
                // The link's number comes out without the scheme or the trailing slash.
                WpfSingleInstance.ProcessArguments(new[] { "videophone://18015550102/" });
                WpfSingleInstance.ProcessArguments(new[] { "sip:bob@example.invalid" });
                // "/account" is followed by the user and the PIN.
                WpfSingleInstance.ProcessArguments(new[] { "/account", Alex, AlexPin });
                WpfSingleInstance.ProcessArguments(new[] { WpfSingleInstance.RestartArgument });
            }
            finally
            {
                WpfSingleInstance.OnProtocolUrlReceived -= onLink;
                WpfSingleInstance.OnUserAccountReceived -= onAccount;
                WpfSingleInstance.OnActivateApplication -= onActivate;
            }
            // Each link or SIP address is handed over once, in order; the account argument reaches
            // only the account event.
            Assert.Equal(new[] { Blair, "sip:bob@example.invalid" }, dialed);
            Assert.Equal(new[] { Alex + "/" + AlexPin }, accounts);
            // Across the four calls, activation was raised exactly once.
            Assert.Equal(1, activated);
        }

        [Fact]
        public void AgreementIsAnsweredOnceAndClosingUnansweredDismissesIt()
        {
            var answered = new AgreementVM();
            int accepted = 0, dismissed = 0, closes = 0;
            answered.Accepted += () => accepted++;
            answered.Dismissed += () => dismissed++;
            // Acts like the window: a close request leads straight to OnClosing.
            answered.CloseRequested += () => { closes++; answered.OnClosing(); };
            answered.AcceptCommand.Execute(null);
            answered.RejectCommand.Execute(null);
            // One accept and one close; the later reject and the close after the answer raise
            // nothing more.
            Assert.Equal((1, 0, 1), (accepted, dismissed, closes));

            var closed = new AgreementVM();
            closed.Dismissed += () => dismissed++;
            closed.OnClosing();
            // Closing without an answer raises Dismissed once; the counter was still 0 from the
            // first view model.
            Assert.Equal(1, dismissed);
        }
    }
}
