/*
 * Builds and reads RFC 3489 STUN messages as byte arrays. A new message gets a random 16-byte
 * transaction ID. ToByteData writes the header and each non-null attribute property in a fixed
 * order, and Parse fills the properties back from received bytes. STUN_Client sends ToByteData
 * output, parses each datagram it receives into a fresh message, and keeps the one whose
 * TransactionID matches its request. Each private writer returns the offset just past what it
 * wrote, so the calls chain.
 */
using System;
using System.Net;
using System.Text;

namespace STUN.Message
{
    /// <summary>
    /// A STUN message (RFC 3489): a 20-byte header (type, attribute length, 16-byte transaction ID)
    /// followed by type-length-value attributes, all in network byte order.
    /// </summary>
    public class STUN_Message
    {
        /// <summary>
        /// These are the attribute codes as they appear on the wire. MessageIntegrity and
        /// UnknownAttribute have no case in Parse and no writer in ToByteData, so Parse skips them
        /// as it skips any unlisted code.
        /// </summary>
        private enum AttributeType
        {
            MappedAddress = 0x0001,
            ResponseAddress = 0x0002,
            ChangeRequest = 0x0003,
            SourceAddress = 0x0004,
            ChangedAddress = 0x0005,
            Username = 0x0006,
            Password = 0x0007,
            MessageIntegrity = 0x0008,
            ErrorCode = 0x0009,
            UnknownAttribute = 0x000A,
            ReflectedFrom = 0x000B,
        }

        public STUN_Message()
        {
            // The ID ties a response to its request: DoTransaction in STUN_Client returns only a
            // response whose ID equals the one it sent.
            TransactionID = new byte[16];
            new Random().NextBytes(TransactionID);
        }

        /// <summary>
        /// A new message is a binding request unless this is changed; Parse overwrites it with the
        /// received type.
        /// </summary>
        public STUN_MessageType Type { get; set; } = STUN_MessageType.BindingRequest;
        /// <summary>
        /// Set only by the constructor or by Parse, which replaces the array with a copy of bytes 4
        /// to 19.
        /// </summary>
        public byte[] TransactionID { get; private set; }
        public IPEndPoint MappedAddress { get; set; }
        public IPEndPoint ResponseAddress { get; set; }
        public STUN_t_ChangeRequest ChangeRequest { get; set; }
        public IPEndPoint SourceAddress { get; set; }
        public IPEndPoint ChangedAddress { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public STUN_t_ErrorCode ErrorCode { get; set; }
        public IPEndPoint ReflectedFrom { get; set; }

        /// <summary>Reads a message; throws ArgumentException when the data is no STUN message.</summary>
        public void Parse(byte[] data)
        {
            if (data == null || data.Length < 20)
                throw new ArgumentException("Invalid STUN message: too short.");
            // The type is read big-endian, so bytes 0x01 0x01 give 257, and any value not defined
            // in STUN_MessageType rejects the message.
            int type = ReadUInt16(data, 0);
            if (!Enum.IsDefined(typeof(STUN_MessageType), type))
                throw new ArgumentException("Invalid STUN message type " + type + ".");
            Type = (STUN_MessageType)type;
            // The length field counts attribute bytes only, so a length of 12 gives end 32; any
            // bytes beyond end are ignored.
            int end = 20 + ReadUInt16(data, 2);
            if (end > data.Length)
                throw new ArgumentException("Invalid STUN message: length exceeds data.");
            // A fresh array, so the constructor's random ID is replaced rather than written into.
            TransactionID = new byte[16];
            Array.Copy(data, 4, TransactionID, 0, 16);

            int offset = 20;
            // The loop stops when fewer than 4 bytes remain, the size of an attribute header.
            // Properties absent from the data keep their earlier value, and a repeated attribute
            // overwrites the earlier one.
            while (offset + 4 <= end)
            {
                AttributeType attr = (AttributeType)ReadUInt16(data, offset);
                int length = ReadUInt16(data, offset + 2);
                offset += 4;
                // A value reaching past end rejects the whole message.
                if (offset + length > end)
                    throw new ArgumentException("Invalid STUN attribute length.");
                // An unlisted code falls through the switch and is skipped by the padded advance
                // below; for example, a length of 5 moves the offset by 8.
                switch (attr)
                {
                    case AttributeType.MappedAddress: MappedAddress = ReadEndPoint(data, offset, length); break;
                    case AttributeType.ResponseAddress: ResponseAddress = ReadEndPoint(data, offset, length); break;
                    case AttributeType.SourceAddress: SourceAddress = ReadEndPoint(data, offset, length); break;
                    case AttributeType.ChangedAddress: ChangedAddress = ReadEndPoint(data, offset, length); break;
                    case AttributeType.ReflectedFrom: ReflectedFrom = ReadEndPoint(data, offset, length); break;
                    case AttributeType.ChangeRequest:
                        // The flags sit in the last byte of the 4-byte value: 0x04 changes the IP
                        // and 0x02 changes the port, matching what ToByteData writes.
                        ChangeRequest = new STUN_t_ChangeRequest((data[offset + 3] & 0x04) != 0, (data[offset + 3] & 0x02) != 0);
                        break;
                    case AttributeType.Username: UserName = Encoding.UTF8.GetString(data, offset, length); break;
                    case AttributeType.Password: Password = Encoding.UTF8.GetString(data, offset, length); break;
                    case AttributeType.ErrorCode:
                        // The class is in the low three bits of the third byte and the number in
                        // the fourth, so class 4 and number 1 give 401; the reason text fills the
                        // rest of the value.
                        ErrorCode = new STUN_t_ErrorCode((data[offset + 2] & 0x07) * 100 + data[offset + 3],
                            Encoding.UTF8.GetString(data, offset + 4, length - 4));
                        break;
                }
                // Attribute values are padded to 4 bytes.
                offset += (length + 3) & ~3;
            }
        }

        public byte[] ToByteData()
        {
            // The message is built in a zeroed 512-byte scratch buffer, so padding bytes stay
            // zero, and is then copied out at its final size.
            byte[] buffer = new byte[512];
            WriteUInt16(buffer, 0, (int)Type);
            Array.Copy(TransactionID, 0, buffer, 4, 16);
            // A null property writes nothing and leaves the offset unchanged, so only attributes
            // that are set appear, always in this order.
            int offset = 20;
            offset = WriteEndPoint(buffer, offset, AttributeType.MappedAddress, MappedAddress);
            offset = WriteEndPoint(buffer, offset, AttributeType.ResponseAddress, ResponseAddress);
            if (ChangeRequest != null)
            {
                // A change request is 4 bytes with its flags in the last one. A binding request
                // carrying only this attribute is 20 + 8 = 28 bytes, with a length field of 8.
                offset = WriteHeader(buffer, offset, AttributeType.ChangeRequest, 4);
                buffer[offset + 3] = (byte)((ChangeRequest.ChangeIP ? 0x04 : 0) | (ChangeRequest.ChangePort ? 0x02 : 0));
                offset += 4;
            }
            offset = WriteEndPoint(buffer, offset, AttributeType.SourceAddress, SourceAddress);
            offset = WriteEndPoint(buffer, offset, AttributeType.ChangedAddress, ChangedAddress);
            offset = WriteText(buffer, offset, AttributeType.Username, UserName);
            offset = WriteText(buffer, offset, AttributeType.Password, Password);
            if (ErrorCode != null)
            {
                byte[] reason = Encoding.UTF8.GetBytes(ErrorCode.ReasonText ?? "");
                // The header holds the unpadded length, 4 plus the reason bytes. The offset then
                // moves by the padded size: a 5-byte reason gives a length of 9 and an advance of
                // 12.
                offset = WriteHeader(buffer, offset, AttributeType.ErrorCode, 4 + reason.Length);
                // This is the inverse of Parse: code 420 puts class 4 in the third byte and 20 in
                // the fourth.
                buffer[offset + 2] = (byte)((ErrorCode.Code / 100) & 0x07);
                buffer[offset + 3] = (byte)(ErrorCode.Code % 100);
                Array.Copy(reason, 0, buffer, offset + 4, reason.Length);
                offset += (4 + reason.Length + 3) & ~3;
            }
            offset = WriteEndPoint(buffer, offset, AttributeType.ReflectedFrom, ReflectedFrom);

            // The length is written last, because only now is the attribute total known.
            WriteUInt16(buffer, 2, offset - 20);
            byte[] result = new byte[offset];
            Array.Copy(buffer, result, offset);
            return result;
        }

        private static int ReadUInt16(byte[] data, int offset)
        {
            // Network byte order, high byte first.
            return (data[offset] << 8) | data[offset + 1];
        }

        private static void WriteUInt16(byte[] data, int offset, int value)
        {
            data[offset] = (byte)(value >> 8);
            data[offset + 1] = (byte)value;
        }

        /// <summary>Address attribute: unused byte, family (1 = IPv4), port, 4-byte address.</summary>
        private static IPEndPoint ReadEndPoint(byte[] data, int offset, int length)
        {
            // Only IPv4 (family 1) with at least 8 bytes is read. Anything else leaves the
            // property null instead of failing Parse.
            if (length < 8 || data[offset + 1] != 0x01)
                return null;
            byte[] ip = new byte[4];
            Array.Copy(data, offset + 4, ip, 0, 4);
            return new IPEndPoint(new IPAddress(ip), ReadUInt16(data, offset + 2));
        }

        private static int WriteHeader(byte[] buffer, int offset, AttributeType type, int length)
        {
            WriteUInt16(buffer, offset, (int)type);
            WriteUInt16(buffer, offset + 2, length);
            return offset + 4;
        }

        private static int WriteEndPoint(byte[] buffer, int offset, AttributeType type, IPEndPoint endPoint)
        {
            if (endPoint == null)
                return offset;
            // Byte 0 of the value stays zero from the scratch buffer, and byte 1 carries family 1.
            offset = WriteHeader(buffer, offset, type, 8);
            buffer[offset + 1] = 0x01;
            WriteUInt16(buffer, offset + 2, endPoint.Port);
            // Only family 1 is written, so an IPv4-mapped IPv6 address is reduced to its 4 IPv4
            // bytes.
            Array.Copy(endPoint.Address.MapToIPv4().GetAddressBytes(), 0, buffer, offset + 4, 4);
            return offset + 8;
        }

        private static int WriteText(byte[] buffer, int offset, AttributeType type, string text)
        {
            if (text == null)
                return offset;
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            // The header gives the exact text length, while the returned offset skips the padded
            // size.
            offset = WriteHeader(buffer, offset, type, bytes.Length);
            Array.Copy(bytes, 0, buffer, offset, bytes.Length);
            return offset + ((bytes.Length + 3) & ~3);
        }
    }
}
