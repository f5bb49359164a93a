using System;
using System.Linq;
using gardaLia.Engine;
using gardaLia.ViewModels;
using gardaLia.ViewModels.CallWindow;
using gardaLia.ViewModels.SharedText;
using StandIn;
using Xunit;

namespace gardaLia.Tests
{
    /// <summary>
    /// The call view models on the engine stand-in's calls. CallServicesModel cannot run here (its
    /// static fields read localized strings from the WPF application), nor can the caller ID of the
    /// ringing window (the call list manager it looks the caller up in handles engine events on the
    /// WPF dispatcher), so the tests take the calls from the engine events the program's handlers use.
    /// </summary>
    public class CallTests : IDisposable
    {
        private const string Alex = "18015550101", Blair = "18015550102";

        public CallTests()
        {
            EngineTests.SignIn(Alex, "1234");
        }

        public void Dispose()
        {
            foreach (SimCall c in SimCall.All.ToList())
                c.End(CallResult.RemoteHangup, false);
        }

        private static Call Dial(string number)
        {
            return EngineTests.Await<Call>(h => Call.CallConnecting += h, h => Call.CallConnecting -= h,
                () => ConferenceManager.DialCall(number, "", DialSource.DialPad, ""));
        }

        [Fact]
        public void CallWindowCallFollowsHoldResumeAndHangUp()
        {
            var vm = new VideoCallVM(Dial(Blair));
            var changed = new System.Collections.Generic.List<string>();
            vm.PropertyChanged += (s, e) => { lock (changed) changed.Add(e.PropertyName); };

            EngineTests.Wait(h => vm.Call.PlacedCallOnHold += h, h => vm.Call.PlacedCallOnHold -= h, vm.Call.Hold);
            Assert.True(vm.IsOnHold);
            EngineTests.Wait(h => vm.Call.Resumed += h, h => vm.Call.Resumed -= h, vm.Call.Resume);
            Assert.False(vm.IsOnHold);
            lock (changed) Assert.Contains(nameof(VideoCallVM.CallState), changed);

            Assert.True(vm.HangUp().Result);
            Assert.True(vm.HangingUp);
            Assert.Equal(CallState.Terminated, vm.CallState);
            Assert.Equal(CallResult.LocalHangup, vm.Call.Result);
        }

        [Fact]
        public void TransferHandsTheCallToTheNumberTyped()
        {
            Call call = Dial(Blair);
            SimCall sim = SimCall.All.Single(c => c.DialString == Blair);
            var vm = new CallTransferWindowVM(call);
            bool closed = false;
            vm.CloseRequested += () => closed = true;
            vm.DialString = "1 (801) 555-0199";
            Assert.True(vm.CanTransfer);

            EngineTests.Wait(h => call.Transferring += h, h => call.Transferring -= h, () => Assert.True(vm.Transfer()));

            Assert.True(closed);
            Assert.Equal("18015550199", sim.NewDialString);
            Assert.Equal(CallResult.CallTransferring, sim.Result);
        }

        [Fact]
        public void CallWaitingDeclineEndsAsRejectedAndTheFirstCallStaysUp()
        {
            Call first = Dial(Blair);
            Call waiting = EngineTests.Await<Call>(h => Call.CallIncoming += h, h => Call.CallIncoming -= h, () => SimCall.Ring("18015550177", "Gray"));
            // CallServicesModel.DeclineIncomingCall: BeginReject; its silent list names Rejected.
            EngineTests.Wait(h => waiting.Disconnected += h, h => waiting.Disconnected -= h, () => Assert.True(waiting.BeginReject()));
            Assert.Equal(CallResult.Rejected, waiting.Result);
            Assert.Equal(CallState.Connected, first.State);
        }

        [Fact]
        public void EmergencyNumberRingsAndConnects()
        {
            Call call = Dial("911");
            Assert.Equal(CallState.Connected, call.State);
            Assert.True(call.HangUp().Result);
            Assert.Equal(CallResult.LocalHangup, call.Result);
        }

        [Fact]
        public void DialingWhileACallIsUpHoldsThatCall()
        {
            Call first = Dial(Blair);
            EngineTests.Wait(h => first.PlacedCallOnHold += h, h => first.PlacedCallOnHold -= h,
                () => ConferenceManager.DialCall("18015550199", "", DialSource.DialPad, ""));
            Assert.Equal(CallState.HoldLocal, first.State);
            Assert.False(first.IsHoldable);
        }

        /// <summary>18015550121 does not answer: two rings (its RingsBeforeGreeting), SignMail, its greeting, then recording.</summary>
        [Fact]
        public void UnansweredCallGoesToTheCalleesSignMailAndRecordsAfterTheGreeting()
        {
            Call call = null;
            Call leaving = EngineTests.Await<Call>(h => Call.CallLeaveMessage += h, h => Call.CallLeaveMessage -= h,
                () => call = ConferenceManager.DialCall("18015550121", "", DialSource.DialPad, "Dana"));
            Assert.Same(call, leaving);
            Assert.True(call.IsSignMailInitiated);
            Assert.NotEqual(CallState.Connected, call.State);
            var started = DateTime.UtcNow;
            Assert.NotNull(EngineTests.Await<VideoSettings>(h => ConferenceManager.StartVideoRecord += h, h => ConferenceManager.StartVideoRecord -= h, () => { }));
            Assert.True(DateTime.UtcNow - started > TimeSpan.FromSeconds(1));
            Assert.True(call.HangUp().Result);
        }

        /// <summary>
        /// The caller gives up before an answer: the missed list comes as a whole, the list
        /// CoreServicesModel.CoreService_CallListReceived hands to CallHistoryManagerVM.AddMissedList,
        /// which raises CallMissed (the toast), the count and the light. (AddMissedList builds
        /// CallHistoryItemVMs, which read Localize, so it cannot run here.)
        /// </summary>
        [Fact]
        public void MissedCallIsReportedAsTheChangedMissedList()
        {
            SimCall caller = SimCall.Ring("18015550178", "Harper");
            CallList missed = EngineTests.Await<CallList>(h => CoreService.CallListReceived += h.Invoke, h => CoreService.CallListReceived -= h.Invoke,
                () => caller.RemoteHangUp());
            Assert.Equal(CallListType.Missed, missed.Type);
            Assert.Contains(missed.Items, i => i.DialString == "18015550178");
        }

        [Fact]
        public void SavedTextEditorStoresTheTextsAndRefusesOneTooLong()
        {
            var editor = new SavedTextEditorVM();
            var window = new ConfirmCancelWindowVM<SavedTextEditorVM>(editor);
            int saved = 0, closed = 0;
            editor.Saved += () => saved++;
            editor.CloseRequested += () => closed++;
            editor.SavedTexts.Clear();

            editor.AddCommand.Execute(null);
            editor.SavedTexts[0].Text = new string('x', editor.MaxTextLength + 1);
            Assert.False(window.ConfirmCommand.CanExecute(null));

            editor.SavedTexts[0].Text = "Please hold";
            editor.AddCommand.Execute(null);
            editor.AddCommand.Execute(null);
            editor.SavedTexts[2].Text = "Thank you";
            window.ConfirmCommand.Execute(null);

            Assert.Equal(1, saved);
            Assert.Equal(1, closed);
            // Blank texts are dropped; the editor opened next reads the stored texts back.
            Assert.Equal(new[] { "Please hold", "Thank you" }, new SavedTextEditorVM().SavedTexts.Select(t => t.Text));
        }
    }
}
