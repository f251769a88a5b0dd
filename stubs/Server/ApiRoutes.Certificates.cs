// Stand-in for the Bravatec API, certificates: a certificate for each completed course assignment
// (GetMultiUserPassDatesResult) of a user, of the caller's staff or of staff on one product, or of an
// individual account (GetSingleUserPassDatesResult), and the viewer session that a certificate download opens.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Bravatec.Stubs.Server
{
    public static partial class ApiRoutes
    {
        static readonly (string Verbs, string Path, bool Open, Func<Call, JToken> Answer)[] CertificatesRest =
        {
            ("GET", "/v1/stats/MultiUserCertificates", false, c => new JArray(Certificates(c).Where(p => (int)p["MultiUserId"] == c.QInt("MultiUserId", c.MultiUserId)))),
            ("GET", "/v1/stats/Descendants", false, c => new JArray(Certificates(c).Where(p => p["MultiUserId"].ToString() != c.MultiUserId.ToString()))),
            ("POST", "/v1/stats/DescendantsCertsByProduct", false, c => new JArray(Certificates(c).Where(p => p["ProductId"].ToString() == c.Q("ProductId")
                && c.Body is JArray staff && staff.Any(u => u.ToString() == p["MultiUserId"].ToString())))),
            ("GET", "/v1/stats/SingleUserPassDates", false, c => new JArray(SinglePassDates(c))),
            ("POST", "/v1/stats/DownloadCertificate", false, DownloadCertificate),
            ("GET", "/v1/misc/Descendants", false, c => new JArray(c.Store.Rows("users").Where(u => IsBelow(c, u, c.MultiUserId)).Select(u => Summary(c, u)))),
        };

        /// <summary>Certificates the caller may see (their own and their staff's): one per completed course assignment; CertId is the assignment's row number.</summary>
        static IEnumerable<JObject> Certificates(Call c) => c.Store.Rows("courseAssigns").Select((a, i) => (a, i))
            .Where(x => (string)x.a["CurrentStatus"] == "Complete" && x.a["CompletedDate"]?.Type == JTokenType.Date)
            .Where(x => (int)x.a["MultiUserId"] == c.MultiUserId || IsBelow(c, c.Store.User((int)x.a["MultiUserId"]), c.MultiUserId))
            .Select(x => new JObject
            {
                ["CertId"] = x.i + 1, ["MultiUserId"] = x.a["MultiUserId"], ["ProductId"] = x.a["ProductId"], ["CustomCourseId"] = x.a["CustomCourseId"],
                ["EventCourseId"] = 0, ["FakedPass"] = x.a["FakedPass"] ?? 0, ["PassDate"] = x.a["CompletedDate"],
            });

        /// <summary>An individual account's certificates (GetSingleUserPassDatesResult): one per course it passed.</summary>
        static IEnumerable<JObject> SinglePassDates(Call c) => SingleAssigns(c).Where(a => Passed(a) && a["CompletedDate"]?.Type == JTokenType.Date)
            .Select(a => new JObject { ["SingleId"] = a["SingleId"], ["ProductId"] = a["ProductId"], ["PassDate"] = a["CompletedDate"] });

        /// <summary>Opens a viewer session for one of the caller's visible certificates (CertsListView, an individual account's by SingleId and ProductId); answers its id, the SessionId of Certificate.ashx.</summary>
        static JToken DownloadCertificate(Call c)
        {
            var cert = (int?)c.Body?["SingleId"] > 0
                ? SinglePassDates(c).FirstOrDefault(p => p["SingleId"].ToString() == c.Body["SingleId"].ToString() && p["ProductId"].ToString() == c.Body["ProductId"]?.ToString())
                : Certificates(c).FirstOrDefault(p => p["CertId"].ToString() == c.Body?["CertId"]?.ToString() && p["MultiUserId"].ToString() == c.Body?["MultiUserId"]?.ToString());
            if (cert == null)
                return null;
            var id = Store.NewId();
            cert["SessionId"] = id;
            cert["Created"] = DateTime.Now;
            c.Store.Table("certificateSessions").Add(cert);
            return id;
        }
    }
}
