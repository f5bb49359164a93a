/*
 * Lists up to MaxCount of the newest calls in the shared call history that pass a contact filter.
 * A display-all entry follows when more calls matched than were shown. Changing the filter or the
 * limit, or any change to the history, raises a change for CallList.
 */
using System.Collections.Generic;
using System.Linq;
using Common.ViewModels;
using gardaLia.Managers;
using gardaLia.Views.Localization;

namespace gardaLia.ViewModels.Phonebook
{
    public class ContactHistoryListVM : ViewModelBase
    {
        private ViewModelCollection<CallListItemVM> BackingField;
        private PhonebookContactVM filter;
        /// <summary>
        /// Default limit of three calls.
        /// </summary>
        private int maxCount = 3;

        public ContactHistoryListVM()
        {
            this.BackingField = CallListManager.Instance.CallHistory.ListItems;
            this.BackingField.CollectionChanged += BackingField_CollectionChanged;
        }

        private void BackingField_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.OnPropertyChanged("CallList");
        }

        private Items.CallListItemFilter LocalFilter = new Items.CallListItemFilter();

        public int MaxCount
        {
            get
            {
                return maxCount;
            }
            set
            {
                maxCount = value;
                OnPropertyChanged("MaxCount");
                OnPropertyChanged("CallList");
            }
        }

        /// <summary>
        /// Example: with 5 matching calls and MaxCount 3, three calls are yielded and 5 &gt; 3 adds
        /// the display-all StringVM; with exactly 3 matches it is not added. With MaxCount 0, the
        /// first match is still yielded before the limit check breaks the loop.
        /// </summary>
        public IEnumerable<ViewModelBase> CallList
        {
            get
            {
                lock (BackingField)
                {
                    IOrderedEnumerable<CallListItemVM> callList = BackingField.OrderByDescending<CallListItemVM, System.DateTime>((CallListItemVM VM) => VM.CallTime);
                    int i = 0;
                    foreach (CallListItemVM item in callList)
                    {
                        if (LocalFilter.CallListFilter(item))
                        {
                            i++;
                            yield return item;
                            if (i >= MaxCount)
                            {
                                break;
                            }
                        }
                    }

                    // The display-all entry is added only when more calls matched than were listed,
                    // that is, when the list stopped at the limit.
                    if (callList.Count((CallListItemVM VM) => LocalFilter.CallListFilter(VM)) > i)
                    {
                        string showMore = "-- " + Localize.GetString(LocalizationNames.DisplayAllHistory);
                        yield return new StringVM(showMore, "", "");
                    }
                }
            }
        }

        public PhonebookContactVM Filter
        {
            get
            {
                return filter;
            }
            set
            {
                // The setter always raises both notifications, even when the same contact is
                // assigned again.
                this.filter = value;
                LocalFilter.SetFilter(value);
                OnPropertyChanged("Filter");
                OnPropertyChanged("CallList");
            }
        }
    }
}
