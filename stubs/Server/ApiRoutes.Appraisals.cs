// Stand-in for the Bravatec API, appraisals: a user's appraisal assignments (AppraisalAssignView), an
// appraisal's sections, questions, answers and objectives (AppraisalData), and the answers, objectives
// and status changes the app saves; the manager's side: who may start which appraisal (visibility
// configuration: type 1 employees, 2 managers, 3 line managers, each a user group), a team member's
// assignments, the people search, and assigning (allocation) or changing the managers of an assignment;
// all from the seed's appraisal tables and the calls made since start.
using System;
using System.Collections.Generic;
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
            ("GET", "/v2/appraisals/Visible", false, c => VisibleAppraisals(c, 1, c.MultiUserId)),
            ("POST", "/v2/appraisals/Visible/Team", false, VisibleTeamAppraisals),
            ("GET", "/v2/appraisals/visibility/{id:int}", false, c => ResultsetOf(AppraisalConfigs(c, c.Route("id")).Select(v => TypedItem(v, AppraisalConfigType)))),
            ("GET", "/v2/appraisals/assigns/{muid:int}", false, EmployeeAppraisalAssigns),
            ("GET", "/v2/appraisals/Start/Search/{id:int}", false, SearchAppraisalPeople),
            ("POST", "/v2/appraisals/assign/{id:int}", false, StartOwnAppraisal),
            ("GET", "/v2/appraisals/configuration/unassigned/all/{id:int}/{count:int}", false, UnassignedAppraisalStaff),
            ("POST", "/v2/appraisals/{id:int}/allocation", false, AllocateAppraisal),
            ("GET", "/v2/appraisals/{id:int}/allocation/{assignId:int}", false, c => ResultsetOf(AppraisalAssign(c, c.Route("assignId")) is JObject a && a["AppraisalId"].ToString() == c.Route("id")
                ? new[] { AppraisalAllocation(c, a) } : new JObject[0])),
            ("PUT", "/v2/appraisals/{id:int}/allocation", false, ChangeAllocations),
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

        const string AppraisalConfigType = "Bravatec.Core.Models.Api.Appraisal.Appraisal_Config_Visibility, Bravatec.Core";

        /// <summary>An item of a Resultset (its Items are typed by an interface): a copy that names its class in "$type".</summary>
        static JObject TypedItem(JObject row, string type)
        {
            var o = new JObject { ["$type"] = type };
            o.Merge(row.DeepClone());
            return o;
        }

        static JObject ResultsetOf(IEnumerable<JObject> items)
        {
            var list = items.ToList();
            return new JObject { ["Items"] = new JArray(list), ["Summary"] = new JObject { ["Total_Count"] = list.Count } };
        }

        /// <summary>An appraisal's visibility configuration (Appraisal_Config_Visibility), each row with the appraisal's title and its group's name and size.</summary>
        static IEnumerable<JObject> AppraisalConfigs(Call c, object appraisalId) =>
            c.Store.Rows("appraisalConfigVisibility").Where(v => v["appraisalid"].ToString() == appraisalId?.ToString()
                && c.Store.Row("appraisals", "AppraisalId", v["appraisalid"])?["MultiId"]?.ToString() == c.MultiId).Select(v =>
            {
                var o = (JObject)v.DeepClone();
                o["title"] = c.Store.Row("appraisals", "AppraisalId", v["appraisalid"])?["Title"];
                o["usergroupname"] = c.Store.Row("userGroups", "id", v["objectid"])?["description"];
                o["membercount"] = c.Store.Rows("users").Count(u => InConfig(u, v));
                return o;
            });

        /// <summary>Whether the user is in the config's user group.</summary>
        static bool InConfig(JObject user, JObject config) => user["UserGroupIds"]?.Any(g => g.ToString() == config["objectid"].ToString()) == true;

        static bool InConfigType(Call c, object appraisalId, int configType, int multiUserId) =>
            c.Store.User(multiUserId) is JObject u && AppraisalConfigs(c, appraisalId).Any(v => (int)v["configtypeid"] == configType && InConfig(u, v));

        /// <summary>The open appraisals of the caller's company in which the user takes the given part, one row (Appraisal_Config_Visibility) each.</summary>
        static JArray VisibleAppraisals(Call c, int configType, int multiUserId, Func<JObject, bool> more = null) =>
            new JArray(c.Store.Rows("appraisals").Where(a => a["MultiId"]?.ToString() == c.MultiId
                    && !(a["EndDate"]?.Type == JTokenType.Date && (DateTime)a["EndDate"] < DateTime.Today)
                    && InConfigType(c, a["AppraisalId"], configType, multiUserId) && (more == null || more(a)))
                .Select(a => new JObject
                {
                    ["id"] = a["AppraisalId"],
                    ["appraisalid"] = a["AppraisalId"],
                    ["configtypeid"] = configType,
                    ["title"] = a["Title"],
                    ["hasmanager"] = AppraisalConfigs(c, a["AppraisalId"]).Any(v => (int)v["configtypeid"] == 2) ? 1 : 0,
                    ["haslinemanager"] = AppraisalConfigs(c, a["AppraisalId"]).Any(v => (int)v["configtypeid"] == 3) ? 1 : 0,
                }));

        /// <summary>Payload: none, or the team members picked (List&lt;Multiuser&gt;); the appraisals the caller may start as their manager, for all of them.</summary>
        static JToken VisibleTeamAppraisals(Call c)
        {
            var picked = c.Body?.Children<JObject>().Select(m => (int?)m["id"] ?? 0).Distinct().ToList() ?? new List<int>();
            return VisibleAppraisals(c, 2, c.MultiUserId, a => picked.All(m => IsStaffOf(c, m) && InConfigType(c, a["AppraisalId"], 1, m)));
        }

        /// <summary>A team member's assignments (List&lt;AssignView&gt;, camelCase names), for their managers up the line or a party to them.</summary>
        static JToken EmployeeAppraisalAssigns(Call c)
        {
            int muid = int.Parse(c.Route("muid"));
            return new JArray(c.Store.Rows("appraisalAssigns").Where(a => (int)a["EmployeeMultiUserId"] == muid && (IsStaffOf(c, muid) || IsAppraisalParty(c, a)))
                .Select(a => AssignView(c, a)).Select(v => new JObject(v.Properties().Select(p => new JProperty(char.ToLowerInvariant(p.Name[0]) + p.Name.Substring(1), p.Value)))));
        }

        /// <summary>
        /// People the caller may pick for a part (TypeId 1 team member, 2 manager, 3 line manager) of the appraisal, whose
        /// name holds the search term (SearchResultEmployee); team members are the caller's own staff.
        /// </summary>
        static JToken SearchAppraisalPeople(Call c)
        {
            var appraisalId = c.Route("id");
            int type = c.QInt("TypeId", 1);
            string term = c.Q("searchTerm").Trim();
            return new JArray(c.Store.Rows("users").Where(u => (int?)u["Active"] != 0 && InConfigType(c, appraisalId, type, (int)u["MultiUserId"])
                    && (type != 1 || IsStaffOf(c, (int)u["MultiUserId"])) && c.Store.FullName(u["MultiUserId"]).Contains(term, StringComparison.OrdinalIgnoreCase))
                .OrderBy(u => (string)u["Surname"]).Select(u => new JObject
                {
                    ["id"] = u["MultiUserId"],
                    ["multiId"] = u["MultiId"],
                    ["firstname"] = u["Firstname"],
                    ["surname"] = u["Surname"],
                    ["position"] = c.Store.Row("positions", "PositionId", u["PositionId"])?["Description"],
                    ["siteMultiId"] = u["SiteId"],
                    ["site"] = c.Store.Row("sites", "SiteId", u["SiteId"])?["Description"],
                    ["division"] = c.Store.Row("divisions", "DivisionId", u["DivisionId"])?["Description"],
                    ["active"] = true,
                }));
        }

        /// <summary>A new assignment of the appraisal, its first answers awaited from the employee.</summary>
        static JObject NewAppraisalAssign(Call c, object appraisalId, int employee, int manager, int? lineManager)
        {
            var row = new JObject
            {
                ["AppraisalAssignId"] = c.Store.NextId("appraisalAssigns", "AppraisalAssignId"),
                ["AppraisalId"] = int.Parse(appraisalId.ToString()),
                ["EmployeeMultiUserId"] = employee,
                ["ManagerMultiUserId"] = manager,
                ["ManagerAnswerMuid"] = manager,
                ["LineManagerMultiUserId"] = lineManager,
                ["AppraisalStatus"] = "Awaiting Employee",
                ["AssignDate"] = DateTime.Today,
                ["CompleteDate"] = null,
                ["MeetingDate"] = null,
                ["MeetingLocation"] = null,
                ["ArchivedDate"] = null,
                ["ArchivedById"] = null,
            };
            c.Store.Table("appraisalAssigns").Add(row);
            return row;
        }

        /// <summary>Payload Allocation_Request: the caller starts the appraisal for themselves with the manager picked; answers the assignment (AppraisalAssign).</summary>
        static JToken StartOwnAppraisal(Call c)
        {
            var appraisalId = c.Route("id");
            int manager = c.Body?["managerUsers"]?.Values<int>().FirstOrDefault() ?? 0;
            int? lineManager = c.Body?["signOffManagerUsers"]?.Values<int>().Cast<int?>().FirstOrDefault();
            if (!InConfigType(c, appraisalId, 1, c.MultiUserId) || !InConfigType(c, appraisalId, 2, manager) || manager == c.MultiUserId)
                return null;
            var a = NewAppraisalAssign(c, appraisalId, c.MultiUserId, manager, lineManager);
            return new JObject
            {
                ["appraisalassignid"] = a["AppraisalAssignId"],
                ["appraisalid"] = a["AppraisalId"],
                ["employeemultiuserid"] = a["EmployeeMultiUserId"],
                ["managermultiuserid"] = a["ManagerMultiUserId"],
                ["linemanagermultiuserid"] = a["LineManagerMultiUserId"],
                ["appraisalstatus"] = a["AppraisalStatus"],
                ["assigndate"] = a["AssignDate"],
            };
        }

        /// <summary>The caller's staff who may take the appraisal and have no assignment of it yet (AssignedConfiguration).</summary>
        static JToken UnassignedAppraisalStaff(Call c)
        {
            var appraisalId = c.Route("id");
            var staff = c.Store.Rows("users").Where(u => IsStaffOf(c, (int)u["MultiUserId"]) && InConfigType(c, appraisalId, 1, (int)u["MultiUserId"])).ToList();
            var unassigned = staff.Where(u => !c.Store.Rows("appraisalAssigns").Any(a => a["AppraisalId"].ToString() == appraisalId && (int)a["EmployeeMultiUserId"] == (int)u["MultiUserId"])).ToList();
            return new JObject
            {
                ["configItem"] = new JArray(unassigned.Select(u => new JObject { ["multiuserid"] = u["MultiUserId"], ["name"] = c.Store.FullName(u["MultiUserId"]), ["active"] = true,
                    ["position"] = c.Store.Row("positions", "PositionId", u["PositionId"])?["Description"], ["sitename"] = c.Store.Row("sites", "SiteId", u["SiteId"])?["Description"] })),
                ["assignedCount"] = staff.Count - unassigned.Count,
                ["unassignedCount"] = unassigned.Count,
                ["overallCount"] = staff.Count,
            };
        }

        /// <summary>
        /// Payload Allocation_Request: assigns the appraisal to the staff picked, with the manager (and line manager) picked;
        /// answers the allocation's id, or "User does not have permissions" when the caller may not assign it to them.
        /// </summary>
        static JToken AllocateAppraisal(Call c)
        {
            var appraisalId = c.Route("id");
            var staff = c.Body?["staffUsers"]?.Values<int>().Distinct().ToList() ?? new List<int>();
            int manager = c.Body?["managerUsers"]?.Values<int>().FirstOrDefault() ?? 0;
            int? lineManager = c.Body?["signOffManagerUsers"]?.Values<int>().Cast<int?>().FirstOrDefault();
            if (staff.Count == 0 || !InConfigType(c, appraisalId, 2, c.MultiUserId) || !InConfigType(c, appraisalId, 2, manager)
                || (lineManager.HasValue && !InConfigType(c, appraisalId, 3, lineManager.Value))
                || staff.Any(m => !IsStaffOf(c, m) || !InConfigType(c, appraisalId, 1, m)))
                return "User does not have permissions";
            bool duplicates = (bool?)c.Body["allowDuplicates"] == true;
            var assigned = staff.Where(m => duplicates || !c.Store.Rows("appraisalAssigns").Any(a => a["AppraisalId"].ToString() == appraisalId && (int)a["EmployeeMultiUserId"] == m))
                .Select(m => NewAppraisalAssign(c, appraisalId, m, manager, lineManager)["AppraisalAssignId"]).ToList();
            int id = c.Store.NextId("appraisalAllocations", "AllocationId");
            c.Store.Table("appraisalAllocations").Add(new JObject { ["AllocationId"] = id, ["AppraisalId"] = int.Parse(appraisalId), ["AssignIds"] = new JArray(assigned), ["CreateId"] = c.MultiUserId, ["CreateDate"] = DateTime.Now });
            return id;
        }

        /// <summary>An assignment as an allocation (Allocation): who, their site and position, and the managers.</summary>
        static JObject AppraisalAllocation(Call c, JObject a)
        {
            var employee = c.Store.User((int)a["EmployeeMultiUserId"]);
            return TypedItem(new JObject
            {
                ["id"] = a["AppraisalAssignId"],
                ["employeeid"] = a["EmployeeMultiUserId"],
                ["employeename"] = c.Store.FullName(a["EmployeeMultiUserId"]),
                ["employeesite"] = c.Store.Row("sites", "SiteId", employee?["SiteId"]) is JObject s ? new JObject { ["id"] = s["SiteId"], ["name"] = s["Description"] } : null,
                ["employeeposition"] = c.Store.Row("positions", "PositionId", employee?["PositionId"]) is JObject p ? new JObject { ["id"] = p["PositionId"], ["description"] = p["Description"] } : null,
                ["managerid"] = a["ManagerMultiUserId"],
                ["managername"] = c.Store.FullName(a["ManagerMultiUserId"]),
                ["linemanagerid"] = a["LineManagerMultiUserId"],
                ["linemanagername"] = a["LineManagerMultiUserId"]?.Type == JTokenType.Integer ? c.Store.FullName(a["LineManagerMultiUserId"]) : null,
                ["status"] = a["AppraisalStatus"],
                ["assigndate"] = a["AssignDate"],
                ["completeddate"] = a["CompleteDate"],
                ["meetinglocation"] = a["MeetingLocation"],
                ["meetingdate"] = a["MeetingDate"],
            }, "Bravatec.Core.Models.Api.Appraisal.Allocation, Bravatec.Core");
        }

        /// <summary>Payload List&lt;Allocation&gt;: new managers (and line managers) for assignments of the appraisal the caller is party to; answers them as saved.</summary>
        static JToken ChangeAllocations(Call c)
        {
            var changed = new List<JObject>();
            foreach (var al in c.Body?.Children<JObject>() ?? Enumerable.Empty<JObject>())
            {
                var a = AppraisalAssign(c, al["id"]);
                if (a == null || a["AppraisalId"].ToString() != c.Route("id")
                    || (al["managerid"]?.Type == JTokenType.Integer && !InConfigType(c, a["AppraisalId"], 2, (int)al["managerid"]))
                    || (al["linemanagerid"]?.Type == JTokenType.Integer && !InConfigType(c, a["AppraisalId"], 3, (int)al["linemanagerid"])))
                    continue;
                if (al["managerid"]?.Type == JTokenType.Integer)
                    a["ManagerMultiUserId"] = a["ManagerAnswerMuid"] = al["managerid"];
                if (al["linemanagerid"]?.Type == JTokenType.Integer)
                    a["LineManagerMultiUserId"] = al["linemanagerid"];
                changed.Add(AppraisalAllocation(c, a));
            }
            return ResultsetOf(changed);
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
