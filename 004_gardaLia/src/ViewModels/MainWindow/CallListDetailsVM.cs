using gardaLia.ViewModels.Phonebook;
using Common.ViewModels;

namespace gardaLia.ViewModels.MainWindow
{
    /// <summary>
    /// A View Model for the CallListDetails
    /// </summary>
    public class CallListDetailsVM : ViewModelBase
    {
        /// <summary>
        /// Create a new instance of a CallListDetailsVM
        /// </summary>
        /// <param name="item">The CallListItem</param>
        public CallListDetailsVM(CallListItemVM item)
        {
            // Plain holder: CallListItem raises no change notification, so replacing it later will
            // not refresh bindings.
            CallListItem = item;
        }

        /// <summary>
        /// The CallListItem
        /// </summary>
        public CallListItemVM CallListItem { get; set; }
    }
}
