/*
 * Saves an edited comment. It removes the editor controls and their grid row, asks the user to
 * confirm, and on Yes sends the text to the update API by PUT. On success it copies the text into
 * the cached comment.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;

namespace Bravatec.Xamarin.Shell
{
    public partial class AuthV2Single: MenuContainerPage
    {
        private async void SaveComment_Clicked(object sender, EventArgs e)
        {
            g_Parent.Children.Remove(btn_Cancel);
            g_Parent.Children.Remove(btn_SaveChanges);
            g_Parent.Children.Remove(e_Edit);
            // The controls are removed before row index 2 is deleted, so none are left placed in a
            // missing row.
            g_Parent.RowDefinitions.RemoveAt(2);
            editComment.IsVisible = true;
            img_Delete.IsVisible = true;
            // Confirm choice//
            bool answer;
            answer =  await this.DisplayAlert("Save Changes?", "Are you sure?", "Yes", "Cancel");

            if (answer == true)
            {
                lbl_Child.Text = e_Edit.Text;
                Func<Task<ValueTuple<bool, IdObj>>> func = async () =>
                {
                    // Non-ASCII characters are encoded and the text is then escaped, so it can go
                    // in the query string. Archived is always sent as 0.
                    return await this.dataManager.api.CallApiAsync<IdObj>
                        (path: string.Format("/v1/authorisations/UpdateAuthAssignComment?AssignId={0}&Comment={1}&Id={2}&Archived=0",
                         Convert.ToInt32(currentAuthAssign.AuthorisationAssignId), Uri.EscapeDataString(e_Edit.Text.EncodeNonAsciiCharacters()),
                         Entry.EntryId), requestMethod: RequestMethod.PUT);
                };
                // Reading Result blocks until the PUT finishes. Item1 of the returned tuple is the
                // success flag.
                var helper = Task.Run(func).Result;
                var successFlag = helper.Item1;

                if (successFlag == true)
                {
                    // The cache is matched on Entry.EntryId. If nothing matches, only the label
                    // shows the new text.
                    var comment = l_AllComments.FirstOrDefault(f => f.Id == Entry.EntryId);
                    if (comment != null) { comment.Comment = e_Edit.Text; }
                }
            }
        }
    }
}
