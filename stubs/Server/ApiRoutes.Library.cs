// Stand-in for the Bravatec API, library (bookshelf): resource categories, the resources a user may see
// (a folder is a resource of type "Category" in its parent category), search, trending documents, view marks
// and storage URLs, from the seed's resourceCategories / resources / resourceViews tables and the calls made.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Bravatec.Stubs.Server
{
    public static partial class ApiRoutes
    {
        static readonly (string Verbs, string Path, bool Open, Func<Call, JToken> Answer)[] LibraryRest =
        {
            ("GET", "/v1/bookshelf/MultiUserResourcesCategory", false, ResourceCategories),
            ("GET", "/v1/bookshelf/MultiUserResources", false, c => new JArray(VisibleResources(c).Select(r => ResourceWithViews(c, r)))),
            ("GET", "/v1/bookshelf/ResourcesByCategory", false, c => new JArray(VisibleResources(c)
                .Where(r => c.Q("CategoryId") == "" || r["resourcecategoryid"]?.ToString() == c.Q("CategoryId")).Select(r => ResourceWithViews(c, r)))),
            ("GET", "/v1/bookshelf/ResourceId", false, c => VisibleResources(c).FirstOrDefault(r => r["resourceid"].ToString() == c.Q("Id")) is JObject r
                ? ResourceWithViews(c, r, c.Q("GetAzureUrl") == "true") : null),
            ("GET", "/v1/bookshelf/SearchBookshelf", false, SearchBookshelf),
            ("GET", "/v1/bookshelf/TrendingDocuments", false, TrendingDocuments),
            ("POST", "/v1/bookshelf/MarkResourceId", false, c => MarkResource(c, c.Q("Id"), c.MultiUserId)),
            ("PUT", "/v1/bookshelf/MarkResource", false, c => MarkResource(c, c.Q("Id"), c.QInt("MultiuserId", c.MultiUserId))),
            ("GET", "/v1/news/AzureUrl", false, AzureUrl),
        };

        /// <summary>The company's active resources open to the caller (no user groups given, or one of the caller's).</summary>
        static System.Collections.Generic.IEnumerable<JObject> VisibleResources(Call c)
        {
            var groups = c.User["UserGroupIds"]?.Select(g => g.ToString()).ToList() ?? new System.Collections.Generic.List<string>();
            return c.Store.Rows("resources").Where(r => r["multiid"].ToString() == c.MultiId && (int?)r["active"] == 1
                && (r["usergroupids"] == null || r["usergroupids"].Any(g => groups.Contains(g.ToString()))));
        }

        /// <summary>Active categories of the company, with their counts of visible resources and subfolders.</summary>
        static JToken ResourceCategories(Call c)
        {
            var resources = VisibleResources(c).ToList();
            var categories = c.Store.Rows("resourceCategories").Where(rc => rc["multiid"].ToString() == c.MultiId && (int)rc["active"] == 1).ToList();
            return new JArray(categories.Select(rc =>
            {
                var o = (JObject)rc.DeepClone();
                o["totalChildResources"] = resources.Count(r => (string)r["resourcetype"] != "Category" && r["resourcecategoryid"]?.ToString() == rc["resourcecategoryid"].ToString());
                o["totalChildFolders"] = categories.Count(s => s["parentcategoryid"].ToString() == rc["resourcecategoryid"].ToString());
                return o;
            }));
        }

        static System.Collections.Generic.IEnumerable<JObject> ResourceViews(Call c, JToken resourceId) =>
            c.Store.Rows("resourceViews").Where(v => v["resourceid"].ToString() == resourceId.ToString());

        /// <summary>A resource with its view counts (all time, last day, 7, 30 and 365 days) and, when asked, its storage URL (a link's own address,
        /// which the Library's list opens as it is).</summary>
        static JObject ResourceWithViews(Call c, JObject r, bool azureUrl = false)
        {
            var o = (JObject)r.DeepClone();
            o.Remove("usergroupids");
            var views = ResourceViews(c, r["resourceid"]).Select(v => (DateTime)v["date"]).ToList();
            o["alltime"] = views.Count;
            foreach (var (name, days) in new[] { ("last1day", 1), ("last7days", 7), ("last30days", 30), ("last365days", 365) })
                o[name] = views.Count(d => d >= DateTime.Now.AddDays(-days));
            if (azureUrl)
                o["azureurl"] = Uri.TryCreate((string)r["filename"], UriKind.Absolute, out var link) && link.Scheme.StartsWith("http")
                    ? (string)r["filename"] : StorageUrl(c, "resources", r["resourceid"] + "_" + r["filename"]);
            return o;
        }

        /// <summary>Items whose description holds any of the search words; term_match counts the words matched, best first.</summary>
        static JToken SearchBookshelf(Call c)
        {
            var words = c.Q("SearchTerm").ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            return new JArray(VisibleResources(c).Where(r => (string)r["resourcetype"] != "Category" && (string)r["resourcetype"] != "Thumbnail")
                .Select(r => { var o = ResourceWithViews(c, r); o["term_match"] = words.Count(w => ((string)r["description"]).ToLowerInvariant().Contains(w)); return o; })
                .Where(o => (long)o["term_match"] > 0).OrderByDescending(o => (long)o["term_match"]));
        }

        /// <summary>Visible items viewed in the last 30 days, most viewed first (MIRIVOSearchBookshelfResult).</summary>
        static JToken TrendingDocuments(Call c) => new JArray(VisibleResources(c).Where(r => (string)r["resourcetype"] != "Category" && (string)r["resourcetype"] != "Thumbnail")
            .Select(r => ResourceWithViews(c, r)).Where(o => (int)o["last30days"] > 0).OrderByDescending(o => (int)o["last30days"]).Take(10)
            .Select(o => new JObject
            {
                ["ResourceId"] = o["resourceid"], ["Description"] = o["description"], ["Filename"] = o["filename"], ["ResourceType"] = o["resourcetype"],
                ["ThumbnailResourceId"] = o["thumbnailresourceid"], ["Active"] = o["active"], ["AllTime"] = o["alltime"], ["Last1Day"] = o["last1day"],
                ["Last7Days"] = o["last7days"], ["Last30Days"] = o["last30days"], ["Last365Days"] = o["last365days"],
            }));

        /// <summary>Records that a user opened a resource; false when the resource is not one the caller may see.</summary>
        static JToken MarkResource(Call c, string resourceId, int multiUserId)
        {
            if (!VisibleResources(c).Any(r => r["resourceid"].ToString() == resourceId))
                return false;
            c.Store.Table("resourceViews").Add(new JObject { ["resourceid"] = int.Parse(resourceId), ["multiuserid"] = multiUserId, ["date"] = DateTime.Now });
            return true;
        }

        /// <summary>Where a stored file can be fetched: the server's storage path.</summary>
        static string StorageUrl(Call c, string container, string filename) =>
            $"{c.Http.Request.Scheme}://{c.Http.Request.Host}/storage/{container}/{Uri.EscapeDataString(filename)}";

        /// <summary>Dictionary {Filename: URL} for a file the store holds ("{id}_{filename}" of a resource or of a document, or a stored file of another container); empty otherwise.</summary>
        static JToken AzureUrl(Call c)
        {
            string container = c.Q("ContainerName"), filename = c.Q("Filename");
            var known = container == "resources" ? VisibleResources(c).Any(r => r["resourceid"] + "_" + r["filename"] == filename)
                : container == "documents" ? c.Store.Rows("documents").Any(d => (d["DocumentId"] ?? d["DocId"]) + "_" + d["FileName"] == filename)
                : StoredFile(c.Store, container, filename) != null;
            return known ? new JObject { [filename] = StorageUrl(c, container, filename) } : new JObject();
        }
    }
}
