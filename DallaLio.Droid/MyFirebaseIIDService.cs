/*
 * Responds to Firebase Cloud Messaging token refreshes. It writes the new token to token.txt in
 * local application data, subscribes the device's Android ID through Subscription, and registers
 * the token with the Azure notification hub from Constants under the single tag "user_".
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;

using Android.App;
using Android.Content;
using Android.Util;
using Firebase.Iid;
using WindowsAzure.Messaging;
using Firebase.Messaging;
using DallaLio.Helpers;
using Android.Provider;
using Xamarin.Forms;

namespace DallaLio.Droid
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class MyFirebaseIIDService : FirebaseInstanceIdService
    {
        const string TAG = "MyFirebaseIIDService";
        NotificationHub hub;

        public override void OnTokenRefresh()
        {
            var refreshedToken = FirebaseInstanceId.Instance.Token;
            Log.Debug(TAG, "FCM token refreshed");

            // WriteAllText replaces the file, so it holds only the latest token.
            string path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "token.txt");
            System.IO.File.WriteAllText(path, refreshedToken);

            SendRegistrationToServer(refreshedToken);
        }

        void SendRegistrationToServer(string token)

        {
            var sub = new Subscription();

            // The service's own ContentResolver, so this also runs before any activity has started.
            var user_uuid = Android.Provider.Settings.Secure.GetString(ContentResolver, Android.Provider.Settings.Secure.AndroidId);

            sub.Subscribe(user_uuid);

            // A new hub client is built on each refresh from the name and listen connection string
            // in Constants.
            hub = new NotificationHub(Constants.NotificationHubName, Constants.ListenConnectionString, this);
            var tags = new List<String>() { "user_" };

            // The registration is tagged "user_" only, and the returned registration ID is used
            // just for the log line below.
            var registrationID = hub.Register(token, tags.ToArray()).RegistrationId;

            Log.Debug(TAG, $"Successful registration of ID {registrationID}");

        }

    }
}
