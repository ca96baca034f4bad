namespace DallaLio.Models
{
    /// <summary>
    /// Body of the request that marks a subscriber's notifications read.
    /// </summary>
    public class UpdateNotificationCountModel
    {
        public string subscriber_id { get; set; }
    }
}
