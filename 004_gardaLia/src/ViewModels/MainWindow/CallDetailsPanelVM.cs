using gardaLia.Managers;
using gardaLia.ViewModels.Phonebook;
using gardaLia.Models;

namespace gardaLia.ViewModels.MainWindow
{
    /// <summary>
    /// A View Model for the CallListDetails
    /// </summary>
    public class CallDetailsPanelVM : DetailsPanelVM
    {
        /// <summary>
        /// Setting CallListItem raises a change only when a different instance is assigned.
        /// </summary>
        private CallListItemVM _callListItem;

        /// <summary>
        /// Create a new instance of CallDetailsPanelVM
        /// </summary>
        /// <param name="callListItem">The CallListItem</param>
        public CallDetailsPanelVM(CallListItemVM callListItem)
        {
            CallListItem = callListItem;
            // The manager is a singleton, so this subscription keeps the panel reachable until
            // Dispose removes it.
            CallListManager.Instance.BlockedCallers.ItemsUpdated += UpdateIsBlocked;
        }

        /// <summary>
        /// The CallListItem
        /// </summary>
        public CallListItemVM CallListItem { get { return _callListItem; } set { if (_callListItem != value) { _callListItem = value; OnPropertyChanged(nameof(this.CallListItem)); } } }

        /// <summary>
        /// Cleans up any resources
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            // Without this, blocked-list updates keep calling into a discarded panel and keep it
            // alive.
            CallListManager.Instance.BlockedCallers.ItemsUpdated -= UpdateIsBlocked;
        }

        /// <summary>
        /// Update the IsBlocked bool when the blocked callers are updated
        /// </summary>
        private void UpdateIsBlocked()
        {
            // Assigns the current value back so the IsBlocked setter runs again each time the
            // blocked callers list changes.
            CallListItem.IsBlocked = CallListItem.IsBlocked;
        }
    }
}
