// Stand-ins for Firebase (instance id and messaging) and Azure Notification Hubs. Firebase's
// token and messages come from the stand-in device. The hub is a push service that is not
// rebuilt: its whole stand-in is the record of each token's registration, which the device and
// tests read.
using System.Collections.Generic;
using Android.Content;

namespace Firebase.Iid
{
    public class FirebaseInstanceId
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        /// <summary>
        /// Null until the device has issued a token.
        /// </summary>
        public string Token { get; set; }
    }

    public class FirebaseInstanceIdService : Android.App.Service
    {
        public virtual void OnTokenRefresh()
        {
        }
    }
}

namespace Firebase.Messaging
{
    public class RemoteMessage
    {
        public RemoteMessage(string from, IDictionary<string, string> data)
        {
            From = from;
            Data = data;
        }

        public string From { get; }
        public IDictionary<string, string> Data { get; }
    }

    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }
    }
}

namespace WindowsAzure.Messaging
{
    public class Registration
    {
        public string RegistrationId { get; set; }
        public string PNSHandle { get; set; }
        public IReadOnlyList<string> Tags { get; set; }
    }

    public class NotificationHub
    {
        static readonly Dictionary<string, Registration> registrations = new Dictionary<string, Registration>();

        public NotificationHub(string notificationHubPath, string connectionString, Context context)
        {
        }

        /// <summary>
        /// A token's later registration replaces its earlier one, as on the hub.
        /// </summary>
        public Registration Register(string pnsHandle, params string[] tags)
        {
            lock (registrations)
            {
                var registration = new Registration { RegistrationId = "registration-" + (pnsHandle ?? ""), PNSHandle = pnsHandle, Tags = tags };
                registrations[pnsHandle ?? ""] = registration;
                return registration;
            }
        }

        /// <summary>
        /// The registration the hub holds for a token, or null.
        /// </summary>
        public static Registration RegistrationOf(string pnsHandle)
        {
            lock (registrations)
                return registrations.TryGetValue(pnsHandle ?? "", out var registration) ? registration : null;
        }
    }
}
