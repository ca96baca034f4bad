/*
 * Json.NET shape holding one string, read from the "about" key.
 */
using Newtonsoft.Json;

namespace DallaLio.ViewModel
{
    public class GeneralInfoViewModel
    {
        [JsonProperty("about")]
        public string About { get; set; }

        
    }
}
