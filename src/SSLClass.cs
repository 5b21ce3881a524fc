/*
 * Wraps a Crestron WebSocketClient for a send-and-reply exchange with one server, and turns JSON
 * lists from that server into typed lists plus flat public fields. A calling program reads those
 * fields one entry at a time. SocketConnectClient opens the connection, CustomSocketSend sends a
 * Latin-1 binary frame and reads one reply, and Disconnect closes it; each reports its outcome
 * through SocketGetStatus and the CustomSocketStatus event. A reply with a fixed prefix goes
 * straight to PathsJSON, which raises CustomJSONPathParse when the path list changed; any other
 * reply is left in ReceiveBuffer and announced by CustomSocketReceive. For mounts, paths,
 * downloads, uploads, bookmarks and meeting sessions, the matching JSON method must run first to
 * fill the list and its count; the matching Refresh method then copies entry n, counted from 1,
 * into the flat fields.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Crestron.SimplSharp;
using Crestron.SimplSharp.CrestronWebSocketClient;
using Newtonsoft.Json;

namespace SSLInterface
{
    /// <summary>
    /// Results are handed to the caller through public fields that later calls overwrite, and the
    /// methods update them without any locking.
    /// </summary>
    public class SSLClass
    {
        #region Private constant
        //region Connect status constant
        private const ushort ETH_STATUS_NO_CONNECT = 0;
        /// <summary>
        /// Status codes stored in SocketGetStatus; the methods of this class themselves pass only
        /// NO_CONNECT (0), CONNECTED (2) and CONNECTION_FAILED (3) to SocketStatusTrigger.
        /// </summary>
        private const ushort ETH_STATUS_WAITING = 1;
        private const ushort ETH_STATUS_CONNECTED = 2;
        private const ushort ETH_STATUS_CONNECTION_FAILED = 3;
        private const ushort ETH_STATUS_CONNECTION_BROKEN_REMOTELY = 4;
        private const ushort ETH_STATUS_CONNECTION_BROKEN_LOCALLY = 5;
        private const ushort ETH_STATUS_DNS_LOOKUP = 6;
        private const ushort ETH_STATUS_DNS_LOOKUP_FAILED = 7;
        private const ushort ETH_STATUS_DNS_LOOKUP_RESOLVED = 8;
        private const ushort ETH_STATUS_CABLE_UNPLUGGED = 9;
        #endregion

        #region WebSocket client
        /// <summary>
        /// Stays null until SocketConnectClient runs, which is why the send and disconnect paths
        /// test it before use; each connect call replaces it with a new instance.
        /// </summary>
        private WebSocketClient client = null;
        #endregion

        //Receive Buffer
        public string ReceiveBuffer = null;

        //socket status flag
        public ushort SocketGetStatus = ETH_STATUS_NO_CONNECT;

        #region Event handlers
        /// <summary>
        /// Raised by CustomSocketSend after a reply without the path prefix has been decoded into
        /// ReceiveBuffer; the event arguments are empty, so handlers read that field.
        /// </summary>
        public event EventHandler CustomSocketReceive;
        /// <summary>
        /// Raised by SocketStatusTrigger only when the stored status actually changes; handlers
        /// read SocketGetStatus for the new value.
        /// </summary>
        public event EventHandler CustomSocketStatus;
        /// <summary>
        /// Raised by PathsJSON when the freshly parsed path list differs from the snapshot held in
        /// oldPaths.
        /// </summary>
        public event EventHandler CustomJSONPathParse;
        #endregion

        #region Date time variable
        /// <summary>
        /// Filled by ConvertTimeStamp with the UTC parts of the last converted timestamp; they keep
        /// their old values when a conversion fails.
        /// </summary>
        public short dateYear;
        public short dateMonth;
        public short dateDay;
        public short dateHour;
        public short dateMinute;
        public short dateSecond;
        #endregion

        #region SSL Class Data
        #region Mount List Data
        /// <summary>
        /// One element of the JSON array given to MountsJSON; the attributes map the lowercase JSON
        /// keys, so for example perms lands in Permissions.
        /// </summary>
        public class MountData
        {
            [JsonProperty("name")]
            public string Name { get; set; }

            [JsonProperty("id")]
            public string ID { get; set; }

            [JsonProperty("type")]
            public string Type { get; set; }

            [JsonProperty("status")]
            public string Status { get; set; }

            [JsonProperty("perms")]
            public string Permissions { get; set; }
        }

        /// <summary>
        /// Copies of one MountData entry, set by MountRefresh; MountCount is set by MountsJSON and
        /// gives the valid range 1 to MountCount for that call.
        /// </summary>
        public string MountName;
        public string MountID;
        public string MountType;
        public string MountStatus;
        public string MountPermissions;
        public short MountCount;
        #endregion

        /// <summary>
        /// One element of the path list. When a key is missing from the JSON, its string property
        /// stays null and its numeric property stays 0, and the fallback order in PathRefresh
        /// depends on exactly those defaults.
        /// </summary>
        public class PathData
        {
            [JsonProperty("name")]
            public string Name { get; set; }

            [JsonProperty("type")]
            public string Type { get; set; }

            [JsonProperty("preload")]
            public short Preload { get; set; }

            [JsonProperty("downloadStatus")]
            public string DownloadStatus { get; set; }

            [JsonProperty("USBUploadStatus")]
            public string USBUploadStatus { get; set; }

            [JsonProperty("FTPUploadStatus")]
            public string FTPUploadStatus { get; set; }

            [JsonProperty("dropboxUploadStatus")]
            public string dropboxUploadStatus { get; set; }

            [JsonProperty("gdriveUploadStatus")]
            public string gdriveUploadStatus { get; set; }

            [JsonProperty("boxUploadStatus")]
            public string boxUploadStatus { get; set; }

            [JsonProperty("jianguoyunUploadStatus")]
            public string jianguoyunUploadStatus { get; set; }

            [JsonProperty("netdrive0UploadStatus")]
            public string netdrive0UploadStatus { get; set; }

            [JsonProperty("netdrive1UploadStatus")]
            public string netdrive1UploadStatus { get; set; }

            [JsonProperty("netdrive2UploadStatus")]
            public string netdrive2UploadStatus { get; set; }

            [JsonProperty("netdrive3UploadStatus")]
            public string netdrive3UploadStatus { get; set; }

            [JsonProperty("netdrive4UploadStatus")]
            public string netdrive4UploadStatus { get; set; }

            [JsonProperty("netdrive5UploadStatus")]
            public string netdrive5UploadStatus { get; set; }

            [JsonProperty("netdrive6UploadStatus")]
            public string netdrive6UploadStatus { get; set; }

            [JsonProperty("netdrive7UploadStatus")]
            public string netdrive7UploadStatus { get; set; }

            [JsonProperty("netdrive8UploadStatus")]
            public string netdrive8UploadStatus { get; set; }

            [JsonProperty("netdrive9UploadStatus")]
            public string netdrive9UploadStatus { get; set; }

            [JsonProperty("USBUploadProgress")]
            public short USBUploadProgress { get; set; }

            [JsonProperty("FTPUploadProgress")]
            public short FTPUploadProgress { get; set; }

            [JsonProperty("dropboxUploadProgress")]
            public short dropboxUploadProgress { get; set; }

            [JsonProperty("gdriveUploadProgress")]
            public short gdriveUploadProgress { get; set; }

            [JsonProperty("boxUploadProgress")]
            public short boxUploadProgress { get; set; }

            [JsonProperty("jianguoyunUploadProgress")]
            public short jianguoyunUploadProgress { get; set; }

            [JsonProperty("netdrive0UploadProgress")]
            public short netdrive0UploadProgress { get; set; }

            [JsonProperty("netdrive1UploadProgress")]
            public short netdrive1UploadProgress { get; set; }

            [JsonProperty("netdrive2UploadProgress")]
            public short netdrive2UploadProgress { get; set; }

            [JsonProperty("netdrive3UploadProgress")]
            public short netdrive3UploadProgress { get; set; }

            [JsonProperty("netdrive4UploadProgress")]
            public short netdrive4UploadProgress { get; set; }

            [JsonProperty("netdrive5UploadProgress")]
            public short netdrive5UploadProgress { get; set; }

            [JsonProperty("netdrive6UploadProgress")]
            public short netdrive6UploadProgress { get; set; }

            [JsonProperty("netdrive7UploadProgress")]
            public short netdrive7UploadProgress { get; set; }

            [JsonProperty("netdrive8UploadProgress")]
            public short netdrive8UploadProgress { get; set; }

            [JsonProperty("netdrive9UploadProgress")]
            public short netdrive9UploadProgress { get; set; }
        }

        /// <summary>
        /// Replaced as a whole by each successful MountsJSON call.
        /// </summary>
        public List<MountData> Mounts = new List<MountData>();
        public List<PathData> Paths = new List<PathData>();
        /// <summary>
        /// Snapshot of the last path list that raised CustomJSONPathParse; it starts empty, so the
        /// first non-empty list always counts as a change.
        /// </summary>
        public List<PathData> oldPaths = new List<PathData>();
        /// <summary>
        /// Flat copies of one PathData entry filled by PathRefresh; PathUploadStatus and
        /// PathUploadProgress hold whichever upload target wins the fallback order there.
        /// </summary>
        public string PathName;
        public string PathType;
        public short PathPreload;
        public string PathDownloadStatus;
        public string PathUploadStatus;
        public short PathUploadProgress;
        /// <summary>
        /// PathCount is the size of the latest parse and oldPathCount the size of the snapshot it
        /// was compared with.
        /// </summary>
        public short PathCount;
        public short oldPathCount;

        #region Download Data
        /// <summary>
        /// Download entry; the JSON filename key lands in Name.
        /// </summary>
        public class DownloadData
        {
            [JsonProperty("filename")]
            public string Name { get; set; }

            [JsonProperty("status")]
            public string Status { get; set; }

            [JsonProperty("preload")]
            public short Preload { get; set; }
        }

        /// <summary>
        /// Filled by DownloadsJSON with entries whose status is abort already removed, so
        /// DownloadCount and the indexes used by DownloadRefresh refer to the filtered list.
        /// </summary>
        public List<DownloadData> Downloads = new List<DownloadData>();
        public string DownloadName;
        public string DownloadStatus;
        public short DownloadPreload;
        public short DownloadCount;
        #endregion

        #region Upload Data
        /// <summary>
        /// Upload entry; the JSON file key lands in Name, and index, sessionid and presentationid
        /// are read as short numbers.
        /// </summary>
        public class UploadData
        {
            [JsonProperty("file")]
            public string Name { get; set; }

            [JsonProperty("status")]
            public string Status { get; set; }

            [JsonProperty("progress")]
            public short Progress { get; set; }

            [JsonProperty("index")]
            public short Index { get; set; }

            [JsonProperty("target")]
            public string Target { get; set; }

            [JsonProperty("sessionid")]
            public short SessionID { get; set; }

            [JsonProperty("presentationid")]
            public short PresentationID { get; set; }

            [JsonProperty("uid")]
            public string UID { get; set; }

            [JsonProperty("option")]
            public string Option { get; set; }
        }

        /// <summary>
        /// Filled by UploadsJSON with entries whose status is aborted already removed.
        /// </summary>
        public List<UploadData> Uploads = new List<UploadData>();
        public string UploadName;
        public string UploadStatus;
        public short UploadProgress;
        public short UploadIndex;
        public string UploadTarget;
        public short UploadSessionID;
        public short UploadPresentationID;
        public string UploadUID;
        public string UploadOption;
        public short UploadCount;
        #endregion

        #region Bookmarks Data
        /// <summary>
        /// Single bookmark; its JSON keys are uppercase NAME and URL.
        /// </summary>
        public class Bookmark
        {
            [JsonProperty("NAME")]
            public string NAME { get; set; }

            [JsonProperty("URL")]
            public string URL { get; set; }
        }

        /// <summary>
        /// Wrapper object holding the bookmarks array. The JSON text is a list of these wrappers,
        /// and every bookmark method works only on its first element.
        /// </summary>
        public class BookmarksData
        {
            [JsonProperty("bookmarks")]
            public List<Bookmark> BookmarksList { get; set; }
        }

        /// <summary>
        /// Outer list as parsed by BookmarksJSON and serialized again by WriteBookmarksJSONFile.
        /// </summary>
        public List<BookmarksData> Bookmarks = new List<BookmarksData>();
        public string BookmarksName;
        public string BookmarksURL;
        public short BookmarksCount;
        #endregion

        #region DX80 vMeeting
        /// <summary>
        /// Organizer object inside a session; vMeetingRefresh copies only its name.
        /// </summary>
        public class vmOrganizer
        {
            [JsonProperty("email")]
            public string Email { get; set; }

            [JsonProperty("name")]
            public string Name { get; set; }
        }

        /// <summary>
        /// One meeting session. The organizer key must be a JSON object, so vMeetingJSON rewrites
        /// one string form of it before parsing; private is read as a boolean and state as an
        /// unsigned number.
        /// </summary>
        public class vMeetingSessionData
        {
            [JsonProperty("organizer")]
            public vmOrganizer vmOrganizerData { get; set; }

            [JsonProperty("private")]
            public bool Private { get; set; }

            [JsonProperty("id")]
            public string SessionID { get; set; }

            [JsonProperty("subject")]
            public string Subject { get; set; }

            [JsonProperty("end")]
            public int EndTime { get; set; }

            [JsonProperty("start")]
            public int StartTime { get; set; }

            [JsonProperty("pin")]
            public int Pin { get; set; }

            [JsonProperty("state")]
            public UInt16 State { get; set; }
        }

        /// <summary>
        /// Replaced by each successful vMeetingJSON call; vmSessionDataCount gives the valid range
        /// for vMeetingRefresh.
        /// </summary>
        public List<vMeetingSessionData> vmSessionData = new List<vMeetingSessionData>();
        public string vMeetingOrganizer;
        public string vMeetingSubject;
        public string vMeetingSessionID;
        public UInt16 vMeetingPrivate;
        public int vMeetingStartTime;
        public int vMeetingEndTime;
        public int vMeetingCurrentTimestamp;
        public int vMeetingPIN;
        public UInt16 vMeetingState;
        public UInt16 vmSessionDataCount;
        #endregion

        #endregion

        #region Class constructor
        /// <summary>
        /// All state comes from field initialisers; no client exists until SocketConnectClient
        /// runs.
        /// </summary>
        public SSLClass()
        {

        }
        #endregion

        #region Convert TimeStamp to time
        /// <summary>
        /// Splits a count of seconds since the Unix epoch into the date fields above; negative
        /// values give dates before 1970.
        /// </summary>
        public void ConvertTimeStamp(int dUnixTimeStamp)
        {
            try
            {
                // Counting from the epoch in UTC makes the result independent of the controller's
                // time zone; for example 86400 gives 1970-01-02 00:00:00 and 90061 gives
                // 1970-01-02 01:01:01.
                DateTime dReturn = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                dReturn = dReturn.AddSeconds(dUnixTimeStamp);

                dateYear = Convert.ToInt16(dReturn.Year);
                dateMonth = Convert.ToInt16(dReturn.Month);
                dateDay = Convert.ToInt16(dReturn.Day);

                dateHour = Convert.ToInt16(dReturn.Hour);
                dateMinute = Convert.ToInt16(dReturn.Minute);
                dateSecond = Convert.ToInt16(dReturn.Second);
            }
            catch (Exception e)
            {
                // On failure the date fields keep whatever the previous conversion left in them.
                ErrorLog.Error(string.Format("[ConvertTimeStamp]Exception Error: {0}", e.Message));
            }
        }
        #endregion

        #region Socket status trigger
        /// <summary>
        /// Single place where the connection status is changed; every connect, send and disconnect
        /// path reports through it.
        /// </summary>
        public void SocketStatusTrigger(ushort Status)
        {
            ushort OldStatus;
            // The new status is stored before the event is raised, so it is kept even when raising
            // the event throws.
            OldStatus = SocketGetStatus;
            SocketGetStatus = Status;

            try
            {
                // Repeated reports of the same status raise nothing; for example two NO_CONNECT
                // reports in a row raise the event at most once.
                if (OldStatus != SocketGetStatus)
                {
                    // With no subscriber the event is null and this call throws; the catch below
                    // logs that and the status stays updated.
                    CustomSocketStatus(this, new EventArgs());
                }
            }
            catch (Exception e)
            {
                ErrorLog.Error(string.Format("[SocketStatusTrigger]Exception Error: {0}", e.Message));
            }
        }
        #endregion

        #region Connect Client
        /// <summary>
        /// Returns 0 when connected and -4 when the connection attempt fails or throws. Any nonzero
        /// EnableSSL turns SSL on, because Convert.ToBoolean maps 0 to false and everything else to
        /// true.
        /// </summary>
        public short SocketConnectClient(string sHost, string sURL, string sOrigin, UInt16 nPort, UInt16 EnableSSL)
        {
            // Any earlier client is replaced without being disconnected here, so Disconnect has to
            // run first to close it when reconnecting.
            client = new WebSocketClient();
            client.Host = sHost;
            client.URL = sURL;
            client.Port = nPort;
            client.SSL = Convert.ToBoolean(EnableSSL);
            client.Origin = sOrigin;
            client.VerifyServerCertificate = false;

            try
            {
                // Only WEBSOCKET_CLIENT_SUCCESS counts as connected; every other result code is
                // reported as a failed connection.
                WebSocketClient.WEBSOCKET_RESULT_CODES retCode = client.ConnectEx();

                if (retCode == WebSocketClient.WEBSOCKET_RESULT_CODES.WEBSOCKET_CLIENT_SUCCESS)
                {
                    SocketStatusTrigger(ETH_STATUS_CONNECTED);
                    return 0;
                }
                else
                {
                    SocketStatusTrigger(ETH_STATUS_CONNECTION_FAILED);
                    return -4;
                }
            }
            catch (Exception e)
            {
                ErrorLog.Error(string.Format("[SocketConnectClient]Exception Error: {0}", e.Message));
                SocketStatusTrigger(ETH_STATUS_CONNECTION_FAILED);
                return -4;
            }
        }
        #endregion

        #region Clear buffer
        /// <summary>
        /// Sets ReceiveBuffer to an empty string rather than back to null.
        /// </summary>
        public void ClearRxBuffer()
        {
            ReceiveBuffer = "";
        }
        #endregion

        #region Send data chunk
        /// <summary>
        /// Sends one message and reads one reply in the same call. Returns 0 after a reply, also
        /// when receiving or parsing throws; -10 when Send throws; -5 when there is no client, the
        /// client is not connected, or Receive reports a failure.
        /// </summary>
        public short CustomSocketSend(string data)
        {
            if (client != null)
            {
                if (client.Connected)
                {
                    // Latin-1 maps each character up to U+00FF to one byte, so "AB" becomes 2
                    // bytes and the byte count equals the string length. The length passes through
                    // Convert.ToUInt16, so a payload over 65535 bytes throws OverflowException
                    // before the send try block.
                    byte[] bData;
                    //encoding of data
                    bData = Encoding.GetEncoding("latin1").GetBytes(data);
                    //get length of data
                    uint dataLength = Convert.ToUInt16(bData.Length);

                    WebSocketClient.WEBSOCKET_RESULT_CODES retCode = default(WebSocketClient.WEBSOCKET_RESULT_CODES);    //return error code value variable
                    WebSocketClient.WEBSOCKET_PACKET_TYPES packetType = default(WebSocketClient.WEBSOCKET_PACKET_TYPES);  //packet type declarition

                    //send data to WS server
                    try
                    {
                        // Sent as a binary frame; the Connected check after it, not this result
                        // code, decides whether the status changes.
                        retCode = client.Send(bData, dataLength, WebSocketClient.WEBSOCKET_PACKET_TYPES.LWS_WS_OPCODE_07__BINARY_FRAME);
                    }
                    catch (Exception e)
                    {
                        ErrorLog.Error(string.Format("[CustomSocketSend]Send exception Error: {0}", e.Message));
                        SocketStatusTrigger(ETH_STATUS_NO_CONNECT);
                        return -10;
                    }

                    // A dropped connection is reported here, but the code still goes on to attempt
                    // the receive below.
                    if (!client.Connected)
                    {
                        SocketStatusTrigger(ETH_STATUS_NO_CONNECT);
                    }

                    //receive data from WS server
                    try
                    {
                        byte[] buffer = null;   //receive buffer variable (byte array type)
                        // buffer starts null and is filled through the ref parameter together with
                        // the packet type.
                        retCode = client.Receive(ref buffer, ref packetType);

                        if (retCode == WebSocketClient.WEBSOCKET_RESULT_CODES.WEBSOCKET_CLIENT_SUCCESS)
                        {
                            //decoding received buffer to string
                            ReceiveBuffer = Encoding.GetEncoding("latin1").GetString(buffer, 0, buffer.Length);

                            // A reply that begins with this fixed four-character prefix carries a
                            // path list after an eight-character header. A reply shorter than four
                            // characters makes Substring throw, and the catch below turns that
                            // into a return of 0.
                            if (ReceiveBuffer.Substring(0, 4) == "\n\u0001" + "Ë" + ">")
                            {
                                #region Parsing data pieces (ONLY PATH_USBUPLOAD)
                                // Strips the eight-character header so the remainder is the JSON
                                // text. This result reaches the caller only through PathsJSON and
                                // its event; ReceiveBuffer is emptied afterwards and
                                // CustomSocketReceive is not raised.
                                ReceiveBuffer = ReceiveBuffer.Remove(0, 8);
                                PathsJSON(ReceiveBuffer);
                                Array.Clear(buffer, 0, buffer.Length);
                                ReceiveBuffer = "";
                                #endregion
                            }
                            else
                            {
                                // The decoded string is already separate from the byte array, so
                                // clearing the bytes leaves ReceiveBuffer intact for the event
                                // handlers.
                                Array.Clear(buffer, 0, buffer.Length);
                                CustomSocketReceive(this, new EventArgs());
                            }

                            return 0;
                        }
                        else
                        {
                            // A failed receive is treated as a lost connection.
                            SocketStatusTrigger(ETH_STATUS_NO_CONNECT);
                            return -5;
                        }
                    }
                    catch (Exception e)
                    {
                        // Receive and parse failures, including an exception from an event
                        // handler, are logged but still reported as 0.
                        ErrorLog.Error(string.Format("[CustomSocketSend]Receive exception Error: {0}", e.Message));

                        return 0;
                    }
                }
                else
                {
                    // In this branch the client is known to be disconnected, so the status is
                    // always set to NO_CONNECT.
                    if (!client.Connected)
                    {
                        SocketStatusTrigger(ETH_STATUS_NO_CONNECT);
                    }

                    CrestronConsole.PrintLine("[CustomSocketSend]Client not valid or not connected!");

                    return -5;
                }
            }
            else
            {
                // client is null in this branch, so the status is set to NO_CONNECT.
                if (client == null || !client.Connected)
                {
                    SocketStatusTrigger(ETH_STATUS_NO_CONNECT);
                }

                CrestronConsole.PrintLine("[CustomSocketSend]Client not valid or not connected!");

                return -5;
            }
        }
        #endregion

        #region Disconnect from server
        /// <summary>
        /// Returns 0 on a clean close, -1 when the close reports an error, -5 when there was no
        /// client or it was already disconnected, and -6 on an exception. The status ends at
        /// NO_CONNECT in every case except a failed close that leaves the client connected.
        /// </summary>
        public short Disconnect()
        {
            //close connection
            try
            {
                if (client != null)
                {
                    if (client.Connected)
                    {
                        WebSocketClient.WEBSOCKET_RESULT_CODES retCode = client.Disconnect();

                        if (retCode == WebSocketClient.WEBSOCKET_RESULT_CODES.WEBSOCKET_CLIENT_SUCCESS)
                        {
                            SocketStatusTrigger(ETH_STATUS_NO_CONNECT);
                            return 0;
                        }
                        else
                        {
                            // After a failed close, the status changes only if the client did drop
                            // the connection anyway.
                            if (!client.Connected)
                            {
                                SocketStatusTrigger(ETH_STATUS_NO_CONNECT);
                            }

                            return -1;
                        }
                    }

                    // An existing client that is already disconnected also reports -5.
                    SocketStatusTrigger(ETH_STATUS_NO_CONNECT);

                    return -5;
                }
                else
                {
                    SocketStatusTrigger(ETH_STATUS_NO_CONNECT);

                    return -5;
                }
            }
            catch (Exception e)
            {
                ErrorLog.Error(string.Format("[Disconnect]Exception Error: {0}", e.Message));
                SocketStatusTrigger(ETH_STATUS_NO_CONNECT);

                return -6;
            }
        }
        #endregion

        #region Mount Data Process
        /// <summary>
        /// nIndex counts from 1, so 1 reads Mounts[0]. Zero or a value above MountCount throws
        /// ArgumentOutOfRangeException, which is not caught here, and MountsJSON must have filled
        /// the list first.
        /// </summary>
        public void MountRefresh(int nIndex)
        {
            MountName = Mounts[nIndex - 1].Name;
            MountID = Mounts[nIndex - 1].ID;
            MountType = Mounts[nIndex - 1].Type;
            MountStatus = Mounts[nIndex - 1].Status;
            MountPermissions = Mounts[nIndex - 1].Permissions;
        }

        /// <summary>
        /// Replaces Mounts with the parsed array and updates MountCount. Null input changes
        /// nothing, and a parse error is logged while the previous list and count stay.
        /// </summary>
        public void MountsJSON(string sJSONMountData)
        {
            if (sJSONMountData != null)
            {
                try
                {
                    var serializerConfig = new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    };
                    
                    // The JSON text null makes DeserializeObject return null; Mounts then becomes
                    // null and the Count call throws into the catch with MountCount unchanged.
                    Mounts = JsonConvert.DeserializeObject<List<MountData>>(sJSONMountData);
                    MountCount = Convert.ToInt16(Mounts.Count);
                }
                catch (Exception e)
                {
                    ErrorLog.Error(string.Format("[MountsSJON] Exception Error: {0}", e.Message));
                }
            }
        }
        #endregion

        #region Path Data Process
        /// <summary>
        /// Copies entry nIndex (counted from 1) into the Path fields, turning missing statuses into
        /// "" and a negative preload into 0; it has the same range rule as MountRefresh.
        /// </summary>
        public void PathRefresh(int nIndex)
        {
            PathName = Paths[nIndex - 1].Name;
            PathType = Paths[nIndex - 1].Type;
            if (Paths[nIndex - 1].Preload >= 0)
                PathPreload = Paths[nIndex - 1].Preload;
            else
                PathPreload = 0;

            if (Paths[nIndex - 1].DownloadStatus != null)
                PathDownloadStatus = Paths[nIndex - 1].DownloadStatus;
            else
                PathDownloadStatus = "";

            // Upload status comes from the first non-null target in the fixed order USB, FTP,
            // dropbox, gdrive, box, jianguoyun, then netdrive0 to netdrive9. If an entry reports
            // both a USB and an FTP status, the USB one wins.
            if (Paths[nIndex - 1].USBUploadStatus != null)
                PathUploadStatus = Paths[nIndex - 1].USBUploadStatus;
            else if (Paths[nIndex - 1].FTPUploadStatus != null)
                PathUploadStatus = Paths[nIndex - 1].FTPUploadStatus;
            else if (Paths[nIndex - 1].dropboxUploadStatus != null)
                PathUploadStatus = Paths[nIndex - 1].dropboxUploadStatus;
            else if (Paths[nIndex - 1].gdriveUploadStatus != null)
                PathUploadStatus = Paths[nIndex - 1].gdriveUploadStatus;
            else if (Paths[nIndex - 1].boxUploadStatus != null)
                PathUploadStatus = Paths[nIndex - 1].boxUploadStatus;
            else if (Paths[nIndex - 1].jianguoyunUploadStatus != null)
                PathUploadStatus = Paths[nIndex - 1].jianguoyunUploadStatus;
            else if (Paths[nIndex - 1].netdrive0UploadStatus != null)
                PathUploadStatus = Paths[nIndex - 1].netdrive0UploadStatus;
            else if (Paths[nIndex - 1].netdrive1UploadStatus != null)
                PathUploadStatus = Paths[nIndex - 1].netdrive1UploadStatus;
            else if (Paths[nIndex - 1].netdrive2UploadStatus != null)
                PathUploadStatus = Paths[nIndex - 1].netdrive2UploadStatus;
            else if (Paths[nIndex - 1].netdrive3UploadStatus != null)
                PathUploadStatus = Paths[nIndex - 1].netdrive3UploadStatus;
            else if (Paths[nIndex - 1].netdrive4UploadStatus != null)
                PathUploadStatus = Paths[nIndex - 1].netdrive4UploadStatus;
            else if (Paths[nIndex - 1].netdrive5UploadStatus != null)
                PathUploadStatus = Paths[nIndex - 1].netdrive5UploadStatus;
            else if (Paths[nIndex - 1].netdrive6UploadStatus != null)
                PathUploadStatus = Paths[nIndex - 1].netdrive6UploadStatus;
            else if (Paths[nIndex - 1].netdrive7UploadStatus != null)
                PathUploadStatus = Paths[nIndex - 1].netdrive7UploadStatus;
            else if (Paths[nIndex - 1].netdrive8UploadStatus != null)
                PathUploadStatus = Paths[nIndex - 1].netdrive8UploadStatus;
            else if (Paths[nIndex - 1].netdrive9UploadStatus != null)
                PathUploadStatus = Paths[nIndex - 1].netdrive9UploadStatus;
            else
                PathUploadStatus = "";

            // Progress uses the same order, but a missing key deserializes to 0, which passes the
            // >= 0 test. So USB progress wins unless it is negative: USB -1 and FTP 40 give 40,
            // while a missing USB value gives 0 even when FTP holds 40.
            if (Paths[nIndex - 1].USBUploadProgress >= 0)
                PathUploadProgress = Paths[nIndex - 1].USBUploadProgress;
            else if (Paths[nIndex - 1].FTPUploadProgress >= 0)
                PathUploadProgress = Paths[nIndex - 1].FTPUploadProgress;
            else if (Paths[nIndex - 1].dropboxUploadProgress >= 0)
                PathUploadProgress = Paths[nIndex - 1].dropboxUploadProgress;
            else if (Paths[nIndex - 1].gdriveUploadProgress >= 0)
                PathUploadProgress = Paths[nIndex - 1].gdriveUploadProgress;
            else if (Paths[nIndex - 1].boxUploadProgress >= 0)
                PathUploadProgress = Paths[nIndex - 1].boxUploadProgress;
            else if (Paths[nIndex - 1].jianguoyunUploadProgress >= 0)
                PathUploadProgress = Paths[nIndex - 1].jianguoyunUploadProgress;
            else if (Paths[nIndex - 1].netdrive0UploadProgress >= 0)
                PathUploadProgress = Paths[nIndex - 1].netdrive0UploadProgress;
            else if (Paths[nIndex - 1].netdrive1UploadProgress >= 0)
                PathUploadProgress = Paths[nIndex - 1].netdrive1UploadProgress;
            else if (Paths[nIndex - 1].netdrive2UploadProgress >= 0)
                PathUploadProgress = Paths[nIndex - 1].netdrive2UploadProgress;
            else if (Paths[nIndex - 1].netdrive3UploadProgress >= 0)
                PathUploadProgress = Paths[nIndex - 1].netdrive3UploadProgress;
            else if (Paths[nIndex - 1].netdrive4UploadProgress >= 0)
                PathUploadProgress = Paths[nIndex - 1].netdrive4UploadProgress;
            else if (Paths[nIndex - 1].netdrive5UploadProgress >= 0)
                PathUploadProgress = Paths[nIndex - 1].netdrive5UploadProgress;
            else if (Paths[nIndex - 1].netdrive6UploadProgress >= 0)
                PathUploadProgress = Paths[nIndex - 1].netdrive6UploadProgress;
            else if (Paths[nIndex - 1].netdrive7UploadProgress >= 0)
                PathUploadProgress = Paths[nIndex - 1].netdrive7UploadProgress;
            else if (Paths[nIndex - 1].netdrive8UploadProgress >= 0)
                PathUploadProgress = Paths[nIndex - 1].netdrive8UploadProgress;
            else if (Paths[nIndex - 1].netdrive9UploadProgress >= 0)
                PathUploadProgress = Paths[nIndex - 1].netdrive9UploadProgress;
            else
                PathUploadProgress = 0;
        }

        /// <summary>
        /// Parses the path list, updates PathCount and oldPathCount, and raises CustomJSONPathParse
        /// at most once per call when the list differs from the oldPaths snapshot. The snapshot is
        /// replaced only when the event fires, and CustomSocketSend also calls this method for
        /// prefixed replies.
        /// </summary>
        public void PathsJSON(string sJSONPathData)
        {
            if (sJSONPathData != null)
            {
                try
                {
                    var serializerConfig = new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    };

                    // Paths is replaced before the comparison, so handlers of the event already
                    // see the new list and its count.
                    Paths = JsonConvert.DeserializeObject<List<PathData>>(sJSONPathData);
                    PathCount = Convert.ToInt16(Paths.Count);
                    oldPathCount = Convert.ToInt16(oldPaths.Count);

                    // Equal counts are compared entry by entry in order on Name, Type, Preload and
                    // DownloadStatus. Upload statuses and progress are not compared, so a change
                    // that touches only upload fields raises no event.
                    if (PathCount == oldPathCount)
                    {
                        // The first differing entry fires the event and stops the loop. For
                        // example, with three entries where only the second one's DownloadStatus
                        // changed, i = 1 fires and oldPaths becomes a copy of the new list.
                        for (int i = 0; i < PathCount; i++)
                        {
                            if (Paths[i].Name == oldPaths[i].Name)
                            {
                                if (Paths[i].Type == oldPaths[i].Type)
                                {
                                    if (Paths[i].Preload == oldPaths[i].Preload)
                                    {
                                        if (Paths[i].DownloadStatus != oldPaths[i].DownloadStatus)
                                        {
                                            // new List copies the references, not the PathData
                                            // objects. Because PathsJSON assigns a freshly
                                            // deserialized list to Paths on each call, the objects
                                            // held by the snapshot are not reused by the next
                                            // parse.
                                            oldPaths = new List<PathData>(Paths);
                                            CustomJSONPathParse(this, new EventArgs());
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        oldPaths = new List<PathData>(Paths);
                                        CustomJSONPathParse(this, new EventArgs());
                                        break;
                                    }
                                    
                                }
                                else
                                {
                                    oldPaths = new List<PathData>(Paths);
                                    CustomJSONPathParse(this, new EventArgs());
                                    break;
                                }
                            }
                            else
                            {
                                oldPaths = new List<PathData>(Paths);
                                CustomJSONPathParse(this, new EventArgs());
                                break;
                            }
                        }
                    }
                    else
                    {
                        // A different count always counts as a change, including the first call
                        // while oldPaths is still empty. An empty list on the first call matches
                        // the count of 0 and raises nothing.
                        oldPaths = new List<PathData>(Paths);
                        CustomJSONPathParse(this, new EventArgs());
                    }
                }
                catch (Exception e)
                {
                    ErrorLog.Error(string.Format("[PathsJSON] Exception Error: {0}", e.Message));
                }
            }
        }
        #endregion

        #region Download Data Process
        /// <summary>
        /// Copies entry nIndex (counted from 1) as it stands; unlike PathRefresh, a missing name or
        /// status is copied as null.
        /// </summary>
        public void DownloadRefresh(int nIndex)
        {
            DownloadName = Downloads[nIndex - 1].Name;
            DownloadStatus = Downloads[nIndex - 1].Status;
            DownloadPreload = Downloads[nIndex - 1].Preload;
        }

        /// <summary>
        /// Returns the number of entries left after filtering, and 0 for null input or a parse
        /// error. After an error, Downloads keeps its previous contents.
        /// </summary>
        public short DownloadsJSON(string sJSONDownloadData)
        {
            if (sJSONDownloadData != null)
            {
                try
                {
                    var serializerConfig = new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    };

                    Downloads = JsonConvert.DeserializeObject<List<DownloadData>>(sJSONDownloadData);
                    // Entries whose status is exactly abort (case-sensitive) are removed, and i
                    // steps back after each removal so the entry that moved into that index is
                    // examined. For [ok, abort, abort, ok], index 1 is removed twice and the call
                    // returns 2.
                    for (int i = 0; i < Downloads.Count; i++)
                    {
                        if (Downloads[i].Status == "abort")
                        {
                            try
                            {
                                Downloads.RemoveAt(i);
                            }
                            catch (Exception e)
                            {
                                ErrorLog.Error(string.Format("[DownloadsJSON]Exception Error: {0}", e.Message));
                            }
                            i--;
                        }
                    }
                    DownloadCount = Convert.ToInt16(Downloads.Count);
                    return DownloadCount;
                }
                catch (Exception e)
                {
                    ErrorLog.Error(string.Format("[DownloadsJSON] Exception Error: {0}", e.Message));
                    return 0;
                }
            }
            else
            {
                return 0;
            }
        }
        #endregion

        #region Upload Data Process
        /// <summary>
        /// Copies entry nIndex (counted from 1) into the Upload fields, with no defaults for
        /// missing values.
        /// </summary>
        public void UploadRefresh(int nIndex)
        {
            UploadName = Uploads[nIndex - 1].Name;
            UploadStatus = Uploads[nIndex - 1].Status;
            UploadProgress = Uploads[nIndex - 1].Progress;
            UploadIndex = Uploads[nIndex - 1].Index;
            UploadTarget = Uploads[nIndex - 1].Target;
            UploadSessionID = Uploads[nIndex - 1].SessionID;
            UploadPresentationID = Uploads[nIndex - 1].PresentationID;
            UploadUID = Uploads[nIndex - 1].UID;
            UploadOption = Uploads[nIndex - 1].Option;
        }

        /// <summary>
        /// Works like DownloadsJSON, but removes entries whose status is exactly aborted and
        /// returns the filtered UploadCount.
        /// </summary>
        public short UploadsJSON(string sJSONUploadData)
        {
            if (sJSONUploadData != null)
            {
                try
                {
                    var serializerConfig = new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    };

                    Uploads = JsonConvert.DeserializeObject<List<UploadData>>(sJSONUploadData);
                    // Stepping i back after RemoveAt keeps consecutive aborted entries from being
                    // skipped.
                    for (int i = 0; i < Uploads.Count; i++)
                    {
                        if (Uploads[i].Status == "aborted")
                        {
                            try
                            {
                                Uploads.RemoveAt(i);
                            }
                            catch (Exception e)
                            {
                                ErrorLog.Error(string.Format("[UploadsJSON]Exception Error: {0}", e.Message));
                            }
                            i--;
                        }
                    }
                    UploadCount = Convert.ToInt16(Uploads.Count);
                    return UploadCount;
                }
                catch (Exception e)
                {
                    ErrorLog.Error(string.Format("[UploadsJSON] Exception Error: {0}", e.Message));
                    return 0;
                }
            }
            else
            {
                return 0;
            }
        }
        #endregion

        #region Bookmarks Data Process
        /// <summary>
        /// Reads only from the first wrapper element; nIndex counts from 1, and an index outside
        /// the list throws uncaught.
        /// </summary>
        public void BookmarksRefresh(int nIndex)
        {
            BookmarksName = Bookmarks[0].BookmarksList[nIndex - 1].NAME;
            BookmarksURL = Bookmarks[0].BookmarksList[nIndex - 1].URL;
        }

        /// <summary>
        /// Expects a JSON array whose first element holds the bookmarks array, such as
        /// [{"bookmarks":[...]}], and returns that inner count. An empty outer array or a missing
        /// bookmarks key throws at the count step; the call then returns 0 while Bookmarks already
        /// holds the new parse.
        /// </summary>
        public short BookmarksJSON(string sJSONBookmarksData)
        {
            if (sJSONBookmarksData != null)
            {
                try
                {
                    var serializerConfig = new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    };

                    Bookmarks = JsonConvert.DeserializeObject<List<BookmarksData>>(sJSONBookmarksData);
                    BookmarksCount = Convert.ToInt16(Bookmarks[0].BookmarksList.Count);
                    return BookmarksCount;
                }
                catch (Exception e)
                {
                    ErrorLog.Error(string.Format("[BookmarksJSON] Exception Error: {0}", e.Message));
                    return 0;
                }
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Appends to the first wrapper's list in memory only; BookmarksCount is not updated, and
        /// WriteBookmarksJSONFile is needed to get the updated JSON text.
        /// </summary>
        public void AddBookmark(string sName, string sURL)
        {
            //add
            try
            {
                Bookmarks[0].BookmarksList.Add(new Bookmark { NAME = sName, URL = sURL });
            }
            catch (Exception e)
            {
                ErrorLog.Error(string.Format("[AddBookmark]Exception Error: {0}", e.Message));
            }
        }

        /// <summary>
        /// nIndex counts from 1; an out-of-range index is logged and nothing is removed.
        /// BookmarksCount is not updated here either.
        /// </summary>
        public void DeleteBookmark(short nIndex)
        {
            //delete
            try
            {
                Bookmarks[0].BookmarksList.RemoveAt(nIndex - 1);
            }
            catch (Exception e)
            {
                ErrorLog.Error(string.Format("[DeleteBookmark]Exception Error: {0}", e.Message));
            }
        }

        /// <summary>
        /// Serializes the whole outer list back into the same shape that BookmarksJSON reads and
        /// returns the text; it writes no file itself and returns "" on error.
        /// </summary>
        public string WriteBookmarksJSONFile()
        {
            try
            {
                var serializerConfig = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                };

                string output = JsonConvert.SerializeObject(Bookmarks);
                return output;
            }
            catch (Exception e)
            {
                ErrorLog.Error(string.Format("[WriteBookmarksJSONFile]Exception Error: {0}", e.Message));
                return "";
            }
        }
        #endregion

        #region DX80 - vMeeting Session Data Process
        /// <summary>
        /// Copies session nIndex (counted from 1). Private becomes 1 or 0, and only the organizer's
        /// name is copied. A session without an organizer leaves vmOrganizerData null, which makes
        /// this call throw.
        /// </summary>
        public void vMeetingRefresh(int nIndex)
        {
            vMeetingOrganizer = vmSessionData[nIndex - 1].vmOrganizerData.Name;
            vMeetingSubject = vmSessionData[nIndex - 1].Subject;
            vMeetingSessionID = vmSessionData[nIndex - 1].SessionID;
            vMeetingPrivate = Convert.ToUInt16(vmSessionData[nIndex - 1].Private);
            vMeetingStartTime = vmSessionData[nIndex - 1].StartTime;
            vMeetingEndTime = vmSessionData[nIndex - 1].EndTime;
            vMeetingState = vmSessionData[nIndex - 1].State;
            vMeetingPIN = vmSessionData[nIndex - 1].Pin;
        }

        /// <summary>
        /// Whole seconds since 1970-01-01, measured from the current UTC time; the int cast drops
        /// the fraction.
        /// </summary>
        public int CurrentTimestamp()
        {
            return (int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
        }

        /// <summary>
        /// Returns the number of parsed sessions, and 0 for null input or a parse error; after an
        /// error the previous vmSessionData stays in place.
        /// </summary>
        public UInt16 vMeetingJSON(string sJSONvMeetingSessionData)
        {
            if (sJSONvMeetingSessionData != null)
            {
                try
                {
                    // Rewrites the exact text "organizer":"[]" (with no spaces) into an object
                    // with empty email and name, because a string value cannot be deserialized
                    // into vmOrganizer. Any other spacing is not matched and fails the parse.
                    string sJSONvMeetingSessionDataFiltered = sJSONvMeetingSessionData.Replace("\"organizer\":\"[]\"", "\"organizer\":{\"email\":\"\",\"name\":\"\"}");

                    var serializerConfig = new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    };

                    vmSessionData = JsonConvert.DeserializeObject<List<vMeetingSessionData>>(sJSONvMeetingSessionDataFiltered);
                    vmSessionDataCount = Convert.ToUInt16(vmSessionData.Count);
                    return vmSessionDataCount;
                }
                catch (Exception e)
                {
                    ErrorLog.Error(string.Format("[vMeetingJSON] Exception Error: {0}", e.Message));
                    return 0;
                }
            }
            else
            {
                return 0;
            }
        }
        #endregion
    }
}
