using gardaLia.ViewModels.Phonebook;

namespace gardaLia.Managers
{
    /// <summary>
    /// Holds the one instance of each call list the program keeps (contacts, history, blocked,
    /// favorites, corporate directory, SignMail).
    /// </summary>
    public class CallListManager
    {
        private static CallListManager _instance;
        private static readonly object sync = new object();

        public static CallListManager Instance
        {
            get
            {
                lock (sync)
                    return _instance ??= new CallListManager();
            }
        }

        private CallListManager()
        {
            // Instance is set before the lists are built, since their constructors read it.
            _instance = this;
            ContactList = new ContactListManagerVM();
            CallHistory = new CallHistoryManagerVM();
            BlockedCallers = new BlockedCallersManagerVM();
            LdapContacts = new LdapContactsManagerVM();
            FavoriteContacts = new FavoriteContactsManagerVM();
            SignMailMessageList = new SignMailMessageListManagerVM();
        }

        public ContactListManagerVM ContactList { get; private set; }
        public CallHistoryManagerVM CallHistory { get; private set; }
        public BlockedCallersManagerVM BlockedCallers { get; private set; }
        public LdapContactsManagerVM LdapContacts { get; private set; }
        public FavoriteContactsManagerVM FavoriteContacts { get; private set; }
        public SignMailMessageListManagerVM SignMailMessageList { get; private set; }

        /// <summary>Refreshes every list's items that show this dial string.</summary>
        public static void Update(string dialString)
        {
            Instance.ContactList.Update(dialString);
            UpdateAllButContacts(dialString);
        }

        /// <summary>As Update, but leaves the contact list alone (it is the one that changed).</summary>
        public static void UpdateAllButContacts(string dialString)
        {
            Instance.CallHistory.Update(dialString);
            Instance.BlockedCallers.Update(dialString);
            Instance.LdapContacts.Update(dialString);
            Instance.SignMailMessageList.Update(dialString);
        }
    }
}
