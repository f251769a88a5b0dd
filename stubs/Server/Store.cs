// Stand-in for the Bravatec database: the seed (seed.json) held in memory, with the sign-in tokens
// and app sessions that the calls since start have made.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace Bravatec.Stubs.Server
{
    public class Store
    {
        /// <summary>Table of the seed's generic configuration rows keyed to an application.</summary>
        public const int ApplicationsTable = 79, MultiTable = 1, MultiUserTable = 17;

        public readonly JObject Data;
        /// <summary>Sign-in token -> the user it belongs to (a users row, or a singles row for an individual account) and whether "remember me" was ticked.</summary>
        public readonly Dictionary<string, (JObject User, bool Persistent)> Tokens = new();
        /// <summary>App session id -> what opened it (SessionActions or the Authenticate web method).</summary>
        public readonly Dictionary<string, JObject> Sessions = new();

        public Store(string seedPath)
        {
            Data = JObject.Parse(File.ReadAllText(seedPath));
            // Each area's own seed file beside it (seed.<area>.json) adds its rows to the tables of the same name.
            foreach (var more in Directory.GetFiles(Path.GetDirectoryName(Path.GetFullPath(seedPath)), "seed.*.json").OrderBy(f => f, StringComparer.Ordinal))
                foreach (var (table, rows) in JObject.Parse(File.ReadAllText(more)))
                    if (rows is JArray list)
                        foreach (var row in list)
                            Table(table).Add(row);
            // Seed dates may be written relative to the day the server starts: "today", "today-3", "today+10".
            foreach (var v in Data.Descendants().OfType<JValue>().Where(v => v.Type == JTokenType.String).ToList())
            {
                var m = Regex.Match((string)v, @"^today([+-]\d+)?$");
                if (m.Success)
                    v.Value = DateTime.SpecifyKind(DateTime.Today, DateTimeKind.Unspecified).AddDays(m.Groups[1].Success ? int.Parse(m.Groups[1].Value) : 0);
            }
        }

        public JArray Table(string name) => (JArray)(Data[name] ??= new JArray());

        public IEnumerable<JObject> Rows(string table) => Table(table).Children<JObject>();

        public JObject Row(string table, string key, object value) => Rows(table).FirstOrDefault(r => r[key]?.ToString() == value?.ToString());

        public JObject User(int multiUserId) => Row("users", "MultiUserId", multiUserId);

        /// <summary>The user a row (a course key, a certificate) names: its individual account when it has a SingleId, else its multi-user.</summary>
        public JObject UserOf(JObject row) => row["SingleId"]?.Type == JTokenType.Integer ? Row("singles", "SingleId", row["SingleId"]) : User((int)row["MultiUserId"]);

        public string FullName(JToken multiUserId) => User((int)multiUserId) is JObject u ? u["Firstname"] + " " + u["Surname"] : null;

        /// <summary>The next free id of a table: one more than the largest in its key column.</summary>
        public int NextId(string table, string key) => Rows(table).Select(r => (int)r[key]).DefaultIfEmpty(0).Max() + 1;

        public IEnumerable<JObject> GenericConfiguration(int table, object parentId, int? key = null) =>
            Rows("genericConfiguration").Where(r => (int)r["Generic_Configuration_Table_Id"] == table
                && r["Parent_Id"].ToString() == parentId.ToString()
                && (key == null || (int)r["Generic_Configuration_Key_Id"] == key));

        public static string NewId() => Guid.NewGuid().ToString("N");
    }
}
