namespace gardaLia.ViewModels.Phonebook
{
    #region Using Directives

    using Common.ViewModels;
    using gardaLia.Engine;
    using gardaLia.Managers;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using ViewModels;
    using Views.Localization;

    #endregion Using Directives

    /// <summary>
    /// Stores a list of calllist
    /// </summary>
    public class CallHistoryManagerVM : ViewModelBase
    {
        #region Private Members

        /// <summary>The call list.</summary>
        ViewModelCollection<CallListItemVM> BackingCallList;

        /// <summary>
        /// Store the calls in a map so we can reference the call quickly by call id.
        /// </summary>
        private Dictionary<long, CallListItemVM> CallMap = new Dictionary<long, CallListItemVM>();

        /// <summary>
        /// Occurs when [missed call event].
        /// </summary>
        public event Action<IEnumerable<CallListItem>> CallMissed;

        #endregion Private Members

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CallHistoryManagerVM"/> class.
        /// </summary>
        public CallHistoryManagerVM()
        {
            // setup backing collection
            BackingCallList = new ViewModelCollection<CallListItemVM>();
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Gets the call list.
        /// </summary>
        /// <value>The call list.</value>
        public ViewModelCollection<CallListItemVM> ListItems
        {
            get { return BackingCallList; }
        }

        /// <summary>
        /// Gets a list of distinct phone numbers in recent calls.
        /// This will return all missed and dialed phone numbers.  If any phone numbers are received,
        /// those numbers will be removed to eliminate spam callers.
        /// </summary>
        /// <returns>The distinct phone numbers in recent calls.</returns>
        public IEnumerable<CallListItemVM> RecentCalls
        {
            get
            {
                // This is an iterator, so the lock is taken on the first MoveNext and held until
                // enumeration ends or the enumerator is disposed. A caller that stops early
                // without disposing keeps BackingCallList locked.
                lock (BackingCallList)
                {
                    Dictionary<string, CallListItemVM> dictDistinctDialStrings = new Dictionary<string, CallListItemVM>();

                    IEnumerable<Tuple<CallListItemVM, string>> orderedCalls =
                        BackingCallList
                            .Select(item => new { item, dialString = TextUtilities.FormatDialStringForCore(item.DialString) })
                            .Where(a => !CoreServicesModel.IsLocalNumber(a.dialString))
                            .Select(a => new Tuple<CallListItemVM, string>(a.item, a.dialString));

                    // Calls are walked newest first, so each dial string keeps its most recent
                    // call and later duplicates are skipped. Local numbers were already filtered
                    // out above, and the dial string is normalized with FormatDialStringForCore
                    // before it is used as a key.
                    foreach (var unit in orderedCalls.OrderByDescending(x => x.Item1.CallTime))
                    {
                        if (!dictDistinctDialStrings.ContainsKey(unit.Item2))
                        {
                            dictDistinctDialStrings.Add(unit.Item2, unit.Item1);
                            yield return unit.Item1;
                        }

                        // The check runs after the add, so iteration stops once ten distinct
                        // numbers have been yielded. For example, 25 calls to 4 numbers yield 4
                        // items and use up the whole list.
                        if (dictDistinctDialStrings.Count >= 10)
                        {
                            break;
                        }
                    }
                }
            }
        }

        #endregion Public Properties

        #region Private Methods

        /// <summary>
        /// Removes all calls types.  (ex: Received, Missed or Dialed)
        /// This method is called before a call list is updated.  This will wipe out all data associated with
        /// this call type and add the calls next.
        /// </summary>
        /// <param name="Type">The call type to remove.</param>
        private void RemoveCallType(CallListType Type)
        {
            List<CallListItemVM> removeList;

            lock (BackingCallList) // prevent modification of the collection while we're reading it.
            {
                // get a list of all calls we want to remove
                removeList = new List<CallListItemVM>(BackingCallList.Where(x => x.CallType == Type));

                // remove them all at once so the UI only catches one change event
                BackingCallList.RemoveRange(removeList);

                // then remove them from the call map
                foreach (CallListItemVM call in removeList)
                {
                    CallMap.Remove(call.ItemId);
                }
            }
        }

        /// <summary>
        /// Adds the missed list.
        /// </summary>
        /// <param name="Items">The items.</param>
        public void AddMissedList(List<CallListItem> Items)
        {
            if (AllowedByInterfaceMode)
            {
                // get the latest missed call to this point
                IEnumerable<DateTime> callTimes =
                    BackingCallList
                        .Where(item => item.CallType == CallListType.MissedCall)
                        .Select(item => item.CallTime.ToUniversalTime());

                // MaxValue means that if neither branch below sets a baseline, no incoming item
                // counts as new and no toast is raised.
                DateTime lastCallTime = DateTime.MaxValue;

                // we want the current set of missed calls
                if (callTimes.Count() > 0)
                {
                    lastCallTime = callTimes.Max();
                }

                // when we have a forced logout that happens in a spanish AD environment, we have no missed calls that exist
                else if (ConferenceManager.UserAuthenticatedUtcTime != null)
                {
                    lastCallTime = ConferenceManager.UserAuthenticatedUtcTime.Value;
                }

                // then remove them all
                RemoveCallType(CallListType.MissedCall);

                // add the new ones
                AddCallListItems(Items);

                if (CallMissed != null)
                {
                    // send out a new missed call event so toast windows and system tray icons will work
                    IEnumerable<CallListItem> newMissedCalls =
                        Items.Where(item => item.CallTime > lastCallTime);

                    // invoke
                    CallMissed(newMissedCalls);
                }
            }
        }

        /// <summary>
        /// Adds the received list.
        /// </summary>
        /// <param name="Items">The items.</param>
        public void AddReceivedList(List<CallListItem> Items)
        {
            if (AllowedByInterfaceMode)
            {
                RemoveCallType(CallListType.Received);
                AddCallListItems(Items);
            }
        }

        /// <summary>
        /// Adds the dialed list.
        /// </summary>
        /// <param name="Items">The items.</param>
        public void AddDialedList(List<CallListItem> Items)
        {
            if (AllowedByInterfaceMode)
            {
                RemoveCallType(CallListType.Dialed);
                AddCallListItems(Items);
            }
        }

        /// <summary>
        /// Called when one item is to be added to the call list.
        /// If it already exists, it's automatically updated (as a call may change from ringing to Connected).
        /// </summary>
        /// <param name="Item">The item.</param>
        public bool AddCallListItem(CallListItem Item)
        {
            if (AllowedByInterfaceMode)
            {
                // If the item already exists, it is left untouched and false is returned.
                // Duplicate ItemIds are never added twice.
                lock (BackingCallList)
                {
                    if (CallMap.ContainsKey(Item.ItemId))
                        return false;
                    else
                    {
                        CallHistoryItemVM callHistory = new CallHistoryItemVM();
                        callHistory.Update(Item);
                        // CallMap and BackingCallList are updated under the same lock.
                        CallMap.Add(Item.ItemId, callHistory);
                        BackingCallList.Add(callHistory);
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Adds the call list items.
        /// </summary>
        /// <param name="items">The items.</param>
        private void AddCallListItems(List<CallListItem> items)
        {
            List<CallListItemVM> newItemList = new List<CallListItemVM>();
            lock (BackingCallList)
            {
                foreach (CallListItem item in items)
                {
                    // Duplicates inside the incoming list are also dropped, because each ItemId goes
                    // into CallMap as soon as it is first seen.
                    if (CallMap.ContainsKey(item.ItemId) == false)
                    {
                        CallHistoryItemVM callHistory = new CallHistoryItemVM();
                        callHistory.Update(item);
                        newItemList.Add(callHistory);
                        CallMap.Add(item.ItemId, callHistory);
                    }
                }
                // The new items are added in one AddRange so the UI gets one change notification
                // instead of one per item.
                BackingCallList.AddRange(newItemList);
            }
        }

        /// <summary>
        /// Gets the missed call count.
        /// </summary>
        /// <value>The missed call count.</value>
        public int MissedCallCount
        {
            get
            {
                // the # of missed calls that haven't been viewed
                return GetUnviewedMissedCalls().Count();
            }
        }

        /// <summary>
        /// Gets a call list item if the call already exists
        /// </summary>
        /// <param name="Item">The item.</param>
        /// <returns></returns>
        internal CallListItemVM GetCallListItem(CallListItem Item, CallListType callListType)
        {
            // The call type argument is ignored; the lookup is by ItemId only.
            if (CallMap.ContainsKey(Item.ItemId))
            {
                return CallMap[Item.ItemId];
            }

            return null;
        }

        /// <summary>
        /// Removes the call list item.
        /// </summary>
        /// <param name="Item">The item.</param>
        /// <returns></returns>
        public bool RemoveCallListItem(CallListItem Item)
        {
            // A null item returns false instead of throwing.
            return Item != null && RemoveCallListItem(Item.ItemId);
        }

        /// <summary>
        /// Removes the call list item.
        /// </summary>
        /// <param name="ItemID">The item ID.</param>
        /// <returns></returns>
        public bool RemoveCallListItem(long ItemID)
        {
            lock (BackingCallList)
            {
                if (CallMap.ContainsKey(ItemID))
                {
                    CallListItemVM callHistory = CallMap[ItemID];
                    BackingCallList.Remove(callHistory);
                    CallMap.Remove(ItemID);
                    return true;
                }
            }

            return false;
        }

        public IEnumerable<CallListItemVM> FindMatchingItems(string searchString)
        {
            // The search string is a set of terms separated by '|', with empty terms dropped. An
            // item matches if its search string contains any of the terms. An empty search returns
            // nothing.
            string[] parts = searchString.Split(
                new char[] { '|' },
                StringSplitOptions.RemoveEmptyEntries);

            List<CallListItemVM> snapshot;
            lock (BackingCallList)
            {
                snapshot = BackingCallList.OfType<CallListItemVM>().ToList();
            }

            foreach (CallListItemVM item in snapshot)
            {
                foreach (string part in parts)
                {
                    if (item.GetSearchString().Contains(part))
                    {
                        yield return item;
                        // The break stops an item that matches several terms from being yielded
                        // more than once.
                        break;
                    }
                }
            }
        }

        public CallListItemVM FindMatchingItem(string dialString, string name)
        {
            // The dial string is passed as a '|' separated search set. The first match whose
            // display name equals the name exactly is returned.
            foreach (CallListItemVM historyItem in FindMatchingItems(dialString))
            {
                if (historyItem.DisplayName == name)
                    return historyItem;
            }

            return null;
        }

        public CallListItemVM FindMatchingItem(string callInfo)
        {
            // The text is upper-cased and split on single spaces, so repeated spaces produce empty
            // parts. The first call that contains any part wins.
            string[] parts = callInfo.ToUpper().Split(new char[] { ' ' });

            foreach (CallListItemVM callItem in BackingCallList.OfType<CallListItemVM>())
            {
                foreach (string part in parts)
                {
                    if (callItem.ContainsDialString(part))
                    {
                        return callItem;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        internal void Clear()
        {
            // Nothing is cleared when there is no running WPF Application.
            if (Application.Current != null)
            {
                lock (BackingCallList)
                {
                    CallMap.Clear();
                    BackingCallList.Clear();
                }
            }
        }

        /// <summary>
        /// Updates the specified dialstring. Called when core tells us a user's status is different.
        /// </summary>
        /// <param name="DialString">The dialstring.</param>
        internal void Update(string DialString)
        {
            lock (BackingCallList)
            {
                foreach (CallListItemVM call in BackingCallList.OfType<CallListItemVM>())
                {
                    if (call.DialString.Equals(DialString))
                    {
                        // The item re-applies its own model so that bound properties refresh after
                        // a status change.
                        call.Update(call.Model);
                    }
                }
            }
        }

        #endregion Private Methods

        #region Public Methods

        public bool AllowedByInterfaceMode
        {
            get
            {
                InterfaceMode interfaceMode = ViewModels.Settings.EnabledUserSettingsVM.Instance.UserInterfaceMode;

                // Only Regular and Guest modes keep call history. In every other mode, adds are
                // ignored and return false.
                switch (interfaceMode)
                {
                    case InterfaceMode.Regular:
                    case InterfaceMode.Guest:
                        {
                            return true;
                        }
                    default:
                        {
                            return false;
                        }
                }
            }
        }

        #endregion Public Methods

        #region Internal Methods

        internal List<CallListItemVM> GetUnviewedMissedCalls()
        {
            // MissedCallViewDate is converted to local time before comparing, so a missed call
            // counts as unviewed only if it is strictly newer than the last view.
            DateTime missedCallViewDate = CoreServicesModel.MissedCallViewDate.ToLocalTime();
            List<CallListItemVM> myCalls;

            // prevent modification of the collection while we're reading it.
            lock (BackingCallList)
            {
                // the # of missed calls that haven't been viewed
                myCalls =
                    new List<CallListItemVM>(
                        BackingCallList
                            .Where(c => c.CallType == CallListType.MissedCall && c.CallTime > missedCallViewDate));
            }

            return myCalls;
        }

        internal void UpdateMyPhoneReps()
        {
            lock (BackingCallList)
            {
                // Calls whose default dial string is one of the user's own numbers get the user's
                // phone contact as their representative.
                var myPhoneReps =
                    BackingCallList
                        .Select(call => new { call, dialString = TextUtilities.FormatDialStringForCore(call.GetDefaultDialString()) })
                        .Where(a => CoreServicesModel.IsOneOfMyNumbers(a.dialString))
                        .Select(a => new { CallListItem = a.call, ContactRep = PhonebookContactVM.GetMyPhoneContact(a.dialString) });

                // update contact representatives for missed and incoming calls
                // typically these are known before the call list is loaded, but there is a chance they may not be
                // in the user's history in selrazo directory - this will account for that

                foreach (var myPhoneRep in myPhoneReps)
                {
                    myPhoneRep.CallListItem.ContactRepresentative = myPhoneRep.ContactRep;
                }
            }
        }

        #endregion Internal Methods
    }
}
