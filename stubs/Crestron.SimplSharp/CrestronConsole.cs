// Stand-in for the control processor's console from the Crestron SDK, which no registry serves:
// each line goes to standard output.
using System;

namespace Crestron.SimplSharp
{
    public static class CrestronConsole
    {
        public static void PrintLine(string sMessage)
        {
            Console.WriteLine(sMessage);
        }
    }
}
