using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using gardaLia.ViewModels.Phonebook;

namespace gardaLia.Resources
{
    /// <summary>
    /// The views of the phonebook, call history, SignMail and Video Center panels.
    /// </summary>
    public partial class PhonebookTemplates : ResourceDictionary
    {
        /// <summary>
        /// A loading row that comes into view asks its list for the next page.
        /// </summary>
        private void LoadingRow_Loaded(object sender, RoutedEventArgs e)
        {
            ((sender as FrameworkElement)?.DataContext as LoadingListItemVM)?.ControlLoadedEventHandler?.Invoke(sender, e);
        }

        /// <summary>
        /// A double-click on a contact row calls it, where the list allows it (ContactListVM.DoubleClickToCall).
        /// </summary>
        private void ContactList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ListBox list = (ListBox)sender;
            CallListItemVM contact = (ItemsControl.ContainerFromElement(list, e.OriginalSource as DependencyObject) as ListBoxItem)?.DataContext as CallListItemVM;
            if ((list.DataContext as ContactListVM)?.DoubleClickToCall == true && contact != null && contact.CallCommand.CanExecute(null))
                contact.CallCommand.Execute(null);
        }

        /// <summary>
        /// Moves the selected favorite one place up (Tag -1) or down (Tag 1): it swaps Order with
        /// its neighbour, then RefreshCallList renumbers the favorites and stores the order.
        /// </summary>
        private void MoveFavorite_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement button = (FrameworkElement)sender;
            FavoriteContactsVM favorites = button.DataContext as FavoriteContactsVM;
            FavoriteVM selected = favorites?.SelectedItem;
            if (selected == null)
                return;
            List<FavoriteVM> shown = favorites.CallList.OfType<FavoriteVM>().ToList();
            int index = shown.IndexOf(selected) + int.Parse((string)button.Tag);
            if (index < 0 || index >= shown.Count)
                return;
            int order = selected.Order;
            selected.Order = shown[index].Order;
            shown[index].Order = order;
            favorites.RefreshCallList = true;
        }
    }
}
