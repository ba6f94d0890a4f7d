// Stand-in for the Google.Apis.YouTube.v3 package, which is not served here: the service and the
// requests that the project calls, built on the real Google.Apis, so each call is real HTTP to the API host.
using System.Collections.Generic;
using System.IO;
using Google.Apis.Discovery;
using Google.Apis.Requests;
using Google.Apis.Services;
using Google.Apis.Upload;
using Google.Apis.Util;
using Google.Apis.YouTube.v3.Data;

namespace Google.Apis.YouTube.v3
{
    public class YouTubeService : BaseClientService
    {
        /// <summary>
        /// The package's service also has a parameterless constructor that uses a default
        /// Initializer; this stub has only this one.
        /// </summary>
        public YouTubeService(Initializer initializer) : base(initializer)
        {
            Videos = new VideosResource(this);
            Captions = new CaptionsResource(this);
            Channels = new ChannelsResource(this);
            VideoCategories = new VideoCategoriesResource(this);
        }

        public override IList<string> Features => new string[0];
        public override string Name => "youtube";
        public override string BaseUri => BaseUriOverride ?? "https://youtube.googleapis.com/";
        public override string BasePath => "";
        public override string BatchUri => BaseUri + "batch";
        public override string BatchPath => "batch";

        public VideosResource Videos { get; }
        public CaptionsResource Captions { get; }
        public ChannelsResource Channels { get; }
        public VideoCategoriesResource VideoCategories { get; }

        public class Scope
        {
            public const string Youtube = "https://www.googleapis.com/auth/youtube";
            public const string Youtubepartner = "https://www.googleapis.com/auth/youtubepartner";
        }
    }

    // A GET on a collection of the API; its query parameters are the properties marked RequestParameter.
    public abstract class YouTubeListRequest<TResponse> : ClientServiceRequest<TResponse>
    {
        private readonly string m_strRestPath;

        protected YouTubeListRequest(IClientService service, string strCollection, string strPart) : base(service)
        {
            m_strRestPath = "youtube/v3/" + strCollection;
            Part = strPart;
            InitParameters();
        }

        protected override void InitParameters()
        {
            base.InitParameters();
            foreach (var property in GetType().GetProperties())
            {
                foreach (RequestParameterAttribute attribute in property.GetCustomAttributes(typeof(RequestParameterAttribute), true))
                {
                    // Each parameter is added with only its name and type. The package's requests
                    // mark part as required, so there a missing part is caught before sending, but
                    // here it is not.
                    RequestParameters.Add(attribute.Name, new Parameter { Name = attribute.Name, ParameterType = "query" });
                }
            }
        }

        [RequestParameter("part", RequestParameterType.Query)]
        public string Part { get; private set; }

        public override string MethodName => "list";
        public override string HttpMethod => "GET";
        public override string RestPath => m_strRestPath;
    }

    // A resumable upload that inserts a resource into a collection of the API.
    public abstract class YouTubeInsertUpload<TResource> : ResumableUpload<TResource, TResource>
    {
        protected YouTubeInsertUpload(IClientService service, string strCollection, TResource body, string strPart, Stream stream, string strContentType)
            : base(service, "/upload/youtube/v3/" + strCollection, "POST", stream, strContentType)
        {
            Body = body;
            Part = strPart;
        }

        [RequestParameter("part", RequestParameterType.Query)]
        public string Part { get; private set; }
    }

    public class VideosResource
    {
        private readonly IClientService _service;

        public VideosResource(IClientService service)
        {
            _service = service;
        }

        public InsertMediaUpload Insert(Video body, string strPart, Stream stream, string strContentType)
        {
            return new InsertMediaUpload(_service, body, strPart, stream, strContentType);
        }

        public class InsertMediaUpload : YouTubeInsertUpload<Video>
        {
            public InsertMediaUpload(IClientService service, Video body, string strPart, Stream stream, string strContentType)
                : base(service, "videos", body, strPart, stream, strContentType)
            {
            }
        }
    }

    public class CaptionsResource
    {
        private readonly IClientService _service;

        public CaptionsResource(IClientService service)
        {
            _service = service;
        }

        public InsertMediaUpload Insert(Caption body, string strPart, Stream stream, string strContentType)
        {
            return new InsertMediaUpload(_service, body, strPart, stream, strContentType);
        }

        public class InsertMediaUpload : YouTubeInsertUpload<Caption>
        {
            public InsertMediaUpload(IClientService service, Caption body, string strPart, Stream stream, string strContentType)
                : base(service, "captions", body, strPart, stream, strContentType)
            {
            }

            [RequestParameter("sync", RequestParameterType.Query)]
            public bool? Sync { get; set; }
        }
    }

    public class ChannelsResource
    {
        private readonly IClientService _service;

        public ChannelsResource(IClientService service)
        {
            _service = service;
        }

        public ListRequest List(string strPart)
        {
            return new ListRequest(_service, strPart);
        }

        public class ListRequest : YouTubeListRequest<ChannelListResponse>
        {
            public ListRequest(IClientService service, string strPart) : base(service, "channels", strPart)
            {
            }

            [RequestParameter("mine", RequestParameterType.Query)]
            public bool? Mine { get; set; }
        }
    }

    public class VideoCategoriesResource
    {
        private readonly IClientService _service;

        public VideoCategoriesResource(IClientService service)
        {
            _service = service;
        }

        public ListRequest List(string strPart)
        {
            return new ListRequest(_service, strPart);
        }

        public class ListRequest : YouTubeListRequest<VideoCategoryListResponse>
        {
            public ListRequest(IClientService service, string strPart) : base(service, "videoCategories", strPart)
            {
            }

            [RequestParameter("regionCode", RequestParameterType.Query)]
            public string RegionCode { get; set; }

            [RequestParameter("hl", RequestParameterType.Query)]
            public string Hl { get; set; }
        }
    }
}
