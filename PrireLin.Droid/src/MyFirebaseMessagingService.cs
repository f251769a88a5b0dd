/*
 * Turns each incoming Firebase message into a local Android notification that opens MainActivity
 * when tapped. OnMessageReceived takes the title and body from the message's notification part
 * when there is one. For data-only messages it uses the first data value for both.
 * SendNotification then builds the notification, picking the channel and icon by Android version,
 * and posts it.
 */
using System.Linq;
using Android.Util;
using Firebase.Messaging;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;
using System.CodeDom.Compiler;
using System.CodeDom;

namespace PrireLin.Droid
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class MyFirebaseMessagingService : FirebaseMessagingService
    {
        const string TAG = "MyFirebaseMsgService";


        public override void OnMessageReceived(RemoteMessage message)
        {
            Log.Debug(TAG, "From: " + message.From);
            if (message.GetNotification() != null)
            {
                Log.Debug(TAG, "Notification Message Body: " + message.GetNotification().Body);
                SendNotification(message.GetNotification().Body, message.GetNotification().Title);
            }
            else
            {
                // Data-only messages need at least one entry, and the same first value is used for
                // both title and body.
                SendNotification(message.Data.Values.First(), message.Data.Values.First());
            }
        }

        void SendNotification(string messageBody, string messageTitle)
        {
            var intent = new Intent(this, typeof(MainActivity));
            // ClearTop closes any activities above an existing MainActivity so the tap returns to
            // it.
            intent.AddFlags(ActivityFlags.ClearTop);
            // OneShot means the pending intent can fire only once, and request code 0 is shared by
            // every notification.
            var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.OneShot);

            var notificationBuilder = new NotificationCompat.Builder(this)
                .SetContentTitle(messageTitle)
                .SetSmallIcon(Resource.Drawable.ic_message)
                .SetColor(0x6eb6)
                .SetContentText(messageBody)
                .SetAutoCancel(true)
                .SetShowWhen(false)
                .SetContentIntent(pendingIntent);

            // From Android 8 (O), notifications must name a channel, and CHANNEL_ID comes from
            // MainActivity.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                notificationBuilder.SetChannelId(MainActivity.CHANNEL_ID);
            }
            // Android 10 and later (above P) replace the message icon set earlier with a different
            // drawable.
            if (Build.VERSION.SdkInt > BuildVersionCodes.P)
            {
                notificationBuilder.SetSmallIcon(Resource.Drawable.stat_sys_hotspot_bat_display_overlay);
            }

            var notificationManager = NotificationManager.FromContext(this);
            // The fixed ID 0 means each new notification replaces the one before it.
            notificationManager.Notify(0, notificationBuilder.Build());
            
        }

    }
}
