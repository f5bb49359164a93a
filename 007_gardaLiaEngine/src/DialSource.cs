/*
 * Records where a dial was started; members are declared out of numeric order, so each implicit
 * value continues from the line above, not from the largest number so far.
 */
namespace gardaLia.Engine
{
#pragma warning disable 1591
public enum DialSource
{
Unknown = 0,
Contact,
CallHistory,
SignMail,
DialPad = 5,
Favorite = 4,
Vrcl = 6,
RecentCalls = 8,
InternetSearch = 10,
/// <summary>
/// WebDial through FastSearch take 11 to 15 by counting up from InternetSearch = 10.
/// </summary>
WebDial,
PushNotificationMissedCall,
PushNotificationSignMail,
CorporateDirectory,
FastSearch,
UIButton = 17,
MyPhone = 16,
DirectSignMail = 21,
DirectSignMailFailure,
CallHistoryDisconnected,
RecentCallsDisconnected,
BlockList = 26,
/// <summary>
/// CallWithEncryption is 27, one past BlockList.
/// </summary>
CallWithEncryption,
Favorites = Favorite,
FAVORITES = Favorite,
CallList = CallHistory,
CALL_LIST = CallHistory,
Address_Book = Contact,
BlockedCallers = BlockList,
BlockListClick = 28,
ContactDetailsPanel = 29,
ContactSignMail = 30,
PhonebookSignMail = 31,
DirectoryDetails = 32,
DirectoryMenu = 33,
DirectoryMenuOverride = 34,
SearchDirectory = 35,
LDAP = CorporateDirectory,
CirDial = 36,
DualSignIn = 37,
EmergencyCallHistory = 38,
EncryptionRequired = 39,
Freephone = 40,
YelpPhoneBook = 41,
Grid = 42,
Normal = 43,
UserInterface = UIButton,
VideophoneProtocol = 44,
SupportDialog = 45,
}
#pragma warning restore 1591
}
