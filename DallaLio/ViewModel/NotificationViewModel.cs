/*
 * Json.NET shapes for notification responses. One holds a status and its data as a single string.
 * The other holds a status and a list of notification records, each with an id, post title, meta
 * value, date and read flag.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DallaLio.ViewModel
{
    internal class NotificationCountDataModel
    {
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("data")]
        public string Data { get; set; }
    }

    public class NotificationDataModel
    {
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("data")]
        public List<NotificationsModel> Data { get; set; }
    }

    public class NotificationsModel
    {
        [JsonProperty("id")]
        public int ID { get; set; }

        [JsonProperty("post_title")]
        public string Post_Title { get; set; }

        [JsonProperty("meta_value")]
        public string Meta_Value { get; set; }

        /// <summary>
        /// Json.NET must parse the "date" value into a DateTime, so a value it cannot parse fails
        /// the whole deserialization.
        /// </summary>
        [JsonProperty("date")]
        public DateTime Date { get; set; }

        /// <summary>
        /// The read flag stays as the raw string from "is_read" rather than a bool.
        /// </summary>
        [JsonProperty("is_read")]
        public string Is_Read { get; set; }
    }
}
