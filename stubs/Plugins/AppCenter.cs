// Stands in for Microsoft.AppCenter and Microsoft.AppCenter.Crashes: errors are reported to the
// log (standard error).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static Task<bool> IsEnabledAsync() => Task.FromResult(true);
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static Task<bool> IsEnabledAsync() => Task.FromResult(true);

        /// <summary>
        /// Only written to standard error; the real call sends the report to App Center.
        /// </summary>
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null) =>
            Console.Error.WriteLine("AppCenter error: " + exception + (properties == null ? "" : " " + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value))));
    }
}
