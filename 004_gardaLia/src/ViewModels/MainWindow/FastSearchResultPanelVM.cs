/*
 * Turns text typed on the dial pad into callable results for the fast search panel, and may add
 * Yelp business matches. UpdateSearchString builds the local matches: either a single emergency
 * entry for "911", or ring group members and phonebook numbers gathered in a dictionary so that
 * repeated keys collapse. LoadFastSearchResults publishes them on the view thread, and then a Yelp
 * request may start. Yelp replies come through the client's event and are marshalled to the view
 * thread. They are appended to a freshly reloaded local list only if the latest UpdateSearchString
 * call issued a request.
 */
#region Using Directives

using gardaLia.Dialogs;
using gardaLia.Engine;
using gardaLia.Managers;
using gardaLia.ViewModels.Phonebook;
using gardaLia.ViewModels.Settings;
using gardaLia.Views.Enumerations;
using gardaLia.Views.Localization;
using gardaLia.Yelp;
using gardaLia.Yelp.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using gardaLia.ViewModels.Interfaces;
using Common.ViewModels;

#endregion

namespace gardaLia.ViewModels.MainWindow
{
    /// <summary>
    /// The view model for the fast search result panel.
    /// </summary>
    public class FastSearchResultPanelVM : DetailsPanelVM
    {
        #region Fields
        /// <summary>
        /// Bound to the view. LoadFastSearchResults replaces the whole collection, and
        /// UpdateYelpResults then adds business items to that same instance.
        /// </summary>
        private ViewModelCollection<ICallableVM> _searchResults;
        /// <summary>
        /// Local matches from the last non-blank search. They are kept so LoadFastSearchResults can
        /// rebuild SearchResults, which drops any Yelp items added earlier.
        /// </summary>
        private List<FastSearchResultItemVM> fastSearchResults;
        /// <summary>
        /// Set only after the internet search dialog closes. While it is false, a qualifying search
        /// shows the dialog instead of querying Yelp directly.
        /// </summary>
        bool hasNagShown = false;
        private YelpClient yelpClient;
        bool _hasYelpResults = false;
        /// <summary>
        /// Cleared at the start of every UpdateSearchString call and set only just before a Yelp
        /// request. UpdateYelpResults ignores replies while it is false.
        /// </summary>
        bool isYelpSearchCurrent = false;
        #endregion

        #region Properties
        /// <summary>
        /// Get or sets the collection of search results.
        /// </summary>
        public ViewModelCollection<ICallableVM> SearchResults
        {
            get { return _searchResults; }

            set
            {
                // Notifies only when a different instance is assigned, so reassigning the same
                // collection does not refresh bindings.
                if (_searchResults != value)
                {
                    _searchResults = value;
                    OnPropertyChanged("SearchResults");
                }
            }
        }

        /// <summary>
        /// Gets whether or not the search results include businesses.
        /// </summary>
        public bool HasYelpResults
        {
            get { return _hasYelpResults; }
            set
            {
                // Same guard as SearchResults: the notification fires only on a real change.
                if (_hasYelpResults != value)
                {
                    _hasYelpResults = value;
                    OnPropertyChanged("HasYelpResults");
                }
            }
        }
        #endregion

        /// <summary>
        /// Instantiates a new instance of the <see cref="FastSearchResultPanelVM"/> class.
        /// </summary>
        public FastSearchResultPanelVM()
        {
            // The client is built from a stored application setting and lives until Dispose.
            yelpClient = new YelpClient(gardaLia.Properties.Settings.Default.YelpClient);
            yelpClient.SearchResponseReceived += yelpClient_SearchResponseReceived;
            // The location watcher starts here only if internet search is already allowed.
            // Otherwise it is started later, after the dialog.
            if (PropertyManager.IsInternetSearchAllowed.Value)
            {
                StartGeoCoordinateWatcher();
            }
            // Error replies are shown to the user only in debug mode. Dispose checks the same
            // condition to unsubscribe.
            if (PropertyManager.IsDebugMode)
            {
                yelpClient.ErrorResponseReceived += yelpClient_ErrorResponseReceived;
            }

            // Starts with an empty collection so DialFirstItem and HasSpeedDialResults can read
            // Count before any search.
            SearchResults = new ViewModelCollection<ICallableVM>();
        }

        /// <summary>
        /// Determines whether the first search result is callable and places the call if it is.
        /// </summary>
        /// <returns>Value indicating whether a call was placed.</returns>
        internal bool DialFirstItem()
        {
            // Only the first result is tried. If its command cannot execute, no later item is
            // attempted.
            if (SearchResults.Count > 0)
            {
                ICallableVM resultItem = SearchResults.First();
                // Checking CanExecute first means true is returned only when Execute was actually
                // called.
                if (resultItem.CallCommand.CanExecute(null))
                {
                    resultItem.CallCommand.Execute(null);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Updates the current search string and gets the new search results.
        /// </summary>
        /// <param name="searchString">The new search string.</param>
        internal void UpdateSearchString(string searchString)
        {
            // Blank input returns without touching anything, so the previous results and Yelp
            // flags stay as they were.
            if (string.IsNullOrWhiteSpace(searchString))
            {
                return;
            }

            // Reset before matching, so a Yelp reply arriving now is ignored unless this call
            // starts a new request.
            HasYelpResults = false;
            isYelpSearchCurrent = false;
            // Upper-cased once for every Contains test below. For example, "bob" becomes "BOB" and
            // matches upper-cased ring group text.
            searchString = searchString.ToUpper();
            // Trim is used only in this comparison, so "911 " still takes this branch. When the
            // interface mode disallows VRS calls, "911" goes through the ordinary search. This
            // branch starts no Yelp request.
            if (searchString.Trim() == "911" && EnabledUserSettingsVM.Instance.InterfaceModeAllowsVrsCalls)
            {
                CallListItemVM emergencyService = CallListManager.Instance.ContactList.GetCallListItem(CoreServicesModel.Default911Contact);

                // A one-item list replaces any earlier local results.
                fastSearchResults = new List<FastSearchResultItemVM>()
                {
                    new FastSearchResultItemVM()
                    {
                        Icon = IconTypes.Phone911,
                        DisplayName = emergencyService.DisplayName,
                        DialString = emergencyService.DialString,
                        Photo = emergencyService.ContactRepresentative.Photo
                    }
                };

                LoadFastSearchResults();
            }
            else
            {
                // Entries with the same key overwrite each other. Ring group entries use their
                // Description as key, and phonebook entries use dial string plus type name, for
                // example "5551234Cell".
                Dictionary<string, FastSearchResultItemVM> fastSearchResultsDictionary = new Dictionary<string, FastSearchResultItemVM>();

                //add own ring group first
                if (CoreServicesModel.IsMyPhoneEnabled && CoreServicesModel.IsUserAccountInMyPhoneGroup())
                {
                    // Matches against the member description joined with the ring group name.
                    // Typing part of the group name therefore lists every member. The user's own
                    // local number and blank descriptions are skipped.
                    var myGroupFastSearchResult = CoreServicesModel.RingGroupItemsGet()
                        .Select(ringGroupItem =>
                         new { ringGroupItem, itemDescription = (ringGroupItem.Description + CoreServicesModel.UserAccountInfo.RingGroupName).ToUpper() })
                        .Where(a => a.ringGroupItem.LocalNumber != CoreServicesModel.UserAccountInfo.LocalNumber &&
                            !string.IsNullOrWhiteSpace(a.ringGroupItem.Description) && a.itemDescription.Contains(searchString))
                        .Select(
                         a =>
                         new { key = a.ringGroupItem.Description, RingGroupItem = a.ringGroupItem, CallListItemVM = CallListManager.Instance.ContactList.FindMatchingItem(a.ringGroupItem.Description) });

                    foreach (var fastSearchResult in myGroupFastSearchResult)
                    {
                        // Defaults to the user's own account photo, replaced below when a
                        // phonebook contact matches the member description.
                        PhotoVM photo = ContactPhotoManager.Instance.GetPhoto(CoreServicesModel.UserAccountInfo);

                        if (fastSearchResult.CallListItemVM != null && fastSearchResult.CallListItemVM.ContactRepresentative != null)
                        {
                            photo = fastSearchResult.CallListItemVM.ContactRepresentative.Photo;
                        }

                        // Shows the ring group name as the display name, with the member's
                        // Description as the number to dial.
                        fastSearchResultsDictionary[fastSearchResult.key] = new FastSearchResultItemVM()
                        {
                            Icon = IconTypes.MyPhoneNumberMobile,
                            DisplayName = CoreServicesModel.UserAccountInfo.RingGroupName,
                            DialString = fastSearchResult.RingGroupItem.Description,
                            Photo = photo
                        };
                    }
                }

                // Phonebook contacts take part only when they are not hidden from fast search and
                // their search string contains the typed text.
                var fastSearchResultsAlt = CallListManager.Instance.ContactList.OfType<PhonebookContactVM>()
                        .Select(contactListItem => new { contactListItem, itemDescription = contactListItem.GetSearchString() })
                        .Where(a => !a.contactListItem.IsHiddenFromFastSearch && a.itemDescription.Contains(searchString))
                        .Select(a => new { key = a.itemDescription, value = a.contactListItem });
                // One matching contact can produce several entries, one for each of its numbers
                // that does not belong to the user.
                foreach (var resultItem in fastSearchResultsAlt)
                {
                    //add each number as a different item,copy over the phone number to the right field
                    foreach (ContactPhoneNumber phoneNumber in resultItem.value.ContactPhoneNumbers)
                    {
                        //don't add my numbers to the fast search results list.
                        if (!CoreServicesModel.IsOneOfMyNumbers(phoneNumber.DialString))
                        {
                            // The item's dial string and the two other number types are blanked
                            // before the re-test at the search check below. The re-test then sees
                            // only this number plus the remaining fields.
                            CallListItem contactListItem = resultItem.value.ModelCopy();
                            contactListItem.DialString = string.Empty;
                            // Types other than Cell, Home and Work blank nothing.
                            switch (phoneNumber.Type)
                            {
                                case PhoneNumberType.Cell: 
                                    contactListItem.PhoneNumberSet(PhoneNumberType.Home, string.Empty);
                                    contactListItem.PhoneNumberSet(PhoneNumberType.Work, string.Empty);
                                    break;

                                case PhoneNumberType.Home:
                                    contactListItem.PhoneNumberSet(PhoneNumberType.Cell, string.Empty);
                                    contactListItem.PhoneNumberSet(PhoneNumberType.Work, string.Empty);
                                    break;

                                case PhoneNumberType.Work:
                                    contactListItem.PhoneNumberSet(PhoneNumberType.Home, string.Empty);
                                    contactListItem.PhoneNumberSet(PhoneNumberType.Cell, string.Empty);
                                    break;
                            }

                            // For example, a contact found only through digits of its work number
                            // keeps its work entry. Its cell entry fails here unless the name,
                            // company or cell number also contains the text.
                            if (TextUtilities.GetSearchString(contactListItem).Contains(searchString.ToUpper()))
                            {
                                // The same number and type under two contacts collapses into one
                                // entry, and the later one wins. Default contacts get the
                                // LastCallNone icon, and a blank name falls back to the company
                                // name.
                                fastSearchResultsDictionary[phoneNumber.DialString + phoneNumber.Type.ToString()] =
                                    new FastSearchResultItemVM()
                                    {
                                        Icon = resultItem.value.IsDefaultContact ? IconTypes.LastCallNone : GetIcon(phoneNumber.Type),
                                        DisplayName = string.IsNullOrEmpty(contactListItem.Name) ? contactListItem.CompanyName : contactListItem.Name,
                                        DialString = TextUtilities.FormatDialString(contactListItem.PhoneNumberGet(phoneNumber.Type)),
                                        Photo = resultItem.value.Photo
                                    };
                            }
                        }
                    }
                }

                fastSearchResults = fastSearchResultsDictionary.Values.ToList();
                // Local results are published before any Yelp request, so they appear without
                // waiting for the network.
                LoadFastSearchResults();

                if (EnabledUserSettingsVM.Instance.IsInternetSearchEnabled)
                {
                    // The dialog is shown only if it has not been shown yet, the nag setting is
                    // on, the mode is OnPhone and the text contains a letter. A digit-only string
                    // such as "5551234" skips it.
                    if (!hasNagShown && PropertyManager.ShowInternetSearchNag.Value && EnabledUserSettingsVM.Instance.UserInterfaceMode == InterfaceMode.OnPhone && System.Text.RegularExpressions.Regex.IsMatch(searchString, "[A-Z]"))
                    {
                        // The dialog is queued on the view thread and the method returns at once.
                        // Yelp is queried only after the dialog closes, and only if search was
                        // then allowed.
                        NavigationPresenter.BeginInvoke(
                            new Action(
                            () =>
                            {
                                InternetSearchDialogVM internetSearchDialogVM = new InternetSearchDialogVM();
                                InternetSearchDialog internetSearchDialog = new InternetSearchDialog();
                                internetSearchDialogVM.CloseRequested += internetSearchDialog.Close;
                                WindowUtils.CenterOnMainWindow(internetSearchDialog);
                                internetSearchDialog.DataContext = internetSearchDialogVM;
                                internetSearchDialog.ShowDialog();
                                // Set after ShowDialog returns, so later searches take the direct
                                // path below.
                                hasNagShown = true;
                                // If yelp is enabled, make the request.
                                if (PropertyManager.IsInternetSearchAllowed.Value)
                                {
                                    // Started here because the constructor starts the watcher only
                                    // when search was already allowed at creation.
                                    StartGeoCoordinateWatcher();
                                    isYelpSearchCurrent = true;
                                    yelpClient.Search(searchString, PropertyManager.InternetSearchZipCode.Value);
                                }
                            }));

                        return;
                    }

                    // The stored zip code is sent with every request.
                    if (PropertyManager.IsInternetSearchAllowed.Value)
                    {
                        isYelpSearchCurrent = true;
                        yelpClient.Search(searchString, PropertyManager.InternetSearchZipCode.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Called from the constructor and after the dialog allows search.
        /// </summary>
        internal void StartGeoCoordinateWatcher()
        {
            yelpClient.StartGeoCoordinateWatcher();
        }

        /// <summary>
        /// Loads tan icon for the given phone number type.
        /// </summary>
        /// <param name="phoneNumberType">The phone number type.</param>
        /// <returns>The icon for the phone number type.</returns>
        private IconTypes GetIcon(PhoneNumberType phoneNumberType)
        {
            // Any unlisted type falls back to the home icon.
            switch (phoneNumberType)
            {
                case PhoneNumberType.Cell:
                    return IconTypes.MobilePhoneNumber;

                case PhoneNumberType.Work:
                    return IconTypes.WorkPhoneNumber;

                case PhoneNumberType.Home:
                default:
                    return IconTypes.HomePhoneNumber;
            }
        }

        /// <summary>
        /// Sets the fast search items to the search results result collection on the view thread.
        /// </summary>
        private void LoadFastSearchResults()
        {
            // When called off the view thread, the method re-queues itself there and returns. The
            // real work happens on that second pass.
            if (NavigationPresenter.IsInvokeRequired)
            {
                NavigationPresenter.BeginInvoke(new Action(LoadFastSearchResults));
                return;
            }

            // Stays null until the first non-blank search, and nothing is replaced before then.
            if (fastSearchResults != null)
            {
                // A new collection is built rather than clearing the old one, which drops any Yelp
                // items added to the previous one.
                SearchResults = new ViewModelCollection<ICallableVM>(fastSearchResults);
            }
        }

        /// <summary>
        /// Handler for when the search response is received  from the yelp client.
        /// </summary>
        private void yelpClient_SearchResponseReceived(SearchResponse searchResponse)
        {
            // The client event may be raised off the view thread. UpdateYelpResults runs through
            // the presenter so that SearchResults is changed there.
            NavigationPresenter.BeginInvoke(new Action<SearchResponse>(UpdateYelpResults), searchResponse);
        }

        /// <summary>
        /// Handler for when the error response is received from the yelp client.
        /// </summary>
        private void yelpClient_ErrorResponseReceived(ErrorResponse errorResponse)
        {
            // Combines the localized prefix with the error text as the message and uses the error
            // description as the title.
            string description = Localize.GetString(LocalizationNames.YelpError);
            NavigationPresenter.ShowError(errorResponse.Error.Description, description + " " + errorResponse.Error.Text);
        }

        /// <summary>
        /// Updates the list of search results with yelp results.
        /// </summary>
        private void UpdateYelpResults(SearchResponse searchResponse)
        {
            // Drops replies when the latest UpdateSearchString call did not issue a request.
            if (!isYelpSearchCurrent)
            {
                return;
            }
            //loads current list of local results to clear out any old yelp results
            LoadFastSearchResults();
            // With no business list, only the reloaded local results remain, and HasYelpResults
            // keeps the false value set by UpdateSearchString.
            if (searchResponse.Businesses != null)
            {
                // Get all the businesses that contain valid phone numbers
                Business[] businesses = searchResponse.Businesses.Where(b => ConferenceManager.IsDialStringValid(b.Phone)).ToArray();
                // Only businesses whose phone passes the dial string check are kept and counted.
                HasYelpResults = businesses.Count() > 0;
                foreach (var business in businesses)
                {
                    // Trim('+') removes plus signs at both ends, so "+15551234567" becomes
                    // "15551234567". That raw form is used for dialing and a formatted copy for
                    // display.
                    string formattedPhoneNumber = business.Phone.Trim('+');
                    SearchResults.Add(new YelpSearchResultVM()
                    {
                        Address = FormatAddress(business),
                        BusinessName = business.Name,
                        FormattedPhoneNumber = TextUtilities.FormatDialString(formattedPhoneNumber),
                        PhoneNumber = formattedPhoneNumber,
                        ReviewCount = business.ReviewCount,
                        Url = business.Url,
                        ImageUrl = business.ImageUrl,
                        Rating = business.Rating
                    });
                }
            }
        }

        /// <summary>
        /// Formats the address by site coalescing the items in the display address array.
        /// </summary>
        private string FormatAddress(Business business)
        {
            // Joins the display address lines with spaces, so ["1 Main St", "Springfield"] gives
            // "1 Main St Springfield".
            return string.Join(" ", business.Location.DisplayAddress);
        }

        public override void Dispose()
        {
            base.Dispose();

            // Unsubscribes the same handlers the constructor attached, under the same debug-mode
            // condition.
            yelpClient.SearchResponseReceived -= yelpClient_SearchResponseReceived;
            if (PropertyManager.IsDebugMode)
            {
                yelpClient.ErrorResponseReceived -= yelpClient_ErrorResponseReceived;
            }
            yelpClient = null;
        }

        /// <summary>
        /// Counts every current item, Yelp businesses included.
        /// </summary>
        public bool HasSpeedDialResults => SearchResults.Count > 0;

    }
}
