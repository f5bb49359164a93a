/*
 * Holds network helpers. StunTest finds which local adapter addresses can reach a STUN server over
 * UDP. SystemInfo produces a machine ID in MAC-address form. It rejects IDs that start with any
 * listed prefix. When no acceptable ID is found, it creates and saves a random one.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Runtime.InteropServices;

namespace gardaLia.Logic
{
    public static class StunTest
    {
        #region STUN
        /// <summary>
        /// Returns one (address, adapter) pair for each local address whose STUN query did not
        /// report UDP as blocked. An adapter with several such addresses appears several times.
        /// Because adapters are tested in parallel, the order of the list is not fixed.
        /// </summary>
        public static List<(IPAddress ip, NetworkInterface adapter)> ReturnValidAdapters(string stunURI)
        {
            var addresses = new List<(IPAddress ip,NetworkInterface adapter)>();
            try
            {
                   Parallel.ForEach(NetworkInterface.GetAllNetworkInterfaces(), adapter =>
                    {
                        // Receive-only adapters and adapters that are not up are not probed at
                        // all.
                        if (adapter.IsReceiveOnly) { return; }
                        if (OperationalStatus.Up != adapter.OperationalStatus) { return; }
                
                        var ipProps = adapter.GetIPProperties().UnicastAddresses;
                        foreach (var unicast in ipProps)
                        {
                            // A new IPv4 UDP socket is made for each address. If Bind or the query
                            // throws, as with an IPv6 address on this socket, the inner catch
                            // skips only that address.
                            using (Socket srv = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                            {
                                try
                                {
                                    // The timeouts are in milliseconds, so each send and receive
                                    // waits at most 1 ms.
                                    srv.SendTimeout = 1;
                                    srv.ReceiveTimeout = 1;
                                    // Port 0 lets the system pick a free local port, so probes on
                                    // different addresses do not clash.
                                    srv.Bind(new IPEndPoint(unicast.Address, 0));
                                    var result = STUN.Client.STUN_Client.Query(stunURI, 3478, srv);
                                    if (result.NetType != STUN.Client.STUN_NetType.UdpBlocked)
                                    {
                                        // Parallel.ForEach runs adapters on several threads, and
                                        // List is not thread-safe for concurrent Add.
                                        lock (addresses)
                                        {
                                            addresses.Add((unicast.Address, adapter));
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                
                  });
            }
            catch(Exception)
            {
            }

            // Any exception that leaves Parallel.ForEach is swallowed above, so callers get
            // whatever was collected, which may be an empty list.
            return addresses;
        }
        #endregion

    }
    public static class SystemInfo
    {
        /// <summary>
        /// Each entry is a prefix. An address is rejected when its leading bytes equal an entry
        /// over the entry's length. For example, a 3-byte entry rejects every 6-byte address that
        /// starts with those three bytes.
        /// </summary>
        private static List<byte[]> BadMacRanges = new List<byte[]>
        {
             new byte[] {0x12, 0x49, 0x0F, 0x19, 0x30, 0x05}      ,   // Citrix                         - CitrixOnline.com
             new byte[] {0x00, 0xFF, 0x10, 0xF0, 0x30, 0x9F}      ,   // Juniper virtual network device - Junos Pulse
             new byte[] {0x00, 0x50, 0x56}                        ,   // OSX / Windows - VMWare
             new byte[] {0x00, 0x05, 0x9A, 0x3C, 0x7A, 0x00}      ,   // OSX AnyConnet - Cisco
             new byte[] {0x00, 0x05, 0x9A, 0x3C, 0x78, 0x00}      ,   // OSX 10.11 - Cisco
             new byte[] {0x00, 0x09, 0x0f, 0xaa, 0x00, 0x01}      ,   // Windows - Citrix
             new byte[] {0x02, 0x05, 0x85, 0x7F, 0xEB, 0x80}      ,   // OSX 10.12 Virtual adapter
             new byte[] {0x02, 0x50, 0x41, 0x00, 0x00, 0x01}      ,   // Windows - Citrix
             new byte[] {0x00, 0x00, 0x00, 0x00, 0x00, 0x00}      
        };

        /// <summary>
        /// Tries the current ConferenceManager.MachineID first. If that ID is rejected, it removes
        /// the stored "MacAddress" property and reads the ID again. As a last resort it builds a
        /// random ID and saves it at once.
        /// </summary>
        public static string GetMachineID()
        {

            var ID = Engine.ConferenceManager.MachineID;
            if (IsValidAddress(ID))
            {
                return ID;
            }
            ResetMacAddress();
            ID = Engine.ConferenceManager.MachineID;
            if (IsValidAddress(ID))
            {
                return ID;
            }
            // The new ID keeps bytes FF and 04 at the front and takes bytes 2 to 5 of a fresh
            // GUID. It is written as colon-separated uppercase hex, for example
            // "FF:04:1A:2B:3C:4D".
            byte[] macAddressBytes = Guid.NewGuid().ToByteArray();
            byte[] tempMac = new byte[6];
            tempMac[0] = 0xFF;
            tempMac[1] = 0x04;
            for (int i = 2; i < 6; i++)
            {
                tempMac[i] = macAddressBytes[i];
            }
            ID =  string.Join(":",
                (from z in tempMac select z.ToString("X2")).ToArray());
            gardaLia.Engine.PropertyManager.SetPropertyValue("MacAddress", ID);
            gardaLia.Engine.PropertyManager.ForceSave();

            return ID;
        }

        public static void ResetMacAddress()
        {
            gardaLia.Engine.PropertyManager.RemoveProperty("MacAddress");
        }

        /// <summary>
        /// Null, blank, or unparseable strings are invalid. Colons are turned into hyphens before
        /// parsing, so "FF:04:1A:2B:3C:4D" is read the same as "FF-04-1A-2B-3C-4D".
        /// </summary>
        public static bool IsValidAddress(string macAddress)
        {
            // IEEE 802.5 Token Ring hardware address. - @IEEE_802.5_Token_Ring
            // IEEE 802.11 wireless and Internet Protocol over InfiniBand hardware address. - @IEEE_802.11_wireless
            if (!string.IsNullOrWhiteSpace(macAddress))
            {
                try
                {
                    var bytePhysicalAddress = PhysicalAddress.Parse(macAddress.Replace(':', '-')).GetAddressBytes();
                    return IsValidAddress(bytePhysicalAddress);
                }
                catch (System.FormatException)
                {
                    return false;
                }
            }
            return false;
        }

        private static bool IsValidAddress(byte[] physicalAddress)
        {

            // The first matching entry rejects the address. If no entry matches, it is accepted.
            foreach (var item in BadMacRanges)
            {
                if (IsAddressMatch(physicalAddress, item))
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Compares only the first min(Mac.Length, BadMac.Length) bytes. An empty address therefore
        /// matches every entry and is rejected.
        /// </summary>
        private static bool IsAddressMatch(byte[] Mac, byte[] BadMac)
        {
            for (int i = BadMac.Length > Mac.Length ? Mac.Length : BadMac.Length, i2 = 0 ; i2 < i; i2++)
            {
                if (Mac[i2] != BadMac[i2])
                {
                    return false;
                }
            }
            return true;
        }
    }


}
