/*
 * Draws a user's authorisation assignments into a supplied StackLayout as folders and checklist
 * rows, with breadcrumbs, a status filter overlay and in-place self sign-off. The constructor
 * reorders the items, then either loads evidence first (when no parent page is given) or calls
 * DrawAuthsList at once. DrawAuthsList builds the entries for the folder in s_Parent, prunes stale
 * filters through GetStatuses, then asks DrawBreadCrumbs and DrawAuthRow for the views. Taps on
 * folders, crumbs and the home button change s_Parent, l_Breadcrumbs and l_AuthFilters and redraw.
 * Checkbox changes go to SelfAuthToggled, which calls the API and updates
 * l_DrawnAuthorisationsList and the row views.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Controls;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using ImageCircle.Forms.Plugin.Abstractions;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;
using FontAttributes = Xamarin.Forms.FontAttributes;
using PathwayItem = Bravatec.Core.Models.Api.Pathway.PathwayItem;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// A StackLayout only by type: the views it builds go into the layouts handed to the
    /// constructor, and the filter overlay goes into g_Filters' parent grid, never into this
    /// StackLayout's own children.
    /// </summary>
    public class DrawUserAuthsV2List : StackLayout
    {
        private bool b_HeaderShow;
        private bool b_NAShow;
        private DataManager dm;
        private ILoadingOverlayControl _overlayController;

        public ILoadingOverlayControl OverlayController
        {
            get
            {
                // Resolved from DependencyService on first read and cached; while Get keeps
                // returning null, the ?? makes the next read try again.
                return _overlayController ?? (_overlayController = DependencyService.Get<ILoadingOverlayControl>());
            }
        }

        private List<byte> l_BytesToUpload = new List<byte>();
        private int i_ParentGroupId;
        private int i_UploadChunkSize = 46080;
        /// <summary>
        /// Snapshot of the reordered list taken in the constructor. Folder navigation redraws from
        /// it, DrawAuthRow counts outstanding items with it and DrawFilterList maps rows back to
        /// items through it. SelfAuthToggled and NAToggled write dates and NA flags to the entries
        /// it holds, so between server calls its contents are the local record of sign-off state.
        /// </summary>
        private List<AuthorisationAssignV2> l_DrawnAuthorisationsList = new List<AuthorisationAssignV2>();
        /// <summary>
        /// Item last handled by SelfAuthToggled. SelfAuthorisationCompleted reads it later on the
        /// main thread to find and recolour that item's row, so it must be set before that call.
        /// </summary>
        private AuthorisationAssignV2 aav_Picked;
        /// <summary>
        /// Holds l_UserAuthComments, l_UserAuthEvidence, l_ResourceNeedUpload and the
        /// b_MultiViewResource and b_MultiUploadEvidence flags that every status and column
        /// decision reads. It is not null after the constructor, which creates one when none is
        /// passed.
        /// </summary>
        private AuthsV2Main s_ParentPage;
        private int i_CurrentChunkNo;
        private int i_TotalBytesToUpload;
        private Checkbox sw_Picker;
        private List<Generic_Dependency> l_DependencyItems = new List<Generic_Dependency>();

        private readonly Classes.Api Api;

        /// <summary>
        /// Path of groups from the top level down to the open folder. Opening a folder appends to
        /// it, a crumb tap or the dots menu cuts it back, and the home button or any DrawAuthsList
        /// call with "Root" empties it.
        /// </summary>
        private List<AuthorisationGroups> l_Breadcrumbs = new List<AuthorisationGroups>();
        /// <summary>
        /// Set together with s_Parent on each navigation, to the same group id string or "Root".
        /// </summary>
        internal string s_ClickedGroup = "";
        private Label lbl_NoAuthorisationsMsg;
        private StackLayout sl_Authorisations;
        /// <summary>
        /// Open folder: "Root" for the top level, or an authorisation group id as a string.
        /// DrawAuthsList and DrawAuthRow branch on it, so callers set it before redrawing; any
        /// value other than "Root" is parsed with decimal.Parse unless the list is drawn in
        /// "Pathway" mode.
        /// </summary>
        internal string s_Parent = "Root";
        /// <summary>
        /// Set by a row tap and cleared at the end of DrawAuthsList, so a second tap that arrives
        /// before the redraw finishes is ignored.
        /// </summary>
        internal bool isNavigating = false;
        /// <summary>
        /// Statuses ticked in the filter overlay, compared as display strings such as "Started". An
        /// empty list means no filter, and DrawAuthRow then shows every item row. Rows outside the
        /// filter are hidden, not removed.
        /// </summary>
        private List<string> l_AuthFilters = new List<string>();
        private Grid g_Filters;
        /// <summary>
        /// Distinct statuses of the rows now in sl_Authorisations, in row order. It is rebuilt each
        /// time the filter overlay opens and yields one checkbox per status.
        /// </summary>
        private List<string> EditedStatuses = new List<string>();
        private List<FileUpload> fileUploads;
        private bool isUploading;
        private FileUpload _currentFileUpload;

        /// <summary>
        /// Recomputed in the constructor from the multi-level configuration. When false, item rows
        /// show a resource count of 0 and never get the ViewResourceNotMet marker.
        /// </summary>
        private bool b_CompanyUsesResources = true;
        /// <summary>
        /// Keeps references to the host page's layouts, hides the filter button until a checklist
        /// is drawn, reorders final sign-off items and then draws. _sParent becomes the open
        /// folder, while s_ParentGroupId is passed on as the mode ("Root", "Pathway" or a group
        /// id). l_depend holds the pathway dependencies checked before a sign-off.
        /// </summary>
        public DrawUserAuthsV2List(DataManager data, List<AuthorisationAssignV2> l_AuthorisationsList
        , string _sParent, string s_ParentGroupId, StackLayout sl_Auths
        , Grid _g_Filters
        , Label lbl_NoAuthsMsg, AuthsV2Main ParentPage, List<Generic_Dependency> l_depend)
        {
            dm = data;
            s_ParentPage = ParentPage;
            // ToList makes a separate list, so later changes to the caller's list don't change
            // which dependencies are checked.
            l_DependencyItems = l_depend.ToList();
            lbl_NoAuthorisationsMsg = lbl_NoAuthsMsg;
            sl_Authorisations = sl_Auths;
            s_Parent = _sParent;
            // True when at least one configuration entry with key id 85 has the value "1". The
            // value is compared as a string, so any other value, or no such entry, gives false.
            b_CompanyUsesResources = dm.MultiUser.GenericConfigMultiLevel.Count(t => t.Generic_Configuration_Key_Id == 85 && t.Value == "1")>0;
            g_Filters = _g_Filters;
            // Hidden here. DrawAuthsList shows it again only in a folder that draws a checklist
            // header, and a tap on it opens the overlay built by DrawFilterList.
            g_Filters.IsVisible = false;
            g_Filters.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    DrawFilterList();
                }),
            });
            
            // Each item with Allowcomments 99 is moved, in the caller's own list, to just after
            // the last other item of its group. Example: group items [F(99), A, B] become [A, B,
            // F]: F is removed, B is then last at index 1, and F is inserted at 2. The loop runs
            // over a ToList snapshot because the list changes inside it. A group whose only item
            // is F is left alone.
            foreach (var aav in l_AuthorisationsList.ToList().Where(w => w.Allowcomments == 99).ToList())
            {
                if (l_AuthorisationsList.Where(t => t.AuthorisationGroupID == aav.AuthorisationGroupID).ToList()
                        .Count >
                    1)
                {
                    l_AuthorisationsList.Remove(aav);
                    l_AuthorisationsList.Insert(
                        l_AuthorisationsList.IndexOf(l_AuthorisationsList
                            .Where(t => t.AuthorisationGroupID == aav.AuthorisationGroupID).ToList()
                            .Last()) + 1, aav);
                }
            }
            // Later navigation redraws from this copy rather than from the caller's list.
            l_DrawnAuthorisationsList = l_AuthorisationsList.ToList();
            
            // Without a parent page, a fresh AuthsV2Main is created to hold the comment and
            // evidence lists, and evidence is fetched before anything is drawn. With one, its
            // lists are read as they stand and drawing happens at once on the calling thread.
            if (s_ParentPage == null)
            {
                s_ParentPage = new AuthsV2Main(data, 0);
                CallEvidence(l_AuthorisationsList, s_ParentGroupId);
            }
            else
            {
                DrawAuthsList(dm, l_AuthorisationsList, s_ParentGroupId);
            }
        }

        /// <summary>
        /// Fetches the user's evidence configuration and uploads on a worker thread. When Item1 is
        /// true, it stores both lists on s_ParentPage and then draws on the main thread, because
        /// DrawAuthsList touches views. When Item1 is false, nothing is drawn.
        /// </summary>
        private void CallEvidence(List<AuthorisationAssignV2> l_AuthorisationsList, string s_ParentGroupId)
        {
            Task.Run(async () =>
            {

                var o = await dm.api.CallApiAsync<AuthEvidence>(string.Format("/v1/authorisations/Evidence?MultiUserId={0}&CallAllConfig=false", dm.MultiUser.MultiUserId), RequestMethod.Get, null, null, false);
                if (o.Item1)
                {
                    s_ParentPage.l_ResourceNeedUpload = o.Item2.l_EvidenceConfig;
                    s_ParentPage.l_UserAuthEvidence = o.Item2.l_EvidenceUploaded;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DrawAuthsList(dm, l_AuthorisationsList, s_ParentGroupId);
                    });
                }
            });
        }

        /// <summary>
        /// Builds the filter overlay as a ScrollView laid over the grid that contains g_Filters, so
        /// that parent must be a Grid. It holds a title, a close button, a "Show All" checkbox
        /// ticked only when l_AuthFilters is empty, and one checkbox per status found among the
        /// rows now in sl_Authorisations. Every checkbox reports to cb_StateChanged. Closing the
        /// overlay redraws the list, so the chosen filters take effect.
        /// </summary>
        private void DrawFilterList()
        {
            try
            {
                Grid g_Main = (Grid)g_Filters.Parent;

                Grid g_HolderRoot = new Grid()
                {
                    Margin = 10,
                    BackgroundColor = Color.White
                };

                ScrollView sv_FilterScreen = new ScrollView();
                // Row 0 is a 60-unit title bar shared by the heading and the close button; the
                // filter list is placed below it.
                g_HolderRoot.RowDefinitions.Add(new RowDefinition()
                {
                    Height = new GridLength(60)
                });
                g_HolderRoot.RowDefinitions.Add(new RowDefinition()
                {
                    Height = new GridLength(1, GridUnitType.Auto)
                });
                sv_FilterScreen.Content = g_HolderRoot;

                g_HolderRoot.Children.Add(new FontLabel()
                {
                    Text = "Filters",
                    TextColor = dm.Options.DarkText,
                    FontSize = (double) dm.Options.LargeTextSize,
                    FontFamily = dm.Options.TextFamilyBold,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Start,
                    Margin = new Thickness(10, 0),
                }, 0, 0);

                Frame fr_Close = new Frame()
                {
                    HeightRequest = 40,
                    WidthRequest = 40,
                    IsClippedToBounds = true,
                    BackgroundColor = Color.LightGray,
                    Padding = 0,
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new Thickness(0, 10, 10, 10),
                    AutomationId = "ath_Usr_CloseFilters",
                    Content = new Grid()
                    {
                        Children =
                        {
                            new CachedImageExtended()
                            {
                                Source = ImageSource.FromResource(
                                    "Bravatec.Xamarin.Shell.Images.CrossGrey.png"),
                                HorizontalOptions = LayoutOptions.Fill,
                                VerticalOptions = LayoutOptions.Fill,
                                DownsampleToViewSize = true,
                                HeightRequest = 30,
                                Margin = 10
                            },
                            new BoxView()
                            {
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                BackgroundColor = Color.Transparent
                            }
                        }
                    }

                };
                // Added without a row or column, so it lands in cell 0,0 with the title;
                // HorizontalOptions End keeps it at the right edge.
                g_HolderRoot.Children.Add(fr_Close);

                // The tap captures this call's ScrollView and grid, so closing removes exactly the
                // overlay built here.
                fr_Close.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Command(() => { CloseFilterScreen(sv_FilterScreen, g_Main); })
                });

                StackLayout sl_Filters = new StackLayout()
                {

                };
                sl_Filters.Children.Add(new FontLabel()
                {
                    Text = "Status",
                    TextColor = dm.Options.DarkText,
                    FontSize = (double)dm.Options.SecondaryTextSize,
                    FontFamily = dm.Options.TextFamilyBold,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Start,
                    Margin = new Thickness(10, 10),
                });

                Grid g_All = new Grid()
                {
                    ClassId = "All",
                };
                
                g_All.ColumnDefinitions.Add(new ColumnDefinition()
                {
                    Width = new GridLength(50),
                });
                g_All.ColumnDefinitions.Add(new ColumnDefinition()
                {
                    Width = new GridLength(1, GridUnitType.Star),
                });
                // The ClassId "All" on both the grid and the checkbox is how cb_StateChanged tells
                // this box from the status boxes.
                Checkbox cb_All = new Checkbox()
                {
                    ClassId = "All",

                    IsChecked = l_AuthFilters.Count == 0,
                    VerticalOptions = LayoutOptions.Center,

                    WidthRequest = 40,
                    HeightRequest = 40,
                    Margin = new Thickness(0, 0, 0, 0),
                    AutomationId = "ath_Usr_FilterAll",
                };

                g_All.Children.Add(cb_All);
                g_All.Children.Add(new FontLabel()
                {
                    Text = "Show All",
                    TextColor = dm.Options.DarkText,
                    FontSize = (double)dm.Options.PrimaryTextSize,
                    FontFamily = dm.Options.TextFamilyLight,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Start,
                    Margin = new Thickness(20, 0, 0, 0),
                },1,0);
                
                sl_Filters.Children.Add(g_All);
                // Subscribed after IsChecked is set in the initialiser, so the initial value
                // doesn't run the handler.
                cb_All.OnCheckChanged += cb_StateChanged;
                g_HolderRoot.Children.Add(sl_Filters, 0, 2);
                // The overlay spans column 0 and every row of the host grid (the bottom index is
                // the row count), so it covers the whole list.
                if (!g_Main.Children.Contains(sv_FilterScreen))
                {
                    g_Main.Children.Add(sv_FilterScreen, 0, 1, 0, g_Main.RowDefinitions.Count);
                    EditedStatuses = new List<string>();

                    // Leaves only the "Show All" grid before the status rows are added.
                    foreach (var g_View in sl_Filters.Children.Where(w => w is Grid && ((Grid) w).ClassId != "All").ToList())
                    {
                        sl_Filters.Children.Remove(g_View);
                    }
                    // Item rows carry the assign id as ClassId, so this lookup finds their items.
                    // Folder rows ("AG" plus a group id) and header grids match nothing and are
                    // skipped. Rows hidden by the current filter are still children, so their
                    // statuses still get a checkbox and can be ticked back on.
                    foreach (var g_View in sl_Authorisations.Children.Where(w => w is Grid).ToList())
                    {
                        var g = (Grid) g_View;
                        var aav = l_DrawnAuthorisationsList.FirstOrDefault(f=>f.AuthorisationAssignId.ToString() == g.ClassId);
                        if (aav != null)
                        {
                            // Not Applicable needs ShowNAOption present and NA equal to 1.
                            // Otherwise the first match wins among Authorised, Awaiting Manager
                            // (self-signed only) and Started (any comment, or evidence whose
                            // creator is the item's user), else Not Started. Example: no dates and
                            // two comments give Started.
                            string s_Status = "Not Started";
                            var i_CommentCount = s_ParentPage.l_UserAuthComments.Count(c => c.AuthorisationAssignId == aav.AuthorisationAssignId);
                            if (aav.ShowNAOption != null)
                            {
                                if (aav.NA != null)
                                {
                                    if (aav.NA.Value == 1)
                                    {
                                        s_Status = "Not Applicable";
                                    }
                                    else
                                    {
                                        if (aav.AuthorisedDate != null)
                                        {
                                            s_Status = "Authorised";
                                        }
                                        else if (aav.SelfAuthDate != null)
                                        {
                                            s_Status = "Awaiting Manager";
                                        }
                                        else if (i_CommentCount > 0
                                                 || s_ParentPage.l_UserAuthEvidence.Count(c =>
                                                     c.Create_Id == aav.MultiUserId &&
                                                     c.Object_Id == aav.AuthorisationAssignId) > 0)
                                        {
                                            s_Status = "Started";
                                        }
                                    }
                                }
                                else
                                {
                                    if (aav.AuthorisedDate != null)
                                    {
                                        s_Status = "Authorised";
                                    }
                                    else if (aav.SelfAuthDate != null)
                                    {
                                        s_Status = "Awaiting Manager";
                                    }
                                    else if (i_CommentCount > 0
                                             || s_ParentPage.l_UserAuthEvidence.Count(c =>
                                                 c.Create_Id == aav.MultiUserId &&
                                                 c.Object_Id == aav.AuthorisationAssignId) > 0)
                                    {
                                        s_Status = "Started";
                                    }
                                }
                            }
                            else
                            {
                                
                                    if (aav.AuthorisedDate != null)
                                    {
                                        s_Status = "Authorised";
                                    }
                                    else if (aav.SelfAuthDate != null)
                                    {
                                        s_Status = "Awaiting Manager";
                                    }
                                    else if (i_CommentCount > 0
                                             || s_ParentPage.l_UserAuthEvidence.Count(c =>
                                                 c.Create_Id == aav.MultiUserId &&
                                                 c.Object_Id == aav.AuthorisationAssignId) > 0)
                                    {
                                        s_Status = "Started";
                                    }
                                
                            }

                            // Keeps first-seen order, so the checkboxes follow the order of the
                            // rows.
                            if (!EditedStatuses.Contains(s_Status))
                            {
                                EditedStatuses.Add(s_Status);
                            }
                        }
                    }

                    // Each checkbox carries the status text as ClassId, which cb_StateChanged adds
                    // to or removes from l_AuthFilters. It starts ticked when that status is
                    // already filtered.
                    for (int i = 0; i < EditedStatuses.Count; i++)
                    {
                        var  s_Status = EditedStatuses[i];
                        Grid g_AllSub = new Grid()
                        {
                            ClassId = s_Status,
                        };
                        
                        g_AllSub.ColumnDefinitions.Add(new ColumnDefinition()
                        {
                            Width = new GridLength(50),
                        });
                        g_AllSub.ColumnDefinitions.Add(new ColumnDefinition()
                        {
                            Width = new GridLength(1, GridUnitType.Star),
                        });
                        g_AllSub.Children.Add(new FontLabel()
                        {
                            Text = s_Status,
                            TextColor = dm.Options.DarkText,
                            FontSize = (double)dm.Options.PrimaryTextSize,
                            FontFamily = dm.Options.TextFamilyLight,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Center,
                            HorizontalTextAlignment = TextAlignment.Start,
                            Margin = new Thickness(20, 0, 0, 0),
                        },1,0);

                        Checkbox cb_Sub = new Checkbox()
                        {
                            IsChecked = l_AuthFilters.Contains(s_Status),
                            ClassId = s_Status,
                            VerticalOptions = LayoutOptions.Center,

                            WidthRequest = 40,
                            HeightRequest = 40,
                            Margin = new Thickness(0, 0, 0, 0),
                            AutomationId = "ath_Usr_Filter " + s_Status,
                        };
                        g_AllSub.Children.Add(cb_Sub);
                        // Attached after IsChecked is set, as with the "Show All" box.
                        cb_Sub.OnCheckChanged += cb_StateChanged;
                        sl_Filters.Children.Add(g_AllSub);
                    }

                }

            }
            catch (Exception ex)
            {
                
            }

        }

        /// <summary>
        /// Removes the overlay if it is still attached, then redraws the open folder from the drawn
        /// list; only this redraw applies new filter choices to row visibility.
        /// </summary>
        private void CloseFilterScreen(ScrollView fr_Filters, Grid g_Main)
        {
            if (g_Main.Children.Contains(fr_Filters))
            {
                g_Main.Children.Remove(fr_Filters);
            }
            DrawAuthsList(dm, l_DrawnAuthorisationsList, s_Parent);
        }

        /// <summary>
        /// Keeps "Show All" and the status boxes mutually exclusive and mirrors the status boxes
        /// into l_AuthFilters. Each checkbox must sit in a Grid inside the filter StackLayout, as
        /// DrawFilterList builds them. Ticking "Show All" unticks every status box and clears the
        /// filters. Ticking a status unticks "Show All" and adds the status, and unticking a status
        /// removes it.
        /// </summary>
        private void cb_StateChanged(object sender, EventArgs e)
        {
            Checkbox cb_Sender = (Checkbox) sender;
            Grid g_Parent = (Grid) cb_Sender.Parent;
            StackLayout sl_Timelines = (StackLayout) g_Parent.Parent;
            if (cb_Sender.ClassId == "All")
            {
                if (cb_Sender.IsChecked == true)
                {
                    foreach (var g_View in sl_Timelines.Children.Where(w =>
                            w is Grid && ((Grid) w).ClassId != g_Parent.ClassId)
                        .ToList())
                    {
                        var g = (Grid) g_View;
                        var childGid = g.Children.FirstOrDefault(f => f is Checkbox) as Checkbox;
                        if (childGid != null)
                        {
                            childGid.IsChecked = false;
                        }

                    }

                    // An empty list is the show-everything state that DrawAuthRow tests for.
                    l_AuthFilters.Clear();

                }

            }
            else
            {
                if (cb_Sender.IsChecked == false)
                {
                    foreach (var g_View in sl_Timelines.Children.Where(w => w is Grid && ((Grid) w).ClassId == "All")
                        .ToList())
                    {
                        var g = (Grid) g_View;
                        var childAId = g.Children.FirstOrDefault(f => f is Checkbox) as Checkbox;
                        if (childAId != null)
                        {
                            childAId.IsChecked = false;
                        }

                    }

                    if (l_AuthFilters == null)
                    {
                        foreach (var g_View in sl_Timelines.Children.Where(w => w is Grid && ((Grid) w).ClassId != "All" && ((Grid)w).ClassId != cb_Sender.ClassId)
                            .ToList())
                        {
                            var g = (Grid) g_View;
                            var childAA = g.Children.FirstOrDefault(f => f is Checkbox) as Checkbox;
                            if (childAA != null && childAA.IsChecked)
                            {
                                if (l_AuthFilters == null)
                                {
                                    l_AuthFilters = new List<string>()
                                    {
                                        childAA.ClassId,
                                    };
                                }
                                else
                                {
                                    l_AuthFilters.Add(childAA.ClassId);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Removing the last status leaves the list empty, which shows every row
                        // again.
                        l_AuthFilters.Remove(cb_Sender.ClassId);
                    }
                }
                else
                {
                    foreach (var g_View in sl_Timelines.Children.Where(w => w is Grid && ((Grid) w).ClassId == "All")
                        .ToList())
                    {
                        var g = (Grid) g_View;
                        var childB = g.Children.FirstOrDefault(f => f is Checkbox) as Checkbox;
                        if (childB != null)
                        {
                            childB.IsChecked = false;
                        }
                    }
                    // The status text is added as it stands, matching the strings DrawAuthRow
                    // computes.
                    l_AuthFilters.Add(cb_Sender.ClassId);
                }
            }

            // If no box is ticked afterwards, the box just changed is set back to ticked, so the
            // overlay never shows an empty selection. Example: unticking "Show All" while no
            // status is ticked puts "Show All" back.
            bool areAllFalse = true;
            foreach (var g_View in sl_Timelines.Children.Where(w => w is Grid).ToList())
            {
                var g = (Grid)g_View;
                var childC = g.Children.FirstOrDefault(f => f is Checkbox) as Checkbox;
                if (childC != null && childC.IsChecked)
                {
                    areAllFalse = false;
                    break;
                }
            }

            if (areAllFalse)
            {
                cb_Sender.IsChecked = true;
            }

        }
        /// <summary>
        /// Works out the status of each real item in the list being drawn, skipping entries with
        /// assign id 0, which are folder placeholders. It then drops every filter that matches none
        /// of them, so a filter carried over can't hide every row. Dictionary.Add throws if two
        /// entries share an assign id. Example: filters [Authorised, Started] in a folder whose
        /// items are only Started or Not Started leave [Started].
        /// </summary>
        private void GetStatuses(List<AuthorisationAssignV2> l_Auths)
        {
            Dictionary<int, string> d_Authorisation = new Dictionary<int, string>();

            foreach (var aav in l_Auths)
            {
                if (aav.AuthorisationAssignId != 0)
                {
                    // Same status order as the filter screen: Not Applicable only with
                    // ShowNAOption present and NA 1, then Authorised, Awaiting Manager, Started,
                    // Not Started.
                    string s_Status = "Not Started";
                    var i_CommentCount = s_ParentPage.l_UserAuthComments.Count(c => c.AuthorisationAssignId == aav.AuthorisationAssignId);
                    
                    if (aav.ShowNAOption != null)
                    {
                        if (aav.NA != null)
                        {
                            if (aav.NA.Value == 1)
                            {
                                s_Status = "Not Applicable";
                                d_Authorisation.Add(Convert.ToInt32(aav.AuthorisationAssignId), s_Status);
                            }
                            else
                            {
                                if (aav.AuthorisedDate != null)
                                {
                                    s_Status = "Authorised";
                                }
                                else if (aav.SelfAuthDate != null)
                                {
                                    s_Status = "Awaiting Manager";
                                }
                                else if (i_CommentCount > 0
                                         || s_ParentPage.l_UserAuthEvidence.Count(c =>
                                             c.Create_Id == aav.MultiUserId &&
                                             c.Object_Id == aav.AuthorisationAssignId) > 0)
                                {
                                    s_Status = "Started";
                                }
                                d_Authorisation.Add(Convert.ToInt32(aav.AuthorisationAssignId), s_Status);
                            }
                        }
                        else
                        {
                            if (aav.AuthorisedDate != null)
                            {
                                s_Status = "Authorised";
                            }
                            else if (aav.SelfAuthDate != null)
                            {
                                s_Status = "Awaiting Manager";
                            }
                            else if (i_CommentCount > 0
                                     || s_ParentPage.l_UserAuthEvidence.Count(c =>
                                         c.Create_Id == aav.MultiUserId &&
                                         c.Object_Id == aav.AuthorisationAssignId) > 0)
                            {
                                s_Status = "Started";
                            }
                            d_Authorisation.Add(Convert.ToInt32(aav.AuthorisationAssignId), s_Status);
                        }
                    }
                    else
                    {
                        
                            if (aav.AuthorisedDate != null)
                            {
                                s_Status = "Authorised";
                            }
                            else if (aav.SelfAuthDate != null)
                            {
                                s_Status = "Awaiting Manager";
                            }
                            else if (i_CommentCount > 0
                                     || s_ParentPage.l_UserAuthEvidence.Count(c =>
                                         c.Create_Id == aav.MultiUserId &&
                                         c.Object_Id == aav.AuthorisationAssignId) > 0)
                            {
                                s_Status = "Started";
                            }

                            d_Authorisation.Add(Convert.ToInt32(aav.AuthorisationAssignId), s_Status);
                        
                    }
                }
            }

            // Enumerable.Reverse buffers the list before yielding, so removing entries inside the
            // loop doesn't disturb the enumeration.
            foreach (var s in l_AuthFilters.AsEnumerable().Reverse())
            {
                if (!d_Authorisation.ContainsValue(s))
                {
                    l_AuthFilters.Remove(s);
                }
            }

        }

        /// <summary>
        /// Rebuilds the visible list for one folder. It clears the layout and builds l_Filteredlist
        /// for the top level, for "Pathway" mode or for the group id in s_Parent. It then draws
        /// breadcrumbs, section headers and one row per entry in display order, with folders
        /// appearing as placeholder entries with assign id 0. The Root test reads the s_Parent
        /// field while the Pathway test reads the parameter, so callers set s_Parent first.
        /// </summary>
        internal void DrawAuthsList(DataManager data, List<AuthorisationAssignV2> l_AuthorisationsList, string s_ParentGroupId)
        {
            sl_Authorisations.Children.Clear();
            // Returning to the top level clears the breadcrumb path before anything is drawn.
            if (s_ParentGroupId == "Root")
            {
                l_Breadcrumbs.Clear();
            }
            List<AuthorisationAssignV2> l_Filteredlist = new List<AuthorisationAssignV2>();

            if (l_AuthorisationsList.Count > 0)
            {
                if (lbl_NoAuthorisationsMsg != null) { lbl_NoAuthorisationsMsg.IsVisible = false; }
                // The top level has one entry per top-level group. The first item found directly
                // in such a group stands for it. Items in deeper groups are traced to their
                // top-level ancestor, which gets a placeholder entry.
                if (s_Parent == "Root")
                {
                    foreach (var av in l_AuthorisationsList)
                    {
                        // Needs exactly one group record with this id and ParentGroupId 0; zero or
                        // several such records send the item to the ancestor walk below.
                        if (dm.l_MultiAuthGroups.Count(c => c.AuthorisationGroupId == av.AuthorisationGroupID && c.ParentGroupId == 0)==1)
                        {
                            if (l_Filteredlist.Count(c => c.AuthorisationGroupID == av.AuthorisationGroupID) == 0)
                            {
                                l_Filteredlist.Add(av);
                            }
                        }
                        else
                        {
                            var ag_Root = dm.l_MultiAuthGroups.FirstOrDefault(f => f.AuthorisationGroupId == av.AuthorisationGroupID);
                            if (ag_Root != null)
                            {
                                // Climbs ParentGroupId links until it reaches a group whose parent
                                // is 0; Single throws if a parent id has no record or several.
                                // Example: an item in group 12, whose parent is 7, whose parent is
                                // 0, gives a placeholder for group 7, added once however many
                                // items sit beneath it.
                                while (ag_Root.ParentGroupId != 0)
                                {
                                    ag_Root = dm.l_MultiAuthGroups.Single(s =>
                                        s.AuthorisationGroupId == ag_Root.ParentGroupId);
                                }
                                if (l_Filteredlist.Count(c => c.AuthorisationGroupID == ag_Root.AuthorisationGroupId) == 0)
                                {
                                    l_Filteredlist.Add(new AuthorisationAssignV2()
                                    {
                                        AuthorisationAssignId = 0,
                                        AuthorisationGroupID = Convert.ToInt32(ag_Root.AuthorisationGroupId),
                                        AuthorisationGroup = WebUtility.HtmlDecode(ag_Root.Description),
                                        GroupDisplayOrder = ag_Root.DisplayOrder
                                    });
                                }
                            }
                        }
                    }
                }else if (s_ParentGroupId == "Pathway"){
                    // Pathway mode draws the given items unchanged; group headers are added in the
                    // drawing loop below.
                    l_Filteredlist = l_AuthorisationsList;
                }
                else
                {
                    // Throws FormatException if s_Parent isn't a number.
                    decimal d_ParentGroupId = decimal.Parse(s_Parent);
                    // Child groups of the open folder become placeholder entries only when they
                    // hold items in this list directly or have child groups of their own; empty
                    // leaf groups are left out.
                    foreach (var ag in dm.l_MultiAuthGroups.Where(w => w.ParentGroupId == d_ParentGroupId))
                    {
                        if (l_Filteredlist.Count(c => c.AuthorisationGroupID == ag.AuthorisationGroupId) == 0)
                        {
                            if (l_AuthorisationsList.Count(c => c.AuthorisationGroupID == ag.AuthorisationGroupId) > 0
                                || dm.l_MultiAuthGroups.Count(c => c.ParentGroupId == ag.AuthorisationGroupId) > 0)
                            {
                                l_Filteredlist.Add(new AuthorisationAssignV2()
                                {
                                    AuthorisationAssignId = 0,
                                    AuthorisationGroupID = Convert.ToInt32(ag.AuthorisationGroupId),
                                    AuthorisationGroup = WebUtility.HtmlDecode(ag.Description),
                                    GroupDisplayOrder = ag.DisplayOrder
                                });
                            }
                        }
                    }

                    // Items whose group is the open folder are added as rows. Items in a direct
                    // child group add a placeholder for that group if the loop above didn't
                    // already.
                    foreach (var av in l_AuthorisationsList)
                    {
                        if (Convert.ToInt32(av.AuthorisationGroupID) == d_ParentGroupId ||
                            s_ParentGroupId == "Pathway")
                        {
                            l_Filteredlist.Add(av);
                        }
                        else if (dm.l_MultiAuthGroups.Count(c =>
                                c.AuthorisationGroupId == av.AuthorisationGroupID &&
                                c.ParentGroupId == d_ParentGroupId) == 1)
                        {
                            var test = dm.l_MultiAuthGroups
                                .Single(c => c.AuthorisationGroupId == av.AuthorisationGroupID &&
                                             c.ParentGroupId == d_ParentGroupId);
                            if (l_Filteredlist.Count(c => c.AuthorisationGroupID == av.AuthorisationGroupID) == 0)
                            {
                                l_Filteredlist.Add(new AuthorisationAssignV2()
                                {
                                    AuthorisationAssignId = 0,
                                    AuthorisationGroupID = Convert.ToInt32(av.AuthorisationGroupID),
                                    AuthorisationGroup = av.AuthorisationGroup,
                                });
                            }
                        }
                    }
                }
                // showAll turns true when the "Checklist" header and its column header are drawn,
                // which happens once before the first item row; b_Header does the same for the
                // "Folders" heading.
                bool showAll = false;
                bool b_Header = false;

                List<string> s_PathwayGroups = new List<string>();

                // Breadcrumbs are shown only after at least one folder has been opened.
                if (l_Breadcrumbs.Count > 0)
                {
                    Grid g_Breadcrumbs = DrawBreadCrumbs(l_AuthorisationsList, sl_Authorisations, lbl_NoAuthorisationsMsg,
                        s_ParentPage);

                    sl_Authorisations.Children.Add(g_Breadcrumbs);
                }

                // Runs before the rows are drawn, because DrawAuthRow hides rows according to
                // l_AuthFilters.
                GetStatuses(l_Filteredlist);

                // Entries that have a GroupDisplayOrder come first (false sorts before true), then
                // entries are ordered by group order and item order. Example: group orders null, 2
                // and 1 draw as 1, 2, null.
                foreach (var aav in l_Filteredlist.OrderBy(o => !o.GroupDisplayOrder.HasValue).ThenBy(t => t.GroupDisplayOrder).ThenBy(t => t.AuthDisplayOrder))
                {
                    // In Pathway mode, a coloured header is drawn the first time each group name
                    // appears; the first header gets a 10-unit top margin, later ones 20.
                    if (s_ParentGroupId == "Pathway" && !s_PathwayGroups.Contains(aav.AuthorisationGroup))
                    {
                        s_PathwayGroups.Add(aav.AuthorisationGroup);
                        Grid g_Header = new Grid()
                        {
                            BackgroundColor = dm.Options.HighlightBackground,
                            ColumnSpacing = 10,
                            Padding = new Thickness(20, 5, 0, 5),
                        };
                        if (s_PathwayGroups.Count == 1)
                        {
                            g_Header.Margin = new Thickness(0, 10, 0, 0);
                        }
                        else
                        {
                            g_Header.Margin = new Thickness(0, 20, 0, 0);
                        }
                        g_Header.Children.Add(new Label()
                        {
                            HorizontalOptions = LayoutOptions.Start,
                            Text = aav.AuthorisationGroup,
                            FontSize = dm.Options.SecondaryTextSize,
                            TextColor = dm.Options.AlternativeTextOnDarkBackground,
                            LineBreakMode = LineBreakMode.WordWrap,
                            FontFamily = dm.Options.TextFamily,
                        });
                        sl_Authorisations.Children.Add(g_Header);
                    }

                    // At the top level every entry is drawn as a folder, including real items
                    // standing for a top-level group.
                    if (aav.AuthorisationId == 0 || s_Parent == "Root")
                    {
                        if (!b_Header)
                        {
                            sl_Authorisations.Children.Add(new FontLabel()
                            {
                                Text = "Folders",
                                FontFamily = dm.Options.TextFamilyBold,
                                FontSize = dm.Options.LargeTextSize,
                                Margin = new Thickness(20,15),
                                TextColor = dm.Options.AlternativeTextOnDarkBackground,
                            });
                        }


                        b_Header = true;
                    }

                    // Item rows are drawn only below the top level. The header's middle column is
                    // 50 wide only when resources are viewable, leaving room for the attachment
                    // icon.
                    if (aav.AuthorisationId > 0 && showAll == false && s_Parent != "Root")
                    {
                        sl_Authorisations.Children.Add(new FontLabel()
                        {
                            Text = "Checklist",
                            FontSize = dm.Options.LargeTextSize,
                            Margin = new Thickness(20, 15),
                            FontFamily = dm.Options.TextFamilyBold,
                            TextColor = dm.Options.AlternativeTextOnDarkBackground,
                        });
                        Grid g_ColumnHeader = new Grid()
                        {
                            BackgroundColor = Color.White,
                            RowDefinitions = new RowDefinitionCollection()
                            {
                                new RowDefinition()
                                {
                                    Height = new GridLength(60),
                                }
                            },
                            ColumnDefinitions = new ColumnDefinitionCollection()
                            {
                                new ColumnDefinition()
                                {
                                    Width = new GridLength(1, GridUnitType.Star),
                                },
                                new ColumnDefinition()
                                {
                                    Width = new GridLength((s_ParentPage.b_MultiViewResource == true ? 50 : 0)),
                                },
                                new ColumnDefinition()
                                {
                                    Width = new GridLength(50),
                                }
                            }


                        };
                        g_ColumnHeader.Children.Add(new FontLabel()
                        {
                            Text = "Description",
                            TextColor = Color.FromHex("A09EB2"),
                            FontFamily = dm.Options.TextFamilyBold,
                            FontSize = dm.Options.PrimaryTextSize,
                            Margin = new Thickness(60,0),
                            VerticalTextAlignment = TextAlignment.Center
                        });
                        // The attachment icon is added only when resources are viewable; the
                        // comment icon always goes in column 2.
                        if (s_ParentPage.b_MultiViewResource == true)
                        {
                            g_ColumnHeader.Children.Add(new SvgCachedImage()
                            {
                                Source = SvgImageSource.FromResource(
                                    "Bravatec.Xamarin.Shell.Images.icon_attach.svg"),
                                HorizontalOptions = LayoutOptions.Center,
                                VerticalOptions = LayoutOptions.Center,
                                Margin = new Thickness(5,5),
                                DownsampleToViewSize = true,
                                HeightRequest = 25,
                                WidthRequest = 25,
                            }, 1, 0);
                        }
                        g_ColumnHeader.Children.Add(new SvgCachedImage()
                        {
                            Source =
                            SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.icon_comment.svg"),
                            HorizontalOptions = LayoutOptions.Center,
                            VerticalOptions = LayoutOptions.Center,
                            Margin = new Thickness(5, 5),
                            DownsampleToViewSize = true,
                            HeightRequest = 25,
                            WidthRequest = 25,
                        },2, 0);
                        sl_Authorisations.Children.Add(g_ColumnHeader);
                        showAll = true;
                    }
                    // Rows are added even when DrawAuthRow hides them, so the filter overlay can
                    // still read their statuses.
                    Grid g_App = DrawAuthRow(aav, l_Filteredlist);

                    sl_Authorisations.Children.Add(g_App);
                }
                // The filter button is shown only if this folder drew a checklist.
                g_Filters.IsVisible = showAll;
                // Animates the list to full opacity over 250 ms.
                sl_Authorisations.FadeTo(1, 250);
                // A non-empty input can still give an empty list, for example a folder whose child
                // groups and own group hold no items, so the empty message is shown here too.
                if (l_Filteredlist.Count == 0)
                {
                    if (lbl_NoAuthorisationsMsg != null)
                    {
                        lbl_NoAuthorisationsMsg.IsVisible = true;
                    }
                }
            }
            else
            {
                if (lbl_NoAuthorisationsMsg != null)
                {
                    lbl_NoAuthorisationsMsg.IsVisible = true;
                }
            }
            // Lets the next row tap navigate.
            isNavigating = false;
        }

        /// <summary>
        /// Builds one row Grid. Folder rows (at the top level, or placeholder entries) get ClassId
        /// "AG" plus the group id, a pill with the number of outstanding items in the group and all
        /// nested groups, and a navigation arrow. Item rows get the assign id as ClassId, a
        /// sign-off checkbox, a status dot, resource and comment counts, and markers in the
        /// checkbox ClassId that SelfAuthToggled reads. A tap opens the folder or pushes the item's
        /// detail page.
        /// </summary>
        private Grid DrawAuthRow(AuthorisationAssignV2 aav, List<AuthorisationAssignV2> l_Filteredlist)
        {
            string s_Status = "Not Started";
            // Two rows, one 60 units high and one auto, so the children spanning both keep a
            // minimum height while long names can grow the row.
            Grid g_App = new Grid()
            {
                BackgroundColor = Color.White,
                ColumnSpacing = 10,
                ClassId = aav.AuthorisationAssignId.ToString(),
                Padding = new Thickness(0),
                RowSpacing = 0,
                RowDefinitions = new RowDefinitionCollection()
                {
                    new RowDefinition()
                    {
                        Height = new GridLength(60),
                    },
                    new RowDefinition()
                    {
                        Height = new GridLength(1, GridUnitType.Auto),
                    }
                },
            };
            if (s_Parent == "Root" || aav.AuthorisationId == 0)
            {
                // The "AG" prefix keeps folder rows from matching the assign id lookups in
                // DrawFilterList and SelfAuthorisationCompleted.
                g_App.ClassId = "AG" + aav.AuthorisationGroupID;
                g_App.ColumnDefinitions = new ColumnDefinitionCollection()
                {
                   
                    
                    new ColumnDefinition()
                        {
                          Width = new GridLength(10),  
                        },new ColumnDefinition()
                        {
                            Width = new GridLength(1, GridUnitType.Star),
                        }
                };
                g_App.AutomationId = "ath_Usr_Group";
            }
            else
            {
                // Counts the resource configuration entries attached to this authorisation; stays
                // 0 when the company setting is off.
                int i_ResourcesInGroup = 0;
                if (b_CompanyUsesResources == true)
                {
                     i_ResourcesInGroup = dm.l_MultiAuthResourceConfig.Count(c => c.Parent_Id == aav.AuthorisationId);
                }

                int i_CommentCount =
                    s_ParentPage.l_UserAuthComments.Count(c => c.AuthorisationAssignId == aav.AuthorisationAssignId);
                g_App.ClassId = aav.AuthorisationAssignId.ToString();
                // Columns 0 to 2 hold the checkbox, the name and the status dot. The resource and
                // comment columns, 3 and 4, are appended further down, after children have already
                // been placed in them.
                g_App.ColumnDefinitions = new ColumnDefinitionCollection()
                                    {
                                        new ColumnDefinition()
                                        {
                                            Width = new GridLength(50),
                                        },
                                        new ColumnDefinition()
                                        {
                                            Width = new GridLength(1, GridUnitType.Star),
                                        },
                                        new ColumnDefinition()
                                        {
                                            Width = new GridLength(20),
                                        },
                                    };
                // 14 by 14 with a corner radius of 7 draws as a round dot.
                Button btn_Status = new Button()
                {
                    BorderWidth = 0,
                    HeightRequest = 14,
                    WidthRequest = 14,
                    CornerRadius = 7,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    IsVisible = true,

                };

                // Same status order as the filter screen, with one more route to Started: any
                // viewed resource whose id is among the Values of the resources configured for
                // this authorisation. Values are parsed as int, so a non-numeric Value throws.
                // Example: configs with Values "10" and "11" and a viewed ResourceId 11 give
                // Started when no dates are set.
                if (aav.ShowNAOption != null)
                {
                    if (aav.NA != null)
                    {
                        if (aav.NA.Value == 1)
                        {
                            s_Status = "Not Applicable";
                        }
                        else
                        {
                            if (aav.AuthorisedDate != null)
                            {
                                s_Status = "Authorised";
                            }
                            else if (aav.SelfAuthDate != null)
                            {
                                s_Status = "Awaiting Manager";
                            }
                            else if (i_CommentCount > 0
                                     || s_ParentPage.l_UserAuthEvidence.Count(c =>
                                         c.Create_Id == aav.MultiUserId &&
                                         c.Object_Id == aav.AuthorisationAssignId) > 0
                                     || dm.l_ResourceIdsViewed.Where(t =>
                                             Bravatec.Xamarin.Forms.CollectionExtentions.In<int>(t.ResourceId,
                                                 dm.l_MultiAuthResourceConfig
                                                 .Where(r => r.Parent_Id == aav.AuthorisationId)
                                                 .Select(r => int.Parse(r.Value)).ToArray())).Count() > 0)
                            {
                                s_Status = "Started";
                            }
                        }
                    }
                    else
                    {
                        if (aav.AuthorisedDate != null)
                        {
                            s_Status = "Authorised";
                        }
                        else if (aav.SelfAuthDate != null)
                        {
                            s_Status = "Awaiting Manager";
                        }
                        else if (i_CommentCount > 0
                                 || s_ParentPage.l_UserAuthEvidence.Count(c =>
                                     c.Create_Id == aav.MultiUserId &&
                                     c.Object_Id == aav.AuthorisationAssignId) > 0
                                 || dm.l_ResourceIdsViewed.Where(t =>
                                         Bravatec.Xamarin.Forms.CollectionExtentions.In<int>(t.ResourceId,
                                             dm.l_MultiAuthResourceConfig
                                             .Where(r => r.Parent_Id == aav.AuthorisationId)
                                             .Select(r => int.Parse(r.Value)).ToArray())).Count() > 0)
                        {
                            s_Status = "Started";
                        }
                    }
                }
                else
                {
                    
                        if (aav.AuthorisedDate != null)
                        {
                            s_Status = "Authorised";
                        }
                        else if (aav.SelfAuthDate != null)
                        {
                            s_Status = "Awaiting Manager";
                        }
                        else if (i_CommentCount > 0
                                 || s_ParentPage.l_UserAuthEvidence.Count(c =>
                                     c.Create_Id == aav.MultiUserId &&
                                     c.Object_Id == aav.AuthorisationAssignId) > 0
                                 || dm.l_ResourceIdsViewed.Where(t =>
                                         Bravatec.Xamarin.Forms.CollectionExtentions.In<int>(t.ResourceId,
                                             dm.l_MultiAuthResourceConfig
                                             .Where(r => r.Parent_Id == aav.AuthorisationId)
                                             .Select(r => int.Parse(r.Value)).ToArray())).Count() > 0)
                        {
                            s_Status = "Started";
                        }
                    
                }


                // Visible when no filter is active or this status is among the filters; only
                // visible rows receive the ath_Usr_Item automation id.
                if (l_AuthFilters.Count == 0 || (l_AuthFilters.Count > 0 && l_AuthFilters.Contains(s_Status)))
                {
                    g_App.IsVisible = true;

                    g_App.AutomationId = "ath_Usr_Item";
                }
                else
                {
                    g_App.IsVisible = false;
                }

                // Authorised and Awaiting Manager are filled dots. Started and Not Started are
                // white with a 1-unit border, Started using the Authorised colour. Not Applicable
                // is filled with the Not Started border colour.
                switch (s_Status)
                {
                    case "Authorised":
                        btn_Status.BackgroundColor = Color.FromHex("00A96C");
                        btn_Status.BorderColor = Color.FromHex("00A96C");
                        break;
                    case "Awaiting Manager":
                        btn_Status.BackgroundColor = Color.FromHex("FF9200");
                        btn_Status.BorderColor = Color.FromHex("FF9200");
                        break;
                    case "Started":
                        btn_Status.BackgroundColor = Color.White;
                        btn_Status.BorderColor = Color.FromHex("00A96C");
                        btn_Status.BorderWidth = 1;
                        break;
                    case "Not Applicable":
                        btn_Status.BackgroundColor = Color.FromHex("D2CED9");
                        btn_Status.BorderColor = Color.FromHex("D2CED9");
                        break;
                    default:
                        btn_Status.BackgroundColor = Color.White;
                        btn_Status.BorderColor = Color.FromHex("D2CED9");
                        btn_Status.BorderWidth = 1;
                        break;
                }
                // Column 2 across both rows; SelfAuthorisationCompleted later finds this dot as
                // the row's first Button.
                g_App.Children.Add(btn_Status, 2, 3,0,2);
                // The resource count goes in column 3, whose width is 50 or 0 by the same flag, so
                // it shows only when resources are viewable.
                if (s_ParentPage.b_MultiViewResource == true)
                {
                    g_App.Children.Add(new Label()
                    {
                        Text = i_ResourcesInGroup.ToString(),
                        FontSize = dm.Options.PrimaryTextSize,
                        TextColor = Color.FromHex("A09EB2"),
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        FontFamily = dm.Options.TextFamily,
                    }, 3, 4, 0, 2);
                }

                // Items with no Allowcomments value show "-" instead of a comment count.
                if (aav.Allowcomments == null)
                {
                    g_App.Children.Add(new Label()
                    {
                        Text = "-",
                        FontSize = dm.Options.PrimaryTextSize,
                        TextColor = Color.FromHex("A09EB2"),
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        FontFamily = dm.Options.TextFamily,
                    }, 4, 5, 0, 2);
                }
                else
                {
                    g_App.Children.Add(new Label()
                    {
                            
                        Text = i_CommentCount.ToString(),
                        FontSize = dm.Options.PrimaryTextSize,
                        TextColor = Color.FromHex("A09EB2"),
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        FontFamily = dm.Options.TextFamily,
                    }, 4, 5, 0, 2);
                }
                
            }
            // Only item rows below the top level get a sign-off checkbox. Its ClassId starts as
            // the assign id and may gain NotMet markers that block ticking in SelfAuthToggled.
            if (s_Parent != "Root" && aav.AuthorisationId !=0)
            {
                g_App.Padding = new Thickness(0, 5);
                // Holds this item's group record when that record has Expired equal to 1. When
                // set, the checkbox is disabled and the upload and final sign-off markers are
                // always added. The view marker is added only if the item has resource configs and
                // resources are in use.
                AuthorisationGroups ag_Dependency = null;
                if (dm?.l_MultiAuthGroups != null)
                {
                     ag_Dependency =
                        dm.l_MultiAuthGroups.FirstOrDefault(f => f.AuthorisationGroupId == aav.AuthorisationGroupID && f.Expired == 1);
                }
                Checkbox sw = new Checkbox()
                {
                    ClassId = aav.AuthorisationAssignId.ToString(),
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 35,
                    AutomationId = "ath_Usr_Authorise"
                };

                // Disabled when the group is flagged as above, the item is marked NA, or the item
                // is manager only.
                if (ag_Dependency != null ||
                    (aav.NA != null && aav.NA.Value == 1) || aav.Manager_Only==true
                    )
                {
                    sw.IsEnabled = false;
                }
                // An authorised item is ticked and re-enabled here, overriding the disabling just
                // above; a self-signed-only item is ticked but keeps its enabled state.
                if (aav.AuthorisedDate != null)
                {
                    sw.IsChecked = true;
                    sw.IsEnabled = true;
                }
                else if (aav.SelfAuthDate != null)
                {
                    sw.IsChecked = true;
                }

                
                // Appends ViewResourceNotMet once if any configured resource for this
                // authorisation hasn't been viewed, matching the ResourceId string against the
                // config Value, or if the group is flagged. With no configs, the loop adds
                // nothing.
                if (b_CompanyUsesResources == true)
                {
                    foreach (var gc in dm.l_MultiAuthResourceConfig.Where(w =>
                        w.Parent_Id == aav.AuthorisationId))
                    {
                        if (dm.l_ResourceIdsViewed.Count(c => c.ResourceId.ToString() == gc.Value) == 0 ||
                            ag_Dependency != null)
                        {
                            sw.ClassId += "ViewResourceNotMet";
                            break;
                        }
                    }
                }

                // && binds tighter than ||. The marker is added when uploads are required (the
                // flag is on and a config exists for this authorisation) and no evidence row with
                // table id 76 exists for this assign id. It is also added whenever the group is
                // flagged.
                if (s_ParentPage.b_MultiUploadEvidence == true &&
                    s_ParentPage.l_ResourceNeedUpload.Count > 0 &&
                    s_ParentPage.l_ResourceNeedUpload.Count(c =>
                        c.Parent_Id == aav.AuthorisationId) > 0 &&
                    s_ParentPage.l_UserAuthEvidence.Count(c =>
                        c.Object_Generic_Configuration_Table_Id == 76 &&
                        c.Object_Id == aav.AuthorisationAssignId) == 0 || ag_Dependency != null
                )
                {
                    sw.ClassId += "UploadResourceNotMet";

                }
                // Subscribed after IsChecked is set, so drawing a row never calls the sign-off
                // API.
                sw.OnCheckChanged += SelfAuthToggled;
                // For a final sign-off item (Allowcomments 99), the group's entries are scanned in
                // display order. The item itself and entries with an AuthorisedDate or NADate are
                // skipped unless the group is flagged; the first remaining entry adds
                // FinalSignOffNotMet once. Example: sibling A authorised and sibling B with no
                // dates gives the marker; once B has an AuthorisedDate or NADate, it is not added.
                if (aav.Allowcomments != null)
                {
                    if (aav.Allowcomments.Value == 99)
                    {
                        foreach (AuthorisationAssignV2 templist in
                            l_Filteredlist.Where(
                                    w => w.AuthorisationGroupID == aav.AuthorisationGroupID)
                                .OrderBy(o => o.AuthDisplayOrder).ToList())
                        {
                            if (templist == aav || templist.AuthorisedDate != null || templist.NADate != null)
                            {
                                if (ag_Dependency == null)
                                {
                                    continue;
                                }
                            }
                            if (sw.ClassId.Contains("FinalSignOffNotMet") == false)
                            {
                                sw.ClassId += "FinalSignOffNotMet";
                                break;
                            }
                        }
                    }
                }

                // A manager-only item belonging to the signed-in user is disabled, even if it is
                // authorised.
                if (aav.MultiUserId == dm.MultiUser.MultiUserId && aav.Manager_Only == true)
                {
                    sw.IsEnabled = false;
                }

                // Column 3 (50 wide, or 0 when resources aren't viewable) and column 4 (50 wide)
                // hold the resource and comment counts placed above.
                g_App.ColumnDefinitions.Add(new ColumnDefinition()
                {
                    Width = new GridLength((s_ParentPage.b_MultiViewResource == true ? 50 : 0)),
                });
                g_App.ColumnDefinitions.Add(new ColumnDefinition()
                {
                    Width = new GridLength(50),
                });
                // Checkbox in column 0 across both rows.
                g_App.Children.Add(sw, 0,1,0,2);
                if (sw.IsEnabled == false)
                {
                    // A half-transparent white BoxView over the same cell dims a disabled
                    // checkbox.
                    g_App.Children.Add(new BoxView() {Color = Color.FromRgba(255, 255, 255, 0.5)}, 0, 1, 0, 2);
                }
            }
            // Group record for folder rows; when it is missing, the folder row gets no pill or
            // arrow.
            AuthorisationGroups ag = dm.l_MultiAuthGroups.FirstOrDefault(f => f.AuthorisationGroupId == aav.AuthorisationGroupID);
            int i_CompletedCount = 0;

            if (s_Parent == "Root" || aav.AuthorisationId == 0)
            {
                if (ag != null)
                {
                    // Counts the group's drawn items that have no SelfAuthDate, no AuthorisedDate
                    // and no NA mark (NA null or not 1). The outer Count skips the query when no
                    // item lacks a SelfAuthDate.
                    if (l_DrawnAuthorisationsList.Count(c => c.AuthorisationGroupID == aav.AuthorisationGroupID
                                                             && c.SelfAuthDate == null && (c.NA == null ||
                                                                                          c.NA.Value != 1))>0)
                    {
                        i_CompletedCount = l_DrawnAuthorisationsList.Where(c => c.AuthorisationGroupID == aav.AuthorisationGroupID
                                                                     && c.SelfAuthDate == null && c.AuthorisedDate == null && (c.NA == null ||
                                                                                                  c.NA.Value != 1)).ToList().Count;
                    }
                    // Walks nested groups one level at a time. l_Nested holds the ids of the
                    // current level; each pass adds that level's outstanding items, then replaces
                    // l_Nested with the next level's ids. Example: group 1 with children 2 and 3,
                    // where 3 has child 4, counts 1, then 2 and 3, then 4. The walk stops when a
                    // level has neither child groups nor drawn items.
                    List<decimal> l_Nested = dm.l_MultiAuthGroups.Where(c => c.ParentGroupId == ag.AuthorisationGroupId)
                        .Select(t => t.AuthorisationGroupId).ToList();
                    
                    while (dm.l_MultiAuthGroups.Count(c => l_Nested.Contains(c.ParentGroupId)) != 0
                           || l_DrawnAuthorisationsList.Count(c => l_Nested.Contains(c.AuthorisationGroupID))!=0
                           )
                    {
                        foreach (var ag_Nest in l_Nested)
                        {
                            if (l_DrawnAuthorisationsList.Count(c => c.AuthorisationGroupID == ag_Nest
                                                                     && c.SelfAuthDate == null && (c.NA == null ||
                                                                                                  c.NA.Value != 1))>0)
                            {
                                i_CompletedCount += l_DrawnAuthorisationsList.Where(c =>
                                    c.AuthorisationGroupID == ag_Nest
                                                                                        && c.SelfAuthDate == null && c.AuthorisedDate == null && (c.NA == null ||
                                                                                                                     c.NA.Value != 1)).
                                    ToList().Count;
                            }
                        }
                        l_Nested = dm.l_MultiAuthGroups.Where(c => l_Nested.Contains(c.ParentGroupId)).Select(t => t.AuthorisationGroupId).ToList();

                    }

                    Grid g_PillHolder = new Grid()
                    {
                        ColumnDefinitions =
                        {
                            new ColumnDefinition()
                            {
                                Width = dm.Options.NotificationSize,
                            }
                        },
                        RowDefinitions =
                        {
                            new RowDefinition()
                            {
                                Height = dm.Options.NotificationSize,
                            }
                        },
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.End,
                        Margin = new Thickness(10, 0),
                        
                    };
                    Label lbl_Value = new Label()
                    {
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        FontSize = dm.Options.NotificationTextSize,
                        TextColor = Color.White,
                        Text = i_CompletedCount.ToString(),
                        FontFamily = dm.Options.TextFamily
                    };
                    CircleImage ci_Circle = new CircleImage()
                    {
                        BackgroundColor = Color.Transparent,
                        WidthRequest = dm.Options.NotificationSize,
                        HeightRequest = dm.Options.NotificationSize,
                        Aspect = Aspect.AspectFill,
                        BorderColor = Color.FromHex("00A98F"),
                        FillColor = Color.FromHex("00A98F"),
                        BorderThickness = 0,
                        HorizontalOptions = LayoutOptions.Center,
                    };
                    // A positive count shows the number on a filled circle; zero turns the circle
                    // white and shows a tick image instead.
                    bool b_Completed = i_CompletedCount > 0;
                    g_PillHolder.Children.Add(ci_Circle);
                    if (b_Completed == true)
                    {
                        g_PillHolder.Children.Add(lbl_Value);
                    }
                    else
                    {
                        ci_Circle.FillColor = Color.White;
                        g_PillHolder.Children.Add(new CachedImage()
                        {

                            BackgroundColor = Color.Transparent,
                            WidthRequest = dm.Options.NotificationSize,
                            HeightRequest = dm.Options.NotificationSize,
                            Aspect = Aspect.AspectFill,
                            HorizontalOptions = LayoutOptions.Center,
                            Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Tick.png"),
                        });
                    }

                    // Spans from column 1 to the current column count, which for a folder row
                    // (widths 10 and star) is column 1 alone; the arrow column is added after
                    // this.
                    g_App.Children.Add(g_PillHolder, 1, g_App.ColumnDefinitions.Count, 0, 2);



                    // Column 2, 38 units wide, holds a primary-coloured block with the arrow image
                    // rotated 180 degrees.
                    g_App.ColumnDefinitions.Add(new ColumnDefinition()
                    {
                        Width = new GridLength(38),
                    });
                    g_App.Children.Add(new BoxView()
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Color = dm.Options.Primary,
                    }, 2, 3, 0, 2);
                    g_App.Children.Add(new CachedImage()
                    {
                        Source = ImageSource.FromResource(
                            "Bravatec.Xamarin.Shell.Images.navigation_arrow.png"),
                        Margin = 10,
                        Rotation = 180,
                        DownsampleToViewSize = true,
                    }, 2, 3, 0, 2);
                }
            }

            StackLayout sl_NameHolder = new StackLayout()
            {
                ClassId = aav.AuthorisationAssignId.ToString(),
                Padding = new Thickness(0,15),
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                
            };
            if (s_Parent != "Root" && aav.AuthorisationId != 0)
            {
                if (aav.AuthorisedById != null)
                    if (aav.AuthorisedDate == null)
                    {
                        sl_NameHolder.Padding = new Thickness(0, 10);
                    }
            }
            Label lbl_Name = new Label()
            {
                AutomationId = "Show",
                FontSize = dm.Options.PrimaryTextSize,
                TextColor = Color.FromHex("3F3D56"),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontAttributes = FontAttributes.None,
                FontFamily = dm.Options.TextFamily,
                Margin = new Thickness(0,0),
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap
            };
            if (s_Parent == "Root" || aav.AuthorisationId == 0)
            {
                // Folder names keep a right margin of the pill size plus 80, so the text stays
                // clear of the pill and the arrow.
                lbl_Name.Margin = new Thickness(0, 0, dm.Options.NotificationSize + 80, 0);
                lbl_Name.Text = WebUtility.HtmlDecode(aav.AuthorisationGroup.ConvertUnicode());
            }
            else
            {
                // The fixed phrase is stripped from item descriptions before ConvertUnicode and
                // HTML decoding.
                lbl_Name.Text = WebUtility.HtmlDecode(aav.Description.Replace("(once selected please close this window)","").ConvertUnicode());
            }
            // Name in column 1 across both rows.
            g_App.Children.Add(lbl_Name, 1, 2,0,2);
            // Taps are ignored while isNavigating is set. Otherwise the row flashes to half
            // opacity and fades back, and the work runs on the main thread. A folder row appends
            // its group to the breadcrumbs, clears the filters, makes the group the open folder
            // and redraws from the drawn list. An item row opens its detail page.
            g_App.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command((x) =>
                {
                    if (isNavigating == false)
                    {
                        isNavigating = true;
                        g_App.Opacity = 0.5;
                        g_App.FadeTo(1, 250);
                        Device.BeginInvokeOnMainThread((() =>
                        {
                            // At the top level every row is a folder, including real items; below
                            // it, only placeholder entries (AuthorisationId 0) are folders.
                            if (s_Parent == "Root" ||
                                (aav.AuthorisationId == 0 && s_Parent != null))
                            {
                                AuthorisationGroups ag_Clicked =
                                    dm.l_MultiAuthGroups.FirstOrDefault(t => t.AuthorisationGroupId == aav.AuthorisationGroupID);
                                l_Breadcrumbs.Add(ag_Clicked);
                                l_AuthFilters.Clear();
                                s_Parent = s_ClickedGroup = aav.AuthorisationGroupID.ToString();
                                DrawAuthsList(dm,l_DrawnAuthorisationsList,aav.AuthorisationGroupID.ToString());
                            }
                            else
                            {
                                // Pushed onto the Navigation of the last page in the main page's
                                // stack, with the drawn list and comments, so the detail page
                                // works on the same data.
                                Application.Current.MainPage.Navigation.NavigationStack.Last().Navigation.PushAsync((new AuthV2Single(dm, aav, s_ParentPage, l_DrawnAuthorisationsList, s_ParentPage.l_UserAuthComments)));

                            }
                        }));
                    }
                   
                  
                })
            });
            return g_App;
        }

        /// <summary>
        /// Builds the breadcrumb bar: a 40-unit home button, then one column per crumb. If the
        /// crumbs don't all fit at 150 units each, the oldest are hidden behind a dots button that
        /// lists them in an action sheet, and the visible crumbs share the remaining width as star
        /// columns. Every crumb except the last navigates back to its group.
        /// </summary>
        private Grid DrawBreadCrumbs(List<AuthorisationAssignV2> l_AuthorisationsList, StackLayout sl_Authorisations,
            Label lbl_NoAuthorisationsMsg, AuthsV2Main ParentPage)
        {
            int i_ScreenMargin = 10;
            int i_HomeWidth = 40;
            int i_BreadcrumbWidth = 150;

            Grid g_Breadcrumbs = new Grid()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = i_ScreenMargin,
                ColumnSpacing = 0,
            };
            g_Breadcrumbs.RowDefinitions.Add(new RowDefinition()
            {
                Height = new GridLength(50),
            });
            g_Breadcrumbs.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(i_HomeWidth),
            });

            Grid g_Home = new Grid()
            {
                BackgroundColor = Color.White,
                AutomationId = "ath_Usr_bcHome",
            };
            g_Home.Children.Add(new SvgCachedImage()
            {
                Source = dm.Options.SvgFooterHomeUrl,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                DownsampleToViewSize = true,
                HeightRequest = 20,
                WidthRequest = 20,
            });
            g_Breadcrumbs.Children.Add(g_Home, 0, 0);
            // Home clears the filters and the path and redraws the top level from the list passed
            // in.
            g_Home.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    l_AuthFilters.Clear();
                    l_Breadcrumbs.Clear();
                    s_Parent = s_ClickedGroup = "Root";
                    DrawAuthsList(dm, l_AuthorisationsList, "Root");
                })
            });

            bool isOccupied = false;
            int i_Index = 1;
            List<AuthorisationGroups> l_DisplayedBreadCrumbs = new List<AuthorisationGroups>();

            // Width left after the two 10-unit margins and the home button, truncated to int.
            int i_ScreenWidth = (int)(Application.Current.MainPage.Width - (i_ScreenMargin * 2) - i_HomeWidth);

            // Example: a page 400 wide leaves 340, and 340 / 150 = 2. With four crumbs the first
            // two are hidden and the last two shown; with two or fewer crumbs, all fit at 150
            // each.
            if (i_ScreenWidth >= i_BreadcrumbWidth * l_Breadcrumbs.Count)
            {
                l_DisplayedBreadCrumbs = l_Breadcrumbs;
            }
            else
            {
                isOccupied = true;
                // Integer division gives how many 150-unit crumbs fit; the rest, taken from the
                // start of the path, are hidden.
                int i_HiddenCount = l_Breadcrumbs.Count - i_ScreenWidth / i_BreadcrumbWidth;
                g_Breadcrumbs.ColumnDefinitions.Add(new ColumnDefinition()
                {
                    Width = new GridLength(i_HomeWidth),
                });
                l_DisplayedBreadCrumbs = l_Breadcrumbs.Skip(i_HiddenCount).ToList();

                Grid g_Dots = new Grid()
                {
                    BackgroundColor = Color.White,
                    AutomationId = "ath_Usr_bcSelect",
                    Children =
                    {
                        new CachedImage()
                        {
                            Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.MoreIcon.png"),
                            HorizontalOptions = LayoutOptions.Center,
                            VerticalOptions = LayoutOptions.Center,
                            DownsampleToViewSize = true,
                            HeightRequest = 20,
                            WidthRequest = 20,
                        },
                        new BoxView()
                        {

                            WidthRequest = 1,
                            HorizontalOptions = LayoutOptions.Start,
                            Color = Color.FromHex("E2E2E2")
                        },
                        new SvgCachedImage()
                        {
                            Source =
                                SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.breadcrumb_arrow.svg"),
                            HorizontalOptions = LayoutOptions.Start,
                            DownsampleToViewSize = true,
                            HeightRequest = 50,
                            WidthRequest = 10,
                        }
                    }
                };
                g_Breadcrumbs.Children.Add(g_Dots, i_Index, 0);
                i_Index++;

                g_Dots.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Command(async () =>
                    {
                        // Lists the hidden crumbs' descriptions with duplicates removed. The
                        // choice comes back as a description and is matched to the first group
                        // with that description.
                        string s_Selected = ((await ParentPage.DisplayActionSheet("Select Folder", "Cancel", null,
                            l_Breadcrumbs.Take(i_HiddenCount).Select(t => t.Description).Distinct()
                                .ToArray())));
                        // Cancel or a blank result leaves the view unchanged.
                        if (!string.IsNullOrWhiteSpace(s_Selected) && s_Selected != "Cancel")
                        {
                            var agSelected =
                                dm.l_MultiAuthGroups.FirstOrDefault(t => t.Description == s_Selected);
                            if (agSelected != null)
                            {
                                // The path is cut to the crumbs before the chosen group and the
                                // group is re-added, so it becomes the last crumb and the open
                                // folder.
                                l_Breadcrumbs = l_Breadcrumbs.TakeWhile(t =>
                                    t.AuthorisationGroupId != agSelected.AuthorisationGroupId).ToList();
                                l_Breadcrumbs.Add(agSelected);
                                l_AuthFilters.Clear();
                                s_ClickedGroup = s_Parent = s_Selected = agSelected.AuthorisationGroupId.ToString();
                                DrawAuthsList(dm, l_AuthorisationsList, agSelected.AuthorisationGroupId.ToString());
                            }
                        }
                    })
                });
            }

            // Each visible crumb gets a column: a fixed 150 when all fit, star when some are
            // hidden. The last crumb, the open folder, has a grey background and no tap.
            foreach (AuthorisationGroups ag in l_DisplayedBreadCrumbs)
            {
                g_Breadcrumbs.ColumnDefinitions.Add(new ColumnDefinition()
                {
                    Width = isOccupied ? new GridLength(1, GridUnitType.Star) : new GridLength(i_BreadcrumbWidth),
                });
                Grid g_Back = new Grid()
                {
                    BackgroundColor = ag == l_DisplayedBreadCrumbs.Last()
                        ? Color.FromHex("F4F4F4")
                        : Color.White,
                    ColumnSpacing = 0,
                    AutomationId = "ath_Usr_bcBack",
                    RowDefinitions = new RowDefinitionCollection()
                    {
                        new RowDefinition()
                        {
                            Height = new GridLength(1, GridUnitType.Star),
                        },
                        new RowDefinition()
                        {
                            Height = new GridLength(1, GridUnitType.Star),
                        },
                    },

                };
                g_Back.Children.Add(new BoxView()
                {

                    WidthRequest = 1,
                    HorizontalOptions = LayoutOptions.Start,
                    Color = Color.FromHex("E2E2E2")
                }, 0, 1, 0, 2);
                g_Back.Children.Add(new SvgCachedImage()
                {
                    Source =
                        SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.breadcrumb_arrow.svg"),
                    HorizontalOptions = LayoutOptions.Start,
                    DownsampleToViewSize = true,
                    HeightRequest = 50,
                    WidthRequest = 10,
                }, 0, 1, 0, 2);
                // Counts the signed-in user's items in this group itself and the distinct direct
                // child groups, shown as, for example, "2 Folders, 5 Items". Items in deeper
                // groups are not counted.
                int i_Count =
                    l_AuthorisationsList.Count(c => c.MultiUserId == dm.MultiUser.MultiUserId &&
                                                    c.AuthorisationGroupID == ag.AuthorisationGroupId);
                int i_GroupCount = dm.l_MultiAuthGroups.Where(c => c.ParentGroupId == ag.AuthorisationGroupId).Select(t=>t.AuthorisationGroupId).Distinct().Count();

                g_Back.Children.Add(new Label()
                {
                    Text = WebUtility.HtmlDecode(ag.Description),
                    TextColor = Color.Black,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.End,
                    FontFamily = dm.Options.TextFamilyBold,
                    MaxLines = 1,
                    LineBreakMode = LineBreakMode.TailTruncation,

                    Margin = new Thickness(10, 0),
                    FontSize = dm.Options.PrimaryTextSize,
                }, 0, 0);
                g_Back.Children.Add(new Label()
                {
                    Text = string.Format("{0} Folders, {1} Items", i_GroupCount, i_Count),
                    TextColor = dm.Options.DarkGrey,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Start,
                    FontFamily = dm.Options.TextFamily,
                    MaxLines = 1,
                    LineBreakMode = LineBreakMode.TailTruncation,

                    Margin = new Thickness(5, 0),
                    FontSize = dm.Options.SmallTextSize,
                }, 0, 1);
                g_Breadcrumbs.Children.Add(g_Back, i_Index, 0);
                i_Index++;
                if (ag != l_DisplayedBreadCrumbs.Last())
                {

                    g_Back.GestureRecognizers.Add(new TapGestureRecognizer()
                    {
                        Command = new Command(() =>
                        {
                            // C# gives each foreach iteration its own ag, so each crumb's tap goes
                            // to that crumb's group.
                            AuthorisationGroups agSelected = ag;
                            if (agSelected != null)
                            {
                                l_Breadcrumbs = l_Breadcrumbs.TakeWhile(t =>
                                    t.AuthorisationGroupId != agSelected.AuthorisationGroupId).ToList();
                                l_Breadcrumbs.Add(agSelected);
                                l_AuthFilters.Clear();
                                s_Parent = s_ClickedGroup = agSelected.AuthorisationGroupId.ToString();
                                DrawAuthsList(dm, l_AuthorisationsList, agSelected.AuthorisationGroupId.ToString());
                            }
                        })
                    });
                }
            }

            return g_Breadcrumbs;
        }
        

        /// <summary>
        /// Recolours an existing status dot for an item. Authorised, Awaiting Manager and Started
        /// are tested before Not Applicable, so Not Applicable applies only when none of those do.
        /// Viewed resources don't count toward Started here. Returns the same button it was given.
        /// </summary>
        private Button GetStatusButton(AuthorisationAssignV2 aav, Button btn_Status)
        {
            int commentCount = s_ParentPage.l_UserAuthComments.Count(c => c.AuthorisationAssignId == aav.AuthorisationAssignId);
            string s_Status = "Not Started";
            if (aav.AuthorisedDate != null)
            {
                s_Status = "Authorised";
            }
            else if (aav.SelfAuthDate != null)
            {
                s_Status = "Awaiting Manager";
            }
            else if (commentCount > 0 || 
                     s_ParentPage.l_UserAuthEvidence.Count(c =>
                         c.Create_Id == aav.MultiUserId && c.Object_Id == aav.AuthorisationAssignId) > 0)
            {
                s_Status = "Started";
            }
            else if (aav.ShowNAOption != null)
            {
                if (aav.NA != null)
                {
                    if (aav.NA.Value == 1)
                    {
                        s_Status = "Not Applicable";
                    }
                }
            }

            // Same colours as the dots drawn by DrawAuthRow.
            switch (s_Status)
            {
                case "Authorised":
                    btn_Status.BackgroundColor = Color.FromHex("00A96C");
                    btn_Status.BorderColor = Color.FromHex("00A96C");
                    break;
                case "Awaiting Manager":
                    btn_Status.BackgroundColor = Color.FromHex("FF9200");
                    btn_Status.BorderColor = Color.FromHex("FF9200");
                    break;
                case "Started":
                    btn_Status.BackgroundColor = Color.White;
                    btn_Status.BorderColor = Color.FromHex("00A96C");
                    btn_Status.BorderWidth = 1;
                    break;
                case "Not Applicable":
                    btn_Status.BackgroundColor = Color.FromHex("D2CED9");
                    btn_Status.BorderColor = Color.FromHex("D2CED9");
                    break;
                default:
                    btn_Status.BackgroundColor = Color.White;
                    btn_Status.BorderColor = Color.FromHex("D2CED9");
                    btn_Status.BorderWidth = 1;
                    break;
            }
            return btn_Status;

        }

        /// <summary>
        /// Handles an NA checkbox whose ClassId is a two-character prefix followed by the assign
        /// id. Ticking it unticks the sign-off checkbox in the same grid whose ClassId is exactly
        /// that assign id; Single throws unless there is exactly one. It then calls MarkAsNA or
        /// UnMarkAsNA and waits for the result, sets NA to 1 or 0 on the drawn item, and clears
        /// SelfAuthDate when marking.
        /// </summary>
        private void NAToggled(object sender, EventArgs e)
        {
            Checkbox sw = (Checkbox) sender;
            Checkbox swController = (Checkbox) ((Grid) sw.Parent).Children.Single(s => s is Checkbox && s.ClassId == sw.ClassId.Substring(2));
            if (sw.IsChecked)
            {
                swController.IsChecked = false;
                
            }

            var aa_Toggled = l_DrawnAuthorisationsList.Single(s => s.AuthorisationAssignId.ToString() == sw.ClassId.Substring(2));
            
            if (sw.IsChecked)
            {
                var o = Task.Run(async () => await dm.api.CallApiAsync<bool>(string.Format("/v1/authorisations/MarkAsNA?AuthorisationAssignId={0}", Convert.ToInt32(aa_Toggled.AuthorisationAssignId)), RequestMethod.Post));
                bool b = o.Result.Item1;
            }
            else
            {

                var o = Task.Run(async () => await dm.api.CallApiAsync<bool>(string.Format("/v1/authorisations/UnMarkAsNA?AuthorisationAssignId={0}", Convert.ToInt32(aa_Toggled.AuthorisationAssignId)), RequestMethod.Post));
                bool b = o.Result.Item1;
            }
            AuthorisationAssignV2 c = l_DrawnAuthorisationsList.FirstOrDefault(f =>
                f.AuthorisationAssignId == aa_Toggled.AuthorisationAssignId);
            if (c != null)
            {
                if (sw.IsChecked == true)
                {
                    c.SelfAuthDate = null;
                    
                }

               
                if (sw.IsChecked)
                { 
                    c.NA = 1;
                }
                else
                {
                    c.NA = 0; 
                }
            }
        }

        /// <summary>
        /// Runs the whole sign-off flow on the main thread. A change is refused, in this order, if
        /// the checkbox carries a NotMet marker, if a pathway dependency is incomplete, if the item
        /// is manager only, once the group's final sign-off is self-signed, or when ticking an item
        /// that offers NA. Otherwise it calls SelfAuth or CancelSelfAuth, updates the local item,
        /// and adds or removes the final sign-off checkbox's marker.
        /// </summary>
        private void SelfAuthToggled(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                Checkbox sw = (Checkbox) sender;
                Grid g_Parent = (Grid) sw.Parent;
                if (sw.ClassId != null)
                {
                    // The markers were appended by DrawAuthRow; the alert shown follows the first
                    // match in this order.
                    if (sw.ClassId.Contains("FinalSignOffNotMet") || sw.ClassId.Contains("ViewResourceNotMet") || sw.ClassId.Contains("UploadResourceNotMet"))
                    {
                        if (sw.ClassId.Contains("FinalSignOffNotMet"))
                        {
                            await Application.Current.MainPage.DisplayAlert("Final Sign Off",
                                "All other authorisations need to be completed prior to final sign off", "OK");
                        }
                        else if (sw.ClassId.Contains("ViewResourceNotMet"))
                        {
                            await Application.Current.MainPage.DisplayAlert("View Resources",
                                "Linked resources need to be viewed prior to sign off", "OK");
                        }
                        else if (sw.ClassId.Contains("UploadResourceNotMet"))
                        {
                            await Application.Current.MainPage.DisplayAlert("Upload Evidence",
                                "Evidence must be uploaded prior to sign off", "OK");
                        }
                       
                        // The handler is detached while the box is unticked, so the reset isn't
                        // treated as a user change. A 500 ms timer reattaches it once; returning
                        // false stops the timer repeating.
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
                // Disabled while the dependency lookup runs, and enabled again below or on
                // refusal.
                sw.IsEnabled = false;
                // Stripping the markers leaves the assign id.
                string s_ClassId = sw.ClassId.Replace("FinalSignOffNotMet", "").Replace("ViewResourceNotMet", "").Replace("UploadResourceNotMet", "");
                if (l_DependencyItems.Count > 0)
                {
                    // Looks first for a pathway item pointing at this assign id, then for one
                    // pointing at the item's group.
                    var pi_Dep =
                        dm.l_PathwayItems.FirstOrDefault(f =>
                            f.Action == "Authorisations" && f.Action_Data == s_ClassId);
                    if (pi_Dep == null)
                    {
                        var aa_DependGroup = l_DrawnAuthorisationsList.FirstOrDefault(f =>
                            f.AuthorisationAssignId.ToString() == s_ClassId);
                        pi_Dep = dm.l_PathwayItems.FirstOrDefault(f =>
                            f.Action == "AuthorisationGroups" &&
                            f.Action_Data == aa_DependGroup.AuthorisationGroupID.ToString());
                    }

                    if (pi_Dep != null)
                    {
                        // Collects the dependencies whose Object_Id is that pathway item. If any
                        // has table id 88, the pathway item named by the first dependency's
                        // Dependency_Value is checked. If that item isn't complete, the tick is
                        // undone with an alert naming its section.
                        List<Generic_Dependency> l_DependentOnItems = l_DependencyItems
                            .Where(w => w.Object_Id == pi_Dep?.Id).ToList();
                        if (l_DependentOnItems.Count(c => c.Dependency_Generic_Configuration_Table_Id == 88) > 0)
                        {
                            PathwayItem pi = dm.l_PathwayItems.FirstOrDefault(f =>
                                f.Id == l_DependentOnItems[0].Dependency_Value && f.ItemComplete == false);
                            if (pi != null)
                            {
                                sw.OnCheckChanged -= SelfAuthToggled;
                                sw.IsChecked = false;
                                sw.IsEnabled = true;
                                await Application.Current.MainPage.DisplayAlert("Locked",
                                    "This section is dependent on you completing the " +
                                    WebUtility.HtmlDecode(pi.Description) + " section", "OK");
                                Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
                                {
                                    sw.OnCheckChanged += SelfAuthToggled;
                                    return false;
                                });
                                return;
                            }
                        }
                    }
                }
                // Single throws unless exactly one drawn item has this assign id.
                sw.IsEnabled = true;
                var aa_Toggled =
                    l_DrawnAuthorisationsList.Single(s => s.AuthorisationAssignId.ToString() == s_ClassId);

                // Remembered for SelfAuthorisationCompleted.
                aav_Picked = aa_Toggled;
                if (aa_Toggled.Manager_Only == true)
                {
                    await Application.Current.MainPage.DisplayAlert("Unable to Change", "This authorisation is manager only sign off", "OK");
                    sw.IsChecked = false;
                    return;
                }

                // Changes are allowed for items without an AuthorisedDate, and for authorised
                // items with Allowcomments 4, whose self sign-off below also sets AuthorisedDate
                // locally.
                if (aa_Toggled.AuthorisedDate == null || (aa_Toggled.AuthorisedDate != null && aa_Toggled.Allowcomments == 4))
                {
                    // Once the group's final sign-off item has a SelfAuthDate, no item in the
                    // group, including that one, can be toggled here; the box is flipped back.
                    if (l_DrawnAuthorisationsList.Count(w => w.AuthorisationGroupID == aa_Toggled.AuthorisationGroupID
                        && w.Allowcomments != null && w.Allowcomments.Value == 99
                        && w.SelfAuthDate != null) > 0)
                    {
                        await Application.Current.MainPage.DisplayAlert("Unable to Change", "The final sign off has been signed off", "OK");
                        sw.IsChecked = !sw.IsChecked;
                        return;
                    }
                    if (sw.IsChecked)
                    {
                        // An item with ShowNAOption 1 can be signed off only from its detail page,
                        // so ticking it here is undone; unticking still goes through.
                        if (aa_Toggled.ShowNAOption != null)
                        {
                            if (aa_Toggled.ShowNAOption.Value == 1)
                            {
                                sw.IsChecked = false;
                                await Application.Current.MainPage.DisplayAlert("Cannot sign off",
                                    "This authorisation can be marked as Not Applicable. Please click through to sign off",
                                    "OK");
                                return;
                            }
                        }
                    }

                    // Ticking calls SelfAuth and unticking calls CancelSelfAuth, both as POST with
                    // the assign id as an int.
                    bool b;
                    if (sw.IsChecked)
                    {
                        b = await dm.api.CallApiNoContentAsync(string.Format("/v1/authorisations/SelfAuth?AuthorisationAssignId={0}",
                            Convert.ToInt32(aa_Toggled.AuthorisationAssignId)), RequestMethod.POST);
                    }
                    else
                    {
                        b = await dm.api.CallApiNoContentAsync(string.Format("/v1/authorisations/CancelSelfAuth?AuthorisationAssignId={0}",
                            Convert.ToInt32(aa_Toggled.AuthorisationAssignId)), RequestMethod.POST);
                    }
                    // The badge and the local copy below are only updated when the API reports
                    // success. Otherwise the checkbox is put back.
                    if (b == true)
                    {
                        SelfAuthorisationCompleted();
                    }
                    else
                    {
                        // The change is flipped back with the handler detached and reattached
                        // after 500 ms, as above.
                        sw.OnCheckChanged -= SelfAuthToggled;
                        sw.IsChecked = !sw.IsChecked;
                        Device.StartTimer(TimeSpan.FromMilliseconds(500), () => { sw.OnCheckChanged += SelfAuthToggled; return false; });
                        return;
                    }
                }
                else if (aa_Toggled.Manager_Only == false && aa_Toggled.AuthorisedDate != null)
                {
                    // An authorised item that is not manager only and doesn't take the
                    // Allowcomments 4 route is shown ticked again.
                    await Application.Current.MainPage.DisplayAlert("Unable to Change", "This authorisation has already been signed off by your manager", "OK");
                    sw.IsChecked = true;
                    return;
                }


                // Updates the local record. Ticking stamps SelfAuthDate (and AuthorisedDate for
                // Allowcomments 4) with the device time and clears NA; unticking clears both
                // dates.
                AuthorisationAssignV2 c = l_DrawnAuthorisationsList.FirstOrDefault(f =>
                    f.AuthorisationAssignId == aa_Toggled.AuthorisationAssignId);
                if (c != null)
                {

                    if (sw.IsChecked)
                    {
                        c.SelfAuthDate = DateTime.Now;
                        if (c.Allowcomments == 4)
                        {
                            c.AuthorisedDate = DateTime.Now;
                        }
                    }
                    else
                    {
                        c.SelfAuthDate = null;
                        c.AuthorisedDate = null;
                    }


                    if (sw.IsChecked)
                    {
                        c.NA = null;
                    }
                }
                // Needs the group's final sign-off item, and returns early if any other item
                // besides the toggled one lacks a SelfAuthDate. Otherwise a tick unlocks that
                // item's checkbox, and an untick relocks and unticks it. Example: in a group of A
                // (signed), B and F(99), ticking B removes F's marker, and unticking B adds the
                // marker back and unticks F.
                AuthorisationAssignV2 aa_FinalSignOff = l_DrawnAuthorisationsList.FirstOrDefault(f =>
                    f.AuthorisationGroupID == aa_Toggled.AuthorisationGroupID && f.Allowcomments == 99);
                if (aa_FinalSignOff != null)
                {
                    foreach (var templist in l_DrawnAuthorisationsList
                                 .Where(w => w.AuthorisationGroupID == aa_FinalSignOff.AuthorisationGroupID)
                    )
                    {
                        if (s_ClassId != templist.AuthorisationAssignId.ToString())
                        {
                            if (templist.SelfAuthDate == null)
                            {
                                if (templist.Allowcomments == 99)
                                {
                                    continue;
                                }

                                return;
                            }
                        }
                    }

                    // The final sign-off row is found by its ClassId, the assign id.
                    Grid g_Grand = (Grid)((StackLayout)g_Parent.Parent)
                            .Children.LastOrDefault(l => l is Grid && l.ClassId == aa_FinalSignOff.AuthorisationAssignId.ToString());
                    if (g_Grand != null)
                    {
                        // Matched with Contains because the checkbox ClassId may carry markers
                        // after the assign id.
                        Checkbox cb_FinalSignOff = (Checkbox)g_Grand.Children
                            .FirstOrDefault(f => f is Checkbox && f.ClassId.Contains(aa_FinalSignOff.AuthorisationAssignId.ToString()));
                        if (cb_FinalSignOff != null)
                        {
                            if (sw.IsChecked)
                            {
                                // Without the marker, the next tick of the final sign-off passes
                                // the check at the top.
                                cb_FinalSignOff.ClassId = cb_FinalSignOff.ClassId.Replace("FinalSignOffNotMet", "");
                            }
                            else
                            {
                                cb_FinalSignOff.ClassId += "FinalSignOffNotMet";
                                cb_FinalSignOff.IsChecked = false;
                            }
                        }
                    }
                    
                    
                }
            });
        }

        /// <summary>
        /// Posts work to the main thread that finds aav_Picked's row by assign id and recolours its
        /// first Button, the status dot, with GetStatusButton. aav_Picked is read when the posted
        /// work runs, not when this method is called.
        /// </summary>
        private void SelfAuthorisationCompleted()
        {
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    var g_Grid = sl_Authorisations.Children.FirstOrDefault(t =>
                        t is Grid && t.ClassId == aav_Picked.AuthorisationAssignId.ToString()) as Grid;
                    int i_Index = sl_Authorisations.Children.IndexOf(g_Grid);
                    if (g_Grid != null)
                    {
                        Button btn_Toggled =
                            g_Grid.Children.FirstOrDefault(t => t is Button) as Button;
                        if (btn_Toggled != null)
                        {
                            btn_Toggled = GetStatusButton(aav_Picked, btn_Toggled);
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                // Exceptions raised while posting the work go to the shared fault handler.
                dm.GenericFaultHandling(ex);
            }

        }


    }
}
