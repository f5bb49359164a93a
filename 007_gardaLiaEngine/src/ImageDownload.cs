/*
 * Image transfer callbacks; both start with packetIndex, and only downloads add fileName and
 * imageHash.
 */
namespace gardaLia.Engine
{
public delegate void ImageDownload(uint packetIndex, string downloadUrl, string fileName, string imageHash, string httpVerb, string headers);
public delegate void ImageUpload(uint packetIndex, string uploadUrl, string httpVerb, string headers);
}
#pragma warning restore 1591
