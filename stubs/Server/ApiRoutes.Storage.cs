// Stand-in for the Bravatec API's file storage (its blob containers) and the calls around it: stored files by
// container and name, served at /storage/{container}/{file} from the seed's files (storage/{container}/{file} beside
// seed.json) and from uploads (UploadFile; a file's chunks are added to it until the caller's End... call finishes it:
// documents, news media, social posts, profile pictures); the documents list and their removal; and the certificate document
// (Certificate.ashx) made from a certificate viewer session.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.StaticFiles;
using Newtonsoft.Json.Linq;

namespace Bravatec.Stubs.Server
{
    public static partial class ApiRoutes
    {
        const int ProfileUploadTable = 2;

        static readonly (string Verbs, string Path, bool Open, Func<Call, JToken> Answer)[] StorageRest =
        {
            // Sent as POST, and as GET with the multipart body by the profile picture (UserProfile.cs).
            ("GET,POST", "/v1/misc/UploadFile", false, UploadFile),
            ("POST", "/v1/misc/InsertDocument", false, InsertDocument),
            ("DELETE", "/v1/misc/EndDocumentUpload", false, EndDocumentUpload),
            ("GET", "/v1/misc/Documents", false, Documents),
            ("PUT,POST,PATCH", "/v1/misc/DeactivateDocument", false, DeactivateDocument),
            ("GET,POST", "/v1/profile/CreateUpload", false, CreateUpload),
            ("POST,PUT", "/v1/profile/EndUpload", false, EndProfileUpload),
            ("PUT", "/v1/news/EndNewsUpload", false, EndNewsUpload),
            ("PUT", "/v1/misc/EndUserUpload", false, EndUserUpload),
        };

        /// <summary>Who owns the item a document of a type is attached to (table, its key, its owner's column); it is that user's document too.</summary>
        static readonly Dictionary<string, (string Table, string Key, string Owner)> DocumentItems = new(StringComparer.OrdinalIgnoreCase)
        {
            ["TrainingRecord"] = ("trainingRecords", "trainingrecordid", "multiuserid"),
        };

        static readonly FileExtensionContentTypeProvider ContentTypes = new();

        /// <summary>The stored files and the certificate document: open addresses, as the storage's own links are.</summary>
        static void MapStorage(WebApplication app, Store store)
        {
            app.MapGet("/storage/{container}/{file}", (string container, string file) =>
            {
                byte[] bytes;
                lock (store)
                    bytes = StoredFile(store, container, file);
                if (bytes == null)
                    return Results.NotFound();
                return Results.Bytes(bytes, ContentTypes.TryGetContentType(file, out var type) ? type : "application/octet-stream", enableRangeProcessing: true);
            });

            app.MapGet("/xconsole/Certificate.ashx", (HttpContext http) =>
            {
                lock (store)
                {
                    var cert = store.Row("certificateSessions", "SessionId", http.Request.Query["SessionId"].ToString());
                    if (cert == null)
                        return Results.Content("<!DOCTYPE html><html><body><p>This certificate is not available.</p></body></html>", "text/html", null, StatusCodes.Status404NotFound);
                    var user = store.UserOf(cert);
                    var course = (int)cert["ProductId"] > 0 ? store.Row("products", "ProductId", cert["ProductId"]) : store.Row("products", "CustomCourseId", cert["CustomCourseId"]);
                    var company = store.Row("companies", "MultiId", user["MultiId"]);
                    return Results.Bytes(Pdf("Certificate of Completion", "This is to certify that", $"{user["Firstname"]} {user["Surname"]}", "has successfully completed",
                        (string)course?["Title"], "on " + ((DateTime)cert["PassDate"]).ToString("d MMMM yyyy"), (string)company?["CompanyName"]), "application/pdf");
                }
            });
        }

        /// <summary>A stored file: the last finished upload under that name, else the seeded one; null when there is none.</summary>
        static byte[] StoredFile(Store store, string container, string filename)
        {
            var upload = store.Rows("storage").LastOrDefault(f => !(bool)f["Uploading"] && string.Equals((string)f["Container"], container, StringComparison.OrdinalIgnoreCase) && (string)f["Filename"] == filename);
            if (upload != null)
                return (byte[])upload["Content"];
            var seeded = Path.Combine(AppContext.BaseDirectory, "storage", container.ToLowerInvariant(), filename);
            return Path.GetFileName(filename) == filename && File.Exists(seeded) ? File.ReadAllBytes(seeded) : null;
        }

        /// <summary>The caller's upload of a file still being sent; null when there is none.</summary>
        static JObject OpenUpload(Call c, string container, Func<string, bool> filename) => c.Store.Rows("storage").LastOrDefault(f => (bool)f["Uploading"]
            && string.Equals((string)f["Container"], container, StringComparison.OrdinalIgnoreCase) && filename((string)f["Filename"]) && (int)f["CreateId"] == c.MultiUserId);

        /// <summary>Finishes the caller's upload of a file: from now on it is served. Answers its address, null when nothing was sent.</summary>
        static string EndUpload(Call c, string container, Func<string, bool> filename)
        {
            var upload = OpenUpload(c, container, filename);
            if (upload == null)
                return null;
            upload["Uploading"] = false;
            upload["Date"] = DateTime.Now;
            return StorageUrl(c, container, (string)upload["Filename"]);
        }

        /// <summary>Multipart files (field name: the item's id, file name: the stored name) into ?Container=: a new upload, or a further chunk of
        /// the caller's upload of that name that is not finished yet. A finished file of another user's is not replaced.</summary>
        static JToken UploadFile(Call c)
        {
            var container = c.Q("Container").ToLowerInvariant();
            var files = c.Http.Request.HasFormContentType ? c.Http.Request.Form.Files.ToList() : new List<IFormFile>();
            if (container == "" || files.Count == 0)
                return false;
            foreach (var file in files)
            {
                var name = Path.GetFileName(file.FileName);
                using var bytes = new MemoryStream();
                file.CopyTo(bytes);
                var upload = OpenUpload(c, container, n => n == name);
                if (upload != null)
                {
                    upload["Content"] = new JValue(((byte[])upload["Content"]).Concat(bytes.ToArray()).ToArray());
                    continue;
                }
                if (c.Store.Rows("storage").Any(f => (string)f["Container"] == container && (string)f["Filename"] == name && (int)f["CreateId"] != c.MultiUserId))
                    return false;
                c.Store.Table("storage").Add(new JObject
                {
                    ["Container"] = container, ["Filename"] = name, ["Content"] = new JValue(bytes.ToArray()), ["Uploading"] = true, ["CreateId"] = c.MultiUserId, ["Date"] = DateTime.Now,
                });
            }
            return true;
        }

        /// <summary>Payload Documents: a document record of the caller's (DocumentType, ItemId, FileName without extension), inactive until its
        /// file is uploaded and EndDocumentUpload finishes it. Answers {Id}, the id the file is stored under ("{Id}_{name}.{extension}").</summary>
        static JToken InsertDocument(Call c)
        {
            if (!(c.Body is JObject b) || string.IsNullOrWhiteSpace((string)b["FileName"]))
                return null;
            var id = c.Store.NextId("documents", "DocumentId");
            c.Store.Table("documents").Add(new JObject
            {
                ["DocumentId"] = id, ["DocumentName"] = b["DocumentName"], ["DocumentType"] = b["DocumentType"], ["FileName"] = b["FileName"], ["FileExtension"] = b["FileExtension"],
                ["ItemId"] = (int?)b["ItemId"] ?? 0, ["MultiUserId"] = (int?)b["MultiUserId"] ?? c.MultiUserId, ["CreateId"] = c.MultiUserId, ["Active"] = 0,
                ["DefaultDocument"] = (bool?)b["DefaultDocument"] ?? false, ["UploadDate"] = null,
            });
            return new JObject { ["Id"] = id };
        }

        /// <summary>Finishes the file "{Id}_{FileName}.{FileExtension}" of the caller's document Id and makes the document live under that
        /// name; answers the file's address, null when the document or its file is missing.</summary>
        static JToken EndDocumentUpload(Call c)
        {
            var doc = c.Store.Rows("documents").FirstOrDefault(d => d["DocumentId"]?.ToString() == c.Q("Id") && (int?)d["CreateId"] == c.MultiUserId && (int?)d["Active"] == 0);
            var filename = c.Q("FileName") + (c.Q("FileExtension") == "" ? "" : "." + c.Q("FileExtension"));
            var url = doc == null ? null : EndUpload(c, "documents", n => n == doc["DocumentId"] + "_" + filename);
            if (url == null)
                return null;
            doc["FileName"] = filename;
            doc["FileExtension"] = c.Q("FileExtension");
            doc["UploadDate"] = DateTime.Now;
            doc["Active"] = 1;
            return url;
        }

        /// <summary>Live documents of the caller's company (Documents, newest first) of a user (MultiUserId; -1: anyone's), with DocumentType
        /// Container and attached to ItemId (0: to nothing), each when given. A user's documents are those they hold and those attached to their items;
        /// a document no user holds (an event's) is the company's of whoever added it.</summary>
        static JToken Documents(Call c)
        {
            int user = c.QInt("MultiUserId", c.MultiUserId);
            return new JArray(c.Store.Rows("documents").Where(d => (int?)d["Active"] == 1
                    && c.Store.User((int?)d["MultiUserId"] ?? (int?)d["CreateId"] ?? 0)?["MultiId"].ToString() == c.MultiId)
                .Where(d => c.Q("Container") == "" || string.Equals((string)d["DocumentType"], c.Q("Container"), StringComparison.OrdinalIgnoreCase))
                .Where(d => c.Q("ItemId") == "" || d["ItemId"].ToString() == c.Q("ItemId"))
                .Where(d => user == -1 || (int?)d["MultiUserId"] == user || DocumentItems.TryGetValue((string)d["DocumentType"] ?? "", out var item)
                    && (int?)c.Store.Row(item.Table, item.Key, d["ItemId"])?[item.Owner] == user)
                .OrderByDescending(d => (DateTime?)d["UploadDate"])
                .Select(d => { var o = (JObject)d.DeepClone(); o["AzureUrl"] = StorageUrl(c, "documents", d["DocumentId"] + "_" + d["FileName"]); return o; }));
        }

        /// <summary>Deactivates the caller's live document DocumentId: it is no longer listed (Documents, checklist evidence). Answers [{Id}],
        /// 404 when the caller has no such document.</summary>
        static JToken DeactivateDocument(Call c)
        {
            var doc = c.Store.Rows("documents").FirstOrDefault(d => d["DocumentId"]?.ToString() == c.Q("DocumentId") && (int?)d["CreateId"] == c.MultiUserId && (int?)d["Active"] == 1);
            if (doc == null)
                return Answer(Results.StatusCode(StatusCodes.Status404NotFound));
            doc["Active"] = 0;
            return new JArray(new JObject { ["Id"] = doc["DocumentId"] });
        }

        /// <summary>Starts a picture upload for a record (ParentId) of a table (TableId): 2 the caller's own profile, 17 a team. Answers {Id}, the
        /// name its file is stored under in userprofilepics ("{Id}.{extension}").</summary>
        static JToken CreateUpload(Call c)
        {
            if (c.QInt("TableId", 0) == ProfileUploadTable && c.QInt("ParentId", 0) != c.MultiUserId)
                return null;
            var id = c.Store.NextId("profileUploads", "Id");
            c.Store.Table("profileUploads").Add(new JObject
            {
                ["Id"] = id, ["ParentId"] = c.QInt("ParentId", 0), ["TableId"] = c.QInt("TableId", 0), ["Filename"] = null, ["CreateId"] = c.MultiUserId, ["Create_Date"] = DateTime.Now,
            });
            return new JObject { ["Id"] = id };
        }

        /// <summary>Finishes the picture of the caller's upload Id; a profile's becomes the user's picture. Answers the picture's address.</summary>
        static JToken EndProfileUpload(Call c)
        {
            var row = c.Store.Rows("profileUploads").FirstOrDefault(u => u["Id"].ToString() == c.Q("Id") && (int)u["CreateId"] == c.MultiUserId);
            var url = row == null ? null : EndUpload(c, "userprofilepics", n => Path.GetFileNameWithoutExtension(n) == row["Id"].ToString());
            if (url == null)
                return null;
            row["Filename"] = url.Substring(url.LastIndexOf('/') + 1);
            if ((int)row["TableId"] == ProfileUploadTable)
                c.User["ProfileUrl"] = url;
            return url;
        }

        /// <summary>Payload News_View: the media file "{NewsId}_{NewsContent}" of the caller's news item is finished and becomes its content; the item goes live.</summary>
        static JToken EndNewsUpload(Call c)
        {
            var news = c.Store.Row("news", "NewsId", c.Body?["NewsId"]);
            string content = (string)c.Body?["NewsContent"];
            var url = news == null || (int)news["CreateId"] != c.MultiUserId ? null : EndUpload(c, "newsmedia", n => n == news["NewsId"] + "_" + content);
            if (url != null)
            {
                news["NewsContent"] = content;
                news["Active"] = 1;
            }
            return url;
        }

        /// <summary>The file "{Id}.{FileType}" of the caller's post Id is finished and becomes the post's file.</summary>
        static JToken EndUserUpload(Call c)
        {
            var post = c.Store.Row("userUploads", "Id", c.Q("Id"));
            var url = post == null || (int)post["MultiUserId"] != c.MultiUserId ? null : EndUpload(c, "social", n => n == post["Id"] + "." + c.Q("FileType"));
            if (url != null)
            {
                post["FileType"] = c.Q("FileType");
                post["UploadEndDate"] = DateTime.Now;
            }
            return url;
        }

        /// <summary>A one-page PDF: a title, then a line of text for each further argument.</summary>
        static byte[] Pdf(string title, params string[] lines)
        {
            static string Text(string s) => "(" + (s ?? "").Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") Tj\n";
            var content = "BT\n/F1 22 Tf\n72 760 Td\n" + Text(title) + "/F1 13 Tf\n" + string.Concat(lines.Select(l => "0 -28 Td\n" + Text(l))) + "ET";
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 5 0 R >> >> /Contents 4 0 R >>",
                $"<< /Length {Encoding.Latin1.GetByteCount(content)} >>\nstream\n{content}\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(Encoding.Latin1.GetByteCount(pdf.ToString()));
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            int xref = Encoding.Latin1.GetByteCount(pdf.ToString());
            pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n").Append(string.Concat(offsets.Select(o => $"{o:D10} 00000 n \n")));
            pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return Encoding.Latin1.GetBytes(pdf.ToString());
        }
    }
}
