// Stand-in for the provider's core service as the native engine reaches it: user settings, login
// check, agreements, emergency address, contact photos, remote logging and the ring group (myPhone),
// answered per account with the AppNotify CoreResponse messages the engine sends.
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

        public static uint ImageDelete() { return Respond(CoreResponseEnum.ImageDeleteResult, A != null); }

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

        // Ring group (myPhone): the members of the signed-in account's group.
        static void RingGroupNotify(CCIAppNotifyEnum code, uint error, string number)
        {
            Host.Notify(code, error, number == null ? 0 : Host.Post(number));
        }

        public static void RingGroupCreate(string alias, string pin)
        {
            Account a = A;
            if (a == null) return;
            if (a.RingGroup.Count > 0 || string.IsNullOrEmpty(pin)) { Respond(CoreResponseEnum.RingGroupCreateResult, (uint)CoreErrorEnum.ErrorCreatingGroup); return; }
            lock (a) a.RingGroup.Add(new RingGroupInfo { Description = alias, LocalNumber = a.Number, TollFreeNumber = a.TollFree, State = RingGroupMemberState.Active, IsTheCreator = true });
            a.Pin = pin;
            Respond(CoreResponseEnum.RingGroupCreateResult, 0u);
            Host.SendUserAccountInfo();
            RingGroupNotify(CCIAppNotifyEnum.RingGroupInfoChanged, 0, null);
        }

        public static List<RingGroupInfo> RingGroupItems()
        {
            Account a = A;
            if (a == null) return new List<RingGroupInfo>();
            lock (a) return a.RingGroup.Select(g => new RingGroupInfo { Description = g.Description, LocalNumber = g.LocalNumber, TollFreeNumber = g.TollFreeNumber, State = g.State, IsTheCreator = g.IsTheCreator }).ToList();
        }

        public static void RingGroupItemAdd(string number, string description)
        {
            Account a = A;
            if (a == null) return;
            bool ok;
            lock (a) ok = a.RingGroup.Count > 0 && !a.RingGroup.Any(g => Host.Normal(g.LocalNumber) == Host.Normal(number)) && Host.Accounts.ContainsKey(number ?? "");
            if (!ok) { RingGroupNotify(CCIAppNotifyEnum.RingGroupItemAddError, (uint)CoreErrorEnum.PhoneNumberNotFound, null); return; }
            lock (a) a.RingGroup.Add(new RingGroupInfo { Description = description, LocalNumber = number, TollFreeNumber = Host.Accounts[number].TollFree, State = RingGroupMemberState.Pending });
            RingGroupNotify(CCIAppNotifyEnum.RingGroupItemAdded, 0, number);
            RingGroupNotify(CCIAppNotifyEnum.RingGroupInfoChanged, 0, null);
        }

        public static void RingGroupItemEdit(string number, string description)
        {
            Account a = A;
            RingGroupInfo g = null;
            if (a != null) lock (a) g = a.RingGroup.FirstOrDefault(x => Host.Normal(x.LocalNumber) == Host.Normal(number));
            if (g == null) { RingGroupNotify(CCIAppNotifyEnum.RingGroupItemEditError, (uint)CoreErrorEnum.PhoneNumberNotFound, null); return; }
            g.Description = description;
            RingGroupNotify(CCIAppNotifyEnum.RingGroupItemEdited, 0, number);
            RingGroupNotify(CCIAppNotifyEnum.RingGroupInfoChanged, 0, null);
        }

        public static void RingGroupItemDelete(string number)
        {
            Account a = A;
            int removed = 0;
            if (a != null) lock (a) removed = a.RingGroup.RemoveAll(x => Host.Normal(x.LocalNumber) == Host.Normal(number) && !x.IsTheCreator);
            if (removed == 0) { RingGroupNotify(CCIAppNotifyEnum.RingGroupItemDeleteError, (uint)CoreErrorEnum.PhoneNumberNotFound, null); return; }
            RingGroupNotify(CCIAppNotifyEnum.RingGroupItemDeleted, 0, number);
            RingGroupNotify(CCIAppNotifyEnum.RingGroupInfoChanged, 0, null);
        }

        public static void RingGroupCredentialsValidate(string number, string pin)
        {
            Respond(CoreResponseEnum.RingGroupCredentialsValidateResult, Host.Find(number, pin) != null ? 0u : (uint)CoreErrorEnum.UsernameOrPasswordInvalid);
        }

        public static void RingGroupCredentialsUpdate(string number, string pin)
        {
            Account a = A;
            RingGroupInfo g = null;
            if (a != null) lock (a) g = a.RingGroup.FirstOrDefault(x => x.IsTheCreator);
            if (g != null && !string.IsNullOrEmpty(number) && !string.IsNullOrEmpty(pin)) { g.LocalNumber = number; a.Pin = pin; }
            Respond(CoreResponseEnum.RingGroupCredentialsUpdateResult, g != null ? 0u : (uint)CoreErrorEnum.NotLoggedIn);
        }

        public static void RingGroupPasswordSet(string pin)
        {
            Respond(CoreResponseEnum.RingGroupPasswordSetResult, PinSet(pin) ? 0u : (uint)CoreErrorEnum.InvalidPin);
        }

        /// <summary>The group of another account that lists this one as pending, if any.</summary>
        static Account Inviter()
        {
            Account a = A;
            return a == null ? null : Host.Accounts.Values.FirstOrDefault(o => o != a && o.RingGroup.Any(g => Host.Normal(g.LocalNumber) == Host.Normal(a.Number) && g.State == RingGroupMemberState.Pending));
        }

        public static void RingGroupInviteInfoGet()
        {
            Account o = Inviter();
            RingGroupInfo g = o?.RingGroup.FirstOrDefault(x => x.IsTheCreator);
            Respond(CoreResponseEnum.RingGroupInviteInfoGetResult, g == null ? null : new RingGroupInviteInfo { RingGroupName = g.Description, RingGroupLocalNumber = g.LocalNumber, RingGroupTollFreeNumber = g.TollFreeNumber });
        }

        public static void RingGroupInviteAnswer(string groupNumber, bool accept)
        {
            Account o = Inviter(), a = A;
            bool ok = o != null && o.RingGroup.Any(g => g.IsTheCreator && Host.Normal(g.LocalNumber) == Host.Normal(groupNumber));
            if (ok)
            {
                lock (o)
                {
                    RingGroupInfo me = o.RingGroup.First(g => Host.Normal(g.LocalNumber) == Host.Normal(a.Number));
                    if (accept) { me.State = RingGroupMemberState.Active; a.RingGroup.Clear(); a.RingGroup.AddRange(o.RingGroup); }
                    else o.RingGroup.Remove(me);
                }
            }
            Respond(accept ? CoreResponseEnum.RingGroupInviteAcceptResult : CoreResponseEnum.RingGroupInviteRejectResult, ok ? 0u : (uint)CoreErrorEnum.PhoneNumberNotFound);
            if (ok && accept) { Host.SendUserAccountInfo(); RingGroupNotify(CCIAppNotifyEnum.RingGroupInfoChanged, 0, null); }
        }
    }
}
