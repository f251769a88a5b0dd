/*
 * Checks the typed comment, posts it to the assignment, and on success adds it to the local
 * activity list without reloading from the server. The button and the saving indicator cover the
 * request, and the indicator is hidden on both the failure and the success path.
 */
using System;
using System.Threading.Tasks;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public partial class AuthV2Single : MenuContainerPage
    {
        /// <summary>
        /// Posts the typed comment on the assignment (/v1/authorisations/CreateAuthAssignComment)
        /// and adds it to the activity list as the user's new comment.
        /// </summary>
        async Task AddAACActivity(Button button, string comment)
        {
            // A blank or whitespace-only comment stops here, before the button or the indicator is
            // touched.
            if (string.IsNullOrWhiteSpace(comment))
            {
                await DisplayAlert("Comment", "Please enter a comment", "OK");
                return;
            }

            button.IsEnabled = false;
            // The chained assignment sets IsRunning first and then IsVisible, both to true.
            ai_CommentSaving.IsVisible = ai_CommentSaving.IsRunning = true;
            // The comment is escaped for the query string so spaces, ampersands and similar
            // characters cannot split the parameters; Archived is always sent as 0.
            var (ok, id) = await dataManager.api.CallApiAsync<IdObj>($"/v1/authorisations/CreateAuthAssignComment?AssignId={Convert.ToInt32(currentAuthAssign.AuthorisationAssignId)}&Comment={Uri.EscapeDataString(comment.EncodeNonAsciiCharacters())}&Archived=0", RequestMethod.POST);
            button.IsEnabled = true;
            // A missing id counts as a failure as well, because id.Id is read when the entry is
            // built.
            if (!ok || id == null)
            {
                ai_CommentSaving.IsVisible = false;
                dataManager.APIFaultMessage("Authorisations/CreateAuthAssignComment");
                return;
            }

            var user = dataManager.MultiUser;
            // The new entry is built from the signed-in user and the server's new id, so the
            // comment shows without another list request.
            l_AuthActivities.Add(new AuthActivity
            {
                EntryDate = DateTime.Now,
                Type = EntryType.Comment,
                Create_Id = user.MultiUserId,
                EntryId = id.Id,
                EntryContent = comment,
                NewPost = true,
                BGColour = Color.FromHex("FAFAFB"),
                HeaderColour = dataManager.Options.DarkText,
                EntryHeading = user.Firstname + " " + user.Surname + " commented",
                EntryInitials = user.Firstname?.Substring(0, 1) + user.Surname?.Substring(0, 1)
            });
            HideCommentSavingIndicator();
        }
    }
}
