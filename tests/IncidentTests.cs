/*
 * Builds an incident in the ObdeVo app through every tab of its form, saves it, then reopens it
 * from the list and checks that the typed and picked values come back. Its type is given a random
 * suffix, so the list row tapped after saving belongs to this run and not to an incident left by
 * an earlier run. Pickers are found by their numbered line. On tabs with several questions, the
 * search for a picker is narrowed with Section to the text between two phrases of the wanted
 * question, so that the first picker on the page is not taken by mistake.
 */
using System;
using Bravatec.Stubs;
using Xunit;
using static Tests.ScreenText;

namespace Tests
{
    public class IncidentTests
    {
        [Fact]
        public void An_incident_saved_and_reopened_shows_its_values()
        {
            // Six hex characters from a new Guid keep the incident type unique between runs.
            string type = "Flooded cellar " + Guid.NewGuid().ToString("N").Substring(0, 6);
            var screen = SignInTests.SignIn("alice", "alice-pass", () => new ObdeVo.App());
            screen = Tap(screen, "label \"Work\"");
            screen = Tap(screen, "label \"Incidents\"");
            screen = Tap(screen, "label \"Head Office\"");
            screen = Tap(screen, "toolbar \"New\"");
            // Picking "Other (please specify)" shows the Other entry that the next step fills.
            screen = Screen.Do($"pick {Number(screen, "picker")} Other (please specify)");
            screen = Type(screen, "entry (Other)", type);
            screen = Type(screen, "entry ()", "07700900123");
            screen = Tap(screen, "button \"Description\"");
            screen = Screen.Do($"pick {Number(Section(screen, "Location of incident", "description"), "picker")} Cellar");
            screen = Type(screen, "editor", "Water came in under the cellar door overnight.");
            screen = Tap(screen, "button \"Injured Party\"");
            screen = Type(screen, "entry", "Sam Cook");
            screen = Tap(screen, "button \"Follow-Up\"");
            screen = Screen.Do($"pick {Number(Section(screen, "captured on CCTV", "photographs"), "picker")} Yes");
            screen = Tap(screen, "button \"Guest\"");
            screen = Screen.Do($"pick {Number(Section(screen, "wish to be contacted", "fallen ill"), "picker")} Yes");
            screen = Screen.Do($"pick {Number(Section(screen, "related, or work", "in the party"), "picker")} No");
            screen = Tap(screen, "button \"Save\"");
            Assert.Contains("-- alert \"Success\" \"Incident saved successfully\"", screen);
            Screen.Do("answer OK");
            // Back returns from the saved form to the incident list, where the new row is tapped.
            screen = Screen.Do("back");

            screen = Tap(screen, $"row \"{type}\"");

            Assert.Contains("entry \"07700900123\"", screen);
            // A picker's chosen value shows as "= \"...\"" on its line.
            Assert.Contains("= \"Other (please specify)\"", screen);
            Assert.Contains($"entry \"{type}\"", screen);
            screen = Tap(screen, "button \"Description\"");
            Assert.Contains("= \"Cellar\"", screen);
            Assert.Contains("editor \"Water came in under the cellar door overnight.\"", screen);
            screen = Tap(screen, "button \"Injured Party\"");
            Assert.Contains("entry \"Sam Cook\"", screen);
            screen = Tap(screen, "button \"Follow-Up\"");
            Assert.Contains("= \"Yes\"", Section(screen, "captured on CCTV", "photographs"));
            screen = Tap(screen, "button \"Guest\"");
            Assert.Contains("= \"Yes\"", Section(screen, "wish to be contacted", "fallen ill"));
        }
    }
}
