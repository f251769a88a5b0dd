/*
 * Opens Training Record from the Learning channel of ObdeVo.App. It checks that completed courses
 * are listed with a Pass outcome and that an individual account opens the page without a crash
 * line. It also checks that a document too large to upload ends in an error, and that saving again
 * after removing it stores one record. The last test snapshots the trainingRecords and documents
 * rows first, then removes every newer row and deletes the gallery file in its finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bravatec.Stubs;
using Newtonsoft.Json.Linq;
using Xunit;
using static Tests.ScreenText;

namespace Tests
{
    public class TrainingRecordTests
    {
        [Fact]
        public void The_timeline_lists_training_records_with_completed_courses()
        {
            var screen = SignInTests.SignIn("alice", "alice-pass", () => new ObdeVo.App());
            screen = Tap(screen, "label \"Learning\" (tap)");
            screen = Tap(screen, "label \"Training Record\"");

            Assert.Contains("(StatsTimeline)", screen);
            // A line with "* crash" fails the test even though the page opened.
            Assert.DoesNotContain("* crash", screen);
            // Each course label must be directly followed by a numbered label line reading Pass.
            Assert.Matches("label \"First Aid at Work\"\\n\\d+ +label \"Pass\"", screen);
            Assert.Matches("label \"Fire Safety Awareness\"\\n\\d+ +label \"Pass\"", screen);
        }

        [Fact]
        public void An_individual_account_opens_the_training_record_without_a_crash()
        {
            var screen = SignInTests.SignIn("ivy", "ivy-pass", () => new ObdeVo.App());
            screen = Tap(screen, "label \"Learning\" (tap)");
            screen = Tap(screen, "label \"Training Record\"");

            Assert.Contains("(StatsTimeline)", screen);
            Assert.DoesNotContain("* crash", screen);
        }

        [Fact]
        public void A_training_record_whose_large_document_is_refused_says_so_and_saving_again_keeps_one_record()
        {
            // Larger than the app warns about (10 MB) and than the server takes in one request (30,000,000 bytes).
            string description = "Forklift refresher " + Guid.NewGuid().ToString("N").Substring(0, 6);
            AppHost.Init();
            string file = System.IO.Path.Combine(Device.GalleryFolder, "forklift-scan.png");
            System.IO.File.WriteAllBytes(file, new byte[31_000_000]);
            string[] tables = { "trainingRecords", "documents" };
            List<JObject> before;
            // Both tables' current rows are copied into a list under the lock before anything is
            // saved.
            lock (AppHost.Store)
                before = tables.SelectMany(AppHost.Store.Rows).ToList();
            try
            {
                var screen = SignInTests.SignIn("manager", "manager-pass", () => new ObdeVo.App());
                screen = Tap(Tap(screen, "label \"Learning\" (tap)"), "label \"Training Record\"");
                screen = Tap(Tap(screen, "button \"Add Training Record\""), "button \"Add new\"");
                screen = Type(screen, "entry ()", description);
                // Searching from the first "Outcome" on the screen finds the first empty entry
                // after it.
                screen = Screen.Do($"type {Number(screen.Substring(screen.IndexOf("Outcome")), "entry ()")} Pass");
                Tap(Tap(screen, "label \"Documents\""), "button \"Attach Document\"");
                Screen.Do("answer Photos");
                screen = Tap(Screen.Do("answer Gallery"), "button \"Save\"");
                // The first Proceed answers an earlier warning. The answer to the second is the
                // large file warning, and OK on that gives the error.
                Screen.Do("answer Proceed");
                Assert.Contains("-- alert \"Warning\" \"This is a large file.", Screen.Do("answer Proceed"));
                Assert.Contains("-- alert \"Oops...\" \"An error occurred\"", Screen.Do("answer OK"));

                // The document taken off (its cross), Save again saves the same record.
                Tap(Screen.Do("answer OK"), "area (tap)", after: "button \"Save\"");
                Tap(Screen.Do("answer Yes"), "button \"Save\"");
                Screen.Do("answer Proceed");
                Screen.Do("answer Proceed");
                Assert.Contains("-- alert \"Success\" \"Record saved successfully\"", Screen.Do("answer Proceed"));
                Screen.Do("answer OK");
                lock (AppHost.Store)
                    Assert.Single(AppHost.Store.Rows("trainingRecords"), r => (string)r["description"] == description);
            }
            finally
            {
                System.IO.File.Delete(file);
                // Except compares the JObject instances themselves, and ToList copies the new rows
                // before any is removed, so the tables are not changed while they are still being
                // read.
                lock (AppHost.Store)
                    foreach (var row in tables.SelectMany(AppHost.Store.Rows).Except(before).ToList())
                        row.Remove();
            }
        }
    }
}
