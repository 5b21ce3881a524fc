// Stand-in for the presentation device, which can't be had here: a WebSocket echo server on 127.0.0.1.
// Run as: dotnet run --project stubs/Device -- <port> [ssl]
// It takes connections on any path and with any Origin, each on its own, and answers every message with the
// same bytes in the same frame type; with ssl it speaks wss with a self-signed certificate made at start.
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Device
{
    public class Program
    {
        private const string WEBSOCKET_GUID = "258EAFA5-E914-47DA-95CA-C5AB0DC85B11";

        public static async Task Main(string[] args)
        {
            int nPort = Convert.ToInt32(args[0]);
            X509Certificate2 certificate = args.Length > 1 && args[1] == "ssl" ? MakeCertificate() : null;

            TcpListener listener = new TcpListener(IPAddress.Loopback, nPort);
            listener.Start();
            Console.WriteLine(string.Format("Device listening on {0}://127.0.0.1:{1}", certificate != null ? "wss" : "ws", nPort));

            while (true)
            {
                TcpClient connection = await listener.AcceptTcpClientAsync();
                _ = Task.Run(() => Serve(connection, certificate));
            }
        }

        #region Certificate
        private static X509Certificate2 MakeCertificate()
        {
            using (ECDsa key = ECDsa.Create())
            {
                CertificateRequest request = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256);
                using (X509Certificate2 certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1)))
                {
                    return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pfx), null);
                }
            }
        }
        #endregion

        #region Connection
        private static async Task Serve(TcpClient connection, X509Certificate2 certificate)
        {
            try
            {
                using (connection)
                {
                    Stream stream = connection.GetStream();
                    if (certificate != null)
                    {
                        SslStream sslStream = new SslStream(stream);
                        await sslStream.AuthenticateAsServerAsync(certificate);
                        stream = sslStream;
                    }

                    //read the upgrade request up to its blank line, and answer it
                    StringBuilder request = new StringBuilder();
                    while (request.Length < 4 || request.ToString(request.Length - 4, 4) != "\r\n\r\n")
                    {
                        int nByte = stream.ReadByte();
                        if (nByte < 0)
                        {
                            return;
                        }
                        request.Append((char)nByte);
                    }
                    string sKey = Regex.Match(request.ToString(), @"Sec-WebSocket-Key:\s*(\S+)", RegexOptions.IgnoreCase).Groups[1].Value;
                    string sAccept = Convert.ToBase64String(SHA1.HashData(Encoding.ASCII.GetBytes(sKey + WEBSOCKET_GUID)));
                    byte[] response = Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + sAccept + "\r\n\r\n");
                    await stream.WriteAsync(response);

                    //echo every message until a close
                    WebSocket socket = WebSocket.CreateFromStream(stream, true, null, TimeSpan.FromSeconds(30));
                    byte[] buffer = new byte[4096];
                    while (true)
                    {
                        WebSocketReceiveResult result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                        if (result.MessageType == WebSocketMessageType.Close)
                        {
                            await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                            return;
                        }
                        await socket.SendAsync(new ArraySegment<byte>(buffer, 0, result.Count), result.MessageType, result.EndOfMessage, CancellationToken.None);
                    }
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(string.Format("[Serve]Exception Error: {0}", e.Message));
            }
        }
        #endregion
    }
}
