using System;
using System.Windows;
using Common.ViewModels;
using gardaLia.Dialogs;
using gardaLia.ViewModels.Interfaces;
using gardaLia.ViewModels.MainWindow;
using gardaLia.ViewModels.Phonebook;
using gardaLia.Views.Enumerations;
using gardaLia.Views.Localization;

namespace gardaLia.ViewModels.AddToExistingContact
{
    /// <summary>
    /// Lets the user pick the contact a number is added to; the contact then opens in the editor
    /// with the number in its first free slot, to be checked and saved.
    /// </summary>
    public class AddToExistingContactVM : ViewModelBase, IConfirmCancel
    {
        public AddToExistingContactVM(CallListItemVM originalItem)
        {
            OriginalItem = originalItem;
            ContactList = new ContactListVM(false);
        }

        public event Action CloseRequested;

        public CallListItemVM OriginalItem { get; private set; }

        public ContactListVM ContactList { get; private set; }

        public static void AddToExistingContact(CallListItemVM originalItem)
        {
            AddToExistingContactVM viewModel = new AddToExistingContactVM(originalItem);
            ConfirmCancelWindow window = new ConfirmCancelWindow
            {
                Title = Localize.GetString(LocalizationNames.SelectContactHeader),
                Height = 500,
                Width = 400,
                ConfirmText = Localize.GetString(LocalizationNames.SelectContactOkay),
                ConfirmIcon = IconTypes.IconDialView,
                DataContext = new ConfirmCancelWindowVM<AddToExistingContactVM>(viewModel),
                Owner = MainWindowPresenter.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            viewModel.CloseRequested += window.Close;
            window.ShowDialog();
        }

        /// <summary>
        /// Puts the number into the first empty home, work or mobile slot of the picked contact
        /// and shows the contact in the editor; a contact with no free slot gets its work number
        /// replaced.
        /// </summary>
        internal EditContactDetailsPanelVM EditWithNumber(PhonebookContactVM contact, PhoneBookPanelVM phonebookPanel)
        {
            string number = OriginalItem.GetDefaultDialString();
            EditContactDetailsPanelVM editor = new EditContactDetailsPanelVM(contact, phonebookPanel);
            if (string.IsNullOrWhiteSpace(editor.HomeNumber))
                editor.HomeNumber = number;
            else if (string.IsNullOrWhiteSpace(editor.WorkNumber))
                editor.WorkNumber = number;
            else if (string.IsNullOrWhiteSpace(editor.MobileNumber))
                editor.MobileNumber = number;
            else
                editor.WorkNumber = number;
            return editor;
        }

        public void Confirm(object param)
        {
            PhonebookContactVM contact = ContactList.SelectedItem as PhonebookContactVM ?? ContactList.SelectedItem?.ContactRepresentative;
            MainWindowVM mainWindowVM = MainWindowPresenter.MainWindowVM;
            if (contact != null && mainWindowVM != null)
            {
                mainWindowVM.SelectedPanel = mainWindowVM.PhonebookPanel;
                mainWindowVM.PhonebookPanel.DetailsPanel = EditWithNumber(contact, mainWindowVM.PhonebookPanel);
            }
            CloseRequested?.Invoke();
        }

        public bool CanConfirm(object param)
        {
            return ContactList.SelectedItem != null;
        }

        public void Cancel(object param)
        {
            CloseRequested?.Invoke();
        }

        public bool CanCancel(object param)
        {
            return true;
        }
    }
}
