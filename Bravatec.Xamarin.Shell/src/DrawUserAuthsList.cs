/*
 * Builds the rows of an authorisations list inside a caller-supplied StackLayout and handles the
 * actions those rows offer: sign-off, not applicable, comments and evidence upload. The
 * constructor reorders the items and then runs DrawAuthsList. When no parent page is given, it
 * first loads two evidence lists from the server and draws only after both arrive. DrawAuthsList
 * draws either group rows that open a nested page or item rows with checkboxes, icons and hidden
 * comment views. Row and checkbox ClassId strings carry an assignment or group id plus lock
 * suffixes, and the toggle handlers strip and read these to find the matching data and sibling
 * controls. A photo upload runs as a callback chain of InsertDocument, Create_Generic_Link,
 * numbered chunk uploads and EndDocumentUpload, sharing aav_Picked, _currentFileUpload, documentId
 * and l_BytesToUpload between the steps.
 */
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Controls;
using Bravatec.Xamarin.Shell.Controllers;
using FFImageLoading.Forms;
using Newtonsoft.Json;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Param = Bravatec.Xamarin.Forms.Param;
using FFImageLoading.Transformations;
using Plugin.Media.Abstractions;
using Plugin.Media;
using Plugin.FilePicker.Abstractions;
using PathwayItem = Bravatec.Core.Models.Api.Pathway.PathwayItem;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// A StackLayout subclass whose constructor does all the drawing. The rows go into the
    /// sl_Authorisations layout passed in, and the shown code never adds children to this instance
    /// itself; the instance holds the handlers and upload state that those rows rely on.
    /// </summary>
    public class DrawUserAuthsList : StackLayout
    {
        /// <summary>
        /// Set true while drawing when any row under a non-Root group id has a non-zero
        /// AuthorisationId. Nothing clears it, and after the loop it reveals lbl_Authorise and
        /// narrows lbl_Name.
        /// </summary>
        private bool b_HeaderShow = false;
        /// <summary>
        /// Set true while drawing when any row under a non-Root group id has ShowNAOption set;
        /// after the loop it reveals lbl_NA.
        /// </summary>
        private bool b_NAShow = false;

        /// <summary>
        /// Resolved from DependencyService on first read and cached in _overlayController. While no
        /// implementation is registered the lookup returns null, so the getter keeps returning null
        /// and retries the lookup on each read.
        /// </summary>
        public ILoadingOverlayControl OverlayController
        {
            get
            {
                return _overlayController ?? (_overlayController = DependencyService.Get<ILoadingOverlayControl>());
            }
        }

        private DataManager dm;
        private ILoadingOverlayControl _overlayController;
        /// <summary>
        /// The item whose resource icon was last tapped. The upload callbacks link the new document
        /// to its AuthorisationAssignId and record the evidence against it, so it must stay the
        /// same item until the upload chain ends.
        /// </summary>
        private AuthorisationsAssign_View aav_Picked;
        /// <summary>
        /// Holds the evidence lists l_ResourceNeedUpload and l_AuthEvidence that drawing, the tap
        /// menu and the sign-off checks read. When the caller passes null, the constructor replaces
        /// it with a fresh page.
        /// </summary>
        private AuthorisationsPage s_ParentPage;
        /// <summary>
        /// Bytes still waiting to be sent. UploadNextChunk removes each chunk from the front, and
        /// an empty list means every part has gone and the document can be finished.
        /// </summary>
        private List<byte> l_BytesToUpload = new List<byte>();
        /// <summary>
        /// Chunk size in bytes. A 100,000-byte photo goes out as parts of 46080, 46080 and 7840
        /// bytes, and each full part becomes 61440 Base64 characters, because 46080 / 3 * 4 =
        /// 61440.
        /// </summary>
        private int i_UploadChunkSize = 46080;
        /// <summary>
        /// Incremented before each part is sent, so the first part sent by this instance is
        /// numbered 1.
        /// </summary>
        private int i_CurrentChunkNo = 0;
        private int i_TotalBytesToUpload = 0;
        /// <summary>
        /// Sign-off checkbox of the row whose resource icon was tapped, or null if none matched.
        /// After a successful upload it is re-enabled if it is disabled.
        /// </summary>
        private Checkbox sw_Picker = null;
        /// <summary>
        /// Created on the first attachment. InsertDocument picks the first entry in it that still
        /// has bytes.
        /// </summary>
        private List<FileUpload> fileUploads;
        /// <summary>
        /// Set true when InsertDocument starts a document record and false when a new photo is
        /// queued.
        /// </summary>
        private bool isUploading = false;
        /// <summary>
        /// The upload in progress. InsertDocumentCompleted stores the new document id in it, and
        /// the chunk, finish and local-link steps read its id, name and extension.
        /// </summary>
        private FileUpload _currentFileUpload;
        /// <summary>
        /// Result of the InsertDocument call. Element 0 holds the new document id, which
        /// EndDocumentUploadCompleted reuses when it records the evidence link locally.
        /// </summary>
        private List<Bravatec.Xamarin.Forms.NewIdObj> documentId;
        /// <summary>
        /// Copy of the reordered item list. Only the list is new: its entries are the same objects
        /// the caller passed. SelfAuthToggled updates dates, comments and NA on these entries and
        /// scans them to decide whether a group's final item may be signed.
        /// </summary>
        private List<AuthorisationsAssign_View> l_DrawnAuthorisationsList = new List<AuthorisationsAssign_View>();
        /// <summary>
        /// Dependency rows that SelfAuthToggled checks before a sign-off. It is copied, so later
        /// changes to the caller's list do not affect it.
        /// </summary>
        private List<Generic_Dependency> l_DependencyItems = new List<Generic_Dependency>();

        /// <summary>
        /// Reorders l_AuthorisationsList in place, which also changes the caller's list. It draws
        /// at once when ParentPage is given; when ParentPage is null it draws after two chained
        /// server loads, on the main thread.
        /// </summary>
        public DrawUserAuthsList(DataManager data, List<AuthorisationsAssign_View> l_AuthorisationsList, string s_Parent,
            string s_ParentGroupId,
            StackLayout sl_Authorisations, Label lbl_NoAuthorisationsMsg,
            Label lbl_Name, Label lbl_NA, Label lbl_Authorise, AuthorisationsPage ParentPage, List<Generic_Dependency> l_depend)
        {
            dm = data;
            s_ParentPage = ParentPage;
            l_DependencyItems = l_depend.ToList();

            // Moves each item whose AllowComments is 99 to just after the last other item of its
            // group. Iterating a copy lets the loop edit the list. Example: [A1 g5, F g5, A2 g5, B
            // g7] becomes [A1, A2, F, B]. F is removed, the last g5 item A2 is then at index 1,
            // and F is inserted at index 2.
            foreach (AuthorisationsAssign_View aav in l_AuthorisationsList.ToList().Where(w => w.AllowComments == 99))
            {
                // An item that is alone in its group has nothing to follow, so it stays where it
                // is.
                if(l_AuthorisationsList.Where(t => t.AuthorisationGroupId == aav.AuthorisationGroupId).Count() > 1)
                {
                    l_AuthorisationsList.Remove(aav);
                    l_AuthorisationsList.Insert(l_AuthorisationsList.IndexOf(l_AuthorisationsList.Where(t => t.AuthorisationGroupId == aav.AuthorisationGroupId).Last()) + 1, aav);
                }
            }

            l_DrawnAuthorisationsList = l_AuthorisationsList.ToList();

            if (s_ParentPage == null) //info still needs loading so welcome page doesnt work
            {
                // A blank page used only to hold the two lists loaded below, because DrawAuthsList
                // and the tap handlers read them from s_ParentPage.
                s_ParentPage = new AuthorisationsPage(data, 0);

                // The second load starts only after the first returns, and drawing waits for both
                // because it reads both lists. The draw is sent to the main thread because it
                // creates and adds views from a server callback.
                dm.DataAccess.CallProcedure(dm.SessionId, "Get_Evidence_Required_Auths", new List<Param>()
                {
                    new Param("MultiId", dm.MultiUser.MultiId)
                }, (IAsyncResult res) =>
                {
                    // Configuration entries for items that need evidence uploaded. Their Parent_Id
                    // is compared with AuthorisationId.
                    s_ParentPage.l_ResourceNeedUpload = dm.DataAccess.GetList<Generic_Configuration>(res, true);

                    dm.DataAccess.CallProcedure(dm.SessionId, "Get_HIT_Criteria_Links", new List<Param>()
                    {
                        new Param("MultiUserId", dm.MultiUser.MultiUserId)
                    }, (IAsyncResult res2) =>
                    {
                        // Evidence links already attached. Their Object_Id is compared with
                        // AuthorisationAssignId.
                        s_ParentPage.l_AuthEvidence = dm.DataAccess.GetList<GenericLink>(res2, true);

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            DrawAuthsList(dm, l_AuthorisationsList, s_Parent, s_ParentGroupId, sl_Authorisations,
                                    lbl_NoAuthorisationsMsg, lbl_Name, lbl_NA, lbl_Authorise, s_ParentPage);
                        });
                    });
                });
            }
            else
            {
                DrawAuthsList(dm, l_AuthorisationsList, s_Parent, s_ParentGroupId, sl_Authorisations,
                                    lbl_NoAuthorisationsMsg, lbl_Name, lbl_NA, lbl_Authorise, s_ParentPage);
            }
        }

        /// <summary>
        /// Adds one Grid per row to sl_Authorisations. When s_Parent is Root it draws top-level
        /// groups. Otherwise s_ParentGroupId names the group whose child groups and items are
        /// drawn, and the value Pathway draws every item, with a title row for each group name.
        /// Rows are first collected in l_AddedAuthGroups, then sorted and turned into views.
        /// </summary>
        private void DrawAuthsList(DataManager data, List<AuthorisationsAssign_View> l_AuthorisationsList, string s_Parent,
            string s_ParentGroupId,
            StackLayout sl_Authorisations, Label lbl_NoAuthorisationsMsg,
            Label lbl_Name, Label lbl_NA, Label lbl_Authorise, AuthorisationsPage ParentPage)
        {
            // Holds real items and synthetic group rows. Synthetic rows carry
            // AuthorisationAssignId 0 and copy the group's id, description and display order.
            List<AuthorisationsAssign_View> l_AddedAuthGroups = new List<AuthorisationsAssign_View>();

            // With an empty list nothing is drawn, and only the no-authorisations message is
            // shown.
            if (l_AuthorisationsList.Count > 0)
            {
                if (lbl_NoAuthorisationsMsg != null)
                {
                    lbl_NoAuthorisationsMsg.IsVisible = false;
                }

                // Root mode shows one row per top-level group that has items anywhere beneath it.
                if (s_Parent == "Root")
                {
                    foreach (AuthorisationsAssign_View av in l_AuthorisationsList)
                    {
                        // A group counts as top level when exactly one entry in
                        // dm.l_MultiAuthGroups has its id and ParentGroupId 0. The first item seen
                        // from that group stands for the whole group.
                        if (dm.l_MultiAuthGroups.Count(c => c.AuthorisationGroupId == av.AuthorisationGroupId && c.ParentGroupId == 0) == 1) //top level group
                        {
                            if (l_AddedAuthGroups.Count(c => c.AuthorisationGroupId == av.AuthorisationGroupId) == 0) //first time we have seen the group
                            {
                                l_AddedAuthGroups.Add(av);
                            }
                        }
                        else
                        {
                            // For an item in a nested group, walks up the ParentGroupId links to
                            // the top-level ancestor and adds one synthetic row for that ancestor.
                            // Items whose group is not in the group list at all are not drawn.
                            AuthorisationGroups ag_Root = dm.l_MultiAuthGroups.FirstOrDefault(f => f.AuthorisationGroupId == av.AuthorisationGroupId);

                            if (ag_Root != null)
                            {
                                while (ag_Root.ParentGroupId != 0)
                                {
                                    // Single throws if a parent id is missing from the group list
                                    // or appears more than once in it.
                                    ag_Root = dm.l_MultiAuthGroups.Single(s => s.AuthorisationGroupId == ag_Root.ParentGroupId);
                                }

                                // Several items under the same ancestor add only one row.
                                if (l_AddedAuthGroups.Count(c => c.AuthorisationGroupId == ag_Root.AuthorisationGroupId) == 0)
                                {
                                    l_AddedAuthGroups.Add(new AuthorisationsAssign_View()
                                    {
                                        AuthorisationAssignId = 0,
                                        AuthorisationGroupId = Convert.ToInt32(ag_Root.AuthorisationGroupId),
                                        AuthorisationGroup = ag_Root.Description,
                                        GroupDisplayOrder = ag_Root.DisplayOrder
                                    });
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A child group of the current group gets a row when it holds items in this
                    // list or has child groups of its own. Ids are compared as strings because
                    // s_ParentGroupId is text.
                    foreach (AuthorisationGroups ag in dm.l_MultiAuthGroups.Where(w => w.ParentGroupId.ToString() == s_ParentGroupId))
                    {
                        if (l_AddedAuthGroups.Count(c => c.AuthorisationGroupId == ag.AuthorisationGroupId) == 0)
                        {
                            if (l_AuthorisationsList.Count(c => c.AuthorisationGroupId == ag.AuthorisationGroupId) > 0 ||
                                dm.l_MultiAuthGroups.Count(c => c.ParentGroupId == ag.AuthorisationGroupId) > 0)
                            {
                                l_AddedAuthGroups.Add(new AuthorisationsAssign_View()
                                {
                                    AuthorisationAssignId = 0,
                                    AuthorisationGroupId = Convert.ToInt32(ag.AuthorisationGroupId),
                                    AuthorisationGroup = ag.Description,
                                    GroupDisplayOrder = ag.DisplayOrder
                                });
                            }
                        }
                    }

                    // Items of the current group itself are added as item rows, and so is every
                    // item when s_ParentGroupId is Pathway. Items of a direct child group only
                    // make sure the child's group row exists; the earlier loop may already have
                    // added it.
                    foreach (AuthorisationsAssign_View av in l_AuthorisationsList)
                    {
                        if (av.AuthorisationGroupId.ToString() == s_ParentGroupId || s_ParentGroupId == "Pathway")
                        {
                            l_AddedAuthGroups.Add(av);
                        }
                        else if (dm.l_MultiAuthGroups.Count(c => (c.AuthorisationGroupId == av.AuthorisationGroupId && c.ParentGroupId.ToString() == s_ParentGroupId)) == 1)
                        {
                            // Exactly one match is guaranteed by the Count check just above, so
                            // Single cannot throw here.
                            AuthorisationGroups ag = dm.l_MultiAuthGroups.Single(s => (s.AuthorisationGroupId == av.AuthorisationGroupId && s.ParentGroupId.ToString() == s_ParentGroupId));

                            if (l_AddedAuthGroups.Count(c => c.AuthorisationGroupId == av.AuthorisationGroupId) == 0)
                            {
                                l_AddedAuthGroups.Add(new AuthorisationsAssign_View()
                                {
                                    AuthorisationAssignId = 0,
                                    AuthorisationGroupId = Convert.ToInt32(av.AuthorisationGroupId),
                                    AuthorisationGroup = av.AuthorisationGroup,
                                    GroupDisplayOrder = ag.DisplayOrder
                                });
                            }
                        }
                    }
                }

                // Group names that already have a title row in Pathway mode.
                List<string> l_PathGroupTitle = new List<string>();

                // Rows that have a GroupDisplayOrder come first, because false sorts before true.
                // Rows are then ordered by that value and then by AuthDisplayOrder.
                foreach (AuthorisationsAssign_View aav in l_AddedAuthGroups.OrderBy(o => o.GroupDisplayOrder == null).ThenBy(t => t.GroupDisplayOrder).ThenBy(th => th.AuthDisplayOrder))
                {
                    // Only rows with a non-zero AuthorisationId set the header flag, so group rows
                    // leave it unchanged.
                    if(s_ParentGroupId != "Root")
                    {
                        if (aav.AuthorisationId != 0) { b_HeaderShow = true; }
                        if (aav.ShowNAOption != null) { b_NAShow = true; }
                    }

                    // A title row goes in before the first row that carries each new group name.
                    // The first title gets a 10-unit top margin and later titles get 20.
                    if (s_ParentGroupId == "Pathway" && !l_PathGroupTitle.Contains(aav.AuthorisationGroup))
                    {
                        l_PathGroupTitle.Add(aav.AuthorisationGroup);

                        Grid grid_Title = new Grid
                        {
                            BackgroundColor = dm.Options.HighlightBackground,
                            ColumnSpacing = 10,
                            Padding = new Thickness(20, 5, 0, 5)
                        };

                        if(l_PathGroupTitle.Count == 1)
                        {
                            grid_Title.Margin = new Thickness(0, 10, 0, 0);
                        }
                        else
                        {
                            grid_Title.Margin = new Thickness(0, 20, 0, 0);
                        }
                        

                        grid_Title.Children.Add(new Label
                        {
                            Text = aav.AuthorisationGroup,
                            FontSize = 14,
                            TextColor = dm.Options.DarkText,
                            HorizontalOptions = LayoutOptions.Start,
                            LineBreakMode = LineBreakMode.WordWrap,
                            FontAttributes = FontAttributes.None
                        });

                        sl_Authorisations.Children.Add(grid_Title);
                    }

                    // Each row is a Grid. Column 0 is a 10-unit spacer and column 1 holds the text
                    // StackLayout. Fixed columns are appended after these for the resource icon,
                    // comments icon, tick box and NA box.
                    Grid g_App = new Grid
                    {
                        BackgroundColor = Color.White,
                        ColumnSpacing = 10,
                        Padding = 5
                    };

                    // App row
                    g_App.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

                    // Group rows are tagged AG plus the group id and item rows A plus the
                    // assignment id. SelfAuthToggled later finds a group's final item row by its A
                    // tag.
                    if (s_Parent == "Root" || aav.AuthorisationId == 0)
                    {
                        g_App.ClassId = "AG" + aav.AuthorisationGroupId.ToString();
                        g_App.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Absolute) });
                    }
                    else
                    {
                        g_App.ClassId = "A" + aav.AuthorisationAssignId.ToString();
                        g_App.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Absolute) });
                    }

                    // The star column takes whatever width the fixed columns leave.
                    g_App.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                    // Records whether column 2 holds the resource icon, which moves the checkboxes
                    // one column to the right.
                    bool b_AddResourceImage = false;

                    if (s_Parent != "Root")
                    {
                        // The icon appears when the item has linked resources or needs evidence
                        // uploaded.
                        if (dm.l_MultiAuthResourceConfig.Count(c => c.Parent_Id == aav.AuthorisationId) > 0 || s_ParentPage.l_ResourceNeedUpload.Count(c => c.Parent_Id == aav.AuthorisationId) > 0)
                        {
                            g_App.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25, GridUnitType.Absolute) });

                            // ClassId is the bare assignment id, which the tap handler compares
                            // with the checkbox ids.
                            Image img_Resource = new Image
                            {
                                ClassId = aav.AuthorisationAssignId.ToString(),
                                HorizontalOptions = LayoutOptions.Center,
                                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.MoreIcon.png"),
                                WidthRequest = 25
                            };

                            g_App.Children.Add(img_Resource, 2, 0);
                            b_AddResourceImage = true;

                            // Builds the action sheet when the icon is tapped. Open Resource,
                            // Upload Evidence and Show Evidence are added in that order, each only
                            // when its list has entries for this item. Cancel or any other answer
                            // matches no case and does nothing.
                            img_Resource.GestureRecognizers.Add(new TapGestureRecognizer
                            {
                                Command = new Command(async (x) =>
                                {
                                    sw_Picker = null;

                                    Grid g = (Grid)img_Resource.Parent;

                                    // Finds this row's sign-off checkbox by stripping the lock
                                    // suffixes from each ClassId and comparing the result with the
                                    // icon's id. The NA box never matches because its ClassId
                                    // starts with NA. The box is stored so
                                    // EndDocumentUploadCompleted can re-enable it.
                                    sw_Picker = (Checkbox)g.Children.FirstOrDefault(f => f.ClassId.Replace("ViewResourceNotMet", "").Replace("FinalSignOffNotMet", "") == img_Resource.ClassId && f is Checkbox);

                                    List<string> l_Buttons = new List<string>();

                                    if (dm.l_MultiAuthResourceConfig.Count(c => c.Parent_Id == aav.AuthorisationId) > 0) 
                                    {
                                        l_Buttons.Add("Open Resource");
                                    }

                                    if (s_ParentPage.l_ResourceNeedUpload.Count(c => c.Parent_Id == aav.AuthorisationId) > 0)
                                    {
                                        l_Buttons.Add("Upload Evidence");
                                    }

                                    // Stored in a field because the upload callbacks run after
                                    // this handler has returned.
                                    aav_Picked = aav;

                                    // Show Evidence is offered only when at least one link has
                                    // this assignment as its Object_Id.
                                    if (s_ParentPage.l_AuthEvidence.Count(c => c.Object_Id == aav_Picked.AuthorisationAssignId) > 0) //already has an image attached
                                    {
                                        l_Buttons.Add("Show Evidence");
                                    }

                                    if (l_Buttons.Count > 0)
                                    {
                                        string ss_Answer = await Application.Current.MainPage.DisplayActionSheet("Select Action", "Cancel", null, l_Buttons.ToArray());

                                        switch (ss_Answer)
                                        {
                                            case "Open Resource":
                                                await Navigation.PushAsync(new AuthorisationsResources(dm, aav));
                                                break;

                                            case "Upload Evidence":
                                                // Photo is the only attach choice, so dismissing the
                                                // sheet leaves the upload unstarted.
                                                await Application.Current.MainPage.DisplayAlert("Notice", "You can only upload images from the app", "OK");

                                                string ss = await Application.Current.MainPage.DisplayActionSheet("Attach image", "Cancel", null, "Photo");

                                                switch (ss)
                                                {
                                                    case "Photo":
                                                        await AttachFromCamera();
                                                        break;
                                                }
                                                break;

                                            case "Show Evidence":
                                                // Passes only the links whose Object_Id is this
                                                // assignment.
                                                await Navigation.PushAsync(new AuthorisationsResources(dm, aav, s_ParentPage.l_AuthEvidence.Where(w => w.Object_Id == aav.AuthorisationAssignId).ToList(), true));
                                                break;
                                        }
                                    }
                                }),
                            });
                        }
                    }

                    // Only item rows get checkboxes. Root rows and group rows skip this block.
                    if (s_Parent != "Root" && aav.AuthorisationId != 0)
                    {
                        // Set to 1 when a comments column is added, which moves both checkboxes
                        // one column to the right.
                        int i_AllowCommentsSize = 0;

                        // AllowComments values 99, 4 and 5 get no comments icon. Any other
                        // non-null value gets a 40-unit column and the icon at column 3.
                        if (aav.AllowComments != null && !new int[] { 99, 4, 5 }.Contains(aav.AllowComments.Value))
                        {
                            i_AllowCommentsSize = 1;

                            g_App.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Absolute) });

                            CachedImageExtended img_Comments = new CachedImageExtended
                            {
                                ClassId = aav.AuthorisationAssignId.ToString(),
                                HorizontalOptions = LayoutOptions.Center,
                                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.AuthComment.png"),
                                WidthRequest = 30,
                                HeightRequest = 30
                            };

                            g_App.Children.Add(img_Comments, 3, 0);

                            // Tapping the icon shows or hides every child of the text StackLayout
                            // that has no AutomationId, which are the comment views. The title and
                            // the Authorised by label carry Show, so they stay visible.
                            img_Comments.GestureRecognizers.Add(new TapGestureRecognizer
                            {
                                Command = new Command((x) =>
                               {
                                   foreach (var b in ((StackLayout)(g_App.Children.FirstOrDefault(f => f is StackLayout))).Children)
                                   {
                                       if (b.AutomationId == null)
                                       {
                                           b.IsVisible = !b.IsVisible;
                                       }
                                   }
                               })
                            });
                        }

                        // The tick and NA columns are always appended. The NA branch below may
                        // append one more.
                        g_App.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Absolute) }); //tick box

                        g_App.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60, GridUnitType.Absolute) }); //na box

                        // IsChecked is set here and below before the handler is attached, so
                        // setting the initial state cannot run SelfAuthToggled.
                        Checkbox sw_Auth = new Checkbox
                        {
                            ClassId = aav.AuthorisationAssignId.ToString(),
                            VerticalOptions = LayoutOptions.Center,
                            WidthRequest = 35,
                            IsChecked = false //initially set to false
                        };

                        Checkbox sw_NA = new Checkbox
                        {
                            ClassId = "NA" + aav.AuthorisationAssignId.ToString(),
                            VerticalOptions = LayoutOptions.Center,
                            WidthRequest = 35,
                            Margin = new Thickness(0, 0, 0, 0)
                        };

                        // Worked layouts: with NA, a resource icon and comments, the columns end
                        // up 10, star, 25, 40, 40, 40, 60, with comments at 3, NA at 4 and tick at
                        // 5. With NA alone they are 10, star, 40, 60, with NA at 2 and tick at 3.
                        if (aav.ShowNAOption != null)
                        {
                            if (b_AddResourceImage || (aav.AllowComments != null && !new int[] { 99, 4, 5 }.Contains(aav.AllowComments.Value)))
                            {
                                g_App.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60, GridUnitType.Absolute) });
                                // The column that was 60 wide becomes 40, and the newly added last
                                // column takes 60.
                                g_App.ColumnDefinitions[g_App.ColumnDefinitions.Count - 2].Width = new GridLength(40, GridUnitType.Absolute); //na box

                                g_App.Children.Add(sw_Auth, 4 + i_AllowCommentsSize, 0);
                                g_App.Children.Add(sw_NA, 3 + i_AllowCommentsSize, 0);
                            }
                            else
                            {
                                g_App.Children.Add(sw_Auth, 3 + i_AllowCommentsSize, 0);
                                g_App.Children.Add(sw_NA, 2 + i_AllowCommentsSize, 0);
                            }
                        }
                        else if (b_AddResourceImage)
                        {
                            // Without NA, the tick goes in the 60-unit column, after the resource
                            // icon when present.
                            g_App.Children.Add(sw_Auth, 4 + i_AllowCommentsSize, 0);
                        }
                        else
                        {
                            g_App.Children.Add(sw_Auth, 3 + i_AllowCommentsSize, 0);
                        }

                        // The row shows as ticked after either a self-authorisation or a manager
                        // authorisation.
                        if (aav.SelfAuthDate != null || aav.AuthorisedDate != null)
                        {
                            sw_Auth.IsChecked = true;
                        }

                        // NA is ticked only for the value 1; null and 0 both leave it clear.
                        if (aav.NA != null && aav.NA == 1)
                        {
                            sw_NA.IsChecked = true;
                        }

                        AuthorisationGroups ag_Check = null;

                        // An entry for this item's group with Expired 1 locks the row.
                        if (dm?.l_MultiAuthGroups != null)
                        {
                            ag_Check = dm.l_MultiAuthGroups.FirstOrDefault(f => f.AuthorisationGroupId == aav.AuthorisationGroupId && f.Expired == 1);
                        }

                        // Rows that are manager-authorised or in an expired group cannot be
                        // changed here.
                        if (aav.AuthorisedDate != null || ag_Check != null)
                        {
                            sw_Auth.IsEnabled = false;
                            sw_NA.IsEnabled = false;
                        }

                        // For an item with AllowComments 99, each other row of its group that is
                        // neither self- nor manager-authorised appends FinalSignOffNotMet and
                        // disables NA. An expired group does the same for every row of the group.
                        // The suffix can be appended more than once, and the toggle handler only
                        // tests whether it is contained.
                        if (aav.AllowComments != null && aav.AllowComments.Value == 99)
                        {
                            foreach (AuthorisationsAssign_View a in l_AddedAuthGroups.Where(w => w.AuthorisationGroupId == aav.AuthorisationGroupId).OrderBy(o => o.AuthDisplayOrder).ToList()) //authorised by itself, need to check others with a group can be
                            {
                                if ((a != aav && a.SelfAuthDate == null && a.AuthorisedDate == null) || ag_Check != null)
                                {
                                    sw_Auth.ClassId += "FinalSignOffNotMet";
                                    sw_NA.IsEnabled = false;
                                }
                            }
                        }

                        // Handlers are attached only after the initial ticks are set.
                        sw_Auth.OnCheckChanged += SelfAuthToggled;
                        sw_NA.OnCheckChanged += NAToggled;

                        // ViewResourceNotMet is appended when a linked resource is missing from
                        // dm.l_ResourceIdsViewed, or when evidence is needed and no link with
                        // table id 76 exists for this assignment. An expired group also triggers
                        // both checks. Up to two copies can be appended.
                        if (b_AddResourceImage)
                        {
                            if (dm.l_MultiAuthResourceConfig.Count(w => w.Parent_Id == aav.AuthorisationId) > 0)
                            {
                                foreach (Generic_Configuration gc in dm.l_MultiAuthResourceConfig.Where(w => w.Parent_Id == aav.AuthorisationId))
                                {
                                    if (dm.l_ResourceIdsViewed.Count(c => c.ResourceId.ToString() == gc.Value) == 0 || ag_Check != null)
                                    {
                                        sw_Auth.ClassId += "ViewResourceNotMet";
                                        break;
                                    }
                                }
                            }

                            // && binds tighter than ||, so the condition holds when all three
                            // evidence conditions hold together, or when the group is expired.
                            if (s_ParentPage.l_ResourceNeedUpload.Count > 0 &&
                                s_ParentPage.l_ResourceNeedUpload.Count(c => c.Parent_Id == aav.AuthorisationId) > 0 &&
                                s_ParentPage.l_AuthEvidence.Count(c => c.Object_Generic_Configuration_Table_Id == 76 &&
                                    c.Object_Id == aav.AuthorisationAssignId) == 0 || ag_Check != null)
                            {
                                sw_Auth.ClassId += "ViewResourceNotMet";
                            }
                        }
                    }

                    // Used by group rows to count the unsigned items in the group and its
                    // descendants.
                    AuthorisationGroups ag_Head = dm.l_MultiAuthGroups.FirstOrDefault(f => f.AuthorisationGroupId == aav.AuthorisationGroupId);

                    bool bc = false;
                    int i_remains = 0;

                    if (s_Parent == "Root" || aav.AuthorisationId == 0)
                    {
                        if (ag_Head != null)
                        {
                            // Example: a group of four items, one self-authorised, one with NA 1
                            // and two with neither, gives bc true and 2 remaining. Items with NA 0
                            // are counted too, but only after an item with NA null has triggered
                            // the count.
                            if (l_AuthorisationsList.Count(c => c.AuthorisationGroupId == ag_Head.AuthorisationGroupId && c.SelfAuthDate == null && c.NA == null) > 0)
                            {
                                bc = true;
                                i_remains = l_AuthorisationsList.Count(c => c.AuthorisationGroupId == ag_Head.AuthorisationGroupId && c.SelfAuthDate == null && (c.NA == null || (c.NA != null && c.NA.Value != 1)));
                            }

                            // Descends through nested groups. Each pass counts every child of the
                            // current ag_Head, and ag_Head ends the pass as the last child in that
                            // list, so the next pass continues beneath it. The loop stops at a
                            // group with no children.
                            while (dm.l_MultiAuthGroups.Count(c => c.ParentGroupId == ag_Head.AuthorisationGroupId) != 0)
                            {
                                // ToList fixes the set of children before ag_Head is reassigned
                                // inside the loop.
                                foreach (AuthorisationGroups ag_Nest in dm.l_MultiAuthGroups.Where(w => w.ParentGroupId == ag_Head.AuthorisationGroupId).ToList())
                                {
                                    if (l_AuthorisationsList.Count(c => c.AuthorisationGroupId == ag_Nest.AuthorisationGroupId && c.SelfAuthDate == null && c.NA == null) > 0)
                                    {
                                        ag_Head = ag_Nest;
                                        i_remains += l_AuthorisationsList.Count(c => c.AuthorisationGroupId == ag_Nest.AuthorisationGroupId && c.SelfAuthDate == null && (c.NA == null || (c.NA != null && c.NA.Value != 1)));
                                        bc = true;
                                    }
                                    else
                                    {
                                        ag_Head = ag_Nest;
                                    }
                                }
                            }

                            if (bc)
                            {
                                string ss_remain = i_remains + " remaining";

                                // The count label spans from column 1 to the last column and is
                                // aligned to the end. The title's 70-unit right margin keeps its
                                // text out from under the label.
                                g_App.Children.Add(new FontLabel
                                {
                                    HorizontalOptions = LayoutOptions.End,
                                    VerticalOptions = LayoutOptions.CenterAndExpand,
                                    Text = ss_remain,
                                    FontFamily = dm.Options.TextFamilyLight,
                                    FontSize = 11
                                }, 1, g_App.ColumnDefinitions.Count, 0, 1);
                            }
                        }
                    }

                    // ClassId repeats the assignment id, so SelfAuthToggled can find this
                    // StackLayout and its editor by id.
                    StackLayout sl = new StackLayout
                    {
                        ClassId = aav.AuthorisationAssignId.ToString(),
                        Padding = new Thickness(0, 15),
                        Orientation = StackOrientation.Vertical,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    };

                    // A pending manager authorisation, with an authoriser but no date, gets less
                    // padding.
                    if (s_Parent != "Root" && aav.AuthorisationId != 0 && aav.AuthorisedById != null && aav.AuthorisedDate == null)
                    {
                        sl.Padding = new Thickness(0, 10);
                    }

                    // AutomationId Show keeps this label visible when the comment views are
                    // toggled.
                    FontLabel lbl_Authorisation = new FontLabel
                    {
                        AutomationId = "Show",
                        FontSize = 14,
                        TextColor = dm.Options.DarkText,
                        HorizontalOptions = LayoutOptions.Start,
                        LineBreakMode = LineBreakMode.WordWrap,
                        FontAttributes = FontAttributes.None,
                        FontFamily = data.Options.TextFamilyBold,
                        Margin = bc ? new Thickness(2, 5, 70, 5) : new Thickness(2)
                    };

                    if (s_Parent == "Root" || aav.AuthorisationId == 0)
                    {
                        lbl_Authorisation.Text = aav.AuthorisationGroup.ConvertUnicode();
                    }
                    else
                    {
                        // The fixed instruction text is removed from item descriptions before they
                        // are shown.
                        lbl_Authorisation.Text = aav.AuthorisationDescription.Replace("(once selected please close this window)", "").ConvertUnicode();
                    }

                    sl.Children.Add(lbl_Authorisation);

                    // The comment views depend on AllowComments: 1 shows the manager comment, 2
                    // the employee comment and 3 both. All are created hidden and appear when the
                    // row or the comments icon is tapped.
                    if (s_Parent != "Root" && aav.AuthorisationId != 0 && aav.AllowComments != null)
                    {
                        string s_Comments = "";

                        // The prefix is the authoriser's name when one is set, otherwise Manager;
                        // either way it ends with a colon and a space.
                        string ss_Man = (aav.AuthorisedById != null ? aav.AuthoriserFirstname + " " + aav.AuthoriserSurname : "" + "Manager") + ": ";

                        switch (aav.AllowComments.Value)
                        {
                            // Case 1 builds the manager line from Comments and an optional
                            // dd/MM/yyyy date.
                            case 1: //asc text field display read only after complete

                                if (!string.IsNullOrWhiteSpace(aav.Comments))
                                {
                                    ss_Man += aav.Comments.ConvertUnicode();
                                }

                                if(aav.CommentDate != null)
                                {
                                    ss_Man += " - " + aav.CommentDate.Value.ToString("dd/MM/yyyy");
                                }

                                break;

                            // Case 2 uses Comments as the text shown once the item is authorised.
                            case 2: //asc text field edit, read only when complete

                                if (!string.IsNullOrWhiteSpace(aav.Comments))
                                {
                                    s_Comments = aav.Comments.ConvertUnicode();
                                }

                                break;

                            // Case 3 takes the employee text from EmployeeComments and appends
                            // Commentor directly before the manager comment.
                            case 3: //asc text field edit and display, read only after complete

                                if (!string.IsNullOrWhiteSpace(aav.EmployeeComments))
                                {
                                    s_Comments = aav.EmployeeComments.ConvertUnicode();
                                }

                                ss_Man += aav.Commentor + aav.Comments.ConvertUnicode();

                                if (aav.CommentDate != null)
                                {
                                    ss_Man += " - " + aav.CommentDate.Value.ToString("dd/MM/yyyy");
                                }

                                break;
                        }

                        // Once the item is manager-authorised, every comment view is a read-only
                        // label.
                        if (aav.AuthorisedDate != null)
                        {
                            if (new int[] { 2, 3 }.Contains(aav.AllowComments.Value))
                            {
                                sl.Children.Add(new Label
                                {
                                    IsVisible = false,
                                    Text = "Comments: " + s_Comments.ConvertUnicode(),
                                    FontSize = 12,
                                    TextColor = dm.Options.DarkText,
                                    HorizontalOptions = LayoutOptions.Start,
                                    LineBreakMode = LineBreakMode.WordWrap,
                                    FontAttributes = FontAttributes.Italic
                                });
                            }

                            if (new int[] { 1, 3 }.Contains(aav.AllowComments.Value))
                            {
                                sl.Children.Add(new Label
                                {
                                    IsVisible = false,
                                    Text = ss_Man,
                                    FontSize = 12,
                                    TextColor = dm.Options.DarkText,
                                    HorizontalOptions = LayoutOptions.Start,
                                    LineBreakMode = LineBreakMode.WordWrap,
                                    FontAttributes = FontAttributes.Italic
                                });
                            }
                        }
                        else
                        {
                            // Before authorisation, who can edit depends on whether the viewer
                            // owns the item.
                            if (new int[] { 2, 3 }.Contains(aav.AllowComments.Value))
                            {
                                // The owner of the item gets an editor and a Save button. The
                                // button starts disabled and is enabled by the first text change.
                                if (aav.MultiUserId == dm.MultiUser.MultiUserId)
                                {
                                    EditorAutoHeight ed_SelfComments = new EditorAutoHeight
                                    {
                                        IsVisible = false,
                                        ClassId = aav.AuthorisationAssignId.ToString(),
                                        Text = aav.EmployeeComments.ConvertUnicode(),
                                        FontSize = 12,
                                        TextColor = dm.Options.DarkText,
                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                        BackgroundColor = Color.FromHex("F4F4F4")
                                    };

                                    sl.Children.Add(ed_SelfComments);

                                    Button ed = new Button()
                                    {
                                        IsVisible = false,
                                        IsEnabled = false,
                                        Text = "Save",
                                        ClassId = aav.AuthorisationAssignId.ToString(),
                                        FontSize = dm.Options.PrimaryTextSize,
                                        HeightRequest = 40,
                                        FontFamily = dm.Options.TextFamily,
                                        BackgroundColor = dm.Options.ButtonBackground,
                                        TextColor = dm.Options.ButtonText,
                                        FontAttributes = FontAttributes.Bold,
                                        CornerRadius = 0,
                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                    };

                                    sl.Children.Add(ed);

                                    ed.Clicked += Ed_Clicked;

                                    // Finds the Save button with the editor's ClassId in this
                                    // StackLayout. Ed_Clicked disables it again after saving.
                                    ed_SelfComments.TextChanged += (sender, e) =>
                                    {
                                        ((Button)sl.Children.FirstOrDefault(f => f is Button && f.ClassId == ed_SelfComments.ClassId)).IsEnabled = true;
                                    };
                                }
                                else
                                {
                                    // Other users see the employee comment read-only.
                                    sl.Children.Add(new Label
                                    {
                                        IsVisible = false,
                                        Text = aav.EmployeeComments.ConvertUnicode(),
                                        FontSize = 12,
                                        TextColor = dm.Options.DarkText,
                                        HorizontalOptions = LayoutOptions.Start,
                                        LineBreakMode = LineBreakMode.WordWrap,
                                        FontAttributes = FontAttributes.Italic
                                    });
                                }
                            }

                            if (new int[] { 1 , 3}.Contains(aav.AllowComments.Value))
                            {
                                // Users other than the owner get an editable manager comment
                                // tagged Man plus the id. The owner sees the manager line as a
                                // label.
                                if (aav.MultiUserId != dm.MultiUser.MultiUserId)
                                {
                                    Editor ed_Comments = new Editor
                                    {
                                        IsVisible = false,
                                        ClassId = "Man" + aav.AuthorisationAssignId.ToString(),
                                        Text = aav.Comments.ConvertUnicode(),
                                        FontSize = 12,
                                        TextColor = dm.Options.DarkText,
                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                        BackgroundColor = Color.FromHex("F4F4F4")
                                    };

                                    sl.Children.Add(ed_Comments);
                                }
                                else
                                {
                                    sl.Children.Add(new Label
                                    {
                                        IsVisible = false,
                                        Text = ss_Man,
                                        FontSize = 12,
                                        TextColor = dm.Options.DarkText,
                                        HorizontalOptions = LayoutOptions.Start,
                                        LineBreakMode = LineBreakMode.WordWrap,
                                        FontAttributes = FontAttributes.Italic
                                    });
                                }
                            }
                        }
                    }

                    // This label carries Show, so it stays visible when the comments are toggled.
                    // A date is added only when AuthorisedDate is set.
                    if (aav.AuthorisedById != null && s_Parent != "Root" && aav.AuthorisationId != 0)
                    {
                        sl.Children.Add(new Label
                        {
                            AutomationId = "Show",
                            Text = "Authorised by " + aav.AuthoriserFirstname + " " + aav.AuthoriserSurname + (aav.AuthorisedDate != null ? " - " + aav.AuthorisedDate.Value.ToString("dd/MM/yyyy") : ""),
                            FontSize = 12,
                            TextColor = dm.Options.DarkText,
                            HorizontalOptions = LayoutOptions.Start,
                            LineBreakMode = LineBreakMode.WordWrap,
                            FontAttributes = FontAttributes.Italic
                        });
                    }

                    // The row is added to sl_Authorisations only after all its children are in
                    // place.
                    g_App.Children.Add(sl, 1, 0);
                    sl_Authorisations.Children.Add(g_App);

                    // Tapping the text flashes the row by setting opacity to 0.5 and fading back.
                    // Group rows push UserAuthorisations for that group, and item rows show or
                    // hide their hidden comment views.
                    sl.GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command((x) =>
                        {
                            g_App.Opacity = 0.5;
                            g_App.FadeTo(1);

                            int i_ParentGroupId = 0;

                            // TryParse leaves 0 when s_ParentGroupId is not a number, such as Root
                            // or Pathway.
                            int.TryParse(s_ParentGroupId, out i_ParentGroupId);

                            if (s_Parent == "Root" || (aav.AuthorisationId == 0 && s_Parent != null))
                            {
                                // PushAsync is not awaited, so the tap handler returns before the
                                // page appears.
                                Navigation.PushAsync(new UserAuthorisations(dm, s_ParentPage, aav.AuthorisationGroupId.ToString(), aav.AuthorisationGroup,
                                    i_ParentGroupId));
                            }
                            else
                            {
                                foreach (var b in ((StackLayout)(g_App.Children.FirstOrDefault(f => f is StackLayout))).Children)
                                {
                                    if (b.AutomationId == null)
                                    {
                                        b.IsVisible = !b.IsVisible;
                                    }
                                }
                            }
                        })
                    });
                }

                // Headers are revealed through opacity, so they keep their layout space while
                // hidden. lbl_Name drops to a one-column span to make room for the authorise
                // header.
                if (b_HeaderShow)
                {
                    lbl_Authorise.Opacity = 1;

                    if (lbl_Name != null)
                    {
                        Grid.SetColumnSpan(lbl_Name, 1);
                    }
                }

                if (b_NAShow)
                {
                    lbl_NA.Opacity = 1;
                }

                // Fades the whole list to full opacity over 250 ms.
                sl_Authorisations.FadeTo(1, 250);
            }
            else //no result for authorisations
            {
                if(lbl_NoAuthorisationsMsg != null)
                {
                    lbl_NoAuthorisationsMsg.IsVisible = true;
                }
            }
        }

        //Resources

        private async Task AttachFromCamera()
        {
            // Any exception from the photo request shows the translated camera-permission message,
            // not only a refused permission.
            try
            {
                (var type, MediaFile mediaFile) = await MediaController.GetPhotoFromUserAction(dm);
                
                // A null file leaves nothing to attach.
                if (mediaFile != null)
                {
                    AttachImageSelection(mediaFile);
                }
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert($"{HelperMethods.GetTranslationText("Notice", dm)}",
                    $"{HelperMethods.GetTranslationText("This app requires access to your camera", dm) + ". " + HelperMethods.GetTranslationText("Please allow this permission in your settings", dm)}", "OK",
                    $"{HelperMethods.GetTranslationText("Cancel", dm)}");
            }
        }

        /// <summary>
        /// Reads the whole photo into memory and queues it as a FileUpload. It copies the same
        /// bytes into l_BytesToUpload for chunking, disposes the file and calls InsertDocument,
        /// which returns before the server answers.
        /// </summary>
        private void AttachImageSelection(MediaFile mediaFile)
        {
            if (mediaFile == null)
            {
                return;
            }

            if (fileUploads == null)
            {
                fileUploads = new List<FileUpload>();
            }

            using (MemoryStream ms = new MemoryStream())
            {
                // The stream is copied before mediaFile is disposed below.
                mediaFile.GetStream().CopyTo(ms);

                // The extension comes from the file path through FileExtention, with jpg passed
                // in. The stored name is always MobileUpload.
                FileUpload d = new FileUpload
                {
                    FileExtention = mediaFile.Path.FileExtention("jpg"),
                    BytesToUpload = ms.ToArray().ToList(),
                    CurrentChunk = 0,
                    FileName = "MobileUpload"
                };

                // The chunk loop reads this copy, not d.BytesToUpload.
                l_BytesToUpload = ms.ToArray().ToList();

                fileUploads.Add(d);
                isUploading = false;

                mediaFile.Dispose();

                InsertDocument();

                // Only an overlay that is already visible gets its text changed; a hidden overlay
                // stays hidden.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (OverlayController != null && OverlayController.IsOverlayVisible())
                    {
                        OverlayController.ChangeOverlayText("Loading...");
                        OverlayController.ShowOverlay();
                    }
                });
            }
        }

        /// <summary>
        /// Handles the NA box. Its ClassId is NA plus the assignment id, so Substring(2) gives the
        /// bare id; for example NA123 gives 123.
        /// </summary>
        private void NAToggled(object sender, EventArgs e)
        {
            Checkbox sw = (Checkbox)sender;
            // Single throws if the row does not contain exactly one checkbox whose ClassId, with
            // any lock suffixes stripped, equals the bare id.
            Checkbox ck_Auth = (Checkbox)((Grid)sw.Parent).Children.Single(s => s is Checkbox && s.ClassId.Replace("FinalSignOffNotMet", "").Replace("ViewResourceNotMet", "") == sw.ClassId.Substring(2));

            // Ticking NA clears the row's sign-off box.
            if (sw.IsChecked)
            {
                ck_Auth.IsChecked = false;
            }

            // Single throws unless dm.l_UserAssigns holds exactly one item with this id.
            AuthorisationsAssign_View aa_Toggled = dm.l_UserAssigns.Single(s => s.AuthorisationAssignId.ToString() == sw.ClassId.Substring(2));

            // Both server calls complete in UnMarkAuthorisationCompleted.
            if (sw.IsChecked)
            {
                dm.DataAccess.CallProcedure(dm.SessionId, "MarkAuthorisationAsNA", new List<Param>()
                {
                    new Param("MultiUserId", dm.MultiUser.MultiUserId),
                    new Param("AuthorisationAssignId", aa_Toggled.AuthorisationAssignId)
                }, UnMarkAuthorisationCompleted);
            }
            else
            {
                dm.DataAccess.CallProcedure(dm.SessionId, "UnMarkAuthorisationAsNA", new List<Param>()
                {
                    new Param("MultiUserId", dm.MultiUser.MultiUserId),
                    new Param("AuthorisationAssignId", aa_Toggled.AuthorisationAssignId)
                }, UnMarkAuthorisationCompleted);
            }

            // Looks up the same entry again and mirrors the change locally. Ticking NA sets NA to
            // 1 and clears SelfAuthDate, and unticking sets NA to 0. The local change is made at
            // once, before the server has answered.
            AuthorisationsAssign_View aa = dm.l_UserAssigns.FirstOrDefault(f => f.AuthorisationAssignId == aa_Toggled.AuthorisationAssignId);

            if(aa != null)
            {
                if (sw.IsChecked)
                {
                    aa.SelfAuthDate = null;
                }

                if (sw.IsChecked)
                {
                    aa.NA = 1;
                }
                else
                {
                    aa.NA = 0;
                }
            }
        }

        /// <summary>
        /// Shared completion for both NA calls. The result is read so that a failed call reaches
        /// dm.GenericFaultHandling; its value is then discarded.
        /// </summary>
        private void UnMarkAuthorisationCompleted(IAsyncResult result)
        {
            try
            {
                StringResult sr = dm.DataAccess.GetObject<StringResult>(result);
            }
            catch (Exception ex)
            {
                dm.GenericFaultHandling(ex);
            }
        }

        /// <summary>
        /// Handles the sign-off box. The locks are checked in order: resource viewing and evidence,
        /// then final sign-off, then pathway dependency. A failing check unticks the box and
        /// returns. Otherwise it sends SelfAuthorisation or CancelSelfAuthorisation, updates the
        /// local copy and locks or unlocks the group's final item.
        /// </summary>
        private void SelfAuthToggled(object sender, EventArgs e)
        {
            // Runs on the main thread because it shows alerts and changes controls.
            Device.BeginInvokeOnMainThread(async () =>
            {
                Checkbox sw = (Checkbox)sender;

                Grid sl = (Grid)sw.Parent;

                // The bare assignment id with both lock suffixes removed, used for every lookup
                // below.
                string s_ClassId = sw.ClassId.Replace("FinalSignOffNotMet", "").Replace("ViewResourceNotMet", "");

                if (sw.ClassId != null)
                {
                    // ViewResourceNotMet is checked again against current data, so viewing a
                    // resource or uploading evidence after drawing lifts the lock without
                    // redrawing. The check runs whether the box is being ticked or unticked.
                    if (sw.ClassId.Contains("ViewResourceNotMet"))
                    {
                        AuthorisationsAssign_View aa_DoAnotherCheck = dm.l_UserAssigns.FirstOrDefault(f => f.AuthorisationAssignId.ToString() == s_ClassId);

                        if (aa_DoAnotherCheck != null)
                        {
                            foreach (Generic_Configuration gc in dm.l_MultiAuthResourceConfig.Where(w => w.Parent_Id == aa_DoAnotherCheck.AuthorisationId))
                            {

                                if (dm.l_ResourceIdsViewed.Count(c => c.ResourceId.ToString() == gc.Value) == 0)
                                {
                                    await Application.Current.MainPage.DisplayAlert("View Resources", "Linked resources need to be viewed prior to sign off", "OK");
                                    // Detaches the handler while the box is reset, so the reset
                                    // does not run this handler again. The handler is reattached
                                    // once after 500 ms, and returning false stops the timer.
                                    sw.OnCheckChanged -= SelfAuthToggled;
                                    sw.IsChecked = false;
                                    Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
                                    {
                                        sw.OnCheckChanged += SelfAuthToggled;
                                        return false;
                                    });

                                    return;
                                }
                            }

                            // Evidence counts only as a link with table id 76 for this assignment,
                            // the same test used while drawing. EndDocumentUploadCompleted adds
                            // such a link locally.
                            if (s_ParentPage.l_ResourceNeedUpload.Count > 0 && 
                                s_ParentPage.l_ResourceNeedUpload.Count(c => c.Parent_Id == aa_DoAnotherCheck.AuthorisationId) > 0 && 
                                s_ParentPage.l_AuthEvidence.Count(c => c.Object_Generic_Configuration_Table_Id == 76 && c.Object_Id == aa_DoAnotherCheck.AuthorisationAssignId) == 0)
                            {
                                await Application.Current.MainPage.DisplayAlert("Upload Evidence", "Resource(s) need to be uploaded prior to sign off", "OK");
                                sw.OnCheckChanged -= SelfAuthToggled;
                                sw.IsChecked = false;
                                Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
                                {
                                    sw.OnCheckChanged += SelfAuthToggled;
                                    return false;
                                });

                                return;
                            }
                        }
                    }

                    // FinalSignOffNotMet is not checked again here. Only the unlock step at the
                    // end of this method removes it.
                    if (sw.ClassId.Contains("FinalSignOffNotMet"))
                    {
                        if (sw.ClassId.Contains("FinalSignOffNotMet"))
                        {
                            await Application.Current.MainPage.DisplayAlert("Final Sign Off", "Other authorisations need to be checked prior to final sign off", "OK");
                        }

                        sw.OnCheckChanged -= SelfAuthToggled;
                        sw.IsChecked = false;
                        Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
                        {
                            sw.OnCheckChanged += SelfAuthToggled;
                            return false;
                        });
                        
                        return;
                    }
                }

                // Disabled while the dependency check runs, then enabled again.
                sw.IsEnabled = false;

                // The pathway item is looked up first by assignment id, then by the item's group
                // id. Only dependencies with table id 88 trigger the check, and the pathway item
                // examined is the one named by the first entry of the dependency list.
                if (l_DependencyItems.Count > 0)
                {
                    PathwayItem pi_Dep = dm.l_PathwayItems.FirstOrDefault(f => f.Action == "Authorisations" && f.Action_Data == s_ClassId);

                    if (pi_Dep == null) //section dependence?
                    {
                        AuthorisationsAssign_View aa_DependGroup = dm.l_UserAssigns.FirstOrDefault(f => f.AuthorisationAssignId.ToString() == s_ClassId);
                        pi_Dep = dm.l_PathwayItems.FirstOrDefault(f => f.Action == "AuthorisationGroups" && f.Action_Data == aa_DependGroup.AuthorisationGroupId.ToString());
                    }

                    List<Generic_Dependency> l_DependentOnItems = l_DependencyItems.Where(w => w.Object_Id == pi_Dep?.Id).ToList();

                    if (l_DependentOnItems.Count(c => c.Dependency_Generic_Configuration_Table_Id == 88) > 0) //pathway items
                    {
                        PathwayItem pi = dm.l_PathwayItems.FirstOrDefault(f => f.Id == l_DependentOnItems[0].Dependency_Value && f.ItemComplete == false);

                        // An incomplete required item unticks the box. The alert is not awaited,
                        // so the method returns while it shows.
                        if (pi != null)
                        {
                            sw.OnCheckChanged -= SelfAuthToggled;
                            sw.IsChecked = false;
                            sw.IsEnabled = true;

                            Application.Current.MainPage.DisplayAlert("Locked", "This section is dependent on you completing the " + pi.Description + " section", "OK");

                            Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
                            {
                                sw.OnCheckChanged += SelfAuthToggled;
                                return false;
                            });

                            return;
                        }
                    }
                } //pathway locked

                sw.IsEnabled = true;

                // Ticking the sign-off box clears the row's NA box.
                Checkbox ck_NA = (Checkbox)sl.Children.FirstOrDefault(f => f is Checkbox && f.ClassId == "NA" + s_ClassId);

                if (ck_NA != null)
                {
                    if (sw.IsChecked)
                    {
                        ck_NA.IsChecked = false;
                    }
                }

                string ss_EmployeeComments = null;

                // Single throws unless exactly one item matches.
                AuthorisationsAssign_View aa_Toggled = dm.l_UserAssigns.Single(s => s.AuthorisationAssignId.ToString() == s_ClassId);

                if (aa_Toggled.AllowComments != null && new int[] { 2, 3 }.Contains(aa_Toggled.AllowComments.Value))
                {
                    // Reads the learner's unsaved comment text so it is sent with the sign-off.
                    // When no editor is drawn, as for another user's assignment, no text is read.
                    ss_EmployeeComments = ((EditorAutoHeight)((StackLayout)sl.Children.FirstOrDefault(f => f is StackLayout && f.ClassId == s_ClassId)).Children.FirstOrDefault(f => f is EditorAutoHeight && f.ClassId == s_ClassId))?.Text;
                }

                // Both calls send the comment text, which is null when the item takes no employee
                // comments or no editor was found.
                if (sw.IsChecked)
                {
                    dm.DataAccess.CallProcedure(dm.SessionId, "SelfAuthorisation", new List<Param>()
                    {
                        new Param("MultiUserId", dm.MultiUser.MultiUserId),
                        new Param("AuthorisationAssignId", aa_Toggled.AuthorisationAssignId),
                        new Param("Comments", ss_EmployeeComments)
                    }, SelfAuthorisationCompleted);
                }
                else
                {
                    dm.DataAccess.CallProcedure(dm.SessionId, "CancelSelfAuthorisation", new List<Param>()
                    {
                        new Param("MultiUserId", dm.MultiUser.MultiUserId),
                        new Param("AuthorisationAssignId", aa_Toggled.AuthorisationAssignId),
                        new Param("Comments", ss_EmployeeComments)
                    }, SelfAuthorisationCompleted);
                }

                // Mirrors the change in l_DrawnAuthorisationsList, not dm.l_UserAssigns. Ticking
                // stamps the local clock time and clears NA, and unticking clears the date.
                // EmployeeComments is overwritten even when the value is null.
                AuthorisationsAssign_View aa = l_DrawnAuthorisationsList.FirstOrDefault(f => f.AuthorisationAssignId == aa_Toggled.AuthorisationAssignId);

                if (aa != null)
                {
                    if (sw.IsChecked)
                    {
                        aa.SelfAuthDate = DateTime.Now;
                    }
                    else
                    {
                        aa.SelfAuthDate = null;
                    }

                    aa.EmployeeComments = ss_EmployeeComments;

                    if (sw.IsChecked)
                    {
                        aa.NA = null;
                    }
                }

                // Example: a group holds A, B and a final item F with AllowComments 99. With A
                // signed, ticking B finds every other non-99 item signed and unlocks F. Unticking
                // B passes the same test, because B itself is skipped, and so locks and unticks F.
                // If A were unsigned, the method would return and leave F as it is.
                AuthorisationsAssign_View aa_FinalSignOff = l_DrawnAuthorisationsList.FirstOrDefault(f => f.AuthorisationGroupId == aa_Toggled.AuthorisationGroupId && f.AllowComments == 99);

                if (aa_FinalSignOff != null)
                {
                    foreach (AuthorisationsAssign_View a in l_DrawnAuthorisationsList.Where(w => w.AuthorisationGroupId == aa_FinalSignOff.AuthorisationGroupId))
                    {
                        if (s_ClassId != a.AuthorisationAssignId.ToString())
                        {
                            if(a.SelfAuthDate == null)
                            {
                                if(a.AllowComments == null || a.AllowComments.Value != 99)
                                {
                                    return;
                                }
                            }
                        }
                    }

                    //all other items are complete

                    Grid g_LinkedCheckBox = (Grid)((StackLayout)sl.Parent).Children.LastOrDefault(l => l is Grid && l.ClassId == "A" + aa_FinalSignOff.AuthorisationAssignId.ToString());

                    // The final item's row is searched for among the rows of sl_Authorisations,
                    // the parent of this Grid. If that row is not drawn, nothing changes.
                    if(g_LinkedCheckBox != null)
                    {
                        // ClassId is matched with Contains because it may carry lock suffixes.
                        Checkbox ck_LinkCheckbox = (Checkbox)g_LinkedCheckBox.Children.FirstOrDefault(f => f is Checkbox && f.ClassId.Contains(aa_FinalSignOff.AuthorisationAssignId.ToString()));

                        if(ck_LinkCheckbox != null)
                        {
                            if (sw.IsChecked)
                            {
                                ck_LinkCheckbox.ClassId = ck_LinkCheckbox.ClassId.Replace("FinalSignOffNotMet", "");
                            }
                            else
                            {
                                ck_LinkCheckbox.ClassId += "FinalSignOffNotMet";
                                ck_LinkCheckbox.IsChecked = false;
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Completion for both sign-off calls. The result is read only so that a failure reaches
        /// the fault handler.
        /// </summary>
        private void SelfAuthorisationCompleted(IAsyncResult result)
        {
            try
            {
                StringResult sr = dm.DataAccess.GetObject<StringResult>(result);
            }
            catch (Exception ex)
            {
                dm.GenericFaultHandling(ex);
            }
        }

        /// <summary>
        /// Saves the owner's comment. It finds the assignment and the editor that share the
        /// button's ClassId, disables the button until the next edit, sends the text and copies it
        /// into dm.l_UserAssigns.
        /// </summary>
        private void Ed_Clicked(object sender, EventArgs e)
        {
            Button btn = (Button)sender;
            StackLayout sl_Parent = (StackLayout)btn.Parent;

            // Single throws unless exactly one assignment has the button's id.
            AuthorisationsAssign_View aa_Text = dm.l_UserAssigns.Single(s => s.AuthorisationAssignId.ToString() == btn.ClassId);

            EditorAutoHeight ed_SelfComments = (EditorAutoHeight)sl_Parent.Children.FirstOrDefault(f => f is EditorAutoHeight && f.ClassId == btn.ClassId);

            btn.IsEnabled = false;

            dm.DataAccess.CallProcedure(dm.SessionId, "UpdateAuthorisationAssignEmployeeComments", new List<Param>()
            {
                new Param("AuthorisationAssignId", aa_Text.AuthorisationAssignId),
                new Param("EmployeeComment", ed_SelfComments.Text)
            }, UpdateAuthorisationAssignEmployeeCommentsCompleted);

            AuthorisationsAssign_View aa = dm.l_UserAssigns.FirstOrDefault(f => f.AuthorisationAssignId == aa_Text.AuthorisationAssignId);

            if(aa != null)
            {
                aa.EmployeeComments = ed_SelfComments.Text;
            }
        }

        /// <summary>
        /// Reads the result only so that a failed save reaches the fault handler.
        /// </summary>
        private void UpdateAuthorisationAssignEmployeeCommentsCompleted(IAsyncResult result)
        {
            try
            {
                StringResult sr = dm.DataAccess.GetObject<StringResult>(result);
            }
            catch (Exception ex)
            {
                dm.GenericFaultHandling(ex);
            }
        }

        //Resources

        private void InsertDocument()
        {
            // Starts uploading the first queued file that still has bytes by creating a document
            // record. It returns without doing anything when no file qualifies.
            _currentFileUpload = fileUploads.FirstOrDefault(d => d.BytesToUpload != null && d.BytesToUpload.Count > 0);

            if (_currentFileUpload == null)
            {
                return;
            }

            isUploading = true;

            dm.DataAccess.CallProcedure(dm.SessionId, "InsertDocument", new List<Param>()
            {
                new Param("MultiUserId", dm.MultiUser.MultiUserId),
                new Param("DocumentType", "EvidenceUpload"),
                new Param("FileName", _currentFileUpload.FileName + "." + _currentFileUpload.FileExtention),
                new Param("CreateId", dm.MultiUser.MultiUserId),
                new Param("ItemId", 0),
                new Param("Active", 1)
            }, (InsertDocumentCompleted));
        }

        /// <summary>
        /// Runs when the document record has been created. An empty result hides the overlay and
        /// stops. Otherwise the new id is stored, and a generic link ties the document to
        /// aav_Picked before any bytes are sent.
        /// </summary>
        private void InsertDocumentCompleted(IAsyncResult result)
        {
            try
            {
                documentId = dm.DataAccess.GetList<Bravatec.Xamarin.Forms.NewIdObj>(result, true);

                if (documentId == null || documentId.Count == 0)
                {
                    Device.BeginInvokeOnMainThread(() => OverlayController?.HideOverlay());
                    return;
                }

                // Chunk, finish and local-link steps all use this id.
                _currentFileUpload.UploadId = documentId[0].NewId;

                dm.DataAccess.CallProcedure(dm.SessionId, "Create_Generic_Link", new List<Param>()
                {
                    new Param("Object_Id", aav_Picked.AuthorisationAssignId),
                    new Param("Object_Generic_Configuration_Table_Id", 76),
                    new Param("Generic_Configuration_Key_Id", 454),
                    new Param("Link_Id", _currentFileUpload.UploadId),
                    new Param("Link_Generic_Configuration_Table_Id", 74),
                    new Param("Amend_Id", dm.MultiUser.MultiUserId),
                    new Param("Id", null)
                }, (IAsyncResult ar) =>
                {
                    List<IdObj> l_RetVal = dm.DataAccess.GetList<IdObj>(ar, true);

                    if (l_RetVal != null && l_RetVal.Count > 0)
                    {
                        // The link must exist before any chunk is sent. If linking fails, nothing
                        // is uploaded.
                        UploadNextChunk();
                    }
                    else
                    {
                        // A failed link hides the overlay and asks the user to try again.
                        Device.BeginInvokeOnMainThread(() => OverlayController?.HideOverlay());
                        s_ParentPage.DisplayAlert("Oops", "Something went wrong. Please try again", "OK");
                    }
                });
            }
            catch (Exception ex)
            {
                dm.GenericFaultHandling(ex);
            }
        }

        /// <summary>
        /// Sends the next part. UploadFilePartCompleted calls this again after each Success, so the
        /// parts go out one at a time and in order. Once the list is empty, it asks the server to
        /// finish the document instead.
        /// </summary>
        private void UploadNextChunk()
        {
            if (l_BytesToUpload.Count > 0)
            {
                byte[] bytesToUpload;

                bytesToUpload = l_BytesToUpload.Take(i_UploadChunkSize).ToArray();

                // Removes exactly the bytes just taken, so a short last chunk empties the list.
                l_BytesToUpload.RemoveRange(0, bytesToUpload.Length);

                i_CurrentChunkNo++;

                dm.DataAccess.GetData("UploadFilePart", new List<Param>()
                {
                    new Param("Session", dm.SessionId),
                    new Param("Id", _currentFileUpload.UploadId),
                    new Param("Extension", _currentFileUpload.FileExtention),
                    new Param("Container", "documents"),
                    new Param("ChunkNo", i_CurrentChunkNo),
                    new Param("BytesBase64String", Convert.ToBase64String(bytesToUpload))
                }, UploadFilePartCompleted);
            }
            else
            {
                //File uploaded, need to commit to blob storage.   
                dm.DataAccess.GetData("EndDocumentUpload", new List<Param>()
                {
                    new Param("Session", dm.SessionId),
                    new Param("Id", _currentFileUpload.UploadId),
                    new Param("FileExtension", _currentFileUpload.FileExtention)
                }, EndDocumentUploadCompleted);
            }
        }

        /// <summary>
        /// A non-empty reply adds a matching link to l_AuthEvidence, so Show Evidence and the
        /// evidence lock see the upload without a reload. The success alert appears whether or not
        /// the reply was empty.
        /// </summary>
        private void EndDocumentUploadCompleted(IAsyncResult result)
        {
            try
            {
                var xml = dm.DataAccess.GetObject<StringResult>(result);

                if (!string.IsNullOrWhiteSpace(xml.Value))
                {
                    s_ParentPage.l_AuthEvidence.Add(new GenericLink()
                    {
                        Object_Id = (int)aav_Picked.AuthorisationAssignId,
                        Object_Generic_Configuration_Table_Id = 76,
                        Generic_Configuration_Key_Id = 454,
                        Link_Generic_Configuration_Table_Id = 74,
                        Link_Id = Convert.ToInt32(documentId[0].NewId.ToString()),
                        Create_Id = dm.MultiUser.MultiUserId,
                        Create_Date = DateTime.Now,
                        Link_Additional = "EvidenceUpload",
                        Link_Description = _currentFileUpload.FileName + "." + _currentFileUpload.FileExtention
                    });
                }

                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Application.Current.MainPage.DisplayAlert("Success", "Evidence has been uploaded", "OK");

                    OverlayController.HideOverlay();

                    // Re-enables the picked row's box only if it was disabled.
                    if(sw_Picker != null && !sw_Picker.IsEnabled)
                    {
                        sw_Picker.IsEnabled = true;
                    }
                });
            }
            catch (Exception ex)
            {
                // note: this doesn't work if called on background 'mobile interactive' thread so, need to invoke back on main thread ...
                Device.BeginInvokeOnMainThread(() =>
                {
                    OverlayController.HideOverlay();
                    s_ParentPage.DisplayAlert("Error", ex.Message, "OK");
                });
            }
        }

        /// <summary>
        /// A reply of Success sends the next part. Any other text, an empty reply or an exception
        /// hides the overlay, pops the current page and shows the reason.
        /// </summary>
        private void UploadFilePartCompleted(IAsyncResult result)
        {
            try
            {
                StringResult sr = dm.DataAccess.GetObject<StringResult>(result);

                if (!string.IsNullOrWhiteSpace(sr.Value))
                {
                    if (sr.Value == "Success")
                    {
                        UploadNextChunk();
                    }
                    else
                    {
                        // note: this doesn't work if called on background 'mobile interactive' thread so, need to invoke back on main thread ...
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            OverlayController.HideOverlay();
                            Navigation.PopAsync();

                            s_ParentPage.DisplayAlert("Upload Failed", sr.Value, "OK");
                        });
                    }
                }
                else
                {
                    // note: this doesn't work if called on background 'mobile interactive' thread so, need to invoke back on main thread ...
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        OverlayController.HideOverlay();
                        Navigation.PopAsync();
                        s_ParentPage.DisplayAlert("Upload Failed", "Unknown Error", "OK");
                    });
                }
            }
            catch (Exception ex)
            {
                // note: this doesn't work if called on background 'mobile interactive' thread so, need to invoke back on main thread ...
                Device.BeginInvokeOnMainThread(() =>
                {
                    OverlayController.HideOverlay();
                    Navigation.PopAsync();

                    s_ParentPage.DisplayAlert("Upload Failed", ex.ToString(), "OK");
                });
            }
        }
    }
}
