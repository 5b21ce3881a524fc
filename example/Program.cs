// Does the part of the SIMPL+ program that loads SSLClass on a control processor, which doesn't exist here.
// Run as: dotnet run --project example -- <host> <port> [url] [origin] [ssl]
// Each line of standard input, its escapes decoded as in a SIMPL+ string literal, is sent to the device.
using System;
using System.Text.RegularExpressions;
using SSLInterface;

namespace Example
{
    public class Program
    {
        public static void Main(string[] args)
        {
            SSLClass ssl = new SSLClass();

            #region Events
            ssl.CustomSocketStatus += (sender, e) => Console.WriteLine("Status: " + ssl.SocketGetStatus);
            ssl.CustomSocketReceive += (sender, e) => Console.WriteLine("Received: " + ssl.ReceiveBuffer);
            ssl.CustomJSONPathParse += (sender, e) =>
            {
                Console.WriteLine("Paths: " + ssl.PathCount);
                for (int n = 1; n <= ssl.PathCount; n++)
                {
                    ssl.PathRefresh(n);
                    Console.WriteLine(string.Format("{0}: {1} | {2} | {3} | {4} | {5} | {6}", n, ssl.PathName, ssl.PathType, ssl.PathPreload, ssl.PathDownloadStatus, ssl.PathUploadStatus, ssl.PathUploadProgress));
                }
            };
            #endregion

            string sURL = args.Length > 2 ? args[2] : "/";
            string sOrigin = args.Length > 3 ? args[3] : "";
            ushort EnableSSL = args.Length > 4 ? Convert.ToUInt16(args[4]) : (ushort)0;
            Console.WriteLine("SocketConnectClient: " + ssl.SocketConnectClient(args[0], sURL, sOrigin, Convert.ToUInt16(args[1]), EnableSSL));

            string sLine;
            while ((sLine = Console.ReadLine()) != null)
            {
                Console.WriteLine("CustomSocketSend: " + ssl.CustomSocketSend(Regex.Unescape(sLine)));
            }

            Console.WriteLine("Disconnect: " + ssl.Disconnect());
        }
    }
}
