// Stand-in for the Bravatec API, training records: a user's own records of training (TrainingRecord) and the
// timeline of those and completed courses (TrainingRecordResults), from the seed's trainingRecords and courseAssigns.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Bravatec.Stubs.Server
{
    public static partial class ApiRoutes
    {
        static readonly (string Verbs, string Path, bool Open, Func<Call, JToken> Answer)[] TrainingRecordsRest =
        {
            ("GET", "/v1/stats/LoadTrainingRecord", false, LoadTrainingRecord),
            ("GET", "/v1/misc/TrainingRecord", false, c => CanSeeRecords(c, c.QInt("MuId", 0))
                ? new JArray(c.Store.Rows("trainingRecords").Where(r => (int)r["multiuserid"] == c.QInt("MuId", 0)
                    && (c.Q("TrainingRecordId") == "" || r["trainingrecordid"].ToString() == c.Q("TrainingRecordId")))) : null),
            ("POST,DELETE", "/v1/misc/TrainingRecord", false, SaveTrainingRecord),
            ("GET", "/v1/misc/TrainingRecordValue", false, TrainingRecordValues),
        };

        /// <summary>One's own records, and those of the staff who report to one.</summary>
        static bool CanSeeRecords(Call c, int multiUserId) => multiUserId == c.MultiUserId || (int?)c.Store.User(multiUserId)?["ManagerMultiUserId"] == c.MultiUserId;

        static string RecordDate(JToken date) => date == null || date.Type == JTokenType.Null ? null : ((DateTime)date).ToString("yyyy-MM-ddTHH:mm:ss");

        /// <summary>The timeline (MIRIVOTrainingRecord rows): the user's live training records and completed courses.</summary>
        static JToken LoadTrainingRecord(Call c)
        {
            var muid = c.QInt("MultiUserId", c.MultiUserId);
            if (!CanSeeRecords(c, muid))
                return null;
            var records = c.Store.Rows("trainingRecords").Where(r => (int)r["multiuserid"] == muid && (int?)r["active"] != 0).ToList();
            var company = (string)c.Store.Row("companies", "MultiId", c.Store.User(muid)?["MultiId"])?["CompanyName"];
            return new JObject
            {
                ["l_TrainingRecordDocuments"] = new JArray(c.Store.Rows("documents").Where(d => string.Equals((string)d["DocumentType"], "TrainingRecord", StringComparison.OrdinalIgnoreCase) && (int?)d["Active"] == 1
                    && records.Any(r => r["trainingrecordid"].ToString() == d["ItemId"]?.ToString()))
                    .Select(d => new JObject { ["DocumentType"] = d["DocumentType"], ["TrainingRecordId"] = d["ItemId"] })),
                ["l_MIRIVOTrainingRecords"] = new JArray(records.Select(r => new JObject
                {
                    ["ProductId"] = 0, ["MultiUserId"] = muid, ["Description"] = r["description"], ["Supplier"] = r["supplier"] ?? "", ["Outcome"] = r["outcome"],
                    ["StartDate"] = RecordDate(r["startdate"]), ["EndDate"] = RecordDate(r["enddate"]),
                }).Concat(c.Store.Rows("courseAssigns").Where(a => (int)a["MultiUserId"] == muid && (string)a["CurrentStatus"] == "Complete").Select(a => new JObject
                {
                    ["ProductId"] = a["ProductId"], ["MultiUserId"] = muid, ["Description"] = c.Store.Row("products", "ProductId", a["ProductId"])?["Title"], ["Supplier"] = company ?? "",
                    ["Outcome"] = "Pass", ["StartDate"] = RecordDate(a["FirstAccessed"] ?? a["AssignedDate"]), ["EndDate"] = RecordDate(a["CompletedDate"]),
                }))),
            };
        }

        /// <summary>POST saves a TrainingRecord (id 0: a new one), DELETE archives one; answers {Id}.</summary>
        static JToken SaveTrainingRecord(Call c)
        {
            var b = c.Body as JObject;
            if (b == null || !CanSeeRecords(c, (int)(b["multiuserid"] ?? 0)) || string.IsNullOrWhiteSpace((string)b["description"]))
                return null;
            var row = c.Store.Row("trainingRecords", "trainingrecordid", (int)(b["trainingrecordid"] ?? 0));
            if (c.Http.Request.Method == "DELETE")
            {
                if (row == null)
                    return null;
                row["active"] = 0;
                row["amendid"] = c.MultiUserId;
                row["amenddate"] = DateTime.Now;
                return new JObject { ["Id"] = row["trainingrecordid"] };
            }
            if (row == null)
            {
                c.Store.Table("trainingRecords").Add(row = new JObject { ["trainingrecordid"] = c.Store.NextId("trainingRecords", "trainingrecordid"), ["createid"] = c.MultiUserId, ["createdate"] = DateTime.Now });
            }
            else if (row["multiuserid"].ToString() != b["multiuserid"].ToString())
                return null;
            foreach (var key in new[] { "multiuserid", "description", "startdate", "enddate", "outcome", "supplier", "department", "location", "comments", "productid" })
                row[key] = b[key];
            row["active"] = 1;
            row["amendid"] = c.MultiUserId;
            row["amenddate"] = DateTime.Now;
            return new JObject { ["Id"] = row["trainingrecordid"] };
        }

        /// <summary>Values already used in the company's records, for the form's suggestions: 1 Description, 2 Outcome, 3 Supplier, 4 Department, 5 Location.</summary>
        static JToken TrainingRecordValues(Call c)
        {
            var multiId = c.Store.User(c.QInt("MuId", c.MultiUserId))?["MultiId"]?.ToString();
            var rows = c.Store.Rows("trainingRecords").Where(r => c.Store.User((int)r["multiuserid"])?["MultiId"].ToString() == multiId).ToList();
            return new JArray(new[] { "description", "outcome", "supplier", "department", "location" }.SelectMany((key, i) =>
                rows.Select(r => (string)r[key]).Where(v => !string.IsNullOrWhiteSpace(v)).Distinct().Select(v => new JObject { ["Type_Id"] = i + 1, ["Value"] = v })));
        }
    }
}
