/// <summary>
/// Declared outside any namespace, DTMFDigit maps digits 0 to 9 to their own values and adds S and
/// P as 10 and 11.
/// </summary>
public enum DTMFDigit
{
DTMF_DIGIT_0 = 0,
DTMF_DIGIT_1 = 1,
DTMF_DIGIT_2 = 2,
DTMF_DIGIT_3 = 3,
DTMF_DIGIT_4 = 4,
DTMF_DIGIT_5 = 5,
DTMF_DIGIT_6 = 6,
DTMF_DIGIT_7 = 7,
DTMF_DIGIT_8 = 8,
DTMF_DIGIT_9 = 9,
DTMF_DIGIT_S = 10,
DTMF_DIGIT_P = 11,
}
namespace gardaLia.Engine
{
public enum PacketizationScheme
{
Unknown = 0,
H263Microsoft,
H263Rfc2190,
H263Rfc2429,
H264SingleNal,
H264NonIinterleaved,
H264Interleaved,
}
public enum FlashRingPattern
{
Default = 0,
Off,
Wipe,
FilledWipe,
Flash,
SingleChaser,
DoubleChaser,
HalfChaser,
DarkChaser,
Pulse,
AlternateFlash,
FillAndUnfill,
}
/// <summary>
/// No member is zero, so a default SharedTextSource has no name.
/// </summary>
public enum SharedTextSource
{
Keyboard = 1,
SavedText = 2,
}
}
#pragma warning disable 1591
#pragma warning restore 1591
