/*
 * Json.NET shapes for a category response: a status string and a list of category nodes. Each node
 * has an id, name, image and a children list of the same type, so categories can nest to any
 * depth.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DallaLio.ViewModel
{
    // THIS IS CATEGORY API
    public class CategoryViewModel
    {
        [JsonProperty("status")]
        public string Status { get; set; }


        [JsonProperty("data")]
        public List<CategoryViewModelData> Data { get; set; }

    }

    public class CategoryViewModelData
    {
        [JsonProperty("id")]
        public int ID { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("image")]
        public string Image { get; set; }


        /// <summary>
        /// Each child is deserialized as another CategoryViewModelData. A missing "children" key
        /// leaves this null, not an empty list.
        /// </summary>
        [JsonProperty("children")]
        public List<CategoryViewModelData> Children { get; set; }
    }

    /// <summary>
    /// Unlike the node type above, Subcategory reads its image from "image_url", not "image".
    /// </summary>
    public class Subcategory
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("image_url")]
        public string ImageUrl { get; set; }

    }
}
