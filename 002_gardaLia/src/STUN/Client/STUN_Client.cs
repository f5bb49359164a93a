using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using STUN.Message;

namespace STUN.Client
{
    /// <summary>
    /// Classic STUN NAT discovery (RFC 3489 section 10.1) over a caller's bound UDP socket.
    /// </summary>
    public class STUN_Client
    {
        /// <summary>Total wait for one binding transaction; the request is resent every 250 ms.</summary>
        private const int TransactionTimeout = 1600;

        public static STUN_Result Query(string host, int port, Socket socket)
        {
            if (host == null)
                throw new ArgumentNullException(nameof(host));
            if (socket == null)
                throw new ArgumentNullException(nameof(socket));
            if (port < 1)
                throw new ArgumentException("Port must be at least 1.", nameof(port));
            if (socket.ProtocolType != ProtocolType.Udp)
                throw new ArgumentException("Socket must be a UDP socket.", nameof(socket));

            IPAddress address;
            if (!IPAddress.TryParse(host, out address))
                address = Dns.GetHostAddresses(host).First(a => a.AddressFamily == socket.AddressFamily);
            IPEndPoint server = new IPEndPoint(address, port);

            // Test I: plain binding request.
            STUN_Message test1 = DoTransaction(new STUN_Message(), socket, server);
            if (test1 == null)
                return new STUN_Result(STUN_NetType.UdpBlocked, null);
            if (test1.Type == STUN_MessageType.BindingErrorResponse || test1.MappedAddress == null)
                throw new Exception("STUN binding request failed: " + (test1.ErrorCode == null ? "no mapped address" : test1.ErrorCode.Code + " " + test1.ErrorCode.ReasonText));

            // Test II: answer asked from the other IP and port.
            STUN_Message test2 = DoTransaction(new STUN_Message { ChangeRequest = new STUN_t_ChangeRequest(true, true) }, socket, server);

            if (test1.MappedAddress.Equals(socket.LocalEndPoint))
                return new STUN_Result(test2 != null ? STUN_NetType.OpenInternet : STUN_NetType.SymmetricUdpFirewall, test1.MappedAddress);
            if (test2 != null)
                return new STUN_Result(STUN_NetType.FullCone, test1.MappedAddress);

            // Test I again, to the server's other address: a new mapping means symmetric NAT.
            if (test1.ChangedAddress == null)
                throw new Exception("STUN server gave no CHANGED-ADDRESS.");
            STUN_Message test12 = DoTransaction(new STUN_Message(), socket, test1.ChangedAddress);
            if (test12 == null)
                throw new Exception("STUN server did not answer on its changed address.");
            if (!test1.MappedAddress.Equals(test12.MappedAddress))
                return new STUN_Result(STUN_NetType.Symmetric, test1.MappedAddress);

            // Test III: answer asked from the other port only.
            STUN_Message test3 = DoTransaction(new STUN_Message { ChangeRequest = new STUN_t_ChangeRequest(false, true) }, socket, server);
            return new STUN_Result(test3 != null ? STUN_NetType.RestrictedCone : STUN_NetType.PortRestrictedCone, test1.MappedAddress);
        }

        /// <summary>Sends the request until a response with its transaction ID arrives; null on timeout.</summary>
        private static STUN_Message DoTransaction(STUN_Message request, Socket socket, IPEndPoint server)
        {
            byte[] requestBytes = request.ToByteData();
            byte[] buffer = new byte[512];
            DateTime end = DateTime.UtcNow.AddMilliseconds(TransactionTimeout);
            DateTime resend = DateTime.MinValue;
            while (DateTime.UtcNow < end)
            {
                if (DateTime.UtcNow >= resend)
                {
                    socket.SendTo(requestBytes, server);
                    resend = DateTime.UtcNow.AddMilliseconds(250);
                }
                if (!socket.Poll(50 * 1000, SelectMode.SelectRead))
                    continue;
                int count;
                try
                {
                    EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    count = socket.ReceiveFrom(buffer, ref from);
                }
                catch (SocketException)
                {
                    // An ICMP port unreachable from an earlier send shows up here; keep waiting.
                    continue;
                }
                STUN_Message response = new STUN_Message();
                try
                {
                    response.Parse(buffer.Take(count).ToArray());
                }
                catch (ArgumentException)
                {
                    continue;
                }
                if (response.TransactionID.SequenceEqual(request.TransactionID))
                    return response;
            }
            return null;
        }
    }
}
