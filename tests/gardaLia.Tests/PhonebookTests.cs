/*
 * Checks the phonebook's outside paths: business search over HTTP against local servers, directory
 * search against a port with no listener, account list limits, favorites on saved contacts, the
 * audio privacy button, and the persisted directory cache. Most tests go through shared engine
 * state set up by the EngineTests helpers, such as signing in or starting the engine. Tests that
 * change static settings put them back to a known value first and reset them after.
 */
using System;
using System.Linq;
using LdapException = System.DirectoryServices.Protocols.LdapException;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using gardaLia.DataModels.Ldap;
using gardaLia.Engine;
using gardaLia.Helpers;
using gardaLia.Helpers.LDAP;
using gardaLia.ViewModels;
using gardaLia.Yelp;
using gardaLia.Yelp.Models;
using Xunit;

namespace gardaLia.Tests
{
    /// <summary>
    /// Putting the class in the shared "Engine" collection makes xUnit run these tests one at a
    /// time with other classes in that collection, because they share static engine and settings
    /// state.
    /// </summary>
    [Collection("Engine")]
    public class PhonebookTests
    {
        /// <summary>
        /// Binding to port 0 lets the operating system pick an unused loopback port, and the
        /// listener is stopped before returning so the caller can bind that port itself.
        /// </summary>
        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Serves one request on 127.0.0.1 with the given status and body; returns the service
        /// address and the query the client sent.
        /// </summary>
        private static (string url, Task<string> query) Serve(int status, string body)
        {
            // HttpListener only accepts prefixes that end in "/", so the URL keeps its trailing
            // slash.
            string url = "http://127.0.0.1:" + FreePort() + "/search/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            // The task answers exactly one request and then stops the listener, so only the
            // client's first call gets this status and body.
            Task<string> query = Task.Run(() =>
            {
                HttpListenerContext context = listener.GetContext();
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = status;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
                listener.Stop();
                // Url.Query includes the leading '?', and decoding it gives the caller readable
                // text to compare against.
                return WebUtility.UrlDecode(context.Request.Url.Query);
            });
            return (url, query);
        }

        [Fact]
        public async Task BusinessSearchIsAnsweredByTheServiceTheSettingNames()
        {
            using var service = new StandIn.BusinessSearchServer(FreePort(), Path.Combine(AppContext.BaseDirectory, "businesses.txt"));
            // The client is built from the setting rather than the server address, so the test
            // proves the setting decides which service answers.
            Properties.Settings.Default.YelpClient = service.Address + "v2/search";
            YelpClient client = new YelpClient(Properties.Settings.Default.YelpClient);
            SearchResponse answer = null;
            // Each response replaces the captured one, so the second search's assertion sees only
            // its own result. The test relies on the event being raised before the awaited Search
            // completes.
            client.SearchResponseReceived += r => answer = r;

            await client.Search("pizza", "84101");
            Business business = Assert.Single(answer.Businesses);
            Assert.Equal("Pizza Place", business.Name);
            Assert.Equal("+18015550180", business.Phone);
            Assert.Equal(12, business.ReviewCount);
            Assert.Equal(new[] { "1 Main St", "Salt Lake City, UT 84101" }, business.Location.DisplayAddress);

            await client.Search("tuba repair", "84101");
            Assert.Empty(answer.Businesses);
        }

        [Fact]
        public async Task BusinessSearchRefusedByTheServiceRaisesItsError()
        {
            // A 400 status with a JSON error body is the refusal case the client must turn into an
            // error event.
            var (url, query) = Serve(400, "{\"error\":{\"id\":\"UNAVAILABLE_FOR_LOCATION\",\"text\":\"Not here\",\"description\":\"No businesses near 00000\"}}");
            YelpClient client = new YelpClient(url);
            ErrorResponse error = null;
            bool answered = false;
            client.SearchResponseReceived += r => answered = true;
            client.ErrorResponseReceived += e => error = e;

            await client.Search("pizza", "00000");
            // Awaiting the served query ensures the listener has handled the request and stopped
            // before the assertions run.
            await query;

            // A refused search must raise only the error event, never the response event.
            Assert.False(answered);
            Assert.Equal("Not here", error.Error.Text);
            Assert.Equal("No businesses near 00000", error.Error.Description);
        }

        [Fact]
        public void DirectorySearchWithNoServerFailsAsUnavailable()
        {
            EngineTests.StartEngine();
            // The port comes from FreePort, so nothing is listening on it and the connection must
            // fail. The two-second timeout keeps that failure from hanging the test.
            LdapProtocolsSearcher searcher = new LdapProtocolsSearcher("127.0.0.1", false, FreePort());
            searcher.AddProperty("givenName");

            LdapException error = Assert.Throws<LdapException>(() => searcher.Search("dc=example,dc=invalid", null, LdapSearchScope.Base, TimeSpan.FromSeconds(2)));

            Assert.Equal(81, error.ErrorCode); // LDAP_SERVER_DOWN
            Assert.Equal("The LDAP server is unavailable.", error.Message); // the text LdapContactsManagerVM reads as CouldNotConnect
            // A failed search leaves no partial results behind.
            Assert.Empty(searcher.Results);
            searcher.TearDown();
        }

        [Fact]
        public void AccountWithoutListQuotasMayAddContactsAndFavoritesUpToTheDefaults()
        {
            // New Contact (PhoneBookPanelVM.ShowAddContact) and the editor's favorite check read these two limits.
            EngineTests.SignIn("18015550102", "5678");
            Assert.NotNull(CoreServicesModel.UserAccountInfo);
            Assert.Equal(500, CoreServicesModel.ContactLimit);
            Assert.Equal(30, CoreServicesModel.FavoriteLimit);
        }

        [Fact]
        public void StarredNumberIsAFavoriteOnTheReopenedContactAndStaysOneAfterAnEdit()
        {
            EngineTests.SignIn("18015550101", "1234");
            var contact = new CallListItem { Name = "Emery", Type = CallListType.Contact };
            contact.PhoneNumberSet(PhoneNumberType.Work, "18015550180");
            // The helper subscribes to ContactItemAdd, runs the add, yields the id the event
            // reports and then unsubscribes.
            string id = EngineTests.Await<string>(h => CoreService.ContactItemAdd += h, h => CoreService.ContactItemAdd -= h, () => CoreService.AddCallListItem(contact));
            // Only the Work number was set, so the contact has exactly one number.
            ContactPhoneNumber number = CoreService.GetContact(id).ContactPhoneNumbers.Single();

            // The star (ContactPhoneNumberVM.ToggleFavorite) calls Favorites.AddFavorite; the view model itself
            // would bring in CallListManager, whose favorites list cannot run off WPF.
            Assert.Equal(id, EngineTests.Await<string>(h => CoreService.ContactItemChanged += h, h => CoreService.ContactItemChanged -= h,
                () => VideoPhoneEngine.Instance.Favorites.AddFavorite(number.PublicId, true)));
            // The contact is read back from the service so the check covers stored state, not the
            // local object.
            CallListItem reopened = CoreService.GetContact(id);
            Assert.True(reopened.ContactPhoneNumbers.Single().IsFavorite);

            reopened.Name = "Emery Sample";
            // Saving a name change must not clear the favorite. Because the number is a Work
            // number, the contact's FavoriteWork flag stays set.
            Assert.True(CoreServicesModel.SaveCallListItem(reopened, false));
            Assert.Contains(VideoPhoneEngine.Instance.Favorites.GetFavoriteList(), f => f.PhoneNumberPublicID == number.PublicId);
            Assert.True(CoreService.GetContact(id).FavoriteWork);
        }

        [Fact]
        public void AudioPrivacyButtonMutesThroughTheEngine()
        {
            EngineTests.StartEngine();
            // Privacy is forced off first so that one toggle must move it from off to on.
            ConferenceManager.AudioPrivacy = false;
            var audio = new AudioVM();

            EngineTests.Wait(h => ConferenceManager.AudioPrivacyChanged += h, h => ConferenceManager.AudioPrivacyChanged -= h,
                () => audio.TogglePrivacyCommand.Execute(null));
            Assert.True(audio.IsPrivacyOn);
            Assert.True(ConferenceManager.AudioPrivacy);
            audio.Dispose();
            // Privacy is reset so later tests in the collection start with it off.
            ConferenceManager.AudioPrivacy = false;
        }

        [Fact]
        public void DirectoryCacheKeepsLiveEntriesAcrossSessionsAndDropsExpiredOnes()
        {
            // A fresh GUID directory gives each run its own cache file.
            string path = Path.Combine(Path.GetTempPath(), "gardaLia.PhonebookTests." + Guid.NewGuid().ToString("N"), "ldap.cache");
            PersistedCache<LdapItem> cache = new PersistedCache<LdapItem>(path);
            cache.Add(new PersistedCacheItem<LdapItem> { Key = "cn=Ann", ExpirationDateTime = DateTimeOffset.Now.AddMinutes(30), Value = new LdapItem { CommonName = "Ann", WorkNumber = "8015550111" } });
            cache.Add(new PersistedCacheItem<LdapItem> { Key = "cn=Old", ExpirationDateTime = DateTimeOffset.Now.AddMinutes(-1), Value = new LdapItem { CommonName = "Old" } });
            // An entry that has already expired is not reported by Contains, even right after it
            // is added.
            Assert.False(cache.Contains("cn=Old"));
            cache.SaveToFile();

            // A new instance on the same path, loaded from disk, acts as the next session.
            PersistedCache<LdapItem> next = new PersistedCache<LdapItem>(path);
            next.LoadFromFile();

            Assert.Equal("8015550111", next.GetPersistedItem("cn=Ann").Value.WorkNumber);
            // The expired entry is not brought back from the file, and a key that was never added
            // also yields null rather than throwing.
            Assert.Null(next.GetPersistedItem("cn=Old"));
            Assert.Null(next.GetPersistedItem("cn=Nobody"));
        }
    }
}
