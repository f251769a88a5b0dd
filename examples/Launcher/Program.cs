// Does the host's part of starting a brand's app and no more: the brand's Android head when it has a launcher activity
// (e.g. PrireLin: SplashActivity -> MainActivity), else Forms.Init and LoadApplication(new <Brand>.App()) on the platform
// stand-in; then the screen reads the user's actions from standard input.
// Brands are the assemblies beside the launcher: <Brand>.Droid for the head, <Brand> for the app.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Bravatec.Stubs;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Launcher
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: dotnet run --project examples/Launcher -- <Brand>");
                return 2;
            }
            string brand = args[0];
            var launcher = Find(brand + ".Droid")?.GetTypes()
                .FirstOrDefault(t => t.GetCustomAttribute<Android.App.ActivityAttribute>()?.MainLauncher == true);
            var app = Find(brand)?.GetTypes().FirstOrDefault(t => t.Name == "App" && typeof(Application).IsAssignableFrom(t));
            if (launcher != null)
                Screen.Invoke(() => Android.App.Activity.Start(launcher));
            else if (app != null)
                Screen.Invoke(() =>
                {
                    var activity = (FormsAppCompatActivity)Android.App.Activity.Start(typeof(Bravatec.Xamarin.Shell.Droid.ShellActivity));
                    Forms.Init(activity, null);
                    // Some brands' App takes an optional app link (App(Uri url = null)): the host starts it without one.
                    var ctor = app.GetConstructors().First(c => c.GetParameters().All(p => p.IsOptional));
                    activity.LoadApplication((Application)ctor.Invoke(ctor.GetParameters().Select(p => p.DefaultValue).ToArray()));
                });
            else
            {
                Console.Error.WriteLine($"no brand '{brand}' beside the launcher (no {brand}.Droid with a launcher activity, no {brand}.App)");
                return 1;
            }
            Screen.Run(Console.In, Console.Out);
            return 0;
        }

        static Assembly Find(string name) => Directory.GetFiles(AppContext.BaseDirectory, "*.dll")
            .Where(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase))
            .Select(f => Assembly.Load(AssemblyName.GetAssemblyName(f)))
            .FirstOrDefault();
    }
}
