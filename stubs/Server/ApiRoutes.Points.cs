// Stand-in for the Bravatec API, Miles (points): a user's balance and its breakdown, the monthly gift allowance
// and gifts from it to a colleague, the site's activity, the company and site leaderboards, prizes and their
// claims, and achievements, all computed from the seed's leaguePoints / prizes / achievements tables, the company's
// gift settings (generic configuration keys 250-252, 874 and 879) and the calls made since start.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Bravatec.Stubs.Server
{
    public static partial class ApiRoutes
    {
        /// <summary>Kinds of league points (their Generic_Configuration_Table_Id): a colleague's gift, a prize claim (negative), an achievement.</summary>
        const int GiftPoints = 20, PrizeClaims = 17, AchievementPoints = 21;
        /// <summary>Company configuration: gift reasons (key 250) with their miles (251) and descriptions (252, both by the reason's Id), the monthly gift allowance (879).</summary>
        const int GiftReasonKey = 250, GiftValueKey = 251, GiftDescriptionKey = 252, GiftAllowanceKey = 879;

        static readonly (string Verbs, string Path, bool Open, Func<Call, JToken> Answer)[] PointsRest =
        {
            ("GET", "/v1/points/UsersPoints", false, UsersPoints),
            ("GET", "/v1/points/GetPeriodPoints", false, c => new JObject { ["Id"] = PeriodId(), ["currentPeriodLeaguePoints"] = new JArray(GivenThisPeriod(c)) }),
            ("GET", "/v1/points/GiftByPosition", false, GiftByPosition),
            ("GET", "/v1/profile/GiftByPosition", false, GiftByPosition),
            ("GET", "/v1/points/OnTheSpotProperties", false, c => new JArray(GiftReasons(c).SelectMany(r => c.Store.Rows("genericConfiguration")
                .Where(g => g["Parent_Id"].ToString() == r["Id"].ToString() && (int)g["Generic_Configuration_Key_Id"] is GiftValueKey or GiftDescriptionKey)))),
            ("POST", "/v1/points/AssignPeriodPoints", false, AssignPeriodPoints),
            ("GET", "/v1/points/SummaryAndBio", false, SummaryAndBio),
            ("POST", "/v1/points/SiteActivity", false, SiteActivity),
            ("GET", "/v1/points/CompanyPoints", false, c => new JArray(CompanyUsers(c).Where(u => Points(c, u["MultiUserId"]).Any()).Select(u => new JObject
            {
                ["Parent_Id"] = u["MultiUserId"], ["Total_Points"] = Earned(c, u["MultiUserId"]), ["Firstname"] = u["Firstname"], ["Surname"] = u["Surname"],
                ["Site_Name"] = c.Store.Row("sites", "SiteId", u["SiteId"])?["Description"], ["ProfilePic"] = u["ProfileUrl"],
            }))),
            ("GET", "/v1/points/SitePoints", false, c => new JArray(CompanyUsers(c).GroupBy(u => u["SiteId"].ToString()).Select(g => new JObject
            {
                ["Parent_Id"] = int.Parse(g.Key), ["Total_Points"] = g.Sum(u => Earned(c, u["MultiUserId"])), ["AvgPoints"] = g.Average(u => Earned(c, u["MultiUserId"])),
            }))),
            ("GET", "/v1/points/Prizes", false, c => new JArray(CompanyRows(c, "prizes").Select(p => new JObject { ["Id"] = p["Id"], ["Name"] = p["Name"], ["Cost"] = p["Cost"], ["ImageUrl"] = p["ImageUrl"] }))),
            ("POST", "/v1/points/CreateLeaguePoint", false, ClaimPrize),
            ("GET", "/v1/misc/GetAchievements", false, c => new JArray(CompanyRows(c, "achievements").Cast<JObject>().Select(a => Achievement(a, Unlocked(c, a))))),
            ("GET", "/v1/misc/CheckAchievements", false, CheckAchievements),
        };

        /// <summary>The gift period is the calendar month; its id is yyyyMM.</summary>
        static int PeriodId() => DateTime.Today.Year * 100 + DateTime.Today.Month;

        static IEnumerable<JObject> CompanyUsers(Call c) => c.Store.Rows("users").Where(u => u["MultiId"].ToString() == c.MultiId && (int)u["Active"] == 1);

        static IEnumerable<JObject> Points(Call c, JToken multiUserId) => c.Store.Rows("leaguePoints").Where(p => p["MultiUserId"].ToString() == multiUserId.ToString());

        /// <summary>Miles received (gifts, achievements), before any prize is claimed: what the leaderboards count.</summary>
        static int Earned(Call c, JToken multiUserId) => Points(c, multiUserId).Where(p => (int)p["Value"] > 0).Sum(p => (int)p["Value"]);

        static IEnumerable<JObject> GivenThisPeriod(Call c) => c.Store.Rows("leaguePoints")
            .Where(p => (int)p["Generic_Configuration_Table_Id"] == GiftPoints && (int)p["Create_Id"] == c.MultiUserId && (int)p["Parent_Id"] == PeriodId());

        static IEnumerable<JObject> GiftReasons(Call c) => c.Store.GenericConfiguration(Store.MultiTable, c.MultiId, GiftReasonKey);

        /// <summary>Gifts go by position when the company's points scheme says so.</summary>
        static JToken GiftByPosition(Call c) => (bool?)CompanyRows(c, "pointSchemes").FirstOrDefault()?["GiftByPosition"] == true;

        /// <summary>IndividualPointBrekadown: the balance, its totals per kind and source, and every row behind them.</summary>
        static JToken UsersPoints(Call c)
        {
            var mine = Points(c, c.MultiUserId).OrderByDescending(p => (DateTime)p["Create_Date"]).ToList();
            return new JObject
            {
                ["TotalPoints"] = mine.Sum(p => (int)p["Value"]),
                ["l_UserPoints"] = new JArray(mine.GroupBy(p => ((int)p["Generic_Configuration_Table_Id"], (int)p["Parent_Id"])).Select(g => new JObject
                {
                    ["Generic_Configuration_Table_Id"] = g.Key.Item1, ["Parent_Id"] = g.Key.Item2, ["Total_Points"] = g.Sum(p => (int)p["Value"]),
                    ["PointsType"] = g.Key.Item1 switch { GiftPoints => "Gift", PrizeClaims => "Prize", _ => "Achievement" },
                })),
                ["l_UserBreakdown"] = new JArray(mine),
            };
        }

        /// <summary>A gift from the caller's monthly allowance (key 879) to a colleague, in the current period (ParentId); answers its
        /// IdObj, or Id 0 when there is no amount, no such colleague, another period, or not enough allowance left.</summary>
        static JToken AssignPeriodPoints(Call c)
        {
            var to = Colleagues(c).FirstOrDefault(u => u["MultiUserId"].ToString() == c.Q("User"));
            int allowance = int.TryParse((string)c.Store.GenericConfiguration(Store.MultiTable, c.MultiId, GiftAllowanceKey).FirstOrDefault()?["Value"], out var a) ? a : 0;
            if (to == null || !int.TryParse(c.Q("Value"), out var value) || value <= 0 || c.QInt("ParentId", 0) != PeriodId()
                || GivenThisPeriod(c).Sum(p => (int)p["Value"]) + value > allowance)
                return new JObject { ["Id"] = 0 };
            return new JObject { ["Id"] = AddPoints(c, to["MultiUserId"], GiftPoints, PeriodId(), value, c.Q("Note"), "Gift from " + c.Store.FullName(c.MultiUserId)) };
        }

        static int AddPoints(Call c, JToken multiUserId, int kind, int parentId, int value, string notes, string information)
        {
            var id = c.Store.NextId("leaguePoints", "Id");
            c.Store.Table("leaguePoints").Add(new JObject
            {
                ["Id"] = id, ["MultiUserId"] = multiUserId, ["MultiId"] = c.User["MultiId"], ["Generic_Configuration_Table_Id"] = kind, ["Parent_Id"] = parentId,
                ["Value"] = value, ["Notes"] = notes, ["Parent_Information"] = information, ["Create_Id"] = c.MultiUserId, ["Create_Date"] = DateTime.Now,
            });
            return id;
        }

        /// <summary>MultiUserSummaryProfile of a colleague: name, position, picture and bio.</summary>
        static JToken SummaryAndBio(Call c)
        {
            var u = CompanyUsers(c).FirstOrDefault(u => u["MultiUserId"].ToString() == c.Q("MultiUserId"));
            return u == null ? null : new JObject
            {
                ["MultiUserId"] = u["MultiUserId"], ["Firstname"] = u["Firstname"], ["Surname"] = u["Surname"], ["PositionId"] = u["PositionId"],
                ["Position"] = c.Store.Row("positions", "PositionId", u["PositionId"])?["Description"], ["ProfileUrl"] = u["ProfileUrl"],
                ["Bio"] = c.Store.GenericConfiguration(ProfileTable, u["MultiUserId"], BioKey).FirstOrDefault()?["Value"],
            };
        }

        /// <summary>Payload: the users' ids; answers their miles (received and spent), newest first, as SiteActivity.</summary>
        static JToken SiteActivity(Call c)
        {
            var ids = c.Body?.Values<int>().ToHashSet() ?? new HashSet<int>();
            return new JArray(c.Store.Rows("leaguePoints").Where(p => ids.Contains((int)p["MultiUserId"]) && p["MultiId"].ToString() == c.MultiId)
                .OrderByDescending(p => (DateTime)p["Create_Date"]).Select(p => new JObject
                {
                    ["Create_Date"] = p["Create_Date"], ["MultiUserId"] = p["MultiUserId"], ["Notes"] = p["Notes"], ["Parent_Id"] = p["Parent_Id"],
                    ["Parent_Information"] = p["Parent_Information"], ["Value"] = p["Value"], ["ProfileUrl"] = c.Store.User((int)p["MultiUserId"])?["ProfileUrl"],
                }));
        }

        /// <summary>Claims a prize (ParentId) at its cost (Value): the miles are taken from the balance. Id 0 when the cost is wrong,
        /// the balance too low or the prize already claimed.</summary>
        static JToken ClaimPrize(Call c)
        {
            var prize = CompanyRows(c, "prizes").FirstOrDefault(p => p["Id"].ToString() == c.Q("ParentId"));
            var mine = Points(c, c.MultiUserId).ToList();
            if (prize == null || c.Q("Value") != prize["Cost"].ToString() || mine.Sum(p => (int)p["Value"]) < (int)prize["Cost"]
                || mine.Any(p => (int)p["Generic_Configuration_Table_Id"] == PrizeClaims && p["Parent_Id"].ToString() == prize["Id"].ToString()))
                return new JObject { ["Id"] = 0 };
            return new JObject { ["Id"] = AddPoints(c, c.MultiUserId, PrizeClaims, (int)prize["Id"], -(int)prize["Cost"], (string)prize["Name"], "Prize claimed") };
        }

        static bool Unlocked(Call c, JObject achievement) =>
            c.Store.Rows("achievementUnlocks").Any(u => u["AchievementId"].ToString() == achievement["Id"].ToString() && (int)u["MultiUserId"] == c.MultiUserId);

        static JObject Achievement(JObject a, bool achieved) => new JObject
        {
            ["Id"] = a["Id"], ["Name"] = a["Name"], ["Description"] = a["Description"], ["Value"] = a["Value"], ["CDN_Icon_Address"] = a["CDN_Icon_Address"], ["Achieved"] = achieved ? 1 : 0,
        };

        /// <summary>Unlocks the achievements whose rule (Rule, Target) the caller now meets, adds their miles, and answers them.</summary>
        static JToken CheckAchievements(Call c)
        {
            var mine = Points(c, c.MultiUserId).ToList();
            int Progress(string rule) => rule switch
            {
                "GiftsGiven" => c.Store.Rows("leaguePoints").Count(p => (int)p["Generic_Configuration_Table_Id"] == GiftPoints && (int)p["Create_Id"] == c.MultiUserId),
                "MilesEarned" => Earned(c, c.MultiUserId),
                "PrizesClaimed" => mine.Count(p => (int)p["Generic_Configuration_Table_Id"] == PrizeClaims),
                _ => 0,
            };
            var now = CompanyRows(c, "achievements").Cast<JObject>().Where(a => !Unlocked(c, a) && Progress((string)a["Rule"]) >= (int)a["Target"]).ToList();
            foreach (var a in now)
            {
                c.Store.Table("achievementUnlocks").Add(new JObject { ["AchievementId"] = a["Id"], ["MultiUserId"] = c.MultiUserId, ["Date"] = DateTime.Now });
                AddPoints(c, c.MultiUserId, AchievementPoints, (int)a["Id"], (int)a["Value"], (string)a["Name"], "Achievement unlocked");
            }
            return new JArray(now.Select(a => Achievement(a, true)));
        }
    }
}
