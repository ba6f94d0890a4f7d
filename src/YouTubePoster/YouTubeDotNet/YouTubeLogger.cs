/*
 * Appends diagnostic lines to a text file in the temp folder. The overloads format plain
 * exceptions, token errors and aggregate exceptions, with the compile-time type of the argument
 * choosing the overload. Each line passes through the locked string overload.
 */
using System;
using System.IO;
using Google.Apis.Auth.OAuth2.Responses;

namespace YouTubeV3
{
    public class YouTubeLogger
    {
        private static readonly object _lock = new object();

        public static string GetLogFullPath()
        {
            string strFilename = "YouTubeLog.txt";
            // GetTempPath ends with a directory separator, so plain concatenation yields a valid
            // file path.
            String strTempFilename = System.IO.Path.GetTempPath() + strFilename;
            return strTempFilename;
        }

        public static void Log(string strMessage)
        {
            // The lock serialises appends coming from upload callbacks and other threads in this
            // process.
            lock (_lock)
            {
                // I/O failures are swallowed so that a log write never interrupts the caller;
                // other exception types still propagate.
                try
                {
                    File.AppendAllText(GetLogFullPath(), strMessage + Environment.NewLine);
                }
                catch (IOException)
                {
                }
            }
        }

        public static void Log(Exception ex)
        {
            Log("---Exception---");
            Log("Type: " + (ex.GetType()?.ToString()));
            Log("Exception: " + ex.Message);
            Log("Stack Track: " + ex.StackTrace);
            Log("Exception Source: " + ex.Source);
            Log("Helplink : " + ex.HelpLink);
        }

        /// <summary>
        /// Logs the outer exception and then each inner one, adding the Error text of token
        /// failures, since .Result and Wait wrap those failures in an AggregateException.
        /// </summary>
        public static void Log(AggregateException ex)
        {
            Log("Exception: " + ex.Message);
            Log("Stack Track: " + ex.StackTrace);
            Log("Exception Source: " + ex.Source);
            Log("Helplink : " + ex.HelpLink);
            foreach (Exception innerException in ex.InnerExceptions)
            {
                Log("--------Exception----------");
                Log("Exception: " + innerException.Message);
                Log("Stack Track: " + innerException.StackTrace);
                Log("Exception Source: " + innerException.Source);
                Log("Helplink : " + innerException.HelpLink);
                if(innerException is TokenResponseException)
                {
                    var tokenResponseException = (TokenResponseException)innerException;
                    Log("Exception is TokenResponseException");
                    Log("Error: " + (tokenResponseException.Error?.ToString()));
                }
            }
        }

        public static void Log(TokenResponseException ex)
        {
            Log("---TokenResponseException---");
            Log("Error: " + (ex.Error?.ToString()));
            Log("Exception: " + ex.Message);
            Log("Stack Track: " + ex.StackTrace);
            Log("Exception Source: " + ex.Source);
            Log("Helplink : " + ex.HelpLink);
        }
    }
}
