// Stand-in for Firebase.Messaging (Xamarin.Firebase.Messaging) and Firebase.Iid (Xamarin.Firebase.Iid): the services the
// app declares are handed messages and token refreshes by Android.App.DeviceEvents, which plays the part of Google Play
// services on the device.
using System.Collections.Generic;

namespace Firebase.Messaging
{
    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }

        public virtual void OnNewToken(string token)
        {
        }
    }

    public class RemoteMessage
    {
        readonly Notification notification;

        public RemoteMessage(string from, IDictionary<string, string> data, string title, string body)
        {
            From = from;
            Data = data ?? new Dictionary<string, string>();
            if (title != null || body != null)
                notification = new Notification(title, body);
        }

        public string From { get; }
        public IDictionary<string, string> Data { get; }

        /// <summary>The notification payload, or null when the message carries data only.</summary>
        public Notification GetNotification() => notification;

        public class Notification
        {
            internal Notification(string title, string body)
            {
                Title = title;
                Body = body;
            }

            public string Title { get; }
            public string Body { get; }
        }
    }
}

namespace Firebase.Iid
{
    public class FirebaseInstanceIdService : Android.App.Service
    {
        public virtual void OnTokenRefresh()
        {
        }
    }

    public class FirebaseInstanceId
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        /// <summary>The device's current registration token (null until one is issued).</summary>
        public string Token { get; internal set; }
    }
}
