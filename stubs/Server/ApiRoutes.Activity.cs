// Stand-in for the Bravatec API, activity centre: the user's activity feed a page at a time, and the
// entries marked seen or acknowledged, from the seed's activities table and the calls made.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Bravatec.Stubs.Server
{
    public static partial class ApiRoutes
    {
        /// <summary>Entries per page of the activity feed (the app pages by 25).</summary>
        const int ActivityPageSize = 25;

        static readonly (string Verbs, string Path, bool Open, Func<Call, JToken> Answer)[] ActivityRest =
        {
            ("GET", "/v1/Activity/page/{page}", false, c => new JObject
            {
                ["l_ResActivity"] = new JArray(Activities(c).Skip((Math.Max(1, int.TryParse(c.Route("page"), out var p) ? p : 1) - 1) * ActivityPageSize).Take(ActivityPageSize)),
                ["av_Summary"] = Summary(Activities(c)),
            }),
            ("POST", "/v1/Activity/MarkAsSeen", false, c => MarkActivities(c, "Seen")),
            ("POST", "/v1/Activity/MarkAsAcknowledged", false, c => MarkActivities(c, "Acknowledged")),
        };

        /// <summary>Sets a flag on the caller's entries whose ids the payload lists; true when any was theirs.</summary>
        static JToken MarkActivities(Call c, string flag)
        {
            var ids = c.Body?.Select(t => t.ToString()).ToList() ?? new System.Collections.Generic.List<string>();
            var rows = c.Store.Rows("activities").Where(a => (int)a["MultiUserId"] == c.MultiUserId && ids.Contains(a["Id"].ToString())).ToList();
            foreach (var a in rows)
                a[flag] = true;
            return rows.Count > 0;
        }
    }
}
