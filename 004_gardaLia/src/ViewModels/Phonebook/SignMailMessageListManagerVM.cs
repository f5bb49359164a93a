/*
 * Keeps a bindable collection of MessageListItemVM in step with MessageListItem models. A
 * dictionary keyed by ItemId gives direct lookup. Reset reconciles against a full item list: it
 * removes view models whose id is absent, then adds or updates each incoming item through Update.
 * Add and remove operations change the collection and the dictionary together, and take a lock on
 * the collection around changes to it.
 */
using System.Collections.Generic;
using System.Linq;
using Common.ViewModels;
using gardaLia.Engine;
using System;
using gardaLia.ViewModels.Settings;

namespace gardaLia.ViewModels.Phonebook
{
    public class SignMailMessageListManagerVM : ViewModelBase
    {
        /// <summary>
        /// Both containers hold the same view models; CallMap maps each ItemId to its entry in
        /// BackingCallList.
        /// </summary>
        private ViewModelCollection<MessageListItemVM> BackingCallList = new ViewModelCollection<MessageListItemVM>();
        private Dictionary<int, MessageListItemVM> CallMap = new Dictionary<int, MessageListItemVM>();

        public SignMailMessageListManagerVM()
            : base()
        {
        }

        //Manager bindables
        public ViewModelCollection<MessageListItemVM> ListItems
        {
            get { return BackingCallList; }
        }

        /// <summary>
        /// Matches are copied to a separate list first, so removal does not modify the collection
        /// being enumerated.
        /// </summary>
        void RemoveCallType(MessageTypeEnum Type)
        {
            List<MessageListItemVM> CallsToRemove = new List<MessageListItemVM>(BackingCallList.Where(x => x.MessageType.Equals(Type)));

            lock (BackingCallList)
            {
                foreach (MessageListItemVM Item in CallsToRemove)
                {
                    BackingCallList.Remove(Item);
                    CallMap.Remove(Item.ItemId);
                }
            }
        }

        /// <summary>
        /// Items to drop are collected before removal, because removing while iterating ListItems
        /// would break the enumeration. The nested calls take the same lock again, which Monitor
        /// allows on the same thread. Example: current ids {1,2,3} and Items {2,4} remove 1 and 3,
        /// update 2, and add 4.
        /// </summary>
        public void Reset(List<MessageListItem> Items)
        {
            lock (BackingCallList) //Lock for update
            {
                //Remove old Calls
                List<MessageListItemVM> ItemsToRemove = new List<MessageListItemVM>();
                foreach (MessageListItemVM CurrentItem in ListItems)
                {
                    if (!Items.Exists(x => x.ItemId == CurrentItem.ItemId))
                        ItemsToRemove.Add(CurrentItem);
                }

                foreach (MessageListItemVM item in ItemsToRemove)
                {
                    RemoveVideoMessageListItem(item.Model);
                }

                //Update/Add Calls
                foreach (MessageListItem item in Items)
                {
                    Update(item);
                }
            }
        }

        /// <summary>
        /// Duplicate ids return false and keep the existing view model untouched.
        /// </summary>
        public bool AddVideoMessageListItem(MessageListItem Item)
        {
            // Return if this call item already exists.
            if (CallMap.ContainsKey(Item.ItemId))
                return false;

            MessageListItemVM ListItem = new MessageListItemVM(Item);
            CallMap.Add(Item.ItemId, ListItem);

            lock (BackingCallList) //Lock for update
            {
                BackingCallList.Add(ListItem);
            }

            return true;
        }

        /// <summary>
        /// Returns null for an id that has no view model.
        /// </summary>
        internal MessageListItemVM GetCallListItem(MessageListItem Item)
        {
            if (CallMap.ContainsKey(Item.ItemId))
                return CallMap[Item.ItemId];
            else
                return null;
        }

        public bool RemoveVideoMessageListItem(MessageListItem Item)
        {
            // A null item is treated as not found and returns false.
            return Item != null
                ? RemoveVideoMessageListItem(Item.ItemId)
                : false;
        }

        public bool RemoveVideoMessageListItem(int ItemID)
        {
            // Return if this call item doesn't exist/
            if (CallMap.ContainsKey(ItemID))
            {
                MessageListItemVM ListItem = CallMap[ItemID];

                lock (BackingCallList) //Lock for update
                {
                    BackingCallList.Remove(ListItem);
                    CallMap.Remove(ItemID);
                }
                return true;
            }
            return false;
        }


        internal void Clear()
        {
            // Does nothing when App.Current is null. Otherwise each view model is disposed, in
            // parallel, before the collection is emptied.
            if (App.Current != null)
            {
                CallMap.Clear();
                lock (BackingCallList) //Lock for update
                {
                    BackingCallList.AsParallel().ForAll(x => x.Dispose());
                    BackingCallList.Clear();
                }
            }
        }


        /// <summary>
        /// Re-applies each view model's own model to entries whose DialString exactly equals the
        /// given string, refreshing them without new data.
        /// </summary>
        internal void Update(string DialString)
        {
            lock (BackingCallList) //Lock for update
            {
                foreach (MessageListItemVM Item in BackingCallList.OfType<MessageListItemVM>())
                {
                    if (Item.DialString.Equals(DialString))
                    {
                        Item.Update(Item.Model);
                    }
                }
            }
        }

        /// <summary>
        /// Add-or-update by ItemId; a null item is ignored.
        /// </summary>
        internal void Update(MessageListItem item)
        {
            if (item != null)
            {
                if (CallMap.ContainsKey(item.ItemId))
                {
                    CallMap[item.ItemId].Update(item);
                }
                else
                {
                    AddVideoMessageListItem(item);
                }
            }
        }
    }
}
