// Stand-in for the Bravatec API, social learning: colleagues' posts (UserUploads / SocialWithReadFlag),
// moderation, likes, ratings, comments and views, from the seed's userUploads tables and the calls made since start.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Bravatec.Stubs.Server
{
    public static partial class ApiRoutes
    {
        /// <summary>Generic configuration key: "1" publishes posts without a moderator's approval.</summary>
        const int SocialNoApprovalKey = 222;

        static readonly (string Verbs, string Path, bool Open, Func<Call, JToken> Answer)[] SocialRest =
        {
            ("GET", "/v1/misc/SocialLearningIcons", false, c => new JObject { ["l_Icons"] = new JArray(), ["l_CustomIcons"] = new JArray(), ["AzureUrls"] = new JObject() }),
            ("GET", "/v1/misc/UserUploadCategories", false, c => new JArray(c.Store.Table("userUploadCategories"))),
            ("GET", "/v1/misc/UserUploads", false, UserUploadsPage),
            ("POST", "/v1/misc/UserUpload", false, SaveUserUpload),
            ("PUT,DELETE", "/v1/misc/LikeUserUpload", false, c => React(c, c.QInt("UserUploadId", 0), c.Http.Request.Method == "DELETE" ? (int?)null : c.QInt("Like", 0))),
            ("DELETE", "/v1/misc/AmendUserUpload", false, c => Moderate(c, c.QInt("UserUploadId", 0), c.Q("Action"))),
            ("POST", "/v1/misc/ActionUserUpload", false, ActionUserUpload),
            ("GET", "/v1/misc/UserUploadDetails", false, UserUploadDetails),
            ("POST,DELETE", "/v1/misc/UserUploadComment", false, UserUploadComment),
            ("GET", "/v1/misc/UserUploadLikes", false, c => new JArray(c.Store.Rows("userUploadLikes")
                .Where(l => l["UserUploadId"].ToString() == c.Q("UploadId") && (int)l[c.Q("Dislike") == "1" ? "Dislike" : "Like"] == 1)
                .Select(l => c.Store.User((int)l["MultiUserId"])).Where(u => u != null)
                .Select(u => new JObject { ["MultiUserId"] = u["MultiUserId"], ["Firstname"] = u["Firstname"], ["Surname"] = u["Surname"], ["Author_Profile_Pic_Id"] = 0, ["GUID"] = null }))),
        };

        static JObject Upload(Call c, int id) => c.Store.Row("userUploads", "Id", id) is JObject u && (bool)u["Active"]
            && c.Store.User((int)u["MultiUserId"])?["MultiId"].ToString() == c.MultiId ? u : null;

        static bool Published(JObject u) => (int?)u["Approved"] == 1;

        /// <summary>A post as the app reads it: author, site, reaction and comment counts, and the caller's own reaction and view.</summary>
        static JObject UploadItem(Call c, JObject u)
        {
            var o = (JObject)u.DeepClone();
            var author = c.Store.User((int)u["MultiUserId"]);
            var likes = c.Store.Rows("userUploadLikes").Where(l => l["UserUploadId"].ToString() == u["Id"].ToString()).ToList();
            var mine = likes.FirstOrDefault(l => (int)l["MultiUserId"] == c.MultiUserId);
            var view = c.Store.Rows("userUploadViews").FirstOrDefault(v => v["UserUploadId"].ToString() == u["Id"].ToString() && (int)v["MultiUserId"] == c.MultiUserId);
            o["Author"] = c.Store.FullName(u["MultiUserId"]);
            o["SiteName"] = c.Store.Row("sites", "SiteId", author?["SiteId"])?["Description"];
            o["Likes"] = likes.Count(l => (int)l["Like"] == 1);
            o["Dislikes"] = likes.Count(l => (int)l["Dislike"] == 1);
            o["Liked"] = (int?)mine?["Like"] == 1;
            o["Disliked"] = (int?)mine?["Dislike"] == 1;
            o["Comments"] = c.Store.Rows("userUploadComments").Count(m => m["UserUploadId"].ToString() == u["Id"].ToString() && (bool)m["Active"]);
            o["Viewed"] = view != null;
            o["ReadDate"] = view?["Date"];
            o.Remove("Active");
            return o;
        }

        /// <summary>Live posts of the company (newest first, 20 a page, within TimeFrame days when given) and the posts awaiting approval:
        /// every one for a moderator (Admin), one's own for others.</summary>
        static JToken UserUploadsPage(Call c)
        {
            var company = c.Store.Rows("userUploads").Select(u => Upload(c, (int)u["Id"])).Where(u => u != null && (int?)u["Rejected"] != 1).ToList();
            var from = c.QInt("TimeFrame", 0) > 0 ? DateTime.Now.AddDays(-c.QInt("TimeFrame", 0)) : DateTime.MinValue;
            int page = c.QInt("CurrentPage", 1);
            var live = company.Where(u => Published(u) && (DateTime)u["UploadEndDate"] >= from).OrderByDescending(u => (DateTime)u["UploadEndDate"]).Skip((page - 1) * 20).Take(20).ToList();
            var pending = company.Where(u => !Published(u) && ((int?)c.User["Admin"] == 1 || (int)u["MultiUserId"] == c.MultiUserId)).ToList();
            return new JObject
            {
                ["l_UserUploads"] = new JArray(live.Select(u => UploadItem(c, u))),
                ["l_Pending"] = new JArray(pending.Select(u => UploadItem(c, u))),
                ["l_UploadImages"] = UploadFiles(c, live),
                ["l_PendingUploadImages"] = UploadFiles(c, pending),
            };
        }

        /// <summary>The posts' stored files, {"{Id}.{FileType}": address}.</summary>
        static JObject UploadFiles(Call c, System.Collections.Generic.IEnumerable<JObject> posts) => new JObject(posts
            .Select(u => u["Id"] + "." + u["FileType"]).Where(f => !f.EndsWith(".text") && StoredFile(c.Store, "social", f) != null)
            .Select(f => new JProperty(f, StorageUrl(c, "social", f))));

        /// <summary>Payload UserUploads: a new post (Id 0) by the caller, awaiting approval unless key 222 is set, or an edit of one's own
        /// (or, for a moderator, any) post's title, category, tags and description. Answers the post's id, 0 when refused.</summary>
        static JToken SaveUserUpload(Call c)
        {
            var b = c.Body;
            if ((int?)b?["Id"] > 0)
            {
                var u = Upload(c, (int)b["Id"]);
                if (u == null || ((int)u["MultiUserId"] != c.MultiUserId && (int?)c.User["Admin"] != 1))
                    return 0;
                foreach (var key in new[] { "Title", "Category", "Tags", "Description" })
                    u[key] = b[key];
                return u["Id"];
            }
            if (string.IsNullOrWhiteSpace((string)b?["Title"]) || string.IsNullOrWhiteSpace((string)b["Category"]))
                return 0;
            var auto = c.Store.GenericConfiguration(Store.MultiTable, c.MultiId, SocialNoApprovalKey)
                .Concat(c.Store.GenericConfiguration(Store.MultiUserTable, c.MultiUserId, SocialNoApprovalKey)).Any(r => (string)r["Value"] == "1");
            var id = c.Store.NextId("userUploads", "Id");
            c.Store.Table("userUploads").Add(new JObject
            {
                ["Id"] = id, ["MultiUserId"] = c.MultiUserId, ["Title"] = b["Title"], ["Category"] = b["Category"], ["Tags"] = b["Tags"] ?? "",
                ["Description"] = b["Description"] ?? "", ["FileType"] = b["FileType"] ?? "text", ["UploadStartDate"] = DateTime.Now, ["UploadEndDate"] = DateTime.Now,
                ["Approved"] = auto ? 1 : null, ["Rejected"] = null, ["CheckedById"] = null, ["CheckedDate"] = null, ["Active"] = true,
            });
            return id;
        }

        /// <summary>The caller's reaction to a live post: like (1), dislike (0) or none (null).</summary>
        static JToken React(Call c, int id, int? like)
        {
            var u = Upload(c, id);
            if (u == null || !Published(u))
                return false;
            var row = c.Store.Rows("userUploadLikes").FirstOrDefault(l => (int)l["UserUploadId"] == id && (int)l["MultiUserId"] == c.MultiUserId);
            if (row == null)
                c.Store.Table("userUploadLikes").Add(row = new JObject { ["UserUploadId"] = id, ["MultiUserId"] = c.MultiUserId });
            row["Like"] = like == 1 ? 1 : 0;
            row["Dislike"] = like == 0 ? 1 : 0;
            return true;
        }

        /// <summary>Archive (the author or a moderator), Approve or Reject (a moderator) a post.</summary>
        static JToken Moderate(Call c, int id, string action)
        {
            var u = Upload(c, id);
            bool moderator = (int?)c.User["Admin"] == 1;
            if (u == null || !(moderator || (action == "Archive" && (int)u["MultiUserId"] == c.MultiUserId)))
                return false;
            switch (action)
            {
                case "Archive": u["Active"] = false; break;
                case "Approve": u["Approved"] = 1; u["Rejected"] = null; break;
                case "Reject": u["Rejected"] = 1; u["Approved"] = null; break;
                default: return false;
            }
            u["CheckedById"] = c.MultiUserId;
            u["CheckedDate"] = DateTime.Now;
            if (action == "Approve")
                u["UploadEndDate"] = DateTime.Now;
            return true;
        }

        /// <summary>Action is Approve, Reject, Mark (viewed), or, as the app writes them, "Rate?Rating=N" and "Like?Like=L&amp;Dislike=D".</summary>
        static JToken ActionUserUpload(Call c)
        {
            var action = c.Q("Action");
            var id = c.QInt("ItemId", 0);
            if (action.StartsWith("Rate?Rating="))
            {
                var u = Upload(c, id);
                if (u == null || !int.TryParse(action.Substring(12), out var rating) || rating < 1 || rating > 5)
                    return false;
                c.Store.Rows("userUploadRatings").FirstOrDefault(r => (int)r["UserUploadId"] == id && (int)r["MultiUserId"] == c.MultiUserId)?.Remove();
                c.Store.Table("userUploadRatings").Add(new JObject { ["UserUploadId"] = id, ["MultiUserId"] = c.MultiUserId, ["Rating"] = rating });
                return true;
            }
            if (action.StartsWith("Like?Like="))
                return React(c, id, action.Substring(10) == "1" ? 1 : c.Q("Dislike") == "1" ? 0 : (int?)null);
            return action == "Mark" ? MarkViewed(c, Upload(c, id)) : Moderate(c, id, action);
        }

        /// <summary>Marks a post viewed by the caller (Action=Mark: a pending post opened).</summary>
        static bool MarkViewed(Call c, JObject u)
        {
            if (u != null && !c.Store.Rows("userUploadViews").Any(v => v["UserUploadId"].ToString() == u["Id"].ToString() && (int)v["MultiUserId"] == c.MultiUserId))
                c.Store.Table("userUploadViews").Add(new JObject { ["UserUploadId"] = u["Id"], ["MultiUserId"] = c.MultiUserId, ["Date"] = DateTime.Now });
            return u != null;
        }

        /// <summary>A post's reactions, ratings, comments and file address; opening it marks it viewed.</summary>
        static JToken UserUploadDetails(Call c)
        {
            var u = Upload(c, c.QInt("ItemId", 0));
            if (u == null)
                return null;
            var id = (int)u["Id"];
            MarkViewed(c, u);
            var item = UploadItem(c, u);
            var mine = c.Store.Rows("userUploadLikes").FirstOrDefault(l => (int)l["UserUploadId"] == id && (int)l["MultiUserId"] == c.MultiUserId);
            var ratings = c.Store.Rows("userUploadRatings").Where(r => (int)r["UserUploadId"] == id).ToList();
            return new JObject
            {
                ["l_Likes"] = mine == null ? new JArray() : new JArray(new JObject { ["Like"] = mine["Like"], ["Dislike"] = mine["Dislike"] }),
                ["l_Ratings"] = new JArray(ratings.Where(r => (int)r["MultiUserId"] == c.MultiUserId).Select(r => new JObject { ["Rating"] = r["Rating"] })),
                ["l_Summary"] = new JArray(new JObject { ["Likes"] = item["Likes"], ["Dislikes"] = item["Dislikes"], ["AverageRating"] = ratings.Select(r => (double)r["Rating"]).DefaultIfEmpty(0).Average() }),
                ["l_Comment"] = new JArray(c.Store.Rows("userUploadComments").Where(m => (int)m["UserUploadId"] == id)
                    .Select(m => { var o = (JObject)m.DeepClone(); o["Commenter"] = c.Store.FullName(m["Create_Id"]); return o; })),
                ["AzureUrl"] = (string)u["FileType"] == "text" || StoredFile(c.Store, "social", id + "." + u["FileType"]) == null ? null : StorageUrl(c, "social", id + "." + u["FileType"]),
            };
        }

        /// <summary>POST adds the caller's comment to a live post; DELETE (Active=0) takes one's own (or, for a moderator, any) comment down. Answers [{Id}].</summary>
        static JToken UserUploadComment(Call c)
        {
            if (c.Http.Request.Method == "DELETE")
            {
                var m = c.Store.Row("userUploadComments", "Id", c.Q("Id"));
                if (m == null || ((int)m["Create_Id"] != c.MultiUserId && (int?)c.User["Admin"] != 1))
                    return null;
                m["Active"] = false;
                m["Amend_Id"] = c.MultiUserId;
                m["Amend_Date"] = DateTime.Now;
                return new JArray(new JObject { ["Id"] = m["Id"] });
            }
            var u = Upload(c, c.QInt("UploadId", 0));
            if (u == null || !Published(u) || string.IsNullOrWhiteSpace(c.Q("Comment")))
                return null;
            var id = c.Store.NextId("userUploadComments", "Id");
            // A comment is amended when made: its amend date is its create date until it is changed.
            var now = DateTime.Now;
            c.Store.Table("userUploadComments").Add(new JObject
            {
                ["Id"] = id, ["UserUploadId"] = u["Id"], ["Comment"] = c.Q("Comment"), ["Active"] = true, ["Create_Id"] = c.MultiUserId, ["Create_Date"] = now,
                ["Amend_Id"] = c.MultiUserId, ["Amend_Date"] = now, ["Flagged_Id"] = null, ["Flagged_Date"] = null,
            });
            return new JArray(new JObject { ["Id"] = id });
        }
    }
}
