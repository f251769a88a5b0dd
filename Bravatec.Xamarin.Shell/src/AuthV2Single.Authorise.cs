/*
 * Handles the two sign-off checkboxes on a checklist item: the team member's self sign-off and the
 * manager's sign-off. Each handler runs guard checks against currentAuthAssign and the other drawn
 * assignments in the same group. When a check fails, the handler shows an alert and puts the
 * checkbox back, usually with its handler detached for a moment. Otherwise it posts the change to
 * the server, and only after the server reports success does it update the local record and
 * l_AuthActivities, refresh the status through SelfAuthorisationCompleted and redraw the feed with
 * DrawActivity. The file also handles finished downloads and sends a file picked on iOS to upload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bravatec.Xamarin.Forms;
using Xamarin.Forms;
using Path = System.IO.Path;
using Bravatec.Xamarin.Forms.Controls;
using Bravatec.Xamarin.Forms.Menu;

using System.Threading.Tasks;
using IMediaFile = Plugin.Media.Abstractions.MediaFile;
using PathwayItem = Bravatec.Core.Models.Api.Pathway.PathwayItem;

namespace Bravatec.Xamarin.Shell
{
    public partial class AuthV2Single : MenuContainerPage
    {
        /// <summary>
        /// Handler for the self sign-off checkbox. By the time it runs, the checkbox already holds
        /// its new value, so every check below reads sw.IsChecked as the state the user asked for.
        /// </summary>
        void SelfAuthToggled(object sender, EventArgs e)
        {
            // The whole body is an async lambda queued to the main thread, so the event handler
            // returns before any alert, server call or list change has happened.
            Device.BeginInvokeOnMainThread(async () =>
            {
                Checkbox sw = (Checkbox)sender;
                Grid g_Dependant = (Grid)sw.Parent;
                // Stays true unless the final sign-off check below finds an unfinished item in the
                // same group.
                bool b_AllSectionsCompleted = true;

                // A manager-only item can't be changed here, so the toggle is undone in either
                // direction.
                if (currentAuthAssign.Manager_Only == true)
                {
                    await Application.Current.MainPage.DisplayAlert("Unable to Change", "This checklist item is manager only sign off", "OK");
                    // Detaching before the value is flipped back keeps that flip from re-entering
                    // this handler. The timer callback returns false, so it runs once and
                    // reattaches the handler 500 ms later.
                    sw.OnCheckChanged -= SelfAuthToggled;
                    sw.IsChecked = !sw.IsChecked;
                    Device.StartTimer(TimeSpan.FromMilliseconds(500), () => { sw.OnCheckChanged += SelfAuthToggled; return false; });
                    return;
                }

                // Applies in employee view once the manager has authorised. It applies when
                // Allowcomments is null or any value other than MemberOnly; the checkbox is forced
                // back to checked.
                if (currentAuthAssign.AuthorisedDate != null && b_EmployeeView == true && (currentAuthAssign.Allowcomments == null || currentAuthAssign.Allowcomments != (int)SignOffAllowedComments.MemberOnly))
                {
                    await Application.Current.MainPage.DisplayAlert("Unable to Change", "This checklist item has already been signed off by your manager", "OK");
                    sw.IsChecked = true;
                    return;
                }
                // Checking a final sign-off item needs every other non-final item in the group to
                // have an AuthorisedDate or an NADate. For example, if one item in a group of four
                // has both dates null, the count is 1 and the flag becomes false.
                if (currentAuthAssign.Allowcomments == (int)SignOffAllowedComments.IsFinalSignOff && sw.IsChecked == true)
                {
                    b_AllSectionsCompleted = l_DrawnAuthorisationsList.Where(f => f.AuthorisationGroupID == currentAuthAssign.AuthorisationGroupID && f.Allowcomments != (int)SignOffAllowedComments.IsFinalSignOff && f.AuthorisedDate == null && f.NADate == null).Count() == 0;
                }
                else if (currentAuthAssign.Allowcomments != (int)SignOffAllowedComments.IsFinalSignOff && l_DrawnAuthorisationsList.Count(t => t.AuthorisationGroupID == currentAuthAssign.AuthorisationGroupID && t.Allowcomments == (int)SignOffAllowedComments.IsFinalSignOff && t.SelfAuthDate != null) > 0)
                {
                    // Reached for a non-final item when any final sign-off item in its group has a
                    // SelfAuthDate, so that completed final sign-off locks the rest of the group.
                    await Application.Current.MainPage.DisplayAlert("Unable to Change", "The final sign off has been signed off", "OK");
                    sw.OnCheckChanged -= SelfAuthToggled;
                    sw.IsChecked = !sw.IsChecked;
                    Device.StartTimer(TimeSpan.FromMilliseconds(500), () => { sw.OnCheckChanged += SelfAuthToggled; return false; });
                    return;
                }

                // These two flags are fields of the class. The check runs for both checking and
                // unchecking, and it always leaves the checkbox unchecked.
                if (!b_AllSectionsCompleted || !b_AllResourcesViewed || b_EvidenceStillNeeded == true)
                {
                    // Only one message is shown, picked in the same order as the condition above.
                    if (b_AllSectionsCompleted == false)
                        await Application.Current.MainPage.DisplayAlert("Final Sign Off", "All other checklist items within this folder need to be completed prior to final sign off", "OK");
                    else if (!b_AllResourcesViewed)
                        await Application.Current.MainPage.DisplayAlert("View Resources", "Linked resources need to be viewed prior to sign off", "OK");
                    else if (b_EvidenceStillNeeded == true)
                        await Application.Current.MainPage.DisplayAlert("Upload Evidence", "Evidence must be uploaded prior to sign off", "OK");

                    // Unfire the event so the Checkbox can be reset to false without triggering the event again
                    sw.OnCheckChanged -= SelfAuthToggled;

                    // Reset the checkbox
                    sw.IsChecked = false;

                    // Fire the event after 0.5 seconds
                    Device.StartTimer(TimeSpan.FromMilliseconds(500), () => {
                        sw.OnCheckChanged += SelfAuthToggled;
                        return false;
                    });
                    return;
                }

                // The checkbox is disabled while the dependency lookup runs. It is enabled again
                // on the locked path or further down.
                sw.IsEnabled = false;

                // ClassId is matched both to a pathway item's Action_Data and to an assignment ID
                // in string form.
                var s_ClassId = sw.ClassId;

                if (l_DependencyItems != null && l_DependencyItems.Count > 0)
                {
                    // Run dependancy check.
                    // This is done to check whether the activity is locked/blocked by
                    // somthing else.
                    PathwayItem pi_Dep = dataManager.l_PathwayItems.FirstOrDefault(f => f.Action == "Authorisations" && f.Action_Data == s_ClassId);

                    // If the handle is null.. then attempt the folder handle.
                    if (pi_Dep == null)
                    {
                        // The fallback finds the drawn assignment whose ID text equals ClassId and
                        // looks up the pathway item for its group.
                        AuthorisationAssignV2 aa_DependGroup = l_DrawnAuthorisationsList.FirstOrDefault(f => f.AuthorisationAssignId.ToString() == s_ClassId);
                        pi_Dep = dataManager.l_PathwayItems.FirstOrDefault(f => f.Action == "AuthorisationGroups" && f.Action_Data == aa_DependGroup.AuthorisationGroupID.ToString());
                    }
                    // Because of pi_Dep?.Id, when neither pathway item is found, only dependencies
                    // whose Object_Id is null are picked.
                    List<Generic_Dependency> l_DependentOnItems = l_DependencyItems.Where(w => w.Object_Id == pi_Dep?.Id).ToList();
                    if (l_DependentOnItems.Count(c => c.Dependency_Generic_Configuration_Table_Id == (int)GenericConfigurationTableType.PathwayItem) > 0)
                    {
                        // Only the first pathway item dependency in the list is checked. The lock
                        // applies while that pathway item is not complete.
                        Generic_Dependency gd_PathwayDep = l_DependentOnItems.First(c => c.Dependency_Generic_Configuration_Table_Id == (int)GenericConfigurationTableType.PathwayItem);
                        // The lock holds only when the referenced pathway item exists and is not
                        // ItemComplete. A dependency value that matches no pathway item leaves the
                        // item unlocked.
                        PathwayItem PathwayDep = dataManager.l_PathwayItems.FirstOrDefault(f => f.Id == gd_PathwayDep.Dependency_Value && !f.ItemComplete);
                        if (PathwayDep != null)
                        {
                            // Same detach, reset and reattach pattern as above, and the checkbox
                            // is enabled again before returning.
                            sw.OnCheckChanged -= SelfAuthToggled;
                            sw.IsChecked = false;
                            sw.IsEnabled = true;
                            Application.Current.MainPage.DisplayAlert("Locked", "This section is dependent on you completing the " + PathwayDep.Description + " section", "OK");
                            Device.StartTimer(TimeSpan.FromMilliseconds(500), () => {
                                sw.OnCheckChanged += SelfAuthToggled;
                                
                                return false;
                            });
                            return;
                        }
                    }
                }
                // Every check has passed, so the checkbox is enabled again before the server call.
                sw.IsEnabled = true;
                // Signing off clears the Not Applicable checkbox. FireCheckChange raises that
                // checkbox's own change event so its handling runs as well.
                if (sw_NAAuth != null)
                {
                    if (sw_NAAuth.IsChecked && sw.IsChecked == true && sw.IsChecked == true)
                    {
                        sw_NAAuth.IsChecked = false;
                        sw_NAAuth.FireCheckChange();
                    }
                }
				// Set by whichever of the two POST calls matches the new checkbox state.
				bool b_Saved;
				if (sw.IsChecked == true)
				{
					// The local record, the activity log and the status display below are only
					// updated when these calls return true. Otherwise the checkbox is put back.
					b_Saved = await dataManager.api.CallApiNoContentAsync($"/v1/authorisations/SelfAuth?AuthorisationAssignId={Convert.ToInt32(currentAuthAssign.AuthorisationAssignId)}", RequestMethod.POST);
				}
				else
				{
					// Unchecking sends the cancel call for the same assignment ID, which is
					// converted to an int for the query string.
					b_Saved = await dataManager.api.CallApiNoContentAsync($"/v1/authorisations/CancelSelfAuth?AuthorisationAssignId={Convert.ToInt32(currentAuthAssign.AuthorisationAssignId)}", RequestMethod.POST);
				}
				// The status refresh is queued through Device.BeginInvokeOnMainThread inside
				// SelfAuthorisationCompleted.
				if (b_Saved) { SelfAuthorisationCompleted(); }
				else
				{
					// A failed save flips the checkbox back to its earlier state, with the same
					// detach and reattach as the guard paths.
					sw.OnCheckChanged -= SelfAuthToggled;
					sw.IsChecked = !sw.IsChecked;
					Device.StartTimer(TimeSpan.FromMilliseconds(500), () => { sw.OnCheckChanged += SelfAuthToggled; return false; });
					return;
				}

                // The drawn record is found by assignment ID. If it is not in the list, no local
                // change is made, but the feed is still redrawn.
                AuthorisationAssignV2 aa_Existing = l_DrawnAuthorisationsList.FirstOrDefault(f => f.AuthorisationAssignId == currentAuthAssign.AuthorisationAssignId);
                if (aa_Existing != null)
                {
                    if (sw.IsChecked == true)
                    {
                        aa_Existing.SelfAuthDate = DateTime.Now;
                        // For a MemberOnly item, the member's sign-off counts as the full
                        // authorisation. The authorised fields are set and the entry uses the same
                        // colours as the "Authorised" status.
                        if (aa_Existing.Allowcomments != null && aa_Existing.Allowcomments == (int)SignOffAllowedComments.MemberOnly)
                        {
                            aa_Existing.AuthorisedDate = DateTime.Now;
                            // The authoriser name and ID come from dataManager.MultiUser, while
                            // the entry initials below come from the class's MultiUser.
                            aa_Existing.AuthorisedById = Convert.ToDecimal(dataManager.MultiUser.MultiUserId);
                            aa_Existing.Authoriser_Full_Name = dataManager.MultiUser.Firstname + " " + dataManager.MultiUser.Surname;
                            l_AuthActivities.Add(
                                new AuthActivity
                                {
                                    EntryDate = (DateTime)aa_Existing.AuthorisedDate,
                                    Type = EntryType.Authorisation,
                                    EntryContent = aa_Existing.MultiUserId.ToString(),
                                    BGColour = Color.FromHex("ADE3D0"),
                                    HeaderColour = Color.FromHex("32B989"),
                                    EntryHeading = aa_Existing.Authoriser_Full_Name + " marked as authorised",
                                    EntryInitials = MultiUser.Firstname[0] + "" + MultiUser.Surname[0],
                                }
                            );
                        }
                        else
                        {
                            // Any other item gets an entry in the same colours as the "Awaiting
                            // Manager" status.
                            l_AuthActivities.Add(
                                new AuthActivity
                                {
                                    EntryDate = (DateTime)aa_Existing.SelfAuthDate,
                                    Type = EntryType.Authorisation,
                                    EntryContent = aa_Existing.MultiUserId.ToString(),
                                    BGColour = Color.FromHex("FFDCAD"),
                                    HeaderColour = Color.FromHex("FF9508"),
                                    EntryHeading = MultiUser.Firstname + " " + MultiUser.Surname + " marked as authorised",
                                    EntryInitials = MultiUser.Firstname[0] + "" + MultiUser.Surname[0],
                                }
                            );
                        }
                    }
                    else
                    {
						// Removes the first authorisation entry whose content is this member's ID
						// and whose heading contains "authorised". If none matches,
						// List.Remove(null) returns false and the list is left as it was.
						AuthActivity al_RemoveActivity = l_AuthActivities.FirstOrDefault(t => t.Type == EntryType.Authorisation && t.EntryContent == aa_Existing.MultiUserId.ToString() && t.EntryHeading.Contains("authorised"));
                        l_AuthActivities.Remove(al_RemoveActivity);
                        // Both dates are cleared, so unchecking a MemberOnly item also takes away
                        // its authorisation.
                        aa_Existing.SelfAuthDate = null;
                        aa_Existing.AuthorisedDate = null;
                    }
					// Signing off clears the record's NA value, to match the Not Applicable
					// checkbox cleared above.
					if (sw.IsChecked)
						aa_Existing.NA = null;
				}
                // Reached after any successful save, whether or not the record was found.
                DrawActivity();
            });
        }
        /// <summary>
        /// Sets the status label and colours. The checks run in priority order: not applicable,
        /// authorised, awaiting manager, not started, started. It runs on the main thread because
        /// it is also called after the awaited server call in ManagerAuthToggled.
        /// </summary>
        private void SelfAuthorisationCompleted()
        {
            // The try only covers queuing the work. Code inside the lambda runs later on the main
            // thread, outside this catch.
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
					// The order matters: a checked Not Applicable box wins even when authorisation
					// dates are set.
					if (sw_NAAuth != null && sw_NAAuth.IsChecked == true)
					{
						lbl_Status.Text = "Not Applicable";
						lbl_Status.TextColor = Color.FromHex("3F3D56");
						bv_Inner.Color = Color.FromHex("ECECF0");
						bv_Outer.Color = Color.FromHex("ECECF0");
					}
					else
					if (currentAuthAssign.AuthorisedDate != null)
                    {
                        lbl_Status.Text = "Authorised";
                        lbl_Status.TextColor = Color.FromHex("32B989");
                        bv_Inner.Color = Color.FromHex("ADE3D0");
                        bv_Outer.Color = Color.FromHex("ADE3D0");
                    }
                    else if (currentAuthAssign.SelfAuthDate != null)
                    {
                        lbl_Status.Text = "Awaiting Manager";
                        lbl_Status.TextColor = Color.FromHex("FF9508");
                        bv_Inner.Color = Color.FromHex("FFDCAD");
                        bv_Outer.Color = Color.FromHex("FFDCAD");
                    }
                    else if (dataManager.l_ResourceIdsViewed
                        .Where(t => t.ResourceId.In(l_ResourcesConfig.Select(s => (int)s.ResourceId).ToArray())).Count() == 0 && l_AuthActivities.Count == 0)
                    {
                        // "Not Started" needs no viewed resource that is among the configured ones
                        // and an empty activity list. For example, with configured resources 4 and
                        // 7 and viewed resources 2 and 4, the count is 1 and the status is
                        // "Started".
                        lbl_Status.Text = "Not Started";
                        lbl_Status.TextColor = Color.FromHex("B5B5B5");
                        bv_Inner.Color = Color.FromHex("FFFFFF");
                        bv_Outer.Color = Color.FromHex("B5B5B5");
                    }
                    else
                    {
                        lbl_Status.Text = "Started";
                        lbl_Status.TextColor = Color.FromHex("B5B5B5");
                        bv_Inner.Color = Color.FromHex("FFFFFF");
                        bv_Outer.Color = Color.FromHex("B5B5B5");
                    }
                    // The parent grid of sw_SelfAuth holds the sign-off button's background
                    // BoxView and its label.
                    Grid g_Dependant = sw_SelfAuth.Parent as Grid;
                    // g_Main's grandparent is cast to Grid, and its first StackLayout child is the
                    // upload area that is shown or hidden below.
                    StackLayout sl_Upload = ((Grid)g_Main.Parent.Parent).Children.FirstOrDefault(t => t is StackLayout) as StackLayout;
                    if (g_Dependant != null)
                    {
                        // First throws if the grid has no BoxView with ClassId "Background" or no
                        // FontLabel.
                        BoxView bv_Background = (BoxView)g_Dependant.Children.First(t => t is BoxView && t.ClassId == "Background");
                        FontLabel fl_SignOff = (FontLabel)g_Dependant.Children.First(t => t is FontLabel);
                        // The button follows the status text set just above. Every status except
                        // "Authorised" shows "Authorise" and keeps the upload area visible.
                        if (lbl_Status.Text == "Authorised")
                        {
                            fl_SignOff.Text = "Authorised";
                            bv_Background.Color = Color.FromHex("00A96C");
                            sl_Upload.IsVisible = false;
                        }
                        else
                        {
                            fl_SignOff.Text = "Authorise";
                            bv_Background.Color = Color.FromHex("3F3D56");
                            sl_Upload.IsVisible = true;
                        }

                    }
                });

            }
            catch (Exception ex)
            {
                dataManager.GenericFaultHandling(ex);
            }
        }
        /// <summary>
        /// Handler for the manager's sign-off checkbox. Unlike the self handler, it runs on the
        /// raising thread and its checks don't wait for the alerts to close.
        /// </summary>
        async void ManagerAuthToggled(object sender, EventArgs e)
        {

            Checkbox sw = (Checkbox)sender;
            Grid g_Dependant = (Grid)sw.Parent;
            // The toggled record comes from the checkbox's ClassId, and an unknown ID ends the
            // handler with nothing changed. The guards below still read currentAuthAssign.
            AuthorisationAssignV2 aa_Toggled = l_DrawnAuthorisationsList.FirstOrDefault(f => f.AuthorisationAssignId.ToString() == sw.ClassId);
            if (aa_Toggled == null)
                return;

            // b_AuthorisedSinceCall is false until a sign-off has been saved from this screen, so
            // an authorisation that was already loaded forces the checkbox back to checked.
            if (currentAuthAssign.AuthorisedDate != null && b_AuthorisedSinceCall == false)
            {
                Application.Current.MainPage.DisplayAlert("Unable to Change", "This checklist item has been fully signed off", "OK");
                sw.IsChecked = true;
                return;
            }
            // MemberOnly items are signed off by the team member, so the manager checkbox is left
            // unchecked.
            if (currentAuthAssign.Allowcomments != null && currentAuthAssign.Allowcomments == (int)SignOffAllowedComments.MemberOnly)
            {
                Application.Current.MainPage.DisplayAlert("Unable to Authorise", "This checklist item can only be signed off by the team member", "OK");
                sw.IsChecked = false;
                return;
            }
            // An NA value of 1 blocks authorisation.
            if (currentAuthAssign.NA != null && currentAuthAssign.NA == 1)
            {
                Application.Current.MainPage.DisplayAlert("Unable to Authorise", "This checklist item has been marked as Not Applicable", "OK");
                sw.IsChecked = false;
                return;
            }
			// In manager view, the member has to self sign off first unless the item is manager
			// only.
			if (currentAuthAssign.SelfAuthDate == null && b_ManagerView == true && currentAuthAssign.Manager_Only == false)
            {
                Application.Current.MainPage.DisplayAlert("Unable to Authorise", "This checklist item has not yet been signed off by this team member", "OK");
                sw.IsChecked = false;
                return;
            }
            // Blocks the change when any other item in the group is a final sign-off with a
            // SelfAuthDate.
            if (l_DrawnAuthorisationsList.Any(a => a.AuthorisationGroupID == currentAuthAssign.AuthorisationGroupID && a.Allowcomments != null && a.Allowcomments == (int)SignOffAllowedComments.IsFinalSignOff && a.SelfAuthDate != null && a.AuthorisationAssignId != aa_Toggled.AuthorisationAssignId))
            {
                Application.Current.MainPage.DisplayAlert("Unable to Change", "The final sign off has been signed off", "OK");
                sw.OnCheckChanged -= ManagerAuthToggled;
                sw.IsChecked = !sw.IsChecked;
                Device.StartTimer(TimeSpan.FromMilliseconds(500), () => { sw.OnCheckChanged += ManagerAuthToggled; return false; });
                return;
            }

            // The call is awaited and its result checked. The local changes below are only
            // applied once the server has recorded the change; otherwise the checkbox is put back.
            bool b_Saved = false;
            // If the call throws, the exception is passed to GenericFaultHandling and b_Saved
            // stays false, so the checkbox is put back below.
            try
            {
                if (sw.IsChecked == true)
                {
                    // The server's bool Response is the success flag. The ID of the manager doing
                    // the sign-off is sent as ManagerMultiUserId.
                    b_Saved = (await dataManager.api.CallApiAsync<bool>($"/v1/authorisations/ManagerSignOff?AuthorisationAssignId={Convert.ToInt32(currentAuthAssign.AuthorisationAssignId)}&ManagerMultiUserId={dataManager.MultiUser.MultiUserId}", RequestMethod.POST)).Response;
                }
                else
                {
                    b_Saved = (await dataManager.api.CallApiAsync<bool>($"/v1/authorisations/CancelManagerSignOff?AuthorisationAssignId={Convert.ToInt32(currentAuthAssign.AuthorisationAssignId)}&ManagerMultiUserId={dataManager.MultiUser.MultiUserId}", RequestMethod.POST)).Response;
                }
            }
            catch (Exception ex)
            {
                dataManager.GenericFaultHandling(ex);
            }
            if (!b_Saved)
            {
                sw.OnCheckChanged -= ManagerAuthToggled;
                sw.IsChecked = !sw.IsChecked;
                Device.StartTimer(TimeSpan.FromMilliseconds(500), () => { sw.OnCheckChanged += ManagerAuthToggled; return false; });
                return;
            }
            // Refreshes the status label and the sign-off button before the local record is
            // changed.
            SelfAuthorisationCompleted();
            // Set once the server has recorded the change, so a second toggle on this screen is
            // never blocked by the fully-signed-off check.
            b_AuthorisedSinceCall = true;

            AuthorisationAssignV2 aa_Existing = l_DrawnAuthorisationsList.FirstOrDefault(f => f.AuthorisationAssignId == aa_Toggled.AuthorisationAssignId);
            if (aa_Existing != null)
            {
                // The summary for the member whose item this is. The outstanding count below is
                // changed through it, so the member has to be in ParentPage.l_Descendants.
                MultiUserAuthsSummary mu_AuthSummary = ParentPage.l_Descendants.FirstOrDefault(t => t.MultiUserId == aa_Existing.MultiUserId);

                if (sw.IsChecked)
                {
                    aa_Existing.AuthorisedDate = DateTime.Now;
                    aa_Existing.AuthorisedById = Convert.ToDecimal(dataManager.MultiUser.MultiUserId);
                    aa_Existing.Authoriser_Full_Name = dataManager.MultiUser.Firstname + " " + dataManager.MultiUser.Surname;
                    // One fewer outstanding item for that member. It is added back when the
                    // authorisation is cancelled.
                    mu_AuthSummary.aat_Count.Number_of_outstanding_authorisation_assigns -= 1;
                    // Takes the first letter of each space-separated part of the name. For
                    // example, "Ann Marie Lee" gives "AML". Empty parts from double, leading or
                    // trailing spaces are skipped.
                    string[] ar_Name = aa_Existing.Authoriser_Full_Name.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    // Starts empty, so a name made only of spaces gives empty initials.
                    string s_Initials = "";
                    foreach (string s_Name in ar_Name)
                        s_Initials += s_Name[0].ToString().ToUpper();

                    // The entry content is the authoriser's ID, while self sign-off entries store
                    // the member's ID. The removal below matches on this.
                    l_AuthActivities.Add(
                        new AuthActivity
                        {
                            EntryDate = (DateTime)aa_Existing.AuthorisedDate,
                            Type = EntryType.Authorisation,
                            EntryContent = aa_Existing.AuthorisedById.ToString(),
                            BGColour = Color.FromHex("ADE3D0"),
                            HeaderColour = Color.FromHex("32B989"),
                            EntryHeading = aa_Existing.Authoriser_Full_Name + " marked as authorised",
                            EntryInitials = s_Initials,
                        }
                    );
                }
                else
                {
                    // Nothing is undone unless an authoriser is recorded. In that case the count
                    // is also left as it is.
                    if (aa_Existing.AuthorisedById != null)
                    {
                        // Removes the first authorisation entry whose content equals the
                        // authoriser's ID.
                        AuthActivity al_RemoveActivity = l_AuthActivities.FirstOrDefault(t => t.Type == EntryType.Authorisation && t.EntryContent == aa_Existing.AuthorisedById.Value.ToString());
                        l_AuthActivities.Remove(al_RemoveActivity);
                        aa_Existing.AuthorisedDate = null;
                        aa_Existing.AuthorisedById = null;
                        aa_Existing.Authoriser_Full_Name = null;
                        mu_AuthSummary.aat_Count.Number_of_outstanding_authorisation_assigns += 1;
                    }
                }
            }
            // Runs after a successful save, even when the record was not found in the list.
            DrawActivity();
        }
        /// <summary>
        /// Ends an asynchronous call by reading its result as a StringResult. Any exception goes to
        /// GenericFaultHandling.
        /// </summary>
        private void ManagerAuthorisationCompleted(IAsyncResult result)
        {
            try
            {
                StringResult val = dataManager.DataAccess.GetObject<StringResult>(result);
            }
            catch (Exception ex)
            {
                dataManager.GenericFaultHandling(ex);
            }
        }
        /// <summary>
        /// Same pattern: reads a StringResult from the async result and passes any exception to
        /// GenericFaultHandling.
        /// </summary>
        private void GetStringResult(IAsyncResult result)
        {
            try
            {
                StringResult val = dataManager.DataAccess.GetObject<StringResult>(result);
            }
            catch (Exception ex)
            {
                dataManager.GenericFaultHandling(ex);
            }
        }

        /// <summary>
        /// Reacts only to a download that has completed or failed. A failed download's file is
        /// deleted, and in both cases the file is queued in _filesToRemoveOnAppearing.
        /// </summary>
        void IntentHandler(DownloadEventArgs downloadArgs)
        {
            if (downloadArgs == null) return;
            // Progress events, with neither Complete nor an Exception, are ignored.
            if (!(downloadArgs.Complete || downloadArgs.Exception != null)) return;
            if (downloadArgs.Exception != null)
                downloadArgs.File.DeleteAsync();
            _filesToRemoveOnAppearing.Add(downloadArgs.File);
        }


        #region Attaching File

        /// <summary>
        /// Lets the user pick a file. Cancelling returns null and nothing is uploaded.
        /// </summary>
        async Task AttachFileIOS()
        {
            var file = await Plugin.FilePicker.CrossFilePicker.Current.PickFile();
            if (file == null) return;

            // Builds the upload from the picked file's bytes. The name and extension come from the
            // path helpers on FileName.
            var f = new FileUpload()
            {
                BytesToUpload = file.DataArray.ToList(),
                FileName = file.FileName.GetFilenameFromPath(),
                FileExtention = file.FileName.FileExtention()
            };
            // The built FileUpload goes to UploadFileApi.
            UploadFileApi(f);
        }

        #endregion

    }


}
