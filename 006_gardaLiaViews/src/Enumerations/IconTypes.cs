namespace gardaLia.Views.Enumerations
{
    /// <summary>
    /// The member name plus "IconCT" is the key of the icon's ControlTemplate (see IconControl).
    /// </summary>
    public enum IconTypes
    {
        /// <summary>
        /// None is the default value 0, so an unset IconTypes field or property means no icon.
        /// </summary>
        None,
        /// <summary>
        /// Member names are used verbatim to build keys, so renaming a member, or changing its
        /// case, must be matched by the template it refers to.
        /// </summary>
        Account, Alert, CameraOff, CommunityResourcesVideo, ContactedCircles, DeafKnetworkVideo, FCCNewsVideo, FSDBChannelVideo, Flower, FlowerMan,
        Gallaudet, Game, GeneralNewsVideo, HHeadOutline, HomePhone, HomePhoneNumber, Hub, IconCancel, IconDialView, IconWarning,
        LastCallNone, MenuAddressBook, MenuAllCalls, MenuBlockedList, MenuCallHistory, MenuDialedCalls, MenuFavoriteList, MenuMissedCalls, MenuPhonebook, MenuReceivedCalls,
        MobilePhone, MobilePhoneNumber, Mr, MyPhoneNumberMobile, NTIDChannelVideo, NullImage, OHeadOutline, Phone, Phone911,
        PhoneAndClock, Pro, RemoteInterpreter, Run, SchoolNewsVideo, SettingGreetingOn, SettingInfoOn, SignMail, Telephone, Tordelor,
        /// <summary>
        /// This name keeps its underscore and lower case because the key is built from the exact
        /// member name.
        /// </summary>
        TordelorNews, Video, Videophone, WorkPhone, WorkPhoneNumber, pause_large
    }
}
