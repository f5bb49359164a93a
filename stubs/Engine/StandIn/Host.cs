// Stand-in for the native videophone engine host (IstiVideophoneEngine and the core service it talks
// to): creation and the AppNotify callback, the accounts it accepts (accounts.txt, shipped with it),
// sign-in, and the per-account state (settings, lists, messages) kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using gardaLia.Engine;

namespace StandIn
{
    public partial class Account
    {
        public string Number, Pin, Name, TollFree, Email;
        /// <summary>The Core settings the provider keeps for the account (accounts.txt, column 7).</summary>
        public readonly Dictionary<string, string> CoreSettings = new Dictionary<string, string>();
        /// <summary>Server-side state that is no setting (accounts.txt, column 8), such as "mustcallcir".</summary>
        public readonly HashSet<string> Marks = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        public readonly Dictionary<string, string> UserSettings = new Dictionary<string, string>();
        public readonly Dictionary<string, string> PhoneSettings = new Dictionary<string, string>();
        public readonly List<CallListItem> Contacts = new List<CallListItem>();
        public readonly List<CallListItem> Blocked = new List<CallListItem>();
        public readonly List<CallListItem> History = new List<CallListItem>();
        /// <summary>Favorites by the public id of the contact number, with their positions.</summary>
        public readonly List<SimFavorite> FavoriteList = new List<SimFavorite>();
        public readonly List<RingGroupInfo> RingGroup = new List<RingGroupInfo>();
        public readonly List<AgreementInfo> Agreements = new List<AgreementInfo>();
        public readonly List<Message> Messages = new List<Message>();
        public EmergencyAddress Address;
        public EmergencyAddressProvisionStatus AddressStatus = EmergencyAddressProvisionStatus.NotSubmitted;
        public SignMailPreferences GreetingPreferences;
        public int NextId = 1;
    }

    public static unsafe partial class Host
    {
        static readonly object sync = new object();
        static Dictionary<string, Account> accounts;
        static VideoPhoneEngine.EngineCallBackDelegate callback;
        static IstiVideophoneEngine* engine;
        static WillowPM.PropertyManager* propertyManager;

        /// <summary>The signed-in account, or null.</summary>
        public static Account Current { get; private set; }
        public static readonly MediaState Media = new MediaState();
        public static bool NetworkUp = true;

        public static Dictionary<string, Account> Accounts
        {
            get
            {
                lock (sync)
                {
                    if (accounts != null) return accounts;
                    accounts = new Dictionary<string, Account>(new NumberComparer());
                    using (Stream s = typeof(Host).Assembly.GetManifestResourceStream("StandIn.accounts.txt"))
                    using (var r = new StreamReader(s))
                        for (string line; (line = r.ReadLine()) != null;)
                        {
                            string[] f = line.Split('\t');
                            if (line.StartsWith("#") || f.Length < 2) continue;
                            Account a = accounts[f[0]] = new Account { Number = f[0], Pin = f[1], Name = f.ElementAtOrDefault(2) ?? "", TollFree = f.ElementAtOrDefault(3) ?? "", Email = f.ElementAtOrDefault(4) ?? "" };
                            foreach (string agreement in (f.ElementAtOrDefault(5) ?? "").Split(';').Where(x => x.Contains("=")))
                                a.Agreements.Add(new AgreementInfo { AgreementPublicId = agreement.Split('=')[0], AgreementType = agreement.Split('=')[0], AgreementContent = agreement.Substring(agreement.IndexOf('=') + 1) });
                            foreach (string setting in (f.ElementAtOrDefault(6) ?? "").Split(';').Where(x => x.Contains("=")))
                                a.CoreSettings[setting.Substring(0, setting.IndexOf('='))] = setting.Substring(setting.IndexOf('=') + 1);
                            foreach (string mark in (f.ElementAtOrDefault(7) ?? "").Split(';').Where(x => x.Trim().Length > 0))
                                a.Marks.Add(mark.Trim());
                        }
                    return accounts;
                }
            }
        }

        public static WillowPM.PropertyManager* PropertyManagerInstance()
        {
            if (propertyManager == null) propertyManager = Handles.New<WillowPM.PropertyManager>(typeof(PropertyStore));
            return propertyManager;
        }

        /// <summary>Creates the engine; it reports to <paramref name="appNotify"/>.</summary>
        public static IstiVideophoneEngine* Create(VideoPhoneEngine.EngineCallBackDelegate appNotify)
        {
            callback = appNotify;
            engine = Handles.New<IstiVideophoneEngine>(new EngineSignals());
            return engine;
        }

        public static void Destroy(IstiVideophoneEngine* p)
        {
            if (p == null) return;
            foreach (SimCall c in SimCall.Active()) c.End(CallResult.LocalHangup, false);
            Handles.Free(p->_h);
            if (p == engine) { engine = null; callback = null; }
        }

        public static EngineSignals Signals { get { return engine == null ? null : Handles.Get<EngineSignals>(engine->_h); } }

        /// <summary>Sends an AppNotify message to the application.</summary>
        public static void Notify(CCIAppNotifyEnum code, uint eventParam, uint pParam)
        {
            callback?.Invoke((int)code, eventParam, pParam);
        }

        /// <summary>Hands a result object to AppNotify as a 32-bit handle; the receiver takes it back with Take.</summary>
        public static uint Post(object result) { return Handles.Of(Handles.New<int>(result)); }
        public static T Take<T>(uint h) where T : class { T o = Handles.Get<T>((int)h); Handles.Free((int)h); return o; }

        public static void PropertySent(string name, string value, int type)
        {
            Account a = Current;
            if (a == null) return;
            lock (a) (type == (int)PropertyType.User ? a.UserSettings : a.PhoneSettings)[name] = value;
        }

        /// <summary>A number in its 11-digit form: a 10-digit number is given its leading 1.</summary>
        public static string Normal(string number)
        {
            return number != null && number.Length == 10 && number.All(char.IsDigit) ? "1" + number : number;
        }

        /// <summary>Matches a number in its 10- and 11-digit forms.</summary>
        class NumberComparer : IEqualityComparer<string>
        {
            public bool Equals(string x, string y) { return Normal(x) == Normal(y); }
            public int GetHashCode(string s) { return (Normal(s) ?? "").GetHashCode(); }
        }

        public static Account Find(string number, string pin)
        {
            return number != null && Accounts.TryGetValue(number, out Account a) && a.Pin == pin ? a : null;
        }

        /// <summary>Authenticates; the result goes out on the client-authenticate signal ("0" or the error code).</summary>
        public static void Login(string number, string pin)
        {
            if (SharedLogin(number, pin)) return;
            Account a = Find(number, pin);
            Current = a;
            if (a != null) SigningIn(a, number, pin);
            int status = a != null ? (int)CoreErrorEnum.NoErrorCore
                : number != null && Accounts.ContainsKey(number) ? (int)CoreErrorEnum.InvalidPin : (int)CoreErrorEnum.UsernameOrPasswordInvalid;
            if (a != null) SendUserSettings(a);
            Signals?.RaiseString(Signals.ClientAuthenticate, status.ToString());
            if (a != null) Notify(CCIAppNotifyEnum.RingGroupModeChanged, 0, 0);
            if (a != null) Messages.ListChanged("");
            if (a != null) Core.SignedIn(a);
        }

        /// <summary>
        /// The user settings the core keeps for the account: its Core settings (accounts.txt), then what
        /// the program has sent since, for those and its own user settings.
        /// </summary>
        public static Dictionary<string, string> UserSettingsOf(Account a)
        {
            lock (a)
            {
                var settings = new Dictionary<string, string>(a.CoreSettings);
                foreach (KeyValuePair<string, string> s in a.PhoneSettings.Where(s => a.CoreSettings.ContainsKey(s.Key)).Concat(a.UserSettings))
                    settings[s.Key] = s.Value;
                return settings;
            }
        }

        /// <summary>
        /// Hands the account's user settings over as the engine does with what the core sends: each is
        /// written into the property store as a user setting (dropped again at sign-out), and the
        /// PropertyManager properties of its name raise their change when the stored value changed.
        /// </summary>
        static void SendUserSettings(Account a)
        {
            var properties = typeof(PropertyManager).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                .Select(f => f.GetValue(null) as CoreProperty).Where(p => p != null).ToList();
            MethodInfo raise = typeof(CoreProperty).GetMethod("raiseLocalPropertyChanged", BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (KeyValuePair<string, string> s in UserSettingsOf(a))
            {
                List<CoreProperty> named = properties.Where(p => p.Name == s.Key).ToList();
                bool wide = named.Any(p => p is DateTimeProperty);
                long number = 0;
                bool text = named.Any(p => p is StringProperty) || !long.TryParse(s.Value, out number) || !wide && number != (int)number;
                string before = text ? PropertyStore.GetString(s.Key, null, out bool existed)
                    : wide ? PropertyStore.GetInt64(s.Key, 0, out existed).ToString() : PropertyStore.GetInt(s.Key, 0, out existed).ToString();
                if (text) PropertyStore.SetString(s.Key, s.Value, (int)PropertyType.User, (int)PropertyManager.EStorageLocation.User);
                else if (wide) PropertyStore.SetInt64(s.Key, number, (int)PropertyType.User, (int)PropertyManager.EStorageLocation.User);
                else PropertyStore.SetInt(s.Key, (int)number, (int)PropertyType.User, (int)PropertyManager.EStorageLocation.User);
                if (!existed || before != (text ? s.Value : number.ToString()))
                    foreach (CoreProperty p in named) raise.Invoke(p, null);
            }
        }

        public static void Logout()
        {
            foreach (SimCall c in SimCall.Active()) c.End(CallResult.LocalHangup, false);
            Current = null;
        }

        /// <summary>Writes the signed-in account into a native user record and raises the user-account signal.</summary>
        public static void SendUserAccountInfo()
        {
            Account a = Current;
            if (a == null || Signals == null) return;
            var info = (byte*)System.Runtime.InteropServices.NativeMemory.AllocZeroed(760);
            Strings.Write(info, a.Name);
            Strings.Write(info + 48, a.TollFree);
            Strings.Write(info + 72, a.Number);
            Strings.Write(info + 152, a.Number);
            Strings.Write(info + 296, a.Email);
            RingGroupInfo group = Core.RingGroupRecord(a);
            if (group != null) { Strings.Write(info + 584, group.LocalNumber); Strings.Write(info + 640, group.TollFreeNumber); Strings.Write(info + 664, group.Description); }
            Strings.Write(info + 392, Core.MustCallCIR(a));
            WriteSignInFields(a, info);
            Images.Photo photo = Images.Find(a.Number);
            if (photo != null) { Strings.Write(info + 688, photo.Id); Strings.Write(info + 712, photo.Date.ToString("o")); }
            IstiUser* user = Handles.New<IstiUser>((IntPtr)info);
            Signals.RaisePointer(Signals.UserAccountInfo, user);
            Strings.Release(info + 392);
            Handles.Free(user->_h);
            foreach (int offset in new[] { 0, 48, 72, 152, 296, 368, 584, 640, 664 }) Strings.Release(info + offset);
            ReleaseSignInFields(info);
            Strings.Release(info + 688); Strings.Release(info + 712);
            System.Runtime.InteropServices.NativeMemory.Free(info);
        }

        public static void SendEmergencyAddress()
        {
            Account a = Current;
            if (a == null || Signals == null) return;
            EmergencyAddress e = a.Address ?? new EmergencyAddress();
            var address = (vpe.Address*)System.Runtime.InteropServices.NativeMemory.AllocZeroed(120);
            Strings.Write(&address->Address1, e.Address); Strings.Write(&address->Address2, e.Address2);
            Strings.Write(&address->City, e.City); Strings.Write(&address->State, e.State); Strings.Write(&address->Zip, e.Zip);
            IstiEmergencyAddress* p = Handles.New<IstiEmergencyAddress>((IntPtr)address);
            Signals.RaisePointer(Signals.EmergencyAddress, p);
            Handles.Free(p->_h);
            for (int i = 0; i < 5; i++) Strings.Release((std.fq*)address + i);
            System.Runtime.InteropServices.NativeMemory.Free(address);
            Signals.RaiseString(Signals.EmergencyAddressStatus, ((int)a.AddressStatus).ToString());
        }
    }

    /// <summary>The signals of the engine object that CoreService and the managers connect to.</summary>
    public unsafe partial class EngineSignals
    {
        public readonly CstiSignal* ClientAuthenticate = StandIn.Signals.New(), UserAccountInfo = StandIn.Signals.New(),
            EmergencyAddress = StandIn.Signals.New(), EmergencyAddressStatus = StandIn.Signals.New(),
            ContactError = StandIn.Signals.New(), BlockListError = StandIn.Signals.New(),
            NewVideoCenterMessages = StandIn.Signals.New(), LastViewedVideoCenter = StandIn.Signals.New(),
            SharedContact = StandIn.Signals.New(), ServiceOutage = StandIn.Signals.New(), ExternalCameraUse = StandIn.Signals.New();

        public void RaiseString(CstiSignal* signal, string text)
        {
            var s = Strings.New<std.istring>(text);
            StandIn.Signals.Raise(signal, fn => ((delegate* unmanaged<std.istring*, void>)fn)(s));
            Strings.Free(s);
        }
        public void RaisePointer(CstiSignal* signal, void* p) { StandIn.Signals.Raise(signal, fn => ((delegate* unmanaged<void*, void>)fn)(p)); }
    }

    /// <summary>What the media side was told: test codecs, recording, frames and audio packets.</summary>
    public class MediaState
    {
        public EstiVideoCodec SendCodec, ReceiveCodec;
        public bool Recording;
        public int FramesSent, AudioPackets;
        public bool AudioPrivacy, VideoPrivacy;
        public void FrameSent(IntPtr frame, int width, int height) { if (frame != IntPtr.Zero && width > 0 && height > 0) FramesSent++; }
    }
}

public partial struct IstiUser
{
    public unsafe CstiUserAccountInfo* AccountInfoGet() { return StandIn.Handles.Get<object>(_h) is System.IntPtr p ? (CstiUserAccountInfo*)p : null; }
}
public partial struct IstiEmergencyAddress
{
    public unsafe vpe.Address* AddressGet() { return StandIn.Handles.Get<object>(_h) is System.IntPtr p ? (vpe.Address*)p : null; }
}
public partial struct IstiVideophoneEngine
{
    public unsafe CstiSignal* ClientAuthenticateSignalGet() { return StandIn.Host.Signals.ClientAuthenticate; }
    public unsafe CstiSignal* UserAccountInfoReceivedSignalGet() { return StandIn.Host.Signals.UserAccountInfo; }
    public unsafe CstiSignal* EmergencyAddressReceivedSignalGet() { return StandIn.Host.Signals.EmergencyAddress; }
    public unsafe CstiSignal* EmergencyAddressStatusReceivedSignalGet() { return StandIn.Host.Signals.EmergencyAddressStatus; }
}
