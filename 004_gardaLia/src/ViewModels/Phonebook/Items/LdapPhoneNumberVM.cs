/*
 * View model for directory (LDAP) phone numbers that records a telemetry event whenever the entry
 * is favorited, then adds it to favorites.
 */
using gardaLia.Engine;
using gardaLia.Managers;

namespace gardaLia.ViewModels.Phonebook.Items
{
    public class LdapPhoneNumberVM : ContactPhoneNumberVM
    {
        public LdapPhoneNumberVM(ContactPhoneNumber contactPhoneNumber, DialSource dialSource) : base(contactPhoneNumber, dialSource) { }

        /// <summary>
        /// Replaces the base favorite action without calling it, so the favorite is stored only
        /// through the PublicID call below.
        /// </summary>
        protected override void Favorite(object obj = null)
        {
            TelemetryManager.Instance.LdapUsage("Item favorited");
            VideoPhoneEngine.Instance.Favorites.AddFavorite(this.PublicID, false);
        }
    }
}
