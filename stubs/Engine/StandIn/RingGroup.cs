// Stand-in for the provider's ring-group (myPhone) service as the native engine reaches it: a group
// has its own number, toll-free number and PIN apart from its members' sign-in PINs; adding a number
// invites that number's account, which answers the invitation; a removed member is told; a group
// that customer care gives an account (accounts.txt mark "cirgroup") is announced at its sign-in.
using System;
using System.Collections.Generic;
using System.Linq;
using gardaLia.Engine;

namespace StandIn
{
    /// <summary>A myPhone group as the provider keeps it; its members are the creator's Account.RingGroup.</summary>
    public class MyPhoneGroup
    {
        public Account Creator;
        public string Number, TollFree, Pin, Name;
        public List<RingGroupInfo> Members { get { return Creator.RingGroup; } }
    }

    public static partial class Core
    {
        /// <summary>The mark of an account that customer care has given a group.</summary>
        const string GivenGroupMark = "cirgroup";
        /// <summary>The Core setting that holds an account's myPhone display mode.</summary>
        const string ModeSetting = "RingGroupMode";
        public static readonly List<MyPhoneGroup> Groups = new List<MyPhoneGroup>();
        /// <summary>Members removed from a group while signed out; told at their next sign-in.</summary>
        static readonly HashSet<Account> removedUntold = new HashSet<Account>();

        static bool Same(string x, string y) { return Host.Normal(x) == Host.Normal(y); }

        static RingGroupInfo Member(MyPhoneGroup g, Account a) { return g.Members.FirstOrDefault(m => Same(m.LocalNumber, a.Number)); }

        /// <summary>The group the account is an active member (or the creator) of.</summary>
        static MyPhoneGroup GroupOf(Account a)
        {
            lock (Groups) return a == null ? null : Groups.FirstOrDefault(g => Member(g, a)?.State == RingGroupMemberState.Active);
        }

        /// <summary>The group that has invited the account and awaits its answer.</summary>
        static MyPhoneGroup InvitingGroup(Account a)
        {
            lock (Groups) return a == null ? null : Groups.FirstOrDefault(g => Member(g, a)?.State == RingGroupMemberState.Pending);
        }

        /// <summary>The group as the user record gives it (number, toll-free number, name), or null.</summary>
        public static RingGroupInfo RingGroupRecord(Account a)
        {
            MyPhoneGroup g = GroupOf(a);
            return g == null ? null : new RingGroupInfo { LocalNumber = g.Number, TollFreeNumber = g.TollFree, Description = g.Name };
        }

        /// <summary>The first number after <paramref name="from"/> that no account or group uses; empty without one.</summary>
        static string FreeNumber(string from)
        {
            if (!long.TryParse(Host.Normal(from), out long n)) return "";
            var used = new HashSet<string>(Host.Accounts.Values.SelectMany(x => new[] { x.Number, x.TollFree })
                .Concat(Groups.SelectMany(g => new[] { g.Number, g.TollFree })).Select(Host.Normal));
            while (used.Contains((++n).ToString())) { }
            return n.ToString();
        }

        static MyPhoneGroup NewGroup(Account a, string description, string pin)
        {
            var g = new MyPhoneGroup { Creator = a, Pin = pin, Name = a.Name };
            lock (Groups)
            {
                g.Number = FreeNumber(a.Number);
                g.TollFree = FreeNumber(a.TollFree);
                Groups.Add(g);
                lock (a)
                {
                    a.RingGroup.Clear();
                    a.RingGroup.Add(new RingGroupInfo { Description = description, LocalNumber = a.Number, TollFreeNumber = a.TollFree, State = RingGroupMemberState.Active, IsTheCreator = true });
                }
            }
            return g;
        }

        static void RingGroupNotify(CCIAppNotifyEnum code, uint error, string number)
        {
            Host.Notify(code, error, number == null ? 0 : Host.Post(number));
        }

        /// <summary>The group changed: the signed-in account gets its user record and the changed list.</summary>
        static void RingGroupChanged()
        {
            Host.SendUserAccountInfo();
            RingGroupNotify(CCIAppNotifyEnum.RingGroupInfoChanged, 0, null);
        }

        /// <summary>Sets the account's display mode (Core setting RingGroupMode); a change is reported to the signed-in account.</summary>
        static void ModeSet(Account a, RingGroupDisplayMode mode)
        {
            if (a.CoreSettings.TryGetValue(ModeSetting, out string old) && Enum.TryParse(old, out RingGroupDisplayMode was) && was == mode) return;
            a.CoreSettings[ModeSetting] = ((int)mode).ToString();
            if (a != Host.Current) return;
            PropertyStore.SetInt(ModeSetting, (int)mode, (int)PropertyType.User);
            Host.Notify(CCIAppNotifyEnum.RingGroupModeChanged, 0, 0);
        }

        public static void RingGroupCreate(string alias, string pin)
        {
            Account a = A;
            if (a == null) return;
            if (GroupOf(a) != null || string.IsNullOrEmpty(pin)) { Respond(CoreResponseEnum.RingGroupCreateResult, (uint)CoreErrorEnum.ErrorCreatingGroup); return; }
            NewGroup(a, alias, pin);
            Respond(CoreResponseEnum.RingGroupCreateResult, 0u);
            RingGroupChanged();
        }

        public static List<RingGroupInfo> RingGroupItems()
        {
            MyPhoneGroup g = GroupOf(A);
            if (g == null) return new List<RingGroupInfo>();
            lock (Groups) return g.Members.Select(m => new RingGroupInfo { Description = m.Description, LocalNumber = m.LocalNumber, TollFreeNumber = m.TollFreeNumber, State = m.State, IsTheCreator = m.IsTheCreator }).ToList();
        }

        /// <summary>The creator adds an account's number: that account is invited (told at its next sign-in).</summary>
        public static void RingGroupItemAdd(string number, string description)
        {
            Account a = A, b = null;
            MyPhoneGroup g = GroupOf(a);
            bool ok = g != null && g.Creator == a && number != null && Host.Accounts.TryGetValue(number, out b) && b != a;
            lock (Groups)
            {
                ok = ok && Member(g, b) == null && GroupOf(b) == null;
                if (ok) g.Members.Add(new RingGroupInfo { Description = description, LocalNumber = b.Number, TollFreeNumber = b.TollFree, State = RingGroupMemberState.Pending });
            }
            if (!ok) { RingGroupNotify(CCIAppNotifyEnum.RingGroupItemAddError, (uint)CoreErrorEnum.PhoneNumberNotFound, null); return; }
            RingGroupNotify(CCIAppNotifyEnum.RingGroupItemAdded, 0, number);
            RingGroupNotify(CCIAppNotifyEnum.RingGroupInfoChanged, 0, null);
        }

        public static void RingGroupItemEdit(string number, string description)
        {
            MyPhoneGroup g = GroupOf(A);
            RingGroupInfo m = null;
            if (g != null) lock (Groups) m = g.Members.FirstOrDefault(x => Same(x.LocalNumber, number));
            if (m == null) { RingGroupNotify(CCIAppNotifyEnum.RingGroupItemEditError, (uint)CoreErrorEnum.PhoneNumberNotFound, null); return; }
            m.Description = description;
            RingGroupNotify(CCIAppNotifyEnum.RingGroupItemEdited, 0, number);
            RingGroupNotify(CCIAppNotifyEnum.RingGroupInfoChanged, 0, null);
        }

        /// <summary>The creator removes a member (or withdraws an invitation); a removed member is told.</summary>
        public static void RingGroupItemDelete(string number)
        {
            Account a = A;
            MyPhoneGroup g = GroupOf(a);
            RingGroupInfo m = null;
            if (g != null && g.Creator == a)
                lock (Groups)
                {
                    m = g.Members.FirstOrDefault(x => Same(x.LocalNumber, number) && !x.IsTheCreator);
                    if (m != null) g.Members.Remove(m);
                    if (m?.State == RingGroupMemberState.Active && Host.Accounts.TryGetValue(m.LocalNumber, out Account removed)) removedUntold.Add(removed);
                }
            if (m == null) { RingGroupNotify(CCIAppNotifyEnum.RingGroupItemDeleteError, (uint)CoreErrorEnum.PhoneNumberNotFound, null); return; }
            RingGroupNotify(CCIAppNotifyEnum.RingGroupItemDeleted, 0, number);
            RingGroupNotify(CCIAppNotifyEnum.RingGroupInfoChanged, 0, null);
        }

        /// <summary>Checks the number and PIN of the signed-in account's group.</summary>
        public static void RingGroupCredentialsValidate(string number, string pin)
        {
            MyPhoneGroup g = GroupOf(A);
            bool ok = g != null && Same(g.Number, number) && g.Pin == pin;
            Respond(CoreResponseEnum.RingGroupCredentialsValidateResult, ok ? 0u : (uint)CoreErrorEnum.UsernameOrPasswordInvalid);
        }

        /// <summary>Gives the signed-in account's group a new PIN; the members' sign-in PINs stay.</summary>
        public static void RingGroupCredentialsUpdate(string number, string pin)
        {
            MyPhoneGroup g = GroupOf(A);
            bool ok = g != null && Same(g.Number, number) && !string.IsNullOrEmpty(pin);
            if (ok) g.Pin = pin;
            Respond(CoreResponseEnum.RingGroupCredentialsUpdateResult, ok ? 0u : (uint)CoreErrorEnum.NotLoggedIn);
        }

        public static void RingGroupPasswordSet(string pin)
        {
            MyPhoneGroup g = GroupOf(A);
            bool ok = g != null && !string.IsNullOrEmpty(pin);
            if (ok) g.Pin = pin;
            Respond(CoreResponseEnum.RingGroupPasswordSetResult, ok ? 0u : (uint)CoreErrorEnum.InvalidPin);
        }

        public static void RingGroupInviteInfoGet()
        {
            MyPhoneGroup g = InvitingGroup(A);
            Respond(CoreResponseEnum.RingGroupInviteInfoGetResult, g == null ? null : new RingGroupInviteInfo { RingGroupName = g.Name, RingGroupLocalNumber = g.Number, RingGroupTollFreeNumber = g.TollFree });
        }

        /// <summary>The invited account accepts (it becomes an active member) or declines (it leaves the list).</summary>
        public static void RingGroupInviteAnswer(string groupNumber, bool accept)
        {
            Account a = A;
            MyPhoneGroup g = InvitingGroup(a);
            bool ok = g != null && Same(g.Number, groupNumber);
            if (ok)
                lock (Groups)
                {
                    RingGroupInfo me = Member(g, a);
                    if (accept) me.State = RingGroupMemberState.Active;
                    else g.Members.Remove(me);
                }
            Respond(accept ? CoreResponseEnum.RingGroupInviteAcceptResult : CoreResponseEnum.RingGroupInviteRejectResult, ok ? 0u : (uint)CoreErrorEnum.PhoneNumberNotFound);
            if (ok && accept) RingGroupChanged();
        }

        /// <summary>
        /// At sign-in: a group customer care has given the account is announced (and its display mode
        /// becomes ReadOnly, the group being kept by customer care), a waiting invitation is announced,
        /// and a member removed while signed out is told.
        /// </summary>
        static void RingGroupSignedIn(Account a)
        {
            if (a.Marks.Contains(GivenGroupMark) && GroupOf(a) == null && InvitingGroup(a) == null)
            {
                NewGroup(a, a.Name, a.Pin);
                Host.Notify(CCIAppNotifyEnum.StateNotifyResponse, (uint)StateNotifyResponseEnum.RingGroupCreated, Host.Post(""));
                RingGroupChanged();
                ModeSet(a, RingGroupDisplayMode.ReadOnly);
            }
            if (InvitingGroup(a) != null)
                Host.Notify(CCIAppNotifyEnum.StateNotifyResponse, (uint)StateNotifyResponseEnum.RingGroupInvite, Host.Post(""));
            bool removed;
            lock (Groups) removed = removedUntold.Remove(a);
            if (removed) Host.Notify(CCIAppNotifyEnum.RingGroupRemoved, 0, 0);
        }
    }
}
