using System.Net.Sockets;

namespace STUN.Message
{
    /// <summary>
    /// This class represents CHANGE-REQUEST attribute.
    /// </summary>
    public class STUN_t_ChangeRequest
    {
        /// <summary>
        /// Both flags default to true, so the parameterless constructor asks the server to answer
        /// from a different IP and a different port.
        /// </summary>
        private bool m_ChangeIP = true;
        private bool m_ChangePort = true;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public STUN_t_ChangeRequest()
        {
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="changeIP">Specifies if STUN server should change IP or not from it's primary IP(where request was sent).</param>
        /// <param name="changePort">Specifies if STUN server should change port (primary or alternate) or not from  it's primary IP(where request was sent).</param>
        public STUN_t_ChangeRequest(bool changeIP,bool changePort)
        {
            // Any combination of the two flags is accepted; both false asks the server to reply
            // from the address the request was sent to.
            m_ChangeIP = changeIP;
            m_ChangePort = changePort;
        }
        
        #region function ChangeIP

        /// <summary>
        /// Gets or sets if STUN server should change IP or not from it's primary IP(where request was sent).
        /// </summary>
        public bool ChangeIP
        {
            get{ return m_ChangeIP; }

            set{ m_ChangeIP = value; }
        }

        #endregion

        #region function ChangePort

        /// <summary>
        /// Gets or sets if STUN server should change port or not from it's primary IP(where request was sent).
        /// </summary>
        public bool ChangePort
        {
            get{ return m_ChangePort; }

            set{ m_ChangePort = value; }
        }

        #endregion
    }
}
