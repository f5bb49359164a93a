/*
 * Three light colours, each a separate bit: Green 1, Red 2, Blue 4.
 */
namespace Common.USBLight
{
	public enum LightColor
	{
		Green = 0x01,
		Red = 0x02,
		Blue = 0x04
	}
}
