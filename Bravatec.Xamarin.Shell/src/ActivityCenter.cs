/*
 * Shows a paged feed of activity events from the API, groups them under day headers in a list, and
 * reports which events the user has viewed or acknowledged. GetActivity loads one page into
 * l_ActivityEvents, and DrawItems turns that page's slice into list rows; reaching the last row
 * asks for the next page. Rows that scroll into view queue their ids in l_MarkAsSeen, and a
 * one-second timer posts the batch once it has stopped growing for a tick. Tapping a row
 * acknowledges it, then either navigates to the page named by its JSON action or swaps the shared
 * outer frame to an in-place detail view with a Back button.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using FFImageLoading.Svg.Forms;
using Newtonsoft.Json;
using Xamarin.Forms;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using Resources = Bravatec.Core.Models.Sql.Tables.Resources;

namespace Bravatec.Xamarin.Shell
{  
    /// <summary>
    /// State is shared between threads: GetActivity appends to l_ActivityEvents inside a
    /// thread-pool task, while DrawItems reads that list on the UI thread.
    /// </summary>
    public class ActivityCenter : MenuContainerPage
    {        
        ListView lv_List;
        DataManager dm;
        /// <summary>
        /// Size of l_MarkAsSeen at the previous timer tick, used to tell whether new ids arrived
        /// during the last second.
        /// </summary>
        int i_SeenCount;
        /// <summary>
        /// Outer container of the page; later code replaces this frame's Content rather than the
        /// page's, which is how the spinner, the list and the detail view take turns.
        /// </summary>
        Frame g_Page;
        private ILoadingOverlayControl _overlayController;
        /// <summary>
        /// Resolved from DependencyService on first read and kept in the backing field; if no
        /// implementation is registered the value stays null and the lookup repeats on each read.
        /// </summary>
        public ILoadingOverlayControl OverlayController => _overlayController ?? (_overlayController =
                                                               DependencyService.Get<ILoadingOverlayControl>());
        /// <summary>
        /// Rows actually bound to the list: day headers plus one entry per event id, started afresh
        /// for the first page and appended to for later pages.
        /// </summary>
        List<ActivityListItem> l_Activity = new List<ActivityListItem>();
        /// <summary>
        /// Raw events from every page fetched so far, in server order; its count drives the paging
        /// check and its Skip/Take slices drive drawing.
        /// </summary>
        List<ActivityView> l_ActivityEvents = new List<ActivityView>();
        Color c_DarkBlue = Color.FromHex("00003f");

        /// <summary>
        /// Number of pages requested after the first, so it always equals i_Page - 1; DrawItems
        /// uses it as the slice index.
        /// </summary>
        int i_Skip = 0;
        /// <summary>
        /// Ids waiting for the MarkAsSeen call, dropped only after the API reports success.
        /// </summary>
        List<IdObj> l_MarkAsSeen = new List<IdObj>();
        /// <summary>
        /// The paging check assumes every full server page holds exactly this many events.
        /// </summary>
        int i_Take = 25;
        /// <summary>
        /// One-based page number sent in the /v1/Activity/page/{n} request.
        /// </summary>
        int i_Page = 1;
        ActivityListItem ScrollToItem = new ActivityListItem();
        public ActivityCenter(DataManager data) : base(false)
        {
            dm = data;

            Title = "Activity";
            BackgroundColor = data.Options.PageBackground;
            NavigationPage.SetHasBackButton(this, dm.Options.ShowNavbarButtons);
            NavigationPage.SetHasNavigationBar(this, dm.Options.ShowNavBarMenu);

            // Zero margin and corner radius with only vertical padding, so the frame fills the
            // page edge to edge.
            g_Page = new Frame
            {
                Margin = new Thickness(0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = 0,
                Padding = new Thickness(0, 10, 0, 5),
                BackgroundColor = Color.White

            };

            //Instantiate our listview control.
            lv_List = new ListView(ListViewCachingStrategy.RetainElement) { HasUnevenRows = true };

            lv_List.BackgroundColor = Color.Transparent;
            lv_List.SeparatorVisibility = SeparatorVisibility.None;

            //Settings for the list to make it more user friendly
            lv_List.IsPullToRefreshEnabled = true;
            AutomationProperties.SetIsInAccessibleTree(lv_List, false);
            //Set the custom template I created.
            lv_List.ItemTemplate = new DataTemplate(typeof(ListViewActivityCenter));

            //Set the reference to reload / refresh
            lv_List.ItemTapped += Lv_List_ItemTapped;
            // Drives both marking rows as seen and requesting the next page.
            lv_List.ItemAppearing += Lv_List_ItemAppearing;
            // Pull-to-refresh empties the raw events and rewinds paging to the first page, so
            // DrawItems also discards the existing rows when the new data arrives.
            lv_List.RefreshCommand = new Command(() =>
            {
                lv_List.IsRefreshing = true;

                try
                {
                    l_ActivityEvents.Clear();
                    i_Page = 1;
                    i_Skip = 0;
                    // GetActivity is not awaited; it returns once its request has started, and the
                    // rows arrive later through DrawItems.
                    GetActivity();
                }
                catch
                {
                    //this will catch if the user has navigated away before completion of call.  If call took more than 5 seconds to complete
                }

                lv_List.IsRefreshing = false;
            });

            // Spinner shown until the first DrawItems call replaces it with the list.
            g_Page.Content = new ActivityIndicator { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, Color = dm.Options.AlternativeColorTextDarkBG, Margin = 50 };

            Content = g_Page;

            // First page load, with i_Page 1 and i_Skip 0.
            GetActivity();

            // While ids are still being added the tick only records the count; once the count
            // stays the same for a whole tick and is nonzero, the batch is sent. Example: three
            // rows appear and the tick records 3; the next tick still sees 3, so MarkAsSeen is
            // called. Both paths return true, so the timer keeps repeating.
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                if (l_MarkAsSeen.Count == 0 || i_SeenCount != l_MarkAsSeen.Count)
                {
                    i_SeenCount = l_MarkAsSeen.Count;
                    return true;
                }

                //Call off to update ...
                CallMarkAsSeenProcedure();
                return true;
            });

        }

        /// <summary>
        /// Handles a row scrolling into view: queues an unseen event's id, updates the local seen
        /// flags and the shared unseen counter, and on the last row may request the next page.
        /// </summary>
        void Lv_List_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            if (e.Item is ActivityView)
            {
                ActivityView av = e.Item as ActivityView;
                // Events with an id of 0 or below are never queued or counted.
                if (!av.Seen && av.Id > 0)
                {
                    //Mark as seen

                    l_MarkAsSeen.Add(new IdObj() { Id = av.Id });


                    //Mark activity as seen
                    av.Seen = true;
                    // The stored event with the same id is flagged too, because
                    // CallMarkAsSeenProcedure reads l_ActivityEvents, not the rows, to set the
                    // activity bubble.
                    ActivityView avSource = l_ActivityEvents.Where(l => l.Id == av.Id).LastOrDefault();
                    if (avSource != null)
                        avSource.Seen = true;

                    // The shared unseen counter is decremented but never taken below zero.
                    if (dm.av_SummaryCount.Unseen_Count > 0)
                        dm.av_SummaryCount.Unseen_Count = dm.av_SummaryCount.Unseen_Count - 1;

                }

                // Paging check: i_Skip counts pages requested after the first, so after page N the
                // list holds (i_Skip + 1)*i_Take events only if every page came back full. A short
                // page means the end was reached and no further request is made.
                if (l_Activity.Last() == av)
                {
                    //Time to load more data
                    // Example: with i_Take 25, reaching the last row after the first page gives
                    // ilc_count 25, so page 2 loads only when exactly 25 events are
                    // held.
                    int ilc_count = ((i_Skip + 1) * i_Take);

                    if (l_ActivityEvents.Count == ilc_count)
                    {
                        // Both counters move together, so i_Page stays i_Skip + 1 and the page
                        // fetched next is drawn from slice i_Skip.
                        i_Skip = i_Skip + 1;
                        i_Page = i_Page + 1;
                        GetActivity();
                    }

                }
            }
        }

        /// <summary>
        /// Recomputes the activity bubble flag, then posts all queued ids in one call and blocks
        /// until the API answers.
        /// </summary>
        void CallMarkAsSeenProcedure()
        {
            // The bubble stays on while any real event (nonzero id) in the loaded pages is still
            // unseen.
            dm.b_ShowActivityBubble = l_ActivityEvents.Any(a => a.Id != 0 && a.Seen == false);

            try
            {
                (bool b, bool b_markseen) = Task.Run(async () =>
                {
                    return await dm.api.CallApiAsync<bool>("/v1/Activity/MarkAsSeen", RequestMethod.Post, l_MarkAsSeen.Select(s => s.Id).ToList());
                }).Result;

                // The queue is dropped only when the call succeeds and returns true; otherwise the
                // ids stay queued, the count stops changing, and the next timer tick sends them
                // again.
                if (b && b_markseen)
                {
                    l_MarkAsSeen = new List<IdObj>();
                    i_SeenCount = 0;

                }
            }
            catch (Exception ex)
            {
                dm.APIFaultMessage("Activity/MarkAsSeen");

            }
        }

        /// <summary>
        /// Fetches page i_Page in a thread-pool task, appends its events to l_ActivityEvents and
        /// has DrawItems draw slice i_Skip; a failed or empty response leaves everything unchanged.
        /// </summary>
        async void GetActivity()
        {
            try
            {
                await Task.Run(async () =>
                {
                    (bool b, ActivityFeed aa) = await dm.api.CallApiAsync<ActivityFeed>(String.Format("/v1/Activity/page/{0}", i_Page));

                    // Nothing is drawn unless the call succeeded with a body, so after a failed
                    // first load the spinner stays up.
                    if (b && aa != null)
                    {
                        l_ActivityEvents.AddRange(aa.l_ResActivity);

                        DrawItems(i_Skip);
                    }
                });
            }
            catch (Exception ex)
            {
                dm.APIFaultMessage("Activity/All");
            }

        }

        /// <summary>
        /// Builds rows from one page-sized slice of l_ActivityEvents on the UI thread, then binds
        /// the list to a new collection holding every row so far.
        /// </summary>
        void DrawItems(int iSkip)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Only the first page starts a new row list; later pages append to the rows
                // already built.
                if (i_Page == 1 && i_Skip == 0)
                {
                    //We are adding from the top ...
                    l_Activity = new List<ActivityListItem>();
                }

                // Puts the list back in place of the spinner or a detail view.
                g_Page.Content = lv_List;

                // The same Skip/Take window as the request is used, and events without text are
                // dropped from that slice. That way each call draws only the newest page's slice.
                foreach (ActivityView av in l_ActivityEvents.Skip(iSkip * i_Take).Take(i_Take).Where(w => w.Text != null))
                {
                    // Headers are matched by the calendar date of UTC_Create_Date, so an event
                    // from a day that already has a header, even one drawn from an earlier page,
                    // does not get a second header.
                    if (!l_Activity.Any(a => a.ShowDate && a.UTC_Create_Date.Date == av.UTC_Create_Date.Date))
                    {
                        //We are adding a day header
                        ActivityListItem aslid = new ActivityListItem
                        {
                            UTC_Create_Date = av.UTC_Create_Date,
                            ShowDate = true,
                            ShowDefault = false,
                            FontFamily = dm.Options.TextFamilyBold,
                            dataM = dm
                        };

                        // Each header after the first gets top spacing to set it apart from the
                        // previous day's rows.
                        if (l_Activity.Count > 0)
                        {
                            aslid.DayDateMargin = new Thickness(15, 20, 0, 0);
                        }

                        l_Activity.Add(aslid);
                    }
                    // An event whose id already has a row is skipped, so rows are not repeated
                    // when the same event is drawn again.
                    if (!l_Activity.Any(a => a.Id == av.Id))
                    {
                        //We are adding a message
                        ActivityListItem aslill = new ActivityListItem
                        {
                            UTC_Create_Date = av.UTC_Create_Date,
                            Detail = "<body style=\"font-family:Segoe UI,SegoeUI,Helvetica Neue,Helvetica,Arial,sans-serif;\">" + av.Detail + "</body>",
                            FontFamilyTitle = dm.Options.TextFamily,
                            TitleText = av.Text.DecodeEncodedNonAsciiCharacters().Replace("<br>", "\n"),
                            TitleTextColor = dm.Options.DarkText,
                            ShowDefault = true,
                            ShowDate = false,
                            Id = av.Id,
                            Seen = av.Seen,
                            Acknowledged = av.Acknowledged,
                            Action = av.Action,
                            DayDateMargin = new Thickness(0, 0),
                            dataM = dm,
                            fontSize = dm.Options.PrimaryTextSize
                        };

                        // A path ending in .svg, in any letter case, loads through the SVG image
                        // source; any other path loads as a normal image. Each sets its matching
                        // Show flag for the row template.
                        if (av.Path.ToLower().EndsWith(".svg"))
                        {
                            aslill.imgIcon = SvgImageSource.FromUri(new Uri(av.Path));
                            aslill.ShowDefaultSVG = true;
                        }
                        else
                        {
                            aslill.imgCachedIcon = ImageSource.FromUri(new Uri(av.Path));
                            aslill.ShowDefaultCached = true;
                        }

                        l_Activity.Add(aslill);

                        

                    }


                }
                // The list gets a new ObservableCollection on every draw rather than additions to
                // the old one.
                lv_List.ItemsSource = new ObservableCollection<ActivityListItem>(l_Activity);
            });

        }

        /// <summary>
        /// Handles a tap: acknowledges the event once through the API, then runs its JSON action if
        /// it has one, or otherwise shows the detail view.
        /// </summary>
        void Lv_List_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null; // de-select the row

            if (e.Item is ActivityView)
            {
                ActivityView av = e.Item as ActivityView;

                // The local flag is set before the call, so a later tap on the same row makes no
                // second acknowledge call, even if this one fails.
                if (!av.Acknowledged)
                {
                    av.Acknowledged = true;
                    OnPropertyChanged("Acknowledged");

                    //Call out to acknowlege
                    try
                    {
                        List<int> l_Ids = new List<int>() { av.Id };

                        // Blocks the calling thread until the acknowledge call returns; its result
                        // is discarded.
                        _ = Task.Run(async () =>
                        {
                            return await dm.api.CallApiAsync<bool>("/v1/Activity/MarkAsAcknowledged", RequestMethod.Post, l_Ids);
                        }).Result;
                    }
                    catch (Exception ex)
                    {
                        dm.APIFaultMessage("Activity/MarkAsAcknowledged");
                    }
                }

                //Decipher action
                if (!string.IsNullOrWhiteSpace(av.Action))
                {
                    // Type_Id of the parsed action picks the branch below; Id or Parent_Id names
                    // the target.
                    JSONActions l_Action = JsonConvert.DeserializeObject<JSONActions>(av.Action);

                    // The overlay is shown once before branching, and the branches below hide it
                    // themselves.
                    if (OverlayController != null)
                    {
                        if (!OverlayController.IsOverlayVisible())
                        {
                            OverlayController.ShowOverlay();
                            OverlayController.ChangeOverlayText("Please wait...");
                        }
                    }

                    switch (l_Action.Type_Id)
                    {

                        case 42:// Launch Course
                        case 86:// Launch Exam
                            //We need product used
                            if (dm.l_ProductsUsed.Count == 0)
                            {
                                // When no products are cached, the full product list is fetched
                                // synchronously and only active products are kept before
                                // launching.
                                List<ProductsUsed> l_MYProducts = Task.Run(async () =>
                                {
                                    return await dm.api.CallApiAsync<List<ProductsUsed>>("/v1/Courses/AllProducts");
                                }).Result.Item2;

                                dm.l_ProductsUsed = l_MYProducts.Where(w => w.Active).ToList();



                                // In this path the launch and the overlay hide are posted to the
                                // UI thread; the cached path runs them inline.
                                Device.BeginInvokeOnMainThread(() => {

                                    //We have products .......
                                    GoToCourse(l_Action);

                                    OverlayController.HideOverlay();
                                });                               
                            }
                            else
                            {
                                GoToCourse(l_Action);
                                OverlayController.HideOverlay();
                            }

                            break;
                        case 14:// Applications
                            // FooterFocus is emptied before the section page is pushed, as in the
                            // Appraisals and Surveys cases.
                            dm.Options.FooterFocus = "";
                            Navigation.PushAsync(new AuthsV2Main(dm));
                            OverlayController.HideOverlay();

                            break;
                        case 15:// Show Me 1 Of My ELearning Items
                            // This Bookshelf is created only to open one resource through
                            // DecipherResourceType.
                            Bookshelf bkpt = new Bookshelf(dm, 0);


                            // Resources are fetched and cached on first use; after that the cached
                            // list is searched directly.
                            if (dm.l_Resources.Count == 0)
                            {
                                try
                                {
                                    (bool b, List<Resources> l_Eres) = Task.Run(async () =>
                                    {
                                        return await dm.api.CallApiAsync<List<Resources>>("/v1/bookshelf/MultiUserResources");
                                    }).Result;

                                    if (b)
                                    {
                                        dm.l_Resources = l_Eres;


                                        // The lookup is by ResourceId equal to the action's Id; in
                                        // this fetched path a missing resource is passed over
                                        // without an alert.
                                        Resources rr = dm.l_Resources.Where(t => t.ResourceId == l_Action.Id).FirstOrDefault();
                                        if (rr != null)
                                        {
                                            Device.BeginInvokeOnMainThread(() =>
                                            {
                                                bkpt.DecipherResourceType(rr);
                                            });

                                        }
                                    }
                                    if (OverlayController != null)
                                    {
                                        OverlayController.HideOverlay();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    dm.APIFaultMessage("Bookshelf/MultiUserResources");
                                    if (OverlayController != null)
                                    {
                                        OverlayController.HideOverlay();
                                    }
                                }

                            }
                            else
                            {
                                try
                                {
                                    Resources rr = dm.l_Resources.Where(t => t.ResourceId == l_Action.Id).FirstOrDefault();
                                    if (rr != null)
                                    {
                                        bkpt.DecipherResourceType(rr);

                                    }
                                    else
                                    {
                                        // Only the cached path tells the user that the resource is
                                        // missing.
                                        DisplayAlert("Not found", "This resource is inactive or unavailable", "OK");
                                    }

                                    OverlayController.HideOverlay();
                                }
                                catch { }
                            }


                            break;
                        case 19:// Show Me 1 of My News Posts
                            try
                            {
                                (bool b, NewsWithReadFlag n) = Task.Run(async () =>
                                {
                                    // The news item is requested by the action's Id together with
                                    // the current MultiUserId.
                                    return await dm.api.CallApiAsync<NewsWithReadFlag>(string.Format("/v1/News/Id?id={0}&MultiUserId={1}", l_Action.Id, dm.MultiUser.MultiUserId));
                                }).Result;

                                if (b && n != null)
                                {
                                    HelperMethods.OpenNewsItem(dm, n);
                                }
                                else
                                {
                                    DisplayAlert("No match", "Could not find matching news item", "OK");
                                }
                            }
                            catch (Exception ex)
                            {
                                dm.APIFaultMessage("News/Id");
                            }

                            OverlayController.HideOverlay();
                            break;
                        case 31:// Show Me 1 of my Appraisals
                            try //gathering appraisal information
                            {
                                (bool b, AppraisalAssignData aad) = Task.Run(async () =>
                                {
                                    return await dm.api.CallApiAsync<AppraisalAssignData>("/v1/appraisals/assign");
                                }).Result;

                                if (b)
                                {
                                    // All assignments are fetched, and the last one whose
                                    // AppraisalAssignId matches the action's Id is opened for that
                                    // assignment's employee.
                                    AppraisalAssignView aav = aad.l_Assigns.Where(l => l.AppraisalAssignId == l_Action.Id).LastOrDefault();

                                    if (aav != null)
                                    {
                                        //Open life assign direct
                                        Navigation.PushAsync(new AppraisalsContent(dm, aav.EmployeeMultiUserId, "Employee", aav));

                                    }
                                }

                            }
                            catch (Exception ex)
                            {
                                dm.APIFaultMessage("Appraisals/Assign");
                            }
                            OverlayController.HideOverlay();
                            break;
                        case 44:// My Awards
                        case 76://Show me 1 of my awards
                                //Need to launch Awards manager with award set reveal
                            Navigation.PushAsync(new AuthsV2Main(dm, l_Action.Id));

                            break;
                        case 54:// Appraisals
                            dm.Options.FooterFocus = "";
                            Navigation.PushAsync(new AppraisalsPage(dm));

                            OverlayController.HideOverlay();
                            break;
                        case 75:// My Surveys
                            dm.Options.FooterFocus = "";
                            Navigation.PushAsync(new Surveys(dm, false));
                            OverlayController.HideOverlay();
                            break;
                        case 80://Magic Link Direct to survey (This was based on SurveyAssignId)
                            string s_Query = "";
                            // Builds a repeated query parameter in which only the first entry has
                            // no leading ampersand, giving
                            // ExcludeTypeIds=21&ExcludeTypeIds=22&ExcludeTypeIds=27.
                            int[] l_Exclude = new int[] { 21, 22, 27 };
                            for (int i = 0; i < l_Exclude.Length; i = i + 1)
                            {
                                if (i == 0)
                                {
                                    s_Query = s_Query + string.Format("ExcludeTypeIds={0}", l_Exclude[i]);
                                }
                                else
                                {
                                    s_Query = s_Query + string.Format("&ExcludeTypeIds={0}", l_Exclude[i]);
                                }
                            }

                            try
                            {
                                (bool b, List<Generic_Survey> l_Surveys) = Task.Run(() =>
                                {
                                    return dm.api.CallApiAsync<List<Generic_Survey>>("/v1/survey/AssignsExcludeDisplayType?" + s_Query);
                                }).Result;

                                if (b)
                                {
                                    // The last survey assignment whose SurveyAssignId matches the
                                    // action's Id is used.
                                    Generic_Survey g_Survey = l_Surveys.Where(l => l.SurveyAssignId == l_Action.Id).LastOrDefault();

                                    if (g_Survey != null)
                                    {
                                        //Open up the individual survey you would need to go straight to the page
                                        if ((g_Survey.Status == "Complete" || (g_Survey.Status == "Submitted" && g_Survey.Display_Type != (int)Statics.SurveyDisplayType.Ask_A_Question)))
                                        {
                                            // Completed surveys, and submitted ones that are not
                                            // Ask_A_Question, open the summary; the return leaves
                                            // the handler, so the shared HideOverlay below is not
                                            // reached.
                                            Navigation.PushAsync(new SurveySummary(dm, g_Survey));
                                            OverlayController.HideOverlay();
                                            return;
                                        }

                                        // Any other status opens SurveyInfo, which is given a new
                                        // Surveys page as its parent.
                                        Surveys s = new Surveys(dm, false);
                                        Navigation.PushAsync(new SurveyInfo(dm, s, g_Survey));

                                    }
                                }

                            }
                            catch (Exception ex)
                            {
                                dm.APIFaultMessage("Survey/AssignsExcludeDisplayType");
                            }
                            OverlayController.HideOverlay();
                            break;
                        case 90:// Show Me 1 of my ELearning Items
                            Navigation.PushAsync(new Bookshelf(dm, l_Action.Id));

                            OverlayController.HideOverlay();
                            break;
                        case 244:
                            // This action uses Parent_Id as its target, not Id.
                            Navigation.PushAsync(new DiscoverActivity(dm, l_Action.Parent_Id));
                            OverlayController.HideOverlay();

                            break;
                        // Action types not listed above fall back to the same detail view as rows
                        // without an action.
                        default:
                            OverlayController.HideOverlay();


                            ShowDetailFrame(av);

                            break;

                    }

                }
                else
                {
                    //Default
                    ShowDetailFrame(av);

                }

            }
        }

        /// <summary>
        /// Shows an event's detail inside g_Page instead of pushing a page: a grid with an HTML
        /// view above a fixed 45-unit row that holds the Back button.
        /// </summary>
        void ShowDetailFrame(ActivityView av)
        {
            Grid g = new Grid();
            g.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            g.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(45, GridUnitType.Absolute) });

            
            
            // The HTML view asks for three quarters of the main page's height, and Detail passes
            // through ConvertUnicode first.
            g.Children.Add(new HtmlView
            {
                TextColor = Color.Black,
                FontFamily = dm.Options.TextFamily,
                FontSize = 18,
                BackgroundColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                HeightRequest = Application.Current.MainPage.Height * 0.75,
                Margin = new Thickness(20, 5),
                VerticalOptions = LayoutOptions.Start,
                Text = av.Detail.ConvertUnicode()
            }); ;

            Button b = new Button
            {
                CornerRadius = 5,
                Margin = new Thickness(20, 2, 20, 0),
                TextColor = dm.Options.ButtonText,
                BackgroundColor = dm.Options.Primary,
                BorderColor = Color.Transparent,
                BorderWidth = 0,
                FontFamily = dm.Options.TextFamily,
                FontSize = 15,
                HeightRequest = 40,
                Text = "Back"
            };
            g.Children.Add(b, 0, 1);

            // Back puts the same list control back in g_Page, so nothing is fetched again.
            b.Clicked += new EventHandler((sender2, e2) =>
            {
                g_Page.Content = lv_List;
            });


            Frame f = new Frame()
            {
                Margin = 10,
                Padding = 5,
                CornerRadius = 5,
                BackgroundColor = Color.White,
                BorderColor = Color.LightGray,
                HasShadow = false,
                Content = g
            };

            g_Page.Content = f;
        }


        /// <summary>
        /// Launches a course or exam: type 42 passes the action's Id as the first argument, with a
        /// flag set when the matching product has a SCORM launch URL; any other type passes the Id
        /// as the second argument with the flag false.
        /// </summary>
        void GoToCourse(JSONActions l)
        {

            Courses cs = new Courses(dm);

            ProductsUsed pu = null;

            if (l.Type_Id == 42)
            {

                // Products are read from dm.l_ProductsUsed, so that list has to be filled first,
                // which the 42/86 branch does before calling here.
                pu = dm.l_ProductsUsed.Where(f => f.ProductId == l.Id).FirstOrDefault();

                cs.CheckConnectionBeforeLaunch(l.Id, 0, "", pu != null && !string.IsNullOrWhiteSpace(pu.ScormLaunchUrl));
            }
            else
            {
                //We found that compiled list and need to enter product based checks                                
                pu = dm.l_ProductsUsed.Where(f => f.CustomCourseId == l.Id).FirstOrDefault();

                cs.CheckConnectionBeforeLaunch(0, l.Id, "", false);
            }
        }

    }
   
}
