/*
 * Video display states; PRIVACY_MODE and Idle are aliases that equal PrivacyEnabled and Normal.
 */
namespace gardaLia
{
    public enum VideoStatus
    {
        Normal,
        Blank,
        CallOnHold,
        CameraInUse,
        NoCameraFound,
        NoCameraVideo,
        WaitingForVideo,
        PrivacyEnabled,
        PRIVACY_MODE = PrivacyEnabled,
        Idle = Normal
    }
}
