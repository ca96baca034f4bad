/*
 * Holds the notification hub name and listen connection string that the Firebase registration
 * service hands to NotificationHub.
 */
namespace DallaLio.Droid
{
    class Constants
    {
        public const string ListenConnectionString = "Endpoint=sb://<your-namespace>.servicebus.windows.net/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=<your-listen-key>";
        public const string NotificationHubName = "<your-notification-hub-name>";
    }
}
