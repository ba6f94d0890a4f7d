/*
 * Wraps the YouTube Data API v3 client for OAuth2 sign-in, token storage in the registry, video
 * and caption upload, category listing and account queries. The constructor builds the
 * authorization-code flow and reloads any saved token. CreateOAuth2AuthorizationURL gives the
 * sign-in URL, ObtainAccessInfoFromURL trades the redirect's code for a token, and LoadAccessToken
 * refreshes that token, builds the YouTubeService and saves the token. UploadFile,
 * IsLinkedAccount, ObtainUserEMail and GetCategories use that service, so LoadAccessToken must
 * succeed first. Failures mostly come back as false, with the exception kept in m_Error by
 * VerifyAction and readable through GetError or GetErrorString.
 */
using System;
using System.Threading;
using System.IO;
using System.Threading.Tasks;
using System.Collections.Generic;

using Newtonsoft.Json;

using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Flows;
using Google.Apis.Auth.OAuth2.Requests;
using Google.Apis.Services;
using Google.Apis.YouTube.v3;
using Google.Apis.YouTube.v3.Data;
using Google.Apis.Auth.OAuth2.Responses;
using Google.Apis.Util.Store;
using Google.Apis.Util;

namespace YouTubeV3
{
    public class YouTube
    {
        /// <summary>
        /// Created only by LoadAccessToken and null until then; every API request goes through it.
        /// </summary>
        private YouTubeService _Service = null;
        private UserCredential _UserCredential = null;
        /// <summary>
        /// Built once in the constructor and used for the authorization URL, for the code exchange
        /// and as the flow behind the user credential.
        /// </summary>
        private IAuthorizationCodeFlow _AuthCodeFlow = null;
        /// <summary>
        /// Last URL built by CreateOAuth2AuthorizationURL, which GetUserAuthorizationURL hands
        /// back.
        /// </summary>
        private string m_AuthUri = null;
        /// <summary>
        /// Assignable categories from the latest successful GetCategories; GetCategory indexes into
        /// this list.
        /// </summary>
        private IList<VideoCategory> m_Categories = null;
        /// <summary>
        /// Last failure, captured by VerifyAction or taken from the upload result; UploadFile
        /// clears it at the start of each call.
        /// </summary>
        private Exception m_Error = null;
        private IProgress m_Progress = null;
        /// <summary>
        /// Length of the file being uploaded, used as the divisor for the progress percentage.
        /// </summary>
        private long m_lBytesTotal = 0;
        /// <summary>
        /// Watch URL of the most recently uploaded video, set when the upload response arrives.
        /// </summary>
        private string m_strURL = null;
        private string _strEMail = null;
        private YouTubeCredentials _Credentials = null;
        private TokenResponse _Token = null;
        /// <summary>
        /// A new source is made for each UploadFile call; the progress handler cancels it when
        /// IProgress reports a cancel.
        /// </summary>
        private CancellationTokenSource m_cancel = null;
        /// <summary>
        /// Set on each upload; an empty value means no captions are posted.
        /// </summary>
        private string m_strCaptionsFile = string.Empty;
        private string m_strClientName = string.Empty;
        private string m_strRedirectURI = string.Empty;
        /// <summary>
        /// 5242880 = 5 × 1024 × 1024, so the video is sent in 5 MiB chunks.
        /// </summary>
        private const int _chunkSize = 5242880;
        private const double _timeoutMinutes = 30.0;

        /// <summary>
        /// UploadFile maps these values to the privacy strings "public", "private" and "unlisted".
        /// </summary>
        public enum Privacy
        {
            Public = 0,
            Private,
            Unlisted,
        }

        public enum Comments
        {
            Comments_Allowed = 0,
            Comments_Denied,
            Comments_Moderated,
        }

        ////////////////////////////////////////////////////////////////////

        private class UserEMailJSonResponse
        {
            /// <summary>
            /// Field names match the JSON keys of the userinfo response; ObtainUserEMail reads only
            /// email.
            /// </summary>
            public string id;
            public string email;
            public bool verified_email;
        }

        ////////////////////////////////////////////////////////////////////

        public YouTube(string strRegRoot, string strClientId, string strClientName, string strClientSecret, string strRedirectURI)
        {
            m_strClientName = strClientName;
            m_strRedirectURI = strRedirectURI;

            YouTubeLogger.Log("YouTube; strRegRoot: " + strRegRoot);

            // A single consent covers the YouTube, Drive, e-mail and YouTube partner scopes; the
            // e-mail scope lets ObtainUserEMail read the address.
            _AuthCodeFlow = new GoogleAuthorizationCodeFlow(new GoogleAuthorizationCodeFlow.Initializer

            {
                ClientSecrets = new ClientSecrets
                {
                    ClientId = strClientId,
                    ClientSecret = strClientSecret,
                },

                Scopes = new string[]
                {
                    YouTubeDefines.YOUTUBE_SCOPE,
                    YouTubeDefines.GOOGLEDRIVE_SCOPE,
                    YouTubeDefines.EMAIL_SCOPE,
                    YouTubeService.Scope.Youtubepartner
                },
            });

            // For example, strRegRoot "Software\\App" gives the key
            // HKEY_CURRENT_USER\Software\App\Google.
            string strCredentialsPath = "HKEY_CURRENT_USER\\" + strRegRoot + "\\" + "Google";
            _Credentials = new YouTubeCredentials(strCredentialsPath);
            // Load returns true only when a stored access token is non-empty. Otherwise _Token
            // stays null and LoadAccessToken has no saved token to refresh.
            if (_Credentials.Load())
            {
                // The issue date must have parsed in Load, because .Value is read here.
                _Token = new TokenResponse
                {
                    AccessToken = _Credentials._AccessToken,
                    IssuedUtc = _Credentials._AccessTokenIssueDateUtc.Value,
                    RefreshToken = _Credentials._RefreshToken,
                    Scope = _Credentials._Scope,
                };
            }
        }

        /// <summary>
        /// Runs call and turns any exception into false, storing it in m_Error and logging it.
        /// There are separate catch clauses because the static type chooses the YouTubeLogger.Log
        /// overload: token errors log their Error field, and an AggregateException (thrown by
        /// .Result and Wait) logs each inner exception.
        /// </summary>
        private bool VerifyAction(Action call)
        {
            try
            {
                call.Invoke();
            }
            catch (TokenResponseException ex)
            {
                m_Error = ex;
                YouTubeLogger.Log(ex);
                return false;
            }
            catch (AggregateException ex)
            {
                m_Error = ex;
                YouTubeLogger.Log(ex);
                return false;
            }
            catch (Exception ex)
            {
                m_Error = ex;
                YouTubeLogger.Log(ex);
                return false;
            }
            return true;
        }

        public bool IsAuthenticated()
        {
            YouTubeLogger.Log("IsAuthenticated");
            // Authenticated means the stored access and refresh tokens are both non-empty; the
            // server is not asked.
            bool bAuthenticated = (_Credentials != null && !string.IsNullOrEmpty(_Credentials._AccessToken) && !string.IsNullOrEmpty(_Credentials._RefreshToken));
            YouTubeLogger.Log("IsAuthenticated; autheticated: " + bAuthenticated.ToString());
            return bAuthenticated;
        }

        public bool ClearAccessToken()
        {
            YouTubeLogger.Log("ClearAccessToken");
            if (_Credentials != null)
            {
                // Clear blanks the tokens and writes the blanks to the registry. IsAuthenticated
                // is then false, and the next constructor's Load finds no token. The result is
                // true either way.
                _Credentials.Clear();
            }
            return true;
        }

        public bool CreateOAuth2AuthorizationURL(ref string strURL)
        {
            // A lambda can't capture a ref parameter, so the URL is built in a local and copied
            // back after VerifyAction. On failure strURL keeps the value it came in with.
            string strURLTemp = strURL;
            bool bOK = VerifyAction(() =>
            {

                // This redirect URI has to match the one passed to ExchangeCodeForTokenAsync
                // later.
                AuthorizationCodeRequestUrl url = _AuthCodeFlow.CreateAuthorizationCodeRequest(m_strRedirectURI);

                m_AuthUri = strURLTemp = url.Build().ToString();
                YouTubeLogger.Log("CreateOAuth2AuthorizationURL; strURL: " + strURLTemp);
            });
            strURL = strURLTemp;
            return bOK;
        }

        public bool GetUserAuthorizationURL(ref string strURL)
        {
            strURL = m_AuthUri;
            YouTubeLogger.Log("GetUserAuthorizationURL; strURL: " + strURL);
            // True only after CreateOAuth2AuthorizationURL has succeeded.
            return !string.IsNullOrEmpty(m_AuthUri);
        }

        public bool StartsWithCallbackURL(string strURL)
        {
            // A plain prefix test that ObtainAccessInfoFromURL uses to recognise a redirect to the
            // registered callback.
            return strURL.StartsWith(m_strRedirectURI);
        }

        public bool LoadAccessToken()
        {
            YouTubeLogger.Log("LoadAccessToken");
            // The user id "me" only keys the flow. _Token is either the saved token from the
            // constructor or the token from the code exchange, and it is null when neither exists.
            _UserCredential = new UserCredential(_AuthCodeFlow, "me", _Token);

            bool bOK = false;
            // The refresh blocks through .Result. A failure arrives as an AggregateException that
            // VerifyAction stores, and bOK stays false.
            VerifyAction(() =>
            {
                bOK = _UserCredential.RefreshTokenAsync(CancellationToken.None).Result;
            });
            if (!bOK)
            {
                return false;
            }

            YouTubeLogger.Log("LoadAccessToken: Creating initializer");
            BaseClientService.Initializer initializer = new BaseClientService.Initializer();
            initializer.HttpClientInitializer = _UserCredential;
            _Service = new YouTubeService(initializer);

            // Raises the HttpClient timeout to 30 minutes for every request made through this
            // service, upload chunks included.
            _Service.HttpClient.Timeout = TimeSpan.FromMinutes(_timeoutMinutes);

            // Writes the fields held in _Token to the registry so that the next constructor can
            // reload them.
            _Credentials._AccessToken = _Token.AccessToken;
            _Credentials._AccessTokenIssueDateUtc = _Token.IssuedUtc;
            _Credentials._RefreshToken = _Token.RefreshToken;
            _Credentials._Scope = _Token.Scope;
            _Credentials.Persist();

            return true;
        }

        public bool ObtainAccessInfoFromURL(string strURL)
        {
            YouTubeLogger.Log("ObtainAccessInfoFromURL");
            // Only URLs that start with the redirect URI are handled; any other URL returns false.
            if (!StartsWithCallbackURL(strURL))
            {
                return false;
            }

            // if there was an error then just return
            if (strURL.Contains("error"))
            {
                return false;
            }

            string strAccessCode = strURL.Substring(strURL.IndexOf("?") + 6);
            YouTubeLogger.Log("strAccessCode; length: " + strAccessCode.Length);

            // Because && short-circuits, LoadAccessToken runs only if the exchange succeeded. The
            // empty string is the user id given to the flow.
            return VerifyAction(() =>
            {
                _Token = _AuthCodeFlow.ExchangeCodeForTokenAsync("", strAccessCode, m_strRedirectURI, System.Threading.CancellationToken.None).Result;
            })
                && LoadAccessToken();
        }

        public bool UploadFile(string strFile, string strTitle, string strDescription, string strKeywords,  string strCategory, string strCaptionFile,
            Privacy ePrivacy, Comments eComments, bool bUsersCanRateVideo, bool bUsersCanVoteComments, IProgress pProgress, string strDevelopersTag)
        {
            VideosResource.InsertMediaUpload videosInsertRequest;

            YouTubeLogger.Log("UploadFile");
            // Resetting the error and progress sink on each call keeps an earlier upload's state
            // out of this call's result.
            m_Error = null;
            m_Progress = pProgress;
            m_strCaptionsFile = strCaptionFile;

            // Add the video's metadata.
            Video video = new Video();
            {
                video.Snippet = new VideoSnippet();
                video.Snippet.Title = strTitle;
                video.Snippet.Description = strDescription;
                // Tags are split on commas only, so "cars, travel" gives "cars" and " travel",
                // with the space kept.
                video.Snippet.Tags = strKeywords.Split(',');
                video.Snippet.CategoryId = strCategory;
                // Both languages take the two-letter code of the current UI culture, so "de-DE"
                // becomes "de".
                video.Snippet.DefaultAudioLanguage = System.Globalization.CultureInfo.CreateSpecificCulture(System.Threading.Thread.CurrentThread.CurrentUICulture.Name).TwoLetterISOLanguageName;

                video.Snippet.DefaultLanguage = System.Globalization.CultureInfo.CreateSpecificCulture(System.Threading.Thread.CurrentThread.CurrentUICulture.Name).TwoLetterISOLanguageName;
            }

            video.Status = new VideoStatus();

            // Any other enum value leaves PrivacyStatus unset.
            switch (ePrivacy)
            {
                case Privacy.Public:
                    video.Status.PrivacyStatus = "public";
                    break;
                case Privacy.Private:
                    video.Status.PrivacyStatus = "private";
                    break;
                case Privacy.Unlisted:
                    video.Status.PrivacyStatus = "unlisted";
                    break;
            }

            // FileMode.Open throws when the file is missing. That happens outside VerifyAction, so
            // the caller gets an exception rather than false.
            using (var fileStream = new System.IO.FileStream(strFile, System.IO.FileMode.Open))
            {
                m_lBytesTotal = fileStream.Length;
                // "snippet,status" names the parts of video that are sent with the upload.
                videosInsertRequest = _Service.Videos.Insert(video, "snippet,status", fileStream, "video/*");
                videosInsertRequest.ChunkSize = _chunkSize;
                
                // Both handlers fire during UploadAsync. ProgressChanged reports the percentage
                // and checks for a cancel, and ResponseReceived records the watch URL and posts
                // captions.
                videosInsertRequest.ProgressChanged += videosInsertRequest_ProgressChanged;
                videosInsertRequest.ResponseReceived += videosInsertRequest_ResponseReceived;

                // Initiate the upload.
                m_cancel = new CancellationTokenSource();
                // Wait(token) throws OperationCanceledException once m_cancel is cancelled, and
                // VerifyAction stores it in m_Error. Otherwise a failed upload reports its failure
                // through the result's Exception, which is null on success.
                VerifyAction(() =>
                {
                    Task<Google.Apis.Upload.IUploadProgress> t = videosInsertRequest.UploadAsync(m_cancel.Token);
                    t.Wait(m_cancel.Token);
                    if (t.Result != null)
                    {
                        m_Error = t.Result.Exception;
                    }
                });
            }
            // Success needs both no cancellation and no error from either path.
            return (m_cancel.IsCancellationRequested == false) && (m_Error == null);
        }

        /// <summary>
        /// Polls the caller's cancel flag; without a progress sink an upload can't be cancelled.
        /// </summary>
        private bool CheckIfCanceled()
        {
            if (m_Progress != null)
            {
                return m_Progress.GetCanceled();
            }
            return false;
        }

        private void videosInsertRequest_ResponseReceived(Video obj)
        {
            // Builds the watch URL from the id of the new video.
            m_strURL = "https://www.youtube.com/watch?v=" + obj.Id;
            PostCaptions(obj.Id);
        }

        private void PostCaptions(string strID)
        {
            YouTubeLogger.Log("PostCaptions; strID: " + strID);
            // An empty caption path means there is nothing to post.
            if (string.IsNullOrEmpty(m_strCaptionsFile))
            {
                return;
            }

            Caption caption = new Caption();
            // The track is named after the client name given to the constructor, and its language
            // follows the current UI culture, as the video's does.
            caption.Snippet = new CaptionSnippet
            {
                Name = m_strClientName,
                Language = System.Globalization.CultureInfo.CreateSpecificCulture(System.Threading.Thread.CurrentThread.CurrentUICulture.Name).TwoLetterISOLanguageName,
                VideoId = strID,
                IsDraft = false,
            };

            try
            {
                using (Stream stream = new FileStream(m_strCaptionsFile, FileMode.Open))
                {
                    var request = _Service.Captions.Insert(caption, "snippet", stream, "*/*");
                    // Sync = false asks YouTube not to synchronise the caption timings to the
                    // audio on its own.
                    request.Sync = false;
                    request.Upload();
                }
            }
            catch (Exception ex)
            {
                // Caption failures are only logged and never set m_Error, so UploadFile can return
                // true without captions.
                YouTubeLogger.Log(ex);
            }
        }

        private void videosInsertRequest_ProgressChanged(Google.Apis.Upload.IUploadProgress obj)
        {
            // Cancels once, when the caller asks; UploadFile's Wait then ends with
            // OperationCanceledException.
            if (CheckIfCanceled() && m_cancel.IsCancellationRequested == false)
            {
                m_cancel.Cancel();
            }
            if (m_lBytesTotal > 0 && m_Progress != null)
            {
                // The percentage comes from bytes sent, so 2,621,440 of 10,485,760 bytes gives
                // 25.0.
                m_Progress.SetProgress((obj.BytesSent * 100.0) / m_lBytesTotal);
            }
        }

        public Exception GetError()
        {
            return m_Error;
        }

        public string GetErrorString()
        {
            if (m_Error == null)
            {
                return string.Empty;
            }
            // Exception.ToString already holds the type, message and stack trace, and the message
            // is appended again after a colon.
            return m_Error.ToString() + ": " + m_Error.Message;
        }

        /// <summary>
        /// Returns the address cached by ObtainUserEMail, which is null until that call succeeds;
        /// the result is true regardless.
        /// </summary>
        public bool GetUserEMail(ref string strUserEMail)
        {
            strUserEMail = _strEMail;
            return true;
        }

        public bool IsLinkedAccount()
        {
            // Mine = true asks for the authorised user's channel, and only the status part is
            // fetched.
            ChannelsResource.ListRequest channelsListRequest = _Service.Channels.List("status");
            channelsListRequest.Mine = true;
            
            bool isLinked = false;
            VerifyAction(() =>
            {
                ChannelListResponse response = channelsListRequest.Execute();
                // Reads the first channel. A response with no items throws inside VerifyAction, so
                // that case gives false, as does any failed request.
                isLinked = response.Items[0].Status.IsLinked.GetValueOrDefault();
            });
            return isLinked;
        }

        public bool GetUploadURL(ref string strURL)
        {
            if (string.IsNullOrEmpty(m_strURL))
            {
                return false;
            }
            strURL = m_strURL;
            YouTubeLogger.Log("GetUploadURL; strURL: " + strURL);
            return true;
        }

        public bool GetCategories(ref int nCount)
        {
            YouTubeLogger.Log("GetCategories");
            if (_Service == null)
            {
                return false;
            }
            bool bOK = VerifyAction(() =>
                {
                    VideoCategoriesResource.ListRequest request = _Service.VideoCategories.List("snippet");
                    // Categories are fetched for region US, with titles localised to the full UI
                    // culture name, for example "fr-FR".
                    request.RegionCode = "US";
                    request.Hl = System.Globalization.CultureInfo.CreateSpecificCulture(System.Threading.Thread.CurrentThread.CurrentUICulture.Name).Name;
                    VideoCategoryListResponse response = request.Execute();
                    // The list is replaced only after Execute succeeds; on failure the previous
                    // list and its count remain.
                    m_Categories = new List<VideoCategory>();
                    foreach (var category in response.Items)
                    {
                        // Only assignable categories are kept, since only those can be given to a
                        // video.
                        if (category.Snippet.Assignable == true)
                        {
                            m_Categories.Add(category);
                        }
                    }
                });
            nCount = (m_Categories != null) ? m_Categories.Count : 0;
            return bOK;
        }

        /// <summary>
        /// nIndex must lie from 0 to nCount-1 of the last GetCategories call. Title is the display
        /// label, and Id is the value to pass as strCategory to UploadFile.
        /// </summary>
        public bool GetCategory(int nIndex, ref string strLabel, ref string strTerm)
        {
            strLabel = m_Categories[nIndex].Snippet.Title;
            strTerm = m_Categories[nIndex].Id;
            return true;
        }

        public bool ObtainUserEMail()
        {
            return VerifyAction(() =>
            {
                YouTubeLogger.Log("ObtainUserEMail");

                // The service's HttpClient already carries the OAuth credential, so this GET to
                // the userinfo endpoint is authorised by the e-mail scope. Both async calls block
                // through .Result.
                UserEMailJSonResponse UserInfo = JsonConvert.DeserializeObject<UserEMailJSonResponse>(_Service.HttpClient.GetAsync("https://www.googleapis.com/oauth2/v3/userinfo").Result.Content.ReadAsStringAsync().Result);

                _strEMail = UserInfo.email;
            });
        }
    }
}
