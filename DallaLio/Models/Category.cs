using System.Collections.Generic;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace DallaLio.Models
{
    /// <summary>
    /// A category or an area of interest from the taxonomies API. Children has the same shape, so
    /// the nesting depth is set by the data.
    /// </summary>
    public class Category
    {
        [JsonProperty("id")]
        public int ID { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// The "image" address, turned into an image source as it is read.
        /// </summary>
        [JsonProperty("image")]
        string Image { set { ImageSource = value; } }

        [JsonIgnore]
        public ImageSource ImageSource { get; set; }

        [JsonProperty("children")]
        public List<Category> Children { get; set; }

        [JsonProperty("posts")]
        public List<Post> Posts { get; set; }
    }
}
