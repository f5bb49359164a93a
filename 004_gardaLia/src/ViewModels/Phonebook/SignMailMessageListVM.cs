/*
 * Shows the shared SignMail message list from CallListManager as one flat sequence of date headers
 * and messages, newest first. A change to that list, to the search text or to the type filter
 * raises a change of CallList, so the view reads it again and the sequence is rebuilt from
 * scratch. Selection follows one message at a time: it flips that message's IsSelected flag and
 * signals that the number and display name exposed to the base class have changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.ViewModels;
using gardaLia.Engine;
using gardaLia.Managers;
using gardaLia.ViewModels.Interfaces;

namespace gardaLia.ViewModels.Phonebook
{
    /// <summary>
    /// The SignMail messages under date divider headers, newest first, filtered by search text and
    /// message type. Selecting a message asks for its video address.
    /// </summary>
    public class SignMailMessageListVM : PhoneBookTimeFilterVM
    {
        private readonly ViewModelCollection<MessageListItemVM> BackingField;
        private MessageTypeEnum? filterByType;
        private object selectedItem;

        public SignMailMessageListVM()
        {
            // The collection belongs to the manager and is shared. This view model only reads it
            // and sends removals back through the manager.
            BackingField = CallListManager.Instance.SignMailMessageList.ListItems;
            BackingField.CollectionChanged += (sender, e) => OnPropertyChanged("CallList");
        }

        public IEnumerable<ICallTime> CallList
        {
            get
            {
                // Midnight at the start of tomorrow, so the whole-day count below is the number of
                // calendar days back. A message today at 10:00 is 14 hours earlier, or 0.58 days,
                // which gives 0; yesterday at 10:00 is 38 hours, or 1.58 days, which gives 1.
                DateTime startTime = DateTime.Today.AddDays(1);
                HashSet<string> groups = new HashSet<string>();
                lock (BackingField)
                {
                    // Sorting newest first puts each header right before the newest message of its
                    // group. Copying to a list makes the loop walk a snapshot.
                    foreach (MessageListItemVM item in BackingField.OrderByDescending(item => item.CallTime).Where(Matches).ToList())
                    {
                        int daysDeparture = (int)(startTime - item.CallTime).TotalDays;
                        string group = TextUtilities.GetDateDividerBarText(daysDeparture);
                        // HashSet.Add returns false for a group already seen, so each header
                        // appears once.
                        if (groups.Add(group))
                            yield return new CallTimeGroupVM(group, daysDeparture);
                        yield return item;
                    }
                }
            }
        }

        private bool Matches(MessageListItemVM item)
        {
            if (FilterByType != null && item.MessageType != FilterByType)
                return false;
            // A null or blank filter matches every message. Names compare case-insensitively, and
            // the dial string is searched with the filter's dashes removed, so "555-12" finds a
            // dial string containing "55512".
            string filter = Filter?.Trim().ToUpper();
            return string.IsNullOrEmpty(filter)
                || (item.Name ?? string.Empty).ToUpper().Contains(filter)
                || (item.DialString ?? string.Empty).Contains(filter.Replace("-", string.Empty));
        }

        public override string Filter
        {
            get { return base.Filter; }
            set
            {
                if (base.Filter != value)
                {
                    base.Filter = value;
                    OnPropertyChanged("CallList");
                }
            }
        }

        public MessageTypeEnum? FilterByType
        {
            get { return filterByType; }
            set
            {
                if (filterByType != value)
                {
                    filterByType = value;
                    OnPropertyChanged("FilterByType");
                    OnPropertyChanged("CallList");
                }
            }
        }

        /// <summary>
        /// Any row of CallList; only a message counts as selected, and selecting it marks it
        /// selected so it fetches its video address.
        /// </summary>
        public object SelectedItem
        {
            get { return selectedItem; }
            set
            {
                if (selectedItem != value)
                {
                    if (selectedItem is MessageListItemVM previous)
                        previous.IsSelected = false;
                    selectedItem = value;
                    if (selectedItem is MessageListItemVM current)
                        current.IsSelected = true;
                    OnPropertyChanged("SelectedItem");
                    OnPropertyChanged("SelectedMessageListItem");
                    UnformattedPhoneNumberChanged?.Invoke();
                    ItemDisplayNameChanged?.Invoke();
                }
            }
        }

        public MessageListItemVM SelectedMessageListItem
        {
            get { return selectedItem as MessageListItemVM; }
        }

        public void RemoveItem(MessageListItemVM item)
        {
            RemoveItems(new[] { item });
        }

        public void RemoveItems(IEnumerable<MessageListItemVM> items)
        {
            // The loop walks a copy, so removals that alter the passed sequence do not disturb it.
            // A removed message that is selected also clears the selection.
            foreach (MessageListItemVM item in items.ToList())
            {
                CallListManager.Instance.SignMailMessageList.RemoveVideoMessageListItem(item.Model);
                if (item == selectedItem)
                    SelectedItem = null;
            }
        }

        public override event Action UnformattedPhoneNumberChanged;
        public override string UnformattedPhoneNumber
        {
            get { return SelectedMessageListItem?.DialString; }
        }

        public override event Action ItemDisplayNameChanged;
        public override string ItemDisplayName
        {
            get { return SelectedMessageListItem?.Name; }
        }
    }
}
