// Stand-in for the control processor's error log from the Crestron SDK, which no registry serves:
// each message goes to standard error.
using System;

namespace Crestron.SimplSharp
{
    public static class ErrorLog
    {
        public static void Error(string sMessage)
        {
            Console.Error.WriteLine(sMessage);
        }
    }
}
