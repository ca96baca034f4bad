/*
 * Json.NET shape for a contact response whose status and data are both plain strings.
 */
using Newtonsoft.Json;

namespace DallaLio.ViewModel
{
    public class ContactViewModel
    {
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("data")]
        public string Data { get; set; }

    }
}
