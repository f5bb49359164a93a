/*
 * A list row that cannot be selected and exposes a RoutedEventHandler; invoking that handler
 * raises ControlLoaded, and its alphabet group is always empty.
 */
using System;
using System.Windows;
using gardaLia.ViewModels.Interfaces;
using gardaLia.ViewModels.Phonebook.Items;

namespace gardaLia.ViewModels.Phonebook
{
    public class LoadingListItemVM : NonselectableItemVM, IAlphabetGroup
    {

        public event Action ControlLoaded;

        public LoadingListItemVM()
        {
            ControlLoadedEventHandler = new RoutedEventHandler(controlLoadedEventHandler);
        }

        public RoutedEventHandler ControlLoadedEventHandler { get; private set; }

        private void controlLoadedEventHandler(object sender, RoutedEventArgs e)
        {
            // With no subscribers the event is null, so the check skips the call.
            if (ControlLoaded != null)
            {
                ControlLoaded();
            }
        }

        public string AlphabetGroup 
        { 
            get { return String.Empty; }
        }
    }
}
