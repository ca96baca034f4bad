/*
 * Registers this device's Firebase token with an Azure Notification Hub under the given tags, and
 * is exposed to shared code through the Xamarin.Forms dependency attribute. Register reads the
 * current token and starts the send, and that method builds a new hub on each call and runs the
 * blocking registration on the thread pool before logging its id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Util;

using Firebase.Iid;

using DallaLio.Helpers;

using WindowsAzure.Messaging;

[assembly: Xamarin.Forms.Dependency(typeof(DallaLio.Droid.AzureRegister))]

namespace DallaLio.Droid
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class AzureRegister : AzureRegistration
    {
        Subscription sub;
        const string TAG = "MyFirebaseIIDService";
        NotificationHub hub;

        Context context = Application.Context;

        public void Register(List<string> datas)
        {
            var token = FirebaseInstanceId.Instance.Token;
            Log.Debug(TAG, "FCM token: " + token);
            // The task is discarded, so Register returns before registration ends and the caller
            // never sees its exceptions.
            _ = SendRegistrationToServerAsync(token, datas);
        }


        public async Task SendRegistrationToServerAsync(string token, List<string> data)
        {
            // Register for push with your mobile app
            hub = new NotificationHub("<notification-hub-name>", "<notification-hub-listen-connection-string>", context);
            var regID =  await Task.Run(() =>
            {
               return hub.Register(token, data.ToArray()).RegistrationId;
            });

            Log.Debug(TAG, "Successful registration of ID " + regID);
        }

    }
}
