/*
 * Tests that drive the settings view models against the shared engine and check what reaches the
 * engine and CoreService. The general and network pages write engine properties only when Save is
 * called. The emergency-location page checks each field and submits an address whose provisioning
 * status comes back as an event. PIN rules are checked through the static ChangePasswordVM.Check,
 * and a real PIN change runs through ChangePinVM and waits for its Finished event. Tests that
 * change the PIN, the group or the sign-in state put things back afterwards, because every class
 * in the "Engine" collection runs against the same engine.
 */
using System;
using System.Linq;
using System.Threading;
using gardaLia.Engine;
using gardaLia.Logic;
using gardaLia.ViewModels.Settings;
using gardaLia.Views.Localization;
using StandIn;
using Xunit;

namespace gardaLia.Tests
{
    /// <summary>Settings pages and the myPhone group, driven through their view models.</summary>
    [Collection("Engine")]
    public class SettingsTests
    {
        /// <summary>
        /// Reuses whichever account is already current and logs in the fixed account only when none
        /// is. Tests that use it therefore run as whatever account an earlier test left signed in.
        /// </summary>
        private static void SignedIn()
        {
            EngineTests.StartEngine();
            if (Host.Current == null)
                CoreService.Login("18015550102", "5678");
            // Waits up to 5000 ms for LoggedIn and fails with "not signed in" if it never becomes
            // true.
            Assert.True(SpinWait.SpinUntil(() => CoreService.LoggedIn, 5000), "not signed in");
        }

        [Fact]
        public void GeneralSettingReachesTheEnginePropertyOnlyOnSave()
        {
            EngineTests.StartEngine();
            bool before = PropertyManager.MinimizeOnClose.Value;
            var vm = new GeneralSettingsVM();

            // The value is flipped from its starting value, so the test works whatever an earlier
            // test left behind.
            vm.MinimizeOnClose = !before;
            vm.SecureCall = true;
            // Before Save the engine still holds the old value, which shows that setting the view
            // model alone writes nothing.
            Assert.Equal(before, PropertyManager.MinimizeOnClose.Value);
            Assert.True(vm.Save());

            Assert.Equal(!before, PropertyManager.MinimizeOnClose.Value);
            // The view model's SecureCall bool is stored as the engine's SecureCallMode enum, with
            // true becoming Secure.
            Assert.Equal(SecureCallMode.Secure, PropertyManager.SecureCallMode.Value);
            // A new view model reads the saved value back from the engine.
            Assert.Equal(!before, new GeneralSettingsVM().MinimizeOnClose);
        }

        [Fact]
        public void NewMaximumSpeedsReachTheConferenceManager()
        {
            EngineTests.StartEngine();
            var vm = new NetworkSettingsVM();
            // Switching between two speeds guarantees a real change: 1024000 becomes 768000, and
            // any other value becomes 1024000.
            vm.SendSpeed.Value = vm.SendSpeed.Value == 1024000 ? 768000 : 1024000;
            vm.ReceiveSpeed.Value = 2048000;

            Assert.True(vm.Save());
            // Comparing tuples checks both speeds in one assertion.
            Assert.Equal((vm.SendSpeed.Value, 2048000), (ConferenceManager.MaxSendSpeed, ConferenceManager.MaxReceiveSpeed));
        }

        [Fact]
        public void EmergencyAddressIsSubmittedAndItsStatusComesBack()
        {
            SignedIn();
            var vm = new EmergencyLocationSettingsVM { UseWindowLayout = true };
            vm.Address = "100 Main St";
            vm.City = "Salt Lake City";
            vm.State = "UT";
            vm.Zip = "84101";

            // Save runs as the trigger, so the status handler is already attached before the
            // address is submitted.
            var status = EngineTests.Await<EmergencyAddressProvisionStatus>(
                h => CoreService.EmergencyAddressProvisionStatusReceived += new ProvisionStatusEvent(h),
                h => CoreService.EmergencyAddressProvisionStatusReceived -= new ProvisionStatusEvent(h),
                () => Assert.True(vm.Save()));

            Assert.Equal(EmergencyAddressProvisionStatus.Submitted, status);
            // The submitted street becomes CoreService's current emergency address.
            Assert.Equal("100 Main St", CoreService.EmergencyAddressCurrent.Address);
        }

        /// <summary>
        /// The servers changed Devon's address: the sign-in gives the Developer mode, the one mode in
        /// which VerifyChangedAddressPresenter (WPF) shows the verification, with the changed-address status.
        /// </summary>
        [Fact]
        public void AddressAccountSignsInInDeveloperModeWithItsChangedAddressStatus()
        {
            EngineTests.StartEngine();
            // Signing out first makes the following Login a fresh sign-in, so the status event
            // comes from it.
            ConferenceManager.Logout();
            var status = EngineTests.Await<EmergencyAddressProvisionStatus>(
                h => CoreService.EmergencyAddressProvisionStatusReceived += new ProvisionStatusEvent(h),
                h => CoreService.EmergencyAddressProvisionStatusReceived -= new ProvisionStatusEvent(h),
                () => CoreService.Login("18015550192", "2580"));

            Assert.Equal(EmergencyAddressProvisionStatus.ChangedAddressNotValidated, status);
            Assert.Equal(InterfaceMode.Developer, EnabledUserSettingsVM.Instance.UserInterfaceMode);
            // Signs out again so that this account does not stay current for later tests.
            ConferenceManager.Logout();
        }

        [Fact]
        public void EmergencyAddressFieldsAreRefusedByTheirRules()
        {
            EngineTests.StartEngine();
            // Each field breaks one rule: a PO box, a blank city, a state written out in full and
            // a three-digit ZIP.
            var vm = new EmergencyLocationSettingsVM { Address = "PO Box 12", City = " ", State = "Utah", Zip = "841" };

            Assert.Equal(LocalizationNames.EmergencyLocationErrorPOBox, vm.ErrorName("Address"));
            Assert.Equal(LocalizationNames.EmergencyLocationErrorCity, vm.ErrorName("City"));
            Assert.Equal(LocalizationNames.EmergencyLocationErrorState, vm.ErrorName("State"));
            Assert.Equal(LocalizationNames.EmergencyLocationErrorZip, vm.ErrorName("Zip"));
            // The ZIP+4 form passes the ZIP rule.
            vm.Zip = "84101-1234";
            Assert.Null(vm.ErrorName("Zip"));
        }

        [Fact]
        public void UntouchedLocationPageSavesWithoutSubmittingAnAddress()
        {
            EngineTests.StartEngine();
            var vm = new LocationSettingsVM();
            // Nothing is set, so there is no address to submit, and Save must still report
            // success.
            Assert.True(vm.Save());
        }

        /// <summary>
        /// The first row is valid and expects null. Each other row breaks one rule, named by its
        /// expected message. The account number is passed to Check so that the phone-number rule
        /// can be tested.
        /// </summary>
        [Theory]
        [InlineData("1234", "2580", "2580", null)]
        [InlineData("", "2580", "2580", LocalizationNames.ChangePasswordOldPasswordMissingMessage)]
        [InlineData("1234", "2580", "2581", LocalizationNames.ChangePasswordConfirmError)]
        [InlineData("1234", "25a0", "25a0", LocalizationNames.ChangePasswordSettingsCharacterError)]
        [InlineData("1234", "258", "258", LocalizationNames.ChangePasswordSettingsLengthError)]
        [InlineData("1234", "7777", "7777", LocalizationNames.ChangePasswordSettingsRepeatingError)]
        [InlineData("1234", "6543", "6543", LocalizationNames.ChangePasswordSettingsSequentialError)]
        [InlineData("1234", "5550", "5550", LocalizationNames.ChangePasswordSettingsPhoneNumberError)]
        [InlineData("2580", "2580", "2580", LocalizationNames.ChangePasswordNewPasswordMatchMessage)]
        public void NewPinRules(string oldPin, string newPin, string confirm, LocalizationNames? expected)
        {
            Assert.Equal(expected, ChangePasswordVM.Check(oldPin, newPin, confirm, "18015550102"));
        }

        private static bool ChangePin(string oldPin, string newPin)
        {
            // The new PIN is given twice as both new and confirmation, so only the old PIN can
            // make Core refuse.
            var vm = new ChangePinVM { OldPassword = oldPin, NewPassword = newPin, ConfirmPassword = newPin };
            try
            {
                // RequestChange returns null when the local checks pass; the result then comes
                // from the Finished event's bool.
                return EngineTests.Await<bool>(h => vm.Finished += h, h => vm.Finished -= h, () => Assert.Null(vm.RequestChange()));
            }
            finally
            {
                // The view model is disposed even when the wait fails.
                vm.Dispose();
            }
        }

        [Fact]
        public void PinIsChangedOnceCoreAcceptsTheOldOne()
        {
            SignedIn();
            Account me = Host.Current;
            string oldPin = me.Pin;
            try
            {
                Assert.True(ChangePin(oldPin, "2580"));
                Assert.Equal("2580", CoreService.Pin);
                // Host.Find locates the account by its new PIN, which shows the stored account
                // changed and not only the client's copy.
                Assert.NotNull(Host.Find(me.Number, "2580"));
            }
            finally
            {
                // The original PIN is put back so that later SignedIn calls and fixed logins still
                // work.
                CoreService.ChangePinInCore(oldPin);
            }
        }

        [Fact]
        public void WrongOldPinLeavesThePinAlone()
        {
            SignedIn();
            string pin = Host.Current.Pin;
            // With a wrong old PIN Finished reports false and the client's PIN stays as it was.
            Assert.False(ChangePin("0000", "2580"));
            Assert.Equal(pin, CoreService.Pin);
        }

        [Fact]
        public void ImportNeedsAPhoneNumberAndAPassword()
        {
            EngineTests.StartEngine();
            // A two-digit number fails the phone-number rule first, while the password is not
            // empty.
            var vm = new PhonebookSettingsVM { ImportPhoneNumber = "12", ImportPassword = "x" };
            Assert.Equal(LocalizationNames.ImportContactsPhoneNumberError, vm.ImportError());
            vm.ImportPhoneNumber = "801-555-0101";
            vm.ImportPassword = "";
            // Once the number is valid, an empty password is the error reported.
            Assert.Equal(LocalizationNames.ImportContactsPasswordError, vm.ImportError());
        }

        [Fact]
        public void AccountsCoreSettingArrivesInItsPropertyAtSignInAndCallHistoryIsKept()
        {
            EngineTests.StartEngine();
            ConferenceManager.Logout();
            // After signing out the property must start false, so the later change comes from the
            // sign-in itself.
            Assert.False(PropertyManager.VideoMessageEnabled.Value);

            bool enabled = EngineTests.Await<bool>(h => EnabledUserSettingsVM.Instance.VideoMessageEnabledChanged += h,
                h => EnabledUserSettingsVM.Instance.VideoMessageEnabledChanged -= h, () => CoreService.Login("18015550101", "1234"));

            Assert.True(enabled);
            // The interface mode given at sign-in still allows call history.
            Assert.True(new gardaLia.ViewModels.Phonebook.CallHistoryManagerVM().AllowedByInterfaceMode);
        }

        [Fact]
        public void MyPhoneGroupIsCreatedAndAPhoneAddedAndRemoved()
        {
            SignedIn();
            Account me = Host.Current;
            // The other phone is the first host account number that is not the current one.
            string pin = me.Pin, other = Host.Accounts.Keys.First(n => n != me.Number);
            try
            {
                EngineTests.Wait(h => CoreService.RingGroupCreated += new RingGroupCreatedEvent(h), h => CoreService.RingGroupCreated -= new RingGroupCreatedEvent(h),
                    () => CoreServicesModel.RingGroupCreate("Kitchen", pin));
                // Single also checks that creating the group gives exactly one item.
                Assert.Equal("Kitchen", CoreServicesModel.RingGroupItemsGet().Single().Description);

                string added = EngineTests.Await<string>(h => CoreService.RingGroupItemAdded += new RingGroupItemAddedEvent(h), h => CoreService.RingGroupItemAdded -= new RingGroupItemAddedEvent(h),
                    () => CoreServicesModel.RingGroupItemAdd(other, "Office"));
                Assert.Equal(other, added);
                // A newly added phone stays Pending in the list.
                Assert.Contains(CoreServicesModel.RingGroupItemsGet(), g => g.Description == "Office" && g.State == RingGroupMemberState.Pending);

                EngineTests.Await<string>(h => CoreService.RingGroupItemDeleted += new RingGroupItemDeletedEvent(h), h => CoreService.RingGroupItemDeleted -= new RingGroupItemDeletedEvent(h),
                    () => CoreServicesModel.RingGroupItemDelete(other));
                Assert.DoesNotContain(CoreServicesModel.RingGroupItemsGet(), g => g.LocalNumber == other);
            }
            finally
            {
                // The group is cleared under the account's lock, and the PIN is put back in case
                // the group steps changed it.
                lock (me) me.RingGroup.Clear();
                me.Pin = pin;
                CoreService.GetUserAccountInfo();
                // Account info is requested again, and the test waits up to 5 s until the client
                // no longer reports a myPhone group.
                Assert.True(SpinWait.SpinUntil(() => !CoreServicesModel.IsUserAccountInMyPhoneGroup(), 5000));
            }
        }
    }
}
