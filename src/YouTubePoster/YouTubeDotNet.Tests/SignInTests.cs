/*
 * Checks the authorization address: none exists before it is created, and the created one carries
 * the client, the redirect address and all four scopes.
 */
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
            YouTube youTube = StandIn.NewYouTube("Address");
            string strURL = null;
            // This fails before CreateOAuth2AuthorizationURL, because no address has been made
            // yet.
            Assert.False(youTube.GetUserAuthorizationURL(ref strURL));

            Assert.True(youTube.CreateOAuth2AuthorizationURL(ref strURL));
            // The address is unescaped so the redirect address and scopes can be matched as plain
            // text.
            string strQuery = Uri.UnescapeDataString(strURL);
            Assert.Contains("client_id=client-1&", strQuery);
            Assert.Contains("redirect_uri=" + StandIn.REDIRECT_URI + "&", strQuery);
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
