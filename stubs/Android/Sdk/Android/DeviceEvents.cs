// Stand-in for the device's side of Firebase Cloud Messaging (Google Play services): a push message or a new token is
// handed to each service the loaded app assemblies declare ([Service] with the matching [IntentFilter]), as the OS does;
// while the app is in the background a message with a notification payload is shown by the system instead, and opening
// it brings the app's activity back with the message's data as the intent's extras.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Firebase.Iid;
using Firebase.Messaging;

namespace Android.App
{
    public static class DeviceEvents
    {
        public const string MessagingEvent = "com.google.firebase.MESSAGING_EVENT";
        public const string InstanceIdEvent = "com.google.firebase.INSTANCE_ID_EVENT";

        /// <summary>True while the app is in the background (the user has left it), as the screen tells.</summary>
        public static bool InBackground { get; set; }

        /// <summary>Delivers a push message: a notification message when title or body is given, else a data message.</summary>
        public static void Push(IDictionary<string, string> data, string title = null, string body = null, string from = null)
        {
            if (InBackground && (title != null || body != null))
            {
                // The system shows it; opening it starts the activity in front of the app, its data as extras.
                var intent = new Android.Content.Intent(Application.Context, Activity.Top?.GetType());
                foreach (var (key, value) in data)
                    intent.PutExtra(key, value);
                NotificationManager.Show(Guid.NewGuid(), new Notification { Title = title, Text = body, ContentIntent = PendingIntent.GetActivity(Application.Context, 0, intent, 0) });
                return;
            }
            foreach (var service in Services<FirebaseMessagingService>(MessagingEvent))
                service.OnMessageReceived(new RemoteMessage(from, data, title, body));
        }

        /// <summary>The user opens the latest notification shown (a tap in the notification shade); false when none is shown.</summary>
        public static bool OpenNotification() => NotificationManager.OpenLatest();

        /// <summary>Issues a new registration token and tells the services that listen for it.</summary>
        public static void TokenRefresh(string token)
        {
            FirebaseInstanceId.Instance.Token = token;
            foreach (var service in Services<FirebaseInstanceIdService>(InstanceIdEvent))
                service.OnTokenRefresh();
            foreach (var service in Services<FirebaseMessagingService>(MessagingEvent))
                service.OnNewToken(token);
        }

        static IEnumerable<T> Services<T>(string action)
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(Types)
                .Where(t => typeof(T).IsAssignableFrom(t) && !t.IsAbstract && t.GetCustomAttribute<ServiceAttribute>() != null
                    && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(action)))
                .Select(t => (T)Activator.CreateInstance(t))
                .ToList();
        }

        static IEnumerable<Type> Types(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}
