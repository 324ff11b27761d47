/*
 * Writes each message both to the console and to the static Serilog logger, at debug, warning or
 * error level. Error also passes the exception itself to Serilog.
 */
using System;
using Serilog;
using Serilog.Configuration;

namespace CloudCanvas
{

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
            // The message is written as it is, followed by the exception.
            Console.WriteLine("{0} {1}", outputStr, e);
            Log.Error(e, outputStr);
        }
    }
}
