using System;
using System.IO;
using System.Linq;
using System.Threading;
using gardaLia.Engine;
using gardaLia.ViewModels;
using gardaLia.ViewModels.SignMail;
using StandIn;
using Xunit;

namespace gardaLia.Tests
{
    [Collection("Engine")]
    public class SignMailTests
    {
        [Fact]
        public void PersonalGreetingNeedsARecordedVideoOrText()
        {
            SignMailPreferences preferences = new SignMailPreferences { PersonalGreetingType = SignMailGreetingType.RecordedText, GreetingText = "" };
            SignMailGreetingRecordVM noVideo = new SignMailGreetingRecordVM(new SignMailGreetingInfoItem(), null, preferences);
            Assert.Equal(SignMailGreetingRecordVM.PersonalGreetingType.TextOnly, noVideo.PersonalGreetingTypeSelection);
            Assert.False(noVideo.SaveCommand.CanExecute(null));
            noVideo.Recorder.GreetingText = "Leave a message";
            Assert.True(noVideo.SaveCommand.CanExecute(null));
            noVideo.PersonalGreetingTypeSelection = SignMailGreetingRecordVM.PersonalGreetingType.VideoOnly;
            Assert.False(noVideo.SaveCommand.CanExecute(null));

            SignMailGreetingRecordVM withVideo = new SignMailGreetingRecordVM(new SignMailGreetingInfoItem(), new SignMailGreetingInfoItem { Url1 = "file:///greeting.mp4" }, preferences);
            withVideo.PersonalGreetingTypeSelection = SignMailGreetingRecordVM.PersonalGreetingType.VideoOnly;
            Assert.True(withVideo.SaveCommand.CanExecute(null));
            Assert.Equal("", withVideo.StoredText);
        }

        /// <summary>
        /// Opening the greeting page: the greeting info arrives through the event queue after the
        /// commands exist. Save() is left out: its async state (MessageBoxEx's MessageBoxResult)
        /// loads PresentationFramework, which does not run here.
        /// </summary>
        [Fact]
        public void GreetingPageShowsTheAccountsGreetingAndTakesAChoice()
        {
            EngineTests.SignIn("18015550101", "1234");
            // The answer waits in the event queue until the page is built, as a server's would.
            using var built = new ManualResetEventSlim();
            EventQueue.Instance.PostEvent(new System.Action(() => built.Wait(5000)), new object[0]);
            SignMailGreetingSettingsVM greeting = new SignMailGreetingSettingsVM();
            built.Set();
            // The page first shows the stored preference (Text: Custom), then the account's (Default).
            for (int i = 0; i < 50 && greeting.CurrentGreetingType != SignMailGreetingSettingsVM.UserGreetingType.Default; i++)
                Thread.Sleep(100);
            Assert.True(greeting.SetGreetingTypeCommand.CanExecute("None"));
            Assert.Equal(SignMailGreetingSettingsVM.UserGreetingType.Default, greeting.CurrentGreetingType);
            greeting.SetGreetingTypeCommand.Execute("None");
            Assert.Equal(SignMailGreetingSettingsVM.UserGreetingType.None, greeting.CurrentGreetingType);
            greeting.Dispose();
        }

        /// <summary>
        /// MessageServicesModel's list builds MessageListItemVMs, which read Localize (WPF), so this
        /// stays at the engine: the change event, and the message in the channel the program reads as its inbox.
        /// </summary>
        [Fact]
        public void SignMailLeftForTheSignedInAccountIsAnnouncedAndListedInTheInbox()
        {
            EngineTests.Wait(h => EventQueue.Instance.PostEvent(h, new object[0]), h => { }, () => { }); // earlier tests' events are done
            Assert.Equal("", EngineTests.Await<string>(h => CoreService.VideoMessagesChanged += h, h => CoreService.VideoMessagesChanged -= h,
                () => EngineTests.SignIn("18015550101", "1234")));
            string id = EngineTests.Await<string>(h => CoreService.VideoMessagesChanged += h, h => CoreService.VideoMessagesChanged -= h,
                () => Messages.Deliver("18015550101", 12, Host.Accounts["18015550102"]));
            Channel inbox = MessageService.GetChannelByIndex(0);
            Assert.Equal(ChannelTypeEnum.UserChannel, inbox.ChannelType);
            MessageListItem message = Enumerable.Range(0, MessageService.GetMessageCount(inbox.ItemId))
                .Select(i => MessageService.GetMessageListItemByIndex(inbox.ItemId, i)).Single(m => m.ItemId.ToString() == id);
            Assert.Equal("18015550102", message.DialString);
            Assert.False(message.Viewed);
        }

        /// <summary>
        /// SignMailWindow is made on the dispatcher after the call's LeaveMessage, maybe after the
        /// engine has begun recording; it starts in the state the viewer reports.
        /// </summary>
        [Fact]
        public void RecordingBegunBeforeTheSignMailWindowIsMadeIsSeenByIt()
        {
            EngineTests.SignIn("18015550101", "1234");
            Call call = null;
            EngineTests.Await<VideoSettings>(h => ConferenceManager.StartVideoRecord += h, h => ConferenceManager.StartVideoRecord -= h,
                () => call = MessageViewer.SendSignMail("18015550102", "Blair", DialSource.SignMail));
            Assert.Equal(MessageViewerStates.Recording, MessageViewer.StateGet());
            Assert.True(call.HangUp().Result);
            Assert.NotEqual(MessageViewerStates.Recording, MessageViewer.StateGet());
        }

        [Fact]
        public void DeliveredSignMailsAddressNamesAFile()
        {
            EngineTests.SignIn("18015550101", "1234");
            EngineTests.Wait(h => EventQueue.Instance.PostEvent(h, new object[0]), h => { }, () => { }); // the sign-in's own list change is done
            string id = EngineTests.Await<string>(h => CoreService.VideoMessagesChanged += h, h => CoreService.VideoMessagesChanged -= h,
                () => Messages.Deliver("18015550101", 8, Host.Accounts["18015550102"]));
            Channel inbox = MessageService.GetChannelByIndex(0);
            MessageListItem message = Enumerable.Range(0, MessageService.GetMessageCount(inbox.ItemId))
                .Select(i => MessageService.GetMessageListItemByIndex(inbox.ItemId, i)).Single(m => m.ItemId.ToString() == id);
            MessageURLEvent received = null;
            MessageUrl url = EngineTests.Await<MessageUrl>(h => MessageService.MessageURLReceived += received = (item, u) => h(u), h => MessageService.MessageURLReceived -= received,
                () => MessageService.RetrieveMessageURL(message));
            Assert.True(File.Exists(new Uri(url.Url).LocalPath));
        }

        /// <summary>
        /// The greeting window records, stops and saves a take; the engine then offers it as the
        /// personal greeting, which it did not before.
        /// </summary>
        [Fact]
        public void RecordedGreetingIsSavedAndReportedBack()
        {
            EngineTests.SignIn("18015550102", "5678");
            ConferenceManager.SignMailGreetingInfo info = null;
            Func<Action, SignMailGreetingInfoItem[]> greetings = act =>
            {
                SignMailGreetingInfoItem[] got = null;
                EngineTests.Wait(h => ConferenceManager.SignMailGreetingInfoReceived += info = (d, p) => { got = new[] { d, p }; h(); },
                    h => ConferenceManager.SignMailGreetingInfoReceived -= info, act);
                return got;
            };
            SignMailGreetingInfoItem[] before = greetings(MessageViewer.GreetingInfoGet);
            Assert.True(File.Exists(new Uri(before[0].Url1).LocalPath));
            Assert.Null(before[1]);

            SignMailGreetingRecordVM record = new SignMailGreetingRecordVM(before[0], before[1], new SignMailPreferences { PersonalGreetingType = SignMailGreetingType.RoamingVideo });
            Assert.False(record.SaveCommand.CanExecute(null));
            Assert.Equal(MessageViewerStates.Recording, EngineTests.Await<MessageViewerStates>(h => CoreService.MessageFilePlayStateNotify += h,
                h => CoreService.MessageFilePlayStateNotify -= h, () => record.RecordCommand.Execute(null)));
            Assert.True(record.Recorder.IsRecording);
            EngineTests.Await<MessageViewerStates>(h => CoreService.MessageFilePlayStateNotify += h, h => CoreService.MessageFilePlayStateNotify -= h,
                () => record.StopCommand.Execute(null));
            Assert.True(record.SaveCommand.CanExecute(null));

            SignMailGreetingInfoItem[] after = greetings(() => record.SaveCommand.Execute(null));
            Assert.True(record.DialogResult);
            Assert.True(File.Exists(new Uri(after[1].Url1).LocalPath));
            record.Dispose();
        }

        /// <summary>
        /// CoreServicesModel replaces the panel's rows list by list on the answers (its rows read
        /// Localize, WPF, so the test stops at the answers): each list it keeps comes back empty.
        /// </summary>
        [Fact]
        public void ClearingTheCallHistoryAnswersEachListTheProgramKeepsEmpty()
        {
            EngineTests.SignIn("18015550101", "1234");
            Call call = EngineTests.Await<Call>(h => Call.CallConnecting += h, h => Call.CallConnecting -= h,
                () => ConferenceManager.DialCall("18015550102", "English", DialSource.DialPad, false, "Blair"));
            Assert.True(call.HangUp().Result);

            var answers = new System.Collections.Concurrent.ConcurrentDictionary<CallListType, int>();
            using ManualResetEventSlim three = new ManualResetEventSlim();
            CallListEvent answered = list => { answers[list.Type] = list.Items.Count; if (answers.Count == 3) three.Set(); };
            CoreService.CallListReceived += answered;
            CoreService.ClearCallHistory();
            Assert.True(three.Wait(5000));
            CoreService.CallListReceived -= answered;
            Assert.Equal(new[] { CallListType.Received, CallListType.Missed, CallListType.Dialed }.OrderBy(t => t), answers.Keys.OrderBy(t => t));
            Assert.All(answers.Values, count => Assert.Equal(0, count));
        }
    }
}
