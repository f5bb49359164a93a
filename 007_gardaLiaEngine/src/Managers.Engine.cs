/*
 * VideoPhoneEngine.Create makes the native engine and then builds each manager over the native
 * object the engine hands out. The other partial classes read account state through CoreService
 * and PropertyManager. NetworkUtility reports a local address as the public IP. StateNotifyService
 * turns core notifications into events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using StandIn;

namespace gardaLia.Engine
{
    // Construction of the managers over their native objects, and the list operations they offer.
    public partial class VideoPhoneEngine
    {
        /// <summary>
        /// Set only through the BlockCallerID setter. It stays false until the setter first runs.
        /// </summary>
        private bool _blockCallerID;

        /// <summary>Creates the native engine reporting to <paramref name="callback"/> and the managers over it.</summary>
        internal unsafe void Create(EngineCallBackDelegate callback)
        {
            // m_pVPE must be assigned before the managers are built, because each manager takes
            // its native object from it. Contacts and Favorites share the same native contact
            // manager.
            m_pVPE = Host.Create(callback);
            Contacts = new ContactManager(m_pVPE->ContactManagerGet());
            Favorites = new FavoritesManager(m_pVPE->ContactManagerGet());
            CallHistory = new CallHistoryManager(m_pVPE->CallHistoryManagerGet());
            BlockList = new BlockListManager(m_pVPE->BlockListManagerGet());
            Messages = new MessageManager(m_pVPE->MessageManagerGet());
        }

        /// <summary>Whether outgoing calls hide this endpoint's caller ID.</summary>
        public bool BlockCallerID
        {
            // True if the setter last wrote true, or if IsBlockCallerIDEnabled and BlockCallerID
            // are both true. For example, with no set yet, and with enabled true and BlockCallerID
            // true, this gives true. After a set to false, this gives false, because the setter
            // also writes false to BlockCallerID.
            get { return _blockCallerID || (PropertyManager.IsBlockCallerIDEnabled.Value && PropertyManager.BlockCallerID.Value); }
            set
            {
                _blockCallerID = value;
                // The value is also written to the property, so the getter's property half agrees
                // with the field.
                PropertyManager.BlockCallerID.Value = value;
            }
        }
    }

    public partial class ContactManager
    {
        internal unsafe ContactManager(IstiContactManager* pContactManager)
        {
            m_pContactManager = pContactManager;
            m_errorCallback = new ContactErrorSignalHandler(ContactErrorCallback, pContactManager->ErrorSignalGet());
        }

        public bool CompanyNameEnabled()
        {
            return PropertyManager.GetPropertyBool("ContactCompanyNameEnabled", true);
        }

        public void DeleteAllContacts()
        {
            Lists.Clear(CallListType.Contact);
        }

        /// <summary>Whether a contact has this dial string among its numbers.</summary>
        public bool IsContact(string dialString)
        {
            // Gives false when there are no contacts.
            return Lists.Get(CallListType.Contact).Any(c => c.ContainsDialString(dialString));
        }
    }

    public partial class BlockListManager
    {
        internal unsafe BlockListManager(IstiBlockListManager* pBlockListManager)
        {
            m_blockListManager = pBlockListManager;
            m_errorCallback = new BlockListErrorSignalHandler(ErrorCallback, pBlockListManager->ErrorSignalGet());
        }
    }

    public partial class CallHistoryManager
    {
        /// <summary>The signed-in account's call history of one kind (Recent gives all of them).</summary>
        public CallList GetCallList(CallListType type)
        {
            // Sorted newest first by CallTime into a new list, so callers can change the list
            // without affecting the source.
            return new CallList { Type = type, Items = Lists.Get(type).OrderByDescending(i => i.CallTime).ToList() };
        }
    }

    public partial class MessageManager
    {
        internal unsafe MessageManager(IstiMessageManager* pMessageManager)
        {
            m_messageManager = pMessageManager;
            m_newVideoCenterMessagesSignal = new ci(NewVideoCenterMessagesCallback, pMessageManager->NewMessagesSignalGet());
            m_lastViewedVideoCenterSignal = new ck(LastViewedVideoCenterCallback, pMessageManager->LastViewedSignalGet());
        }

        /// <summary>When a video-center message was last viewed, as the engine reports it.</summary>
        public DateTime LastViewedVideoCenterTime { get; private set; }

        private void LastViewedVideoCenterCallback(long time)
        {
            // The engine gives seconds since the Unix epoch; for example, 86400 becomes one day
            // after the epoch, in UTC.
            LastViewedVideoCenterTime = DateTimeOffset.FromUnixTimeSeconds(time).UtcDateTime;
        }
    }

    public partial class RingGroupManager
    {
        public static bool IsInRingGroup()
        {
            UserAccountInfo info = CoreService.AccountInfo;
            // Signed out (null info) or no ring-group local number means the account is not in a
            // ring group.
            return info != null && !string.IsNullOrEmpty(info.RingGroupLocalNumber);
        }

        /// <summary>The display mode the account's Core settings give (RingGroupEnabled, RingGroupMode); Disabled when off or signed out.</summary>
        public static RingGroupDisplayMode ModeGet()
        {
            // RingGroupEnabled must be exactly 1. Any other value, such as 2, gives Disabled
            // before RingGroupMode is read.
            if (!CoreService.LoggedIn || PropertyManager.GetPropertyInt("RingGroupEnabled", 0) != 1)
                return RingGroupDisplayMode.Disabled;
            return (RingGroupDisplayMode)PropertyManager.GetPropertyInt("RingGroupMode", (int)RingGroupDisplayMode.Disabled);
        }
    }

    public partial class NetworkUtility
    {
        /// <summary>Reports the local address to the engine as its public address when none is known.</summary>
        internal static void UpdateNetworkSettings()
        {
            string address = GetIpAddress();
            // The address is computed first even when it is not sent. It is sent when no public IP
            // is known or when ConferenceManager asked for an update.
            if (string.IsNullOrEmpty(CoreService.PublicIp) || ConferenceManager.UpdateIpAddress)
                CoreService.PublicIpSet(address);
            // Cleared on every call, so a requested update is sent only once.
            ConferenceManager.UpdateIpAddress = false;
        }

        /// <summary>The first IPv4 address of an interface that is up and not loopback, else 127.0.0.1.</summary>
        public static string GetIpAddress()
        {
            foreach (NetworkInterface network in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Interfaces are checked in the order the system lists them. The first IPv4
                // address wins, and IPv6 addresses are skipped.
                if (network.OperationalStatus != OperationalStatus.Up || network.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    continue;
                foreach (UnicastIPAddressInformation address in network.GetIPProperties().UnicastAddresses)
                    if (address.Address.AddressFamily == AddressFamily.InterNetwork)
                        return address.Address.ToString();
            }
            return IPAddress.Loopback.ToString();
        }
    }

    public partial class StateNotifyService
    {
        /// <summary>Raises the events of one state notification from the core.</summary>
        internal static void HandleResponse(StateNotifyResponseEnum response, string value)
        {
            // Responses not listed here raise no specific event but still reach EventReceived
            // below.
            switch (response)
            {
                case StateNotifyResponseEnum.EmergencyProvisionStatusChange:
                    EmergencyAddressProvisionStatusChanged?.Invoke();
                    break;
                case StateNotifyResponseEnum.UserAccountInfoSettingChanged:
                    UserAccountInfoSettingChanged?.Invoke();
                    break;
                case StateNotifyResponseEnum.UserNotification:
                    UserNotification?.Invoke(value);
                    break;
                case StateNotifyResponseEnum.RingGroupCreated:
                    CoreService.HandleRingGroupCreated();
                    break;
                case StateNotifyResponseEnum.CallListChanged:
                    CallListType type;
                    // The value is parsed by enum name, or as a number, with case counting. Text
                    // that does not parse, such as an empty string, is reported as Unknown.
                    CallListChanged?.Invoke(Enum.TryParse(value, out type) ? type : CallListType.Unknown);
                    break;
            }
            // Runs after the specific event for every response, including the ones the switch
            // ignores.
            EventReceived?.Invoke(response, value);
        }
    }
}
