/*
 * Builds a YouTube on a new random root and expects the log file to hold a line naming that root
 * once the constructor returns.
 */
using System;
using System.IO;
using Xunit;
using YouTubeV3;

namespace YouTubeDotNet.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void LogLinesGoToTheLogFile()
        {
            string strRoot = "Log" + Guid.NewGuid().ToString("N");
            StandIn.NewYouTube(strRoot);
            using (StreamReader reader = new StreamReader(new FileStream(YouTubeLogger.GetLogFullPath(), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                Assert.Contains("YouTube; strRegRoot: YouTubeDotNetTests\\" + strRoot + Environment.NewLine, reader.ReadToEnd());
            }
        }
    }
}
