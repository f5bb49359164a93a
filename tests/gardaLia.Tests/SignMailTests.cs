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
    }
}
