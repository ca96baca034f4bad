using System.Collections.Generic;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace DallaLio.Models
{
    /// <summary>
    /// The subscriber's subscriptions in the complete format, with the title and image of each
    /// subscribed item.
    /// </summary>
    public class SubscriptionViewModel
    {
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("data")]
        public List<SubscriptionData> Data { get; set; }
    }

    /// <summary>
    /// One subscription; Indexer and Color are set by the page for its row.
    /// </summary>
    public class SubscriptionData
    {
        [JsonProperty("id")]
        public int ID { get; set; }

        [JsonProperty("object_id")]
        public int Object_ID { get; set; }

        [JsonProperty("object_type")]
        public string Object_Type { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("image")]
        public string Image { get; set; }

        [JsonIgnore]
        public string Indexer { get; set; }

        [JsonIgnore]
        public Color Color { get; set; }
    }
}
