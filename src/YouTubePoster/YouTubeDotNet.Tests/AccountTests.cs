/*
 * Checks the YouTube account calls through StandIn: sign-in from a callback, kept tokens,
 * sign-out, e-mail, linked status, categories and refused callbacks. Each test uses its own root
 * name, and a second YouTube built on that name shows what the first one kept.
 */
using System.Text.RegularExpressions;
using Xunit;
using YouTubeV3;

namespace YouTubeDotNet.Tests
{
    public class AccountTests
    {
        [Fact]
        public void SignInFromCallbackKeepsTheTokens()
        {
            YouTube youTube = StandIn.SignIn("Callback");
            Assert.True(youTube.IsAuthenticated());
            // A fresh object on the same root is signed in too, so the tokens outlive the instance
            // that obtained them.
            Assert.True(StandIn.NewYouTube("Callback").IsAuthenticated());
        }

        [Fact]
        public void StoredSignInConnectsWithTheKeptRefreshToken()
        {
            StandIn.SignIn("Stored");
            YouTube youTube = StandIn.NewYouTube("Stored");
            Assert.True(youTube.IsAuthenticated());
            Assert.True(youTube.LoadAccessToken());
        }

        [Fact]
        public void SignOutForgetsTheTokens()
        {
            YouTube youTube = StandIn.SignIn("SignOut");
            Assert.True(youTube.ClearAccessToken());
            Assert.False(youTube.IsAuthenticated());
            // Clearing must drop the kept tokens as well, or this fresh object would still be
            // signed in.
            Assert.False(StandIn.NewYouTube("SignOut").IsAuthenticated());
        }

        [Fact]
        public void UserEMailIsTheSignedInAccount()
        {
            YouTube youTube = StandIn.SignIn("EMail", "someone@example.com");
            string strEMail = null;
            // The e-mail is obtained before it is read, and it must be the login_hint that StandIn
            // gave at sign-in.
            Assert.True(youTube.ObtainUserEMail());
            Assert.True(youTube.GetUserEMail(ref strEMail));
            Assert.Equal("someone@example.com", strEMail);
        }

        [Fact]
        public void LinkedAccountReadsTheChannelStatus()
        {
            Assert.True(StandIn.SignIn("Linked").IsLinkedAccount());
        }

        [Fact]
        public void CategoriesAreTheAssignableOnes()
        {
            YouTube youTube = StandIn.SignIn("Categories");
            int nCount = 0;
            string strLabel = null, strTerm = null;
            Assert.True(youTube.GetCategories(ref nCount));
            Assert.Equal(3, nCount);
            // Index 1 is the second of the three, so GetCategory counts from zero.
            Assert.True(youTube.GetCategory(1, ref strLabel, ref strTerm));
            Assert.Equal("Music", strLabel);
            Assert.Equal("10", strTerm);
        }

        [Fact]
        public void CallbacksThatDoNotSignIn()
        {
            YouTube youTube = StandIn.NewYouTube("Refused");
            string strURL = null;
            youTube.CreateOAuth2AuthorizationURL(ref strURL);
            // The code is taken from the redirect and replayed on another callback address, which
            // must be refused.
            Assert.False(youTube.ObtainAccessInfoFromURL("http://elsewhere/callback?code=" + Regex.Match(StandIn.Browse(strURL), "code=(.*)").Groups[1].Value));

            // Without client_id and the & after it, the sign-in page redirects with an error, not
            // a code.
            string strError = StandIn.Browse(Regex.Replace(strURL, "client_id=[^&]*&", ""));
            Assert.Contains("?error=", strError);
            Assert.False(youTube.ObtainAccessInfoFromURL(strError));

            Assert.False(youTube.ObtainAccessInfoFromURL(StandIn.REDIRECT_URI + "?code=not-issued"));
            Assert.NotNull(youTube.GetError());
            Assert.Contains("invalid_grant", youTube.GetErrorString());
            Assert.False(youTube.IsAuthenticated());
        }
    }
}
