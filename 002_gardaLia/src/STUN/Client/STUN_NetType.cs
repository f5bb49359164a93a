/*
 * Enumerates the NAT and firewall types a STUN client can tell apart, numbered from UDP blocked up
 * to symmetric.
 */
using STUN.Message;

namespace STUN.Client
{
    #region enum STUN_NetType

    public enum STUN_NetType : int
    {
        UdpBlocked = 0,
        OpenInternet = 1,
        SymmetricUdpFirewall = 2,
        FullCone = 3,
        RestrictedCone = 4,
        PortRestrictedCone = 5,
        Symmetric = 6,
    }

    #endregion   
}
