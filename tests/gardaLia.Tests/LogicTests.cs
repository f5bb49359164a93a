/*
 * Tests logic-layer features: STUN NAT detection against a local responder, adapter checks, VCO
 * audio settings, rejecting incoming calls, agreements, the machine id, remote logging and the
 * first bytes the LDAP searcher sends. StunResponder binds four UDP sockets, two loopback
 * addresses by two ports, and serves each on a background loop. Its Mapped function and Answer
 * flags decide which NAT type the client infers. FirstBytesToDirectory captures what the searcher
 * writes to a TCP listener that never replies. The class shares the "Engine" collection and reuses
 * EngineTests.StartEngine and Await.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using gardaLia.DataModels.Logging;
using gardaLia.Engine;
using gardaLia.Helpers.LDAP;
using gardaLia.Logic;
using gardaLia.Logic.CallInformation;
using gardaLia.Logic.CoreRequests;
using gardaLia.Logic.Logging;
using StandIn;
using STUN.Client;
using STUN.Message;
using Xunit;

namespace gardaLia.Tests
{
    [Collection("Engine")]
    public class LogicTests
    {
        /// <summary>
        /// A STUN server on this machine: primary 127.0.0.1:port, alternates on 127.0.0.2 and on a
        /// second port, answering change requests as told; Mapped plays the NAT in front of the client.
        /// </summary>
        private sealed class StunResponder : IDisposable
        {
            private readonly Socket[,] _sockets = new Socket[2, 2];
            /// <summary>
            /// Receives the request's source and the index ip*2+port (0 to 3); by default it echoes
            /// the source, so the client looks unmapped.
            /// </summary>
            public Func<IPEndPoint, int, IPEndPoint> Mapped = (source, socketIndex) => source;
            /// <summary>
            /// When a flag is false, change requests of that kind are dropped without a reply, so
            /// the client times out as it would behind filtering.
            /// </summary>
            public bool AnswerChangeIP = true, AnswerChangePort = true;

            public StunResponder(int port = 0)
            {
                for (int p = 0; p < 2; p++)
                    for (int ip = 0; ip < 2; ip++)
                    {
                        var s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                        // The port loop is outer, so [0,p] is bound before [1,p] copies its port;
                        // both addresses therefore share each port number, and port 0 lets the
                        // system pick.
                        int bindPort = ip == 0 ? (p == 0 ? port : 0) : ((IPEndPoint)_sockets[0, p].LocalEndPoint).Port;
                        s.Bind(new IPEndPoint(IPAddress.Parse(ip == 0 ? "127.0.0.1" : "127.0.0.2"), bindPort));
                        _sockets[ip, p] = s;
                        // C# shares a for-loop variable across iterations, so the copies give each
                        // Serve task its own indices.
                        int ipIndex = ip, portIndex = p;
                        Task.Run(() => Serve(ipIndex, portIndex));
                    }
            }

            public int Port => ((IPEndPoint)_sockets[0, 0].LocalEndPoint).Port;

            private void Serve(int ip, int port)
            {
                var buffer = new byte[512];
                try
                {
                    while (true)
                    {
                        EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                        int count = _sockets[ip, port].ReceiveFrom(buffer, ref from);
                        var request = new STUN_Message();
                        request.Parse(buffer.Take(count).ToArray());
                        // A missing ChangeRequest compares as not true, so a plain request counts
                        // as no change.
                        bool changeIP = request.ChangeRequest?.ChangeIP == true, changePort = request.ChangeRequest?.ChangePort == true;
                        if ((changeIP && !AnswerChangeIP) || (changePort && !AnswerChangePort))
                            continue;
                        // The reply goes out from the socket with the requested index flipped; for
                        // example, a request on [0,0] asking for both an IP change and a port
                        // change is answered from [1,1].
                        Socket reply = _sockets[changeIP ? 1 - ip : ip, changePort ? 1 - port : port];
                        var response = new STUN_Message { Type = STUN_MessageType.BindingResponse };
                        // Copying the transaction ID lets the client match this response to its
                        // request.
                        request.TransactionID.CopyTo(response.TransactionID, 0);
                        response.MappedAddress = Mapped((IPEndPoint)from, ip * 2 + port);
                        response.SourceAddress = (IPEndPoint)reply.LocalEndPoint;
                        // ChangedAddress always names the alternate address and port, [1,1], which
                        // is where the client sends its follow-up tests.
                        response.ChangedAddress = (IPEndPoint)_sockets[1, 1].LocalEndPoint;
                        reply.SendTo(response.ToByteData(), from);
                    }
                }
                catch (Exception)
                {
                    // Socket closed by Dispose.
                }
            }

            /// <summary>
            /// Closing the sockets makes the blocked ReceiveFrom calls throw, which ends every
            /// Serve loop.
            /// </summary>
            public void Dispose()
            {
                foreach (Socket s in _sockets)
                    s.Dispose();
            }
        }

        /// <summary>
        /// This is the public endpoint the NAT cases report; the symmetric case adds the socket
        /// index to its port, giving 40000 to 40003.
        /// </summary>
        private static readonly IPEndPoint NatPublic = new IPEndPoint(IPAddress.Parse("198.51.100.7"), 40000);

        [Theory]
        [InlineData("open", STUN_NetType.OpenInternet)]
        [InlineData("firewall", STUN_NetType.SymmetricUdpFirewall)]
        [InlineData("fullcone", STUN_NetType.FullCone)]
        [InlineData("symmetric", STUN_NetType.Symmetric)]
        [InlineData("restricted", STUN_NetType.RestrictedCone)]
        [InlineData("portrestricted", STUN_NetType.PortRestrictedCone)]
        public void StunQueryFindsTheNatTypeTheResponderImplies(string network, STUN_NetType expected)
        {
            using (var server = new StunResponder())
            using (var client = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                client.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                // The open and firewall cases keep the echoed source address, while every other
                // case hides the client behind NatPublic.
                if (network != "open" && network != "firewall")
                    server.Mapped = (source, socketIndex) => network == "symmetric" ? new IPEndPoint(NatPublic.Address, NatPublic.Port + socketIndex) : NatPublic;
                // Cases per network: open answers both changes; fullcone does too but maps;
                // restricted answers only port changes; portrestricted, symmetric and firewall
                // answer neither, with symmetric told apart by its per-socket ports.
                server.AnswerChangeIP = network == "open" || network == "fullcone";
                server.AnswerChangePort = server.AnswerChangeIP || network == "restricted";

                STUN_Result result = STUN_Client.Query("127.0.0.1", server.Port, client);

                Assert.Equal(expected, result.NetType);
                // Unmapped cases report the client's own endpoint; the NAT cases report NatPublic,
                // whose first mapping (index 0) is port 40000 even for symmetric.
                Assert.Equal(network == "open" || network == "firewall" ? client.LocalEndPoint : NatPublic, result.PublicEndPoint);
            }
        }

        [Fact]
        public void StunQueryWithNoServerReportsUdpBlocked()
        {
            using (var client = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                client.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                int closedPort;
                // The probe's port is released when the probe is disposed, so nothing answers
                // there and the query gets no reply.
                using (var probe = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                {
                    probe.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                    closedPort = ((IPEndPoint)probe.LocalEndPoint).Port;
                }
                STUN_Result result = STUN_Client.Query("127.0.0.1", closedPort, client);
                Assert.Equal(STUN_NetType.UdpBlocked, result.NetType);
                Assert.Null(result.PublicEndPoint);
            }
        }

        [Fact]
        public void ValidAdaptersAreThoseTheStunServerAnswers()
        {
            // ReturnValidAdapters is given only the host, so the responder listens on 3478, the
            // standard STUN port.
            using (new StunResponder(3478))
            {
                var adapters = StunTest.ReturnValidAdapters("127.0.0.1");
                Assert.Contains(adapters, a => IPAddress.IsLoopback(a.ip));
            }
        }

        private static void SignIn()
        {
            EngineTests.StartEngine();
            // Logs in only when no account is current, then waits up to 5 s, so a login left by an
            // earlier test also satisfies it.
            if (Host.Current == null)
                CoreService.Login("18015550102", "5678");
            Assert.True(SpinWait.SpinUntil(() => CoreService.LoggedIn, 5000), "not signed in");
        }

        [Fact]
        public void VcoSettingsReachTheConferenceManagerAndVcoTurnsAudioOn()
        {
            EngineTests.StartEngine();
            AudioLogic.VcoCallbackNumber = "18015550177";
            AudioLogic.VcoPreference = VCOTypes.CallbackOnly;
            // Setting these AudioLogic properties passes the values through to the
            // ConferenceManager fields.
            Assert.Equal((VCOTypes.CallbackOnly, "18015550177"), (ConferenceManager._vcoType, ConferenceManager._vcoCallbackNumber));

            AudioLogic.IsAudioEnabled = false;
            // Choosing Enabled turns audio back on and maps to FULL_VCO in the conference manager.
            AudioLogic.VcoPreference = VCOTypes.Enabled;
            Assert.True(AudioLogic.IsAudioEnabled);
            Assert.Equal(VCOTypes.FULL_VCO, ConferenceManager._vcoType);
        }

        [Fact]
        public void IncomingCallsAreRejectedWhileRejectAllIsSet()
        {
            SignIn();
            RejectIncomingCallsLogic.Initialize();
            try
            {
                RejectIncomingCallsLogic.RejectAllIncomingCalls = true;
                SimCall rejected = SimCall.Ring("18015550160", "Caller One");
                // While RejectAllIncomingCalls is set, the simulated call must end as Rejected
                // within 5 s.
                Assert.True(SpinWait.SpinUntil(() => rejected.Ended, 5000), "call not rejected");
                Assert.Equal(CallResult.Rejected, rejected.Result);

                RejectIncomingCallsLogic.RejectAllIncomingCalls = false;
                Call ringing = EngineTests.Await<Call>(h => Call.CallIncoming += h, h => Call.CallIncoming -= h,
                    () => SimCall.Ring("18015550161", "Caller Two"));
                Assert.Equal("18015550161", SimCall.Digits(ringing.DialString));
                // BeginReject ends the ringing call without waiting for the result.
                ringing.BeginReject();
            }
            finally
            {
                // The flag is reset in finally so later tests can receive calls even if this one
                // fails.
                RejectIncomingCallsLogic.RejectAllIncomingCalls = false;
            }
        }

        [Fact]
        public void AgreementIsAcceptedOrItsRejectionFailsToSave()
        {
            SignIn();
            // Host.Current is locked while its Agreements list is changed; adding the entry makes
            // the id known to the service.
            lock (Host.Current) Host.Current.Agreements.Add(new AgreementInfo { AgreementPublicId = "terms-h003", AgreementType = "Terms" });
            var agreement = new AgreementInfo { AgreementPublicId = "terms-h003" };

            // Only the id is set on the object passed in, and AgreementAccepted hands back that
            // same instance.
            AgreementInfo accepted = EngineTests.Await<AgreementInfo>(h => AgreementsLogic.AgreementAccepted += h, h => AgreementsLogic.AgreementAccepted -= h,
                () => AgreementsLogic.Accept(agreement));
            Assert.Same(agreement, accepted);
            Assert.Equal(AgreementStatus.Accepted, agreement.Status);
            Assert.Equal(AgreementStatus.Accepted, Host.Current.Agreements.Single(a => a.AgreementPublicId == "terms-h003").Status);

            // An agreement the service does not know cannot be saved: it goes back to Received.
            var unknown = new AgreementInfo { AgreementPublicId = "no-such-agreement" };
            using var failed = new ManualResetEventSlim();
            Action onFailed = failed.Set;
            AgreementsLogic.FailedToSave += onFailed;
            AgreementsLogic.Reject(unknown);
            Assert.True(failed.Wait(5000), "FailedToSave not raised");
            AgreementsLogic.FailedToSave -= onFailed;
            // A failed save puts the status back to Received.
            Assert.Equal(AgreementStatus.Received, unknown.Status);
        }

        [Fact]
        public void InvalidStoredMachineIdIsReplacedByAGeneratedOne()
        {
            EngineTests.StartEngine();
            // The stored address is refused, so GetMachineID produces a generated id, and a second
            // call returns that same id.
            PropertyManager.SetPropertyValue("MacAddress", "00:50:56:12:34:56");   // a VMware adapter

            string id = SystemInfo.GetMachineID();

            Assert.StartsWith("FF:04:", id);
            Assert.True(SystemInfo.IsValidAddress(id));
            Assert.Equal(id, SystemInfo.GetMachineID());
            Assert.False(SystemInfo.IsValidAddress("00:00:00:00:00:00"));
        }

        [Fact]
        public void SplunkEventIsSentThroughTheRemoteLog()
        {
            EngineTests.StartEngine();
            var data = new ApplicationStartupData { PublicIP = "127.0.0.1", InstantLogIn = true, TimeFromLogin = 2.5 };
            new SplunkLogger().LogEvent(data, EventType.ApplicationStartup);
            // RemoteLog is locked while it is scanned; each line starts with "EventType=<type> "
            // followed by key=value fields.
            lock (Core.RemoteLog)
                Assert.Contains(Core.RemoteLog, line => line.StartsWith("EventType=ApplicationStartup ") && line.Contains("PublicIP=127.0.0.1"));
        }

        /// <summary>The first bytes the searcher sends to a directory on this machine that answers nothing.</summary>
        private static byte[] FirstBytesToDirectory(bool requiresAuthentication)
        {
            // Port 0 lets the system pick a free port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var searcher = new LdapProtocolsSearcher("127.0.0.1", requiresAuthentication, ((IPEndPoint)listener.LocalEndpoint).Port);
            // Accepts one connection and returns whatever a single Read brings, up to 64 bytes,
            // with a 3 s receive timeout.
            Task<byte[]> first = Task.Run(() =>
            {
                using TcpClient client = listener.AcceptTcpClient();
                client.ReceiveTimeout = 3000;
                var buffer = new byte[64];
                return buffer.Take(client.GetStream().Read(buffer, 0, buffer.Length)).ToArray();
            });
            // The listener never replies, so the search fails or times out after 1 s; its
            // exception is ignored because only the bytes sent matter.
            try { searcher.Search("dc=example,dc=invalid", null, LdapSearchScope.Base, TimeSpan.FromSeconds(1)); } catch (Exception) { }
            searcher.TearDown();
            // Returns null if nothing arrived within 5 s.
            byte[] bytes = first.Wait(5000) ? first.Result : null;
            listener.Stop();
            return bytes;
        }

        [Fact]
        public void DirectorySearcherBindsAsTheDirectoryRequiresAndUsesSslAsSet()
        {
            EngineTests.StartEngine();
            byte[] anonymousBind = { 0x30, 0x0C, 0x02, 0x01, 0x01, 0x60, 0x07, 0x02, 0x01, 0x03, 0x04, 0x00, 0x80, 0x00 };   // plain LDAP, simple bind, no name
            PropertyManager.LDAPServerUseSSL.Value = false;
            PropertyManager.LDAPUseWindowsIdentity.Value = false;
            Assert.Equal(anonymousBind, FirstBytesToDirectory(true));     // a login is required but no Windows identity: anonymous, no SSL
            PropertyManager.LDAPUseWindowsIdentity.Value = true;
            Assert.NotEqual(anonymousBind, FirstBytesToDirectory(true));  // the Windows identity
            Assert.Equal(anonymousBind, FirstBytesToDirectory(false));
            PropertyManager.LDAPServerUseSSL.Value = true;
            Assert.Equal(0x16, FirstBytesToDirectory(false)[0]);         // a TLS handshake
            // Both settings are set back to false so later tests see them off.
            PropertyManager.LDAPServerUseSSL.Value = false;
            PropertyManager.LDAPUseWindowsIdentity.Value = false;
        }
    }
}
