using System.Net.Sockets;

namespace STUN.Message
{
    /// <summary>
    /// This class represebts ERROR-CODE attribute.
    /// </summary> 
    public class STUN_t_ErrorCode
    {
        private int m_Code;
        /// <summary>
        /// The empty default is always overwritten by the only constructor, so a null reasonText is
        /// stored as null.
        /// </summary>
        private string m_ReasonText = "";

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="code">Error code. Valid values are 300 - 699.</param>
        /// <param name="reasonText">Error reason text.</param>
        public STUN_t_ErrorCode(int code,string reasonText)
        {
            // The 300-699 range is not checked here or in the Code setter; any int is stored as
            // given.
            m_Code = code;
            m_ReasonText = reasonText;
        }
     
        #region Properties Implementation

        /// <summary>
        /// Gets or sets error code. Value range 300-699.
        /// </summary>
        public int Code
        {
            get{ return m_Code; }

            set{ m_Code = value; }
        }

        /// <summary>
        /// Gets or sets reson text.
        /// </summary>
        public string ReasonText
        {
            get{ return m_ReasonText; }

            set{ m_ReasonText = value; }
        }

        #endregion
    }

}
