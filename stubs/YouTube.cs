// Stand-in for Google.Apis.YouTube.v3 (not served here), built on the served Google.Apis:
// only the resources, requests and data classes TwiChaDash calls, with the API's JSON names.
using System.Collections.Generic;
using Google.Apis.Discovery;
using Google.Apis.Requests;
using Google.Apis.Services;
using Google.Apis.Util;
using Google.Apis.YouTube.v3.Data;
using Newtonsoft.Json;

namespace Google.Apis.YouTube.v3
{
    public class YouTubeService : BaseClientService
    {
        public YouTubeService(Initializer initializer) : base(initializer)
        {
            Search = new SearchResource(this);
            LiveBroadcasts = new LiveBroadcastsResource(this);
            LiveChatMessages = new LiveChatMessagesResource(this);
            Videos = new VideosResource(this);
        }

        public override IList<string> Features => new string[0];
        public override string Name => "youtube";
        public override string BaseUri => BaseUriOverride ?? "https://www.googleapis.com/youtube/v3/";
        public override string BasePath => "youtube/v3/";
        public override string BatchUri => BaseUri + "batch";
        public override string BatchPath => "batch";

        public SearchResource Search { get; }
        public LiveBroadcastsResource LiveBroadcasts { get; }
        public LiveChatMessagesResource LiveChatMessages { get; }
        public VideosResource Videos { get; }
    }

    /// <summary>要求を作るサービスを持つリソース</summary>
    public abstract class Resource
    {
        protected readonly IClientService service;

        protected Resource(IClientService service)
        {
            this.service = service;
        }
    }

    /// <summary>part と key を持つ GET の要求</summary>
    public abstract class YouTubeRequest<TResponse> : ClientServiceRequest<TResponse>
    {
        private readonly string restPath;

        protected YouTubeRequest(IClientService service, string restPath, string part) : base(service)
        {
            this.restPath = restPath;
            Part = part;
            InitParameters();
        }

        [RequestParameter("part", RequestParameterType.Query)]
        public virtual string Part { get; private set; }

        /// <summary>
        /// Method names here repeat the REST path ("search", "liveChat/messages"), whereas the
        /// library's requests report the API method name, such as "list" or "insert".
        /// </summary>
        public override string MethodName => restPath;
        public override string RestPath => restPath;
        public override string HttpMethod => "GET";

        protected void AddQuery(params string[] names)
        {
            foreach (var name in names)
            {
                // Every parameter is registered as optional, including part and liveChatId, which
                // the library marks as required, so a request missing them is not rejected by the
                // client here.
                RequestParameters.Add(name, new Parameter { Name = name, IsRequired = false, ParameterType = "query" });
            }
        }

        protected override void InitParameters()
        {
            // Only part is added on top of the base parameters; the library's YouTube base request
            // also declares the standard query parameters such as key, fields, quotaUser and
            // prettyPrint.
            base.InitParameters();
            AddQuery("part");
        }
    }

    public class SearchResource : Resource
    {
        public SearchResource(IClientService service) : base(service)
        {
        }

        public virtual ListRequest List(string part) => new ListRequest(service, part);

        public class ListRequest : YouTubeRequest<SearchListResponse>
        {
            public ListRequest(IClientService service, string part) : base(service, "search", part)
            {
            }

            public enum EventTypeEnum
            {
                [StringValue("completed")] Completed,
                [StringValue("live")] Live,
                [StringValue("upcoming")] Upcoming,
            }

            [RequestParameter("channelId", RequestParameterType.Query)]
            public virtual string ChannelId { get; set; }

            [RequestParameter("maxResults", RequestParameterType.Query)]
            public virtual long? MaxResults { get; set; }

            [RequestParameter("type", RequestParameterType.Query)]
            public virtual string Type { get; set; }

            [RequestParameter("eventType", RequestParameterType.Query)]
            public virtual EventTypeEnum? EventType { get; set; }

            protected override void InitParameters()
            {
                base.InitParameters();
                AddQuery("channelId", "maxResults", "type", "eventType");
            }
        }
    }

    public class LiveBroadcastsResource : Resource
    {
        public LiveBroadcastsResource(IClientService service) : base(service)
        {
        }

        public virtual ListRequest List(string part) => new ListRequest(service, part);

        public class ListRequest : YouTubeRequest<LiveBroadcastListResponse>
        {
            public ListRequest(IClientService service, string part) : base(service, "liveBroadcasts", part)
            {
            }

            [RequestParameter("id", RequestParameterType.Query)]
            public virtual string Id { get; set; }

            protected override void InitParameters()
            {
                base.InitParameters();
                AddQuery("id");
            }
        }
    }

    public class VideosResource : Resource
    {
        public VideosResource(IClientService service) : base(service)
        {
        }

        public virtual ListRequest List(string part) => new ListRequest(service, part);

        public class ListRequest : YouTubeRequest<VideoListResponse>
        {
            public ListRequest(IClientService service, string part) : base(service, "videos", part)
            {
            }

            [RequestParameter("id", RequestParameterType.Query)]
            public virtual string Id { get; set; }

            protected override void InitParameters()
            {
                base.InitParameters();
                AddQuery("id");
            }
        }
    }

    public class LiveChatMessagesResource : Resource
    {
        public LiveChatMessagesResource(IClientService service) : base(service)
        {
        }

        public virtual ListRequest List(string liveChatId, string part) => new ListRequest(service, liveChatId, part);

        public virtual InsertRequest Insert(LiveChatMessage body, string part) => new InsertRequest(service, body, part);

        public class ListRequest : YouTubeRequest<LiveChatMessageListResponse>
        {
            public ListRequest(IClientService service, string liveChatId, string part) : base(service, "liveChat/messages", part)
            {
                LiveChatId = liveChatId;
            }

            [RequestParameter("liveChatId", RequestParameterType.Query)]
            public virtual string LiveChatId { get; private set; }

            [RequestParameter("pageToken", RequestParameterType.Query)]
            public virtual string PageToken { get; set; }

            protected override void InitParameters()
            {
                base.InitParameters();
                AddQuery("liveChatId", "pageToken");
            }
        }

        public class InsertRequest : YouTubeRequest<LiveChatMessage>
        {
            private readonly LiveChatMessage body;

            public InsertRequest(IClientService service, LiveChatMessage body, string part) : base(service, "liveChat/messages", part)
            {
                this.body = body;
            }

            public override string HttpMethod => "POST";

            protected override object GetBody() => body;
        }
    }
}

namespace Google.Apis.YouTube.v3.Data
{
    /// <summary>
    /// These data classes hold only a few of the library's properties, so any other JSON field in a
    /// response, such as etag, kind or publishedAt, is dropped when it is read.
    /// </summary>
    public class ResourceId
    {
        [JsonProperty("videoId")] public virtual string VideoId { get; set; }
    }

    public class SearchResult
    {
        [JsonProperty("id")] public virtual ResourceId Id { get; set; }
    }

    public class SearchListResponse
    {
        [JsonProperty("items")] public virtual IList<SearchResult> Items { get; set; }
    }

    public class LiveBroadcastSnippet
    {
        [JsonProperty("liveChatId")] public virtual string LiveChatId { get; set; }
    }

    public class LiveBroadcast
    {
        [JsonProperty("snippet")] public virtual LiveBroadcastSnippet Snippet { get; set; }
    }

    public class LiveBroadcastListResponse
    {
        [JsonProperty("items")] public virtual IList<LiveBroadcast> Items { get; set; }
    }

    public class VideoLiveStreamingDetails
    {
        [JsonProperty("activeLiveChatId")] public virtual string ActiveLiveChatId { get; set; }
    }

    public class Video
    {
        [JsonProperty("liveStreamingDetails")] public virtual VideoLiveStreamingDetails LiveStreamingDetails { get; set; }
    }

    public class VideoListResponse
    {
        [JsonProperty("items")] public virtual IList<Video> Items { get; set; }
    }

    public class LiveChatTextMessageDetails
    {
        [JsonProperty("messageText")] public virtual string MessageText { get; set; }
    }

    public class LiveChatMessageSnippet
    {
        [JsonProperty("type")] public virtual string Type { get; set; }
        [JsonProperty("liveChatId")] public virtual string LiveChatId { get; set; }
        [JsonProperty("displayMessage")] public virtual string DisplayMessage { get; set; }
        [JsonProperty("textMessageDetails")] public virtual LiveChatTextMessageDetails TextMessageDetails { get; set; }
    }

    public class LiveChatMessageAuthorDetails
    {
        [JsonProperty("displayName")] public virtual string DisplayName { get; set; }
    }

    public class LiveChatMessage
    {
        [JsonProperty("snippet")] public virtual LiveChatMessageSnippet Snippet { get; set; }
        [JsonProperty("authorDetails")] public virtual LiveChatMessageAuthorDetails AuthorDetails { get; set; }
    }

    public class LiveChatMessageListResponse
    {
        [JsonProperty("items")] public virtual IList<LiveChatMessage> Items { get; set; }
        [JsonProperty("nextPageToken")] public virtual string NextPageToken { get; set; }
        [JsonProperty("pollingIntervalMillis")] public virtual long? PollingIntervalMillis { get; set; }
    }
}
