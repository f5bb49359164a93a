using gardaLia.Managers;
using gardaLia.ViewModels.Phonebook;

namespace gardaLia.ViewModels.MainWindow
{
    /// <summary>
    /// Details of the selected SignMail message: play, call back, reply, add, block and delete,
    /// all through the message's own commands.
    /// </summary>
    public class SignMailVideoDetailsPanelVM : DetailsPanelVM
    {
        public SignMailVideoDetailsPanelVM(MessageListItemVM messageListItem)
        {
            MessageListItem = messageListItem;
            CallListManager.Instance.BlockedCallers.ItemsUpdated += UpdateIsBlocked;
        }

        public MessageListItemVM MessageListItem { get; private set; }

        public override void Dispose()
        {
            base.Dispose();
            CallListManager.Instance.BlockedCallers.ItemsUpdated -= UpdateIsBlocked;
        }

        /// <summary>
        /// The message recomputes its blocked state from the block list when it updates.
        /// </summary>
        private void UpdateIsBlocked()
        {
            MessageListItem.Update(MessageListItem.Model);
        }
    }
}
