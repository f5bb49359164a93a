/*
 * Presents the shared call-history collection, newest first, with a date-divider header before
 * each new day group. It supports free-text filtering, filtering by a contact or call item, and
 * filtering by call type, all held in one CallListItemFilter. Any change to the collection or to a
 * filter raises a change for CallList, so the view re-enumerates it. Selection is tracked
 * separately, and each change notifies the number and display-name listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using gardaLia.Engine;
using gardaLia.ViewModels.Interfaces;
using gardaLia.Views.Localization;
using Common.ViewModels;
using gardaLia.Managers;

namespace gardaLia.ViewModels.Phonebook
{
    public class CallHistoryListVM : PhoneBookTimeFilterVM
    {
        private ViewModelCollection<CallListItemVM> BackingField;
        private bool filterFocus;
        private CallListItemVM selectedItem;

        public CallHistoryListVM()
        {
            // The collection belongs to CallListManager's call history, so changes made there show
            // up here through CollectionChanged.
            BackingField = CallListManager.Instance.CallHistory.ListItems;
            BackingField.CollectionChanged += BackingField_CollectionChanged;
        }

        private void BackingField_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("CallList");
        }

        private Items.CallListItemFilter LocalFilter = new Items.CallListItemFilter();
        public IEnumerable<ICallTime> CallList
        {
            get
            {
                // Ages are measured from midnight at the start of tomorrow and truncated to whole
                // days. Example: a call today at 15:00 is 0.375 days old and becomes 0; a call
                // yesterday at 15:00 becomes 1.
                DateTime startTime = DateTime.Today.AddDays(1);
                HashSet<string> Groups = new HashSet<string>();
                lock (BackingField)
                {
                    foreach (CallListItemVM iter in this.BackingField.OrderByDescending<CallListItemVM, DateTime>((CallListItemVM VM) => VM.CallTime))
                    {
                        if (LocalFilter.CallListFilter(iter))
                        {
                            int daysDeparture = (int)(startTime - iter.CallTime).TotalDays;
                            string s = TextUtilities.GetDateDividerBarText(daysDeparture);
                            // Groups are keyed by divider text. Days that map to the same text
                            // share one header, which carries the day count of its newest call.
                            if (!Groups.Contains(s))
                            {
                                Groups.Add(s);
                                yield return new CallTimeGroupVM(s, daysDeparture);
                            }
                            yield return iter;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Counts the whole history and ignores every filter.
        /// </summary>
        public int TotalCount
        {
            get
            {
                int count = 0;
                lock (BackingField)
                {
                    count = BackingField.Count;
                }
                return count;
            }
        }
        public override string Filter
        {
            get
            {
                return base.Filter;
            }
            set
            {
                // Only a real change records telemetry and re-filters. A non-blank value clears
                // the selection and selects the first visible call.
                if (base.Filter != value)
                {
                    base.Filter = value;

                    TelemetryManager.Instance.CallHistoryUsage("Call History Search Used");
                    LocalFilter.SetFilter(value);
                    OnPropertyChanged("CallList");
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        ClearSelection();
                        SelectFirstItem();
                    }
                }
            }
        }
        internal void SetFilter(PhonebookContactVM contact)
        {
            // This writes base.Filter directly, so the search text changes without recording
            // telemetry. The type filter is cleared so the contact's calls of every type show.
            base.Filter = contact.DisplayName;
            this.FilterByType = null;
            LocalFilter.SetFilter(contact);
            OnPropertyChanged("CallList");
            ClearSelection();
            SelectFirstItem();
        }
        internal void SetFilter(CallListItemVM callListItem)
        {
            base.Filter = callListItem.DisplayName;
            this.FilterByType = null;
            LocalFilter.SetFilter(callListItem);
            OnPropertyChanged("CallList");
            ClearSelection();
            SelectFirstItem();
        }
        #region Properties
        public bool FilterFocus
        {
            get
            {
                return filterFocus;
            }
            set
            {
                filterFocus = value;
                OnPropertyChanged("FilterFocus");
            }
        }
        public CallListType? FilterByType
        {
            get
            {
                return LocalFilter.FilterByType;
            }
            set
            {
                if (LocalFilter.FilterByType != value)
                {
                    LocalFilter.FilterByType = value;
                    OnPropertyChanged("FilterByType");
                    OnPropertyChanged("CallList");
                    // A selected call whose CallType differs from the new type filter is
                    // unselected.
                    if (SelectedItem != null && SelectedItem.CallType != value)
                    {
                        ClearSelection();
                    }
                }
            }
        }
        public CallListItemVM SelectedItem
        {
            get
            {
                return this.selectedItem;
            }
            set
            {
                SetSelectedItem(value, true);
            }
        }

        /// <summary>
        /// Both events are raised from SetSelectedItem when the selection changes.
        /// </summary>
        public override event Action UnformattedPhoneNumberChanged;
        public override string UnformattedPhoneNumber
        {
            get {
                if (SelectedItem != null)
                {
                    return SelectedItem.DialString;
                }
                return null;
            }
        }

        public override event Action ItemDisplayNameChanged;
        public override string ItemDisplayName
        {
            get
            {
                return this.SelectedItem?.DisplayName;
            }
        }
        #endregion
        internal void SelectFirstItem()
        {
            // OfType skips the date headers, so the newest call that passes the filter is chosen,
            // or null when none pass. log is false, so an automatic selection is not counted as a
            // details view.
            SetSelectedItem(CallList.OfType<CallListItemVM>().FirstOrDefault<CallListItemVM>(), false);
        }

        /// <summary>
        /// Does nothing when the value is unchanged. The log flag separates a user's selection,
        /// which records telemetry, from a programmatic one.
        /// </summary>
        private void SetSelectedItem(CallListItemVM value, bool log)
        {
            if (selectedItem != value)
            {
                this.selectedItem = value;

                UnformattedPhoneNumberChanged?.Invoke();
                ItemDisplayNameChanged?.Invoke();
                if (log && selectedItem != null)
                {
                    TelemetryManager.Instance.CallHistoryUsage("Call History Details Viewed");
                }
                OnPropertyChanged("SelectedItem");
            }
        }

        /// <summary>
        /// Only the items' IsSelected flags are reset; selectedItem is left as it is.
        /// </summary>
        protected void ClearSelection()
        {

            foreach (CallListItemVM item in BackingField)
            {
                item.IsSelected = false;
            }
        }
    }
}
