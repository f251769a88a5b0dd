// Stand-in for Android.Util.Log and Android.Runtime.ResourceIdManager (Mono.Android): the log is standard error; resource
// ids are the constants of the designer files, so there is nothing to update.
namespace Android.Util
{
    public static class Log
    {
        public static int Debug(string tag, string msg)
        {
            System.Console.Error.WriteLine("D/" + tag + ": " + msg);
            return 0;
        }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}
