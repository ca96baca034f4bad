/*
 * Json.NET shapes for a response with a status string and a data object that holds two lists of
 * Category, read from the "main_category" and "interest" keys.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using DallaLio.Models;

namespace DallaLio.ViewModel
{
    public class CategoriesAndFiltersViewModel
    {
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("data")]
        public CategoriesAndFiltersViewModelData Data { get; set; }
    }

    public class CategoriesAndFiltersViewModelData
    {
        [JsonProperty("main_category")]
        public IList<Category> MainCategories { get; set; }

        [JsonProperty("interest")]
        public IList<Category> Interests { get; set; }
    }
}
