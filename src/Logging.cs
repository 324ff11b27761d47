using System;
using Serilog;
using Serilog.Configuration;

namespace CloudCanvas
{

    /// <summary>
    /// Writes every message both to the console and to the Serilog static logger.
    /// </summary>
    public class Logging
    {

        public static void Debug(string outputStr)
        {
            Console.WriteLine(outputStr);
            Log.Debug(outputStr);
        }


        public static void Warning(string outputStr)
        {
            Console.WriteLine(outputStr);
            Log.Warning(outputStr);
        }

        public static void Error(string outputStr, Exception e)
        {
            // Console.WriteLine treats outputStr as a format string with e as its argument, so
            // braces in the message are interpreted.
            Console.WriteLine(outputStr, e);
            Log.Error(outputStr, e);
        }
    }
}
