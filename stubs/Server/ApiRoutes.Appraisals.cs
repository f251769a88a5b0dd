// Stand-in for the Bravatec API, appraisals: a user's appraisal assignments (AppraisalAssignView), an
// appraisal's sections, questions, answers and objectives (AppraisalData), and the answers, objectives
// and status changes the app saves, from the seed's appraisal tables and the calls made since start.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Bravatec.Stubs.Server
{
    public static partial class ApiRoutes
    {
        static readonly (string Verbs, string Path, bool Open, Func<Call, JToken> Answer)[] AppraisalsRest =
        {
            ("GET", "/v1/appraisals/assign", false, c => new JObject
            {
                ["l_Assigns"] = new JArray(c.Store.Rows("appraisalAssigns").Where(a => IsAppraisalParty(c, a)).Select(a => AssignView(c, a))),
                ["l_Links"] = new JArray(),
            }),
            ("GET", "/v2/appraisals/Visible", false, c => CompanyRows(c, "appraisalVisibility")),
            ("POST", "/v2/appraisals/Visible/Team", false, c => CompanyRows(c, "appraisalTeamVisibility")),
            ("POST", "/v2/appraisals/assign/employees/paged", false, AppraisalEmployees),
            ("GET", "/v1/appraisals/IntroductionAndSignOffProcess", false, AppraisalIntro),
            ("GET", "/v1/appraisals/AppraisalData", false, AppraisalData),
            ("POST", "/v1/appraisals/Answer", false, SaveAppraisalAnswer),
            ("POST", "/v1/appraisals/Objective", false, SaveAppraisalObjective),
            ("POST", "/v1/appraisals/ManagerMultiUserId", false, UpdateAppraisalAssign),
            ("POST", "/v1/appraisals/assign/archive", false, ArchiveAppraisalAssign),
        };

        static bool IsAppraisalParty(Call c, JObject assign) =>
            new[] { "EmployeeMultiUserId", "ManagerMultiUserId", "LineManagerMultiUserId" }.Any(k => (int?)assign[k] == c.MultiUserId);

        static JObject AppraisalAssign(Call c, object assignId) =>
            c.Store.Row("appraisalAssigns", "AppraisalAssignId", assignId) is JObject a && IsAppraisalParty(c, a) ? a : null;

        /// <summary>An assignment joined with its appraisal and the people's names and places (AppraisalAssignView).</summary>
        static JObject AssignView(Call c, JObject a)
        {
            var o = (JObject)a.DeepClone();
            var appraisal = c.Store.Row("appraisals", "AppraisalId", a["AppraisalId"]);
            var employee = c.Store.User((int)a["EmployeeMultiUserId"]);
            var manager = c.Store.User((int)a["ManagerMultiUserId"]);
            o["Title"] = appraisal?["Title"];
            o["AppraisalTerm"] = appraisal?["AppraisalTerm"];
            o["Introduction"] = appraisal?["Introduction"];
            o["MultiId"] = appraisal?["MultiId"];
            o["AppraisalEnded"] = appraisal?["EndDate"]?.Type == JTokenType.Date && (DateTime)appraisal["EndDate"] < DateTime.Today ? 1 : 0;
            o["Employee"] = c.Store.FullName(a["EmployeeMultiUserId"]);
            o["EmployeeMultiId"] = employee?["MultiId"];
            o["EmployeeSiteId"] = employee?["SiteId"];
            o["EmployeeDivisionId"] = employee?["DivisionId"];
            o["EmployeePositionId"] = employee?["PositionId"];
            o["Manager"] = manager == null ? null : c.Store.FullName(a["ManagerMultiUserId"]);
            o["ManagerPositionId"] = manager?["PositionId"];
            o["LineManager"] = a["LineManagerMultiUserId"]?.Type == JTokenType.Integer ? c.Store.FullName(a["LineManagerMultiUserId"]) : null;
            return o;
        }

        /// <summary>The caller's staff, 100 a page, each with how many appraisals are assigned to them (a Resultset of Employee).</summary>
        static JToken AppraisalEmployees(Call c)
        {
            var staff = c.Store.Rows("users").Where(u => (int?)u["ManagerMultiUserId"] == c.MultiUserId).OrderBy(u => (string)u["Surname"]).ToList();
            return new JObject
            {
                ["Items"] = new JArray(staff.Skip((c.QInt("page", 1) - 1) * 100).Take(100).Select(u => new JObject
                {
                    ["$type"] = "Bravatec.Core.Models.Api.Appraisal.Employee, Bravatec.Core",
                    ["id"] = u["MultiUserId"],
                    ["firstname"] = u["Firstname"],
                    ["surname"] = u["Surname"],
                    ["appraisalassigncount"] = c.Store.Rows("appraisalAssigns").Count(a => (int)a["EmployeeMultiUserId"] == (int)u["MultiUserId"]),
                    ["position"] = c.Store.Row("positions", "PositionId", u["PositionId"]) is JObject p ? new JObject { ["id"] = p["PositionId"], ["description"] = p["Description"] } : null,
                })),
                ["Summary"] = new JObject { ["Total_Count"] = staff.Count },
            };
        }

        static JToken AppraisalIntro(Call c)
        {
            var appraisal = c.Store.Row("appraisals", "AppraisalId", c.Q("AppraisalId"));
            if (appraisal == null)
                return null;
            return new JObject
            {
                ["gn_Note"] = appraisal["Introduction"] == null ? null : new JObject { ["Note"] = appraisal["Introduction"] },
                ["l_Links"] = appraisal["SignOffProcess"] == null ? new JArray()
                    : new JArray(new JObject { ["Object_Id"] = appraisal["AppraisalId"], ["Link_Description"] = appraisal["SignOffProcess"] }),
            };
        }

        /// <summary>The appraisal's sections and questions, the assignment's answers and the employee's active objectives.</summary>
        static JToken AppraisalData(Call c)
        {
            var assign = AppraisalAssign(c, c.Q("AppraisalAssignId"));
            if (assign == null || assign["AppraisalId"].ToString() != c.Q("AppraisalId"))
                return null;
            return new JObject
            {
                ["l_Sections"] = new JArray(c.Store.Rows("appraisalSections").Where(s => s["appraisalid"].ToString() == c.Q("AppraisalId"))),
                ["l_Questions"] = new JArray(c.Store.Rows("appraisalQuestions").Where(q => q["appraisalid"].ToString() == c.Q("AppraisalId"))),
                ["l_Answers"] = new JArray(c.Store.Rows("appraisalAnswers").Where(a => a["appraisalassignid"].ToString() == c.Q("AppraisalAssignId"))),
                ["l_Objectives"] = new JArray(c.Store.Rows("appraisalObjectives").Where(o => (int)o["MultiUserId"] == (int)assign["EmployeeMultiUserId"] && (int)o["Active"] == 1)),
            };
        }

        /// <summary>Payload AppraisalAnswers: the caller's own answer to a question of an assignment they are party to; answers its id (IdObj).</summary>
        static JToken SaveAppraisalAnswer(Call c)
        {
            var assign = AppraisalAssign(c, c.Body?["appraisalassignid"]);
            if (assign == null || (int?)c.Body["multiuserid"] != c.MultiUserId
                || !c.Store.Rows("appraisalQuestions").Any(q => q["appraisalquestionid"].ToString() == c.Body["appraisalquestionid"]?.ToString() && q["appraisalid"].ToString() == assign["AppraisalId"].ToString()))
                return null;
            var row = c.Store.Rows("appraisalAnswers").FirstOrDefault(a => a["appraisalassignid"].ToString() == assign["AppraisalAssignId"].ToString()
                && a["appraisalquestionid"].ToString() == c.Body["appraisalquestionid"].ToString() && (int)a["multiuserid"] == c.MultiUserId);
            if (row == null)
                c.Store.Table("appraisalAnswers").Add(row = new JObject
                {
                    ["appraisalanswerid"] = c.Store.NextId("appraisalAnswers", "appraisalanswerid"),
                    ["appraisalquestionid"] = c.Body["appraisalquestionid"],
                    ["multiuserid"] = c.MultiUserId,
                    ["appraisalassignid"] = assign["AppraisalAssignId"],
                    ["create_id"] = c.MultiUserId,
                    ["create_date"] = DateTime.Now,
                });
            row["answervalue"] = c.Body["answervalue"];
            row["comments"] = c.Body["comments"];
            row["answeroveridden"] = c.Body["answeroveridden"];
            row["amend_id"] = c.MultiUserId;
            row["amend_date"] = DateTime.Now;
            return new JObject { ["Id"] = row["appraisalanswerid"] };
        }

        /// <summary>Payload AppraisalObjectives: adds (id 0) or updates an objective of an assignment the caller is party to; answers [{Id}].</summary>
        static JToken SaveAppraisalObjective(Call c)
        {
            var o = c.Body as JObject;
            var id = (int?)o?["AppraisalObjectiveId"] ?? 0;
            var row = id == 0 ? null : c.Store.Row("appraisalObjectives", "AppraisalObjectiveId", id);
            var assign = AppraisalAssign(c, (row ?? o)?["CreatedOnAppraisalAssignId"]);
            if (assign == null || (id != 0 && row == null))
                return null;
            if (row == null)
            {
                c.Store.Table("appraisalObjectives").Add(row = new JObject { ["AppraisalObjectiveId"] = c.Store.NextId("appraisalObjectives", "AppraisalObjectiveId") });
                o["CreatedOnAppraisalAssignId"] = assign["AppraisalAssignId"];
                o["MultiUserId"] = assign["EmployeeMultiUserId"];
                o["Active"] = 1;
            }
            foreach (var p in o.Properties().Where(p => !new[] { "AppraisalObjectiveId", "CreatedOnAppraisalAssignId", "MultiUserId" }.Contains(p.Name) || row[p.Name] == null))
                row[p.Name] = p.Value;
            row["AmendId"] = c.MultiUserId;
            return new JArray(new JObject { ["Id"] = row["AppraisalObjectiveId"] });
        }

        /// <summary>Payload AppraisalAssignView: the assignment's new status, manager, line manager and meeting; true when saved.</summary>
        static JToken UpdateAppraisalAssign(Call c)
        {
            var assign = AppraisalAssign(c, c.Body?["AppraisalAssignId"]);
            if (assign == null)
                return false;
            foreach (var k in new[] { "AppraisalStatus", "ManagerMultiUserId", "LineManagerMultiUserId", "LineManComments", "MeetingDate", "MeetingLocation" })
                if (c.Body[k] != null)
                    assign[k] = c.Body[k];
            assign["CompleteDate"] = (string)assign["AppraisalStatus"] != "Complete" ? JValue.CreateNull() : assign["CompleteDate"]?.Type == JTokenType.Date ? assign["CompleteDate"] : new JValue(DateTime.Now);
            return true;
        }

        /// <summary>Archives an assignment for the user (Restore=1 takes it out of the archive); answers its id (IdObj).</summary>
        static JToken ArchiveAppraisalAssign(Call c)
        {
            var assign = AppraisalAssign(c, c.Q("AppraisalAssignId"));
            if (assign == null)
                return null;
            var restore = c.Q("Restore") == "1" || string.Equals(c.Q("Restore"), "true", StringComparison.OrdinalIgnoreCase);
            assign["ArchivedDate"] = restore ? JValue.CreateNull() : new JValue(DateTime.Now);
            assign["ArchivedById"] = restore ? JValue.CreateNull() : new JValue(c.MultiUserId);
            return new JObject { ["Id"] = assign["AppraisalAssignId"] };
        }
    }
}
