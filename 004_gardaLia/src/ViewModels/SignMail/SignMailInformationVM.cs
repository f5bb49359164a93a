/*
 * Wraps a message list item for the sign mail information panel and re-exposes its direct sign
 * mail and call commands. Each wrapper raises PauseRequested before handing execution to the
 * item's command, passing this view model as the parameter. Each also forwards the item's
 * CanExecuteChanged so bound controls re-query. Dispose detaches those forwarders from the item.
 */
using Common.ViewModels;
using gardaLia.ViewModels.Phonebook;
using System;

namespace gardaLia.ViewModels.SignMail
{
    class SignMailInformationVM : ViewModelBase
    {
        /// <summary>
        /// Raised just before a wrapped command runs, and only after the item's own CanExecute has
        /// passed.
        /// </summary>
        public event Action PauseRequested;

        private MessageListItemVM _messageListItem;
        public MessageListItemVM MessageListItem
        {
            get { return _messageListItem; }
            set
            {
                if (_messageListItem != value)
                {
                    _messageListItem = value;
                    OnPropertyChanged("MessageListItem");
                }
            }
        }

        public SignMailInformationVM(MessageListItemVM messageListItem)
        {
            MessageListItem = messageListItem;

            // CanExecute is checked again at run time, so nothing pauses when the item refuses the
            // action.
            DirectSignMailCommand = new Common.BasicCommand(() => { if (MessageListItem.DirectSignMailCommand.CanExecute(null))
                                                            {
                                                                PauseRequested?.Invoke();
                                                                MessageListItem.DirectSignMailCommand.Execute(this);
                                                            } },
                                                            () => { return (MessageListItem.DirectSignMailCommand.CanExecute(null)); });

            // Enablement here depends only on whether the item's dial string is valid, while
            // running still requires the item's own CanExecute, so a click does nothing when the
            // two disagree.
            CallCommand = new Common.BasicCommand(() => { if (MessageListItem.CallCommand.CanExecute(null))
                                                          {
                                                            PauseRequested?.Invoke();
                                                            MessageListItem.CallCommand.Execute(this);
                                                          } },
                                                   () => { return (Engine.ConferenceManager.IsDialStringValid(MessageListItem.DialString));});

            // These subscriptions tie this view model to the item's commands until Dispose removes
            // them.
            MessageListItem.DirectSignMailCommand.CanExecuteChanged += DirectSignMailCommand_CanExecuteChanged;
            MessageListItem.CallCommand.CanExecuteChanged += CallCommand_CanExecuteChanged;
        }


        public Common.BasicCommand DirectSignMailCommand { get; private set; }
        public Common.BasicCommand CallCommand { get; private set; }

        private void CallCommand_CanExecuteChanged(object sender, EventArgs e)
        {
            CallCommand.RaiseCanExecuteChanged();
        }

        private void DirectSignMailCommand_CanExecuteChanged(object sender, EventArgs e)
        {
            DirectSignMailCommand.RaiseCanExecuteChanged();
        }

        public override void Dispose()
        {
            base.Dispose();
            MessageListItem.DirectSignMailCommand.CanExecuteChanged -= DirectSignMailCommand_CanExecuteChanged;
            MessageListItem.CallCommand.CanExecuteChanged -= CallCommand_CanExecuteChanged;
        }

    }
}
