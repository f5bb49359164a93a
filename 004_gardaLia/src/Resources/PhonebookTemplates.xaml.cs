using System.Windows;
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
    }
}
