namespace STUN.Message
{
    #region enum STUN_MessageType

    /// <summary>
    /// Represent STUN message type.
    /// </summary>
    public enum STUN_MessageType : int
    {
        /// <summary>
        /// Binding Request message.
        /// </summary>
        BindingRequest = 0x0001,

        /// <summary>
        /// Binding Response message.
        /// </summary>
        BindingResponse = 0x0101,

        /// <summary>
        /// Binding Error Response message.
        /// </summary>
        BindingErrorResponse = 0x0111,

        /// <summary>
        /// Shared Secret Request message.
        /// </summary>
        SharedSecretRequest = 0x0002,

        /// <summary>
        /// Shared Secret Response message.
        /// </summary>
        SharedSecretResponse = 0x0102,

        /// <summary>
        /// Shared Secret Error Response message.
        /// </summary>
        SharedSecretErrorResponse = 0x0112,
    }

    #endregion    
}
