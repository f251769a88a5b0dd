// Stand-in for Android.App.Notification, NotificationManager, PendingIntent (Mono.Android) and
// AndroidX.Core.App.NotificationCompat (Xamarin.AndroidX.Core): a notification posted is shown on the screen (standard
// output) as the line "notification: <title>: <text>" and stays in the notification shade (one per id) until opened.
using System;
using System.Collections.Generic;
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
        /// <summary>The activity intent that opening the notification starts.</summary>
        internal Intent Intent;

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent { Intent = intent };
        }
    }

    public class Notification
    {
        internal string Title;
        internal string Text;
        internal PendingIntent ContentIntent;
    }

    public class NotificationManager
    {
        /// <summary>The notification shade: the notifications shown and not yet opened, the latest last.</summary>
        internal static readonly List<(object Id, Notification Notification)> Shade = new List<(object, Notification)>();

        public static NotificationManager FromContext(Context context) => new NotificationManager();

        public void Notify(int id, Notification notification) => Show(id, notification);

        /// <summary>Shows a notification; one posted again under the same id replaces the one before.</summary>
        internal static void Show(object id, Notification notification)
        {
            lock (Shade)
            {
                Shade.RemoveAll(n => Equals(n.Id, id));
                Shade.Add((id, notification));
            }
            Console.WriteLine("notification: " + notification.Title + ": " + notification.Text);
        }

        /// <summary>The user opens the latest notification: it leaves the shade and its intent is started. False when none is shown.</summary>
        internal static bool OpenLatest()
        {
            Notification notification;
            lock (Shade)
            {
                if (Shade.Count == 0)
                    return false;
                notification = Shade[Shade.Count - 1].Notification;
                Shade.RemoveAt(Shade.Count - 1);
            }
            if (notification.ContentIntent != null)
                Android.App.Application.Context.StartActivity(notification.ContentIntent.Intent);
            return true;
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

            public Builder SetContentIntent(Android.App.PendingIntent intent)
            {
                notification.ContentIntent = intent;
                return this;
            }

            public Builder SetSmallIcon(int icon) => this;

            public Builder SetColor(int argb) => this;

            public Builder SetAutoCancel(bool autoCancel) => this;

            public Builder SetShowWhen(bool show) => this;

            public Builder SetChannelId(string channelId) => this;

            public Android.App.Notification Build() => notification;
        }
    }
}
