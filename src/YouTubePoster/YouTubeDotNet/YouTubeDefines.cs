/*
 * Shared constants for OAuth scopes, a MIME type, a request timeout and YouTube web addresses.
 */
using Google.Apis.YouTube.v3;
namespace YouTubeV3
{
    public class YouTubeDefines
    {
        /// <summary>
        /// 24 × 60 × 60 × 1000 = 86,400,000 milliseconds.
        /// </summary>
        public const int REQUEST_TIMEOUT = 24 * 60 * 60 * 1000;//24 hours

        public static string YOUTUBE_SCOPE = YouTubeService.Scope.Youtube;
        public static string GOOGLEDRIVE_SCOPE = "https://www.googleapis.com/auth/drive";
        public static string EMAIL_SCOPE = "https://www.googleapis.com/auth/userinfo.email";

        public static string MP4_MIMETYPE = "video/mp4";

        public static string YOUTUBE_USER_QUERY = "https://gdata.youtube.com/feeds/api/users/default?v=2.1";

        public static string YOUTUBE_UPLOAD_URI = "http://uploads.gdata.youtube.com/feeds/api/users/default/uploads";

        public static string VIDEO_ID_START = "video:";
        public static string VIDEO_URL_TEMPLATE = "http://www.youtube.com/watch?v=";
    }
}
