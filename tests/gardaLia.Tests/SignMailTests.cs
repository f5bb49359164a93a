using gardaLia.Engine;
using gardaLia.ViewModels;
using gardaLia.ViewModels.SignMail;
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
    }
}
