// Stand-in for the Bravatec API, surveys: the company's surveys with their sections and questions, the
// users' assignments (a status computed from the answers given and the submit date) and their answers,
// from the seed's surveys / surveySections / surveyQuestions / surveyAssigns / surveyAnswers tables and
// the calls made; also the generic links (e.g. event information linked to a survey assignment) and those the app posts.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Bravatec.Stubs.Server
{
    public static partial class ApiRoutes
    {
        static readonly (string Verbs, string Path, bool Open, Func<Call, JToken> Answer)[] SurveysRest =
        {
            ("GET", "/v1/survey/AllSurveys", false, c => new JArray(CompanySurveys(c).Select(s => new JObject
            {
                ["Id"] = s["SurveyId"], ["Active"] = s["Active"], ["Title"] = s["Title"], ["Description"] = s["Description"],
                ["LiveStartDate"] = s["LiveStartDate"], ["LiveEndDate"] = s["LiveEndDate"], ["Display_Type"] = s["Display_Type"],
                ["l_Assigns"] = new JArray(MySurveyAssigns(c).Where(a => a["SurveyId"].ToString() == s["SurveyId"].ToString()).Select(a => SurveyStatus(c, a))),
            }))),
            ("GET", "/v1/survey/SurveyStatus", false, c => new JArray(MySurveyAssigns(c).Select(a => SurveyStatus(c, a)))),
            ("GET", "/v1/survey/AssignsExcludeDisplayType", false, c => new JArray(MySurveyAssigns(c).Select(a => SurveyStatus(c, a))
                .Where(s => !c.Http.Request.Query["ExcludeTypeIds"].Contains(s["Display_Type"]?.ToString())))),
            ("GET", "/v1/survey/SurveyData", false, SurveyData),
            ("POST", "/v1/survey/answers/submit", false, SubmitSurveyAnswer),
            ("PUT", "/v1/survey/SubmitAssign", false, c =>
            {
                var assign = MySurveyAssigns(c).FirstOrDefault(a => a["SurveyAssignId"].ToString() == c.Q("AssignId"));
                if (assign == null)
                    return false;
                assign["CompletedDate"] = DateTime.Now;
                return true;
            }),
            ("POST", "/v1/survey/NewAssign", false, NewSurveyAssign),
            ("GET", "/v1/misc/GenericLink", false, c => new JArray(c.Store.Rows("genericLinks").Where(l => LinkMatches(c, l, "keyId", "Generic_Configuration_Key_Id")
                && LinkMatches(c, l, "objectTableId", "Object_Generic_Configuration_Table_Id") && LinkMatches(c, l, "linkTableId", "Link_Generic_Configuration_Table_Id")
                && LinkMatches(c, l, "objectIds", "Object_Id") && LinkMatches(c, l, "linkIds", "Link_Id")))),
            ("POST", "/v1/misc/GenericLink", false, AddGenericLink),
        };

        /// <summary>Payload GenericLink: links an object to another (e.g. checklist evidence, a document of table 74 linked to an assignment
        /// of table 76), made by the caller now; a document's link is described by its file name. Answers {Id}.</summary>
        static JToken AddGenericLink(Call c)
        {
            if (!(c.Body is JObject b))
                return null;
            var id = c.Store.NextId("genericLinks", "Id");
            var doc = (int?)b["Link_Generic_Configuration_Table_Id"] == 74 ? c.Store.Row("documents", "DocumentId", b["Link_Id"]) : null;
            c.Store.Table("genericLinks").Add(new JObject
            {
                ["Id"] = id, ["Object_Id"] = b["Object_Id"], ["Object_Generic_Configuration_Table_Id"] = b["Object_Generic_Configuration_Table_Id"], ["Generic_Configuration_Key_Id"] = b["Generic_Configuration_Key_Id"],
                ["Link_Id"] = b["Link_Id"], ["Link_Generic_Configuration_Table_Id"] = b["Link_Generic_Configuration_Table_Id"],
                ["Link_Description"] = (string)b["Link_Description"] ?? (string)doc?["FileName"], ["Link_Additional"] = b["Link_Additional"], ["Create_Id"] = c.MultiUserId, ["Create_Date"] = DateTime.Now,
            });
            return new JObject { ["Id"] = id };
        }

        /// <summary>A generic link passes a query filter (a comma list of values) that is absent or holds the link's value.</summary>
        static bool LinkMatches(Call c, JObject link, string filter, string column) =>
            c.Q(filter) == "" || c.Q(filter).Split(',').Contains(link[column]?.ToString());

        static IEnumerable<JObject> CompanySurveys(Call c) =>
            c.Store.Rows("surveys").Where(s => s["MultiId"]?.ToString() == c.MultiId && (bool?)s["Active"] == true);

        static IEnumerable<JObject> MySurveyAssigns(Call c) =>
            c.Store.Rows("surveyAssigns").Where(a => (int)a["MultiUserId"] == c.MultiUserId && (bool?)a["Active"] != false);

        static IEnumerable<JObject> SurveyQuestions(Call c, JToken surveyId) => c.Store.Rows("surveyQuestions").Where(q => q["SurveyId"].ToString() == surveyId.ToString());

        static IEnumerable<JObject> SurveyAnswers(Call c, JToken assignId) => c.Store.Rows("surveyAnswers").Where(a => a["SurveyAssignId"].ToString() == assignId.ToString());

        /// <summary>An assignment as Generic_Survey: Not Started, Part Complete, or Submitted once SubmitAssign was called.</summary>
        static JObject SurveyStatus(Call c, JObject assign)
        {
            var survey = c.Store.Row("surveys", "SurveyId", assign["SurveyId"]);
            var questions = SurveyQuestions(c, assign["SurveyId"]).Count();
            var answered = SurveyAnswers(c, assign["SurveyAssignId"]).Select(a => a["SurveyQuestionId"].ToString()).Distinct().Count();
            return new JObject
            {
                ["SurveyId"] = assign["SurveyId"], ["SurveyAssignId"] = assign["SurveyAssignId"], ["Title"] = survey?["Title"], ["Description"] = survey?["Description"],
                ["Status"] = assign["CompletedDate"]?.Type == JTokenType.Date ? "Submitted" : answered == 0 ? "Not Started" : "Part Complete",
                ["LiveStartDate"] = survey?["LiveStartDate"], ["LiveEndDate"] = survey?["LiveEndDate"], ["CreateDate"] = assign["CreateDate"], ["Active"] = survey?["Active"],
                ["Percentage_Complete"] = questions == 0 ? 0 : Math.Round(100m * answered / questions, 2), ["Display_Type"] = survey?["Display_Type"], ["Multiuserid"] = assign["MultiUserId"],
            };
        }

        /// <summary>LatestStatus of one of the caller's assignments: the survey's sections and questions and the answers given.</summary>
        static JToken SurveyData(Call c)
        {
            var assign = MySurveyAssigns(c).FirstOrDefault(a => a["SurveyAssignId"].ToString() == c.Q("AssignId") && a["SurveyId"].ToString() == c.Q("SurveyId"));
            if (assign == null)
                return null;
            return new JObject
            {
                ["currentAssign"] = new JObject
                {
                    ["id"] = assign["SurveyAssignId"], ["surveyid"] = assign["SurveyId"], ["multiuserid"] = assign["MultiUserId"], ["active"] = true,
                    ["createdate"] = assign["CreateDate"], ["submit_date"] = assign["CompletedDate"],
                },
                ["l_CurrentSections"] = new JArray(c.Store.Rows("surveySections").Where(s => s["SurveyId"].ToString() == assign["SurveyId"].ToString())),
                ["l_CurrentQuestions"] = new JArray(SurveyQuestions(c, assign["SurveyId"])),
                ["l_CurrentAnswers"] = new JArray(SurveyAnswers(c, assign["SurveyAssignId"]).OrderBy(a => (int)a["Id"])),
            };
        }

        /// <summary>Records (or replaces) the answer to a question of the caller's open assignment; answers its id, 0 when refused.</summary>
        static JToken SubmitSurveyAnswer(Call c)
        {
            var assign = MySurveyAssigns(c).FirstOrDefault(a => a["SurveyAssignId"].ToString() == c.Body?["SurveyAssignId"]?.ToString());
            var survey = assign == null ? null : c.Store.Row("surveys", "SurveyId", assign["SurveyId"]);
            var questionId = c.Body?["SurveyQuestionId"]?.ToString();
            if (survey == null || !SurveyQuestions(c, survey["SurveyId"]).Any(q => q["Id"].ToString() == questionId)
                || (assign["CompletedDate"]?.Type == JTokenType.Date && (int?)survey["Display_Type"] != 20))
                return new JObject { ["Id"] = 0 };
            var answer = SurveyAnswers(c, assign["SurveyAssignId"]).FirstOrDefault(a => a["SurveyQuestionId"].ToString() == questionId);
            if (answer == null)
                c.Store.Table("surveyAnswers").Add(answer = new JObject
                {
                    ["Id"] = c.Store.NextId("surveyAnswers", "Id"), ["SurveyAssignId"] = assign["SurveyAssignId"], ["SurveyQuestionId"] = int.Parse(questionId),
                    ["Active"] = true, ["CreateId"] = c.MultiUserId, ["CreateDate"] = DateTime.Now,
                });
            answer["Answer"] = c.Body["Answer"];
            answer["AmendId"] = c.MultiUserId;
            answer["AmendDate"] = DateTime.Now;
            return new JObject { ["Id"] = answer["Id"] };
        }

        /// <summary>Assigns a survey of the company to the caller or one of their staff; answers the new assignment's id (0 when refused).</summary>
        static JToken NewSurveyAssign(Call c)
        {
            var user = c.Store.User(c.QInt("MultiUserId", 0));
            if (!CompanySurveys(c).Any(s => s["SurveyId"].ToString() == c.Q("SurveyId")) || user == null
                || ((int)user["MultiUserId"] != c.MultiUserId && (int?)user["ManagerMultiUserId"] != c.MultiUserId))
                return new JObject { ["Id"] = 0 };
            var id = c.Store.NextId("surveyAssigns", "SurveyAssignId");
            c.Store.Table("surveyAssigns").Add(new JObject
            {
                ["SurveyAssignId"] = id, ["SurveyId"] = int.Parse(c.Q("SurveyId")), ["MultiUserId"] = user["MultiUserId"], ["Active"] = true, ["CreateDate"] = DateTime.Now, ["CompletedDate"] = null,
            });
            return new JObject { ["Id"] = id };
        }
    }
}
