/*
 * Json.NET shapes for a general info response: a status string and one data object with an id,
 * title, content, a list of slider entries and a list of icon entries. A slider entry pairs an
 * image with a link, and an icon adds a title and subtitle to that pair.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DallaLio.ViewModel
{
    public class GeneralInfosModel
    {
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("data")]
        public Infos Data { get; set; }
    }

    public class Infos{
        [JsonProperty("id")]
        public int ID { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("content")]
        public string  Content { get; set; }

        /// <summary>
        /// The JSON attribute, not the lowercase type name, ties this property to the "slider" key.
        /// </summary>
        [JsonProperty("slider")]
        public List<slider> Slider { get; set; }

        [JsonProperty("icons")]
        public List<Icons> Icons { get; set; }
    }

    public class slider{
        [JsonProperty("image")]
        public string Image { get; set; }

        [JsonProperty("link")]
        public string Link { get; set; }
    }

    public class Icons{
        [JsonProperty("image")]
        public string Image { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        /// <summary>
        /// The attribute maps SubTitle to the all-lowercase "subtitle" key.
        /// </summary>
        [JsonProperty("subtitle")]
        public string SubTitle { get; set; }

        [JsonProperty("link")]
        public string Link { get; set; }
    }
}
