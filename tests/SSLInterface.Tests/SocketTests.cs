/*
 * Runs SSLClass against the echo server from stubs/Device, which is started inside this process on
 * a loopback port. Because every message comes back unchanged, each test sees how SSLClass treats
 * its own bytes when they arrive as a reply. Each result is checked as soon as the call returns,
 * so the tests expect connecting, sending, receiving and the events they raise to be finished by
 * then.
 */
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace SSLInterface.Tests
{
    // Each test starts its own device stand-in (an echo server) on a free loopback port.
    public class SocketTests
    {
        #region Helpers
        /// <summary>
        /// Binding to port 0 lets the OS choose a free port. The listener is stopped before
        /// returning, so the port is free either for the device or, when no device is started, for
        /// a connect that must fail.
        /// </summary>
        private static ushort FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            ushort nPort = (ushort)((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return nPort;
        }

        private static ushort StartDevice(ushort EnableSSL)
        {
            ushort nPort = FreePort();
            // Main is not awaited. It runs synchronously up to its first await, on
            // AcceptTcpClientAsync, and the listener has already started by then, so the port
            // accepts connections as soon as this returns. The discarded task keeps accepting for
            // the rest of the test run.
            _ = Device.Program.Main(new[] { nPort.ToString(), EnableSSL == 1 ? "ssl" : "" });
            return nPort;
        }

        private static SSLClass ConnectToDevice()
        {
            SSLClass ssl = new SSLClass();
            Assert.Equal(0, ssl.SocketConnectClient("127.0.0.1", "/", "", StartDevice(0), 0));
            return ssl;
        }
        #endregion

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void SocketConnectClient_ConnectsOrReportsFailure(ushort EnableSSL)
        {
            ushort nPort = StartDevice(EnableSSL);
            SSLClass ssl = new SSLClass();
            int nStatusEvents = 0;
            ssl.CustomSocketStatus += (sender, e) => nStatusEvents++;

            // A successful connect returns 0, sets the status to 2 and raises CustomSocketStatus
            // once; the echo server accepts any path and any Origin.
            Assert.Equal(0, ssl.SocketConnectClient("127.0.0.1", "/control", "http://panel", nPort, EnableSSL));
            Assert.Equal(2, ssl.SocketGetStatus);
            Assert.Equal(1, nStatusEvents);

            // Nothing listens on a fresh free port, so the same instance reports -4 and status 3.
            Assert.Equal(-4, ssl.SocketConnectClient("127.0.0.1", "/", "", FreePort(), EnableSSL));
            Assert.Equal(3, ssl.SocketGetStatus);
        }

        [Fact]
        public void CustomSocketSend_TakesTheReplyAsLatin1()
        {
            SSLClass ssl = ConnectToDevice();
            int nReceived = 0;
            ssl.CustomSocketReceive += (sender, e) => nReceived++;

            // The echo sends back the bytes it received, so ReceiveBuffer equals the input only if
            // the send encoding and the reply decoding agree on é, a character outside ASCII.
            Assert.Equal(0, ssl.CustomSocketSend("Café au lait"));
            Assert.Equal(1, nReceived);
            Assert.Equal("Café au lait", ssl.ReceiveBuffer);
        }

        [Fact]
        public void CustomSocketSend_PushedPathListIsParsed()
        {
            SSLClass ssl = ConnectToDevice();
            int nParsed = 0;
            ssl.CustomJSONPathParse += (sender, e) => nParsed++;
            ssl.CustomSocketReceive += (sender, e) => { };

            // The echoed message is this prefix followed by a JSON array of two paths; it goes to
            // the path parser rather than to ReceiveBuffer, which stays empty.
            Assert.Equal(0, ssl.CustomSocketSend("\n\u0001Ë>1234" + """[{"name":"a.pdf","type":"file","preload":1},{"name":"b.mp4","type":"video","preload":0}]"""));
            Assert.Equal(1, nParsed);
            Assert.Equal(2, ssl.PathCount);
            Assert.Equal("", ssl.ReceiveBuffer);
        }

        [Fact]
        public void Disconnect_ClosesTheConnection()
        {
            SSLClass ssl = ConnectToDevice();
            ssl.CustomSocketStatus += (sender, e) => { };

            Assert.Equal(0, ssl.Disconnect());
            Assert.Equal(0, ssl.SocketGetStatus);
            // After Disconnect the status reads 0, and a send returns -5.
            Assert.Equal(-5, ssl.CustomSocketSend("hello"));
        }
    }
}
