/*
 * Shows one staff member's assigned authorisations so a manager can sign them off. When the page
 * is built, it fetches every page of assignments from the API, then draws each one as a card
 * showing its chain path, status, resources, evidence and comments. The constructor calls
 * getAuths, which blocks until l_AuthsToShow and b_UpToDate are set, and then DrawStaffAuths
 * renders that list; several tap handlers later search the same list by assignment Id. Views carry
 * that Id, or "Id,index", in ClassId so a handler can find its model entry. Sign-off goes through
 * Authorise, while evidence and comment changes call the API and then redraw only their own
 * section from the updated model.
 */
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using Bravatec.Core.Interfaces.Api;
using Bravatec.Core.Models.Api.Authorisation;
using Bravatec.Core.Models.Sql.Tables;
using PCLStorage;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Controls;
using Bravatec.Xamarin.Forms.Menu;
using Bravatec.Xamarin.Shell.Controllers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using MultiUser = Bravatec.Xamarin.Forms.MultiUser;
namespace Bravatec.Xamarin.Shell.Pages
{
    public partial class AuthsV2StaffSignOffView : MenuContainerPage
    {
        /// <summary>
        /// Supplies the display options, the API client and the signed-in user; every drawing step
        /// and every request on this page goes through it.
        /// </summary>
        DataManager dm;
        /// <summary>
        /// Assignments for the staff member, filled by getAuths. Sign-off, upload, comment and
        /// evidence handlers change these entries in place, so a later redraw shows their changes.
        /// Handlers find an entry by comparing Id.ToString() with a view's ClassId.
        /// </summary>
        private List<Assignment> l_AuthsToShow = new List<Assignment>();
        /// <summary>
        /// Resource tapped last. Tg_Resources_Tapped sets it before calling OpenBookshelfItem,
        /// which reads its Type to choose how the file is opened.
        /// </summary>
        LinkedResource r_ClickedResource;
        /// <summary>
        /// Flipped by the Hide Comments checkbox; while true, DrawStaffAuths leaves out the
        /// comments section of every card.
        /// </summary>
        bool b_HideComments;
        /// <summary>
        /// Becomes true only when getAuths has fetched every page; combined with an empty list it
        /// selects the up to date state in the header.
        /// </summary>
        bool b_UpToDate;
        /// <summary>
        /// Stack built by the most recent DrawComments call. Callers add it to their grid straight
        /// after each call, because the next call replaces it.
        /// </summary>
        StackLayout sl_comments;
        /// <summary>
        /// Set by DrawEvidence to a new stack, or cleared and refilled in place when DrawEvidence
        /// is called for a deletion.
        /// </summary>
        StackLayout g_evidenceItems;
        FontLabel fl_EvUp = new FontLabel();
        /// <summary>
        /// Downloaded files passed to IntentHandler, collected once their download has ended,
        /// whether it completed or failed.
        /// </summary>
        private List<IFile> _filesToRemoveOnAppearing = new List<IFile>();
        /// <summary>
        /// List page this view was opened from; the back button asks it to refresh before this page
        /// is popped.
        /// </summary>
        AuthsV2StaffList ParentPage;
        /// <summary>
        /// Builds the whole page synchronously: loads the assignments, draws the cards into a
        /// scroll view and puts a three-column header above them. i_MultiUserId chooses whose
        /// assignments are fetched, and s_Name is shown in the header. Because getAuths waits for
        /// every page, the constructor does not return until all the network calls have ended.
        /// </summary>
        public AuthsV2StaffSignOffView(DataManager dataManager, int i_MultiUserId, string s_Name, AuthsV2StaffList Parent) : base(false)
        {
            dm = dataManager;
            b_UpToDate = false;
            // Must run before DrawStaffAuths and before the header is chosen, since both read
            // l_AuthsToShow and b_UpToDate.
            getAuths(dm, i_MultiUserId);
            ParentPage = Parent;
            // The cards are drawn before the header so that the up to date image and text further
            // down can be appended to this same stack.
            StackLayout sl = DrawStaffAuths();
            sl.BackgroundColor = dm.Options.PageBackground;
            sl.Margin = 0;
            // The scroll view holds only the cards; the page stack below places the header grid
            // above it.
            ScrollView sv = new ScrollView { Content = sl, BackgroundColor = dm.Options.PageBackground, Margin = 0 };
            StackLayout sl_Page = new StackLayout { BackgroundColor = dm.Options.PageBackground };

            #region top row for navigation
            // Three equal columns: back button, staff name and, when there are cards to list, the
            // Hide Comments row.
            Grid g_Top = new Grid
            {
                BackgroundColor = Color.Transparent,
                Padding = 2
            };

            g_Top.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            g_Top.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            g_Top.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            g_Top.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            Button btn_Back = new Button
            {
                Text = "<",
                FontSize = dm.Options.PrimaryTextSize,
                FontFamily = dm.Options.TextFamilyBold,
                BackgroundColor = dm.Options.Primary,
                TextColor = dm.Options.ButtonText,
                Margin = 2,
                WidthRequest = 30,
                IsEnabled = true
            };
            btn_Back.Clicked += btn_Back_Clicked;
            #endregion top row for navigation

            FontLabel fl_StaffName = new FontLabel
            {
                Text = s_Name,
                TextColor = dm.Options.DarkText,
                FontFamily = dm.Options.TextFamilyBold,
                Margin = 2,
                VerticalOptions = LayoutOptions.Center,
                MaxLines = 2
            };

            FontLabel fl_HideComments = new FontLabel
            {
                Text = "Hide Comments",
                TextColor = dm.Options.DarkText,
                FontFamily = dm.Options.TextFamilyLight,
                FontSize = dm.Options.SmallTextSize,
                VerticalOptions = LayoutOptions.Center,
            };

            // Starts unchecked, matching the default false of b_HideComments. The handler flips
            // the flag instead of reading IsChecked, so the two agree only while every change
            // comes from this checkbox.
            Checkbox cb_HideComments = new Checkbox
            {
                IsChecked = false,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 25,
                HeightRequest = 25,
            };
            // Rebuilds every card from l_AuthsToShow with the new setting and puts the new stack
            // into the scroll view. Note text typed but not yet submitted in the old cards is
            // lost, because each card gets a new Entry.
            cb_HideComments.OnCheckChanged += (s, e) =>
            {
                b_HideComments = !b_HideComments;
                sl = DrawStaffAuths();
                sv.Content = sl;
                sl_Page.Children.Add(g_Top);
                sl_Page.Children.Add(sv);
                Content = sl_Page;
            };

            // Indented 80 from the left of its header column: a 30-wide checkbox cell followed by
            // the label.
            Grid g_cbrow = new Grid
            {
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(80, 0, 0, 0)
            };
            g_cbrow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Absolute) });
            g_cbrow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            g_cbrow.Children.Add(cb_HideComments, 0, 0);
            g_cbrow.Children.Add(fl_HideComments, 1, 0);

            // The up to date state appears only when every page loaded and none held an
            // assignment. The image and text go into the card stack, so they scroll with it, and
            // the header leaves out the checkbox because there is nothing to hide. If loading
            // ended early with no items, the list is empty but the checkbox header is still shown.
            if (b_UpToDate && l_AuthsToShow.Count == 0)
            {
                g_Top.Children.Add(btn_Back, 0, 0);
                g_Top.Children.Add(fl_StaffName, 1, 0);
                sl.Children.Add(new FFImageLoading.Forms.CachedImage
                {
                    Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.AuthUpToDate.png"),
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                });
                sl.Children.Add(new FontLabel
                {
                    Text = "Up to date!",
                    FontSize = dm.Options.LargeTextSize,
                    FontFamily = dm.Options.TextFamilyBold,
                    TextColor = dm.Options.DarkText,
                    HorizontalOptions = LayoutOptions.Center,

                });
            }
            else
            {
                g_Top.Children.Add(btn_Back, 0, 0);
                g_Top.Children.Add(fl_StaffName, 1, 0);
                g_Top.Children.Add(g_cbrow, 2, 0);
            }

            sl_Page.Children.Add(g_Top);
            sl_Page.Children.Add(sv);
            Content = sl_Page;
        }
        /// <summary>
        /// Disables the tapped button so that a second tap cannot start another pop, calls
        /// ParentPage.refreshDescendants, then pops this page off the navigation stack.
        /// </summary>
        void btn_Back_Clicked(object sender, EventArgs e)
        {
            (sender as Button).IsEnabled = false;
            ParentPage.refreshDescendants();
            Navigation.PopAsync();
        }
        /// <summary>
        /// Replaces l_AuthsToShow with the assignments of i_MultiUserId, page by page. The work
        /// runs on a pool thread and Wait blocks the caller until it ends. Any exception is
        /// swallowed inside the task, so Wait does not rethrow it, and items gathered from earlier
        /// pages stay in the list and are drawn.
        /// </summary>
        void getAuths(DataManager dataManager,int i_MultiUserId)
        {
            l_AuthsToShow.Clear();
            Task.Run(async () =>
            {
                try
                {
                    bool authCountMet = false;
                    int page = 1;
                    // Keeps requesting pages until the collected count reaches the server's
                    // Total_Count, or a page comes back empty. For example, with 25 items at 10
                    // per page, pages 1, 2 and 3 are fetched, giving 10, 20 and then 25 items.
                    while (!authCountMet)
                    {
                        // page is raised straight after the call, so no page is asked for twice; a
                        // page that fails is not retried but ends the fetch.
                        var (success, result) = await dm.api.CallApiAsync<Resultset>($"/v2/authorisations/assigns/{i_MultiUserId}/?Page={page}", RequestMethod.Get);
                        page++;
                        if (success)
                        {
                            foreach (IItem item in result.Items)
                            {
                                // Each item is cast to Assignment; an item of another type throws
                                // InvalidCastException and stops the loop through the catch below.
                                Assignment assignmentV2 = (Assignment)item;
                                l_AuthsToShow.Add(assignmentV2);
                            }
                            // The empty-page test also stops the loop when Total_Count is higher
                            // than what the server hands back. For example, with Total_Count 30,
                            // page 4 returns no items after 25 have arrived, and the loop ends
                            // instead of asking forever.
                            if (l_AuthsToShow.Count >= result.Summary.Total_Count || result.Items.Count == 0)
                            {
                                authCountMet = true;
                            }
                        }
                        else
                        {
                            // A failed page ends the fetch, leaving b_UpToDate false.
                            return;
                        }
                    }
                    // Set only once every page has arrived. If a failed page or an exception ends
                    // the fetch early, this stays false, and the header then shows the Hide
                    // Comments row instead of the "Up to date!" state.
                    b_UpToDate = true;
                }
                catch (Exception)  {  }
            }).Wait();
        }

        /// <summary>
        /// Builds and returns a new stack with one card per assignment in l_AuthsToShow, in list
        /// order. Each card is a Frame whose ClassId is the assignment Id, wrapping a grid with a
        /// 40-wide icon column and seven rows: sign-off icon and name, chain path, status,
        /// resources, evidence list, upload button and comments. Everything runs inside one try, so
        /// an exception on one assignment stops the loop and only the cards drawn so far are
        /// returned.
        /// </summary>
        StackLayout DrawStaffAuths()
        {
            StackLayout sl = new StackLayout
            {
                BackgroundColor = dm.Options.PageBackground,
                Spacing = 2,
                Margin = 0,
                Padding = 0,
            };

            try
            {
                foreach (Assignment d_aav2 in l_AuthsToShow)
                {
                    Grid g_Outer = new Grid
                    {
                        BackgroundColor = Color.White,
                        Margin = 0
                    };
                    g_Outer.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Absolute) });
                    g_Outer.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                    g_Outer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                    g_Outer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                    g_Outer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                    g_Outer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                    g_Outer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                    g_Outer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                    g_Outer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });


                    // Tapping this icon signs the assignment off; its ClassId carries the
                    // assignment Id to the handler below.
                    CachedImage ci_SignOff = new CachedImage
                    {
                        Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.survey_submitted.png"),
                        ClassId = d_aav2.Id.ToString(),
                        WidthRequest = 40,
                        HeightRequest = 40,
                        Margin = 3
                    };
                    TapGestureRecognizer tg_SignOff = new TapGestureRecognizer();
                    ci_SignOff.GestureRecognizers.Add(tg_SignOff);
                    // When Authorise succeeds, the icon image changes, then the card whose ClassId
                    // matches is removed from this call's stack sl. The query sees only the direct
                    // children of sl, which are the card frames, so it finds the frame and not the
                    // icon that shares the Id. When the last card goes, the up to date image and
                    // text take its place, as the constructor does for an empty list. A refused or
                    // failed sign-off leaves the card unchanged.
                    tg_SignOff.Tapped += async (sender, e) =>
                    {
                        string s = (sender as CachedImage).ClassId;
                        if(Authorise(s))
                        {
                            (sender as CachedImage).Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Auth_Done.png");
                            (sender as CachedImage).ReloadImage();
                            View w_View = sl.Children.Where(w => w.ClassId ==s).FirstOrDefault();
                            sl.Children.Remove(w_View);
                            if(sl.Children.Count ==0)
                            {
                                sl.Children.Add(new FFImageLoading.Forms.CachedImage
                                {
                                    Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.AuthUpToDate.png"),
                                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                                });
                                sl.Children.Add(new FontLabel
                                {
                                    Text = "Up to date!",
                                    FontSize = dm.Options.LargeTextSize,
                                    FontFamily = dm.Options.TextFamilyBold,
                                    TextColor = dm.Options.DarkText,
                                    HorizontalOptions = LayoutOptions.Center
                                });
                            }
                        }
                    };
                    g_Outer.Children.Add(ci_SignOff, 0, 0);
                    // Name sits next to the sign-off icon in row 0; the rows below use only the
                    // text column.
                    g_Outer.Children.Add(new FontLabel
                    {
                        Text = d_aav2.AuthorisationName,
                        FontSize = dm.Options.PrimaryTextSize,
                        FontFamily = dm.Options.TextFamilyBold,
                        TextColor = dm.Options.DarkText,
                        VerticalTextAlignment = TextAlignment.Center
                    }, 1, 0);
                    // Chain path text, ordered from the last link back to the first; see
                    // s_Breadcrumbs.
                    g_Outer.Children.Add(new FontLabel
                    {
                        Text = s_Breadcrumbs(d_aav2.Chain),
                        FontSize = dm.Options.PrimaryTextSize,
                        FontFamily = dm.Options.TextFamilyLight,
                        TextColor = dm.Options.DarkGrey
                    }, 1, 1);

                    Frame f_Status = new Frame
                    {
                        BackgroundColor = Color.FromHex("FFE9CC"),
                        CornerRadius = 2,
                        HasShadow = false,
                        Padding = new Thickness(0, 0, -50, 0),
                        Margin = 0
                    };
                    // Status text goes in row 2 of the text column, with fixed background and text
                    // colours instead of the theme options.
                    g_Outer.Children.Add(new FontLabel
                    {
                        BackgroundColor = Color.FromHex("FFE9CC"),
                        VerticalOptions = LayoutOptions.Center,
                        Text = d_aav2.Status,
                        FontFamily = dm.Options.TextFamily,
                        FontSize = dm.Options.PrimaryTextSize,
                        HorizontalTextAlignment = TextAlignment.Start,
                        VerticalTextAlignment = TextAlignment.Center,
                        TextColor = Color.FromHex("FF9100"),
                        Margin = 0,
                        Padding = 0,
                        HorizontalOptions = LayoutOptions.Start

                    }, 1, 2);
                    // Resources get their own grid. Resource i has an icon in column 0 and its
                    // description in column 1 of row i, and the grid adds the rows beyond the
                    // first as children are placed. A null Resources list draws nothing in row 3.
                    if (d_aav2.Resources != null)
                    {

                        Grid g_Files = new Grid
                        {
                            BackgroundColor = Color.Transparent
                        };
                        g_Files.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                        g_Files.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                        g_Files.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                        for (Int32 i = 0; i < d_aav2.Resources.Count(); i++)
                        {
                            g_Files.Children.Add(new SvgCachedImage
                            {
                                Source = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images." + ResourceIcon(d_aav2.Resources[i].Type.ToLower()) + ".svg"),
                                HorizontalOptions = LayoutOptions.Center,
                                VerticalOptions = LayoutOptions.Center,
                                Margin = new Thickness(5, 5),
                                DownsampleToViewSize = true,
                                HeightRequest = 25,
                                WidthRequest = 25
                            }, 0, i);

                            // ClassId holds "assignmentId,index". For example, "57,2" is the third
                            // resource of assignment 57, and Tg_Resources_Tapped splits it on the
                            // comma to find the resource.
                            FontLabel a = new FontLabel
                            {
                                Text = d_aav2.Resources[i].Description,
                                FontSize = dm.Options.PrimaryTextSize,
                                FontFamily = dm.Options.TextFamilyLight,
                                TextColor = dm.Options.DarkGrey,
                                ClassId = d_aav2.Id.ToString() + "," + i.ToString(),
                                VerticalOptions = LayoutOptions.Center,
                            };
                            TapGestureRecognizer tg_Resources = new TapGestureRecognizer();
                            tg_Resources.Tapped += Tg_Resources_Tapped;
                            a.GestureRecognizers.Add(tg_Resources);
                            g_Files.Children.Add(a, 1, i);

                        }
                        g_Outer.Children.Add(g_Files, 1, 3);
                    
                    }
                    Grid g_Evidence = new Grid
                    {
                        BackgroundColor = Color.Transparent,
                        Margin = 0,
                        Padding = 0
                    };

                    // The evidence area is drawn when manager evidence is required or an evidence
                    // list exists, even an empty one. The list itself goes in row 1, column 1 of
                    // g_Evidence, and only when it holds at least one item.
                    if (d_aav2.ManagerEvidenceRequired || d_aav2.EvidenceUploaded != null)
                    {
                        g_Evidence.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                        g_Evidence.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Absolute) });
                        g_Evidence.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                        if (d_aav2.EvidenceUploaded != null && d_aav2.EvidenceUploaded.Count > 0)
                        {
                            g_Evidence.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                            g_evidenceItems = new StackLayout { BackgroundColor = Color.White, Spacing = 2 };
                            DrawEvidence(d_aav2);
                            // Added straight after DrawEvidence, because g_evidenceItems is
                            // replaced when the next card is drawn.
                            g_Evidence.Children.Add(g_evidenceItems, 1, 1);
                        }
                        if (d_aav2.ManagerEvidenceRequired)
                        {
                            // Upload button: a 35-high grid with a grey 20-wide strip behind an
                            // attach icon, then the label, wrapped in a 90-wide frame whose
                            // ClassId is the assignment Id.
                            Grid g_UploadEvidence = new Grid
                            {
                                BackgroundColor = Color.Transparent,
                                Margin = 0,
                                Padding = 0,
                                IsClippedToBounds = true,
                                ColumnSpacing = 0
                            };
                            g_UploadEvidence.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35, GridUnitType.Absolute) });
                            g_UploadEvidence.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Absolute) });
                            g_UploadEvidence.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                            g_UploadEvidence.Children.Add(new BoxView { BackgroundColor = Color.FromHex("#e2e2e8") }, 0, 0);
                            g_UploadEvidence.Children.Add(new SvgCachedImage
                            {
                                Source = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.icon_attach.svg"),
                                BackgroundColor = Color.Transparent
                            }, 0, 0);

                            FontLabel fl_UploadEvidence = new FontLabel
                            {
                                Text = " Upload Evidence  ",
                                BackgroundColor = BackgroundColor = Color.FromHex("#eaeaef"),
                                TextColor = dm.Options.DarkText,
                                FontFamily = dm.Options.TextFamily,
                                FontSize = dm.Options.PrimaryTextSize,
                                VerticalTextAlignment = TextAlignment.Center

                            };
                            g_UploadEvidence.Children.Add(fl_UploadEvidence, 1, 0);


                            Frame f_BaseUploadEvidence = new Frame
                            {
                                Content = g_UploadEvidence,
                                BackgroundColor = Color.Transparent,
                                CornerRadius = 2,
                                Padding = 0,
                                Margin = 0,
                                ClassId = d_aav2.Id.ToString(),
                                IsClippedToBounds = true,
                                HasShadow = false,
                                WidthRequest = 90
                            };
                            Frame f_Evidence = new Frame
                            {
                                Content = g_Evidence,
                                BackgroundColor = Color.Transparent,
                                CornerRadius = 2,
                                Padding = 0,
                                Margin = 0,
                                ClassId = d_aav2.Id.ToString(),
                                HasShadow = false
                            };

                            TapGestureRecognizer tg_Evidence = new TapGestureRecognizer();
                            // Upload flow: the user picks a photo, video or file, which is stored
                            // as an EvidenceUpload document. The returned document Id is then
                            // linked, through a GenericLink post, to the assignment named by the
                            // tapped frame's ClassId. Only when both calls succeed is the evidence
                            // added to the model and the list redrawn. A cancelled pick does
                            // nothing, a failed document upload shows an alert, a failed link post
                            // shows nothing, and exceptions are swallowed.
                            tg_Evidence.Tapped += async (object sender, EventArgs e) =>
                            {
                                var f = (Frame)sender;
                                FileUpload fileUpload = null;
                                try
                                {
                                    fileUpload = await MediaController.GetFileUserActionAsync(dm, new string[] { "Photos", "Videos", "Files" });
                                    if (fileUpload != null)
                                    {
                                        Documents documents = new Documents
                                        {
                                            MultiUserId = dm.MultiUser.MultiUserId,
                                            FileName = fileUpload.FileName,
                                            FileExtension = fileUpload.FileExtention,
                                            ItemId = 0,
                                            DocumentType = "EvidenceUpload",
                                            CreateId = dm.MultiUser.MultiUserId
                                        };

                                        // A null result means the document was not stored; no link
                                        // is attempted in that case.
                                        IdObj docid_result = await MediaController.UploadFileDocApi(dm, fileUpload, "documents", documents);
                                        if (docid_result != null)
                                        {
                                            // The table and key Ids are fixed values sent with
                                            // every evidence link; Object_Id is the assignment and
                                            // Link_Id is the document just created.
                                            GenericLink generic_link_object = new GenericLink
                                            {
                                                Object_Id = Convert.ToInt32(f.ClassId),
                                                Object_Generic_Configuration_Table_Id = 76,
                                                Generic_Configuration_Key_Id = 454,
                                                Link_Id = docid_result.Id,
                                                Link_Generic_Configuration_Table_Id = 74,
                                                Create_Id = dm.MultiUser.MultiUserId
                                            };
                                            var (success, result) = await dm.api.CallApiAsync<IdObj>("/v1/misc/GenericLink", RequestMethod.Post, generic_link_object);
                                            if (success)
                                            {
                                                // Filename is built as documentId_name.extension, so
                                                // document 812 uploaded as report.pdf gives
                                                // 812_report.pdf; Tap_Tapped later sends this
                                                // Filename to the AzureUrl lookup when opening the
                                                // file. CreateId is the signed-in user, so Authorise
                                                // counts this entry as manager evidence whenever
                                                // that user is not the assignment's employee.
                                                EvidenceUploaded evidence = new EvidenceUploaded
                                                {
                                                    CreateId = dm.MultiUser.MultiUserId,
                                                    Description = fileUpload.FileName + "." + fileUpload.FileExtention,
                                                    Id = docid_result.Id,
                                                    Filename = docid_result.Id + "_" + fileUpload.FileName + "." + fileUpload.FileExtention,
                                                    UploadType = fileUpload.FileExtention
                                                };
                                                Assignment assignment = l_AuthsToShow.Where(w => w.Id.ToString() == f.ClassId).FirstOrDefault();
                                                // The evidence list is created on the first upload
                                                // so that Add also works for assignments that had
                                                // none.
                                                if (assignment.EvidenceUploaded == null)
                                                {
                                                    assignment.EvidenceUploaded = new List<EvidenceUploaded>();
                                                }
                                                assignment.EvidenceUploaded.Add(evidence);
                                                await global::Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Success", "Evidence has been uploaded", "OK");
                                                // The old stack, where this row shows one, is
                                                // removed (found in this row's grid, as
                                                // g_evidenceItems holds the stack drawn last);
                                                // DrawEvidence then replaces the field with a new
                                                // stack, placed in row 1.
                                                StackLayout sl_RowEvidence = g_Evidence.Children.OfType<StackLayout>().FirstOrDefault();
                                                if (sl_RowEvidence != null)
                                                {
                                                    g_Evidence.Children.Remove(sl_RowEvidence);
                                                }
                                                // d_aav2 is the assignment this card was drawn for,
                                                // the same object updated above, so the redraw
                                                // includes the entry just added.
                                                DrawEvidence(d_aav2);
                                                g_Evidence.Children.Add(g_evidenceItems, 1, 1);
                                            }
                                        }
                                        else
                                        {
                                            await global::Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Failed", "Error when uploading please try again. File might be too large", "OK");
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            };

                            if (d_aav2.ManagerEvidenceRequired)
                            {
                                f_BaseUploadEvidence.GestureRecognizers.Add(tg_Evidence);
                            }
                            // Evidence list frame goes in row 4 of the card and the upload button
                            // in row 5.
                            g_Outer.Children.Add(f_Evidence, 1, 4);
                            g_Outer.Children.Add(f_BaseUploadEvidence, 1, 5);
                        }
                        else
                        {
                            // Without a manager evidence requirement, only the existing evidence
                            // is shown and no upload button is drawn.
                            Frame f_Evidence = new Frame
                            {
                                Content = g_Evidence,
                                BackgroundColor = Color.Transparent,
                                CornerRadius = 2,
                                Padding = 0,
                                Margin = 0,
                                ClassId = d_aav2.Id.ToString(),
                                HasShadow = false
                            };
                            g_Outer.Children.Add(f_Evidence, 1, 4);
                        }
                       

                    }
                    // Comments section is built only while Hide Comments is off, and fills row 6
                    // of the card.
                    if (!b_HideComments)
                    {
                        // ClassId is the assignment Id. Its four rows hold, in order, the existing
                        // comments, the Add Note label, the entry and the Submit button.
                        Grid g_Comments = new Grid
                        {
                            BackgroundColor = Color.Transparent,
                            ClassId = d_aav2.Id.ToString()
                        };
                        g_Comments.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                        g_Comments.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                        g_Comments.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                        g_Comments.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                        if (d_aav2.Comments != null && d_aav2.Comments.Count > 0)
                        {
                            sl_comments = new StackLayout { BackgroundColor = Color.Transparent, Spacing = 2, Padding = 0 };
                            // DrawComments replaces sl_comments with its own stack, so the stack
                            // it builds is the one placed in row 0.
                            DrawComments(d_aav2);

                            g_Comments.Children.Add(sl_comments, 0, 0);
                        }
                        // Notes can be added only when AllowComments, compared in lower case, is
                        // managercomments or bothcomments. Any other value, or null, shows the
                        // existing comments read-only, and when there are none no comments section
                        // is drawn at all.
                        if (d_aav2.AllowComments != null && (d_aav2.AllowComments.ToLower() == "managercomments" || d_aav2.AllowComments.ToLower() == "bothcomments"))
                        {

                            g_Comments.Children.Add(new FontLabel
                            {
                                Text = "Add Note",
                                TextColor = dm.Options.DarkGrey,
                                FontFamily = dm.Options.TextFamilyLight,
                                FontSize = dm.Options.SmallTextSize,
                            }, 0, 1);
                            Entry e_Comment = new Entry
                            {
                                Placeholder = "Type Here...",
                                FontSize = dm.Options.SecondaryTextSize,
                            };
                            g_Comments.Children.Add(e_Comment, 0, 2);

                            Button btn = new Button
                            {
                                BackgroundColor = dm.Options.Primary,
                                Text = "Submit",
                                TextColor = dm.Options.ButtonText,
                                HorizontalOptions = LayoutOptions.EndAndExpand,
                                WidthRequest = 65,
                                HeightRequest = 25,
                                ClassId = d_aav2.Id.ToString(),
                            };
                            g_Comments.Children.Add(btn, 0, 3);
                            // Blank or whitespace-only text is ignored. The text goes through
                            // EncodeNonAsciiCharacters and then Uri.EscapeDataString into the
                            // query string, and the request is waited on with Result. Only a
                            // success that returns an Id adds the comment to the model, clears the
                            // entry and redraws this card's comments; otherwise the typed text
                            // stays in the entry.
                            btn.Clicked += async (sender, e) =>
                            {
                                if (!string.IsNullOrWhiteSpace(e_Comment.Text))
                                {
                                    try
                                    {
                                        var (success, result) = Task.Run(async () => await dm.api.CallApiAsync<IdObj>($"/v1/authorisations/CreateAuthAssignComment?AssignId={Convert.ToInt32(d_aav2.Id)}&Comment={Uri.EscapeDataString(StringExtentions.EncodeNonAsciiCharacters(e_Comment.Text))}&Archived=0", RequestMethod.Post)).Result;
                                        if (success && result != null)
                                        {
                                            if (d_aav2.Comments == null)
                                            {
                                                d_aav2.Comments = new List<AssignComment>();
                                            }
                                            // The local copy uses the new Id from the server
                                            // together with the current time and user. It shows
                                            // straight away, with edit and delete icons, because
                                            // its CreateId is the signed-in user.
                                            d_aav2.Comments.Add(new AssignComment
                                            {
                                                Archived = false,
                                                Id = result.Id,
                                                Comment = e_Comment.Text,
                                                CreateId = dm.MultiUser.MultiUserId,
                                                CreateDate = System.DateTime.Now,
                                                Firstname = dm.MultiUser.Firstname,
                                                Surname = dm.MultiUser.Surname,
                                            });
                                            e_Comment.Text = "";
                                            try
                                            {
                                                // The row's own old stack, not sl_comments (the stack
                                                // drawn last), may be missing, so failures here are
                                                // ignored before the redraw.
                                                StackLayout sl_RowComments = g_Comments.Children.OfType<StackLayout>().FirstOrDefault();
                                                sl_RowComments.Children.Clear();
                                                g_Comments.Children.Remove(sl_RowComments);
                                            }
                                            catch
                                            {

                                            }

                                            // The redraw reads the whole Comments list, including
                                            // the new entry, and its stack goes back into row 0.
                                            DrawComments(d_aav2);
                                            g_Comments.Children.Add(sl_comments, 0, 0);
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    Device.BeginInvokeOnMainThread(() =>
                                    {

                                    });
                                }
                            };

                            // Padded frame used when the add-note controls are present; the
                            // read-only frame below wraps the same grid with default padding.
                            Frame f_BaseComments = new Frame
                            {
                                Content = g_Comments,
                                BackgroundColor = dm.Options.AlternatingRowBackground2,
                                Padding = new Thickness(7, 2, 3, 10),
                                HasShadow = false
                            };
                            g_Outer.Children.Add(f_BaseComments, 1, 6);

                        }
                        else if (d_aav2.Comments != null && d_aav2.Comments.Count > 0)
                        {
                            Frame f_BaseComments = new Frame
                            {
                                Content = g_Comments,
                                BackgroundColor = dm.Options.AlternatingRowBackground2,
                                HasShadow = false
                            };
                            g_Outer.Children.Add(f_BaseComments, 1, 6);
                        }

                    }
                    // ClassId on this outer frame is what the sign-off handler matches when it
                    // removes the whole card.
                    Frame f_Base = new Frame
                    {
                        Content = g_Outer,
                        BackgroundColor = Color.White,
                        AutomationId = "Auths_StaffList_Auth",
                        BorderColor = dm.Options.LightGrey,
                        HasShadow = false,
                        ClassId = d_aav2.Id.ToString(),
                        Margin = 0,
                        Padding = new Thickness(5, 5, 10, 10)
                    };
                    sl.Children.Add(f_Base);
                }
            }
            catch (Exception) { }
            return sl;
        }

        /// <summary>
        /// Asks the user to pick a photo, video or file. When one is chosen, it passes the file and
        /// the tapped frame's ClassId to UploadFileApi, which runs without being awaited.
        /// </summary>
        async void Tg_Evidence_TappedAsync(object sender, EventArgs e)
        {
            var f = (Frame)sender;
            FileUpload fileUpload = null;
            fileUpload = await MediaController.GetFileUserActionAsync(dm, new string[] { "Photos", "Videos", "Files" });
            if (fileUpload != null)
            {
                UploadFileApi(fileUpload, f.ClassId);
            }
        }
        void Tg_Resources_Tapped(object sender, EventArgs e)
        {
            var a = (FontLabel)sender;
            string s_ClassId = a.ClassId;
            string[] ids = a.ClassId.Split(',');
            int index = Convert.ToInt32(ids[1]);
            Assignment authorisationAssignment = l_AuthsToShow.Single(s => s.Id.ToString() == ids[0]);
            r_ClickedResource = authorisationAssignment.Resources[index];
            if (authorisationAssignment.Resources[index].Filename.ToLower().StartsWith("http://", StringComparison.Ordinal) || authorisationAssignment.Resources[index].Filename.ToLower().StartsWith("https://", StringComparison.Ordinal))
            {
                OpenBookshelfItem(Convert.ToInt32(authorisationAssignment.Resources[index].Id), authorisationAssignment.Resources[index].Filename, authorisationAssignment.Resources[index].Description);
            }
            else
            {
                try
                {
                    OpenBookshelfItem(Convert.ToInt32(authorisationAssignment.Resources[index].Id), authorisationAssignment.Resources[index].Filename, authorisationAssignment.Resources[index].Description);
                }
                catch (Exception)
                {
                    DisplayAlert("Oops", "File has failed to download. Please wait and try again or contact uploader", "OK");
                }
            }
        }

        /// <summary>
        /// Maps a lower-case file type or extension to the name of an embedded icon. Callers add
        /// the resource prefix and ".svg", or compare the returned name. Matching is exact and
        /// case-sensitive, and every value not listed, null included, falls to icon_pdf. For
        /// example, "mp3" gives icon_audio and "docx" gives icon_pdf.
        /// </summary>
        string ResourceIcon(string fileType)
        {
            string img = "";
            switch (fileType)
            {
                case "bmp":
                case "jpg":
                case "png":
                case "gif":
                case "image":
                case "jpeg":
                    img = "icon_img";
                    break;

                case "wma":
                case "mp3":
                case "wav":
                case "audio":
                    img = "icon_audio";
                    break;

                case "wmv":
                case "mp4":
                    img = "icon_video";
                    break;

                case "ppt":
                case "pptx":
                    img = "icon_ppt";
                    break;
                case "url":
                    img = "icon_link";
                    break;
                default:
                    img = "icon_pdf";
                    break;
            }
            return img;
        }

        /// <summary>
        /// Opens the resource held in r_ClickedResource, which must be set first. Url is
        /// overwritten at the start with the address fetched for ResourceId, so the Url passed in
        /// does not change the result. Images open in a pushed page that shows an HTML img at full
        /// width. On Android, resources other than video go through the PDF path or the system URI
        /// handler; everything else goes to the launcher or a pushed WebView.
        /// </summary>
        void OpenBookshelfItem(int ResourceId, string Url, string Description)
        {
            Url = getResourceUrl(ResourceId.ToString());
            if (ResourceIcon(r_ClickedResource.Type) == "icon_img")
            {
                // The page is pushed before its content is set; the web view is attached once its
                // HTML source is ready.
                ContentPage contentPage_ = new ContentPage { Title = Description, BackgroundColor = dm.Options.PageBackground };
                CustomWKWebView wk = new CustomWKWebView { BackgroundColor = dm.Options.PageBackground };
                Navigation.PushAsync(contentPage_);
                var htmlSource = new HtmlWebViewSource();

                htmlSource.Html = @"<html><head><style type=""text/css""> html,body { margin:0; padding:0; background: #FFFFFF; color: #242424; font-size:13px; font-family: Verdana, Geneva, sans-serif; } </style></head><body><div style=""width:100%;text-align:center;""><img style=""width:100%;"" src=""" + HelperMethods.GetUrl(Url) + @""" /></div></body></html>";
                wk.Source = htmlSource;
                contentPage_.Content = wk;
            }
            else if (Device.RuntimePlatform == "Android" && ResourceIcon(r_ClickedResource.Type) != "icon_video")
            {
                // PDFs on Android: with an IDevice service, older API levels download through
                // IntentDocument after a storage permission check, while newer ones open in a new
                // page with non-ASCII characters encoded and spaces replaced by %20. Without the
                // service, the address goes straight to the system.
                if (Url.GetFileType() == FileType.Pdf)
                {
                    var device = DependencyService.Get<IDevice>();
                    if (device != null)
                    {
                        if (device.OldAPILevel())
                        {
                            try
                            {
                                // The permission check and IntentDocument run on the main thread.
                                // If Storage is not granted, the user is told and nothing is
                                // downloaded. IntentHandler is passed in to receive the download's
                                // end.
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    if (await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Storage) != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                                    {
                                        await DisplayAlert("Allow Access", "Go to Settings and allow access to Storage permission in order to download files", "OK");
                                        return;
                                    }
                                    else { DependencyService.Get<IDevice>().IntentDocument(ResourceId, Url, IntentHandler, r_ClickedResource.Type); } });
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            HelperMethods.OpenLinkInNewPage(StringExtentions.EncodeNonAsciiCharacters(Url).Replace(" ", "%20"));
                        }
                    }
                    else
                    {
                        Device.OpenUri(new Uri(Url));
                    }
                }
                else
                {
                    // Non-PDF files on Android other than video are handed to whatever app the
                    // system picks for the address.
                    Device.OpenUri(new Uri(Url));
                }
            }
            else
            {
                ContentPage contentPage_ = new ContentPage { Title = Description, BackgroundColor = dm.Options.PageBackground };
                // Android reaches this branch only for video types, and opens the full address
                // with the launcher on the main thread.
                if (Device.RuntimePlatform == "Android")
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Launcher.TryOpenAsync(new Uri(HelperMethods.GetUrl(Url)));
                    });
                }
                else if (r_ClickedResource.Type.ToLower().Contains("pdf"))

                {
                    var newUrl = StringExtentions.EncodeNonAsciiCharacters(Url);
                    newUrl = newUrl.Replace(" ", "%20");
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Launcher.TryOpenAsync(new Uri(newUrl));
                    });
                }
                else
                {
                    WebView wv = new WebView { BackgroundColor = dm.Options.PageBackground };
                    contentPage_.Content = wv;
                    Navigation.PushAsync(contentPage_);
                    wv.Source = HelperMethods.GetUrl(Url);
                }
            }
        }
        /// <summary>
        /// Fetches the resource record for resId with GetAzureUrl=true and returns its AzureUrl.
        /// The caller blocks on Result until the request ends, and an unsuccessful call returns an
        /// empty string.
        /// </summary>
        string getResourceUrl(string resId)
        {
            var (success, result) = Task.Run(async () => await dm.api.CallApiAsync<Bravatec.Core.Models.Sql.Tables.Resources>($"/v1/bookshelf/ResourceId?Id={resId}&GetAzureUrl=true", RequestMethod.Get)).Result;
            if (success)
            {
                return result.AzureUrl;
            }
            return "";
        }
        /// <summary>
        /// Signs off the assignment whose Id string equals s, returning true only when the server
        /// reports success. Checks run in order, and each refusal shows an alert without waiting
        /// and returns false: already signed off (AuthDate set); manager evidence required but none
        /// created by anyone other than the employee; marked Not Applicable (NA equal to 1). An Id
        /// that matches nothing returns false with no message.
        /// </summary>
        bool Authorise(string s)
        {
            Assignment currentAuthAssign = l_AuthsToShow.Where(f => f.Id.ToString() == s).FirstOrDefault();
            if(currentAuthAssign == null)
            {
                return false;
            }
            if (currentAuthAssign.AuthDate != null)
            {
                global::Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Unable to Change", "This checklist item has been fully signed off", "OK");
                return false;
            }
            bool evidenceUploaded = false;
            if (currentAuthAssign.EvidenceUploaded != null)
            {
                // Only evidence whose CreateId differs from EmployeeId counts. For example, two
                // files uploaded by the employee alone still leave evidenceUploaded false.
                evidenceUploaded = currentAuthAssign.EvidenceUploaded.Exists(w => w.CreateId != currentAuthAssign.EmployeeId);
            }
            if (currentAuthAssign.ManagerEvidenceRequired && !evidenceUploaded)
            {
                global::Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Unable to Authorise", "This checklist items requires manager evidence", "OK");
                return false;
            }
            if (currentAuthAssign.NA != null)
            {
                if (currentAuthAssign.NA.Value == 1)
                {
                    global::Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Unable to Authorise", "This checklist item has been marked as Not Applicable", "OK");
                    return false;
                }
            }

            try
            {

                // Sends the assignment Id and the signed-in user as query values in a PATCH and
                // waits with Result; only the success flag decides the outcome, not the returned
                // bool.
                var (success, result) = Task.Run(async () => await dm.api.CallApiAsync<bool>($"/v1/authorisations/ManagerSignOff?AuthorisationAssignId={Convert.ToInt32(currentAuthAssign.Id)}&ManagerMultiUserId={dm.MultiUser.MultiUserId}", RequestMethod.Patch)).Result;

                if (success)
                {
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                dm.APIFaultMessage("authorisation/ManagerSignOff");
                return false;
            }
        }
        /// <summary>
        /// Download callback for IntentDocument. When a download completes or fails, its file is
        /// added to _filesToRemoveOnAppearing, and a failed file is also deleted first without
        /// awaiting. Progress reports and null arguments are ignored.
        /// </summary>
        void IntentHandler(DownloadEventArgs downloadArgs)
        {
            if (downloadArgs != null && (downloadArgs.Complete || downloadArgs.Exception != null))
            {
                if (downloadArgs.Exception != null)
                {
                    downloadArgs.File.DeleteAsync();
                }
                _filesToRemoveOnAppearing.Add(downloadArgs.File);
            }
        }


        /// <summary>
        /// Stores fileUpload as an Appraisal document and posts a link for assignId. On success, it
        /// adds an evidence entry, with Filename set to the plain file name, to the matching
        /// assignment and shows a success alert on the main thread. The card is not redrawn here,
        /// and exceptions are caught and discarded.
        /// </summary>
        async void UploadFileApi(FileUpload fileUpload, string assignId)
        {
            try
            {


                Documents documents = new Documents
                {
                    MultiUserId = dm.MultiUser.MultiUserId,
                    FileName = fileUpload.FileName,
                    FileExtension = fileUpload.FileExtention,
                    ItemId = 0,
                    DocumentType = "Appraisal",
                    CreateId = dm.MultiUser.MultiUserId
                };

                IdObj docid_result = await MediaController.UploadFileDocApi(dm, fileUpload, "documents", documents);
                if (docid_result != null)
                {
                    GenericLink generic_link_object = new GenericLink
                    {
                        Object_Id = Convert.ToInt32(assignId),
                        Object_Generic_Configuration_Table_Id = 76,
                        Generic_Configuration_Key_Id = 454,
                        Link_Generic_Configuration_Table_Id = 74,
                        Create_Id = dm.MultiUser.MultiUserId
                    };
                    var (success, result) = await dm.api.CallApiAsync<IdObj>("/v1/misc/GenericLink", RequestMethod.Post, generic_link_object);
                    if(success)
                    {
                        GenericLink generic_link_object2 = new GenericLink
                        {
                            Object_Id = Convert.ToInt32(assignId),
                            Object_Generic_Configuration_Table_Id = 76,
                            Generic_Configuration_Key_Id = 454,
                            Link_Id = docid_result.Id,
                            Link_Generic_Configuration_Table_Id = 74,
                            Create_Id = dm.MultiUser.MultiUserId,
                            Create_Date = System.DateTime.Now,
                            Link_Additional = "EvidenceUpload",
                            Link_Description = fileUpload.FileName + "." + fileUpload.FileExtention
                        };
                        EvidenceUploaded evidence = new EvidenceUploaded
                        {
                            CreateId = dm.MultiUser.MultiUserId,
                            Description = fileUpload.FileName + "." + fileUpload.FileExtention,
                            Id = docid_result.Id,
                            Filename = fileUpload.FileName,
                            UploadType = fileUpload.FileExtention
                        };
                        // The evidence list is created on first use so an assignment without
                        // evidence can take the new entry.
                        if (l_AuthsToShow.Where(w => w.Id.ToString() == assignId).FirstOrDefault().EvidenceUploaded == null)
                        {
                            l_AuthsToShow.Where(w => w.Id.ToString() == assignId).FirstOrDefault().EvidenceUploaded = new List<EvidenceUploaded>();
                            l_AuthsToShow.Where(w => w.Id.ToString() == assignId).FirstOrDefault().EvidenceUploaded.Add(evidence);
                        }
                        else
                        {
                            l_AuthsToShow.Where(w => w.Id.ToString() == assignId).FirstOrDefault().EvidenceUploaded.Add(evidence);
                        }
                        Device.BeginInvokeOnMainThread(async () => {
                            await global::Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Success", "Evidence has been uploaded", "OK");
                        });
                    }
                }
                
            }
            catch (Exception e)
            {
                e.ToString();
            }
        }

        /// <summary>
        /// Replaces sl_comments with a new stack holding one grid per comment in d_aav2.Comments
        /// that is not archived, in list order. Each grid has a 40-wide avatar column and rows for
        /// spacing, avatar with name and date, text, and controls for the user's own comments.
        /// Comments is read without a null check, so callers call this only when the list exists.
        /// </summary>
        void DrawComments(Assignment d_aav2)
        {
            sl_comments = new StackLayout { BackgroundColor = dm.Options.AlternatingRowBackground2, Spacing = 2, Margin = 0, Padding = 0 };
            foreach (AssignComment comment in d_aav2.Comments)
            {
                if (!comment.Archived)
                {
                    Grid g_Comment = new Grid
                    {
                        BackgroundColor = Color.Transparent,
                        ColumnSpacing = 2,
                        Padding = 0,
                        Margin = 0,
                        ClassId = comment.Id.ToString()
                    };

                    g_Comment.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                    g_Comment.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                    g_Comment.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                    g_Comment.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                    g_Comment.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Absolute) });
                    g_Comment.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                    // Round badge behind the initials label below; both share column 0, row 1.
                    g_Comment.Children.Add(new BoxView
                    {
                        BackgroundColor = dm.Options.ButtonBackground,
                        CornerRadius = 14,
                        WidthRequest = 30,
                        HeightRequest = 30,
                        Margin = new Thickness(0, 2, 2, 2),
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center
                    }, 0, 1);
                    // Initials are the first letters of first name and surname; a blank part adds
                    // nothing. For example, names starting with A and L give "AL", and a lone
                    // surname gives a single letter.
                    g_Comment.Children.Add(new Label
                    {
                        Text = (String.IsNullOrWhiteSpace(comment.Firstname) ? "" : comment.Firstname[0].ToString()) + (String.IsNullOrWhiteSpace(comment.Surname) ? "" : comment.Surname[0].ToString()),
                        BackgroundColor = Color.Transparent,
                        TextColor = dm.Options.ButtonText,
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.Center,
                        LineBreakMode = LineBreakMode.TailTruncation,
                        FontSize = dm.Options.PrimaryTextSize,
                        FontFamily = dm.Options.TextFamily,
                    }, 0, 1);


                    Grid g_BasicInfo = new Grid
                    {
                        BackgroundColor = Color.Transparent
                    };
                    // Full name with a space between the parts, so a missing first name leaves a
                    // leading space.
                    g_BasicInfo.Children.Add(new Label
                    {
                        Text = (String.IsNullOrWhiteSpace(comment.Firstname) ? "" : comment.Firstname.ToString()) + " " + (String.IsNullOrWhiteSpace(comment.Surname) ? "" : comment.Surname.ToString()),
                        BackgroundColor = Color.Transparent,
                        TextColor = dm.Options.DarkerGrey,
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.Start,
                        LineBreakMode = LineBreakMode.TailTruncation,
                        FontSize = dm.Options.PrimaryTextSize,
                        FontFamily = dm.Options.TextFamily
                    }, 0, 0);
                    // Only the date part is kept, formatted with the dd/MM/yyyy pattern; the time
                    // of day is dropped.
                    DateTime commentDate = comment.CreateDate;
                    var subStringDate = commentDate.Date;
                    var displayFormat = subStringDate.ToString("dd/MM/yyyy");

                    g_BasicInfo.Children.Add(new Label
                    {
                        Text = displayFormat,
                        BackgroundColor = Color.Transparent,
                        TextColor = dm.Options.DarkerGrey,
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.End,
                        FontSize = dm.Options.PrimaryTextSize,
                        FontFamily = dm.Options.TextFamily
                    }, 1, 0);

                    g_Comment.Children.Add(g_BasicInfo, 1, 1);
                    Label lbl_Comment = new Label
                    {
                        Text = comment.Comment.ToString(),
                        BackgroundColor = Color.Transparent,
                        TextColor = dm.Options.DarkText,
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        LineBreakMode = LineBreakMode.TailTruncation,
                        FontSize = dm.Options.PrimaryTextSize,
                        FontFamily = dm.Options.TextFamily
                    };
                    g_Comment.Children.Add(lbl_Comment, 1, 2);

                    // Edit and delete controls appear only on comments that the signed-in user
                    // created.
                    if (comment.CreateId == dm.MultiUser.MultiUserId)
                    {
                        StackLayout sl_DeleteEdit = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.End };
                        CachedImageExtended editComment = new CachedImageExtended
                        {
                            Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.EditIconBlack.png"),
                            DownsampleToViewSize = true,
                            HeightRequest = 20,
                            WidthRequest = 20,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Center,
                            Aspect = Aspect.AspectFit,
                            Margin = new Thickness(0, 0, 0, 5),
                            ClassId = "edit",
                            AutomationId = "ath_EditCommentBtn"
                        };
                        sl_DeleteEdit.Children.Add(editComment);
                        // Edit hides the label and icon, puts an editor in the label's cell and
                        // adds a fifth row definition, so there are four rows before the edit and
                        // five during it. Save starts disabled and is enabled by the first text
                        // change. Cancel and Save both remove the editor, the buttons and that
                        // added row, and show the label and icon again.
                        editComment.GestureRecognizers.Add(new TapGestureRecognizer()
                        {
                            Command = new Command(async (x) =>
                            {
                                editComment.IsVisible = false;
                                lbl_Comment.IsVisible = false;
                                if (lbl_Comment != null)
                                {
                                    EditorAutoHeight e_Edit = new EditorAutoHeight { BackgroundColor = Device.RuntimePlatform == "Android" ? Color.FromHex("f9f9f9"):Color.White, PlaceholderColor = Color.Gray, TextColor = dm.Options.DarkText, FontSize = 16, Text = lbl_Comment.Text, AutomationId = "ath_EditCommentEntry" };
                                    g_Comment.Children.Add(e_Edit, 1, 2);
                                    g_Comment.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                                    Button btn_Cancel = new Button { Text = "Cancel", BackgroundColor = dm.Options.LightGrey, WidthRequest = 100, HeightRequest = 40, TextColor = Color.White, VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.End, CornerRadius = 4, Margin = new Thickness(0, 0, 105, 0), AutomationId = "ath_CancelEditCommentBtn" };
                                    Button btn_SaveChanges = new Button { Text = "Save Changes", BackgroundColor = dm.Options.LightGrey, WidthRequest = 100, HeightRequest = 40, TextColor = Color.White, VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.End, CornerRadius = 4, Margin = new Thickness(0, 0, 0, 0), IsEnabled = false, AutomationId = "ath_SaveEditCommentBtn" };
                                    e_Edit.TextChanged += (sender, e3) => {
                                        btn_SaveChanges.IsEnabled = true;
                                        btn_SaveChanges.BackgroundColor = dm.Options.Primary;
                                    };
                                    g_Comment.Children.Add(btn_Cancel, 1, 3);
                                    g_Comment.Children.Add(btn_SaveChanges, 1, 3);
                                    btn_Cancel.Clicked += (sender, e) => {
                                        g_Comment.Children.Remove(btn_Cancel);
                                        g_Comment.Children.Remove(btn_SaveChanges);
                                        g_Comment.Children.Remove(e_Edit);
                                        g_Comment.RowDefinitions.RemoveAt(3);
                                        editComment.IsVisible = true;
                                        lbl_Comment.IsVisible = true;
                                    };
                                    // The edit view is closed before the prompt, so choosing
                                    // Cancel there discards the edit. On Yes, the new text is sent
                                    // with the comment's Id and Archived=0 in a PATCH, waited on
                                    // with Result; only on success do the label and the model's
                                    // comment text change.
                                    btn_SaveChanges.Clicked += async (sender, e2) =>
                                    {
                                        g_Comment.Children.Remove(btn_Cancel);
                                        g_Comment.Children.Remove(btn_SaveChanges);
                                        g_Comment.Children.Remove(e_Edit);
                                        g_Comment.RowDefinitions.RemoveAt(3);
                                        editComment.IsVisible = true;
                                        lbl_Comment.IsVisible = true;
                                        bool save = await DisplayAlert("Save Changes?", "Are you sure?", "Yes", "Cancel");
                                        if (save == true)
                                        {
                                            var (success, result) = Task.Run(async () => await dm.api.CallApiAsync<IdObj>($"/v1/authorisations/UpdateAuthAssignComment?AssignId={Convert.ToInt32(d_aav2.Id)}&Comment={Uri.EscapeDataString(StringExtentions.EncodeNonAsciiCharacters(e_Edit.Text))}&Id={comment.Id}&Archived=0", RequestMethod.Patch)).Result;
                                            if (success)
                                            {
                                                lbl_Comment.Text = e_Edit.Text;
                                                lbl_Comment.IsVisible = true;
                                                d_aav2.Comments.Where(w => w.Id == comment.Id).FirstOrDefault().Comment = lbl_Comment.Text;
                                            }
                                        }
                                    };
                                }
                            })
                        });
                        CachedImageExtended deleteComment = new CachedImageExtended
                        {
                            Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.delete_dark.png"),
                            DownsampleToViewSize = true,
                            HeightRequest = 20,
                            WidthRequest = 20,
                            HorizontalOptions = LayoutOptions.End,
                            VerticalOptions = LayoutOptions.Center,
                            Aspect = Aspect.AspectFit,
                            Margin = new Thickness(0, 0, 0, 5),
                            ClassId = d_aav2.Id.ToString() + "," + comment.Id.ToString(),
                            AutomationId = "ath_DeleteCommentBtn"
                        };
                        if (comment.CreateId == dm.MultiUser.MultiUserId)
                        {
                            sl_DeleteEdit.Children.Add(deleteComment);
                        }

                        // The tap keeps the comments stack that was current when drawn, so a
                        // delete removes the grid from the stack it was placed in, even after
                        // sl_comments has been replaced by a later call.
                        TapGestureRecognizer del_tapped = new TapGestureRecognizer { CommandParameter = sl_comments };
                        TapGestureRecognizer del_tapped2 = new TapGestureRecognizer();
                        deleteComment.GestureRecognizers.Add(del_tapped);

                        // After confirmation, the comment is archived rather than removed, by a
                        // PATCH with Archived=1 that resends the label's text. On success, the
                        // grid leaves its stack and the model entry is marked Archived, so later
                        // redraws skip it. Failures and exceptions leave the comment shown.
                        del_tapped.Tapped += async (object sender, EventArgs e) => {
                            bool delete = await DisplayAlert("Delete comment?", "Once you delete your comment, it cannot be undone", "Delete", "Cancel");
                            if (delete == true)
                            {
                                try
                                {
                                    var (success, result) = Task.Run(async () => await dm.api.CallApiAsync<IdObj>($"/v1/authorisations/UpdateAuthAssignComment?AssignId={Convert.ToInt32(d_aav2.Id)}&Comment={Uri.EscapeDataString(StringExtentions.EncodeNonAsciiCharacters(lbl_Comment.Text))}&Id={comment.Id}&Archived=1", RequestMethod.Patch)).Result;
                                    if(success)
                                    {
                                        (del_tapped.CommandParameter as StackLayout).Children.Remove(g_Comment);
                                        d_aav2.Comments.Where(w => w.Id == comment.Id).FirstOrDefault().Archived = true;
                                    }
                                }
                                catch (Exception)
                                { }
                            }
                        };
                        g_Comment.Children.Add(sl_DeleteEdit, 1, 3);
                    }
                    sl_comments.Children.Add(g_Comment);
                }

            }
        }
        /// <summary>
        /// Fills g_evidenceItems with a heading and one row for each entry in
        /// d_aav2.EvidenceUploaded. With evidenceDelete false, a new stack is made and the caller
        /// must then place it. With true, the current stack is cleared and refilled in place, so
        /// the caller must first point g_evidenceItems at the stack already on screen. A null or
        /// empty list leaves the stack empty.
        /// </summary>
        void DrawEvidence(Assignment d_aav2, bool evidenceDelete =false)
        {
            if (!evidenceDelete)
            {
                g_evidenceItems = new StackLayout { BackgroundColor = Color.White, Spacing = 2 };
            }
            else
            {
                g_evidenceItems.Children.Clear();
            }
            if (d_aav2.EvidenceUploaded != null && d_aav2.EvidenceUploaded.Count != 0)
            {
                g_evidenceItems.Children.Add(fl_EvUp = new FontLabel
                {
                    Text = "Evidence Uploaded",
                    FontFamily = dm.Options.TextFamilyBold,
                    TextColor = dm.Options.DarkText,
                    FontSize = dm.Options.PrimaryTextSize,
                    HorizontalOptions = LayoutOptions.Start,
                    Margin = 0,
                    ClassId = "EvidenceFontLabel"

                });

                // Index follows list order, so each label's ClassId "assignmentId,index" matches
                // the entry's position. A refill renumbers the labels, so deleting index 0 of
                // three entries turns the old 1 and 2 into 0 and 1.
                int Index = 0;
                foreach (EvidenceUploaded e in d_aav2.EvidenceUploaded)
                {

                    Grid g_EvidenceUpload = new Grid();
                    g_EvidenceUpload.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });

                    g_EvidenceUpload.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    g_EvidenceUpload.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    SvgCachedImage ci_Upload = new SvgCachedImage
                    {
                        Source = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images." + ResourceIcon(e.Filename) + ".svg"),
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center,
                        Margin = new Thickness(5, 5),
                        DownsampleToViewSize = true,
                        HeightRequest = 25,
                        WidthRequest = 25
                    };
                    g_EvidenceUpload.Children.Add(ci_Upload, 0, 0);

                    FontLabel a = new FontLabel
                    {
                        Text = e.Filename != null ? e.Filename : "",
                        FontSize = dm.Options.PrimaryTextSize,
                        FontFamily = dm.Options.TextFamilyLight,
                        TextColor = dm.Options.DarkGrey,
                        ClassId = d_aav2.Id.ToString() + "," + Index.ToString(),
                        VerticalOptions = LayoutOptions.Center,
                    };
                    Index = Index + 1;
                    // CommandParameter keeps the stack this row is drawn into, so Tap_Tapped can
                    // refill that stack in place.
                    TapGestureRecognizer tap = new TapGestureRecognizer { CommandParameter = g_evidenceItems };
                    tap.Tapped += Tap_Tapped;
                    a.GestureRecognizers.Add(tap);
                    g_EvidenceUpload.Children.Add(a, 1, 0);

                    g_evidenceItems.Children.Add(g_EvidenceUpload);
                }
            }
        }
        /// <summary>
        /// Handles a tap on an evidence label. The ClassId is split into assignment Id and index,
        /// and the entry is looked up with Single. The signed-in user's own uploads offer Open and
        /// Delete; uploads by others offer Open only. Back, or dismissing the sheet, does nothing,
        /// and every exception, lookup failures included, is swallowed.
        /// </summary>
        async void Tap_Tapped(object sender, EventArgs e)
        {
            try
            {
                var a = (FontLabel)sender;
                string s_ClassId = a.ClassId;
                string[] ids = a.ClassId.Split(',');
                int index = Convert.ToInt32(ids[1]);
                Assignment assignmentV2 = l_AuthsToShow.Single(s => s.Id.ToString() == ids[0]);

                // check if the resource is your upload or from someone else
                if (assignmentV2.EvidenceUploaded[index].CreateId == dm.MultiUser.MultiUserId)
                {
                    var openOrDelete = await DisplayActionSheet("Choose an action for this evidence", "Back", null, "Open", "Delete");
                    if (openOrDelete == "Open")
                    {
                        // Sends the entry's Filename to the AzureUrl lookup for the documents
                        // container and opens the first value in the returned map; the request is
                        // waited on with Result.
                        var (success, urlMap) = Task.Run(async () => await dm.api.CallApiAsync<Dictionary<string, string>>($"/v1/news/AzureUrl?ContainerName=documents&Filename=" + assignmentV2.EvidenceUploaded[index].Filename, RequestMethod.Get)).Result;
                        OpenItem((int)assignmentV2.EvidenceUploaded[index].Id, urlMap.FirstOrDefault().Value, assignmentV2.EvidenceUploaded[index].Filename);
                    }
                    else if (openOrDelete == "Delete")
                    {
                        bool delete = await DisplayAlert("Delete Evidence?", "Once you delete your evidence, it cannot be undone", "Delete", "Cancel");
                        if (delete == true)
                        {
                            // Deactivates the document on the server. Only on success is the entry
                            // removed from the model and the list refilled, which keeps the label
                            // positions aligned with the list; a failure shows an alert and leaves
                            // both unchanged.
                            var (success, result) = await dm.api.CallApiAsync<List<IdObj>>($"/v1/misc/DeactivateDocument?DocumentId={ assignmentV2.EvidenceUploaded[index].Id}", RequestMethod.Patch);
                            if(success)
                            {
                                    // Removed by position, so index must still match the list as
                                    // drawn, which holds because every change to the list is
                                    // followed by a refill.
                                    l_AuthsToShow.Where(w => w.Id == assignmentV2.Id).FirstOrDefault().EvidenceUploaded.RemoveAt(index);

                                // The tapped label's own stack, kept on its tap, is the one refilled.
                                g_evidenceItems = (StackLayout)((TapGestureRecognizer)a.GestureRecognizers[0]).CommandParameter;
                                // Refills in place, keeping the stack's position in the card's
                                // evidence grid.
                                DrawEvidence(assignmentV2, true);
                            }
                            else
                            {
                                await DisplayAlert("Error Deleting Evidence", "There was an error deleting evidence, please try again.", "OK");
                            }

                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    // Uploads by other users can only be opened, not deleted.
                    var open = await DisplayActionSheet("Choose an action for this evidence", "Back", null, "Open");
                    if (open == "Open")
                    {
                        var (success, urlMap) = Task.Run(async () => await dm.api.CallApiAsync<Dictionary<string, string>>($"/v1/news/AzureUrl?ContainerName=documents&Filename=" + assignmentV2.EvidenceUploaded[index].Filename, RequestMethod.Get)).Result;
                        OpenItem((int)assignmentV2.EvidenceUploaded[index].Id, urlMap.FirstOrDefault().Value, assignmentV2.EvidenceUploaded[index].Filename);
                    }

                }
            }
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// Adds DocumentId to dm.l_ResourceIdsViewed once, with no duplicate on repeat views, then
        /// opens Url. The image page is used when Description is one of the strings ".png" or
        /// ".jpg". On Android, a Description not in the video list goes to the system URI handler.
        /// Everything else opens in a pushed WebView.
        /// </summary>
        void OpenItem(int DocumentId, string Url, string Description)
        {

            if (dm.l_ResourceIdsViewed.Count(c => c.ResourceId == DocumentId) == 0)
            {
                dm.l_ResourceIdsViewed.Add(new GetMultiUserResourcesViewedResult { ResourceId = DocumentId });
            }

            if ((new string[] { ".png", ".jpg" }).Contains(Description))
            {
                ContentPage contentPage = new ContentPage { Title = Description, BackgroundColor = dm.Options.PageBackground };
                CustomWKWebView wk = new CustomWKWebView { BackgroundColor = dm.Options.PageBackground };
                Navigation.PushAsync(contentPage);
                var htmlSource = new HtmlWebViewSource();

                htmlSource.Html = @"<html><head><style type=""text/css""> html,body { margin:0; padding:0; background: #FFFFFF; color: #242424; font-size:13px; font-family: Verdana, Geneva, sans-serif; } </style></head><body><div style=""width:100%;text-align:center;""><img style=""width:100%;"" src=""" + HelperMethods.GetUrl(Url) + @""" /></div></body></html>";
                wk.Source = htmlSource;
                contentPage.Content = wk;
            }
            else if (Device.RuntimePlatform == "Android" && !(new string[] { ".mov", ".wmv", ".mp4" }).Contains(Description))
            {
                Device.OpenUri(new Uri(Url));
            }
            else
            {
                // Fallback page: the WebView is attached before the push and its source set
                // afterwards, as in OpenBookshelfItem.
                ContentPage contentPage = new ContentPage { Title = Description, BackgroundColor = dm.Options.PageBackground };
                WebView wv = new WebView { BackgroundColor = dm.Options.PageBackground };
                contentPage.Content = wv;
                Navigation.PushAsync(contentPage);
                wv.Source = HelperMethods.GetUrl(Url);
            }
        }


        /// <summary>
        /// Joins chain names with " / ", putting each later link in front. For example, names A, B
        /// and C give "C / B / A", a single link gives just its name, and an empty list gives an
        /// empty string.
        /// </summary>
        string s_Breadcrumbs(List<Chain> chains)
        {
            string s = "";
            for (int i = 0; i < chains.Count; i++)
            {
                if (i == 0)
                {
                    s += chains[i].Name;
                }
                else
                {
                    s = chains[i].Name + " / " + s;
                }
            }
            return s;
        }
    }
}
