// Stand-in for the Bravatec API, stats: a user's (or an individual account's) course summary, per-course figures, minutes and answers, a manager's team
// (everyone below them) summary and per-course statuses, and resetting a failed course, all computed from the
// seed's courseAssigns / singleCourseAssigns / products / users tables and the calls made since start (launches, resets, sign-ins).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Bravatec.Stubs.Server
{
    public static partial class ApiRoutes
    {
        static readonly (string Verbs, string Path, bool Open, Func<Call, JToken> Answer)[] StatsRest =
        {
            ("GET", "/v1/stats/IndividualStatsSummary", false, c => MayView(c, c.QInt("CurrentMultiUserId", c.MultiUserId)) && c.Store.User(c.QInt("CurrentMultiUserId", c.MultiUserId)) != null ? new JArray(StatsSummary(c, c.QInt("CurrentMultiUserId", c.MultiUserId))) : new JArray()),
            ("GET", "/v1/stats/MultiUserStatsIndividual", false, StatsIndividual),
            ("GET", "/v1/stats/SingleStatsSummary", false, SingleStats),
            ("GET", "/v1/stats/StatsSummary", false, c => new JArray(TeamSummary(c))),
            ("GET", "/v1/stats/HierarchyInfo", false, c => MayView(c, c.QInt("CurrentMultiUserId", c.MultiUserId))
                ? new JArray(Descendants(c, c.QInt("CurrentMultiUserId", c.MultiUserId)).Prepend(c.Store.User(c.QInt("CurrentMultiUserId", c.MultiUserId))).Select(HierarchyUser)) : new JArray()),
            ("GET", "/v1/stats/CombinedStatsProductsQuery", false, CombinedStats),
            ("DELETE,PUT,POST", "/v1/stats/ResetFailedCourse", false, ResetFailedCourse),
            ("GET", "/v1/stats/CourseSummary", false, c => new JArray(CourseSummary(c, c.QInt("ProductId", 0)))),
            ("GET", "/v1/stats/MultiUserCourseAnswers", false, c => new JArray(c.Store.Rows("courseAnswers")
                .Where(a => (int)a["MultiUserId"] == c.MultiUserId && a["ProductId"].ToString() == c.Q("ProductId")))),
        };

        /// <summary>Everyone below a user in the reporting line (ManagerMultiUserId), at any depth.</summary>
        static List<JObject> Descendants(Call c, int multiUserId)
        {
            var direct = c.Store.Rows("users").Where(u => (int?)u["ManagerMultiUserId"] == multiUserId).ToList();
            return direct.Concat(direct.SelectMany(u => Descendants(c, (int)u["MultiUserId"]))).ToList();
        }

        static bool MayView(Call c, int multiUserId) => multiUserId == c.MultiUserId || Descendants(c, c.MultiUserId).Any(u => (int)u["MultiUserId"] == multiUserId);

        static JObject HierarchyUser(JObject u)
        {
            var o = (JObject)u.DeepClone();
            o.Remove("Password");
            return o;
        }

        static JObject Product(Call c, JObject assign) => c.Store.Rows("products")
            .FirstOrDefault(p => (int)p["ProductId"] == (int)assign["ProductId"] && (int)p["CustomCourseId"] == (int)assign["CustomCourseId"]);

        static bool Passed(JObject a) => (string)a["CurrentStatus"] is "Complete" or "Pass";

        /// <summary>MIRIVONextGenStatsSummary: the user's courses by state, average minutes to complete, last sign-in (kept after sign-out) and last course opened.</summary>
        static JObject StatsSummary(Call c, int multiUserId)
        {
            var assigns = CourseAssigns(c, multiUserId).ToList();
            var done = assigns.Where(Passed).ToList();
            var last = assigns.Where(a => a["LastAccessed"]?.Type == JTokenType.Date).OrderByDescending(a => (DateTime)a["LastAccessed"]).FirstOrDefault();
            var login = (DateTime?)c.Store.User(multiUserId)?["LastSignIn"];
            return new JObject
            {
                ["ProductId"] = 0,
                ["NoPassed"] = done.Count,
                ["Failed"] = assigns.Count(a => (string)a["CurrentStatus"] == "Fail"),
                ["PartComplete"] = assigns.Count(a => (string)a["CurrentStatus"] is "Incomplete" or "Part Complete"),
                ["NotStarted"] = assigns.Count(a => (string)a["CurrentStatus"] == "Not Started"),
                ["AverageCompletionTime"] = done.Count == 0 ? 0 : Math.Round(done.Average(a => (double)a["MinutesSpent"]), 1),
                ["LastLogin"] = login?.ToLocalTime().ToString("dd/MM/yyyy HH:mm"),
                ["LastCourseAccessed"] = last == null ? null : Product(c, last)?["Title"],
            };
        }

        /// <summary>HTMLConsoleStatsSummary of a course: the caller's course and exam minutes, and the averages (over those who spent any) in their company and everywhere.</summary>
        static JObject CourseSummary(Call c, int productId)
        {
            var rows = c.Store.Rows("courseAssigns").Where(a => (int)a["ProductId"] == productId).ToList();
            var company = rows.Where(a => c.Store.User((int)a["MultiUserId"])?["MultiId"]?.ToString() == c.MultiId).ToList();
            double Minutes(IEnumerable<JObject> of, string field) => Math.Round(of.Select(a => (double?)a[field] ?? 0).Where(m => m > 0).DefaultIfEmpty(0).Average(), 2);
            var mine = rows.Where(a => (int)a["MultiUserId"] == c.MultiUserId).ToList();
            return new JObject
            {
                ["CourseTime"] = Minutes(mine, "MinutesSpent"), ["ExamTime"] = Minutes(mine, "ExamMinutesSpent"),
                ["CompanyCourseTime"] = Minutes(company, "MinutesSpent"), ["CompanyExamTime"] = Minutes(company, "ExamMinutesSpent"),
                ["BravatecCourseTime"] = Minutes(rows, "MinutesSpent"), ["BravatecExamTime"] = Minutes(rows, "ExamMinutesSpent"),
            };
        }

        /// <summary>MultiUserStatsIndividual: per-course figures (MIRIVOMultiUserStatsResult) and the user's valid products.</summary>
        static JToken StatsIndividual(Call c)
        {
            var id = c.QInt("MultiUserId", c.MultiUserId);
            if (!MayView(c, id))
                return null;
            var assigns = CourseAssigns(c, id).Where(a => Product(c, a) != null).ToList();
            return new JObject
            {
                ["l_QueryResult"] = new JArray(assigns.Select(a => CourseFigures(c, a, new JObject
                {
                    ["MultiUserId"] = id,
                    ["RecordType"] = (int)a["CustomCourseId"] > 0 ? "Custom" : "Course",
                    ["ProductId"] = (int)a["CustomCourseId"] > 0 ? a["CustomCourseId"] : a["ProductId"],
                    ["CurrentStatus"] = a["CurrentStatus"],
                }))),
                ["l_UserValidProducts"] = new JArray(assigns.Select(a => new JObject
                {
                    ["ProductId"] = a["ProductId"], ["CustomCourseId"] = a["CustomCourseId"], ["CurrentStatus"] = a["CurrentStatus"], ["PercentageComplete"] = a["PercentageComplete"],
                })),
                ["l_GroupedCourses"] = new JArray(c.Store.Rows("courseLinks")),
            };
        }

        /// <summary>SingleStatsSummary: an individual account's per-course figures (MIRIVOSingleUserStatsResult), as MultiUserStatsIndividual's.</summary>
        static JToken SingleStats(Call c) => new JArray(SingleAssigns(c).Where(a => Product(c, a) != null)
            .Select(a => CourseFigures(c, a, new JObject { ["SingleId"] = a["SingleId"], ["ProductId"] = a["ProductId"] })));

        /// <summary>Adds a course assignment's figures to a stats row (MIRIVOMultiUserStatsResult, MIRIVOSingleUserStatsResult).</summary>
        static JObject CourseFigures(Call c, JObject a, JObject row)
        {
            string Date(JToken d) => d?.Type == JTokenType.Date ? ((DateTime)d).ToString("dd/MM/yyyy HH:mm") : null;
            row["Description"] = Product(c, a)["Title"];
            row["PercentPagesComplete"] = a["PercentageComplete"];
            row["PercentQuestionsCorrect"] = a["Score"];
            row["PassPercent"] = 80;
            row["Attempts"] = a["Attempts"];
            row["CourseTime"] = a["MinutesSpent"];
            row["ExamTime"] = a["ExamMinutesSpent"];
            row["ActionDate"] = Date(a["CompletedDate"]) ?? Date(a["LastAccessed"]);
            row["FirstTransactionDate"] = Date(a["FirstAccessed"]);
            row["LastQuestionDate"] = Date(a["LastAccessed"]);
            row["DaysSinceOnline"] = a["LastAccessed"]?.Type == JTokenType.Date ? (int)(DateTime.Today - ((DateTime)a["LastAccessed"]).Date).TotalDays : 0;
            return row;
        }

        /// <summary>MIRIVONextGenDescendantSummary over the caller's team: share fully compliant, share not started anything, courses not started, most and least launched.</summary>
        static IEnumerable<JObject> TeamSummary(Call c)
        {
            var team = Descendants(c, c.MultiUserId).Select(u => (int)u["MultiUserId"]).ToList();
            if (team.Count == 0)
                yield break;
            var assigns = c.Store.Rows("courseAssigns").Where(a => team.Contains((int)a["MultiUserId"])).ToList();
            var launched = assigns.Select(a => (a, Launches: c.Store.Rows("courseLaunches").Count(l => (int)l["MultiUserId"] == (int)a["MultiUserId"]
                && (int)l["ProductId"] == (int)a["ProductId"] && (int)l["CustomCourseId"] == (int)a["CustomCourseId"])))
                .GroupBy(x => Product(c, x.a)).Where(g => g.Key != null).Select(g => (Product: g.Key, Launches: g.Sum(x => x.Launches))).OrderByDescending(x => x.Launches).ToList();
            yield return new JObject
            {
                ["PercentCompliant"] = Math.Round(100m * team.Count(u => assigns.Where(a => (int)a["MultiUserId"] == u).All(Passed)) / team.Count, 1),
                ["PercentNotStarted"] = Math.Round(100m * team.Count(u => assigns.Where(a => (int)a["MultiUserId"] == u).All(a => (string)a["CurrentStatus"] == "Not Started")) / team.Count, 1),
                ["NotStarted"] = assigns.Count(a => (string)a["CurrentStatus"] == "Not Started"),
                ["MostAccessed"] = launched.FirstOrDefault().Product?["Title"],
                ["MostAccessedProductId"] = launched.FirstOrDefault().Product?["ProductId"],
                ["LeastAccessed"] = launched.LastOrDefault().Product?["Title"],
                ["LeastAccessedProductId"] = launched.LastOrDefault().Product?["ProductId"],
            };
        }

        /// <summary>MIRIVOCombinedDescendantsQuery rows (CurrentStatus "-1" passed, "-2" failed, "-3" not started, else percent done)
        /// for a page of the team (by surname), optionally only failed courses and only people whose name holds SearchTerm.</summary>
        static JToken CombinedStats(Call c)
        {
            var root = c.QInt("CurrentMultiUserId", c.MultiUserId);
            if (!MayView(c, root))
                return new JArray();
            var term = c.Q("SearchTerm");
            bool failed = string.Equals(c.Q("FailedCourses"), "true", StringComparison.OrdinalIgnoreCase);
            int page = c.QInt("CurrentPageIndex", 0), size = c.QInt("PageSize", 50);
            var people = Descendants(c, root).Where(u => term == "" || (u["Firstname"] + " " + u["Surname"]).Contains(term, StringComparison.OrdinalIgnoreCase))
                .OrderBy(u => (string)u["Surname"]).Skip(page * size).Take(size);
            return new JArray(people.SelectMany(u => CourseAssigns(c, (int)u["MultiUserId"]))
                .Where(a => Product(c, a) != null && (!failed || (string)a["CurrentStatus"] == "Fail"))
                .Select(a => new JObject
                {
                    ["MultiUserId"] = a["MultiUserId"],
                    ["MultiId"] = c.Store.User((int)a["MultiUserId"])["MultiId"],
                    ["RecordType"] = (int)a["CustomCourseId"] > 0 ? 2 : 1,
                    ["ProductId"] = (int)a["CustomCourseId"] > 0 ? a["CustomCourseId"] : a["ProductId"],
                    ["CurrentStatus"] = Passed(a) ? "-1" : (string)a["CurrentStatus"] == "Fail" ? "-2" : (string)a["CurrentStatus"] == "Not Started" ? "-3" : a["PercentageComplete"].ToString(),
                }));
        }

        /// <summary>Puts a failed course of the caller or of someone in their team back to not started; false otherwise.</summary>
        static JToken ResetFailedCourse(Call c)
        {
            var id = c.QInt("MultiUserId", 0);
            bool custom = string.Equals(c.Q("CustomCourse"), "true", StringComparison.OrdinalIgnoreCase);
            var assign = MayView(c, id) ? CourseAssigns(c, id).FirstOrDefault(a => (int)a[custom ? "CustomCourseId" : "ProductId"] == c.QInt("ProductId", -1)
                && (custom || (int)a["CustomCourseId"] == 0) && (string)a["CurrentStatus"] == "Fail") : null;
            if (assign == null)
                return false;
            assign["CurrentStatus"] = "Not Started";
            assign["PercentageComplete"] = 0;
            assign["Score"] = null;
            assign["CompletedDate"] = null;
            return true;
        }
    }
}
