// Stand-in for Android.App.Activity, Service, Application, the manifest attributes, Android.Content.Context and
// Intent, and Android.OS.Bundle (Mono.Android): no device is rebuilt here.
// An activity is created and its OnCreate called; StartActivity creates the next one the same way, handing it the intent
// (and its extras). An intent for the activity in front whose launch mode is single-top goes to its OnNewIntent instead.
// A chooser that shares text shows what is shared on the screen (no other app is installed to take it).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Android.OS
{
    public class Bundle
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public void PutString(string key, string value) => values[key] = value;

        public string GetString(string key) => values.TryGetValue(key, out var value) ? value : null;
    }
}

namespace Android.App
{
    public class Activity : Android.Content.Context
    {
        /// <summary>The intent that started this activity.</summary>
        public Android.Content.Intent Intent { get; set; }

        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState)
        {
        }

        protected virtual void OnNewIntent(Android.Content.Intent intent)
        {
        }

        /// <summary>The activity in front: the one started last.</summary>
        internal static Activity Top { get; private set; }

        /// <summary>Creates the activity of the given type and runs its OnCreate, as the OS does.</summary>
        public static Activity Start(Type activityType, Android.OS.Bundle bundle = null)
        {
            return Start(new Android.Content.Intent(null, activityType), bundle);
        }

        internal static Activity Start(Android.Content.Intent intent, Android.OS.Bundle bundle = null)
        {
            if (Top?.GetType() == intent.ComponentType
                && Top.GetType().GetCustomAttribute<ActivityAttribute>()?.LaunchMode == Android.Content.PM.LaunchMode.SingleTop)
            {
                Top.OnNewIntent(intent);
                return Top;
            }
            var activity = (Activity)Activator.CreateInstance(intent.ComponentType);
            activity.Intent = intent;
            Top = activity;
            activity.OnCreate(bundle);
            return activity;
        }

        public void StartActivityForResult(Android.Content.Intent intent, int requestCode)
        {
            StartActivity(intent);
        }
    }

    public class Service : Android.Content.Context
    {
    }

    public class Application : Android.Content.Context
    {
        /// <summary>The application's context.</summary>
        public static Android.Content.Context Context { get; } = new Application();
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public Android.Content.PM.LaunchMode LaunchMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3,
    }
}

namespace Android.Content
{
    public class Context
    {
        public const string LocationService = "location";

        public void StartActivity(Type type)
        {
            StartActivity(new Intent(this, type));
        }

        /// <summary>An intent naming an activity starts it. A chooser for sending text is the OS's share sheet: it shows on the
        /// screen what is shared. Any other intent naming only an action has no activity to start here, since no other app
        /// is installed, and is logged.</summary>
        public void StartActivity(Intent intent)
        {
            if (intent.ComponentType != null)
                Android.App.Activity.Start(intent);
            else if (intent.Action == Intent.ActionChooser && intent.Target?.Action == Intent.ActionSend)
                Bravatec.Stubs.SystemScreen.Show($"shared ({intent.GetStringExtra(Intent.ExtraTitle)}) {intent.Target.Type}: {intent.Target.GetStringExtra(Intent.ExtraText)}");
            else
                Android.Util.Log.Debug("ActivityManager", "No activity found to handle intent " + intent.Action);
        }

        public object GetSystemService(string name)
        {
            return name == LocationService ? new Android.Locations.LocationManager() : null;
        }

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            return new SharedPreferences(name);
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x4000000,
        NewTask = 0x10000000,
    }

    public class Intent
    {
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        public Intent()
        {
        }

        public Intent(Context packageContext, Type type)
        {
            ComponentType = type;
        }

        /// <summary>The activity class the intent names, if any.</summary>
        public Type ComponentType { get; }
        public string Action { get; private set; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }
        public Android.OS.Bundle Extras { get; } = new Android.OS.Bundle();
        /// <summary>A chooser's intent to hand to the app the user picks (EXTRA_INTENT).</summary>
        internal Intent Target { get; private set; }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            Extras.PutString(name, value);
            return this;
        }

        public string GetStringExtra(string name) => Extras.GetString(name);

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent().SetAction(ActionChooser).PutExtra(ExtraTitle, title);
            chooser.Target = target;
            return chooser;
        }
    }
}

namespace Bravatec.Stubs
{
    /// <summary>What the OS shows over the app (the share sheet): the device's screen once the platform has started, else
    /// standard output.</summary>
    public static class SystemScreen
    {
        public static Action<string> Show { get; set; } = Console.WriteLine;
    }
}
