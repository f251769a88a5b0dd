/*
 * Refreshes manager authorisation data on a staff list page and keeps its rows in step. When an
 * authorisation completes, the matching row's status button is rebuilt on the UI thread, and
 * editing a manager comment stores the text and enables that row's button. refreshDescendants runs
 * two API calls on a background task: the first fills l_AllDescendantUsers, and the second uses
 * that list to build l_DescendantUsers with outstanding counts, so the order matters. One list,
 * deduplicated by MultiUserId, is then copied to the parent page and GetStaffCounts is called.
 * Fields such as aav_Picked, s_Text and l_SiteNames are shared with the rest of the partial class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
namespace Bravatec.Xamarin.Shell
{
    public partial class AuthsV2StaffList : Bravatec.Xamarin.Forms.Menu.MenuContainerPage
    {
        #region Private Methods

        /// <summary>
        /// Needs aav_Picked to hold the authorisation just completed, because rows are matched on
        /// its assign id. Nothing is removed or reordered; only the row's button is refreshed.
        /// </summary>
        private void ManagerAuthorisationCompleted()
        {
            try
            {
                // Required as update is done on a background thread and throws InvalidOperationException being on wrong thread.
                global::Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        // Only Grid children are considered, and the first one whose ClassId
                        // equals the assign id as a string wins. If none matches, v_FindMatch is
                        // null and the block below does nothing.
                        var v_FindMatch = sl_Authorisations.Children.FirstOrDefault(t => (t as global::Xamarin.Forms.Grid) != null && t.ClassId == aav_Picked.AuthorisationAssignId.ToString()) as global::Xamarin.Forms.Grid;
                        var i_Index = sl_Authorisations.Children.IndexOf(v_FindMatch);
                        // Because after update we don't get guaranteed order of responses we shouldn't remove from middle of list
                        if (v_FindMatch != null)
                        {
                            // Only the first Button in the row is handed to GetStatusButton, and
                            // its result is assigned back to the local.
                            var b_CompleteAuthorisationButton = v_FindMatch.Children.FirstOrDefault(t => t is global::Xamarin.Forms.Button) as global::Xamarin.Forms.Button;
                            if (b_CompleteAuthorisationButton != null)
                            {
                                b_CompleteAuthorisationButton = GetStatusButton(aav_Picked, b_CompleteAuthorisationButton);
                            }

                        }
                    }
                    catch (Exception e)
                    {
                        // Errors raised while updating the row are swallowed here. The outer catch
                        // cannot see them, because the lambda runs later on the main thread.
                        e.ToString();
                    }

                });
            }
            catch (Exception exc)
            {
                // Only failures from queuing the callback reach this handler.
                DataManager.GenericFaultHandling(exc);
            }
        }
        /// <summary>
        /// Precondition: the editor's parent must be a StackLayoutExtended holding a Button with
        /// the same ClassId as the editor. s_Text is overwritten on every change, so it holds the
        /// latest editor's text.
        /// </summary>
        private void ManagerCommentsChanged(object sender, global::Xamarin.Forms.TextChangedEventArgs e)
        {
            var ed_Sender = (global::Xamarin.Forms.Editor)sender;
            Bravatec.Xamarin.Forms.StackLayoutExtended SL_Gridded = (Bravatec.Xamarin.Forms.StackLayoutExtended)ed_Sender.Parent;
            s_Text = ed_Sender.Text;
            ((global::Xamarin.Forms.Button)SL_Gridded.Children.FirstOrDefault(f => f is global::Xamarin.Forms.Button && f.ClassId == ed_Sender.ClassId)).IsEnabled = true;
        }
        /// <summary>
        /// Completion callback for the comment update. GetObject finishes reading the reply; the
        /// value is not used further, and any exception goes to GenericFaultHandling.
        /// </summary>
        private void UpdateAuthorisationAssignComment(IAsyncResult result)
        {
            try
            {
                var x = DataManager.DataAccess.GetObject<Bravatec.Xamarin.Forms.StringResult>(result);
            }
            catch (Exception exc)
            {
                DataManager.GenericFaultHandling(exc);
            }


        }
        /// <summary>
        /// The overlay is shown and the parent list cleared before the work starts. Task.Run is not
        /// awaited, so the method returns before any list is filled.
        /// </summary>
        public void refreshDescendants()
        {
            s_ParentPage.OverlayController?.ChangeOverlayText("Loading Checklists");
            s_ParentPage.OverlayController?.ShowOverlay();

            s_ParentPage.l_Descendants.Clear();
            var descendants = new List<Bravatec.Core.Models.Api.Authorisation.Descendant>();
            var l_Sites = new List<int>();
            var l_SiteInfo = new Dictionary<int, string>();
            Task.Run( async () =>
            {
                try
                {
                    // Descendants must use #3 in our level settings as it will only return Management +  Staff 
                    var u_MultiUserLevel = "3";
                    // Configuration key 303 overrides the default level "3", and the first
                    // matching entry is used. For example, a value of 5 requests AuthLevels=5.
                    if (DataManager.MultiUser.GenericConfigMultiLevel.Exists(w => w.Generic_Configuration_Key_Id == 303))
                        u_MultiUserLevel =  DataManager.MultiUser.GenericConfigMultiLevel.Where(w => w.Generic_Configuration_Key_Id == 303).FirstOrDefault().Value.ToString();
                    var descendantsReply = await DataManager.api.CallApiAsync<Bravatec.Core.Models.Sql.Tables.Resultset>($"/v1/authorisations/descendants?AuthLevels={u_MultiUserLevel}");
                    // Item1 is the success flag and Item2 the result set. On failure,
                    // l_AllDescendantUsers keeps its previous contents.
                    if (descendantsReply.Item1)
                    {
                        l_AllDescendantUsers.Clear();
                        // Each site id is stored once in l_Sites and l_SiteInfo, and the first
                        // name seen wins. For example, (7, "North") then (7, "Annex") gives
                        // l_SiteInfo {7: "North"}, while both names go into l_SiteNames, which is
                        // not cleared here.
                        foreach (Bravatec.Core.Models.Api.Authorisation.Descendant descendant in descendantsReply.Item2.Items)
                        {
                            descendants.Add(descendant);
                            // Temp logic as most API DTOs bring back optional values as null for nullable values as oppossed to 0
                            // To keep things simple here we will just forcibly ensure site name is some value
                            if (descendant.SiteName == null)
                            {
                                descendant.SiteName = "No Site";
                            }
                            if (!l_SiteNames.Contains(descendant.SiteName))
                            {
                                l_SiteNames.Add(descendant.SiteName);
                            }
                            if (descendant.Site_Id == null)
                            {
                                descendant.Site_Id = 0;
                            }
                            if (!l_Sites.Contains(descendant.Site_Id.Value))
                            {
                                l_Sites.Add(descendant.Site_Id.Value);
                            }
                            if (!l_SiteInfo.ContainsKey(descendant.Site_Id.Value))
                            {
                                l_SiteInfo.Add(descendant.Site_Id.Value, descendant.SiteName);
                            }
                            // Site_Id is already non-null at this point, so SiteId always takes
                            // its value. A null Position_Id becomes 0.
                            l_AllDescendantUsers.Add(new Bravatec.Xamarin.Forms.MultiUserAuthsSummary() { Firstname = descendant.Firstname, MultiUserId = descendant.MultiUser_Id, MultiId = descendant.Multi_Id, Position = descendant.Position, PositionId = (descendant.Position_Id != null ? descendant.Position_Id.Value : 0), SiteName = descendant.SiteName, SiteId = (descendant.Site_Id != null ? descendant.Site_Id.Value : 0), Surname = descendant.Surname });
                        }

                    }
                }
                catch (Exception e)
                {

                }
                // This runs even if the first call failed; in that case no user, or only stale
                // ones, can match below.
                try
                {
                    // Descendants with outstanding assigns logic
                    var assignsReply = await DataManager.api.CallApiAsync<Bravatec.Core.Models.Sql.Tables.Resultset>($"/v2/authorisations/assigns/descendants");
                    if (assignsReply.Item1)
                    {
                        l_DescendantUsers.Clear();


                        // A null unacknowledged count is treated as 0.
                        i_NumberUnseen = assignsReply.Item2.Summary.UnAcknowledged_Count != null ? (int)assignsReply.Item2.Summary.UnAcknowledged_Count.Value : 0;
                        foreach (Bravatec.Core.Models.Api.Authorisation.User mu in assignsReply.Item2.Items)
                        {


                            // Only users already loaded from the descendants call are kept. The
                            // same summary object gets the count and is added to
                            // l_DescendantUsers, so both lists share it.
                            if (l_AllDescendantUsers.Exists(w => w.MultiUserId == mu.Id))
                            {
                                var aat_Count = new Bravatec.Xamarin.Forms.AuthorisationAssignToolCount() { Number_of_outstanding_authorisation_assigns = mu.OutstandingAuthorisations };
                                l_AllDescendantUsers.Where(s => s.MultiUserId == mu.Id).FirstOrDefault().aat_Count = aat_Count;
                                l_DescendantUsers.Add(l_AllDescendantUsers.Where(s => s.MultiUserId == mu.Id).FirstOrDefault());



                            }
                        }
                        // b_AllDescendants chooses which list is published. GroupBy keeps the
                        // first summary per MultiUserId in order, so ids 4, 9, 4 become 4, 9.
                        if (b_AllDescendants)
                        {
                            // Keep this parent pages copy up to date , so if the user does click back to this list 
                            // it has the correct count
                            s_ParentPage.l_Descendants = l_AllDescendantUsers;
                            s_ParentPage.l_Descendants = s_ParentPage.l_Descendants.GroupBy(s => s.MultiUserId).Select(t => t.First()).ToList();
                        }
                        else
                        {
                            s_ParentPage.l_Descendants = l_DescendantUsers;
                            s_ParentPage.l_Descendants = s_ParentPage.l_Descendants.GroupBy(s => s.MultiUserId).Select(t => t.First()).ToList();
                        }
                    }
                }
                catch (Exception exc)
                {

                }


                // Called after both requests whether or not they succeeded, and it still runs on
                // the background task.
                GetStaffCounts();



            });

        }
        #endregion

    }
}
