/*
 * Keeps a lookup from item id to view model in step with the observable list of call-list view
 * models, so each CallListItem is wrapped once and can be found, updated or removed by id. Every
 * add, remove and clear locks CallListMap first and BackingCallList second. Reset and the id-based
 * Update route their changes through AddCallListItem, RemoveCallListItemPrivate and Update(item,
 * id), so the map and list change together. Subclasses supply two hooks: GetItemViewModel wraps
 * entries that are not phonebook contacts, and GetItem loads a fresh model by id for Update(long).
 * Lookups by dial string search the list, not the map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using gardaLia.Engine;
using gardaLia.ViewModels.Interfaces;
using Common;
using Common.ViewModels;
using gardaLia.Managers;

namespace gardaLia.ViewModels.Phonebook
{
    public abstract class BaseCallListVM : EnumerableCallList<CallListItemVM>
    {
        /// <summary>
        /// Id-to-view-model index over BackingCallList. An id is in here exactly when its view
        /// model is in the list, because every add and remove changes both under this lock.
        /// </summary>
        private Dictionary<long, CallListItemVM> CallListMap = new Dictionary<long, CallListItemVM>();
        private Object ResetLockObject = new Object();

        public BaseCallListVM() { }

        #region Methods

        /// <summary>
        /// Create a new ViewModel around a CallListItem and reference it in the map
        /// </summary>
        ///
        /// <param name="Item"></param>
        /// <returns>the viewmodel created</returns>
        public CallListItemVM AddCallListItem(CallListItem Item)
        {
            CallListItemVM ListItem = null;
            // The whole check-and-insert runs under the map lock, so two callers adding the same
            // id cannot create two view models. A duplicate id returns the existing view model
            // unchanged and raises no notifications.
            lock (this.CallListMap)
            {
                //Look to see if the item is already in the map
                if (this.CallListMap.ContainsKey(Item.ItemId))
                    return this.CallListMap[Item.ItemId];

                // Phonebook entries are always wrapped as PhonebookContactVM. Every other type is
                // wrapped by the subclass through GetItemViewModel.
                if ((CallListType)Item.Type == CallListType.Phonebook)
                {
                    ListItem = new PhonebookContactVM(Item);
                }
                else
                {
                    ListItem = GetItemViewModel(Item);
                }

                this.CallListMap.Add(Item.ItemId, ListItem);

                // The list lock is taken inside the map lock, the same order used in the remove
                // methods and in Clear.
                lock (BackingCallList)
                {
                    BackingCallList.Add(ListItem);
                }
                OnPropertyChanged("ItemCount");
                OnPropertyChanged("ItemCountHeader");
                // Only recent calls pass their dial string to CallListManager.Update after being
                // added.
                if (Item.Type == gardaLia.Engine.CallListType.RecentCall)
                    CallListManager.Update(ListItem.DialString);
            }
            return ListItem;
        }

        /// <summary>
        /// RaiseItemsUpdate is called whether or not anything was removed, so listeners refresh
        /// even when the return value is false.
        /// </summary>
        public bool RemoveCallListItem(CallListItem item)
        {
            bool ret = RemoveCallListItemPrivate(item);
            RaiseItemsUpdate();
            return ret;
        }

        private bool RemoveCallListItemPrivate(CallListItem Item)
        {
            lock (this.CallListMap)
            {
                if (Item != null && this.CallListMap.ContainsKey(Item.ItemId))
                {
                    CallListItemVM ListItem = this.CallListMap[Item.ItemId];

                    // A contact view model gets Remove() called on it before it leaves the map and
                    // the list.
                    if (ListItem is PhonebookContactVM)
                    {
                        (ListItem as PhonebookContactVM).Remove();
                    }

                    this.CallListMap.Remove(Item.ItemId);
                    lock (BackingCallList)
                    {
                        this.BackingCallList.Remove(ListItem);
                    }
                    OnPropertyChanged("ItemCount");
                    OnPropertyChanged("ItemCountHeader");

                    return true;
                }

                return false;
            }
        }

        public bool RemoveCallListItem(string itemId)
        {
            bool success = RemoveCallListItemPrivate(itemId);
            RaiseItemsUpdate();
            return success;
        }

        /// <summary>
        /// The id arrives as text. A value that does not parse as Int64, or that is not in the map,
        /// returns false and changes nothing.
        /// </summary>
        private bool RemoveCallListItemPrivate(string ItemId)
        {
            long iId = 0;
            lock (this.CallListMap)
            {
                if (Int64.TryParse(ItemId, out iId) && this.CallListMap.ContainsKey(iId))
                {
                    CallListItemVM ListItem = this.CallListMap[iId];
                    this.CallListMap.Remove(iId);

                    if (ListItem is PhonebookContactVM)
                    {
                        (ListItem as PhonebookContactVM).Remove();
                    }

                    lock (BackingCallList)
                    {
                        this.BackingCallList.Remove(ListItem);
                    }
                    OnPropertyChanged("ItemCount");
                    OnPropertyChanged("ItemCountHeader");

                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// A null item returns null rather than throwing. Otherwise the lookup goes by ItemId
        /// through the long overload.
        /// </summary>
        public CallListItemVM GetCallListItem(CallListItem item)
        {
            if (item == null)
                return null;

            return GetCallListItem(item.ItemId);
        }

        public CallListItemVM GetCallListItem(long itemID)
        {
            lock (this.CallListMap)
            {
                if (CallListMap.ContainsKey(itemID))
                {
                    return CallListMap[itemID];
                }
            }
            return null;
        }

        public override void Clear()
        {
            // While App.Current is null the call does nothing, so both the map and the list keep
            // their entries.
            lock (CallListMap)
            {
                // don't clear on close, when the application is already gone
                if (App.Current != null)
                {
                    lock (BackingCallList)
                    {
                        BackingCallList.Clear();
                    }
                    OnPropertyChanged("ItemCount");
                    OnPropertyChanged("ItemCountHeader");
                    CallListMap.Clear();
                }
            }
        }

        /// <summary>
        /// Makes this list match Items in two phases. First it collects the view models whose ids
        /// are absent from Items; then it removes them, updates or adds every entry of Items, and
        /// raises one final RaiseItemsUpdate. Example: current ids {1,2,3} and Items ids {2,4} give
        /// removals of 1 and 3, an update of 2 and an add of 4.
        /// </summary>
        internal virtual void Reset(List<CallListItem> Items)
        {
            List<CallListItemVM> DeleteList = new List<CallListItemVM>();

            //Create the list first so we are not modifying it at the same time we are reading it
            lock (BackingCallList)
            {
                foreach (CallListItemVM CurrentItem in ListItems)
                {
                    //if the current item is not in the new list remove it
                    if (!Items.Exists(x => x.ItemId == CurrentItem.ItemId))
                    {
                        DeleteList.Add(CurrentItem);
                    }
                }
            }

            // Removal happens after the list lock is released, because RemoveCallListItemPrivate
            // takes the map lock and then the list lock itself.
            foreach (CallListItemVM CurrentItem in DeleteList)
            {
                RemoveCallListItemPrivate(CurrentItem.Model);
            }

            // For ids already in the map, Update also raises RaiseItemsUpdate for each one, in
            // addition to the final call below.
            foreach (CallListItem Current in Items)
            {
                Update(Current, Current.ItemId);
            }

            RaiseItemsUpdate();
        }

        /// <summary>
        /// Lazy iterator: nothing is searched until the result is enumerated, and the list lock is
        /// held while it is enumerated. A match is a substring test on each contact's
        /// GetSearchString().
        /// </summary>
        public IEnumerable<PhonebookContactVM> FindMatchingItems(string searchString)
        {
            lock (BackingCallList)
            {
                foreach (PhonebookContactVM item in BackingCallList)
                {
                    if (item.GetSearchString().Contains(searchString))
                    {
                        yield return item;
                    }
                }
                yield break;
            }
        }

        /// <summary>
        /// The dial string is normalized with FormatDialStringForCore before the contact lookup. A
        /// known contact yields its ModelCopy(). Otherwise a placeholder with ItemId 0, an empty
        /// name, Unknown type and the current relay language preference is returned.
        /// </summary>
        public CallListItem FindMatchingNumber(string dialString)
        {
            dialString = TextUtilities.FormatDialStringForCore(dialString);

            var phonebookContact = PhonebookContactVM.GetContact(dialString);
            if (phonebookContact != null)
            {
                return phonebookContact.ModelCopy();
            }

            return new CallListItem()
            {
                Name = string.Empty,
                DialString = dialString,
                ItemId = 0,
                InAddressBook = false,
                Type = (CallListType)PhoneBookType.Unknown,
                RelayLanguage = CallServicesModel.RelayLanguagePreference
            };
        }

        /// <summary>
        /// Unlike the one-argument overload, this does not normalize the dial string. A candidate
        /// must contain the dial string in its search text and have a DisplayName exactly equal to
        /// name. The fallback item also records the dial string as an Unknown phone number.
        /// </summary>
        public CallListItem FindMatchingNumber(string dialString, string name)
        {
            // First try to find a matching item by dial string. We will then try to match the name.
            var allMatches = FindMatchingItems(dialString);
            foreach (var match in allMatches)
            {
                if (match.DisplayName == name)
                {
                    return match.ModelCopy();
                }
            }

            CallListItem item = new CallListItem() { ItemId = 0, Name = name, DialString = dialString, Type = (CallListType)PhoneBookType.Unknown };
            item.PhoneNumberSet(PhoneNumberType.Unknown, dialString);

            item.InAddressBook = false;
            item.Type = (CallListType)PhoneBookType.Unknown;
            item.RelayLanguage = CallServicesModel.RelayLanguagePreference;

            return item;
        }

        /// <summary>
        /// Find the call list item that has the matching call info
        /// </summary>
        /// <param name="callInfo"></param>
        /// <returns></returns>
        public CallListItemVM FindMatchingItem(string callInfo)
        {
            if (!string.IsNullOrWhiteSpace(callInfo))
            {
                lock (BackingCallList)
                {
                    foreach (CallListItemVM item in BackingCallList)
                    {
                        if (item.ContainsDialString(callInfo))
                        {
                            return item;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Update the item with the specified item id.
        /// If the item is no longer found it is removed from the list.
        /// </summary>
        /// <param name="id"></param>
        public CallListItemVM Update(long id)
        {
            // GetItem is the subclass hook that loads a fresh model. If it returns null, the
            // message is logged and Update(null, id) below removes any existing view model for the
            // id.
            var item = GetItem(id.ToString());

            if(item != null)
            { 
                ContactPhotoManager.Instance.UpdateImageID(item);
            }
            else
            {
                Common.AppUtils.DebugOutput(String.Format("BaseCallListVM.Update(int): CallListItem with ID [{0}] not found", id));
            }
            return Update(item, id);
        }

        /// <summary>
        /// Three cases. An existing id is updated in place and raises RaiseItemsUpdate. A new id
        /// goes through AddCallListItem, which re-enters the map lock; that works because C# locks
        /// are reentrant on the same thread. A null item with a known id removes that view model
        /// and passes its dial string to CallListManager.Update. A null item with an unknown id
        /// returns null.
        /// </summary>
        protected CallListItemVM Update(CallListItem item, long id)
        {
            lock (this.CallListMap)
            {
                if (item != null)
                {
                    CallListItemVM listItem = null;
                    if (this.CallListMap.ContainsKey(id))
                    {
                        listItem = this.CallListMap[id];
                        listItem.Update(item);

                        RaiseItemsUpdate();
                    }
                    else
                    {
                        listItem = AddCallListItem(item);
                    }

                    return listItem;
                }
                else if (this.CallListMap.ContainsKey(id))
                {
                    CallListItemVM listItem = this.CallListMap[id];
                    this.RemoveCallListItem(listItem.Model);
                    CallListManager.Update(listItem.DialString);
                }

                return null;
            }
        }

        /// <summary>
        /// Matching uses exact string equality. Every matching entry's ContactRepresentative is
        /// replaced by the GetContact result, which can be null.
        /// </summary>
        internal virtual void Update(string dialString)
        {
            lock (this.BackingCallList)
            {
                foreach (CallListItemVM item in this.BackingCallList)
                {
                    if (item.DialString == dialString)
                    {
                        item.ContactRepresentative = PhonebookContactVM.GetContact(dialString);
                    }
                }
            }
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Subclass hooks: one builds view models for entries that are not phonebook contacts, the
        /// other loads a model by its id string for Update(long).
        /// </summary>
        protected abstract CallListItemVM GetItemViewModel(CallListItem callListItem);
        protected abstract CallListItem GetItem(string ID);
        #endregion
    }
}
