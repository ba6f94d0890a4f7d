/*
 * Uploads a random video with captions and checks the stored copies, and checks that a canceled
 * upload fails. The class is its own IProgress: it keeps the last percent reported and answers
 * cancel from a flag. xUnit builds a new instance for each test, so the flag set in one test never
 * reaches the other.
 */
using System;
using System.IO;
using Xunit;
using YouTubeV3;

namespace YouTubeDotNet.Tests
{
    public class UploadTests : IProgress
    {
        /// <summary>
        /// Stays at -1 until a report arrives, so the check for 100.0 shows that a final report was
        /// made.
        /// </summary>
        private double m_dPercent = -1;
        private bool m_bCanceled = false;

        void IProgress.SetProgress(double dPercent)
        {
            m_dPercent = dPercent;
        }

        bool IProgress.GetCanceled()
        {
            return m_bCanceled;
        }

        private bool Upload(YouTube youTube, byte[] video, string strCaptions)
        {
            string strFile = Path.GetTempFileName();
            File.WriteAllBytes(strFile, video);
            File.WriteAllText(strFile + ".srt", strCaptions);
            // Category term 22, unlisted, comments allowed; the captions file sits beside the
            // video with .srt added.
            bool bOK = youTube.UploadFile(strFile, "Title", "Description", "one,two", "22", strFile + ".srt",
                YouTube.Privacy.Unlisted, YouTube.Comments.Comments_Allowed, true, true, this, "tests");
            File.Delete(strFile);
            File.Delete(strFile + ".srt");
            return bOK;
        }

        [Fact]
        public void UploadPostsTheVideoAndItsCaptions()
        {
            YouTube youTube = StandIn.SignIn("Upload");
            byte[] video = new byte[6000000];
            new Random().NextBytes(video);
            Assert.True(Upload(youTube, video, "1\n00:00:00,000 --> 00:00:01,000\nHello\n"), youTube.GetErrorString());
            Assert.Equal(100.0, m_dPercent);

            string strURL = null;
            Assert.True(youTube.GetUploadURL(ref strURL));
            Assert.StartsWith("https://www.youtube.com/watch?v=", strURL);
            // The id is everything after the first = in the watch address.
            string strId = strURL.Substring(strURL.IndexOf('=') + 1);
            string strData = Environment.GetEnvironmentVariable("GOOGLEAPIS_DATA");
            // GOOGLEAPIS_DATA names the folder where the server is expected to keep the video
            // under its id and the captions under the id plus .caption.
            Assert.Equal(video, File.ReadAllBytes(Path.Combine(strData, strId)));
            Assert.Equal("1\n00:00:00,000 --> 00:00:01,000\nHello\n", File.ReadAllText(Path.Combine(strData, strId + ".caption")));
        }

        [Fact]
        public void CanceledUploadStops()
        {
            YouTube youTube = StandIn.SignIn("Cancel");
            m_bCanceled = true;
            Assert.False(Upload(youTube, new byte[1000], ""));
            Assert.NotNull(youTube.GetError());
        }
    }
}
