// Stand-in for the provider's core service as the native engine reaches it: user settings, login
// check, agreements, emergency address, contact photos and remote logging (the ring group, myPhone, is
// in RingGroup.cs), answered per account with the AppNotify CoreResponse messages the engine sends.
using System;
using System.Collections.Generic;
using System.Linq;
using gardaLia.Engine;

namespace StandIn
{
    public static partial class Core
    {
        static uint nextRequest = 1;
        public static readonly List<string> RemoteLog = new List<string>();
        static Account A { get { return Host.Current; } }

        static uint Respond(CoreResponseEnum response, object result)
        {
            uint id;
            lock (RemoteLog) id = nextRequest++;
            Host.Notify(CCIAppNotifyEnum.CoreResponse, (uint)response, Host.Post(new object[] { id, result }));
            return id;
        }

        public static void UserSettingsGet()
        {
            Account a = A;
            if (a == null) return;
            Respond(CoreResponseEnum.UserSettingsGetResult, Host.UserSettingsOf(a));
            lock (a) Respond(CoreResponseEnum.PhoneSettingsGetResult, new Dictionary<string, string>(a.PhoneSettings));
        }

        public static void LoginCheck(string number, string pin) { Respond(CoreResponseEnum.UserLoginCheckResult, Host.Find(number, pin) != null); }

        public static bool PinSet(string pin)
        {
            Account a = A;
            if (a == null || string.IsNullOrEmpty(pin)) return false;
            a.Pin = pin;
            Host.KeepSignIn(a.Number, pin);
            return true;
        }

        public static void AgreementStatusGet()
        {
            Account a = A;
            if (a == null) return;
            lock (a) Respond(CoreResponseEnum.AgreementStatusGetResult, a.Agreements.Select(x => new AgreementInfo { AgreementPublicId = x.AgreementPublicId, AgreementType = x.AgreementType, AgreementContent = x.AgreementContent, Status = x.Status }).ToList());
        }

        public static void AgreementStatusSet(string publicId, bool accepted)
        {
            Account a = A;
            AgreementInfo found = null;
            if (a != null) lock (a) found = a.Agreements.FirstOrDefault(x => x.AgreementPublicId == publicId);
            if (found != null) found.Status = accepted ? AgreementStatus.Accepted : AgreementStatus.Rejected;
            Respond(CoreResponseEnum.AgreementStatusSetResult, found != null);
        }

        public static void EmergencyAddressProvision(EmergencyAddress address)
        {
            Account a = A;
            if (a == null || address == null) return;
            a.Address = new EmergencyAddress { Address = address.Address, Address2 = address.Address2, City = address.City, State = address.State, Zip = address.Zip };
            a.AddressStatus = EmergencyAddressProvisionStatus.Submitted;
            Host.Notify(CCIAppNotifyEnum.StateNotifyResponse, (uint)StateNotifyResponseEnum.EmergencyProvisionStatusChange, Host.Post(""));
        }

        public static void EmergencyAddressUpdateAccept(bool accept)
        {
            Account a = A;
            if (a != null && a.Address != null) a.AddressStatus = accept ? EmergencyAddressProvisionStatus.Submitted : EmergencyAddressProvisionStatus.NotSubmitted;
        }

        /// <summary>The version of the core service played here: 4, whose image service finds a photo by phone number.</summary>
        public static readonly Version ServiceVersion = new Version(4, 0);

        /// <summary>
        /// An image asked for by its image id or by a phone number is answered with its image id, the
        /// number, its date and its address on the image server (Images.cs); with no photo kept, only
        /// what was asked comes back.
        /// </summary>
        public static uint ImageDownloadUrl(string key)
        {
            Images.Photo p = Images.Find(key);
            bool byId = Guid.TryParse(key, out _);
            return Respond(CoreResponseEnum.ImageDownloadURLGet, p == null ? new[] { byId ? key : "", byId ? "" : key, "", "", "" }
                : new[] { p.Id, byId ? p.Number : key, p.Date.ToString("o"), p.Address, "" });
        }

        /// <summary>An upload is answered with a new image id and the address to post the signed-in account's photo to.</summary>
        public static uint ImageUploadUrl()
        {
            Account a = A;
            string id = Guid.NewGuid().ToString();
            return Respond(CoreResponseEnum.ImageUploadURLGet, a == null ? new[] { "", "", "" } : new[] { id, Images.Address(a.Number, id), "" });
        }

        /// <summary>The signed-in account's photo is taken off the image server.</summary>
        public static uint ImageDelete()
        {
            Account a = A;
            if (a != null) Images.Delete(a.Number);
            return Respond(CoreResponseEnum.ImageDeleteResult, a != null);
        }

        public static void Log(string text) { lock (RemoteLog) RemoteLog.Add(text); }

        /// <summary>The newest installer in the data folder's Updates directory (named by its version) is the downloaded update.</summary>
        public static void UpdateVersionCheck()
        {
            string folder = System.IO.Path.Combine(PropertyStore.DataFolder, "Updates");
            if (!System.IO.Directory.Exists(folder)) return;
            var newest = System.IO.Directory.GetFiles(folder)
                .Select(f => new { File = f, Version = Version.TryParse(System.IO.Path.GetFileNameWithoutExtension(f), out Version v) ? v : null })
                .Where(x => x.Version != null).OrderByDescending(x => x.Version).FirstOrDefault();
            if (newest != null)
                Respond(CoreResponseEnum.UpdateVersionCheckResult, new ApplicationUpdate { Version = newest.Version, DownloadPath = newest.File });
        }
    }
}
