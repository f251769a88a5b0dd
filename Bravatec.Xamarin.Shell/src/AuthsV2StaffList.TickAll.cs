/*
 * Bulk-authorises or un-authorises every eligible row in one authorisation group when that group's
 * "Tick all"/"Undo" button is pressed. The handler picks the group's qualifying assignment ids,
 * posts them in one API call, then updates the matching entries in l_DescendantAssigns. It then
 * refreshes the checkbox and status button of each on-screen row Grid whose ClassId is one of
 * those ids. A loading overlay on the parent page covers the whole sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Controls;
using Bravatec.Xamarin.Forms.Menu;

namespace Bravatec.Xamarin.Shell
{
    public partial class AuthsV2StaffList : MenuContainerPage
    {
        private async void b_TickAllReroute(object sender, EventArgs e)
        {
            var s = (global::Xamarin.Forms.Button)sender; //Ticks or unticks all
            int i_GroupId = 0;
            // If ClassId is missing or not an integer, TryParse leaves 0, so the filter below
            // looks for group id 0.
            int.TryParse(s.ClassId, out i_GroupId);
            // A row qualifies when it is self-authorised or manager-only and NA is not 1; a null
            // NA counts as eligible.
            var l_ChildGroup = l_AuthorisationsList.Where(w => (int)w.AuthorisationGroupID == i_GroupId && (w.SelfAuthDate != null || w.Manager_Only == true) && (w.NA != null ? w.NA != 1 : true)).ToList();

            var l_AssignIds = new List<int>();
            bool b_Unauthorise = false;
            if (s.Text == "Undo")
            {
                // Undo clears only rows already authorised; Tick all picks every row not yet
                // authorised.
                l_AssignIds = l_ChildGroup.Where(w => w.AuthorisedDate != null).Select(v => (int)v.AuthorisationAssignId).ToList();
                b_Unauthorise = true;
            }
            else
                l_AssignIds = l_ChildGroup.Where(w => w.AuthorisedDate == null).Select(v => (int)v.AuthorisationAssignId).ToList();
            // The label flips before the API call, so the next press does the opposite action.
            s.Text = b_Unauthorise ? "Tick all" : "Undo";

            // The overlay is shown only when it is not already visible, and the step is skipped
            // when there is no controller.
            if (s_ParentPage.OverlayController != null && !s_ParentPage.OverlayController.IsOverlayVisible())
            {
                s_ParentPage.OverlayController.ChangeOverlayText((b_Unauthorise ? "Una" : "A") + "uthorising all in this Group");
                s_ParentPage.OverlayController.ShowOverlay();
            }

            var c = false;
            try
            {
                // The API call is awaited, so the overlay shown just above can repaint while it
                // runs. Only Item1 of the result is read, so c is never checked.
                c = (await DataManager.api.CallApiAsync<bool>($"/v1/authorisations/MultipleSignOffs?Unauthorise={b_Unauthorise}",
                    Bravatec.Xamarin.Forms.RequestMethod.POST, l_AssignIds)).Item1;
            }
            catch (Exception)
            {
                // The alert is not awaited; the overlay is hidden here because the return skips
                // HideOverlay below.
                s_ParentPage.OverlayController?.HideOverlay();
                DisplayAlert("Oops", "Error. Please back out and try again", "Cancel");
                return;
            }

            // Runs only after a call that did not throw, so local state changes only once the
            // request has completed.
            for (int i = 0; i < l_AssignIds.Count; i++)
            {
                var av = l_ChildGroup.FirstOrDefault(f => f.AuthorisationAssignId == l_AssignIds[i]); //Get the authorisation assignment of the item
                if (av != null)
                {
                    if (!b_Unauthorise)
                    {
                        // Tick-all rows get the current user as authoriser, the local time, and
                        // the SignedOffTickAll flag; the else branch clears all four fields.
                        l_DescendantAssigns.FirstOrDefault(f => f.AuthorisationAssignId == av.AuthorisationAssignId).SignedOffTickAll = true;
                        l_DescendantAssigns.FirstOrDefault(f => f.AuthorisationAssignId == av.AuthorisationAssignId).AuthorisedDate = DateTime.Now;
                        l_DescendantAssigns.FirstOrDefault(f => f.AuthorisationAssignId == av.AuthorisationAssignId).AuthorisedById =
                            DataManager.MultiUser.MultiUserId;
                        l_DescendantAssigns.FirstOrDefault(f => f.AuthorisationAssignId == av.AuthorisationAssignId).Authoriser_Full_Name =
                            DataManager.MultiUser.Firstname + " " +
                            DataManager.MultiUser.Surname;
                    }
                    else
                    {
                        l_DescendantAssigns.FirstOrDefault(f => f.AuthorisationAssignId == av.AuthorisationAssignId).AuthorisedDate = null;
                        l_DescendantAssigns.FirstOrDefault(f => f.AuthorisationAssignId == av.AuthorisationAssignId).AuthorisedById = null;
                        l_DescendantAssigns.FirstOrDefault(f => f.AuthorisationAssignId == av.AuthorisationAssignId).Authoriser_Full_Name = null;
                        l_DescendantAssigns.FirstOrDefault(f => f.AuthorisationAssignId == av.AuthorisationAssignId).SignedOffTickAll = false;
                    }
                }
            }

            foreach (var gr in sl_Authorisations.Children.Where(w => w is Grid))
            {
                int i_Class = 0;
                decimal d_ClassId = 0;
                // ClassId is parsed as a decimal and then truncated, so "15.0" gives 15 and "15.7"
                // also gives 15; text that is not a number gives 0.
                decimal.TryParse(((Grid) gr).ClassId, out d_ClassId);
                i_Class = (int) d_ClassId;
                // The null check keeps Grids without a ClassId, which parse to 0, from matching an
                // assignment id of 0.
                if (((Grid)gr).ClassId != null && l_AssignIds.Contains(i_Class))
                {
                    // The last Checkbox in the Grid is treated as the row's authorise box, and the
                    // first Button as its status button.
                    var cb_Row = ((Grid) gr).Children.LastOrDefault(v => v is Checkbox) as Checkbox;
                    if (cb_Row != null)
                    {
                        cb_Row.IsChecked = b_Unauthorise ? false : true;
                        var btn_Status = ((Grid) gr).Children.FirstOrDefault(w => w is global::Xamarin.Forms.Button) as global::Xamarin.Forms.Button;
                        if (btn_Status != null)
                        {
                            // The status button is rebuilt from the l_AuthorisationsList entry for
                            // this row's id.
                            var av = l_AuthorisationsList.FirstOrDefault(t => t.AuthorisationAssignId == i_Class);
                            btn_Status = GetStatusButton(av, btn_Status);
                        }
                    }
                }
            }

            // Success ends here, mirroring the early HideOverlay in the catch.
            s_ParentPage.OverlayController?.HideOverlay();
        }
    }
}
