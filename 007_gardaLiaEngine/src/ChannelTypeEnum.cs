/*
 * Numbers message channels 0 to 12 with no gaps or aliases; values 0 to 5 carry the same names as
 * in MessageTypeEnum.
 */
namespace gardaLia.Engine
{
#pragma warning disable 1591
public enum ChannelTypeEnum
{
None = 0,
SignMail = 1,
MessageFromTordelor = 2,
MessageFromOther = 3,
NewsItem = 4,
FromTechSupport = 5,
FamilyChannel = 6,
UserChannel = 7,
UserGroupChannel = 8,
AdminChannel = 9,
HuntGroupChannel = 10,
ProgramEpisodesChannel = 11,
}
#pragma warning restore 1591
#pragma warning disable 1591
#pragma warning restore 1591
}
