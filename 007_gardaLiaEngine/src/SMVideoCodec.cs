/*
 * Codec ids 0, 2, 3 and 8, matching VideoCodec's numbers.
 */
#pragma warning disable 108
#pragma warning restore 1591
namespace gardaLia.Engine
{
public enum SMVideoCodec
{
None = 0,
H263 = 2,
H264 = 3,
H265 = 8,
}
}
#pragma warning restore 1591
