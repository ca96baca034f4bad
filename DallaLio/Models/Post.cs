using System.Collections.Generic;
using Newtonsoft.Json;

namespace DallaLio.Models
{
    /// <summary>
    /// One event or scheme. The list fields arrive as empty arrays when the post has none; notes,
    /// co-financing and video may be null.
    /// </summary>
    public class Post
    {
        [JsonProperty("id")]
        public int ID { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("content")]
        public string Content { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("notes")]
        public string Notes { get; set; }

        [JsonProperty("co_financing")]
        public string Co_Financing { get; set; }

        [JsonProperty("video_url")]
        public string Video_Url { get; set; }

        [JsonProperty("featured_image")]
        public string Featured_image { get; set; }

        [JsonProperty("image_url")]
        public List<string> Image_Url { get; set; }

        [JsonProperty("budget")]
        public List<string> Budget { get; set; }

        [JsonProperty("email")]
        public List<string> Email { get; set; }

        [JsonProperty("telephone")]
        public List<string> Telephone { get; set; }

        [JsonProperty("address")]
        public List<string> Address { get; set; }

        [JsonProperty("url")]
        public List<string> Url { get; set; }

        [JsonProperty("interest")]
        public List<Interest> Interest { get; set; }
    }

    /// <summary>
    /// An area of interest as it is attached to a post.
    /// </summary>
    public class Interest
    {
        [JsonProperty("id")]
        public int ID { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("image")]
        public string Image { get; set; }
    }
}
