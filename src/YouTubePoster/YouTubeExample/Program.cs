/*
 * Builds a YouTube on a fixed registry root from the command-line client values, and with
 * --sign-out only clears the kept sign-in. Otherwise it loads the kept tokens when IsAuthenticated
 * reports some, or prints the authorization address and reads the callback address from the
 * console. It then prints the e-mail, the linked status and every category. With a file argument
 * it uploads that file as a private video under the first category's term, reporting progress
 * through a Program instance that never cancels.
 */
using System;
using System.IO;
using YouTubeV3;

namespace YouTubeExample
{
    // Signs in, or loads the kept sign-in, shows the account and uploads a file; or signs out.
    // Usage: YouTubeExample CLIENT_ID CLIENT_SECRET REDIRECT_URI [--sign-out | VIDEO_FILE [CAPTION_FILE]]
    internal class Program : IProgress
    {
        public void SetProgress(double dPercent)
        {
            Console.WriteLine("Uploaded: {0:0}%", dPercent);
        }

        public bool GetCanceled()
        {
            return false;
        }

        private static int Fail(YouTube youTube)
        {
            Console.WriteLine("Error: " + youTube.GetErrorString());
            return 1;
        }

        private static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.WriteLine("Usage: YouTubeExample CLIENT_ID CLIENT_SECRET REDIRECT_URI [--sign-out | VIDEO_FILE [CAPTION_FILE]]");
                // Exit codes: 2 for wrong usage, 1 for any failure through Fail, 0 otherwise.
                return 2;
            }
            YouTube youTube = new YouTube("Software\\YouTubeExample", args[0], "YouTubeExample", args[1], args[2]);
            // --sign-out counts only as the fourth argument; anything else in that place is taken
            // as the video file.
            if (args.Length > 3 && args[3] == "--sign-out")
            {
                youTube.ClearAccessToken();
                Console.WriteLine("Signed out.");
                return 0;
            }
            if (youTube.IsAuthenticated())
            {
                if (!youTube.LoadAccessToken())
                {
                    return Fail(youTube);
                }
            }
            else
            {
                string strURL = null;
                youTube.CreateOAuth2AuthorizationURL(ref strURL);
                Console.WriteLine("Sign in at this address, then enter the address that the browser is sent to:");
                Console.WriteLine(strURL);
                // ReadLine gives null at the end of input, so an empty string is passed instead.
                if (!youTube.ObtainAccessInfoFromURL(Console.ReadLine() ?? string.Empty))
                {
                    return Fail(youTube);
                }
            }

            string strEMail = null;
            // Neither call is checked, so a failure here does not stop the program.
            youTube.ObtainUserEMail();
            youTube.GetUserEMail(ref strEMail);
            Console.WriteLine("E-mail: " + strEMail);
            Console.WriteLine("Linked: " + youTube.IsLinkedAccount());
            int nCount = 0;
            string strLabel = null, strTerm = null, strCategory = null;
            if (!youTube.GetCategories(ref nCount))
            {
                return Fail(youTube);
            }
            for (int i = 0; i < nCount; i++)
            {
                youTube.GetCategory(i, ref strLabel, ref strTerm);
                Console.WriteLine("Category {0}: {1}", strTerm, strLabel);
                // Keeps the first term listed; with no categories it stays null and is passed to
                // UploadFile as it is.
                strCategory = strCategory ?? strTerm;
            }

            if (args.Length > 3)
            {
                string strWatchURL = null;
                if (!youTube.UploadFile(args[3], Path.GetFileNameWithoutExtension(args[3]), "Posted by YouTubeExample", "YouTubeExample", strCategory,
                    args.Length > 4 ? args[4] : null, YouTube.Privacy.Private, YouTube.Comments.Comments_Allowed, true, true, new Program(), "YouTubeExample"))
                {
                    return Fail(youTube);
                }
                youTube.GetUploadURL(ref strWatchURL);
                Console.WriteLine("Watch: " + strWatchURL);
            }
            return 0;
        }
    }
}
