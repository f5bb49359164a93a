// Stand-in for the native contact, favorites, block-list and call-history managers
// (IstiContactManager, IstiBlockListManager, IstiCallHistoryManager): the signed-in account's lists,
// kept in memory; each change is answered with the AppNotify message or error signal the engine sends.
using System;
using System.Collections.Generic;
using System.Linq;
using gardaLia.Engine;

namespace StandIn
{
    public class SimFavorite { public string PublicId; public bool IsContact; public int Position; }

    public static unsafe class Lists
    {
        static Account A { get { return Host.Current; } }

        static void Changed(CoreResponseEnum response, CallListType type, CallListItem item)
        {
            var list = new CallList { Type = type };
            if (item != null) list.Items.Add(item.Copy());
            Host.Notify(CCIAppNotifyEnum.CoreResponse, (uint)response, Host.Post(list));
        }

        static List<CallListItem> Of(Account a, CallListType type)
        {
            return type == CallListType.Contact ? a.Contacts : type == CallListType.Blocked ? a.Blocked : a.History;
        }

        public static List<CallListItem> Get(CallListType type)
        {
            Account a = A;
            if (a == null) return new List<CallListItem>();
            lock (a) return Of(a, type).Where(i => type == CallListType.Contact || type == CallListType.Blocked || i.Type == type || type == CallListType.Recent).Select(i => i.Copy()).ToList();
        }

        public static CallListItem Find(int itemId)
        {
            Account a = A;
            if (a == null) return null;
            lock (a) return a.Contacts.Concat(a.Blocked).Concat(a.History).FirstOrDefault(i => i.ItemId == itemId)?.Copy();
        }

        /// <summary>Adds an item to the list its Type names; returns its new id, 0 when refused.</summary>
        public static int Add(CallListItem item)
        {
            Account a = A;
            if (a == null || item == null) return 0;
            bool blocked = item.Type == CallListType.Blocked;
            lock (a)
            {
                if (blocked && a.Blocked.Any(b => b.ContainsDialString(item.GetDefaultDialString())))
                {
                    Host.Signals?.RaiseBlockList(IstiBlockListManager.Response.eNUMBER_ALREADY_IN_LIST, 0, item.GetDefaultDialString());
                    return 0;
                }
                int quota = PropertyStore.GetInt("BlockListQuota", 0, out _);
                if (blocked && quota > 0 && a.Blocked.Count >= quota)
                {
                    Host.Signals?.RaiseBlockList(IstiBlockListManager.Response.eBLOCK_ADD_ERROR, 0, item.GetDefaultDialString());
                    return 0;
                }
                CallListItem stored = item.Copy();
                stored.ItemId = a.NextId++;
                foreach (ContactPhoneNumber n in stored.ContactPhoneNumbers) n.ItemId = stored.ItemId;
                if (stored.Type == CallListType.Contact) stored.InAddressBook = true;
                Of(a, stored.Type).Add(stored);
                item.ItemId = stored.ItemId;
                Changed(CoreResponseEnum.CallListItemAddResult, stored.Type, stored);
                SyncFavorites(a, stored);
                return stored.ItemId;
            }
        }

        public static bool Edit(CallListItem item)
        {
            Account a = A;
            if (a == null || item == null) return false;
            lock (a)
            {
                List<CallListItem> list = Of(a, item.Type);
                int i = list.FindIndex(x => x.ItemId == item.ItemId);
                if (i < 0)
                {
                    if (item.Type == CallListType.Blocked) Host.Signals?.RaiseBlockList(IstiBlockListManager.Response.eBLOCK_EDIT_ERROR, (uint)item.ItemId, item.ItemId.ToString());
                    else Host.Signals?.RaiseContact(IstiContactManager.Response.eCONTACT_EDIT_ERROR);
                    return false;
                }
                list[i] = item.Copy();
                Changed(CoreResponseEnum.CallListItemEditResult, item.Type, item);
                SyncFavorites(a, list[i]);
                return true;
            }
        }

        public static bool Delete(int itemId)
        {
            Account a = A;
            if (a == null) return false;
            lock (a)
            {
                foreach (CallListType type in new[] { CallListType.Contact, CallListType.Blocked, CallListType.Dialed })
                {
                    List<CallListItem> list = Of(a, type);
                    CallListItem item = list.FirstOrDefault(x => x.ItemId == itemId);
                    if (item == null) continue;
                    list.Remove(item);
                    foreach (ContactPhoneNumber n in item.ContactPhoneNumbers) RemoveFavorite(n.PublicId);
                    Changed(CoreResponseEnum.CallListItemRemoveResult, item.Type, item);
                    return true;
                }
            }
            Host.Signals?.RaiseContact(IstiContactManager.Response.eCONTACT_DELETE_ERROR);
            return false;
        }

        public static void Clear(CallListType type)
        {
            Account a = A;
            if (a == null) return;
            lock (a)
            {
                if (type == CallListType.Contact) { a.Contacts.Clear(); a.FavoriteList.RemoveAll(f => f.IsContact); }
                else if (type == CallListType.Blocked) a.Blocked.Clear();
                else a.History.Clear();
            }
            // The call history is answered list by list, as the program keeps them apart.
            foreach (CallListType cleared in type == CallListType.Contact || type == CallListType.Blocked ? new[] { type } : new[] { CallListType.Answered, CallListType.Missed, CallListType.Dialed })
                Changed(CoreResponseEnum.CallListSetResult, cleared, null);
        }

        /// <summary>Copies the contacts of another account whose number and PIN are given.</summary>
        public static void Import(string number, string pin)
        {
            Account from = Host.Find(number, pin);
            if (from == null || from == A) { Host.Signals?.RaiseContact(IstiContactManager.Response.eAUTO_IMPORT_ERROR); return; }
            List<CallListItem> items;
            lock (from) items = from.Contacts.Select(c => c.Copy()).ToList();
            foreach (CallListItem c in items) Add(c);
            Host.Notify(CCIAppNotifyEnum.CoreResponse, (uint)CoreResponseEnum.ServiceContactsGetResult, (uint)items.Count);
        }

        public static void AddHistory(SimCall call)
        {
            Account a = A;
            if (a == null) return;
            var item = new CallListItem
            {
                Type = !call.Incoming ? CallListType.Dialed : call.Connected ? CallListType.Answered : CallListType.Missed,
                DialString = call.DialString,
                Name = call.RemoteName,
                CallTime = call.Start,
            };
            lock (a)
            {
                CallListItem contact = a.Contacts.FirstOrDefault(c => c.ContainsDialString(call.DialString));
                if (contact != null && string.IsNullOrEmpty(item.Name)) item.Name = contact.Name;
                item.ItemId = a.NextId++;
                a.History.Add(item);
            }
            Changed(item.Type == CallListType.Missed ? CoreResponseEnum.CallListGetResult : CoreResponseEnum.CallListItemAddResult, item.Type, item); // a missed call: the changed missed list
        }

        // Favorites: numbers of contacts (or of other directories) by public id, in order.
        public static List<SimFavorite> Favorites()
        {
            Account a = A;
            if (a == null) return new List<SimFavorite>();
            lock (a) return a.FavoriteList.OrderBy(f => f.Position).ToList();
        }

        public static bool AddFavorite(string publicId, bool isContact)
        {
            Account a = A;
            if (a == null || string.IsNullOrEmpty(publicId)) return false;
            lock (a)
            {
                if (a.FavoriteList.Any(f => f.PublicId == publicId)) return false;
                if (a.FavoriteList.Count >= (CoreService.MaxFavoritesCount)) { Host.Signals?.RaiseContact(IstiContactManager.Response.eCONTACT_ADD_ERROR); return false; }
                var fav = new SimFavorite { PublicId = publicId, IsContact = isContact, Position = a.FavoriteList.Count + 1 };
                a.FavoriteList.Add(fav);
                Host.Notify((CCIAppNotifyEnum)EstiCmMessage.estiMSG_FAVORITE_ADDED, Handles.Of(Handles.New<int>(fav)), 0);
                MarkFavorite(a, publicId, true);
                return true;
            }
        }

        public static bool RemoveFavorite(string publicId)
        {
            Account a = A;
            if (a == null) return false;
            lock (a)
            {
                SimFavorite fav = a.FavoriteList.FirstOrDefault(f => f.PublicId == publicId);
                if (fav == null) return false;
                a.FavoriteList.Remove(fav);
                foreach (SimFavorite f in a.FavoriteList.Where(f => f.Position > fav.Position)) f.Position--;
                Host.Notify((CCIAppNotifyEnum)EstiCmMessage.estiMSG_FAVORITE_REMOVED, Handles.Of(Handles.New<int>(fav)), 0);
                MarkFavorite(a, publicId, false);
                return true;
            }
        }

        /// <summary>The contact holding the number keeps its favorite flags; a change is reported as an edit of that contact.</summary>
        static void MarkFavorite(Account a, string publicId, bool on)
        {
            CallListItem contact = a.Contacts.FirstOrDefault(c => c.ContactPhoneNumbers.Any(n => n.PublicId == publicId));
            ContactPhoneNumber number = contact?.ContactPhoneNumbers.First(n => n.PublicId == publicId);
            if (number == null) return;
            // A contact's own add or edit (SyncFavorites) already carries the flag and is reported by itself.
            bool was = number.Type == PhoneNumberType.Home ? contact.FavoriteHome : number.Type == PhoneNumberType.Work ? contact.FavoriteWork : number.Type == PhoneNumberType.Mobile ? contact.FavoriteMobile : number.IsFavorite;
            number.IsFavorite = on;
            if (was == on) return;
            if (number.Type == PhoneNumberType.Home) contact.FavoriteHome = on;
            else if (number.Type == PhoneNumberType.Work) contact.FavoriteWork = on;
            else if (number.Type == PhoneNumberType.Mobile) contact.FavoriteMobile = on;
            Changed(CoreResponseEnum.CallListItemEditResult, CallListType.Contact, contact);
        }

        public static void SetFavoritePosition(string publicId, int position)
        {
            Account a = A;
            if (a == null) return;
            lock (a) { SimFavorite f = a.FavoriteList.FirstOrDefault(x => x.PublicId == publicId); if (f != null) f.Position = position; }
        }

        /// <summary>The favorites as the application ordered them are stored; answered with LIST_SET.</summary>
        public static void FavoriteListSet()
        {
            Account a = A;
            if (a == null) return;
            lock (a)
            {
                int i = 1;
                foreach (SimFavorite f in a.FavoriteList.OrderBy(f => f.Position).ToList()) f.Position = i++;
            }
            Host.Notify((CCIAppNotifyEnum)EstiCmMessage.estiMSG_FAVORITE_LIST_SET, 0, 0);
        }

        /// <summary>A contact's Favorite{Home,Work,Mobile} flags add or remove its numbers as favorites.</summary>
        static void SyncFavorites(Account a, CallListItem contact)
        {
            if (contact.Type != CallListType.Contact) return;
            foreach (ContactPhoneNumber n in contact.ContactPhoneNumbers)
            {
                bool want = n.Type == PhoneNumberType.Home ? contact.FavoriteHome : n.Type == PhoneNumberType.Work ? contact.FavoriteWork : n.Type == PhoneNumberType.Mobile && contact.FavoriteMobile;
                bool has = a.FavoriteList.Any(f => f.PublicId == n.PublicId);
                if (want && !has) AddFavorite(n.PublicId, true);
                else if (!want && has && (n.Type == PhoneNumberType.Home || n.Type == PhoneNumberType.Work || n.Type == PhoneNumberType.Mobile)) RemoveFavorite(n.PublicId);
                n.IsFavorite = want;
            }
        }
    }

    public unsafe partial class EngineSignals
    {
        public void RaiseContact(IstiContactManager.Response response, stiHResult result = stiHResult.stiRESULT_SUCCESS)
        {
            StandIn.Signals.Raise(ContactError, (int)response, (int)result);
        }
        public void RaiseBlockList(IstiBlockListManager.Response response, uint requestId, string itemId)
        {
            StandIn.Signals.Raise(BlockListError, (int)response, (int)stiHResult.stiRESULT_SUCCESS, requestId, itemId);
        }
    }
}

public unsafe partial struct IstiVideophoneEngine
{
    public IstiContactManager* ContactManagerGet() { return StandIn.Handles.New<IstiContactManager>(StandIn.Host.Signals); }
    public IstiBlockListManager* BlockListManagerGet() { return StandIn.Handles.New<IstiBlockListManager>(StandIn.Host.Signals); }
    public IstiCallHistoryManager* CallHistoryManagerGet() { return StandIn.Handles.New<IstiCallHistoryManager>(StandIn.Host.Signals); }
    public IstiMessageManager* MessageManagerGet() { return StandIn.Handles.New<IstiMessageManager>(StandIn.Host.Signals); }
}
public unsafe partial struct IstiContactManager { public CstiSignal* ErrorSignalGet() { return StandIn.Handles.Get<StandIn.EngineSignals>(_h).ContactError; } }
public unsafe partial struct IstiBlockListManager { public CstiSignal* ErrorSignalGet() { return StandIn.Handles.Get<StandIn.EngineSignals>(_h).BlockListError; } }
public unsafe partial struct IstiMessageManager
{
    public CstiSignal* NewMessagesSignalGet() { return StandIn.Handles.Get<StandIn.EngineSignals>(_h).NewVideoCenterMessages; }
    public CstiSignal* LastViewedSignalGet() { return StandIn.Handles.Get<StandIn.EngineSignals>(_h).LastViewedVideoCenter; }
}
