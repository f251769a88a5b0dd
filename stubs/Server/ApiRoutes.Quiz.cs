// Stand-in for the Bravatec API, quizzes: the company's quizzes (surveys shown as SurveyDescriptions) with their
// rounds (Generic_SurveySection) and questions, its teams (Generic_Configuration led by Amend_Id) and their members
// (generic links of key 1026), the rounds a team has started (a link of the round to the team), the answers given,
// marked against the question's correct answer, and the points they earn (GenericLeaguePointTable, one row per right
// answer), totalled per player, team and company for the leaderboards; from seed.quiz.json and the calls made.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Bravatec.Stubs.Server
{
    public static partial class ApiRoutes
    {
        const int QuizTable = 75, RoundTable = 118, TeamTable = 17, UserLinkTable = 2, TeamMembersKey = 1026, MaxTeamSize = 6;

        static readonly (string Verbs, string Path, bool Open, Func<Call, JToken> Answer)[] QuizRest =
        {
            ("GET", "/v1/quiz/Surveys", false, c => new JArray(Quizzes(c).Select(q => new JObject
            {
                ["Id"] = q["Id"], ["Active"] = q["Active"], ["Title"] = q["Title"], ["Description"] = q["Description"],
                ["LiveStartDate"] = q["LiveStartDate"], ["LiveEndDate"] = q["LiveEndDate"], ["Display_Type"] = q["Display_Type"], ["l_Assigns"] = new JArray(),
            }))),
            ("GET", "/v1/quiz/Rounds", false, c => new JArray(Rounds(c).Where(r => r["SurveyId"].ToString() == c.Q("SurveyId")).OrderBy(r => (int)r["Order"]))),
            ("GET", "/v1/quiz/Questions", false, c => new JArray(Rounds(c).Where(r => r["Id"].ToString() == c.Q("SectionId") || r["SurveyId"].ToString() == c.Q("SurveyId"))
                .SelectMany(r => c.Store.Rows("quizQuestions").Where(q => q["SectionId"].ToString() == r["Id"].ToString())))),
            ("POST", "/v1/quiz/RoundStart", false, StartRound),
            ("GET", "/v1/quiz/QuestionFeedbackPlusRoundDuration", false, c => new JObject
            {
                ["l_Lookup"] = new JArray(c.Store.Rows("quizFeedback").Select(f => new JObject { ["Id"] = f["Id"], ["Description"] = f["Description"] })),
                ["l_AllFeedback"] = new JArray(c.Store.Rows("quizFeedback").SelectMany(f => f["Feedback"].Select(text => new JObject { ["Parent_Id"] = f["Id"], ["Value"] = text }))),
                ["l_ConfigDuration"] = new JArray(c.Store.Rows("quizDurations").Where(d => (int)d["Generic_Configuration_Table_Id"] == QuizTable
                    ? Quizzes(c).Any(q => q["Id"].ToString() == d["Parent_Id"].ToString()) : d["Parent_Id"].ToString() == c.MultiId)),
            }),
            ("POST", "/v1/quiz/InsertQuizAnswer", false, InsertQuizAnswer),
            ("GET", "/v1/quiz/LeaguePoints", false, c => new JArray(QuizPoints(c).Where(p => p["MultiUserId"].ToString() == c.Q("MuId")
                && (c.QInt("TableId", RoundTable) == RoundTable ? p["Parent_Id"] : p["SurveyId"]).ToString() == c.Q("ParentId")))),
            ("GET", "/v1/quiz/Points", false, c => PointsTotals(c, QuizPoints(c).Where(p => c.Http.Request.Query["SectionId"].Contains(p["Parent_Id"].ToString())),
                string.Equals(c.Q("Team"), "true", StringComparison.OrdinalIgnoreCase) ? "TeamId" : "MultiUserId")),
            ("GET", "/v1/quiz/AllUsersPoints", false, c => PointsTotals(c, QuizPoints(c), "MultiUserId")),
            // Per team (TableId 17), every team of the company even before it scores; per company (TableId 50).
            ("GET", "/v1/quiz/TeamPoints", false, c => c.QInt("TableId", 0) == TeamTable
                ? new JArray(Teams(c).Select(t => new JObject { ["Parent_Id"] = t["Id"], ["Total_Points"] = QuizPoints(c).Where(p => p["TeamId"]?.ToString() == t["Id"].ToString()).Sum(p => (int)p["Value"]) }))
                : PointsTotals(c, QuizPoints(c), "MultiId")),
            ("GET", "/v1/quiz/SiteDetails", false, c => new JObject
            {
                ["l_Multi"] = new JArray(c.Store.Rows("companies").Where(m => m["MultiId"].ToString() == c.MultiId)),
                ["l_Sites"] = new JArray(c.Store.Rows("sites").Where(s => s["MultiId"].ToString() == c.MultiId)
                    .Select(s => new JObject { ["MultiId"] = s["MultiId"], ["SiteId"] = s["SiteId"], ["SiteName"] = s["Description"], ["Name"] = s["Description"] })),
            }),
            ("GET", "/v1/quiz/TeamSiteInformation", false, c => new JArray(Teams(c).Select(t => c.Store.User((int)t["Create_Id"])).Where(u => u != null).Distinct()
                .Select(u => new JObject { ["MultiUserId"] = u["MultiUserId"], ["MultiId"] = u["MultiId"], ["SiteId"] = u["SiteId"], ["Firstname"] = u["Firstname"], ["Surname"] = u["Surname"] }))),
            ("GET", "/v1/quiz/TeamLeaders", false, c => new JArray(Teams(c))),
            ("GET", "/v1/quiz/TeamMemberPoints", false, c => new JObject
            {
                ["l_Summary"] = new JArray(Colleagues(c).Prepend(c.Store.User(c.MultiUserId)).Where(u => u != null).Select(u => new JObject
                {
                    ["MultiUserId"] = u["MultiUserId"], ["Firstname"] = u["Firstname"], ["Surname"] = u["Surname"], ["PositionId"] = u["PositionId"],
                    ["Position"] = c.Store.Row("positions", "PositionId", u["PositionId"])?["Description"], ["ProfileUrl"] = u["ProfileUrl"],
                })),
                ["l_PointsTallys"] = new JArray(QuizPoints(c)),
                ["l_TeamLinks"] = new JArray(Teams(c).SelectMany(t => TeamMembers(c, t["Id"]))),
            }),
            ("PUT", "/v1/quiz/TeamName", false, c =>
            {
                var team = Teams(c).FirstOrDefault(t => t["Id"].ToString() == c.Body?["Id"]?.ToString());
                if (team == null || (int?)team["Amend_Id"] != c.MultiUserId || string.IsNullOrWhiteSpace((string)c.Body["Name"]))
                    return null;
                team["Value"] = c.Body["Name"];
                return new JObject { ["Id"] = team["Id"] };
            }),
            ("GET", "/v1/quiz/PageData", false, c =>
            {
                var members = Teams(c).Where(t => t["Id"].ToString() == c.Q("TeamId")).SelectMany(t => TeamMembers(c, t["Id"])).Select(l => c.Store.User((int)l["Link_Id"])).Where(u => u != null).ToList();
                return new JObject
                {
                    ["l_AllPositions"] = new JArray(c.Store.Rows("positions").Where(p => p["MultiId"].ToString() == c.MultiId)
                        .Select(p => new JObject { ["multiId"] = p["MultiId"], ["positionid"] = p["PositionId"], ["description"] = p["Description"], ["activeCompanyPosition"] = true })),
                    ["l_Team"] = new JArray(members.Select(u => new JObject
                    {
                        ["MultiUserId"] = u["MultiUserId"], ["MultiId"] = u["MultiId"], ["Firstname"] = u["Firstname"], ["Surname"] = u["Surname"],
                        ["PositionId"] = u["PositionId"], ["SiteId"] = u["SiteId"], ["ProfileUrl"] = u["ProfileUrl"],
                    })),
                    ["l_PointsTallys"] = new JArray(QuizPoints(c).Where(p => members.Any(u => u["MultiUserId"].ToString() == p["Create_Id"].ToString()))),
                };
            }),
            ("POST", "/v1/quiz/AddTeamMember", false, AddTeamMember),
            // The leader stays in their team: only the other members can be taken out, and only by the leader.
            ("DELETE", "/v1/quiz/teammembers", false, c =>
            {
                var link = c.Store.Rows("genericLinks").FirstOrDefault(l => l["Id"].ToString() == c.Q("Id") && (int)l["Generic_Configuration_Key_Id"] == TeamMembersKey);
                var team = link == null ? null : Teams(c).FirstOrDefault(t => t["Id"].ToString() == link["Object_Id"].ToString());
                if (team == null || (int?)team["Amend_Id"] != c.MultiUserId || (int)link["Link_Id"] == c.MultiUserId)
                    return false;
                link.Remove();
                return true;
            }),
            ("GET", "/v1/quiz/ProfilePictures", false, c => new JArray((c.Body as JArray ?? new JArray()).Select(m => c.Store.User((int?)m["MultiUserId"] ?? 0))
                .Where(u => u?["ProfileUrl"]?.Type == JTokenType.String).Select(u => new JObject { ["MultiUserId"] = u["MultiUserId"], ["ProfilePic"] = u["ProfileUrl"] }))),
            ("GET", "/v1/quiz/TeamLeader", false, c => Colleagues(c).Prepend(c.User).Where(u => u["MultiUserId"].ToString() == c.Q("MultiUserId"))
                .Select(u => { var mu = (JObject)u.DeepClone(); mu.Remove("Password"); return mu; }).FirstOrDefault()),
            ("POST", "/v1/quiz/Guidelines", false, c => c.Store.Rows("quizGuidelines").Where(g => g["MultiId"].ToString() == c.MultiId)
                .Select(g => new JObject { ["gn_Current"] = new JObject { ["Note"] = g["Note"] }, ["l_Documents"] = new JArray(), ["l_AzureUrls"] = new JArray() }).FirstOrDefault()),
        };

        static IEnumerable<JObject> Quizzes(Call c) =>
            c.Store.Rows("quizzes").Where(q => q["MultiId"].ToString() == c.MultiId && (bool?)q["Active"] == true);

        static IEnumerable<JObject> Rounds(Call c) =>
            c.Store.Rows("quizRounds").Where(r => Quizzes(c).Any(q => q["Id"].ToString() == r["SurveyId"].ToString()));

        static IEnumerable<JObject> Teams(Call c) => c.Store.Rows("quizTeams").Where(t => t["Parent_Id"].ToString() == c.MultiId);

        static IEnumerable<JObject> TeamMembers(Call c, JToken teamId) => c.Store.Rows("genericLinks").Where(l => (int)l["Generic_Configuration_Key_Id"] == TeamMembersKey
            && (int)l["Object_Generic_Configuration_Table_Id"] == TeamTable && l["Object_Id"].ToString() == teamId.ToString());

        /// <summary>The company team the user plays in, if any.</summary>
        static JObject TeamOf(Call c, int multiUserId) => Teams(c).FirstOrDefault(t => TeamMembers(c, t["Id"]).Any(l => (int)l["Link_Id"] == multiUserId));

        static IEnumerable<JObject> QuizPoints(Call c) => c.Store.Rows("quizPoints").Where(p => p["MultiId"].ToString() == c.MultiId);

        /// <summary>Points summed per player, team or company (the key column) as PointsTotal; a player's row names them and their site.</summary>
        static JArray PointsTotals(Call c, IEnumerable<JObject> points, string key) => new JArray(points.Where(p => p[key]?.Type == JTokenType.Integer)
            .GroupBy(p => (int)p[key]).Select(g =>
            {
                var total = new JObject { ["Parent_Id"] = g.Key, ["Total_Points"] = g.Sum(p => (int)p["Value"]) };
                if (key == "MultiUserId" && c.Store.User(g.Key) is JObject u)
                {
                    total["Firstname"] = u["Firstname"];
                    total["Surname"] = u["Surname"];
                    total["Site_Name"] = c.Store.Row("sites", "SiteId", u["SiteId"])?["Description"];
                    total["ProfilePic"] = u["ProfileUrl"];
                }
                return total;
            }));

        /// <summary>The correct answer of a question: type 12 "answer~options", type 28 "img:url;answer~options".</summary>
        static string CorrectAnswer(JObject question)
        {
            var parameters = (string)question["QuestionParameters"] ?? "";
            if ((int)question["QuestionTypeId"] == 28)
                parameters = parameters.Substring(parameters.IndexOf(';') + 1);
            return parameters.Contains('~') ? parameters.Substring(0, parameters.IndexOf('~')) : null;
        }

        /// <summary>A team member starts a round for their team (payload: the team): answers [{Id}] of the new start, or [{Id: -1}] when the
        /// team started it before (the app then resumes the round).</summary>
        static JToken StartRound(Call c)
        {
            var round = Rounds(c).FirstOrDefault(r => r["Id"].ToString() == c.Q("SectionId"));
            var team = TeamOf(c, c.MultiUserId);
            if (round == null || team == null || team["Id"].ToString() != c.Body?["Id"]?.ToString())
                return new JArray();
            if (c.Store.Rows("genericLinks").Any(l => (int)l["Object_Generic_Configuration_Table_Id"] == RoundTable && (int)l["Link_Generic_Configuration_Table_Id"] == TeamTable
                && l["Object_Id"].ToString() == round["Id"].ToString() && l["Link_Id"].ToString() == team["Id"].ToString()))
                return new JArray(new JObject { ["Id"] = -1 });
            var id = c.Store.NextId("genericLinks", "Id");
            c.Store.Table("genericLinks").Add(new JObject
            {
                ["Id"] = id, ["Object_Id"] = round["Id"], ["Object_Generic_Configuration_Table_Id"] = RoundTable, ["Generic_Configuration_Key_Id"] = 0,
                ["Link_Id"] = team["Id"], ["Link_Generic_Configuration_Table_Id"] = TeamTable, ["Create_Id"] = c.MultiUserId, ["Create_Date"] = DateTime.Now,
            });
            return new JArray(new JObject { ["Id"] = id });
        }

        /// <summary>Records an answer (payload QuizAnswer), marked against the question's correct answer whatever the app says; a right
        /// answer earns the quiz's points for the player and their team. A question counts once per team; answers the answer's id.</summary>
        static JToken InsertQuizAnswer(Call c)
        {
            var question = c.Store.Row("quizQuestions", "Id", c.Body?["SurveyQuestionId"]);
            var round = question == null ? null : Rounds(c).FirstOrDefault(r => r["Id"].ToString() == question["SectionId"].ToString());
            var quiz = round == null ? null : Quizzes(c).First(q => q["Id"].ToString() == round["SurveyId"].ToString());
            if (quiz == null || (DateTime)quiz["LiveStartDate"] > DateTime.Now || (DateTime)quiz["LiveEndDate"] < DateTime.Now)
                return new JObject { ["Id"] = 0 };
            var team = TeamOf(c, c.MultiUserId);
            var given = c.Store.Rows("quizAnswers").FirstOrDefault(a => a["SurveyQuestionId"].ToString() == question["Id"].ToString()
                && (team == null ? (int)a["MultiUserId"] == c.MultiUserId : a["TeamId"]?.ToString() == team["Id"].ToString()));
            if (given != null)
                return new JObject { ["Id"] = given["Id"] };
            var answer = (string)c.Body["gsa"]?["Answer"];
            bool correct = answer == CorrectAnswer(question);
            var id = c.Store.NextId("quizAnswers", "Id");
            c.Store.Table("quizAnswers").Add(new JObject
            {
                ["Id"] = id, ["SurveyId"] = quiz["Id"], ["RoundId"] = round["Id"], ["SurveyQuestionId"] = question["Id"], ["TeamId"] = team?["Id"],
                ["MultiUserId"] = c.MultiUserId, ["Answer"] = answer, ["Correct"] = correct, ["Create_Date"] = DateTime.Now,
            });
            if (correct)
                c.Store.Table("quizPoints").Add(new JObject
                {
                    ["Id"] = c.Store.NextId("quizPoints", "Id"), ["Parent_Id"] = round["Id"], ["Generic_Configuration_Table_Id"] = RoundTable, ["MultiId"] = c.User["MultiId"],
                    ["MultiUserId"] = c.MultiUserId, ["Value"] = quiz["PointsPerAnswer"], ["Notes"] = question["QuestionDescription"], ["Create_Id"] = c.MultiUserId,
                    ["Create_Date"] = DateTime.Now, ["SurveyId"] = quiz["Id"], ["TeamId"] = team?["Id"],
                });
            return new JObject { ["Id"] = id };
        }

        /// <summary>The team's leader adds a colleague who plays in no team yet, up to six players; answers [{Id}] of the new link.</summary>
        static JToken AddTeamMember(Call c)
        {
            var team = Teams(c).FirstOrDefault(t => t["Id"].ToString() == c.Q("TeamId"));
            var user = Colleagues(c).FirstOrDefault(u => u["MultiUserId"].ToString() == c.Q("MultiUserId"));
            if (team == null || user == null || (int?)team["Amend_Id"] != c.MultiUserId || TeamOf(c, (int)user["MultiUserId"]) != null || TeamMembers(c, team["Id"]).Count() >= MaxTeamSize)
                return new JArray();
            var id = c.Store.NextId("genericLinks", "Id");
            c.Store.Table("genericLinks").Add(new JObject
            {
                ["Id"] = id, ["Object_Id"] = team["Id"], ["Object_Generic_Configuration_Table_Id"] = TeamTable, ["Generic_Configuration_Key_Id"] = TeamMembersKey,
                ["Link_Id"] = user["MultiUserId"], ["Link_Generic_Configuration_Table_Id"] = UserLinkTable, ["Create_Id"] = c.MultiUserId, ["Create_Date"] = DateTime.Now,
            });
            return new JArray(new JObject { ["Id"] = id });
        }
    }
}
