/*
 * Enums for message playback, errors, types, server responses and greetings; most give aliases
 * rather than new numbers, and several skip values, so an integer cast can produce an unnamed
 * member.
 */
namespace gardaLia.Engine
{
#pragma warning disable 1591
public enum GreetingTypeEnum
{
Default = 0,
Personal = 1,
Unknown = 2,
}
/// <summary>
/// Each state is one bit from 1 &lt;&lt; 0 to 1 &lt;&lt; 18, so a value can hold several states at
/// once; the enum has no Flags attribute, so ToString of a combined value prints a number.
/// </summary>
public enum MessageViewerStates
{
Uninitialized = 0,
Opening = 1 << 0,
Reloading = 1 << 1,
PlayWhenReady = 1 << 2,
Playing = 1 << 3,
Paused = 1 << 4,
Closing = 1 << 5,
Closed = 1 << 6,
Error = 1 << 7,
Video_end = 1 << 8,
RequestingGUID = 1 << 9,
Record_Configure = 1 << 10,
WaitingToRecord = 1 << 11,
Recording = 1 << 12,
RecordFinished = 1 << 13,
RecordClosing = 1 << 14,
RecordClosed = 1 << 15,
Uploading = 1 << 16,
UploadComplete = 1 << 17,
PlayerIdle = 1 << 18
}
public enum MessageErrorStates
{
None = 0,
GenericError = 1,
ServerBusy = 2,
OpeningError = 3,
RequestingGuid = 4,
ParsingGuid = 5,
ParsingUploadGuid = 6,
RecordConfigIncomplete = 7,
RecordingError = 8,
NoDataUploaded = 9
}
public enum MessageTypeEnum
{
None = 0,
SignMail = 1,
MessageFromTordelor = 2,
MessageFromOther = 3,
NewsItem = 4,
FromTechSupport = 5,
DirectSignMail = 9,
DirectMail = DirectSignMail,
ScribeInbox = 10,
CarbonInbox = 11,
AslHubMDN = 12,
InterpreterInbox = 13,
}
public enum MessageListItemType
{
Unknown = 0,
VideoCenter = 1,
SignMail = 2,
SignMailMessage = SignMail,
TordelorMessage = VideoCenter,
Call = 3,
}
/// <summary>
/// Implicit members continue from MessageListGetResult = 5 as 6, 7 and 8, and
/// MessageDownloadUrlListGetResult is 12; no member is 4.
/// </summary>
public enum MessageResponseEnum
{
ResponseUnknown = 0,
ResponseError = 1,
MessageInfoGetResult = 2,
MessageViewedResult = 3,
MessageListGetResult = 5,
MessageCreateResult,
MessageDeleteResult,
MessageDeleteAllResult,
MessageListCountGetResult = 10,
MessageDownloadURLGetResult = 11,
MessageDownloadUrlListGetResult,
SignMailSendResult = 9,
SignMailUploadURLGetResult = 13,
NewMessageCountGetResult = 14,
RetrieveMessageKeyResult = 15,
}
public enum MessageResponseStringType
{
ResponseStringGuid = 0,
ResponseStringServer = 1,
ResponseStringRetrievalMethod = 2
}
/// <summary>
/// Shares its negative codes with CoreErrorEnum, but 39 here is SqlServerNotReachable while there
/// it is RouterInfoNotCleared.
/// </summary>
public enum MessageErrorEnum
{
NoErrorCore = 0,
GenericServerError = -2,
XmlFormatError = -3,
XmlValidationError = -4,
DatabaseConnectionError = -5,
SqlServerNotReachable = 39,
NotLoggedIn = 1,
UnknownError = -1
}
public enum SignMailGreetingType
{
NONE = 0,
DEFAULT,
PERSONAL,
PERSONALTEXT,
TEXT,
None = NONE,
Default = DEFAULT,
RoamingVideo = PERSONAL,
RecordedText = PERSONALTEXT,
RecordedVideoAndRoamingText = 5,
Text = TEXT,
}
#pragma warning restore 1591
}
