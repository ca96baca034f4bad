namespace DallaLio.Models
{
    /// <summary>
    /// Body of a subscribe or unsubscribe request; type is "category", "event_scheme" or
    /// "area_interest".
    /// </summary>
    public class EventSubscription
    {
        public string type { get; set; }

        public string id { get; set; }

        public string subscriber_id { get; set; }
    }
}
