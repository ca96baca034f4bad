using System;

using Android.App;
using Android.Content;
using Android.Media;
using Android.Util;
using Android.Support.V4.App;
using Firebase.Messaging;
using WindowsAzure.Messaging;
using System.Net.Http;
using static Android.Support.V4.App.NotificationCompat;
using Android.Graphics;

namespace DallaLio.Droid
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class MyFirebaseMessagingService : FirebaseMessagingService
    {
        const string TAG = "FirebaseNotificationService";
        Context context = global::Android.App.Application.Context;
        public override void OnMessageReceived(RemoteMessage message)
        {
            Log.Debug(TAG, "From: " + message.From);


            // The Data indexer throws if "message" or "title" is missing, so a payload without
            // either key never reaches the empty check.
            string messageBody = message.Data["message"];
            string messageTitle = message.Data["title"];

            // Blank bodies are dropped; a blank title is still shown.
            if (string.IsNullOrWhiteSpace(messageBody) )
            {
                return;
            }
            Log.Debug(TAG, "Notification message body: " + messageBody);
            SendNotification(messageBody, messageTitle);

        }
        void SendNotification(string messageBody, string noti_title)
        {
            // intent is built but never attached to the notification; taps go through
            // resultIntent.
            Intent intent = new Intent(this, typeof(MainActivity));
            Intent resultIntent = new Intent(this, typeof(NotificationActivity));
          
            resultIntent.PutExtra("title", noti_title);
            resultIntent.PutExtra("meta_data", messageBody);
            resultIntent.AddFlags(ActivityFlags.ClearTop);

            intent.AddFlags(ActivityFlags.ClearTop);

            Random rnd = new Random();
            // The request code is in 1..99; two live notifications with the same code share one
            // PendingIntent, and the later extras can replace the earlier ones.
            int notificationId = rnd.Next(1, 100);
            // OneShot makes the tap intent usable once.
            PendingIntent resultPendingIntent = PendingIntent.GetActivity(this, notificationId, resultIntent, PendingIntentFlags.OneShot);
            Random random = new Random();
            // Next(8999) + 1000 gives an id in 1000..9998, so collisions replace an earlier
            // notification.
            int id = random.Next(9999 - 1000) + 1000;

            Android.Net.Uri alarmSound = RingtoneManager.GetDefaultUri(RingtoneType.Notification);

            // No channel is set, so on Android 8 and later the notification may not be shown.
            var notificationBuilder = new NotificationCompat.Builder(this)
                .SetSound(alarmSound)
              .SetContentIntent(resultPendingIntent)
                  .SetContentTitle(noti_title)
                  .SetSmallIcon(Resource.Drawable.Logo)
                  .SetLargeIcon(BitmapFactory.DecodeResource(Resources, Resource.Drawable.Logo))
                  .SetContentText(messageBody)
                  .SetAutoCancel(true)
                   .SetContentIntent(resultPendingIntent);


            var notificationManager = NotificationManager.FromContext(this);
            notificationManager.Notify(id, notificationBuilder.Build());

        }



    }
}
