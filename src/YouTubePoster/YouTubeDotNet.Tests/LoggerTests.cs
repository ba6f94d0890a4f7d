using System;
using System.IO;
using Xunit;
using YouTubeV3;

namespace YouTubeDotNet.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void JobsWriteTheirLinesToTheLogFile()
        {
            string strRoot = "YouTubeDotNetTests\\Log" + Guid.NewGuid().ToString("N");
            new YouTube(strRoot, "client-1", "Tests", "secret-1", "http://localhost/callback");
            using (StreamReader reader = new StreamReader(new FileStream(YouTubeLogger.GetLogFullPath(), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                Assert.Contains("YouTube; strRegRoot: " + strRoot + Environment.NewLine, reader.ReadToEnd());
            }
        }
    }
}
