/*
 * Json.NET shapes for a filter response: a status string and a list of nodes that mirror the
 * category nodes. Each node has an id, name, image and nested children of the same type.
 * FilterSubcatagory adds a list of Models.Post read from "posts".
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DallaLio.ViewModel
{
    // THIS IS THE FILTER API
    public class FilterViewModel
    {
        [JsonProperty("status")]
        public string Status { get; set; }


        [JsonProperty("data")]
        public List<FilterViewModelData> Data { get; set; }

    }

    public class FilterViewModelData
    {
        [JsonProperty("id")]
        public int ID { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("image")]
        public string Image { get; set; }


        /// <summary>
        /// This nests recursively, and a missing key leaves it null, so walk it with a null check.
        /// </summary>
        [JsonProperty("children")]
        public List<FilterViewModelData> Children { get; set; }
    }

    public class FilterSubcatagory
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Reads from "image_url", while the node type above reads "image".
        /// </summary>
        [JsonProperty("image_url")]
        public string ImageUrl { get; set; }

        [JsonProperty("posts")]
        public List<Models.Post> Posts { get; set; }
    }
}
