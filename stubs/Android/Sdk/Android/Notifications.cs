// Stand-in for Android.App.Notification, NotificationManager, PendingIntent (Mono.Android) and
// AndroidX.Core.App.NotificationCompat (Xamarin.AndroidX.Core): a notification posted is shown on the screen (standard
// output) as the line "notification: <title>: <text>".
using System;
using Android.Content;

namespace Android.App
{
    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 0x40000000,
    }

    public class PendingIntent
    {
        /// <summary>Tapping a notification is not rebuilt here, so the intent it would start is not kept.</summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent();
        }
    }

    public class Notification
    {
        internal string Title;
        internal string Text;
    }

    public class NotificationManager
    {
        public static NotificationManager FromContext(Context context) => new NotificationManager();

        public void Notify(int id, Notification notification)
        {
            Console.WriteLine("notification: " + notification.Title + ": " + notification.Text);
        }
    }
}

namespace AndroidX.Core.App
{
    public static class NotificationCompat
    {
        public class Builder
        {
            readonly Android.App.Notification notification = new Android.App.Notification();

            public Builder(Context context)
            {
            }

            public Builder SetContentTitle(string title)
            {
                notification.Title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                notification.Text = text;
                return this;
            }

            public Builder SetContentIntent(Android.App.PendingIntent intent) => this;

            public Builder SetSmallIcon(int icon) => this;

            public Builder SetColor(int argb) => this;

            public Builder SetAutoCancel(bool autoCancel) => this;

            public Builder SetShowWhen(bool show) => this;

            public Builder SetChannelId(string channelId) => this;

            public Android.App.Notification Build() => notification;
        }
    }
}
