using Newtonsoft.Json;

namespace DallaLio.ViewModel
{
    public class TermsOfUseModel
    {
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("data")]
        public Terms Data { get; set; }
    }

    /// <summary>
    /// Page payload whose HTML content is shown in the web view.
    /// </summary>
    public class Terms
    {
        [JsonProperty("id")]
        public int ID { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("content")]
        public string Content { get; set; }
    }
}
