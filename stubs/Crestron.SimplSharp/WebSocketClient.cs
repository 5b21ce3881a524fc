// Stand-in for the WebSocket client of the Crestron SDK, which no registry serves: only what SSLClass calls,
// handed on to System.Net.WebSockets.ClientWebSocket and blocking, since SSLClass calls it synchronously.
using System;
using System.IO;
using System.Net.WebSockets;
using System.Threading;

namespace Crestron.SimplSharp.CrestronWebSocketClient
{
    public class WebSocketClient
    {
        #region Result codes and packet types
        public enum WEBSOCKET_RESULT_CODES
        {
            WEBSOCKET_CLIENT_SUCCESS = 0,
            WEBSOCKET_CLIENT_FAILED = 1
        }

        public enum WEBSOCKET_PACKET_TYPES
        {
            LWS_WS_OPCODE_07__TEXT_FRAME = 1,
            LWS_WS_OPCODE_07__BINARY_FRAME = 2
        }
        #endregion

        #region Settings
        public string Host { get; set; }
        public string URL { get; set; }
        public int Port { get; set; }
        public bool SSL { get; set; }
        public string Origin { get; set; }
        public bool VerifyServerCertificate { get; set; }
        #endregion

        private ClientWebSocket socket = null;

        public bool Connected
        {
            get { return socket != null && socket.State == WebSocketState.Open; }
        }

        #region Connect
        public WEBSOCKET_RESULT_CODES ConnectEx()
        {
            socket = new ClientWebSocket();
            if (!string.IsNullOrEmpty(Origin))
            {
                socket.Options.SetRequestHeader("Origin", Origin);
            }
            if (!VerifyServerCertificate)
            {
                socket.Options.RemoteCertificateValidationCallback = (sender, certificate, chain, errors) => true;
            }

            try
            {
                Uri uri = new UriBuilder(SSL ? "wss" : "ws", Host, Port, URL).Uri;
                socket.ConnectAsync(uri, CancellationToken.None).GetAwaiter().GetResult();
                return WEBSOCKET_RESULT_CODES.WEBSOCKET_CLIENT_SUCCESS;
            }
            catch (WebSocketException e)
            {
                ErrorLog.Error(string.Format("[ConnectEx]Exception Error: {0}", e.Message));
                return WEBSOCKET_RESULT_CODES.WEBSOCKET_CLIENT_FAILED;
            }
        }
        #endregion

        #region Send and receive
        public WEBSOCKET_RESULT_CODES Send(byte[] data, uint length, WEBSOCKET_PACKET_TYPES type)
        {
            WebSocketMessageType messageType = type == WEBSOCKET_PACKET_TYPES.LWS_WS_OPCODE_07__TEXT_FRAME ? WebSocketMessageType.Text : WebSocketMessageType.Binary;
            socket.SendAsync(new ArraySegment<byte>(data, 0, (int)length), messageType, true, CancellationToken.None).GetAwaiter().GetResult();
            return WEBSOCKET_RESULT_CODES.WEBSOCKET_CLIENT_SUCCESS;
        }

        public WEBSOCKET_RESULT_CODES Receive(ref byte[] data, ref WEBSOCKET_PACKET_TYPES type)
        {
            try
            {
                MemoryStream message = new MemoryStream();
                byte[] buffer = new byte[4096];
                WebSocketReceiveResult result;
                do
                {
                    result = socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).GetAwaiter().GetResult();
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        return WEBSOCKET_RESULT_CODES.WEBSOCKET_CLIENT_FAILED;
                    }
                    message.Write(buffer, 0, result.Count);
                }
                while (!result.EndOfMessage);

                data = message.ToArray();
                type = result.MessageType == WebSocketMessageType.Text ? WEBSOCKET_PACKET_TYPES.LWS_WS_OPCODE_07__TEXT_FRAME : WEBSOCKET_PACKET_TYPES.LWS_WS_OPCODE_07__BINARY_FRAME;
                return WEBSOCKET_RESULT_CODES.WEBSOCKET_CLIENT_SUCCESS;
            }
            catch (Exception e)
            {
                ErrorLog.Error(string.Format("[Receive]Exception Error: {0}", e.Message));
                socket.Abort();
                return WEBSOCKET_RESULT_CODES.WEBSOCKET_CLIENT_FAILED;
            }
        }
        #endregion

        #region Disconnect
        public WEBSOCKET_RESULT_CODES Disconnect()
        {
            socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).GetAwaiter().GetResult();
            return WEBSOCKET_RESULT_CODES.WEBSOCKET_CLIENT_SUCCESS;
        }
        #endregion
    }
}
