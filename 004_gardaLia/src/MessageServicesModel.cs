/*
 * Keeps a static cache of message channels built from the engine's message service, and
 * republishes lists and counts whenever the engine reports a video message change. Initialize
 * subscribes to that change event, and each event rebuilds everything in LoadMessageLists,
 * refreshes the USB light, then raises UpdateNewSignMailCount with the unviewed total. Sign mail
 * type channels feed one flat list held by the call list manager. Other channels are cached with
 * nested program channels and per-channel unviewed and new counts, then handed out through
 * ChannelsLoaded. Shutdown removes the subscription that Initialize added.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using gardaLia.Engine;

// ReSharper disable LocalizableElement

namespace gardaLia
{
    /// <summary>
    ///     Model for the message servies
    /// </summary>
    public class MessageServicesModel
    {
        /// <summary>
        /// Raised with the unviewed sign mail total after every rebuild and after Clear.
        /// </summary>
        public static event    System.Action<int>                            UpdateNewSignMailCount;
        /// <summary>
        /// Receives the live _channels list itself, not the copy that GetChannelList makes.
        /// </summary>
        public static event    System.Action<List<gardaLia.Engine.Channel>> ChannelsLoaded;


        /// <summary>
        /// Asked of the message service on every read rather than stored here.
        /// </summary>
        public static int SignMailLimit { get => gardaLia.Engine.MessageService.GetMaxSignMailCount(); }
        /// <summary>
        /// Reset to zero at the start of each rebuild and raised one message at a time while the
        /// channels are walked.
        /// </summary>
        static int UnviewedSignMailCount { get; set; }


        /// <summary>
        /// Set to 1970-01-01 at each rebuild, so it keeps that value when no sign mail message
        /// exists.
        /// </summary>
        public static System.DateTime MostRecentSignMailTime { get; set; }

        public static int GetUnviewedSignMailCount()
        {
            return UnviewedSignMailCount;
        }


        /// <summary>
        ///     Initialize the message model
        /// </summary>
        public static void Initialize()
        {
            gardaLia.Engine.Logger.Trace("MessageServicesModel.Initialize()", TraceCategory.Application);

            UnviewedSignMailCount = 0;
            // Calling Initialize twice would attach the handler twice, and then each change would
            // rebuild twice.
            gardaLia.Engine.CoreService.VideoMessagesChanged += CoreService_VideoMessagesChanged;
        }

        /// <summary>
        /// ItemId is not used; any change rebuilds every channel. The rebuild runs first so that
        /// the light and the event both see the fresh count.
        /// </summary>
        static void CoreService_VideoMessagesChanged(string ItemId)
        {
            LoadMessageLists();
            NavigationPresenter.UpdateMessageUSBLight();
            UpdateNewSignMailCount?.Invoke(UnviewedSignMailCount);
        }


        /// <summary>
        /// Serves as both the cache and the lock object for rebuilds and copies; the list instance
        /// is never replaced.
        /// </summary>
        static List<gardaLia.Engine.Channel> _channels = new List<gardaLia.Engine.Channel>();

        public static List<gardaLia.Engine.Channel> GetChannelList()
        {
            List<gardaLia.Engine.Channel> channels = null;
            lock (_channels)
            {
                // The copy is taken under the lock so callers can enumerate it while a later
                // rebuild clears and refills the cache; the Channel objects inside are still
                // shared.
                channels = new List<gardaLia.Engine.Channel>(_channels);
            }

            return channels;
        }

        static void LoadMessageLists()
        {
            lock (_channels)
            {
                MostRecentSignMailTime = new System.DateTime(1970, 1, 1);
                _channels.Clear();
                // Counted and gathered across every sign mail type channel.
                UnviewedSignMailCount = 0;
                List<MessageListItem> signMailMessages =
                    new System.Collections.Generic.List<gardaLia.Engine.MessageListItem>();

                for (int channelCount = MessageService.GetChannelCount(), i = 0; i < channelCount; i++)
                {
                    gardaLia.Engine.Channel channel = MessageService.GetChannelByIndex(i);
                    // These five types count as sign mail. Their messages go only into the shared
                    // sign mail list, so such channels are neither added to _channels nor passed
                    // to CalculateChannelMessageCounts.
                    if (channel.ChannelType == ChannelTypeEnum.FamilyChannel ||
                        channel.ChannelType == ChannelTypeEnum.UserChannel   ||
                        channel.ChannelType == ChannelTypeEnum.UserGroupChannel ||
                        channel.ChannelType == ChannelTypeEnum.AdminChannel || channel.ChannelType == ChannelTypeEnum.HuntGroupChannel)
                    {
                        int messageCount = gardaLia.Engine.MessageService.GetMessageCount(channel.ItemId);
                        for (int j = 0; j < messageCount; j++)
                        {
                            // ItemType is overwritten whatever the service returned, so list
                            // consumers treat every message from these channels as sign mail.
                            MessageListItem msg = gardaLia.Engine.MessageService.GetMessageListItemByIndex(channel.ItemId, j);

                            // Item Type for sign mail messages is different than for tordelor messages
                            msg.ItemType = MessageListItemType.SignMailMessage;

                            // Add message to the signmail folder
                            signMailMessages.Add(msg);


                            if (!msg.Viewed)
                            {
                                UnviewedSignMailCount++;
                            }

                            // For example, messages at 09:00 and 11:30 leave
                            // MostRecentSignMailTime at 11:30, whichever of them is read first.
                            if (msg.Time > MostRecentSignMailTime)
                            {
                                MostRecentSignMailTime = msg.Time;
                            }
                        }

                        // Reset with the messages of this and every earlier sign mail type channel.
                        gardaLia.Managers.CallListManager.Instance.SignMailMessageList.Reset(signMailMessages);
                    }
                    else
                    {
                        // Tordelor channels get date-grouped programs built here; other provider
                        // channels use the sub categories the message service already defines.
                        if (channel.ShortName == "Tordelor")
                        {
                            #region Tordelor
                            var messageCount = gardaLia.Engine.MessageService.GetMessageCount(channel.ItemId);
                            var tordelorMessages = new List<MessageListItem>();
                            for (var j = 0; j < messageCount; j++)
                            {
                                var msg = gardaLia.Engine.MessageService.GetMessageListItemByIndex(channel.ItemId, j);

                                msg.ItemType = MessageListItemType.TordelorMessage;
                                tordelorMessages.Add(msg);
                            }
                            // Sort tordelor messages by date recieved
                            tordelorMessages.Sort(new MessageListItemTimeComparer());

                            // Group Tordelor messages by date
                            var currentProgramName = "";
                            gardaLia.Engine.Channel currentChannel = null;
                            gardaLia.Engine.Channel newChannel = null;
                            // Grouping relies on the earlier sort to place messages with equal
                            // divider text next to each other. A new program channel opens
                            // whenever the text differs from that of the previous message, so
                            // texts A, A, B give two programs holding 2 and 1 messages.
                            foreach (var msg in tordelorMessages)
                            {
                                msg.ChannelShortName = channel.ShortName;
                                msg.IsProgramEpisode = false;
                                // The divider text for the message time becomes its program name
                                // and decides which group it joins.
                                msg.ProgramName      = TextUtilities.GetDateDividerBarText(msg.Time);

                                if (msg.ProgramName == currentProgramName)
                                {
                                    newChannel = currentChannel;
                                }
                                else
                                {
                                    // The id is 0, and the divider text is used as both names;
                                    // currentProgramName is compared against LongName.
                                    newChannel = new gardaLia.Engine.Channel(0, ChannelTypeEnum.ProgramEpisodesChannel, msg.ProgramName, msg.ProgramName);
                                    channel.Programs.Add(newChannel);
                                    currentChannel     = newChannel;
                                    currentProgramName = newChannel.LongName;
                                }


                                // Messages go into the program channels, not into the parent's
                                // Messages, so the parent's totals come from summing its programs.
                                newChannel.Messages.Add(msg);
                            }
                            #endregion
                        }
                        else
                        {
                            // Here the service already supplies the program channels and their
                            // messages, so no grouping or sorting is done.
                            var subCategoryCount = gardaLia.Engine.MessageService.GetSubCategoryCount(channel.ItemId);
                            for (var j = 0; j < subCategoryCount; j++)
                            {
                                var programChannel = gardaLia.Engine.MessageService.GetSubCategoryByIndex(channel.ItemId, j);
                                var messageCount   = gardaLia.Engine.MessageService.GetMessageCount(programChannel.ItemId);
                                for (var k = 0; k < messageCount; k++)
                                {
                                    var msg = gardaLia.Engine.MessageService.GetMessageListItemByIndex(programChannel.ItemId, k);
                                    msg.ChannelShortName = channel.ShortName;
                                    // Marked as episodes, unlike Tordelor messages, which get
                                    // false and a date-based program name.
                                    msg.IsProgramEpisode = true;
                                    msg.ProgramName      = programChannel.LongName;
                                    msg.ItemType         = MessageListItemType.TordelorMessage;
                                    programChannel.Messages.Add(msg);
                                }

                                channel.Programs.Add(programChannel);
                            }
                        }

                        // Only channels that are not sign mail type are cached and reported
                        // through ChannelsLoaded.
                        _channels.Add(channel);

                        // Counts are computed after Programs is filled, because the totals include
                        // every program.
                        CalculateChannelMessageCounts(channel);

                    }
                }
            } // End lock()

            // Raised after the lock is released, passing the live list rather than a copy.
            if (ChannelsLoaded != null)
            {
                ChannelsLoaded(_channels);
            }
        }

        /// <summary>
        /// Recursive. A channel's totals are its own unviewed messages plus the totals of each
        /// program, at every level of nesting.
        /// </summary>
        static void CalculateChannelMessageCounts(Channel channel)
        {
            channel.UnviewedMessageCount = 0;
            channel.NewMessageCount      = 0;

            DateTime lastChannelMessageViewTime = PropertyManager.LastChannelMessageViewTime.Value;

            foreach (MessageListItem message in channel.Messages)
            {
                if (!message.Viewed)
                {
                    channel.UnviewedMessageCount++;

                    // A message counts as new only if it is also unviewed. With 3 unviewed
                    // messages, one of them newer than the last view time, the channel gets
                    // Unviewed 3 and New 1.
                    if (message.Time > lastChannelMessageViewTime)
                    {
                        channel.NewMessageCount++;
                    }
                }
            }

            foreach (var program in channel.Programs)
            {
                CalculateChannelMessageCounts(program);
                // Each program's counts are computed first and then added to the parent.
                channel.UnviewedMessageCount += program.UnviewedMessageCount;
                channel.NewMessageCount      += program.NewMessageCount;
            }
        }

        public static void DeleteSignMail(MessageListItem item)
        {
            // Only the service is called; the cached lists here change only on a later rebuild.
            MessageService.DeleteMessage(item);
        }

        public static void DeleteAllSignMailMessages()
        {
            for (int channelCount = gardaLia.Engine.MessageService.GetChannelCount(), i = 0; i < channelCount; i++)
            {
                var channel = gardaLia.Engine.MessageService.GetChannelByIndex(i);

                // Matches channels by the LongName "SignMail", not by the channel types that
                // LoadMessageLists treats as sign mail.
                if (channel.LongName == "SignMail")
                {
                    gardaLia.Engine.MessageService.DeleteAllMessages(channel.ItemId);
                }
            }
        }

        public static void RetrieveMessageURL(MessageListItem message)
        {
            MessageService.RetrieveMessageURL(message);
        }

        public static List<MessageListItem> FilterList(List<MessageListItem> list, string filter)
        {
            // A null or empty filter returns the same list instance, not a copy.
            if (string.IsNullOrEmpty(filter))
            {
                return list;
            }

            List<MessageListItem> returnList = new List<MessageListItem>();

            foreach (MessageListItem item in list)
            {
                // The filter is upper-cased before an ordinal Contains, so matching ignores case
                // only as far as GetSearchString returns upper-case text.
                if (TextUtilities.GetSearchString(item).Contains(filter.ToUpper()))
                {
                    returnList.Add(item);
                }
            }

            return returnList;
        }

        public static void MarkMessageAsViewed(MessageListItem item)
        {
            // Null items and items already viewed make no service call. The local flag is set
            // before the service is told, and the counts change only on a later rebuild.
            if (item != null && !item.Viewed)
            {
                item.Viewed = true;
                gardaLia.Engine.MessageService.MarkMessageAsViewed(item);
            }
        }

        public static void Clear()
        {
            // The shared sign mail list, the channel cache and the count are emptied before the
            // light and listeners are refreshed, so both see zero.
            gardaLia.Managers.CallListManager.Instance.SignMailMessageList.Clear();
            _channels.Clear();
            UnviewedSignMailCount = 0;
            NavigationPresenter.UpdateMessageUSBLight();
            UpdateNewSignMailCount?.Invoke(UnviewedSignMailCount);
        }

        public static void Shutdown()
        {
            // Removes the handler that Initialize attached, so later engine changes no longer
            // trigger rebuilds.
            gardaLia.Engine.CoreService.VideoMessagesChanged -= CoreService_VideoMessagesChanged;
        }
    }
}
