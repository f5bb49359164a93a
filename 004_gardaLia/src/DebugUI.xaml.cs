/*
 * Debug window that drives core test operations from text boxes: importing contacts with a phone
 * and password, generating contacts or call history items, deleting contacts by a name prefix, and
 * reloading contacts from the core. Both generate buttons read the same count box.
 */
using gardaLia.Engine;
using System.Windows;
using System.Windows.Forms;
using gardaLia.Managers;
using gardaLia.ViewModels.Phonebook;

namespace gardaLia
{
    public partial class DebugUI : Window
    {
        public DebugUI()
        {
            InitializeComponent();
            MaxHeight = SystemInformation.WorkingArea.Height + 4;
            MaxWidth = SystemInformation.VirtualScreen.Width + 4;
        }

        private void _buttonImportContacts_Click(object sender, RoutedEventArgs e)
        {
            CoreService.ImportContacts(_textBoxPhone.Text, _textBoxPassword.Text);
        }

        private void _buttonGenerateContacts_Click(object sender, RoutedEventArgs e)
        {
            int count = 0;
            // Text that fails to parse, such as "abc" or a value beyond int range, is ignored with
            // no message, unlike the QA settings window, which shows one.
            if (int.TryParse(_textBoxCount.Text, out count))
            {
                CoreServicesModel.GenerateContactItems(count);
            }
        }

        private void _buttonGenerateCallHistory_Click(object sender, RoutedEventArgs e)
        {
            int count = 0;
            if (int.TryParse(_textBoxCount.Text, out count))
            {
                CoreServicesModel.GenerateCallListItems(count);
            }
        }

        private void _buttonClearContacts_Click(object sender, RoutedEventArgs e)
        {
            // Snapshots the list into an array first, so the loop walks a fixed copy even if the
            // deletions below change ListItems.
            var temp = new CallListItemVM[CallListManager.Instance.ContactList.ListItems.Count];
            CallListManager.Instance.ContactList.ListItems.CopyTo(temp, 0);

            foreach (var item in temp)
            {
                if (item == null) { continue; }
                // Only names beginning with "Contact " including the trailing space are deleted;
                // for example "Contact 7" goes, while "Contacts" stays.
                if (item.Model.Name.StartsWith("Contact "))
                {
                    CoreServicesModel.DeleteCallListItem(item.Model);
                }
            }
        }

        private void _buttonClearCallHistory_Click(object sender, RoutedEventArgs e)
        {
        }

        private void _buttonClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void _buttonReloadContacts_Click(object sender, RoutedEventArgs e)
        {
            CoreServicesModel.ReloadContactsFromCore();
        }

    }
}
