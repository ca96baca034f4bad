using System.Collections.Generic;
using Newtonsoft.Json;

namespace DallaLio.Models
{
    /// <summary>
    /// The schemes related to a post.
    /// </summary>
    public class RelatedDataModel
    {
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("data")]
        public List<Post> Data { get; set; }
    }
}
