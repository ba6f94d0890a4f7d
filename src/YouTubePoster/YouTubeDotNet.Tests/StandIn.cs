/*
 * Builds each test's YouTube under YouTubeDotNetTests with fixed client values, and signs in by
 * doing the browser's part over HTTP: fetch the authorization address and hand its redirect back
 * to YouTube.
 */
using System.Net.Http;
using YouTubeV3;

namespace YouTubeDotNet.Tests
{
    // Plays the user and the browser against the stand-in for Google's servers (stubs/googleapis).
    internal static class StandIn
    {
        public const string REDIRECT_URI = "http://localhost/callback";

        public static YouTube NewYouTube(string strRegRoot)
        {
            return new YouTube("YouTubeDotNetTests\\" + strRegRoot, "client-1", "Tests", "secret-1", REDIRECT_URI);
        }

        // The address that the sign-in page sends the browser to.
        public static string Browse(string strURL)
        {
            // Redirects are not followed, so the Location header, which carries the code or the
            // error, can be read.
            using (HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
            {
                return client.GetAsync(strURL).Result.Headers.Location.ToString();
            }
        }

        public static YouTube SignIn(string strRegRoot, string strEMail = "user@example.com")
        {
            YouTube youTube = NewYouTube(strRegRoot);
            string strURL = null;
            youTube.CreateOAuth2AuthorizationURL(ref strURL);
            // login_hint picks the e-mail of the account that the sign-in page signs in.
            string strCallback = Browse(strURL + "&login_hint=" + strEMail);
            if (!youTube.StartsWithCallbackURL(strCallback) || !youTube.ObtainAccessInfoFromURL(strCallback))
            {
                throw new System.Exception("sign-in failed: " + youTube.GetErrorString());
            }
            return youTube;
        }
    }
}
