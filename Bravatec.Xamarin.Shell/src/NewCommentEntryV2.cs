/*
 * Lets the user change the text of one of their own comments on an authorisation. The constructor
 * builds the form from the texts it is given, and AuthRefresh supplies the current user. Save then
 * finds the matching comment in the shared activity list and sends the new text to the API. Only
 * after the API accepts it does Save write the text into that list entry and close the page.
 */
using System.Collections.Generic;
using System.Linq;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// Edits the user's comment on an authorisation: the comment is saved through
    /// /v1/authorisations/UpdateAuthAssignComment and changed in the activity list the
    /// authorisation page draws from.
    /// </summary>
    public class NewCommentEntryV2 : MenuContainerPage
    {
        readonly DataManager DataManager;
        readonly AuthorisationAssignV2 aav_Current;
        readonly List<AuthActivity> l_Activities;
        /// <summary>
        /// Holds the text the comment had when the page opened. Save uses it, together with the
        /// entry type and creator, to find which activity entry to update.
        /// </summary>
        readonly string s_Original;
        readonly EditorAutoHeight e_Comment;
        /// <summary>
        /// Save compares each entry's creator with this user's id, so AuthRefresh should run before
        /// the user saves.
        /// </summary>
        MultiUserExtended mu_User;

        public NewCommentEntryV2(DataManager dataManager, string status, AuthorisationAssignV2 assign, string heading, string comment, List<AuthActivity> activities, bool edit) : base(false)
        {
            DataManager = dataManager;
            aav_Current = assign;
            l_Activities = activities;
            s_Original = comment;
            // The edit flag only chooses the title; saving works the same way in both cases.
            Title = edit ? "Edit Comment" : "New Comment";
            BackgroundColor = dataManager.Options.PageBackground;

            e_Comment = new EditorAutoHeight { Text = comment, BackgroundColor = Color.White, TextColor = dataManager.Options.DarkText };
            var btn_Save = new Button { Text = "Save", BackgroundColor = dataManager.Options.ButtonBackground, TextColor = dataManager.Options.ButtonText };
            btn_Save.Clicked += Save;

            Content = new StackLayout
            {
                Padding = 20,
                Spacing = 10,
                Children =
                {
                    new Label { Text = status, TextColor = dataManager.Options.DarkText },
                    new Label { Text = heading, FontAttributes = FontAttributes.Bold, TextColor = dataManager.Options.DarkText },
                    e_Comment,
                    btn_Save
                }
            };
        }

        /// <summary>
        /// Sets the user whose comment is edited; the app version is not needed here.
        /// </summary>
        public void AuthRefresh(MultiUserExtended multiUser, string appVersion)
        {
            mu_User = multiUser;
        }

        async void Save(object sender, System.EventArgs e)
        {
            // An entry matches only if it is a comment, still holds the original text and was
            // created by the current user. When several entries match, the first one is used.
            var entry = l_Activities.FirstOrDefault(a => a.Type == EntryType.Comment && a.EntryContent == s_Original && a.Create_Id == mu_User?.MultiUserId);
            // Nothing is sent if no entry matched, or if the new text is empty or only whitespace.
            if (entry == null || string.IsNullOrWhiteSpace(e_Comment.Text))
            {
                await DisplayAlert("Comment", "Please enter a comment", "OK");
                return;
            }

            // Non-ASCII characters are encoded first, and the result is then percent-escaped so it
            // can travel in the query string.
            var (ok, _) = await DataManager.api.CallApiAsync<IdObj>($"/v1/authorisations/UpdateAuthAssignComment?AssignId={System.Convert.ToInt32(aav_Current.AuthorisationAssignId)}&Comment={System.Uri.EscapeDataString(e_Comment.Text.EncodeNonAsciiCharacters())}&Id={entry.EntryId}&Archived=0", RequestMethod.PUT);
            if (!ok)
            {
                // On failure the fault message is shown and the page stays open with the edited
                // text, so the user can try again.
                DataManager.APIFaultMessage("Authorisations/UpdateAuthAssignComment");
                return;
            }
            // Updating the shared list entry lets the authorisation page show the new text without
            // reloading. It happens only after the API has accepted the change.
            entry.EntryContent = e_Comment.Text;
            await Navigation.PopAsync();
        }
    }
}
