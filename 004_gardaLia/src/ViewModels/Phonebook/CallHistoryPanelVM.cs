/*
 * Navigation-panel view model for the call history view. One shared CallHistoryListVM
 * (DefaultList) backs four filter entries: all, missed, received and dialed. When the list's
 * selection or type filter changes, the panel rebuilds the details panel and raises the
 * phone-number and display-name events. The missed-call count comes from CallListManager at
 * construction and from CoreServicesModel.UpdateMissedCallCount afterwards. While the panel is not
 * selected, the count drives the overlay badge; while it is selected, the count advances
 * MissedCallViewDate. The ApplyFilter overloads narrow the shared list and then call
 * ShowSelectedItem, and Dispose removes both event subscriptions.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using gardaLia.Engine;
using gardaLia.Managers;
using gardaLia.ViewModels.Interfaces;
using gardaLia.ViewModels.MainWindow;
using gardaLia.Views.Enumerations;
using gardaLia.Views.Localization;
using System.Collections.Generic;
using System.Linq;
using System;

namespace gardaLia.ViewModels.Phonebook
{
    public class CallHistoryPanelVM : PanelVM, IUnformattedPhoneNumber, IDialSource, IItemDisplayName
    {
        /// <summary>
        /// Backing field for DefaultList, the single list that all four filter entries are
        /// constructed over.
        /// </summary>
        private CallHistoryListVM defaultList;
        public CallHistoryPanelVM(DetailsPanelVM defaultDetailsPanel)
            : base(defaultDetailsPanel)
        {
            Icon = IconTypes.MenuCallHistory;
            DisplayText = Localize.GetString(LocalizationNames.View_CallHistory);
            AutomationID = "NavCallHistory";

            DefaultList = new CallHistoryListVM();
            // Removed again in Dispose; without it, selection changes would never reach the
            // details panel or the two change events.
            DefaultList.PropertyChanged += DefaultList_PropertyChanged;

            string allCallsTooltip = Localize.GetString(LocalizationNames.Common_AllCallsTooltip);
            string allCallsText = Localize.GetString(LocalizationNames.Common_AllCallsText);
            // The all-calls entry passes null as its call type and starts selected, matching the
            // initial _selectedListFilter below.
            allCalls = new CallHistoryFilterVM(allCallsTooltip, IconTypes.MenuAllCalls, null, DefaultList, allCallsText) { IsSelected = true };

            string missedCallsTooltip = Localize.GetString(LocalizationNames.Common_MissedCallsTooltip);
            string missedCallsText = Localize.GetString(LocalizationNames.Common_MissedCallsText);
            missedCalls = new CallHistoryFilterVM(missedCallsTooltip, IconTypes.MenuMissedCalls, CallListType.MissedCalls, DefaultList, missedCallsText);

            string receivedCallsTooltip = Localize.GetString(LocalizationNames.Common_ReceivedCallsTooltip);
            string receivedCallsText = Localize.GetString(LocalizationNames.Common_ReceivedCallsText);
            receivedCalls = new CallHistoryFilterVM(receivedCallsTooltip, IconTypes.MenuReceivedCalls, CallListType.ReceivedCalls, DefaultList, receivedCallsText);

            string dialedCallsTooltip = Localize.GetString(LocalizationNames.Common_DialedCallsTooltip);
            string dialedCallsText = Localize.GetString(LocalizationNames.Common_DialedCallsText);
            dialedCalls = new CallHistoryFilterVM(dialedCallsTooltip, IconTypes.MenuDialedCalls, CallListType.DialedCalls, DefaultList, dialedCallsText);

            // Display order is all, missed, received, dialed; ReceivedCalls returns the same field
            // as receivedCalls.
            Lists = new ObservableCollection<CallHistoryFilterVM>()
            {
                allCalls,
                missedCalls,
                ReceivedCalls,
                dialedCalls
            };

            // Assigned through the field, so the setter's telemetry call and change notification
            // are skipped during construction.
            _selectedListFilter = AllCalls;

            // Seeds the badge from the current unviewed missed calls, then follows later updates
            // until Dispose unsubscribes.
            UpdateMissedCallCount(CallListManager.Instance.CallHistory.GetUnviewedMissedCalls());
            CoreServicesModel.UpdateMissedCallCount += UpdateMissedCallCount;
        }

        /// <summary>
        /// Only SelectedItem and FilterByType matter; other property names are ignored. A null
        /// selection clears the details panel. The events fire after DetailsPanel is set, so
        /// listeners read the new values through UnformattedPhoneNumber and ItemDisplayName.
        /// </summary>
        private void DefaultList_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == "SelectedItem" || e.PropertyName == "FilterByType")
            {
                DetailsPanel = DefaultList.SelectedItem != null
                    ? new CallDetailsPanelVM(DefaultList.SelectedItem)
                    : null;

                this.UnformattedPhoneNumberChanged?.Invoke();
                this.ItemDisplayNameChanged?.Invoke();
            }
        }

        public CallHistoryListVM DefaultList
        {
            get { return defaultList; }
            set
            {
                defaultList = value;
                OnPropertyChanged("DefaultList");
            }
        }

        private CallHistoryFilterVM allCalls;
        public CallHistoryFilterVM AllCalls
        {
            get { return allCalls; }
            set
            {
                allCalls = value;
                OnPropertyChanged("AllCalls");
            }
        }

        private CallHistoryFilterVM missedCalls;
        public CallHistoryFilterVM MissedCalls
        {
            get { return missedCalls; }
            set
            {
                missedCalls = value;
                OnPropertyChanged("MissedCalls");
            }
        }

        private CallHistoryFilterVM receivedCalls;
        public CallHistoryFilterVM ReceivedCalls
        {
            get { return receivedCalls; }
            set
            {
                receivedCalls = value;
                OnPropertyChanged("ReceivedCalls");
            }
        }

        private CallHistoryFilterVM dialedCalls;
        public CallHistoryFilterVM DialedCalls
        {
            get { return dialedCalls; }
            set
            {
                dialedCalls = value;
                OnPropertyChanged("DialedCalls");
            }
        }

        private CallHistoryFilterVM _selectedListFilter;
        public CallHistoryFilterVM SelectedListFilter
        {
            get { return _selectedListFilter; }
            set
            {
                // Re-selecting the same filter does nothing; telemetry records the filter's
                // DisplayText only for a non-null value.
                if (_selectedListFilter != value)
                {
                    _selectedListFilter = value;
                    if(_selectedListFilter != null)
                    {
                        TelemetryManager.Instance.CallHistoryUsage(_selectedListFilter.DisplayText);
                    }
                    OnPropertyChanged("SelectedListFilter");
                }
            }
        }

        private ObservableCollection<CallHistoryFilterVM> _lists;
        public ObservableCollection<CallHistoryFilterVM> Lists
        {
            get { return _lists; }
            set
            {
                if (_lists != value)
                {
                    _lists = value;
                    OnPropertyChanged("Lists");
                }
            }
        }

        /// <summary>
        /// Write-only; pushes the same flag to every filter entry in Lists.
        /// </summary>
        internal bool AllowHistoryDeletion
        {
            set
            {
                foreach (CallHistoryFilterVM item in Lists)
                {
                    item.AllowHistoryDeletion = value;
                }
            }
        }

        /// <summary>
        /// Delegates to the shared list, so the value follows its current selection.
        /// </summary>
        public String UnformattedPhoneNumber
        {
            get
            {
                return DefaultList.UnformattedPhoneNumber;
            }
        }
        public event Action UnformattedPhoneNumberChanged;

        public event Action ItemDisplayNameChanged;

        public override void Dispose()
        {
            base.Dispose();
            CoreServicesModel.UpdateMissedCallCount -= UpdateMissedCallCount;
            DefaultList.PropertyChanged -= DefaultList_PropertyChanged;
        }

        /// <summary>
        /// When the panel is not selected, the badge shows the count: 42 gives "42", 100000 or more
        /// gives "*", and 0 gives "0". When the panel is selected, a non-zero count leaves the
        /// badge as it is and moves MissedCallViewDate to the later of now and the newest CallTime.
        /// A zero count clears the badge. The count check also keeps Max from running on an empty
        /// list, where it would throw.
        /// </summary>
        private void UpdateMissedCallCount(List<CallListItemVM> missedCalls)
        {
            var missedCallCount = missedCalls.Count();
            if (!IsSelected)
            {
                OverlayText = missedCallCount < 100000
                    ? missedCallCount.ToString()
                    : "*";
            }
            else
            {
                if (missedCallCount > 0)
                {
                    CoreServicesModel.MissedCallViewDate = Max(DateTime.UtcNow, missedCalls.Max(x => x.CallTime));
                }
                else
                {
                    OverlayText = String.Empty;
                }
            }
        }

        /// <summary>
        /// Returns the later of the two times; on a tie, dateTime2 is returned.
        /// </summary>
        private DateTime Max(DateTime dateTime1, DateTime dateTime2)
        {
            if (dateTime1 > dateTime2)
            {
                return dateTime1;
            }
            return dateTime2;
        }

        /// <summary>
        /// Opening the panel clears any text filter and marks missed calls as viewed up to now;
        /// deselecting changes nothing.
        /// </summary>
        internal override void OnSelectedChanged()
        {
            if (IsSelected)
            {
                DefaultList.Filter = String.Empty;
                CoreServicesModel.MissedCallViewDate = DateTime.UtcNow;
            }
        }

        internal void ShowSelectedItem()
        {
            //If nothing is selected just select whatever item
            if (DefaultList.SelectedItem == null)
            {
                DefaultList.SelectFirstItem();
            }

            // Still null after SelectFirstItem means the list is empty, so the details panel is
            // cleared.
            if (DefaultList.SelectedItem != null)
            {
                DetailsPanel = new CallDetailsPanelVM(DefaultList.SelectedItem);
            }
            else
                DetailsPanel = null;
        }

        internal void ApplyFilter(string filter)
        {
            // The type filter is cleared first, so the text filter searches across all call types.
            DefaultList.FilterByType = null;
            DefaultList.Filter = filter;
            ShowSelectedItem();
        }

        /// <summary>
        /// Narrows the shared list to the given contact, then makes sure something is selected and
        /// shown.
        /// </summary>
        internal void ApplyFilter(PhonebookContactVM contact)
        {
            DefaultList.SetFilter(contact);
            ShowSelectedItem();
        }

        /// <summary>
        /// Narrows the shared list using the given call item, then makes sure something is selected
        /// and shown.
        /// </summary>
        internal void ApplyFilter(CallListItemVM callListItem)
        {
            DefaultList.SetFilter(callListItem);
            ShowSelectedItem();
        }

        /// <summary>
        /// Reports EmergencyCallHistory only when the selected call was dialed as an emergency
        /// call; a missing list or selection gives Normal.
        /// </summary>
        public DialSource DialSource
        {
            get 
            {
                var source = DialSource.Normal;
                if (DefaultList != null && DefaultList.SelectedItem != null)
                {
                    source =
                        DefaultList.SelectedItem.Model.DialType == DialMethod.EmergencyCall
                            ? DialSource.EmergencyCallHistory
                            : DialSource.Normal;
                }
                return source;
            }
        }

        /// <summary>
        /// Delegates to the shared list's display name for its current selection.
        /// </summary>
        public string ItemDisplayName
        {
            get 
            { 
                return DefaultList.ItemDisplayName; 
            }
        }
    }
}
