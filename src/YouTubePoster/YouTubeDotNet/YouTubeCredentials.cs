/*
 * Holds the OAuth tokens and stores them as string values under the registry key path given to the
 * constructor. Load reads the access token, issue time and refresh token, Persist writes those
 * three back, and Clear blanks every field and persists the blanks.
 */
using System;
using Microsoft;
using Microsoft.Win32;

namespace YouTubeV3
{
    public class YouTubeCredentials
    {
        private string _RegPath;

        public string _AccessToken;
        public DateTime? _AccessTokenExpirationUtc;
        public DateTime? _AccessTokenIssueDateUtc;
        public string _RefreshToken;
        public string _Scope;

        public YouTubeCredentials(string strPath)
        {
            _RegPath = strPath;
        }

        public bool Load()
        {
            // Through ReadRegistryStringValue, a missing key or value becomes an empty string.
            _AccessToken = ReadRegistryStringValue(_RegPath, "AccessToken");
            DateTime dt;
            // The issue time makes a round trip through DateTime.ToString and TryParse in the
            // current culture; an empty or unparsable value leaves it null.
            if (DateTime.TryParse(ReadRegistryStringValue(_RegPath, "AccessTokenIssue"), out dt))
            {
                _AccessTokenIssueDateUtc = dt;
            }
            else
            {
                _AccessTokenIssueDateUtc = null;
            }
            _RefreshToken = ReadRegistryStringValue(_RegPath, "RefreshToken");
            // Only the access token decides the result, so the refresh token may still be empty.
            return !string.IsNullOrEmpty(_AccessToken);
        }

        public bool Persist()
        {
            Registry.SetValue(_RegPath, "AccessToken", _AccessToken);
            Registry.SetValue(_RegPath, "AccessTokenIssue", _AccessTokenIssueDateUtc.HasValue ? _AccessTokenIssueDateUtc.ToString() : string.Empty);
            Registry.SetValue(_RegPath, "RefreshToken", _RefreshToken);
            return true;
        }

        public bool Clear()
        {
            _AccessToken = _RefreshToken = _Scope = string.Empty;
            _AccessTokenExpirationUtc = _AccessTokenIssueDateUtc = null;
            Persist();
            return true;
        }

        protected string ReadRegistryStringValue(string strPath, string strKeyname)
        {
            // Registry.GetValue returns the empty default when the value is missing and null when
            // the key itself doesn't exist.
            object o = Registry.GetValue(strPath, strKeyname, string.Empty);
            if (o == null) return string.Empty;
            return o.ToString();
        }
    }
}
