// Stand-in for the Bravatec API, campus (menu V3): the tiles' own actions (a file to download, a page to
// show), the Home slider's widgets (activity, news), the Discover feed (feeds, tags, reactions, views, item
// actions, sharing with a colleague), learning journeys (progress from the user's courses and resources,
// self-allocation) and campus search (courses, resources, news and people; search history and popular
// terms), from seed.campus.json and the calls made since start.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Bravatec.Stubs.Server
{
    public static partial class ApiRoutes
    {
        /// <summary>The "For You" feed: the items colleagues shared with the caller.</summary>
        const string DiscoverForYouFeed = "-99999";

        /// <summary>Activity type of a shared Discover item (the activity centre opens it in DiscoverActivity).</summary>
        const int DiscoverShareActivity = 244;

        const string CampusResultType = "Bravatec.Core.Models.Api.Campus.Search.Result, Bravatec.Core";

        /// <summary>Table types of journey items (Bravatec.Core.Enums.Sql.TableType).</summary>
        const int JourneyProducts = 8, JourneyCustomCourses = 9, JourneyResources = 10;

        static readonly (string Verbs, string Path, bool Open, Func<Call, JToken> Answer)[] CampusRest =
        {
            ("GET", "/v1/campus/configuration/{id}/action", false, CampusTileAction),
            ("GET", "/v1/campus/files/{name}", true, c => c.Store.Row("campusFiles", "Filename", c.Route("name")) is JObject f
                ? Answer(Results.Content((string)f["Html"], "text/html")) : Answer(Results.StatusCode(StatusCodes.Status404NotFound))),
            ("POST", "/v1/campus/widget/activity", false, c => new JArray(WidgetPage(c, Activities(c).Children<JObject>()).Select(a => CampusListItem(a["Id"],
                new[] { ("text", a["Text"]), ("detail", a["Detail"] ?? ""), ("date", a["UTC_Create_Date"]) }, a["Path"])))),
            ("POST", "/v1/campus/widget/news", false, c => new JArray(WidgetPage(c, c.Store.Rows("news")
                .Where(n => (int)n["Active"] == 1 && n["MultiId"].ToString() == c.MultiId).OrderByDescending(n => (DateTime)n["CreateDate"]))
                .Select(n => CampusListItem(n["NewsId"], new[] { ("text", n["NewsTitle"]), ("date", n["CreateDate"]) }, n["ImageUrls"]?.FirstOrDefault())))),

            ("GET", "/v1/campus/widget/discover/foryou", false, c => DiscoverFeeds(c, c.User).Any(f => (bool?)f["AllowShare"] == true)),
            ("PUT", "/v1/campus/widget/discover", false, DiscoverFeed),
            ("PUT", "/v1/campus/discover/tags", false, c => TagChannel(DiscoverSelection(c).SelectMany(i => i["Tags"].Values<string>()), 10)),
            ("GET", "/v1/campus/discover/tags/autocomplete", false, c => TagChannel(DiscoverItems(c).SelectMany(i => i["Tags"].Values<string>())
                .Where(t => t.Contains(c.Q("term"), StringComparison.OrdinalIgnoreCase)), 10)),
            ("PUT", "/v1/campus/feeditem/{id}/reactions", false, DiscoverReact),
            // The app removes a reaction at "/v1/campus//reactions/{id}" (an empty segment), which only a catch-all matches.
            ("DELETE", "/v1/campus/{**rest}", false, DiscoverUnreact),
            ("GET", "/v1/campus/discover/feed/item/{id}/viewed", false, c =>
            {
                if (DiscoverItem(c, c.Route("id")) == null)
                    return Answer(Results.StatusCode(StatusCodes.Status404NotFound));
                c.Store.Table("discoverViews").Add(new JObject { ["ItemId"] = int.Parse(c.Route("id")), ["MultiUserId"] = c.MultiUserId, ["Date"] = DateTime.Now });
                return true;
            }),
            ("GET", "/v1/campus/discover/item/{id}/action", false, DiscoverItemAction),
            ("GET", "/v1/campus/discover/share/{feed}/permission", false, c => c.Store.User(c.QInt("MultiUserId", 0)) is JObject u && MayShareWith(c, c.Route("feed"), u)
                ? (JToken)true : Answer(Results.StatusCode(StatusCodes.Status403Forbidden))),
            ("POST", "/v1/campus/discover/share", false, DiscoverShare),
            ("GET", "/v1/misc/AutoCompleteUsers/activeusers", false, c => new JArray(Colleagues(c)
                .Where(u => (u["Firstname"] + " " + u["Surname"]).Contains(c.Q("Searchterm").Trim(), StringComparison.OrdinalIgnoreCase)).Select(u => Summary(c, u)))),

            ("GET", "/v1/Journey/user", false, c => new JArray(JourneysOf(c)
                .Skip((c.QInt("page", 1) - 1) * c.QInt("pageSize", int.MaxValue)).Take(c.QInt("pageSize", int.MaxValue)).Select(j => JourneyOfUser(c, j)))),
            ("GET", "/v1/Journey/user/{id}", false, c => JourneysOf(c).FirstOrDefault(j => j["Id"].ToString() == c.Route("id")) is JObject j
                ? JourneyOfUser(c, j) : Answer(Results.StatusCode(StatusCodes.Status404NotFound))),
            ("POST", "/v1/Journey/User/allocation/{id}", false, JourneyAllocation),
            // A journey's course step (and a campus "products" tile) looks its course up before launching it.
            ("GET", "/v1/courses/ProductTiles", false, c => new JArray(c.Store.Rows("products")
                .Where(p => p["MultiId"].ToString() == c.MultiId && p["MultiId"].ToString() == c.Q("MultiId") && (bool)p["Active"] && (c.Q("ProductId") == "" || p["ProductId"].ToString() == c.Q("ProductId")))
                .Select(p => new JObject
                {
                    ["producttileid"] = p["ProductId"], ["productid"] = p["ProductId"], ["titlefront"] = p["Title"], ["colour"] = p["Colour"], ["iconurl"] = p["IconUrl"],
                    ["imageurl"] = p["ImageUrl"], ["active"] = 1, ["html5live"] = p["HTML5Live"], ["scormlaunchurl"] = p["ScormLaunchUrl"],
                }))),

            ("GET", "/v1/campus/search/autocomplete", false, CampusSearchSuggestions),
            ("GET", "/v1/campus/search", false, SearchCampus),
            ("DELETE", "/v1/campus/search/history", false, c =>
            {
                var rows = CampusSearchHistory(c).Where(h => string.Equals((string)h["Term"], c.Q("term").Trim(), StringComparison.OrdinalIgnoreCase)).ToList();
                rows.ForEach(h => h["Archived"] = true);
                return rows.Count;
            }),
        };

        /// <summary>A page of rows as a widget list asks for it (WidgetList: page from 1, pagesize).</summary>
        static IEnumerable<JObject> WidgetPage(Call c, IEnumerable<JObject> rows)
        {
            int page = Math.Max(1, (int?)c.Body?["page"] ?? 1), size = (int?)c.Body?["pagesize"] is int s && s > 0 ? s : 12;
            return rows.Skip((page - 1) * size).Take(size);
        }

        /// <summary>A campus list item (Campus.List.Item) with the given contents in order and an image, if any.</summary>
        static JObject CampusListItem(JToken id, (string Ref, JToken Value)[] content, JToken image) => new JObject
        {
            ["id"] = id,
            ["content"] = new JArray(content.Select(t => new JObject { ["ref"] = t.Ref, ["name"] = "Text", ["value"] = t.Value })),
            ["media"] = image == null || image.Type == JTokenType.Null ? new JArray() : new JArray(new JObject { ["ref"] = "image", ["type"] = "image", ["value"] = image }),
            ["action"] = new JArray(),
            ["properties"] = new JArray(),
        };

        static JObject CampusProperty(string @ref, JToken value) => new JObject { ["ref"] = @ref, ["value"] = value };

        #region Tiles
        /// <summary>
        /// The answer to a campus tile's action (List&lt;Campus.List.Action&gt;), its "filename" property naming what to
        /// fetch: a library resource the caller may see (resourcedownload), or a page of the campus files (navigate to a
        /// content popup, the tile's own "filename").
        /// </summary>
        static JToken CampusTileAction(Call c)
        {
            var tile = c.Store.Rows("campusChannels").SelectMany(ch => ch["children"].Children<JObject>()).Concat(c.Store.Rows("campusTiles"))
                .FirstOrDefault(t => t["id"]?.ToString() == c.Route("id"));
            var action = tile?["action"]?.Children<JObject>().FirstOrDefault(a => string.Equals((string)a["ref"], c.Q("Ref"), StringComparison.OrdinalIgnoreCase));
            string file = null;
            if (action != null && (string)action["ref"] == "resourcedownload")
                file = VisibleResources(c).FirstOrDefault(r => r["resourceid"].ToString() == action["value"].ToString()) is JObject r
                    ? StorageUrl(c, "resources", r["resourceid"] + "_" + r["filename"]) : null;
            else if (action != null && (string)action["value"] == "content popup"
                && action["properties"]?.FirstOrDefault(p => (string)p["ref"] == "filename")?["value"] is JToken name && c.Store.Row("campusFiles", "Filename", name) != null)
                file = $"{c.Http.Request.Scheme}://{c.Http.Request.Host}/v1/campus/files/{Uri.EscapeDataString((string)name)}";
            return file == null ? new JArray()
                : new JArray(new JObject { ["ref"] = action["ref"], ["value"] = action["value"], ["properties"] = new JArray(CampusProperty("filename", file)) });
        }
        #endregion

        #region Discover
        /// <summary>The Discover feeds of the user's company open to them (no user groups given, or one of theirs).</summary>
        static IEnumerable<JObject> DiscoverFeeds(Call c, JObject user)
        {
            var groups = user["UserGroupIds"]?.Select(g => g.ToString()).ToList() ?? new List<string>();
            return c.Store.Rows("discoverFeeds").Where(f => f["MultiId"].ToString() == user["MultiId"]?.ToString()
                && (f["UserGroupIds"] == null || f["UserGroupIds"].Any(g => groups.Contains(g.ToString()))));
        }

        /// <summary>The live items (activated by now) of the feeds open to the caller.</summary>
        static IEnumerable<JObject> DiscoverItems(Call c)
        {
            var feeds = DiscoverFeeds(c, c.User).Select(f => f["Id"].ToString()).ToList();
            return c.Store.Rows("discoverItems").Where(i => feeds.Contains(i["FeedId"].ToString()) && (DateTime)i["ActivationDate"] <= DateTime.Now);
        }

        static JObject DiscoverItem(Call c, string id) => DiscoverItems(c).FirstOrDefault(i => i["Id"].ToString() == id);

        /// <summary>A variable of the request (WidgetList.Variables) by name and ref.</summary>
        static string WidgetVariable(Call c, string name, string @ref) =>
            c.Body?["variables"]?.FirstOrDefault(v => (string)v["name"] == name && (string)v["ref"] == @ref)?["value"]?.ToString();

        /// <summary>
        /// The items the request's variables select: a feed ("[campus].[feed]" or the widget's "campus.feed"; "-99999"
        /// the items shared with the caller), a group's items ("[campus].[feed_item]" filter; else the top level), words
        /// of the title (text) and a tag. Pinned items first, then the newest.
        /// </summary>
        static IEnumerable<JObject> DiscoverSelection(Call c)
        {
            string feed = WidgetVariable(c, "[campus].[feed]", "filter") ?? WidgetVariable(c, "campus.feed", "filter"), group = WidgetVariable(c, "[campus].[feed_item]", "filter"),
                text = WidgetVariable(c, "[campus].[feed_item]", "text"), tag = WidgetVariable(c, "[campus].[feed_item]", "tag");
            var items = DiscoverItems(c);
            if (feed == DiscoverForYouFeed)
            {
                var shared = c.Store.Rows("discoverShares").Where(s => (int)s["ToMultiUserId"] == c.MultiUserId).Select(s => s["ItemId"].ToString()).ToList();
                items = items.Where(i => shared.Contains(i["Id"].ToString()));
            }
            else
            {
                if (!string.IsNullOrEmpty(feed))
                    items = items.Where(i => i["FeedId"].ToString() == feed);
                if (string.IsNullOrEmpty(text) && string.IsNullOrEmpty(tag))
                    items = items.Where(i => i["ParentId"]?.ToString() is var p && (string.IsNullOrEmpty(group) ? string.IsNullOrEmpty(p) : p == group));
            }
            if (!string.IsNullOrEmpty(text))
                items = items.Where(i => ((string)i["Title"]).Contains(text, StringComparison.OrdinalIgnoreCase));
            if (!string.IsNullOrEmpty(tag))
                items = items.Where(i => i["Tags"].Values<string>().Contains(tag, StringComparer.OrdinalIgnoreCase));
            return items.OrderByDescending(i => (bool?)i["Pinned"] == true).ThenByDescending(i => (DateTime)i["ActivationDate"]);
        }

        /// <summary>A page of the selected items (Campus.Feed), with the feeds open to the caller ("For You" among them).</summary>
        static JToken DiscoverFeed(Call c)
        {
            var selection = DiscoverSelection(c).ToList();
            var items = WidgetPage(c, selection).ToList();
            var feeds = new JObject { [DiscoverForYouFeed] = "For You" };
            foreach (var f in DiscoverFeeds(c, c.User))
                feeds[f["Id"].ToString()] = f["Name"];
            return new JObject
            {
                ["tags"] = new JArray(items.SelectMany(i => i["Tags"].Values<string>()).Distinct()),
                ["feeds"] = feeds,
                ["items"] = new JArray(items.Select(i => DiscoverListItem(c, i, WidgetVariable(c, "[campus].[feed]", "filter") == DiscoverForYouFeed))),
                ["summary"] = new JObject { ["Total_Count"] = selection.Count },
            };
        }

        /// <summary>An item as the feed shows it (Campus.List.Item); in "For You" with who shared it and why.</summary>
        static JObject DiscoverListItem(Call c, JObject item, bool forYou)
        {
            var reactions = c.Store.Rows("discoverReactions").Where(r => r["ItemId"].ToString() == item["Id"].ToString()).ToList();
            var mine = reactions.FirstOrDefault(r => (int)r["MultiUserId"] == c.MultiUserId);
            var content = new JArray(new JObject { ["ref"] = "text", ["name"] = "Text", ["value"] = item["Title"] });
            if (forYou)
                foreach (var s in c.Store.Rows("discoverShares").Where(s => (int)s["ToMultiUserId"] == c.MultiUserId && s["ItemId"].ToString() == item["Id"].ToString()))
                {
                    content.Add(new JObject { ["ref"] = "for_you_reason", ["name"] = "Text", ["value"] = "Shared by " + c.Store.FullName(s["FromMultiUserId"]) });
                    content.Add(new JObject { ["ref"] = "for_you_narrative", ["name"] = "Text", ["value"] = s["Narrative"] });
                }
            var properties = new JArray(CampusProperty("feedid", item["FeedId"]), CampusProperty("activationdate", item["ActivationDate"]), CampusProperty("resource type", item["Type"]), CampusProperty("👍", reactions.Count));
            if (mine != null)
                properties.Add(CampusProperty("👍-user", mine["Id"]));
            if ((bool?)item["Pinned"] == true)
                properties.Add(CampusProperty("pinned", true));
            return new JObject { ["id"] = item["Id"], ["content"] = content, ["media"] = new JArray(), ["action"] = new JArray(item["Action"].DeepClone()), ["properties"] = properties };
        }

        /// <summary>Tags as the app reads them: one channel whose children are results named by tag, the most used first.</summary>
        static JToken TagChannel(IEnumerable<string> tags, int count) => new JArray(new JObject
        {
            ["id"] = 0, ["name"] = "Tags", ["category"] = "Tags", ["order"] = 0, ["media"] = new JArray(),
            ["children"] = new JArray(tags.GroupBy(t => t, StringComparer.OrdinalIgnoreCase).OrderByDescending(g => g.Count()).ThenBy(g => g.Key).Take(count)
                .Select((g, n) => new JObject { ["$type"] = CampusResultType, ["id"] = n + 1, ["name"] = g.Key, ["category"] = "Tag", ["rank"] = g.Count(), ["action"] = new JArray() })),
        });

        /// <summary>The caller's 👍 on an item; answers its id (the one given before, if the caller had already reacted).</summary>
        static JToken DiscoverReact(Call c)
        {
            if (DiscoverItem(c, c.Route("id")) == null)
                return Answer(Results.StatusCode(StatusCodes.Status404NotFound));
            var row = c.Store.Rows("discoverReactions").FirstOrDefault(r => r["ItemId"].ToString() == c.Route("id") && (int)r["MultiUserId"] == c.MultiUserId);
            if (row == null)
                c.Store.Table("discoverReactions").Add(row = new JObject
                {
                    ["Id"] = c.Store.NextId("discoverReactions", "Id"), ["ItemId"] = int.Parse(c.Route("id")), ["MultiUserId"] = c.MultiUserId, ["Reaction"] = c.Q("reaction"),
                });
            return row["Id"];
        }

        /// <summary>Removes one of the caller's reactions ("reactions/{id}" under /v1/campus/).</summary>
        static JToken DiscoverUnreact(Call c)
        {
            var path = c.Route("rest").Trim('/').Split('/');
            var row = path.Length == 2 && path[0] == "reactions"
                ? c.Store.Rows("discoverReactions").FirstOrDefault(r => r["Id"].ToString() == path[1] && (int)r["MultiUserId"] == c.MultiUserId) : null;
            if (row == null)
                return Answer(Results.StatusCode(StatusCodes.Status404NotFound));
            row.Remove();
            return true;
        }

        /// <summary>An item's action as a list response: for a download, the file's URL when the caller may see the resource.</summary>
        static JToken DiscoverItemAction(Call c)
        {
            var item = DiscoverItem(c, c.Route("id"));
            var action = item?["Action"];
            if (action == null || (string)action["ref"] != c.Q("Ref"))
                return Answer(Results.StatusCode(StatusCodes.Status404NotFound));
            var value = (string)action["ref"] != "resourcedownload" ? action["value"]
                : VisibleResources(c).FirstOrDefault(r => r["resourceid"].ToString() == action["value"].ToString()) is JObject r ? StorageUrl(c, "resources", r["resourceid"] + "_" + r["filename"]) : null;
            if (value == null)
                return Answer(Results.StatusCode(StatusCodes.Status403Forbidden));
            return new JObject
            {
                ["items"] = new JArray(new JObject { ["id"] = item["Id"], ["content"] = new JArray(), ["action"] = new JArray(new JObject { ["ref"] = action["ref"], ["value"] = value }) }),
                ["summary"] = new JObject { ["Total_Count"] = 1 },
            };
        }

        /// <summary>Whether an item of the feed may be shared with a user: an active colleague of the caller who can see the feed.</summary>
        static bool MayShareWith(Call c, string feedId, JObject user) =>
            (int)user["Active"] == 1 && (int)user["MultiUserId"] != c.MultiUserId && user["MultiId"].ToString() == c.MultiId
            && DiscoverFeeds(c, user).Any(f => f["Id"].ToString() == feedId && (bool?)f["AllowShare"] == true);

        /// <summary>
        /// Shares an item (payload Campus.Widget.Share) with colleagues: each gets it in their "For You" feed and an
        /// activity that opens it there. Refused when a recipient may not see the item. Answers how many received it now.
        /// </summary>
        static JToken DiscoverShare(Call c)
        {
            var item = DiscoverItem(c, c.Body?["itemid"]?.ToString() ?? "");
            var recipients = c.Body?["objectids"]?.Select(id => c.Store.User((int)id)).ToList() ?? new List<JObject>();
            if (item == null || string.IsNullOrWhiteSpace((string)c.Body["narrative"]) || recipients.Count == 0
                || recipients.Any(u => u == null || !MayShareWith(c, item["FeedId"].ToString(), u)))
                return Answer(Results.StatusCode(StatusCodes.Status403Forbidden));
            int shared = 0;
            foreach (var u in recipients)
            {
                if (c.Store.Rows("discoverShares").Any(s => s["ItemId"].ToString() == item["Id"].ToString() && s["ToMultiUserId"].ToString() == u["MultiUserId"].ToString()))
                    continue;
                var id = c.Store.NextId("discoverShares", "Id");
                c.Store.Table("discoverShares").Add(new JObject
                {
                    ["Id"] = id, ["ItemId"] = item["Id"], ["FeedId"] = item["FeedId"], ["FromMultiUserId"] = c.MultiUserId, ["ToMultiUserId"] = u["MultiUserId"],
                    ["Narrative"] = c.Body["narrative"], ["Date"] = DateTime.Now,
                });
                c.Store.Table("activities").Add(new JObject
                {
                    ["Id"] = c.Store.NextId("activities", "Id"), ["MultiUserId"] = u["MultiUserId"], ["Tile"] = "Discover",
                    ["Text"] = $"{c.Store.FullName(c.MultiUserId)} shared {item["Title"]} with you", ["Detail"] = c.Body["narrative"], ["Path"] = "https://icons.example/discover.svg",
                    ["Action"] = new JObject { ["Type_Id"] = DiscoverShareActivity, ["Id"] = id, ["Parent_Id"] = item["Id"] }.ToString(Formatting.None),
                    ["Seen"] = false, ["Acknowledged"] = false, ["UTC_Create_Date"] = DateTime.Now,
                });
                shared++;
            }
            return shared;
        }
        #endregion

        #region Learning journeys
        static IEnumerable<JObject> JourneysOf(Call c) =>
            c.Store.Rows("journeys").Where(j => j["MultiUserIds"].Values<int>().Contains(c.MultiUserId)).OrderBy(j => (int?)j["Configuration"]["order"]);

        static bool IsJourneySection(JToken node) => ((string)node["$type"] ?? "").Contains(".LearningJourney.Configuration,") || node["children"] != null;

        /// <summary>
        /// The caller's journey (LearningJourney.UserJourney, id = the journey's): its configuration and the caller's
        /// progress on each section (type 2) and item (type 1). A section waiting on another one not yet complete is Locked.
        /// </summary>
        static JObject JourneyOfUser(Call c, JObject journey)
        {
            var configuration = (JObject)journey["Configuration"].DeepClone();
            var progress = new Dictionary<(string Id, int Type), int>();
            int Walk(JToken node)
            {
                if (!IsJourneySection(node))
                    return progress[(node["id"].ToString(), 1)] = JourneyItemProgress(c, node);
                var parts = node["children"].Select(Walk).ToList();
                return progress[(node["id"].ToString(), 2)] = parts.Count == 0 ? 0 : (int)Math.Round(parts.Average());
            }
            Walk(configuration);
            var locked = configuration.Descendants().OfType<JObject>().Where(IsJourneySection)
                .Where(s => s["dependancies"]?.Any(d => d["object_id"] != null && progress.TryGetValue((d["object_id"].ToString(), 2), out var p) && p < 100) == true)
                .Select(s => s["id"].ToString()).ToHashSet();
            return new JObject
            {
                ["id"] = journey["Id"],
                ["configuration"] = configuration,
                ["progress"] = new JArray(progress.Select(p => new JObject
                {
                    ["object_id"] = long.Parse(p.Key.Id), ["object_type_id"] = p.Key.Type, ["percentagecomplete"] = p.Value,
                    ["status"] = p.Key.Type == 2 && locked.Contains(p.Key.Id) ? 2 : 0,
                })),
            };
        }

        /// <summary>How far the caller is through a journey item: their course's percentage, or 100 for a resource they opened.</summary>
        static int JourneyItemProgress(Call c, JToken item)
        {
            var action = item["action"]?.FirstOrDefault();
            var id = action?["properties"]?.FirstOrDefault(p => (string)p["ref"] == "id")?["value"]?.ToString();
            switch ((int?)action?["value"])
            {
                case JourneyProducts:
                case JourneyCustomCourses:
                    var custom = (int)action["value"] == JourneyCustomCourses;
                    return (int?)CourseAssigns(c, c.MultiUserId).FirstOrDefault(a => a[custom ? "CustomCourseId" : "ProductId"].ToString() == id && (int)a[custom ? "ProductId" : "CustomCourseId"] == 0)?["PercentageComplete"] ?? 0;
                case JourneyResources:
                    return c.Store.Rows("resourceViews").Any(v => v["resourceid"].ToString() == id && (int)v["multiuserid"] == c.MultiUserId) ? 100 : 0;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Self-allocation of a journey item (payload Allocation {id, type}): a course is assigned to the caller if it is
        /// not yet, a resource must be one they may see. Answers the allocation ({id: -1} when the item cannot be had).
        /// </summary>
        static JToken JourneyAllocation(Call c)
        {
            var item = JourneysOf(c).SelectMany(j => ((JObject)j["Configuration"]).Descendants().OfType<JObject>()).FirstOrDefault(n => ((string)n["$type"] ?? "").Contains(".LearningJourney.Item,") && n["id"].ToString() == c.Route("id"));
            var id = c.Body?["id"]?.ToString();
            var type = (string)c.Body?["type"];
            var refused = new JObject { ["id"] = -1 };
            if (item == null || id == null)
                return refused;
            if (type == "Products" || type == "CustomCourses")
            {
                var custom = type == "CustomCourses";
                var product = c.Store.Rows("products").FirstOrDefault(p => p[custom ? "CustomCourseId" : "ProductId"].ToString() == id && (int)p[custom ? "ProductId" : "CustomCourseId"] == 0
                    && (bool)p["Active"] && p["MultiId"].ToString() == c.MultiId);
                if (product == null)
                    return refused;
                if (!CourseAssigns(c, c.MultiUserId).Any(a => a["ProductId"].ToString() == product["ProductId"].ToString() && a["CustomCourseId"].ToString() == product["CustomCourseId"].ToString()))
                    c.Store.Table("courseAssigns").Add(new JObject
                    {
                        ["MultiUserId"] = c.MultiUserId, ["ProductId"] = product["ProductId"], ["CustomCourseId"] = product["CustomCourseId"], ["CurrentStatus"] = "Not Started",
                        ["PercentageComplete"] = 0, ["Score"] = null, ["Attempts"] = 0, ["AssignedDate"] = DateTime.Now, ["FirstAccessed"] = null, ["LastAccessed"] = null,
                        ["CompletedDate"] = null, ["MinutesSpent"] = 0,
                    });
            }
            else if (type != "Resources" || !VisibleResources(c).Any(r => r["resourceid"].ToString() == id))
                return refused;
            return new JObject { ["id"] = long.Parse(id), ["type"] = type };
        }
        #endregion

        #region Campus search
        static IEnumerable<JObject> CampusSearchHistory(Call c) =>
            c.Store.Rows("searchHistory").Where(h => (int)h["MultiUserId"] == c.MultiUserId && !(bool)h["Archived"]);

        static JObject CampusSearchChannel(long id, string category, IEnumerable<JObject> results) => new JObject
        {
            ["id"] = id, ["name"] = category, ["category"] = category, ["order"] = id, ["media"] = new JArray(), ["children"] = new JArray(results),
        };

        static JObject CampusSearchResult(JToken id, string name, string icon, string category, int rank, string kind = null) => new JObject
        {
            ["$type"] = CampusResultType, ["id"] = id, ["name"] = name, ["icon"] = icon, ["category"] = category, ["rank"] = rank,
            ["action"] = kind == null ? new JArray() : new JArray(new JObject { ["ref"] = "open", ["value"] = kind, ["properties"] = new JArray(CampusProperty("id", id)) }),
        };

        /// <summary>With an empty search box: the caller's recent terms (History) and the terms searched most in the company (Popular).</summary>
        static JToken CampusSearchSuggestions(Call c)
        {
            var history = CampusSearchHistory(c).OrderByDescending(h => (DateTime)h["Date"]).Select(h => (string)h["Term"]).Distinct(StringComparer.OrdinalIgnoreCase).Take(10);
            var popular = c.Store.Rows("searchHistory").Where(h => c.Store.User((int)h["MultiUserId"])?["MultiId"].ToString() == c.MultiId)
                .GroupBy(h => ((string)h["Term"]).ToLowerInvariant()).OrderByDescending(g => g.Count()).ThenBy(g => g.Key).Take(5).Select(g => g.Key);
            return new JArray(
                CampusSearchChannel(1, "History", history.Select((t, n) => CampusSearchResult(n + 1, t, null, null, n + 1))),
                CampusSearchChannel(2, "Popular", popular.Select((t, n) => CampusSearchResult(n + 1, t, null, null, n + 1))));
        }

        /// <summary>
        /// A search (kept in the caller's history): the company's active courses (eLearning), the library items the caller
        /// may see (Bookshelf), live news (News) and colleagues (People) whose name holds the term, in one "Search" channel.
        /// </summary>
        static JToken SearchCampus(Call c)
        {
            var term = c.Q("term").Trim();
            var seen = c.Store.Rows("searchHistory").FirstOrDefault(h => (int)h["MultiUserId"] == c.MultiUserId && string.Equals((string)h["Term"], term, StringComparison.OrdinalIgnoreCase));
            if (seen == null)
                c.Store.Table("searchHistory").Add(seen = new JObject { ["MultiUserId"] = c.MultiUserId, ["Term"] = term });
            seen["Date"] = DateTime.Now;
            seen["Archived"] = false;

            bool Holds(JToken text) => ((string)text ?? "").Contains(term, StringComparison.OrdinalIgnoreCase);
            var company = c.MultiId;
            var results = new List<JObject>();
            results.AddRange(c.Store.Rows("products").Where(p => p["MultiId"].ToString() == company && (bool)p["Active"] && Holds(p["Title"]))
                .Select(p => (int)p["CustomCourseId"] > 0 ? CampusSearchResult(p["CustomCourseId"], (string)p["Title"], (string)p["IconUrl"], "eLearning", 0, "CustomCourse")
                    : CampusSearchResult(p["ProductId"], (string)p["Title"], (string)p["IconUrl"], "eLearning", 0, "Product")));
            results.AddRange(VisibleResources(c).Where(r => (string)r["resourcetype"] != "Category" && Holds(r["description"]))
                .Select(r => CampusSearchResult(r["resourceid"], (string)r["description"], null, "Bookshelf", 0, "Resource")));
            results.AddRange(c.Store.Rows("news").Where(n => n["MultiId"].ToString() == company && (int)n["Active"] == 1 && Holds(n["NewsTitle"]))
                .Select(n => CampusSearchResult(n["NewsId"], (string)n["NewsTitle"], null, "News", 0, "News")));
            results.AddRange(c.Store.Rows("users").Where(u => u["MultiId"].ToString() == company && (int)u["Active"] == 1 && Holds(u["Firstname"] + " " + u["Surname"]))
                .Select(u => CampusSearchResult(u["MultiUserId"], u["Firstname"] + " " + u["Surname"], null, "People", 0, "MultiUser")));
            for (int n = 0; n < results.Count; n++)
                results[n]["rank"] = n + 1;
            return new JArray(CampusSearchChannel(1, "Search", results));
        }
        #endregion
    }
}
