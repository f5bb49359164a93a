/*
 * Video codec, color space and a width-height pair; VideoSize's fields default to zero.
 */
namespace gardaLia.Engine
{
public enum VideoCodec
{
None = 0,
H263 = 2,
H264 = 3,
H265 = 8,
}
public enum ColorSpace
{
COLORSPACE_I420 = 0,
COLORSPACE_NV12 = 1,
RGB24 = 2,
YUV422 = 3,
}
public struct VideoSize
{
public int Width;
public int Height;
}
}
#pragma warning disable 1591
#pragma warning restore 1591
