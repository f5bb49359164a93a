/*
 * Index 0 is always the SignMail channel, and indexes from 1 map to Messages.Channels shifted by
 * one. Channel IDs then choose between the SignMail message list and a Video Center channel's
 * videos and programs. URL requests are stored in messageURLRequests under an increasing request
 * ID. HandleMessageResponse matches the list answer back to its item by that ID. It also routes
 * the other answers to CoreService, ConferenceManager or this class's events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace gardaLia.Engine
{
    // The message channels (the SignMail inbox, then the Video Center channels) and SignMail requests, and the message service's answers.
    public partial class MessageService
    {
        /// <summary>
        /// Shared by both URL requests, so each request gets a distinct ID starting at 1.
        /// </summary>
        private static int nextRequestId = 1;

        /// <summary>
        /// Zero while signed out, so GetChannelByIndex then gives null for every index. With 3
        /// Video Center channels signed in, the count is 4.
        /// </summary>
        public static int GetChannelCount() { return CoreService.LoggedIn ? 1 + Messages.Channels().Count : 0; }

        public static Channel GetChannelByIndex(int index)
        {
            if (index < 0 || index >= GetChannelCount())
                return null;
            // Index 1 gives Channels()[0], and index 3 gives Channels()[2].
            if (index > 0)
            {
                VideoChannel c = Messages.Channels()[index - 1];
                return new Channel((int)c.Id, ChannelTypeEnum.MessageFromTordelor, c.ShortName, c.LongName);
            }
            List<Message> messages = Messages.List();
            // The unviewed count is worked out again from the full list on each call.
            return new Channel((int)Messages.SignMailChannel, ChannelTypeEnum.UserChannel, "SignMail", "SignMail") { UnviewedMessageCount = messages.Count(m => !m.Viewed) };
        }

        public static int GetMessageCount(uint channelId)
        {
            // An ID that matches neither SignMail nor a known channel gives 0.
            return channelId == Messages.SignMailChannel ? Messages.List().Count : Messages.Channel(channelId)?.Videos.Count ?? 0;
        }

        public static MessageListItem GetMessageListItemByIndex(uint channelId, int index)
        {
            // Video Center channels are checked first. Only when none matches is the ID compared
            // with the SignMail channel.
            VideoChannel channel = Messages.Channel(channelId);
            if (channel != null)
            {
                // An index out of range gives null, not an exception.
                Video v = index >= 0 && index < channel.Videos.Count ? channel.Videos[index] : null;
                return v == null ? null : new MessageListItem
                {
                    ItemId = v.Id,
                    Name = v.Title,
                    MessageLength = v.Seconds,
                    Time = v.Time,
                    Viewed = Messages.Viewed(v.Id),
                    MessageTypeId = MessageTypeEnum.MessageFromTordelor,
                    ItemType = MessageListItemType.VideoCenter,
                };
            }
            // Any other unknown ID gets an empty list, so every index then returns null.
            List<Message> messages = channelId == Messages.SignMailChannel ? Messages.List() : new List<Message>();
            if (index < 0 || index >= messages.Count)
                return null;
            Message m = messages[index];
            return new MessageListItem
            {
                ItemId = m.Id,
                DialString = m.FromNumber,
                Name = m.FromName,
                MessageLength = m.Seconds,
                Time = m.Time,
                Viewed = m.Viewed,
                MessageTypeId = MessageTypeEnum.SignMail,
                ItemType = MessageListItemType.SignMail,
                ChannelShortName = "SignMail",
                PausePoint = TimeSpan.FromSeconds(m.PauseSeconds),
                ViewID = m.ViewId,
            };
        }

        /// <summary>The programs of a Video Center channel; the SignMail channel has none.</summary>
        public static int GetSubCategoryCount(uint channelId) { return Messages.Channel(channelId)?.Programs.Count ?? 0; }

        public static Channel GetSubCategoryByIndex(uint channelId, int index)
        {
            VideoChannel program = Messages.Channel(channelId)?.Programs.ElementAtOrDefault(index);
            return program == null ? null : new Channel((int)program.Id, ChannelTypeEnum.ProgramEpisodesChannel, program.ShortName, program.LongName);
        }

        public static void DeleteMessage(MessageListItem item) { if (item != null) Messages.Delete(item.ItemId); }

        /// <summary>
        /// Only the SignMail channel can be cleared. Other IDs are ignored.
        /// </summary>
        public static void DeleteAllMessages(uint channelId) { if (channelId == Messages.SignMailChannel) Messages.DeleteAll(); }

        public static void MarkMessageAsViewed(MessageListItem item) { if (item != null) Messages.MarkViewed(item.ItemId); }

        public static void UpdatePausePoint(MessageListItem item)
        {
            if (item != null)
                Messages.PausePointSet(item.ItemId, (int)item.PausePoint.TotalSeconds, item.ViewID);
        }

        /// <summary>Asks for the message's download URL; MessageURLReceived answers.</summary>
        public static void RetrieveMessageURL(MessageListItem item)
        {
            if (item == null)
                return;
            // The item is stored before the request goes out, so the answer can always find it by
            // its ID.
            int requestId = nextRequestId++;
            lock (messageURLRequests)
                messageURLRequests[requestId] = item;
            Messages.UrlGet(requestId, item.ItemId, false);
        }

        /// <summary>Asks for all download URLs of the message; MessageUrlListReceived answers.</summary>
        public static void MessageUrlListGet(MessageListItem item)
        {
            if (item == null)
                return;
            int requestId = nextRequestId++;
            lock (messageURLRequests)
                messageURLRequests[requestId] = item;
            // true asks for the list of URLs, answered by MessageDownloadUrlListGetResult.
            // RetrieveMessageURL passes false for a single URL.
            Messages.UrlGet(requestId, item.ItemId, true);
        }

        public static int GetMaxSignMailCount() { return Messages.MaxSignMail; }

        public static int GetSignMailCount() { return Messages.List().Count; }

        internal static unsafe void HandleMessageResponse(MessageResponseEnum response, uint pParam)
        {
            // The payload is taken once. url is null unless the payload is an object array, which
            // the URL cases below need.
            object payload = Host.Take<object>(pParam);
            object[] url = payload as object[];
            switch (response)
            {
                case MessageResponseEnum.MessageDeleteResult:
                case MessageResponseEnum.MessageDeleteAllResult:
                case MessageResponseEnum.MessageViewedResult:
                case MessageResponseEnum.MessageListGetResult:
                    // These four results carry a string payload, which is passed on as it is.
                    CoreService.RaiseVideoMessagesChanged((string)payload);
                    break;
                case MessageResponseEnum.MessageDownloadURLGetResult:
                    // The single-URL answer is raised without a lookup in messageURLRequests.
                    FireMessageURLReceived(CreateUrl(url));
                    break;
                case MessageResponseEnum.MessageDownloadUrlListGetResult:
                    MessageUrl messageUrl = CreateUrl(url);
                    MessageListItem item;
                    lock (messageURLRequests)
                    {
                        // An answer with an unknown request ID is dropped without an event.
                        // Removing the entry means a repeated answer is dropped too.
                        if (!messageURLRequests.TryGetValue(messageUrl.RequestID, out item))
                            return;
                        messageURLRequests.Remove(messageUrl.RequestID);
                    }
                    // The list event always carries a one-element list.
                    MessageUrlListReceived?.Invoke(item, new List<MessageUrl> { messageUrl });
                    break;
                case MessageResponseEnum.SignMailSendResult:
                    ConferenceManager.OnSignMailSendResult((bool)payload);
                    break;
                case MessageResponseEnum.SignMailUploadURLGetResult:
                    // url[0] is the success flag and url[1] the upload address.
                    FireSignMailUploadURLReceived((bool)url[0], (string)url[1]);
                    break;
            }
        }

        /// <summary>
        /// answer[0] is the request ID, answer[1] the address and answer[2] the view ID.
        /// Concatenation turns a null view ID into an empty string. Each string becomes UTF-8 with
        /// a trailing zero byte. The arrays are pinned only inside the fixed blocks, so the
        /// pointers are valid just for the Create call.
        /// </summary>
        private static unsafe MessageUrl CreateUrl(object[] answer)
        {
            fixed (byte* address = System.Text.Encoding.UTF8.GetBytes((string)answer[1] + "\0"))
            fixed (byte* viewId = System.Text.Encoding.UTF8.GetBytes(answer[2] + "\0"))
                return MessageUrl.Create((int)answer[0], (sbyte*)address, (sbyte*)viewId);
        }
    }

    /// <summary>The SignMail greeting preferences of the signed-in account.</summary>
    public class SignMailPreferences
    {
        public SignMailGreetingType GreetingType { get; set; }
        public bool GreetingEnabled { get; set; }
        public string GreetingText { get; set; }
        public SignMailGreetingType PersonalGreetingType { get; set; }
    }

    /// <summary>How far the engine's message viewer has played, in MediaTimeScale units per second.</summary>
    public class MessageProgress
    {
        public long CurrentMediaTime { get; set; }
        public long MediaTimeScale { get; set; }
    }

    /// <summary>The engine's message viewer: greetings, SignMail sending and playback.</summary>
    public static class MessageViewer
    {
        public static event Action<string> DirectSignMailError;
        public static event Action DirectSignMailToSelfError;

        public static SignMailPreferences GreetingPreferenceGet()
        {
            // Null when no account is current. Otherwise the returned object is a new copy, so
            // changing it does not affect the account.
            Account a = Host.Current;
            if (a == null)
                return null;
            SignMailPreferences p = Messages.Greeting(a);
            return new SignMailPreferences { GreetingType = p.GreetingType, GreetingEnabled = p.GreetingEnabled, GreetingText = p.GreetingText, PersonalGreetingType = p.PersonalGreetingType };
        }

        public static void GreetingPreferenceSet(SignMailPreferences preferences)
        {
            Account a = Host.Current;
            // A null account or null preferences changes nothing.
            if (a == null || preferences == null)
                return;
            // A copy is stored, so later changes to the caller's object do not reach the account.
            // Only GreetingType is also written to the property.
            a.GreetingPreferences = new SignMailPreferences { GreetingType = preferences.GreetingType, GreetingEnabled = preferences.GreetingEnabled, GreetingText = preferences.GreetingText, PersonalGreetingType = preferences.PersonalGreetingType };
            PropertyManager.GreetingPreference.Value = preferences.GreetingType;
        }

        /// <summary>Asks for the default and personal greeting addresses; SignMailGreetingInfoReceived answers.</summary>
        public static void GreetingInfoGet() { EventQueue.Instance.PostEvent(new Action(GreetingInfoAnswer), new object[0]); }

        /// <summary>
        /// Runs later from the event queue. With no current account, the failure event is raised
        /// instead of the greeting info.
        /// </summary>
        private static void GreetingInfoAnswer()
        {
            Account a = Host.Current;
            if (a == null)
            {
                ConferenceManager.RaiseGreetingInfoRequestFailed();
                return;
            }
            ConferenceManager.RaiseSignMailGreetingInfo(Messages.DefaultGreeting(), Messages.PersonalGreeting(a));
        }

        /// <summary>Starts recording a personal greeting (a new take replaces the last); MessageFilePlayStateNotify reports Recording.</summary>
        public static void GreetingRecord() { Messages.GreetingRecord(); }

        /// <summary>Stops the recording; RecordFinished follows and RecordedGreetingGet offers the take.</summary>
        public static void RecordStop() { Messages.RecordStop(); }

        /// <summary>The greeting recorded and not yet uploaded, or null.</summary>
        public static SignMailGreetingInfoItem RecordedGreetingGet() { return Messages.RecordedGreeting(); }

        /// <summary>Uploads the recorded greeting as the account's personal greeting: Uploading, then UploadComplete.</summary>
        public static void GreetingUpload() { Messages.GreetingUpload(); }

        /// <summary>The viewer's state: Recording while the engine records a SignMail or a greeting.</summary>
        public static MessageViewerStates StateGet() { return Messages.ViewerState(); }

        /// <summary>Places a call straight to the mailbox of <paramref name="dialString"/>.</summary>
        public static Call SendSignMail(string dialString, string calledName, DialSource dialSource)
        {
            string digits;
            // A dial string that cannot be reformatted raises DirectSignMailError with the
            // original string, and no call is placed.
            if (!ConferenceManager.PhoneNumberReformat(dialString, out digits))
            {
                DirectSignMailError?.Invoke(dialString);
                return null;
            }
            // The reformatted digits are compared, so another way of writing the account's own
            // number is caught too.
            if (digits == CoreService.PhoneNumber)
            {
                DirectSignMailToSelfError?.Invoke();
                return null;
            }
            // The viewer is opened before dialing. The call is placed with
            // DialSource.DirectSignMail.
            Messages.ViewerOpen();
            return ConferenceManager.DialCall(digits, ConferenceManager.RelayLanguagePreference, DialSource.DirectSignMail, false, calledName);
        }

        public static MessageProgress GetPlaybackProgress()
        {
            // The scale is 1000, so a viewer time of 2500 means 2.5 seconds.
            return new MessageProgress { CurrentMediaTime = Messages.ViewerTime(), MediaTimeScale = 1000 };
        }

        public static void Close()
        {
            Messages.ViewerClose();
        }
    }
}
