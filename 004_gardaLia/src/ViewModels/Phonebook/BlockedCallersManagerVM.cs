using System;
using System.Linq;
using System.Threading.Tasks;
using gardaLia.Engine;

namespace gardaLia.ViewModels.Phonebook
{
    /// <summary>
    /// The blocked callers list, kept in step with the engine's block list by CoreServicesModel.
    /// </summary>
    public class BlockedCallersManagerVM : BaseCallListVM
    {
        /// <summary>
        /// Returns the blocked entry holding one of the item's numbers, other than the item itself.
        /// </summary>
        public BlockListItemVM GetDuplicateBlockedItem(CallListItem item)
        {
            lock (BackingCallList)
            {
                return BackingCallList.OfType<BlockListItemVM>().FirstOrDefault(
                    blocked => blocked.ItemId != item.ItemId && item.ContainsDialString(blocked.GetDefaultDialString()));
            }
        }

        /// <summary>
        /// Saves a new or edited blocked number and, once the engine reports the change, shows the
        /// entry's details. Returns false when the save is refused.
        /// </summary>
        public async Task<bool> SaveAndShowBlockedItem(CallListItem item)
        {
            BlockedListEvent blockedChanged = null;
            Action saveError = null;
            Action unsubscribe = () =>
            {
                CoreService.BlockedItemsChanged -= blockedChanged;
                VideoPhoneEngine.Instance.BlockList.BlockedItemAddError -= saveError;
                VideoPhoneEngine.Instance.BlockList.BlockedItemEditError -= saveError;
            };
            blockedChanged = (id) =>
            {
                // An edit waits for its own id; an add takes the first id the engine reports.
                if (long.TryParse(id, out long itemId) && (item.ItemId <= 0 || item.ItemId == itemId))
                {
                    unsubscribe();
                    BlockListItemVM blocked = GetCallListItem(itemId) as BlockListItemVM;
                    if (blocked != null)
                        MainWindowPresenter.MainWindowVM?.ShowBlockedContactDetails(blocked);
                }
            };
            saveError = unsubscribe;

            CoreService.BlockedItemsChanged += blockedChanged;
            VideoPhoneEngine.Instance.BlockList.BlockedItemAddError += saveError;
            VideoPhoneEngine.Instance.BlockList.BlockedItemEditError += saveError;

            bool saved = await NavigationPresenter.SaveCallListItem(item);
            if (!saved)
                unsubscribe();
            return saved;
        }

        protected override CallListItemVM GetItemViewModel(CallListItem callListItem)
        {
            BlockListItemVM item = new BlockListItemVM();
            item.Update(callListItem);
            return item;
        }

        protected override CallListItem GetItem(string ID)
        {
            return CoreService.GetBlockList().Items.FirstOrDefault(x => x.ItemId.ToString() == ID);
        }
    }
}
