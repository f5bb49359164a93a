using System.Net;
using System.Net.Sockets;

namespace STUN.Client
{
    /// <summary>
    /// This class represents STUN Test Result.
    /// </summary>
    public class STUN_Result
    {
        private IPEndPoint m_pPublicEndPoint;
        /// <summary>
        /// The OpenInternet default never survives, because the only constructor always assigns
        /// m_NetType.
        /// </summary>
        private STUN_NetType m_NetType = STUN_NetType.OpenInternet;
        
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="netType">Detected NAT type.</param>
        public STUN_Result(STUN_NetType netType,IPEndPoint publicEndPoint)
        {
            m_NetType = netType;
            // Stored as passed with no null check and no check against netType.
            m_pPublicEndPoint = publicEndPoint;
        }

        #region Properties Implementation

        /// <summary>
        /// Gets net type.
        /// </summary>
        public STUN_NetType NetType
        {
            get{ return m_NetType; }
        }

        /// <summary>
        /// Gets public endpoint which is seen by STUN server.
        /// </summary>
        public IPEndPoint PublicEndPoint
        {
            get{ return m_pPublicEndPoint; }
        }

        #endregion
    }
}
