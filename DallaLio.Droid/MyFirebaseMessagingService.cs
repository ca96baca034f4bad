/*
 * Handles incoming Firebase Cloud Messaging messages by reading the "message" and "title" data
 * values. Messages with a blank body are dropped. Otherwise a local notification is posted, and
 * tapping it opens NotificationActivity with the title and body passed as intent extras.
 */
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


            // A missing "message" or "title" key leaves that value null, so a payload without a
            // body is dropped by the empty check.
            message.Data.TryGetValue("message", out string messageBody);
            message.Data.TryGetValue("title", out string messageTitle);

            if (string.IsNullOrWhiteSpace(messageBody) )
            {
                return;
            }
            Log.Debug(TAG, "Notification message body: " + messageBody);
            SendNotification(messageBody, messageTitle);

        }
        void SendNotification(string messageBody, string noti_title)
        {
            Intent intent = new Intent(this, typeof(MainActivity));
            Intent resultIntent = new Intent(this, typeof(NotificationActivity));
          
            // The keys "title" and "meta_data" must match the keys NotificationActivity reads in
            // its OnCreate.
            resultIntent.PutExtra("title", noti_title);
            resultIntent.PutExtra("meta_data", messageBody);
            // ClearTop removes any activities above an existing NotificationActivity in the task
            // instead of stacking a new one on top.
            resultIntent.AddFlags(ActivityFlags.ClearTop);

            intent.AddFlags(ActivityFlags.ClearTop);

            Random rnd = new Random();
            // Each notification draws its own request code, so it gets a PendingIntent of its own
            // that keeps its own extras.
            int notificationId = rnd.Next(1, int.MaxValue);
            // OneShot lets this PendingIntent be sent only once, which matches the notification
            // being cancelled on tap.
            PendingIntent resultPendingIntent = PendingIntent.GetActivity(this, notificationId, resultIntent, PendingIntentFlags.OneShot);
            Random random = new Random();
            // Next(8999) returns 0 to 8998, so the id falls in 1000 to 9998. If the id matches one
            // already shown, Notify replaces that notification, for example a second message that
            // also draws 4321.
            int id = random.Next(9999 - 1000) + 1000;

            Android.Net.Uri alarmSound = RingtoneManager.GetDefaultUri(RingtoneType.Notification);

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
