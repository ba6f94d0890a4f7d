using System;
using Xunit;
using YouTubeV3;

namespace YouTubeDotNet.Tests
{
    public class SignInTests
    {
        [Fact]
        public void AuthorizationURLCarriesClientRedirectAndScopes()
        {
            YouTube youTube = new YouTube("YouTubeDotNetTests\\Address", "client-1", "Tests", "secret-1", "http://localhost/callback");
            string strURL = null;
            Assert.False(youTube.GetUserAuthorizationURL(ref strURL));

            Assert.True(youTube.CreateOAuth2AuthorizationURL(ref strURL));
            string strQuery = Uri.UnescapeDataString(strURL);
            Assert.Contains("client_id=client-1&", strQuery);
            Assert.Contains("redirect_uri=http://localhost/callback&", strQuery);
            foreach (string strScope in new[] { YouTubeDefines.YOUTUBE_SCOPE, YouTubeDefines.GOOGLEDRIVE_SCOPE, YouTubeDefines.EMAIL_SCOPE, "https://www.googleapis.com/auth/youtubepartner" })
            {
                Assert.Contains(strScope, strQuery);
            }
            string strAgain = null;
            Assert.True(youTube.GetUserAuthorizationURL(ref strAgain));
            Assert.Equal(strURL, strAgain);
        }
    }
}
