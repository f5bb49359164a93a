using System;
using System.IO;
using System.Threading;
using gardaLia.Engine;
using StandIn;
using Xunit;

namespace gardaLia.Tests
{
    public class EngineTests
    {
        private static readonly object engineLock = new object();

        /// <summary>Starts the engine once, with its data folder in a temporary directory.</summary>
        internal static void StartEngine()
        {
            lock (engineLock)
            {
                if (ConferenceManager.Initialized)
                    return;
                PropertyStore.DataFolder = Path.Combine(Path.GetTempPath(), "gardaLia.EngineTests." + Guid.NewGuid().ToString("N"));
                ConferenceManager.Initialize(new Version(1, 0, 0));
            }
        }

        internal static T Await<T>(Action<Action<T>> subscribe, Action<Action<T>> unsubscribe, Action act)
        {
            using var got = new ManualResetEventSlim();
            T value = default(T);
            Action<T> handler = v => { value = v; got.Set(); };
            subscribe(handler);
            try
            {
                act();
                Assert.True(got.Wait(5000), "event not raised");
                return value;
            }
            finally
            {
                unsubscribe(handler);
            }
        }

        [Fact]
        public void PropertyWrittenAndFlushedIsReadBackAfterTheStoreRestarts()
        {
            StartEngine();
            PropertyManager.InternetSearchZipCode.Value = "84101";
            PropertyManager.LDAPServerPort.Value = 636;
            PropertyManager.ForceSave();

            PropertyStore.Restart();

            Assert.Equal("84101", PropertyManager.InternetSearchZipCode.Value);
            Assert.Equal(636, PropertyManager.LDAPServerPort.Value);
            Assert.True(File.Exists(Path.Combine(PropertyStore.DataFolder, "PropertyTable.txt")));
        }

        [Fact]
        public void EngineNotificationReachesItsManagedEvent()
        {
            StartEngine();
            uint digit = Await<uint>(h => ConferenceManager.DtmfReceived += h, h => ConferenceManager.DtmfReceived -= h,
                () => ConferenceManager.EnqueueAppNotifyMessage((int)CCIAppNotifyEnum.CbDtmfRecvd, 7, 0));
            Assert.Equal(7u, digit);
        }

        [Fact]
        public void SignalReachesItsHandler()
        {
            StartEngine();
            int raised = 0;
            Action handler = () => raised++;
            VideoPhoneEngine.Instance.Contacts.ContactAddError += handler;
            Host.Signals.RaiseContact(IstiContactManager.Response.eCONTACT_ADD_ERROR);
            VideoPhoneEngine.Instance.Contacts.ContactAddError -= handler;
            Host.Signals.RaiseContact(IstiContactManager.Response.eCONTACT_ADD_ERROR);
            Assert.Equal(1, raised);
        }
    }
}
