/*
 * Presents LDAP directory entries as a pageable call list, backed by a per-user file cache. Setup
 * subscribes to LDAP setting changes and builds an LdapProtocolsSearcher from the stored server
 * and credential settings. It then loads the cache, probes the domain base with a base-scope
 * search, and replays lookups queued while uninitialized. Load runs one background search per
 * call, using a filter that resumes at the last new first name; each entry becomes an LdapItem and
 * then a CallListItem passed to the base class's Update. Any setting change runs TearDown, Setup
 * and Clear in that order, which saves the cache, rebuilds the searcher and restarts paging.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Common.ViewModels;
using gardaLia.DataModels.Ldap;
using gardaLia.DataModels.Logging;
using gardaLia.Engine;
using gardaLia.Helpers;
using gardaLia.Helpers.LDAP;
using gardaLia.ViewModels.Settings;

using System.DirectoryServices.Protocols;
using gardaLia.Logic.Logging;

namespace gardaLia.ViewModels.Phonebook
{
    /// <summary>
    /// Call-list view model for LDAP contacts; overrides the base Clear, GetItem and
    /// GetItemViewModel so that list items come from directory searches and the persisted cache.
    /// </summary>
    public class LdapContactsManagerVM : BaseCallListVM
    {
        /// <summary>
        /// Load picks InvalidCredentials and CouldNotConnect by matching exact LdapException
        /// message text; every other failure becomes Generic.
        /// </summary>
        public enum LdapErrors
        {
            InvalidCredentials,
            CouldNotConnect,
            Generic
        }

        /// <summary>
        /// These three attributes are requested on every search; givenName is also the sort key and
        /// the paging key that GetFilter resumes from.
        /// </summary>
        private const string FIRST_NAME = "givenName";
        private const string LAST_NAME = "sn";
        private const string COMMON_NAME = "cn";

        /// <summary>
        /// Null until Setup builds it and again after TearDown; Load treats a null searcher as an
        /// empty directory.
        /// </summary>
        private LdapSearcher searcher;
        private SplunkLogger logger;
        /// <summary>
        /// First-name value of the last new entry from the previous page; null means the next Load
        /// fetches the first page. Clear resets it.
        /// </summary>
        private string lastResult;
        /// <summary>
        /// Keyed by entry path (PublicID) and guarded by cacheLock; null before Setup and after
        /// TearDown.
        /// </summary>
        private PersistedCache<LdapItem> cache;
        /// <summary>
        /// Pre-incremented in CreateLdapItem, so the first item gets int.MinValue + 1; Clear
        /// restarts the count.
        /// </summary>
        private int currentId = int.MinValue;
        /// <summary>
        /// Keyed by common name. It reuses the same LdapItem when an entry comes back on a later
        /// page, so its ItemID stays stable, and it tells Load which results are new.
        /// </summary>
        private Dictionary<string, LdapItem> ldapItemLookup = new Dictionary<string, LdapItem>();
        /// <summary>
        /// Distinguished names requested through GetItem before initialization. Guarded by
        /// queueLock and replayed by Setup after the probe search succeeds; duplicates are never
        /// enqueued.
        /// </summary>
        private Queue<string> pendingQueries = new Queue<string>();

        /// <summary>
        /// cacheLock is needed because Load's background task writes the cache while UI-side calls
        /// read it; queueLock orders IsInitialized changes against queueing in GetItem.
        /// </summary>
        private readonly object cacheLock = new object();
        private readonly object queueLock = new object();

        /// <summary>
        /// These read the setting on every access, so a changed field name shows up in the next
        /// filter and the next item build.
        /// </summary>
        private string homeNumberField
        {
            get
            {
                return PropertyManager.LDAPHomeNumberField.Value;
            }
        }

        private string workNumberField
        {
            get
            {
                return PropertyManager.LDAPTelephoneNumberField.Value;
            }
        }

        private string cellNumberField
        {
            get
            {
                return PropertyManager.LDAPMobileNumberField.Value;
            }
        }

        /// <summary>
        /// Raised after every Load attempt, including failures and the case with no searcher, and
        /// by Clear.
        /// </summary>
        public event Action ListUpdated;
        /// <summary>
        /// Raised for every contact view model built in GetItemViewModel, including those built
        /// when Setup replays queued lookups.
        /// </summary>
        public event Action<LdapContactVM> LdapContactReceived;

        /// <summary>
        /// Once set, by a page with no new entries or by a Load with no searcher, Load returns at
        /// once until Clear resets it.
        /// </summary>
        public bool NoMoreResults { get; private set; }
        public LdapErrors? Error { get; private set; }
        internal bool IsInitialized { get; private set; }

        public LdapContactsManagerVM()
        {
            logger = new SplunkLogger();
        }

        /// <summary>
        /// The handlers are attached before the settings check, so later setting changes still
        /// reach LdapSettingChanged even when no searcher could be built here.
        /// </summary>
        public void Setup()
        {
            if (!IsInitialized)
            {
                PropertyManager.LDAPUseWindowsIdentity.PropertyChanged += LdapSettingChanged;
                PropertyManager.LDAPUserName.PropertyChanged += LdapSettingChanged;
                PropertyManager.LDAPPassword.PropertyChanged += LdapSettingChanged;
                PropertyManager.LDAPHomeNumberField.PropertyChanged += LdapSettingChanged;
                PropertyManager.LDAPTelephoneNumberField.PropertyChanged += LdapSettingChanged;
                PropertyManager.LDAPMobileNumberField.PropertyChanged += LdapSettingChanged;
                PropertyManager.LDAPServer.PropertyChanged += LdapSettingChanged;
                PropertyManager.LDAPDomainBase.PropertyChanged += LdapSettingChanged;
                PropertyManager.LDAPServerUseSSL.PropertyChanged += LdapSettingChanged;
                PropertyManager.LDAPServerPort.PropertyChanged += LdapSettingChanged;
                PropertyManager.LDAPScope.PropertyChanged += LdapSettingChanged;
                PropertyManager.LDAPServerRequiresAuthentication.PropertyChanged += LdapSettingChanged;
                EnabledUserSettingsVM.Instance.LdapEnabledChanged += LdapSettingChanged;

                // If any listed setting is missing or LDAP is disabled, nothing is built; the
                // searcher stays null, so Load only reports NoMoreResults.
                if (PropertyManager.LDAPServer.Exists && PropertyManager.LDAPServerPort.Exists && PropertyManager.LDAPServerUseSSL.Exists && PropertyManager.LDAPDomainBase.Exists && PropertyManager.LDAPScope.Exists && PropertyManager.LDAPServerRequiresAuthentication.Exists && EnabledUserSettingsVM.Instance.IsLdapEnabled)
                {
                    try
                    {
                        // If Windows Identity or anonymous login then do not try and login with username or password

                        if (PropertyManager.LDAPUseWindowsIdentity.Value || (!PropertyManager.LDAPServerRequiresAuthentication.Value))
                        { // Anon./ Windows Auth
                            // This constructor takes no user name or password; the credentialed
                            // branch below is used only when authentication is required and
                            // Windows identity is off.
                            searcher = new LdapProtocolsSearcher(
                            PropertyManager.LDAPServer.Value,
                            PropertyManager.LDAPServerRequiresAuthentication.Value,                     
                            PropertyManager.LDAPServerPort.Value);                               
                        }
                        else if (!string.IsNullOrWhiteSpace(PropertyManager.LDAPUserName.Value) && !string.IsNullOrWhiteSpace(PropertyManager.LDAPPassword.Value))
                        {  // If Username & Password are not blank then try to authenticate using those credentials           
                            searcher = new LdapProtocolsSearcher(
                                PropertyManager.LDAPServer.Value,
                                PropertyManager.LDAPServerUseSSL.Value,
                                PropertyManager.LDAPUserName.Value,
                                PropertyManager.LDAPPassword.Value,
                                PropertyManager.LDAPServerPort.Value);
                        }
                        else return; // Nothing to do no credentials and we want to authenticate against the LDAP Server
                        // One cache file per core user id, under the roaming application-data
                        // folder.
                        string cachePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Tordelor", "LdapCache", CoreServicesModel.CoreUserID + ".cache");
                        // Created and loaded under the lock because CreateLdapItem and
                        // GetItemViewModel touch the cache from other threads.
                        lock (cacheLock)
                        {
                            cache = new PersistedCache<LdapItem>(cachePath);
                            cache.LoadFromFile();
                        }
                        // OrderBy is also read by Load to record lastResult and by GetFilter to
                        // build the resume clause, so changing it changes the paging key.
                        searcher.OrderBy = FIRST_NAME;
                        searcher.OrderThenBy = LAST_NAME;
                        // IsInitialized is set before the probe, so GetItem calls from here on
                        // search directly instead of queueing.
                        AddProperties(searcher);
                        IsInitialized = true;
                        bool result = false;
                        // A base-scope search of the domain base with a one-second timeout,
                        // disposed at once; only reaching the body matters. Any exception goes to
                        // the empty catch below, leaving result false and the queue undrained.
                        using (searcher.Search(PropertyManager.LDAPDomainBase.Value, null, LdapSearchScope.Base, TimeSpan.FromSeconds(1)))
                        {
                            result = true; // many errors are thrown for searches, but not when doing a base search
                        }
                        // Each queued name goes through GetContactVM, which raises
                        // LdapContactReceived for found entries; the queue is emptied under the
                        // same lock GetItem uses to add to it.
                        lock (queueLock)
                        {
                            if (result)
                            {
                                while (pendingQueries.Count > 0)
                                    GetContactVM(pendingQueries.Dequeue());
                            }
                        }
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Common name is always requested because CreateLdapItem and Load key entries by it;
        /// number attributes are requested only when their setting names a field.
        /// </summary>
        private void AddProperties(LdapSearcher ldapSearcher)
        {
            ldapSearcher.AddProperty(FIRST_NAME);
            ldapSearcher.AddProperty(LAST_NAME);
            ldapSearcher.AddProperty(COMMON_NAME);
            if (!string.IsNullOrWhiteSpace(PropertyManager.LDAPHomeNumberField.Value))
            {
                ldapSearcher.AddProperty(PropertyManager.LDAPHomeNumberField.Value);
            }
            if (!string.IsNullOrWhiteSpace(PropertyManager.LDAPTelephoneNumberField.Value))
            {
                ldapSearcher.AddProperty(PropertyManager.LDAPTelephoneNumberField.Value);
            }
            if (!string.IsNullOrWhiteSpace(PropertyManager.LDAPMobileNumberField.Value))
            {
                ldapSearcher.AddProperty(PropertyManager.LDAPMobileNumberField.Value);
            }
        }

        /// <summary>
        /// IsInitialized is cleared under queueLock so any GetItem call after this queues its
        /// lookup rather than searching with a searcher about to be dropped.
        /// </summary>
        public void TearDown()
        {
            lock (queueLock)
            {
                IsInitialized = false;
            }
            PropertyManager.LDAPUseWindowsIdentity.PropertyChanged -= LdapSettingChanged;
            PropertyManager.LDAPUserName.PropertyChanged -= LdapSettingChanged;
            PropertyManager.LDAPPassword.PropertyChanged -= LdapSettingChanged;
            PropertyManager.LDAPHomeNumberField.PropertyChanged -= LdapSettingChanged;
            PropertyManager.LDAPTelephoneNumberField.PropertyChanged -= LdapSettingChanged;
            PropertyManager.LDAPMobileNumberField.PropertyChanged -= LdapSettingChanged;
            PropertyManager.LDAPServer.PropertyChanged -= LdapSettingChanged;
            PropertyManager.LDAPDomainBase.PropertyChanged -= LdapSettingChanged;
            PropertyManager.LDAPServerUseSSL.PropertyChanged -= LdapSettingChanged;
            PropertyManager.LDAPServerPort.PropertyChanged -= LdapSettingChanged;
            PropertyManager.LDAPScope.PropertyChanged -= LdapSettingChanged;
            PropertyManager.LDAPServerRequiresAuthentication.PropertyChanged -= LdapSettingChanged;
            EnabledUserSettingsVM.Instance.LdapEnabledChanged -= LdapSettingChanged;
            // The cache is saved before being dropped, so entries gathered in this session are
            // there when Setup reloads the file.
            lock (cacheLock)
            {
                if (cache != null)
                {
                    cache.SaveToFile();
                    cache = null;
                }
            }
            if (searcher != null)
                searcher.TearDown();
            searcher = null;
        }

        /// <summary>
        /// Fetches one page per call on a background task and merges each usable entry into the
        /// list through the base Update; paging state lives in lastResult and NoMoreResults.
        /// </summary>
        internal void Load()
        {
            if (NoMoreResults)
                return;

            if (searcher != null)
            {
                Task.Factory.StartNew(() =>
                {
                    LdapSearchResult lastItem = null;
                    long coreId;
                    // If the core user id does not parse, coreId stays 0 in the log item.
                    long.TryParse(CoreServicesModel.CoreUserID, out coreId);
                    LdapQueryLogItem logItem = new LdapQueryLogItem { CoreId = coreId };
                    try
                    {
                        // GetFilter is evaluated here, so it uses lastResult from the previous
                        // page; the scope comes from settings.
                        using (searcher.Search(PropertyManager.LDAPDomainBase.Value, GetFilter(), PropertyManager.LDAPScope.Value))
                        {
                            foreach (LdapSearchResult searchResult in searcher.Results)
                            {
                                // lastItem only advances on entries whose common name is not
                                // already in this list. If a whole page is already listed, lastItem
                                // stays null and paging stops with NoMoreResults.
                                if (!ldapItemLookup.ContainsKey(searchResult.GetString(COMMON_NAME))) // only get new contacts
                                    lastItem = searchResult;

                                // Entries without a usable dial string still get an LdapItem and a
                                // cache entry, but CreateLdapItem returns null for them and they
                                // are not added to the list.
                                LdapItem ldapItem = CreateLdapItem(searchResult);
                                    
                                if (ldapItem != null)
                                {
                                    CallListItem callListItem = CreateCallListItem(ldapItem);
                                    Update(callListItem, callListItem.ItemId);
                                }
                            }
                            logItem.Reason = "ContactsDownloaded";
                            // Counts every result on the page, including entries already in the
                            // list.
                            logItem.NumContacts = searcher.Results.Count();
                            if (lastItem == null)
                            {
                                NoMoreResults = true;
                            }
                            else
                            {
                                // For example, if the last new entry's first name is "Maria", the
                                // next filter includes (givenName>=Maria).
                                lastResult = lastItem.GetString(searcher.OrderBy);
                            }
                        }
                    }
                    catch (DirectoryOperationException dirOpEx)
                    {
                        Error = LdapErrors.Generic;
                        // Exact message text is matched; any other wording is logged verbatim as
                        // the reason.
                        if (dirOpEx.Message == "The object does not exist.")
                        {
                            logItem.Reason = "InvalidDomainBase";
                        }
                        else
                        {
                            logItem.Reason = dirOpEx.Message;
                        }
                    }
                    catch (LdapException ldapEx)
                    {
                        if (ldapEx.Message == "The supplied credential is invalid.")
                        {
                            logItem.Reason = "AuthenticationFailed";
                            Error = LdapErrors.InvalidCredentials;
                        }
                        else if (ldapEx.Message == "The LDAP server is unavailable.")
                        {
                            logItem.Reason = ldapEx.Message;
                            Error = LdapErrors.CouldNotConnect;
                        }
                        else
                        {
                            logItem.Reason = ldapEx.Message;
                            Error = LdapErrors.Generic;
                        }
                    }
                    catch (Exception e)
                    {
                        Error = LdapErrors.Generic;
                        logItem.Reason = e.GetType().Name + ": " + e.Message;
                    }
                    finally
                    {
                        // Clear itself raises ListUpdated, so on an error the list is emptied and
                        // ListUpdated fires twice.
                        if (Error != null)
                        {
                            LdapErrors? err = Error;
                            Clear();// Clear() also clears any error contained in Error
                            Error = err; // Restore error for correct UI processing
                        }
                        if (ListUpdated != null)
                            ListUpdated();
                        // Logged at info level whether the page succeeded or failed.
                        logger.LogEvent(logItem, EventType.INF);
                    }
                });
            }
            else
            {
                // With no searcher, paging is marked finished so callers see an empty, complete
                // list.
                NoMoreResults = true;
                if (ListUpdated != null)
                    ListUpdated();
            }
        }

        /// <summary>
        /// Creates an LdapItem from the results of an LDAP query.  Any valid numbers
        /// in the home numbers, cell numbers, and work numbers are added
        /// to their respective fields of the resulting LdapItem.  If an appropriate dialing
        /// number cannot be found, then null will be returned.
        /// </summary>
        /// <param name="searchResult">The results of an LDAP query.</param>
        /// <returns>The resulting LdapItem, or null if the dial string is invalid.</returns>
        private LdapItem CreateLdapItem(LdapSearchResult searchResult)
        {
            string firstName = searchResult.GetString(FIRST_NAME);
            string lastName = searchResult.GetString(LAST_NAME);
            string homeNumber = searchResult.GetString(homeNumberField);
            string workNumber = searchResult.GetString(workNumberField);
            string cellNumber = searchResult.GetString(cellNumberField);
            string cn = searchResult.GetString(COMMON_NAME);
            string dialString = string.Empty;

            LdapItem ldapItem;
            // A repeat of a known common name keeps its ItemID and names; only the phone fields
            // that validate below are overwritten, along with the dial string and expiration.
            if (ldapItemLookup.ContainsKey(cn))
            {
                ldapItem = ldapItemLookup[cn];
            }
            else
            {
                // The entry path becomes PublicID, which serves as the cache key and as the
                // distinguished name used by GetItem.
                ldapItem = new LdapItem { ItemID = ++currentId, PublicID = searchResult.Path, FirstName = firstName, LastName = lastName, CommonName = cn };
                ldapItemLookup[cn] = ldapItem;
            }

            // Dial-string priority is home, then work, then mobile: if home fails validation but
            // work and mobile pass, the dial string is the cleaned work number.
            if (Validator.ValidatePhone(homeNumber))
            {
                homeNumber = TextUtilities.RemoveNonNumeric(homeNumber);
                ldapItem.HomeNumber = homeNumber;
                dialString = homeNumber;
            }
            if (Validator.ValidatePhone(workNumber))
            {
                workNumber = TextUtilities.RemoveNonNumeric(workNumber);
                ldapItem.WorkNumber = workNumber;
                if (string.IsNullOrWhiteSpace(dialString))
                    dialString = workNumber;
            }
            if (Validator.ValidatePhone(cellNumber))
            {
                cellNumber = TextUtilities.RemoveNonNumeric(cellNumber);
                ldapItem.MobileNumber = cellNumber;
                if (string.IsNullOrWhiteSpace(dialString))
                    dialString = cellNumber;
            }
            ldapItem.DialString = dialString;

            // For example, a 60-minute setting makes this entry expire one hour after it was read.
            ldapItem.ExpirationDate = DateTimeOffset.Now.AddMinutes(PropertyManager.LDAPCacheExpirationMinutes.Value);
            lock (cacheLock)
            {
                // Added even when no number is valid, so GetLdapItem can return entries that this
                // method returns null for.
                cache.Add(new PersistedCacheItem<LdapItem>
                {
                    Key = ldapItem.PublicID,
                    ExpirationDateTime = ldapItem.ExpirationDate,
                    Value = ldapItem
                });
            }

            // dialString is still empty when no number validated, which fails this check and
            // yields null.
            return Validator.ValidatePhone(dialString) ? ldapItem : null;
        }

        /// <summary>
        /// Builds a fresh CallListItem and fills it through the static Update below.
        /// </summary>
        private CallListItem CreateCallListItem(LdapItem ldapItem)
        {
            CallListItem callListItem = new CallListItem();
            Update(ldapItem, callListItem);

            return callListItem;
        }

        /// <summary>
        /// Restarts ids, forgets known common names and resets paging, so the next Load fetches the
        /// first page again; the persisted cache is left as it is.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            currentId = int.MinValue;
            ldapItemLookup.Clear();
            NoMoreResults = false;
            Error = null;
            lastResult = null;
            if (ListUpdated != null)
                ListUpdated();
        }

        /// <summary>
        /// Tries the cache first, then a single base-scope search with a new searcher; before
        /// initialization it queues the name and returns null. Search errors are swallowed and also
        /// return null.
        /// </summary>
        protected override CallListItem GetItem(string distinguishedName)
        {
            if (IsInitialized)
            {
                LdapItem ldapItem = GetLdapItem(distinguishedName);
                if (ldapItem != null)
                    return CreateCallListItem(ldapItem);

                try
                {
                    // Get the information about a single entry using a path.
                    LdapProtocolsSearcher singleSearcher;    
              
                        // This single-entry searcher is built the same way as the paging searcher
                        // in Setup.
                        if (PropertyManager.LDAPUseWindowsIdentity.Value || (!PropertyManager.LDAPServerRequiresAuthentication.Value))
                        singleSearcher = new LdapProtocolsSearcher(
                            PropertyManager.LDAPServer.Value,                      
                            PropertyManager.LDAPServerRequiresAuthentication.Value,                       
                            PropertyManager.LDAPServerPort.Value
                        );
                        else
                        singleSearcher = new LdapProtocolsSearcher(
                            PropertyManager.LDAPServer.Value,
                            PropertyManager.LDAPServerUseSSL.Value,
                            PropertyManager.LDAPUserName.Value,
                            PropertyManager.LDAPPassword.Value,
                            PropertyManager.LDAPServerPort.Value);
                    // This searcher gets no sort order; a base-scope search on one distinguished
                    // name returns at most that entry.
                    AddProperties(singleSearcher);
                    using (singleSearcher.Search(distinguishedName, null, LdapSearchScope.Base))
                    {
                        if (singleSearcher.Results.Count() == 1)
                        {
                            // CreateLdapItem also records the entry in ldapItemLookup and the
                            // cache, so the next GetItem for this name is served from the cache.
                            LdapItem item = CreateLdapItem(singleSearcher.Results.Single());
                            return CreateCallListItem(item);
                        }
                    }
                }
                catch { }
            }
            else
            {
                lock (queueLock)
                {
                    // cache this query so we can run it once we initialize the LDAP connection
                    if (!pendingQueries.Contains(distinguishedName))
                        pendingQueries.Enqueue(distinguishedName);
                }
            }
            return null;
        }

        /// <summary>
        /// A null item gives a null view model. Otherwise the expiration comes from the cache entry
        /// for the same PublicID, and listeners are told through LdapContactReceived.
        /// </summary>
        protected override CallListItemVM GetItemViewModel(CallListItem callListItem)
        {
            if (callListItem == null)
                return null;

            LdapContactVM ldapItem = new LdapContactVM(callListItem);
            ldapItem.DistinguishedName = callListItem.PublicId;
            ldapItem.DisplayName = callListItem.Name;
            ldapItem.ContactPhoneNumbers = new ViewModelCollection<ContactPhoneNumber>(callListItem.ContactPhoneNumbers);
            PersistedCacheItem<LdapItem> cacheItem;
            lock (cacheLock)
            {
                cacheItem = cache.GetPersistedItem(callListItem.PublicId);
            }
            if (cacheItem != null)
                ldapItem.ExpirationDate = cacheItem.ExpirationDateTime;
            if (LdapContactReceived != null)
                LdapContactReceived(ldapItem);

            return ldapItem;
        }

        private string GetFilter()
        {
            // With no prior page, the number-field clauses are OR-ed and the fourth slot is empty,
            // e.g. "(|(homePhone=*)(telephoneNumber=*)(mobile=*))". After a page, the OR is AND-ed
            // with "(givenName>=last)", so the next query resumes at the last new entry's first
            // name. The boundary entry comes back again and is matched by common name.
            return String.Format(lastResult == null ? "(|{0}{1}{2}){3}" : "(&(|{0}{1}{2}){3})",
                String.IsNullOrWhiteSpace(homeNumberField) ? string.Empty : String.Format("({0}=*)", homeNumberField),
                String.IsNullOrWhiteSpace(workNumberField) ? string.Empty : String.Format("({0}=*)", workNumberField),
                String.IsNullOrWhiteSpace(cellNumberField) ? string.Empty : String.Format("({0}=*)", cellNumberField),
                lastResult == null ? string.Empty : String.Format("({0}>={1})", searcher.OrderBy, EscapeString(lastResult)));
        }

        /// <summary>
        /// Backslash is replaced first so the backslashes added by later replacements are not
        /// escaped again; for example "a*b" becomes "a\2ab".
        /// </summary>
        private string EscapeString(string value)
        {
            value = value.Replace("\\", "\\5c");
            value = value.Replace("*", "\\2a");
            value = value.Replace("(", "\\28");
            value = value.Replace(")", "\\29");
            value = value.Replace("/", "\\2f");
            return value;
        }

        /// <summary>
        /// TearDown saves the cache and detaches handlers, Setup reattaches them and rebuilds the
        /// searcher from the new values, and Clear resets paging so the next Load uses them.
        /// </summary>
        private void LdapSettingChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) 
        {
            TearDown();
            Setup();
            Clear();
        }

        /// <summary>
        /// Adapter for LdapEnabledChanged; the bool value is ignored because Setup rereads the
        /// enabled flag.
        /// </summary>
        private void LdapSettingChanged(bool obj)
        {
            LdapSettingChanged(this, null);
        }

        /// <summary>
        /// Gets the LdapItem associated with the given distinguished name. If the LDAP server is unable
        /// to be connected to, this may return a cached response.
        /// </summary>
        /// <param name="distinguishedName">The distinguished name of the LDAP object</param>
        /// <returns>An object containing all the fields received from the LDAP server</returns>
        internal LdapItem GetLdapItem(string distinguishedName)
        {
            lock (cacheLock)
            {
                if (cache != null)
                {
                    PersistedCacheItem<LdapItem> cachedValue = cache.GetPersistedItem(distinguishedName);
                    if (cachedValue != null)
                        return cachedValue.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null whenever GetItem does, including while the lookup is only queued.
        /// </summary>
        internal LdapContactVM GetContactVM(string distinguishedName)
        {
            return GetItemViewModel(GetItem(distinguishedName)) as LdapContactVM;
        }

        /// <summary>
        /// Adds one entry per number that passes validation; the ids use the same H, W and M
        /// prefixes on PublicID that Update gives each number.
        /// </summary>
        internal void PopulatePhoneNumbers(LdapItem ldapItem, ICollection<ContactPhoneNumber> phoneNumbers)
        {
            if (Validator.ValidatePhone(ldapItem.HomeNumber))
                phoneNumbers.Add(new ContactPhoneNumber(0, "H" + ldapItem.PublicID, PhoneNumberType.Home, ldapItem.HomeNumber));
            if (Validator.ValidatePhone(ldapItem.WorkNumber))
                phoneNumbers.Add(new ContactPhoneNumber(0, "W" + ldapItem.PublicID, PhoneNumberType.Work, ldapItem.WorkNumber));
            if (Validator.ValidatePhone(ldapItem.MobileNumber))
                phoneNumbers.Add(new ContactPhoneNumber(0, "M" + ldapItem.PublicID, PhoneNumberType.Mobile, ldapItem.MobileNumber));
        }

        /// <summary>
        /// The name falls back to the common name when either part is blank, for example first name
        /// "Ana" with an empty last name. Numbers must pass ConferenceManager.PhoneNumberReformat
        /// rather than Validator, and the extension it returns is discarded.
        /// </summary>
        internal static void Update(LdapItem ldapItem, CallListItem callListItem)
        {
            callListItem.ItemId = ldapItem.ItemID;
            callListItem.PublicId = ldapItem.PublicID;
            callListItem.Type = CallListType.LDAP;
            if (String.IsNullOrWhiteSpace(ldapItem.FirstName) || String.IsNullOrWhiteSpace(ldapItem.LastName))
            {
                callListItem.Name = ldapItem.CommonName;
            }
            else
            {
                callListItem.Name = String.Format("{0} {1}", ldapItem.FirstName, ldapItem.LastName);
            }
            string homeNumber = ldapItem.HomeNumber, workNumber = ldapItem.WorkNumber, mobileNumber = ldapItem.MobileNumber;
            string dialString = null, extension = null;

            if (!string.IsNullOrWhiteSpace(homeNumber) && ConferenceManager.PhoneNumberReformat(homeNumber, out extension))
            {
                homeNumber = TextUtilities.RemoveNonNumeric(homeNumber);
                callListItem.PhoneNumberSet(PhoneNumberType.Home, homeNumber, "H" + ldapItem.PublicID);
                dialString = homeNumber;
            }
            if (!string.IsNullOrWhiteSpace(workNumber) && ConferenceManager.PhoneNumberReformat(workNumber, out extension))
            {
                workNumber = TextUtilities.RemoveNonNumeric(workNumber);
                callListItem.PhoneNumberSet(PhoneNumberType.Work, workNumber, "W" + ldapItem.PublicID);
                if (string.IsNullOrWhiteSpace(dialString))
                    dialString = workNumber;
            }
            if (!string.IsNullOrWhiteSpace(mobileNumber) && ConferenceManager.PhoneNumberReformat(mobileNumber, out extension))
            {
                mobileNumber = TextUtilities.RemoveNonNumeric(mobileNumber);
                callListItem.PhoneNumberSet(PhoneNumberType.Mobile, mobileNumber, "M" + ldapItem.PublicID);
                if (string.IsNullOrWhiteSpace(dialString))
                    dialString = mobileNumber;
            }
            // When no number passes, DialString keeps whatever value the CallListItem already had.
            if (!string.IsNullOrWhiteSpace(dialString) && ConferenceManager.PhoneNumberReformat(dialString, out extension))
                callListItem.DialString = dialString;
        }
    }
}
