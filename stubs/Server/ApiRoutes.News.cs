// Stand-in for the Bravatec API, news: the company feed, read marks, likes and comments (NewsWithReadFlag,
// NewsLikes_View, TaggedNewsComment), posts created for an audience (NewsViewWithRecipients) and who may post to
// whom (RestrictPosts), from the seed's news tables and the calls made since start.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace Bravatec.Stubs.Server
{
    public static partial class ApiRoutes
    {
        static readonly (string Verbs, string Path, bool Open, Func<Call, JToken> Answer)[] NewsRest =
        {
            ("GET", "/v1/News/All", false, NewsAll),
            ("GET", "/v1/News/Id", false, c => VisibleNews(c).FirstOrDefault(n => n["NewsId"].ToString() == c.Q("id")) is JObject n ? NewsItem(c, n) : null),
            ("GET", "/v2/news/admin", false, c => (int?)c.User["Admin"] == 1),
            ("GET", "/v1/news/ConfigAccess", false, c => (int?)c.User["Admin"] == 1),
            ("POST", "/v1/news/MarkAsRead", false, MarkNewsRead),
            ("POST,DELETE", "/v1/news/Like", false, Like),
            ("GET", "/v1/news/Likes", false, c => new JArray(c.Store.Rows("newsLikes").Where(l => l["NewsId"].ToString() == c.Q("NewsId"))
                .Select(l => new JObject { ["LikeDate"] = l["LikeDate"], ["Liker"] = c.Store.FullName(l["MultiUserId"]), ["MultiUserId"] = l["MultiUserId"] }))),
            ("GET", "/v2/news/{id}/tags", false, c => c.Store.Row("news", "NewsId", c.Route("id"))?["Tags"] ?? new JArray()),
            ("GET", "/v2/news/{id}/comment", false, c => Comments(c, c.Route("id"))),
            ("POST", "/v2/news/{id}/commentandtag", false, c => { AddComment(c, c.Route("id"), c.Body["comment"], c.Body["tags"]); return Comments(c, c.Route("id")); }),
            ("PATCH", "/v2/news/{id}/commentandtag/{commentId}", false, EditComment),
            ("POST", "/v1/news/Comment", false, c => new JObject { ["Id"] = AddComment(c, c.Body["NewsId"], c.Body["Comments"], null) }),
            ("PATCH", "/v1/news/Comment", false, SetComment),
            ("POST", "/v1/news/Create", false, CreateNews),
            ("GET", "/v1/misc/RestrictPosts", false, PostRestriction),
            ("GET", "/v1/profile/Profile", false, c => new JObject(c.Http.Request.Query["Id"].Distinct().Where(id => c.Store.User(int.Parse(id)) != null)
                .Select(id => new JProperty(id, c.Store.User(int.Parse(id))["ProfileUrl"])))),
        };

        /// <summary>The caller's posting restriction (a GenericLink of postRestrictions whose Object_Id is the user; Link_Id 13884: to their own
        /// staff only, which the app's recipient lists then keep to); null when they may post to anyone.</summary>
        static JToken PostRestriction(Call c) => c.Store.Rows("postRestrictions").FirstOrDefault(r => (int)r["Object_Id"] == c.MultiUserId);

        /// <summary>?SendToAllDescendants=n&amp;NotJustDescendants=0|1 with a NewsViewWithRecipients: a news admin's post to everyone (no
        /// l_Recipients) or to the listed users (Type User), sites (Site: the poster's staff there, or everyone there with NotJustDescendants=1),
        /// divisions, positions and the poster's staff (MyStaff, or SendToAllDescendants &gt; 0). A media post
        /// (Active 0) goes live when its upload ends (EndNewsUpload). Answers CreateNewsResult; TotalRecipients 0 for the whole feed.</summary>
        static JToken CreateNews(Call c)
        {
            if ((int?)c.User["Admin"] != 1 || !(c.Body is JObject b))
                return Answer(Results.StatusCode(StatusCodes.Status403Forbidden));
            var recipients = b["l_Recipients"]?.Children<JObject>().Select(r => ((string)r["Type"], r["Id"].ToString())).ToList() ?? new List<(string, string)>();
            bool Has(string type, JToken id) => recipients.Contains((type, id?.ToString()));
            bool toStaff = c.QInt("SendToAllDescendants", 0) > 0 || recipients.Any(r => r.Item1 == "MyStaff");
            var audience = Colleagues(c).Where(u => Has("User", u["MultiUserId"])
                || Has("Site", u["SiteId"]) && (c.Q("NotJustDescendants") == "1" || IsBelow(c, u, c.MultiUserId))
                || Has("Division", u["DivisionId"]) || Has("Position", u["PositionId"]) || toStaff && IsBelow(c, u, c.MultiUserId))
                .Select(u => (int)u["MultiUserId"]).ToList();
            bool global = recipients.Count == 0 && !toStaff;
            if (!global && audience.Count == 0)
                return Answer(Results.StatusCode(StatusCodes.Status400BadRequest));
            var id = c.Store.NextId("news", "NewsId");
            c.Store.Table("news").Add(new JObject
            {
                ["NewsId"] = id, ["MultiId"] = c.User["MultiId"], ["CreateId"] = c.MultiUserId, ["NewsTitle"] = b["NewsTitle"], ["Caption"] = b["Caption"] ?? "",
                ["NewsContent"] = b["NewsContent"] ?? "", ["NewsType"] = b["NewsType"], ["CreateDate"] = DateTime.Now, ["Active"] = (int?)b["Active"] ?? 0,
                ["AllowComments"] = (int?)b["AllowComments"] ?? 1, ["GlobalNews"] = global ? 1 : 0, ["Priority"] = 0, ["ImageUrls"] = new JArray(),
                ["Tags"] = new JArray(b["Tags"]?.Children<JObject>().Select(t => { var tag = (JObject)t.DeepClone(); tag["Object_Id"] = id; return tag; }) ?? Enumerable.Empty<JObject>()),
                ["Audience"] = new JArray(audience),
            });
            return new JObject { ["NewsId"] = id, ["TotalRecipients"] = global ? 0 : audience.Count };
        }

        /// <summary>Dates come as "yyyy-MM-dd..." (the app adds a malformed time); the day is what counts.</summary>
        static DateTime? Day(string value) => value.Length >= 10 && DateTime.TryParse(value.Substring(0, 10), out var d) ? d : null;

        /// <summary>Live news of the user's company posted between From and To (whole days), newest first, paged.</summary>
        static JToken NewsAll(Call c)
        {
            var from = Day(c.Q("From")) ?? DateTime.MinValue;
            var to = Day(c.Q("To"))?.AddDays(1) ?? DateTime.MaxValue;
            int page = c.QInt("Page", 1), size = c.QInt("PageSize", 10);
            return new JArray(VisibleNews(c)
                .Where(n => (DateTime)(n["Live_Start_Date"] ?? n["CreateDate"]) >= from && (DateTime)(n["Live_Start_Date"] ?? n["CreateDate"]) < to)
                .OrderByDescending(n => (DateTime)n["CreateDate"]).Skip((page - 1) * size).Take(size).Select(n => NewsItem(c, n)));
        }

        /// <summary>Live news of the user's company sent to everyone, by the user, or to the user.</summary>
        static IEnumerable<JObject> VisibleNews(Call c) => c.Store.Rows("news")
            .Where(n => (int)n["Active"] == 1 && n["MultiId"].ToString() == c.MultiId)
            .Where(n => (int?)n["GlobalNews"] == 1 || (int)n["CreateId"] == c.MultiUserId || n["Audience"]?.Any(u => (int)u == c.MultiUserId) == true);

        static JObject NewsItem(Call c, JObject n)
        {
            var o = (JObject)n.DeepClone();
            var author = c.Store.User((int)n["CreateId"]);
            o["Author"] = c.Store.FullName(n["CreateId"]);
            o["Position"] = c.Store.Row("positions", "PositionId", author?["PositionId"])?["Description"];
            o["Site"] = c.Store.Row("sites", "SiteId", author?["SiteId"])?["Description"];
            var id = n["NewsId"].ToString();
            o["NoOfLikes"] = c.Store.Rows("newsLikes").Count(l => l["NewsId"].ToString() == id);
            o["HasLiked"] = c.Store.Rows("newsLikes").Any(l => l["NewsId"].ToString() == id && (int)l["MultiUserId"] == c.MultiUserId) ? 1 : 0;
            o["NoOfComments"] = c.Store.Rows("newsComments").Count(m => m["NewsId"].ToString() == id && (bool)m["Active"]);
            var read = c.Store.Rows("newsReads").FirstOrDefault(r => r["NewsId"].ToString() == id && (int)r["MultiUserId"] == c.MultiUserId);
            o["HasRead"] = read == null ? 0 : 1;
            o["ReadDate"] = read?["ReadDate"];
            o.Remove("Tags");
            o.Remove("Audience");
            // A media post's content is the name its file was uploaded under; the feed shows the file.
            if ((string)n["NewsType"] != "Text" && !((string)n["NewsContent"] ?? "").StartsWith("http"))
                o["NewsContent"] = StorageUrl(c, "newsmedia", id + "_" + n["NewsContent"]);
            return o;
        }

        static JToken MarkNewsRead(Call c)
        {
            foreach (var id in c.Http.Request.Query["Id"])
                if (!c.Store.Rows("newsReads").Any(r => r["NewsId"].ToString() == id && (int)r["MultiUserId"] == c.MultiUserId))
                    c.Store.Table("newsReads").Add(new JObject { ["NewsId"] = int.Parse(id), ["MultiUserId"] = c.MultiUserId, ["ReadDate"] = DateTime.Now });
            return true;
        }

        /// <summary>POST likes the post for the signed-in user, DELETE takes the like back; false when nothing changed.</summary>
        static JToken Like(Call c)
        {
            if (c.Store.Row("news", "NewsId", c.Q("NewsId")) == null)
                return false;
            var like = c.Store.Rows("newsLikes").FirstOrDefault(l => l["NewsId"].ToString() == c.Q("NewsId") && (int)l["MultiUserId"] == c.MultiUserId);
            if ((like == null) != (c.Http.Request.Method == "POST"))
                return false;
            if (like != null)
            {
                like.Remove();
                return true;
            }
            c.Store.Table("newsLikes").Add(new JObject { ["NewsId"] = int.Parse(c.Q("NewsId")), ["MultiUserId"] = c.MultiUserId, ["LikeDate"] = DateTime.Now });
            return true;
        }

        static JArray Comments(Call c, string newsId) => new JArray(c.Store.Rows("newsComments")
            .Where(m => m["NewsId"].ToString() == newsId && (bool)m["Active"]).OrderBy(m => (DateTime)m["CommentDate"])
            .Select(m => { var o = (JObject)m.DeepClone(); o["Commenter"] = c.Store.FullName(m["MultiUserId"]); o["Tags"] ??= new JArray(); return o; }));

        static int AddComment(Call c, JToken newsId, JToken text, JToken tags)
        {
            var id = c.Store.NextId("newsComments", "NewsCommentsId");
            c.Store.Table("newsComments").Add(new JObject
            {
                ["NewsCommentsId"] = id, ["NewsId"] = int.Parse(newsId.ToString()), ["MultiUserId"] = c.MultiUserId, ["Comments"] = text,
                ["CommentDate"] = DateTime.Now, ["Active"] = true, ["Tags"] = tags ?? new JArray(),
            });
            return id;
        }

        /// <summary>Amends one's own comment (CommentPost {comment, tags}) and answers the post's comments.</summary>
        static JToken EditComment(Call c)
        {
            var m = c.Store.Row("newsComments", "NewsCommentsId", c.Route("commentId"));
            if (m != null && (int)m["MultiUserId"] == c.MultiUserId)
            {
                m["Comments"] = c.Body["comment"];
                m["Tags"] = c.Body["tags"] ?? new JArray();
            }
            return Comments(c, c.Route("id"));
        }

        /// <summary>PATCH ?Active=0|1 with a NewsComments_View: deletes (0) or amends (1) one's own comment; answers its id.</summary>
        static JToken SetComment(Call c)
        {
            var m = c.Store.Row("newsComments", "NewsCommentsId", c.Body["NewsCommentsId"]);
            if (m == null || ((int)m["MultiUserId"] != c.MultiUserId && (int?)c.User["Admin"] != 1))
                return null;
            m["Active"] = c.Q("Active") != "0";
            if (c.Q("Active") != "0")
                m["Comments"] = c.Body["Comments"];
            return new JObject { ["Id"] = m["NewsCommentsId"] };
        }
    }
}
