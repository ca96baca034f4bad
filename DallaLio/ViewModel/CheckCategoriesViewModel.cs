/*
 * Json.NET shapes for a subscription check: a status string, and data listing the subscribed area
 * interests, event schemes and categories, each as a list of strings under its snake_case key.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DallaLio.ViewModel
{
    public class CheckSubscriptions
    {
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("data")]
        public SubscribedData Data { get; set; }
    }

    public class SubscribedData
    {
        [JsonProperty("area_interest")]
        public IList<string> Area_Interest { get; set; }

        [JsonProperty("event_scheme")]
        public IList<string> Event_Scheme { get; set; }

        [JsonProperty("category")]
        public IList<string> Category { get; set; }
    }
}
