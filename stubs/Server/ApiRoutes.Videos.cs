// Stand-in for the Bravatec API, videos: the video resources (and thumbnails) of the library a user may
// see, the company's playlists and their items, from the seed's resources / playlists / playlistItems tables.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Bravatec.Stubs.Server
{
    public static partial class ApiRoutes
    {
        static readonly string[] VideoTypes = { "mp4", "wmv", "mov", "m4v", "video", "Thumbnail" };

        static readonly (string Verbs, string Path, bool Open, Func<Call, JToken> Answer)[] VideosRest =
        {
            ("GET", "/v1/bookshelf/Videos", false, c => new JArray(VisibleResources(c).Where(r => VideoTypes.Contains((string)r["resourcetype"])).Select(r => ResourceWithViews(c, r)))),
            ("GET", "/v1/misc/GenericPermission", false, c => c.Q("TypeId") == "5" ? new JArray(CompanyPlaylists(c)) : new JArray()),
            ("GET", "/v1/bookshelf/PlaylistItems", false, c => CompanyPlaylists(c).Any(p => p["Id"].ToString() == c.Q("PlaylistId"))
                ? new JArray(c.Store.Rows("playlistItems").Where(i => i["PlaylistId"].ToString() == c.Q("PlaylistId")).OrderBy(i => (int?)i["DisplayOrder"])
                    .Select(i => VisibleResources(c).FirstOrDefault(r => r["resourceid"].ToString() == i["ResourceId"].ToString())).Where(r => r != null)
                    .Select(r => new JObject { ["ResourceId"] = r["resourceid"], ["Description"] = r["description"], ["FileName"] = r["filename"] }))
                : new JArray()),
        };

        static System.Collections.Generic.IEnumerable<JObject> CompanyPlaylists(Call c) =>
            c.Store.Rows("playlists").Where(p => p["MultiId"].ToString() == c.MultiId && (int?)p["Active"] == 1);
    }
}
