using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using gardaLia.Engine;
using gardaLia.Managers;
using Xunit;

namespace gardaLia.Tests
{
    [Collection("Engine")]
    public class PhotoTests
    {
        private const string Alex = "18015550101", AlexPin = "1234", Blair = "18015550102", BlairPin = "5678";

        /// <summary>
        /// Alex's profile photo goes up as ContactPhotoManager.UploadProfilePhoto sends it once it is a
        /// JPEG (its upload handler posting to the address the core gives). In Blair's account, the
        /// contact with Alex's number is then given that photo's id and address.
        /// </summary>
        [Fact]
        public void ProfilePhotoUploadedByOneAccountIsWhatItsNumberShowsInAnother()
        {
            EngineTests.StartEngine();
            // The manager's ring-group handler (async void) reaches WPF, absent here: later tests' groups would end the run.
            CoreService.RingGroupMembersChanged -= (RingGroupMembersChangedEvent)Delegate.CreateDelegate(typeof(RingGroupMembersChangedEvent), ContactPhotoManager.Instance, "CoreService_RingGroupMembersChanged");
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            PropertyManager.SetPropertyValue("ImageServerPort", ((IPEndPoint)probe.LocalEndpoint).Port);
            probe.Stop();
            EngineTests.SignIn(Alex, AlexPin);
            byte[] jpeg = { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 0xFF, 0xD9 };
            ImageUpload onUpload = null;
            string[] upload = EngineTests.Await<string[]>(h => CoreService.ImageURLUploadGet += onUpload = (id, imageId, url1, url2) => h(new[] { imageId, url1, url2 }),
                h => CoreService.ImageURLUploadGet -= onUpload, () => CoreService.ImageUploadURLGet(out _));
            MethodInfo uploadWithURI = typeof(ContactPhotoManager).GetMethod("UploadWithURI", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.True((bool)uploadWithURI.Invoke(ContactPhotoManager.Instance, new object[] { jpeg, upload[1], upload[0] }));
            UserAccountInfo me = EngineTests.Await<UserAccountInfo>(h => CoreService.UserAccountInfoReceived += h.Invoke, h => CoreService.UserAccountInfoReceived -= h.Invoke, CoreService.GetUserAccountInfo);
            Assert.Equal(upload[0], me.ImageID);   // what RestoreProfilePhoto then fetches as the profile photo

            EngineTests.SignIn(Blair, BlairPin);
            var added = new CallListItem { Name = "Alex", Type = CallListType.Contact };
            added.PhoneNumberSet(PhoneNumberType.Home, Alex);
            CallListItem contact = CoreService.GetContact(EngineTests.Await<string>(h => CoreService.ContactItemAdd += h, h => CoreService.ContactItemAdd -= h, () => CoreService.AddCallListItem(added)));
            string address = null;
            ImageDownload onDownload = (id, imageId, phone, date, url1, url2) => { if (phone == Alex) address = url1; };
            CoreService.ImageURLDownloadGet += onDownload;
            try
            {
                ContactPhotoManager.Instance.UpdateImageID(contact);   // as the contact list does for each contact
                Assert.True(SpinWait.SpinUntil(() => contact.ImageId == upload[0], 5000));
            }
            finally { CoreService.ImageURLDownloadGet -= onDownload; }
            using var client = new HttpClient();
            Assert.Equal(jpeg, client.GetByteArrayAsync(address).Result);
        }
    }
}
