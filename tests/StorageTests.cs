/*
 * Checks files the app reaches through AppHost's storage: a photo attached to a training record, a
 * library PDF and a library folder. The photo must be listed when the record is reopened and
 * download with the gallery file's exact bytes. The PDF must open as a web view showing its text.
 * In the folder test, rows are added to and removed from the shared store under its lock.
 */
using System;
using System.Net.Http;
using System.Text.RegularExpressions;
using Bravatec.Stubs;
using Newtonsoft.Json.Linq;
using Xunit;
using static Tests.ScreenText;

namespace Tests
{
    public class StorageTests
    {
        [Fact]
        public void A_photo_saved_with_a_staff_members_training_record_is_listed_and_opens_when_the_record_is_reopened()
        {
            // Eight hex digits of a new Guid make the file name unique per run. The description
            // carries the same name, so this record's label differs from earlier runs'.
            string photo = "evidence-" + Guid.NewGuid().ToString("N").Substring(0, 8), record = "Fire marshal course " + photo;
            var picture = AppHost.PutInGallery(photo + ".png");
            var screen = SignInTests.SignIn("manager", "manager-pass");
            screen = Tap(screen, "label \"Stats\"");
            screen = Tap(screen, "label \"Descendants\"");
            screen = Tap(screen, "label \"Alice Archer\"");
            screen = Tap(screen, "label \"Timeline\"");
            screen = Tap(screen, "button \"Add Training Record\"");
            screen = Tap(screen, "button \"Add new\"");
            // The form has several entries, so Section cuts the screen to the lines from the
            // Description label to the Start Date label, and Number takes the first entry there.
            // The unclosed quote lets the text match the start of the label.
            screen = Screen.Do($"type {Number(Section(screen, "label \"Description", "label \"Start Date"), "entry")} {record}");
            screen = Screen.Do($"type {Number(Section(screen, "label \"Outcome", "label \"Supplier"), "entry")} Pass");
            screen = Tap(screen, "label \"Documents\"");
            screen = Tap(screen, "button \"Attach Document\"");
            screen = Screen.Do("answer Photos");
            screen = Screen.Do("answer Gallery");
            screen = Tap(screen, "button \"Save\"");
            // The dates left at today and the empty comments are each confirmed.
            while (screen.Contains("-- alert \"Warning\""))
                screen = Screen.Do("answer Proceed");
            Assert.Contains("-- alert \"Success\" \"Record saved successfully\"", screen);
            screen = Screen.Do("answer OK");

            screen = Tap(screen, $"label \"{record}\"");
            screen = Tap(screen, "label \"Documents\"");

            Assert.Contains($"label \"{photo}.png\"", screen);
            // The search for a line ending in (tap) starts at the document's label line, so that
            // line is tapped if it takes taps, else the next one below that does.
            screen = Tap(screen, "(tap)", after: $"label \"{photo}.png\"");
            // The URL must end in /storage/documents/, digits, an underscore and the photo name,
            // such as ".../storage/documents/57_evidence-1a2b3c4d.png".
            var url = Regex.Match(screen, @"web (\S+/storage/documents/\d+_" + photo + @"\.png)").Groups[1].Value;
            Assert.Equal(picture, new HttpClient().GetByteArrayAsync(url).Result);
        }

        [Fact]
        public void A_library_pdf_opens_with_its_content()
        {
            var screen = SignInTests.SignIn("alice", "alice-pass");
            screen = Tap(screen, "label \"Bookshelf\"");
            screen = Tap(screen, "label \"Health and Safety\"");
            screen = Tap(screen, "label \"Fire evacuation plan\"");

            Assert.Contains("web " + AppHost.Url + "/storage/resources/411_fire-evacuation.pdf", screen);
            Assert.Contains("text \"On hearing the alarm, stop work and leave by the nearest fire exit.\"", screen);
        }

        [Fact]
        public void A_library_folder_of_subfolders_shows_when_only_its_last_subfolder_is_empty()
        {
            // Opening (39002) and Closing (39003) sit under Store Operations (39001). The only pdf
            // points at 39002 and nothing points at 39003, so Closing is the empty last subfolder
            // that must stay hidden.
            var rows = new (string Table, JObject Row)[]
            {
                ("resourceCategories", JObject.Parse("{resourcecategoryid:39001,multiid:1001,description:'Store Operations',parentcategoryid:0,active:1}")),
                ("resourceCategories", JObject.Parse("{resourcecategoryid:39002,multiid:1001,description:'Opening',parentcategoryid:39001,active:1}")),
                ("resourceCategories", JObject.Parse("{resourcecategoryid:39003,multiid:1001,description:'Closing',parentcategoryid:39001,active:1}")),
                ("resources", JObject.Parse("{resourceid:39011,multiid:1001,resourcetype:'Category',description:'Store Operations',resourcecategoryid:0,active:1}")),
                ("resources", JObject.Parse("{resourceid:39012,multiid:1001,resourcetype:'Category',description:'Opening',resourcecategoryid:39001,active:1}")),
                ("resources", JObject.Parse("{resourceid:39013,multiid:1001,resourcetype:'Category',description:'Closing',resourcecategoryid:39001,active:1}")),
                ("resources", JObject.Parse("{resourceid:39021,multiid:1001,resourcetype:'pdf',filename:'opening.pdf',description:'Opening checklist',resourcecategoryid:39002,active:1}")),
            };
            lock (AppHost.Store)
                foreach (var (table, row) in rows)
                    AppHost.Store.Table(table).Add(row);
            try
            {
                var screen = Tap(SignInTests.SignIn("bob", "bob-pass"), "label \"Bookshelf\"");
                screen = Tap(screen, "label \"Store Operations\"");

                Assert.Contains("label \"Opening\"", screen);
                Assert.DoesNotContain("label \"Closing\"", screen);
            }
            finally
            {
                // The same JObject instances that were added are removed, even after a failed
                // assertion.
                lock (AppHost.Store)
                    foreach (var (_, row) in rows)
                        row.Remove();
            }
        }
    }
}
