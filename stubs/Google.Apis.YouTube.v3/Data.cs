// Stand-in for the Google.Apis.YouTube.v3 package's data classes: only the fields that the project uses, with the API's JSON names.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Google.Apis.YouTube.v3.Data
{
    /// <summary>
    /// Unlike the package's data classes, these implement no IDirectResponseSchema, have no ETag
    /// property and declare no property virtual.
    /// </summary>
    public class Video
    {
        [JsonProperty("id")] public string Id { get; set; }
        [JsonProperty("snippet")] public VideoSnippet Snippet { get; set; }
        [JsonProperty("status")] public VideoStatus Status { get; set; }
    }

    public class VideoSnippet
    {
        [JsonProperty("title")] public string Title { get; set; }
        [JsonProperty("description")] public string Description { get; set; }
        [JsonProperty("tags")] public IList<string> Tags { get; set; }
        [JsonProperty("categoryId")] public string CategoryId { get; set; }
        [JsonProperty("defaultLanguage")] public string DefaultLanguage { get; set; }
        [JsonProperty("defaultAudioLanguage")] public string DefaultAudioLanguage { get; set; }
    }

    public class VideoStatus
    {
        [JsonProperty("privacyStatus")] public string PrivacyStatus { get; set; }
    }

    public class Caption
    {
        [JsonProperty("id")] public string Id { get; set; }
        [JsonProperty("snippet")] public CaptionSnippet Snippet { get; set; }
    }

    public class CaptionSnippet
    {
        [JsonProperty("name")] public string Name { get; set; }
        [JsonProperty("language")] public string Language { get; set; }
        [JsonProperty("videoId")] public string VideoId { get; set; }
        [JsonProperty("isDraft")] public bool? IsDraft { get; set; }
    }

    public class ChannelListResponse
    {
        [JsonProperty("items")] public IList<Channel> Items { get; set; }
    }

    public class Channel
    {
        [JsonProperty("status")] public ChannelStatus Status { get; set; }
    }

    public class ChannelStatus
    {
        [JsonProperty("isLinked")] public bool? IsLinked { get; set; }
    }

    public class VideoCategoryListResponse
    {
        [JsonProperty("items")] public IList<VideoCategory> Items { get; set; }
    }

    public class VideoCategory
    {
        [JsonProperty("id")] public string Id { get; set; }
        [JsonProperty("snippet")] public VideoCategorySnippet Snippet { get; set; }
    }

    public class VideoCategorySnippet
    {
        [JsonProperty("title")] public string Title { get; set; }
        [JsonProperty("assignable")] public bool? Assignable { get; set; }
    }
}
