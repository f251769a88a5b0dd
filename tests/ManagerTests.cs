/*
 * Tests the manager's side of checklist authorisations, evidence, notes, appraisals and stats,
 * signing in as the staff member where needed to see the result. Most tests reach Staff
 * Authorisations through the Authorisations label that follows "Track your performance". Tap's
 * after argument picks a match only past a given piece of screen text, and Number gives the
 * numbered line a control sits on, so commands can aim at the line before or after it. Tests that
 * seed rows or tokens do so under the AppHost.Store lock. The evidence test records each row it
 * adds and removes those rows in a finally block.
 */
using System.Linq;
using Bravatec.Stubs;
using Newtonsoft.Json.Linq;
using Xunit;
using static Tests.ScreenText;

namespace Tests
{
    /// <summary>The manager's side of checklists and appraisals, and what the staff member then sees.</summary>
    public class ManagerTests
    {
        /// <summary>The manager's sign-off view of Bob Baker's checklist items.</summary>
        static string OpenBobsSignOff()
        {
            // The after argument skips earlier Authorisations matches and takes the one following
            // that heading text.
            var screen = Tap(SignInTests.SignIn("manager", "manager-pass"), "label \"Authorisations\"", after: "Track your performance");
            return Tap(Tap(screen, "label \"Staff Authorisations\""), "label \"Bob Baker\"");
        }

        [Fact]
        public void A_checklist_item_the_manager_signs_off_is_authorised_for_the_staff_member()
        {
            var screen = OpenBobsSignOff();
            Assert.Contains("(AuthsV2StaffSignOffView)", screen);
            // The sign-off image above the item's name.
            screen = Tap(screen, "label \"Fire safety briefing\"");
            // Once signed off, the item leaves the manager's list of items to sign off.
            Assert.DoesNotContain("Fire safety briefing", screen);

            screen = SignInTests.SignIn("bob", "bob-pass");
            screen = Tap(screen, "label \"Authorisations\"", after: "Track your performance");
            screen = Tap(screen, "label \"Health and Safety\"");
            // The folder's only item: its row, below the folder's heading.
            screen = Tap(screen, "area (tap)", after: "label \"0 Folders");

            Assert.Contains("(AuthV2Single)", screen);
            Assert.Contains("label \"Authorised\"", screen);
            // The staff member's view names who authorised the item.
            Assert.Contains("Maria Manning marked as authorised", screen);
        }

        [Fact]
        public void A_folder_of_a_team_member_opened_from_all_team_members_lists_its_items()
        {
            var screen = Tap(SignInTests.SignIn("manager", "manager-pass"), "label \"Authorisations\"", after: "Track your performance");
            screen = Tap(Tap(screen, "label \"Staff Authorisations\""), "label \"Filters\"");
            // The box beside "All Team Members", then the panel's close button.
            screen = Screen.Do("toggle " + (int.Parse(Number(screen, "label \"All Team Members\"")) - 1));
            screen = Tap(screen, "image StreamImageSource", after: "label \"Filters\"");
            screen = Tap(Tap(screen, "label \"Bob Baker\""), "label \"Customer Service\"");

            // The page must load without the stub reporting a crash and must list the folder's
            // item.
            Assert.DoesNotContain("crash", screen);
            Assert.Contains("label \"Handling a refund\"", screen);
        }

        [Fact]
        public void A_session_that_ends_as_the_manager_opens_a_team_member_leads_back_to_sign_in()
        {
            var screen = Tap(SignInTests.SignIn("manager", "manager-pass"), "label \"Authorisations\"", after: "Track your performance");
            screen = Tap(screen, "label \"Staff Authorisations\"");
            lock (AppHost.Store)
                foreach (var token in AppHost.Store.Tokens.Where(t => (int?)t.Value.User["MultiUserId"] == 2001).Select(t => t.Key).ToList())
                    AppHost.Store.Tokens.Remove(token);

            screen = Tap(screen, "label \"Bob Baker\"");

            Assert.DoesNotContain("crash", screen);
            Assert.Contains("(Landing)", screen);
        }

        [Fact]
        public void Evidence_the_manager_uploads_twice_is_listed_in_one_block()
        {
            var screen = OpenBobsSignOff();
            foreach (var file in new[] { "refund-till.png", "refund-receipt.png" })
            {
                // Each file is put in the device gallery before its upload, so the Files answer
                // finds it.
                AppHost.PutInGallery(file);
                // Upload Evidence is taken from the item after the "Handling a refund" label.
                Tap(screen, "Upload Evidence", after: "label \"Handling a refund\"");
                Assert.Contains("\"Evidence has been uploaded\"", Screen.Do("answer Files"));
                screen = Screen.Do("answer OK");
            }

            // Two uploads must share a single "Evidence Uploaded" block, not create two.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(screen, "label \"Evidence Uploaded\""));
            // Both files follow that heading, in upload order. Each shows with text before an
            // underscore ahead of its own name.
            Assert.Matches("label \"Evidence Uploaded\"(\\n.*)+_refund-till.png.*(\\n.*)+_refund-receipt.png", screen);
        }

        [Fact]
        public void A_note_added_or_evidence_deleted_on_one_item_leaves_the_other_items_as_they_were()
        {
            // Each seeded document and link row is kept here so the finally block can remove
            // exactly those rows.
            var added = new System.Collections.Generic.List<JObject>();
            lock (AppHost.Store)
                foreach (var (assign, file) in new[] { (703, "fire-door.png"), (704, "lifting.png") })
                {
                    // A document row, then a link row joining it to an assignment. The two values
                    // pair assignment 703 with fire-door.png and 704 with lifting.png.
                    int doc = AppHost.Store.NextId("documents", "DocumentId");
                    added.Add(new JObject { ["DocumentId"] = doc, ["FileName"] = file, ["CreateId"] = 2001, ["Active"] = 1 });
                    AppHost.Store.Table("documents").Add(added.Last());
                    added.Add(new JObject { ["Id"] = AppHost.Store.NextId("genericLinks", "Id"), ["Object_Id"] = assign, ["Object_Generic_Configuration_Table_Id"] = 76, ["Generic_Configuration_Key_Id"] = 0,
                        ["Link_Id"] = doc, ["Link_Generic_Configuration_Table_Id"] = 74, ["Link_Description"] = file, ["Create_Id"] = 2001 });
                    AppHost.Store.Table("genericLinks").Add(added.Last());
                }
            try
            {
                var screen = Tap(SignInTests.SignIn("manager", "manager-pass"), "label \"Authorisations\"", after: "Track your performance");
                screen = Tap(Tap(screen, "label \"Staff Authorisations\""), "label \"Alice Archer\"");
                // The entry is searched for in the text from "Fire safety briefing" onward, so the
                // note goes into that item's box. The line number found is still the screen's own,
                // because the numbers are part of the text.
                Screen.Do($"type {Number(screen.Substring(screen.IndexOf("Fire safety briefing")), "entry (Type Here")} Shown the fire doors");
                screen = Tap(screen, "button \"Submit\"", after: "Fire safety briefing");
                // The other item's existing note must be untouched, and the new note must appear
                // only once.
                Assert.Contains("label \"Done with Bob on the Saturday shift.\"", screen);
                Assert.Single(System.Text.RegularExpressions.Regex.Matches(screen, "label \"Shown the fire doors\""));

                Tap(screen, "_fire-door.png");
                // Deletion is answered twice, once for each prompt the tap raises.
                Screen.Do("answer Delete");
                screen = Screen.Do("answer Delete");
                Assert.DoesNotContain("_fire-door.png", screen);
                Assert.Contains("_lifting.png", screen);
            }
            finally
            {
                lock (AppHost.Store)
                    foreach (var row in added.Where(r => r.Parent != null))
                        row.Remove();
            }
        }

        [Fact]
        public void An_appraisal_the_manager_assigns_is_in_the_staff_members_list()
        {
            var screen = SignInTests.SignIn("manager", "manager-pass", () => new ObdeVo.App());
            screen = Tap(screen, "label \"Work\" (tap)");
            screen = Tap(screen, "label \"Appraisals\"");
            screen = Tap(screen, "label \"My team\"");
            screen = Tap(screen, "button \"New Appraisal\"");
            // The answer picks the Probation Review form from the choice offered.
            screen = Screen.Do("answer 2) Probation Review");
            Assert.Contains("Select Team Member(s) - Probation Review", screen);
            screen = Type(screen, "entry (Start typing a name)", "bob");
            screen = Tap(screen, "row \"Bob Baker");
            screen = Tap(screen, "button \"Next\"");
            screen = Type(screen, "entry (Start typing a name)", "mar");
            screen = Tap(screen, "row \"Maria Manning");
            screen = Tap(screen, "button \"Start appraisal\"");
            // The confirmation says the assignment is scheduled; the staff member's list is
            // checked after signing in as them.
            Assert.Contains("We've scheduled the assignment of the Probation Review form", screen);
            Screen.Do("answer OK");

            screen = SignInTests.SignIn("bob", "bob-pass", () => new ObdeVo.App());
            screen = Tap(screen, "label \"Work\" (tap)");
            screen = Tap(screen, "label \"Appraisals\"");

            Assert.Contains("Probation Review", screen);
        }

        [Fact]
        public void Ticking_team_members_selects_the_team_and_unticking_one_keeps_the_others()
        {
            var screen = SignInTests.SignIn("manager", "manager-pass", () => new ObdeVo.App());
            screen = Tap(screen, "label \"Work\" (tap)");
            screen = Tap(screen, "label \"Appraisals\"");
            screen = Tap(screen, "label \"My team\"");
            // Each row's checkbox is the line above its name.
            screen = Screen.Do("toggle " + (int.Parse(Number(screen, "label \"Team members\"")) - 1));
            Assert.Contains("label \"2 team members\\nselected\"", screen);

            screen = Screen.Do("toggle " + (int.Parse(Number(screen, "label \"Alice Archer\"")) - 1));

            Assert.Contains("label \"1 team member\\nselected\"", screen);
            // After unticking Alice, Bob's row keeps its ticked checkbox.
            Assert.Matches("checkbox on\\n\\d+   label \"Bob Baker\"", screen);
        }

        [Fact]
        public void The_managers_own_descendant_stats_opened_from_Employees_list_her_staff_and_a_search_finds_one_by_part_of_a_name()
        {
            var screen = Tap(SignInTests.SignIn("manager", "manager-pass"), "label \"Stats\"");
            screen = Tap(screen, "label \"Employees\"");
            // Up to her own row; its second icon opens her descendant stats again.
            screen = Tap(screen, "label \"Maria Manning\"");
            // The line after her row's first tappable image holds the second icon.
            screen = Screen.Do("tap " + (int.Parse(Number(screen, "image StreamImageSource (tap)")) + 1));
            Assert.Contains("(StatsDescendantsV2)", screen);
            Assert.Contains("label \"Alice Archer\"", screen);
            Assert.Contains("label \"Bob Baker\"", screen);

            screen = Type(screen, "entry (Search", "Ali");
            // The search icon after the typed entry runs the search; only Alice's row should
            // remain.
            screen = Tap(screen, "image SvgImageSource", after: "entry \"Ali\"");

            Assert.Contains("label \"Alice Archer\"", screen);
            Assert.DoesNotContain("label \"Bob Baker\"", screen);
        }
    }
}
