/*
 * Handles taps on evidence and comment entries in an authorisation's activity list. All three
 * handlers use the page's current Entry. Opening evidence finds the record in the parent page's
 * evidence list, asks the API for a storage URL and hands it to GetAzureStorageUrlCompleted.
 * Editing a comment swaps its icons for an inline editor with Cancel and Save buttons in the same
 * grid, then restores them on cancel or successful save. Deleting evidence or a comment posts to
 * the API, removes the entry from the local lists and redraws through DrawActivity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public partial class AuthV2Single : MenuContainerPage
    {
        /// <summary>
        /// Offers Open and Delete when the current multi-user created the entry, and only Open
        /// otherwise.
        /// </summary>
        private async void Tap_OpenEvidence_Tapped(object sender, EventArgs e)
        {
            if (Entry.Create_Id == dataManager.MultiUser.MultiUserId)
            {
                // DisplayActionSheet returns the chosen button's text, so "Back" or a dismissed
                // sheet matches neither branch and nothing happens.
                var ans = await this.DisplayActionSheet("Choose an action for this evidence", "Back", null, "Open", "Delete");
                if (ans == "Open")
                {
                    // Picks the employee or staff evidence list from the view flags and matches
                    // Link_Id to the entry id; with neither flag set gl_Clicked is null and
                    // nothing opens.
                    gl_Clicked = b_EmployeeView ? ParentPage.l_UserAuthEvidence.FirstOrDefault(t => t.Link_Id == Entry.EntryId) : (b_ManagerView ? ParentPage.l_StaffAuthEvidence.FirstOrDefault(t => t.Link_Id == Entry.EntryId) : null);
                    if (gl_Clicked != null)
                    {
                        EvidenceType = true;
                        // The blob name is Link_Id, an underscore, then the entry content. Result
                        // waits for the task, and Item2 is the returned dictionary.
                        var response = Task.Run(async () => await dataManager.api.CallApiAsync<Dictionary<string, string>>(
                            "/v1/news/AzureUrl?ContainerName=documents&Filename=" + gl_Clicked.Link_Id + "_" + Entry.EntryContent,
                            RequestMethod.GET
                            )).Result.Item2;
                        // An empty dictionary gives an empty URL; otherwise the first entry's
                        // value is used.
                        var s_Url = response.Count <= 0 ? "" : response.First().Value;
                        GetAzureStorageUrlCompleted(s_Url);
                    }
                }
                else if (ans == "Delete")
                {
                    // DisplayAlert returns true only when the "Delete" button is chosen.
                    var b_Delete = await DisplayAlert("Delete Evidence?", "Once you delete your evidence, it cannot be undone", "Delete", "Cancel");
                    if (b_Delete)
                    {
                        // Deactivates the document by the entry id before the evidence and
                        // activity are removed locally.
                        var response = await dataManager.api.CallApiAsync<IdObj>($"/v1/misc/DeactivateDocument?DocumentId={Entry.EntryId}", RequestMethod.POST);
                        // The evidence record is looked up again here with the same view-dependent
                        // rule used for Open.
                        gl_Clicked = b_EmployeeView ? ParentPage.l_UserAuthEvidence.FirstOrDefault(t => t.Link_Id == Entry.EntryId) : (b_ManagerView ? ParentPage.l_StaffAuthEvidence.FirstOrDefault(t => t.Link_Id == Entry.EntryId) : null);
                        ParentPage.l_UserAuthEvidence.Remove(gl_Clicked);
                        l_AuthActivities.Remove(Entry);
                        // Redraws the activity list so the removed entry disappears.
                        DrawActivity();
                    }
                }
            }
            else
            {
                // Users who did not create the entry can only open it.
                var ansEmp = await this.DisplayActionSheet("Choose an action for this evidence", "Back", null, "Open");
                if (ansEmp == "Open")
                {
                    gl_Clicked = b_EmployeeView ? ParentPage.l_UserAuthEvidence.FirstOrDefault(t => t.Link_Id == Entry.EntryId) : (b_ManagerView ? ParentPage.l_StaffAuthEvidence.FirstOrDefault(t => t.Link_Id == Entry.EntryId) : null);
                    if (gl_Clicked != null)
                    {
                        EvidenceType = true;
                        var response = Task.Run(async () => await dataManager.api.CallApiAsync<Dictionary<string, string>>(
                            "/v1/news/AzureUrl?ContainerName=documents&Filename=" + gl_Clicked.Link_Id + "_" + Entry.EntryContent,
                            RequestMethod.GET
                            )).Result.Item2;
                        var s_Url = response.Count <= 0 ? "" : response.First().Value;
                        GetAzureStorageUrlCompleted(s_Url);
                    }
                }
            }
        }
        /// <summary>
        /// Replaces the tapped comment's edit and delete icons with an inline editor and Cancel and
        /// Save buttons in the same grid.
        /// </summary>
        private async void Tap_EditComment_Tapped(object sender, EventArgs e)
        {
            // The sender is the tapped edit icon, and its Parent is cast to Grid, so any other
            // parent throws here.
            var editComment = (CachedImageExtended)sender;

            editComment.IsVisible = false;
            var g_Parent = (Grid)editComment.Parent;
            // The comment text and the delete icon are found by ClassId. If the label is missing,
            // no editor is added and the icons stay hidden.
            Label lbl_Child = (Label)g_Parent.Children.FirstOrDefault(f => f.ClassId == "EntryContent");
            CachedImageExtended img_Delete = (CachedImageExtended)g_Parent.Children.FirstOrDefault(f => f.ClassId == "delete");
            if (img_Delete != null)
            {
                img_Delete.IsVisible = false;
            }

            if (lbl_Child != null)
            {
                // The editor starts with the label's current text.
                var e_Edit = new EditorAutoHeight
                {
                    BackgroundColor = Device.RuntimePlatform == "Android" ? Color.FromHex("f9f9f9") : Color.White,
                    PlaceholderColor = Color.Gray,
                    FontSize = 16,
                    TextColor = dataManager.Options.DarkText,
                    Text = lbl_Child.Text,
                    AutomationId = "ath_EditCommentEntry"
                };
                // Places the editor in row 1, spanning columns 0 to 2.
                g_Parent.Children.Add(e_Edit, 0, 3, 1, 2);
                // Adds an auto-height row for the buttons.
                g_Parent.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });

                var btn_Cancel = new Button
                {
                    Text = "Cancel",
                    BackgroundColor = dataManager.Options.LightGrey,
                    WidthRequest = 100,
                    HeightRequest = 40,
                    TextColor = Color.White,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.End,
                    CornerRadius = 4,
                    Margin = new Thickness(0, 0, 105, 0),
                    AutomationId = "ath_CancelEditCommentBtn"
                };
                var btn_SaveChanges = new Button
                {
                    IsEnabled = false,
                    Text = "Save Changes",
                    BackgroundColor = dataManager.Options.Primary,
                    WidthRequest = 100,
                    HeightRequest = 40,
                    TextColor = Color.White,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.End,
                    CornerRadius = 4,
                    Margin = new Thickness(0, 0, 0, 0),
                    AutomationId = "ath_SaveEditCommentBtn"
                };
                // Save stays disabled until the text changes at least once.
                e_Edit.TextChanged += delegate { btn_SaveChanges.IsEnabled = true; };
                // Both buttons share row 2 and align right. Cancel's 105 right margin places it
                // just left of the 100-wide Save button.
                g_Parent.Children.Add(btn_Cancel, 0, 3, 2, 3);
                g_Parent.Children.Add(btn_SaveChanges, 0, 3, 2, 3);
                btn_Cancel.Clicked += delegate (object sender1, EventArgs e1)
                {
                    g_Parent.Children.Remove(btn_Cancel);
                    g_Parent.Children.Remove(btn_SaveChanges);
                    g_Parent.Children.Remove(e_Edit);
                    // Removes the row definition at index 2, meant to be the row added when
                    // editing began.
                    g_Parent.RowDefinitions.RemoveAt(2);
                    editComment.IsVisible = true;
                    if (img_Delete != null)
                    {
                        img_Delete.IsVisible = true;
                    }
                };

                // Save Changes
                btn_SaveChanges.Clicked += async delegate
                {
                    // The text has non-ASCII characters encoded, then is URL-escaped. Archived=0
                    // updates the comment and keeps it active.
                    var response = await dataManager.api.CallApiAsync<IdObj>($"/v1/authorisations/UpdateAuthAssignComment?AssignId={System.Convert.ToInt32(currentAuthAssign.AuthorisationAssignId)}&Comment={Uri.EscapeDataString(e_Edit.Text.EncodeNonAsciiCharacters())}&Id={Entry.EntryId}&Archived=0", RequestMethod.POST);
                    // The label and Entry change only on success; otherwise the editor stays open
                    // so the user can retry.
                    if (response.Item1)
                    {
                        lbl_Child.Text = e_Edit.Text;
                        Entry.EntryContent = e_Edit.Text;
                        g_Parent.Children.Remove(btn_Cancel);
                        g_Parent.Children.Remove(btn_SaveChanges);
                        g_Parent.Children.Remove(e_Edit);
                        g_Parent.RowDefinitions.RemoveAt(2);
                        editComment.IsVisible = true;
                        if (img_Delete != null)
                        {
                            img_Delete.IsVisible = true;
                        }
                    }
                };

            }
        }
        /// <summary>
        /// Archives the current comment after confirmation, then removes it from both local lists
        /// and redraws.
        /// </summary>
        private async void Tap_DeleteComment_Tapped(object sender, EventArgs e)
        {
            var b_Delete = await DisplayAlert("Delete comment?", "Once you delete your comment, it cannot be undone", "Delete", "Cancel");
            if (b_Delete)
            {
                // Shows the saving indicator while the request runs.
                ai_CommentSaving.IsVisible = true;
                try
                {
                    // Uses the same endpoint as the edit but with Archived=1, sending the existing
                    // content unchanged.
                    var response = Task.Run(async () => await dataManager.api.CallApiAsync<IdObj>($"/v1/authorisations/UpdateAuthAssignComment?AssignId={System.Convert.ToInt32(currentAuthAssign.AuthorisationAssignId)}&Comment={Uri.EscapeDataString(Entry.EntryContent.EncodeNonAsciiCharacters())}&Id={Entry.EntryId}&Archived=1",
                        RequestMethod.POST));
                    // Result waits for the call to finish; Item1 is its success flag.
                    if (response.Result.Item1)
                    {
                        // Removal goes by EntryId from both l_AuthActivities and l_AllComments; a
                        // missing match is skipped.
                        var activity = l_AuthActivities.FirstOrDefault(f => f.EntryId == Entry.EntryId);
                        if (activity != null)
                        {
                            l_AuthActivities.Remove(activity);
                        }

                        var comment = l_AllComments.FirstOrDefault(f => f.Id == Entry.EntryId);
                        if (comment != null)
                        {
                            l_AllComments.Remove(comment);
                        }

                        // Hides the indicator and redraws on the main thread, since UI elements
                        // must be changed there.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            ai_CommentSaving.IsVisible = false;
                            DrawActivity();
                        });
                    }
                }
                catch (Exception)
                {
                    // Errors from the call, including those raised through Result, are reported
                    // through APIFaultMessage.
                    dataManager.APIFaultMessage("authoisations/UpdateAuthAssignComment", null);
                }

            }
        }
    }
}
