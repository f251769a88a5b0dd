// Stand-in for the Bravatec API, courses: the product catalogue (ProductsUsed), the courses assigned to a
// user (MultiUserAssignedCourses, ValidProduct) or to an individual account (SingleUserAssignedCourses), trending
// courses and course launches (SSO keys), from the seed's products / courseAssigns / singleCourseAssigns /
// courseLaunches tables and the calls made since start.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Bravatec.Stubs.Server
{
    public static partial class ApiRoutes
    {
        static readonly (string Verbs, string Path, bool Open, Func<Call, JToken> Answer)[] CoursesRest =
        {
            // A company user's are the company's; an individual (single) account's are those it is assigned.
            ("GET", "/v1/courses/AllProducts", false, c => new JArray(c.Store.Rows("products").Where(p => p["MultiId"].ToString() == c.MultiId
                || SingleAssigns(c).Any(a => (int)a["ProductId"] == (int)p["ProductId"])))),
            ("GET", "/v1/courses/MultiUserAssignedCourses", false, c => new JObject
            {
                ["l_Products"] = new JArray(CourseAssigns(c, c.MultiUserId).Select(ValidProduct)),
                ["l_TrendingCourses"] = TrendingCourses(c),
                ["l_UnlockingGroups"] = new JArray(),
            }),
            ("GET", "/v1/courses/GroupedCourses", false, c => new JObject
            {
                ["l_Links"] = new JArray(c.Store.Rows("courseLinks")),
                ["l_Products"] = new JArray(CallerAssigns(c).Where(a => (bool?)a["ParentCourse"] == true || (int?)a["ParentCourseId"] > 0).Select(ValidProduct)),
            }),
            ("GET", "/v1/courses/SingleUserAssignedCourses", false, c => new JArray(SingleAssigns(c).Select(a => new JObject
            {
                ["ProductId"] = a["ProductId"], ["CurrentStatus"] = a["CurrentStatus"], ["PercentageComplete"] = a["PercentageComplete"],
            }))),
            ("GET", "/v1/courses/launch/product/{id}", false, c => Launch(c, int.Parse(c.Route("id")), 0)),
            ("GET", "/v1/courses/launch/custom/{id}", false, c => Launch(c, 0, int.Parse(c.Route("id")))),
            ("POST", "/v1/courses/SSO", false, SsoKey),
        };

        static System.Collections.Generic.IEnumerable<JObject> CourseAssigns(Call c, int multiUserId) =>
            c.Store.Rows("courseAssigns").Where(a => (int)a["MultiUserId"] == multiUserId);

        /// <summary>An individual (single) account's course assignments: singleCourseAssigns rows, shaped as courseAssigns with SingleId for MultiUserId; none for a company user.</summary>
        static System.Collections.Generic.IEnumerable<JObject> SingleAssigns(Call c) =>
            c.Store.Rows("singleCourseAssigns").Where(a => a["SingleId"].ToString() == c.User["SingleId"]?.ToString());

        /// <summary>The caller's own course assignments, an individual account's or a company user's.</summary>
        static System.Collections.Generic.IEnumerable<JObject> CallerAssigns(Call c) => c.User["SingleId"] != null ? SingleAssigns(c) : CourseAssigns(c, c.MultiUserId);

        static JObject ValidProduct(JObject a) => new JObject
        {
            ["ProductId"] = a["ProductId"], ["CustomCourseId"] = a["CustomCourseId"], ["CurrentStatus"] = a["CurrentStatus"],
            ["PercentageComplete"] = a["PercentageComplete"], ["Order"] = a["Order"] ?? 0,
            ["ParentCourse"] = a["ParentCourse"] ?? false, ["ParentCourseId"] = a["ParentCourseId"] ?? 0,
        };

        /// <summary>The company's most launched courses over the last 30 days (MIRIVOTrendingCourses; a custom course's id goes in ProductId).</summary>
        static JArray TrendingCourses(Call c) => new JArray(c.Store.Rows("courseLaunches")
            .Where(l => (DateTime)l["Date"] >= DateTime.Now.AddDays(-30) && c.Store.User((int)l["MultiUserId"])?["MultiId"].ToString() == c.MultiId)
            .GroupBy(l => ((int)l["ProductId"], (int)l["CustomCourseId"])).OrderByDescending(g => g.Count()).Take(5)
            .Select(g => new JObject { ["CourseType"] = g.Key.Item2 > 0 ? "CustomCourse" : "Course", ["ProductId"] = g.Key.Item2 > 0 ? g.Key.Item2 : g.Key.Item1 }));

        /// <summary>Launches an assigned course: records the launch, starts a not-started course and answers returnURL {Url} on the course host with a new SSO key.</summary>
        static JToken Launch(Call c, int productId, int customCourseId)
        {
            var assign = CallerAssigns(c).FirstOrDefault(a => (int)a["ProductId"] == productId && (int)a["CustomCourseId"] == customCourseId);
            if (assign == null)
                return null;
            if ((string)assign["CurrentStatus"] == "Not Started")
                assign["CurrentStatus"] = "Incomplete";
            assign["LastAccessed"] = DateTime.Now;
            // Launches count for a company (trending courses, team figures); an individual account has none.
            if (c.User["SingleId"] == null)
                c.Store.Table("courseLaunches").Add(new JObject { ["MultiUserId"] = c.MultiUserId, ["ProductId"] = productId, ["CustomCourseId"] = customCourseId, ["Date"] = DateTime.Now });
            var key = NewSsoKey(c, productId, customCourseId, c.Q("returnUrl"));
            return new JObject { ["Url"] = customCourseId > 0 ? "https://customcourse.coursehost.example/?sso=" + key : "https://course.coursehost.example/?SSO=" + key };
        }

        static string NewSsoKey(Call c, int productId, int customCourseId, string returnUrl)
        {
            var key = Store.NewId();
            c.Store.Table("ssoKeys").Add(new JObject { ["Key"] = key, ["MultiUserId"] = c.User["MultiUserId"], ["SingleId"] = c.User["SingleId"], ["ProductId"] = productId, ["CustomCourseId"] = customCourseId, ["ReturnUrl"] = returnUrl, ["Created"] = DateTime.Now });
            return key;
        }

        /// <summary>Key is "id~single~multi~returnUrl[~flag]" (a product) or "id-single-multi" (the custom course when one is given); answers a new SSO key for the caller's own assigned course.</summary>
        static JToken SsoKey(Call c)
        {
            var parts = c.Q("Key").Split(c.Q("Key").Contains('~') ? '~' : '-');
            if (parts.Length < 3 || parts[2] != c.MultiUserId.ToString() || !int.TryParse(parts[0], out var id))
                return null;
            var assign = CourseAssigns(c, c.MultiUserId).FirstOrDefault(a => (int)a[parts.Length > 3 ? "ProductId" : "CustomCourseId"] == id)
                ?? CourseAssigns(c, c.MultiUserId).FirstOrDefault(a => (int)a["ProductId"] == id);
            return assign == null ? null : NewSsoKey(c, (int)assign["ProductId"], (int)assign["CustomCourseId"], parts.Length > 3 ? parts[3] : null);
        }
    }
}
