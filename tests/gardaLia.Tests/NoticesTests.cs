/*
 * Tests that drive the engine's Core-link check, the debug property editors, ring-group notices,
 * the required customer-care call and the promotion notice, all without WPF. Every test runs in
 * the shared "Engine" collection, so each one puts back the engine state it changes.
 * IsCoreOnlineAt points the Core service address at a given URL, clears the link flag, runs
 * CoreRequest.IsCoreOnline and restores both values in its finally block. The Core tests use a
 * loopback TcpListener on a port the system picks: in one the listener answers, in the other it is
 * closed before the check runs. The ring-group test signs two accounts in turn and waits on one
 * CoreService event at each step.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using gardaLia.Engine;
using StandIn;
using gardaLia.ViewModels.DebugVM;
using Xunit;

namespace gardaLia.Tests
{
    /// <summary>Notices, desktop and debug jobs, as far as they run off WPF.</summary>
    [Collection("Engine")]
    public class NoticesTests
    {
        /// <summary>
        /// Two accounts and their PINs, which the ring-group test signs in one after the other.
        /// </summary>
        private const string Alex = "18015550101", AlexPin = "1234", Blair = "18015550102", BlairPin = "5678";

        /// <summary>Points Core's service address at this machine and drops the engine's Core link while it runs.</summary>
        private static async Task<bool> IsCoreOnlineAt(string url)
        {
            EngineTests.StartEngine();
            // Both values are saved first because every test shares one engine, and a leftover
            // address or flag would change later tests.
            string oldUrl = PropertyManager.CoreServiceUrl1.Value;
            bool oldConnected = ConferenceManager.IsCoreConnected;
            try
            {
                PropertyManager.CoreServiceUrl1.Value = url;
                // With the flag cleared, the result depends on the given address and not on the
                // running engine's link.
                ConferenceManager.IsCoreConnected = false;
                return await new CoreRequest().IsCoreOnline();
            }
            finally
            {
                // This runs even if IsCoreOnline throws, so the real address and link state always
                // come back.
                PropertyManager.CoreServiceUrl1.Value = oldUrl;
                ConferenceManager.IsCoreConnected = oldConnected;
            }
        }

        [Fact]
        public async Task CoreIsOnlineWhenItsServiceAddressAnswers()
        {
            // Port 0 makes the system choose a free port, which is then read back from
            // LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // The server task accepts one connection, reads once (up to 4096 bytes) and sends a
            // bare 404 with Connection: close.
            Task answer = Task.Run(async () =>
            {
                using var client = await listener.AcceptTcpClientAsync();
                var stream = client.GetStream();
                await stream.ReadAsync(new byte[4096]);
                byte[] reply = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                await stream.WriteAsync(reply);
            });
            try
            {
                // Even a 404 counts as online here: the test expects true whenever anything at the
                // address answers.
                Assert.True(await IsCoreOnlineAt("http://127.0.0.1:" + port + "/core"));
                // Awaiting the server task makes its exceptions fail the test and confirms the
                // request reached the listener.
                await answer;
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public async Task CoreIsOfflineWhenNothingAnswersOrNoAddressIsSet()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // The listener is stopped right after it is given a port, so a connection to that port
            // is refused.
            listener.Stop();

            Assert.False(await IsCoreOnlineAt("http://127.0.0.1:" + port + "/"));
            // An empty address must also report offline rather than throw.
            Assert.False(await IsCoreOnlineAt(""));
        }

        [Fact]
        public void CorePropertyEditedInTheDebugEditorReachesTheEngine()
        {
            EngineTests.StartEngine();
            int before = PropertyManager.MinimumDiskSpaceMB.Value;
            using var editor = new CorePropertyEditorVM();
            // Single fails unless exactly one IntPropertyVM row across all categories carries the
            // property's name.
            var row = editor.Categories.SelectMany(c => c.Properties).OfType<IntPropertyVM>().Single(p => p.Name == PropertyManager.MinimumDiskSpaceMB.Name);
            try
            {
                // The row writes straight through to the engine with no save step: a value of 500
                // becomes 750 in PropertyManager at once.
                row.Value = before + 250;
                Assert.Equal(before + 250, PropertyManager.MinimumDiskSpaceMB.Value);
            }
            finally
            {
                // The original value goes back even when an assertion fails.
                PropertyManager.MinimumDiskSpaceMB.Value = before;
            }
        }

        [Fact]
        public void DebugTraceLevelIsTheEnginePropertyOfItsName()
        {
            EngineTests.StartEngine();
            var trace = new gardaLia.Trace.DebugTraceVM("NoticesTestsTrace") { Level = 3 };
            // GetPropertyInt returns its default of 0 if nothing was written, so reading 3 shows
            // the Level setter wrote the property of that name.
            Assert.Equal(3, PropertyManager.GetPropertyInt("NoticesTestsTrace", 0));
            // This checks the other direction: a change made in the engine shows up in the view
            // model's Level.
            PropertyManager.SetPropertyValue("NoticesTestsTrace", 1);
            Assert.Equal(1, trace.Level);
        }

        [Fact]
        public void AddedPhoneIsInvitedJoinsTheGroupOnAcceptAndIsToldWhenRemoved()
        {
            // StateNotifyServiceModel answers the invitation notice this way (its handler also reaches WPF).
            StateNotifyServiceResponseEvent askForInvite = (response, value) => { if (response == StateNotifyResponseEnum.RingGroupInvite) CoreServicesModel.RingGroupInviteInfoGet(); };
            StateNotifyService.EventReceived += askForInvite;
            try
            {
                EngineTests.SignIn(Alex, AlexPin);
                // Wait attaches a handler with the first lambda, runs the third lambda and waits
                // for the event; the second lambda builds an equal delegate from the same handler,
                // so it detaches the one that was attached.
                EngineTests.Wait(h => CoreService.RingGroupCreated += new RingGroupCreatedEvent(h), h => CoreService.RingGroupCreated -= new RingGroupCreatedEvent(h),
                    () => CoreServicesModel.RingGroupCreate("Kitchen", "4321"));
                EngineTests.Await<string>(h => CoreService.RingGroupItemAdded += new RingGroupItemAddedEvent(h), h => CoreService.RingGroupItemAdded -= new RingGroupItemAddedEvent(h),
                    () => CoreServicesModel.RingGroupItemAdd(Blair, "Office"));

                // Blair's next sign-in brings the invitation to the group, which has a number of its own.
                RingGroupInviteInfo invite = EngineTests.Await<RingGroupInviteInfo>(h => CoreService.RingGroupInviteInfoReceived += new RingGroupInviteInfoReceivedEvent(h),
                    h => CoreService.RingGroupInviteInfoReceived -= new RingGroupInviteInfoReceivedEvent(h), () => EngineTests.SignIn(Blair, BlairPin));
                Assert.NotEqual(Alex, invite.RingGroupLocalNumber);
                EngineTests.Wait(h => CoreService.RingGroupInviteAccepted += new RingGroupInviteAcceptedEvent(h), h => CoreService.RingGroupInviteAccepted -= new RingGroupInviteAcceptedEvent(h),
                    () => CoreServicesModel.RingGroupInviteAccept(invite.RingGroupLocalNumber));
                // After accepting, Blair's account info carries the group's number.
                Assert.Equal(invite.RingGroupLocalNumber, CoreService.AccountInfo.RingGroupLocalNumber);
                Assert.Contains(CoreServicesModel.RingGroupItemsGet(), m => m.Description == "Kitchen" && m.IsTheCreator);

                // The creator, still signing in with his own PIN, removes Blair, who is told at her next sign-in.
                EngineTests.SignIn(Alex, AlexPin);
                EngineTests.Await<string>(h => CoreService.RingGroupItemDeleted += new RingGroupItemDeletedEvent(h), h => CoreService.RingGroupItemDeleted -= new RingGroupItemDeletedEvent(h),
                    () => CoreServicesModel.RingGroupItemDelete(Blair));
                EngineTests.Wait(h => CoreService.RingGroupRemoved += new RingGroupRemovedEvent(h), h => CoreService.RingGroupRemoved -= new RingGroupRemovedEvent(h),
                    () => EngineTests.SignIn(Blair, BlairPin));
                // The removal notice at sign-in leaves Blair outside any myPhone group.
                Assert.False(CoreServicesModel.IsUserAccountInMyPhoneGroup());
            }
            finally
            {
                StateNotifyService.EventReceived -= askForInvite;
                Account alex = Host.Accounts[Alex];
                // Alex's group is emptied under a lock on the account object, so later tests do
                // not start inside a group.
                lock (alex) alex.RingGroup.Clear();
            }
        }

        [Fact]
        public void RequiredCustomerCareCallIsPlacedAndEndsTheRequirement()
        {
            EngineTests.SignIn("18015550201", "2468");
            // MustCallCIR is a string, so the test compares it with "True" and not a bool.
            Assert.Equal("True", CoreService.AccountInfo.MustCallCIR);

            // The dialog's CallCIRCommand: CallServicesModel.StartCall lets DialStringCIR past its
            // checks (it reaches NavigationPresenter, so not here) and dials it.
            Call call = null;
            SettingEvent lastCall = null;
            // The handler passes on only the LastCIRCallTime setting. It is also stored in
            // lastCall so that the same instance can be removed.
            string setting = EngineTests.Await<string>(h => CoreService.ReceivedUserSetting += lastCall = (n, v) => { if (n == "LastCIRCallTime") h(v); },
                h => CoreService.ReceivedUserSetting -= lastCall,
                () => call = ConferenceManager.DialCall(CoreServicesModel.DialStringCIR, ConferenceManager.RelayLanguagePreference, DialSource.CirDial, false, ""));
            // A parsed value above 0 shows the call time was recorded.
            Assert.True(double.Parse(setting) > 0);
            Assert.Equal("False", CoreService.AccountInfo.MustCallCIR);
            Assert.True(call.HangUp().Result);
        }

        [Fact]
        public void PromotionPendingForTheAccountReachesItsPresenterEventAfterSignIn()
        {
            // The model is initialized before sign-in so its DisplayPromoPSMG event can fire. It
            // is shut down in finally so its handlers do not stay attached during later tests.
            StateNotifyServiceModel.Initialize();
            try
            {
                EngineTests.Wait(h => StateNotifyServiceModel.DisplayPromoPSMG += h, h => StateNotifyServiceModel.DisplayPromoPSMG -= h,
                    () => EngineTests.SignIn("18015550202", "1357"));
            }
            finally
            {
                StateNotifyServiceModel.Shutdown();
            }
        }
    }
}
