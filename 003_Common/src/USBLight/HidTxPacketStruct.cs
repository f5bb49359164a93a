/*
 * Sixteen byte fields in order: major and minor command, a data word split into low and high
 * bytes, four HID bytes and eight extension bytes.
 */
namespace Common.USBLight
{
	public struct HidTxPacketStruct
	{
		public byte MajorCmd;
		public byte MinorCmd;
		public byte LSBData;
		public byte MSBData;
		public byte HidData0;
		public byte HidData1;
		public byte HidData2;
		public byte HidData3;
		public byte ExtData0;
		public byte ExtData1;
		public byte ExtData2;
		public byte ExtData3;
		public byte ExtData4;
		public byte ExtData5;
		public byte ExtData6;
		public byte ExtData7;
	}
}
