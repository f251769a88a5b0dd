/*
 * Builds a drill-down list of the organisation hierarchy on the stats area, starting from the
 * logged-in multi-user and fetching each person's direct reports from the stats API when asked. A
 * back bar and a trail of earlier (id, name) pairs let the user climb back up, ending at a root
 * view that lists only the logged-in user. Choosing a person loads the parent Stats page's
 * individual, training-record and descendant-stats subpages for that id and switches to one of
 * them. Back taps and name taps are ignored while the loading indicator is visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;

namespace Bravatec.Xamarin.Shell
{
    public class StatsHierarchy : MenuContainerPage
    {
        /// <summary>
        /// Supplies the options (colours, fonts, background), the logged-in multi-user, the API
        /// client and the activity logging used throughout.
        /// </summary>
        DataManager DataManager;

        /// <summary>
        /// Owning Stats page; its subpages are loaded and switched to when a person is chosen here.
        /// </summary>
        Stats s_ParentPage;

        /// <summary>
        /// Back bar above the list: hidden at the root view, shown once a level below the root is
        /// displayed, with its label naming the person whose reports are listed.
        /// </summary>
        Grid g_Back;
        Label lbl_BackName;


        /// <summary>
        /// Holds one row grid per person at the current level and is cleared before each redraw.
        /// </summary>
        StackLayout sl_Users;
        
        /// <summary>
        /// Id whose direct descendants are listed; 0 marks the root view drawn by DrawRoot.
        /// </summary>
        int i_CurrentMultiUserId = 0;

        /// <summary>
        /// Stack of levels to return to, as (id, back label text). For example, starting at user 7
        /// pushes (0, null); tapping child 12 pushes (7, "Jane Smith"); Back pops (7, …) and
        /// refetches 7; Back again pops (0, …) and draws the root.
        /// </summary>
        List<KeyValuePair<int, string>> l_Trail = new List<KeyValuePair<int, string>>();

        /// <summary>
        /// Overlays the list cell, and its IsVisible doubles as the busy flag checked by GoBack and
        /// the name tap handler.
        /// </summary>
        ActivityIndicator ai_Loading;

        /// <summary>
        /// Builds the layout, then opens either the logged-in user's direct reports or the root
        /// view.
        /// </summary>
        public StatsHierarchy(DataManager dataManager, Stats ParentPage) : base(false)
        {
            DataManager = dataManager;
            s_ParentPage = ParentPage;

            BackgroundColor = DataManager.Options.PageBackground;
            Padding = 0;
            if (DataManager.Options.ShowNavBarMenu)
            {
                // With the nav-bar menu shown, the system back button is hidden so that menu takes
                // its place.
                NavigationPage.SetHasBackButton(this, false);
            }

            Grid ParentGrid = new Grid()
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                Padding = 0,
                BackgroundColor = DataManager.Options.PageBackground,
            };

            // Row 0 holds the nav buttons, row 1 the back bar, and row 2 the scrolling list with
            // the spinner in the same cell.
            ParentGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            ParentGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            ParentGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
             
            if(DataManager.MultiUser != null)
            {
                // Added without a row index, so it lands in row 0 as the grid's first child, which
                // is what ScrollNavButtonIntoView and the label updates look for.
                ParentGrid.Children.Add(new StatsNavButtons(DataManager, s_ParentPage, StatsPage.Employees));
            }

            g_Back = new Grid()
            {
                IsVisible = false,
                BackgroundColor = Color.White,
                ColumnSpacing = 3,
                HeightRequest = 50,
                Padding = new Thickness(5, 0),
                RowSpacing = 0,
                Margin = new Thickness(0, 0, 0, 10),
                AutomationId = "sts_hierarchy_back",
            };
            g_Back.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });
            g_Back.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

            // The next-arrow image turned 180 degrees serves as the back arrow, in column 0.
            g_Back.Children.Add(new Image()
            {
                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.HierarchyNext.png"),
                Rotation = 180,
                Aspect = Aspect.AspectFit,
                HeightRequest = 25,
                WidthRequest = 25,
                VerticalOptions = LayoutOptions.Center
            });

            lbl_BackName = new Label()
            {
                Margin = new Thickness(10, 0, 0, 0),
                TextColor = DataManager.Options.DarkText,
                FontFamily = dataManager.Options.TextFamily,
                FontSize = 15,
                VerticalOptions = LayoutOptions.Center
            };
            g_Back.Children.Add(lbl_BackName, 1, 0);

            g_Back.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // Dims and fades back over 250 ms as tap feedback; the fade isn't awaited, so
                    // GoBack runs at once.
                    g_Back.Opacity = 0.5;
                    g_Back.FadeTo(1, 250);
                    DataManager.RecordActivity(34, "Stats - Hierarchy - Back Up A Level");
                    GoBack();
                }),
            });

            ParentGrid.Children.Add(g_Back,0,1);

            sl_Users = new StackLayout() { Orientation = StackOrientation.Vertical, Spacing = 1, Padding = new Thickness(0, 1) };
            ScrollView sv_Users = new ScrollView()
            {
                BackgroundColor = DataManager.Options.PageBackground,
                Content = sl_Users,
                Padding = 0
            };

            ParentGrid.Children.Add(sv_Users, 0, 2);

            ai_Loading = new ActivityIndicator()
            {
                Color = DataManager.Options.ActivityIndicatorColor,
                IsVisible = true,
                IsRunning = true,
                WidthRequest = 30,
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            // Shares the scroll view's cell, so the spinner draws over the list while loading.
            ParentGrid.Children.Add(ai_Loading, 0, 2);

            // With a background image, the layout is layered over it in a one-cell grid, and the
            // opaque backgrounds are made transparent so the image shows through.
            if (dataManager.Options.PageBackgroundImageSource != null)
            {
                Grid sts_BackGroundGrid = new Grid();
                Image bgImage = new Image
                {
                    Source = dataManager.Options.PageBackgroundImageSource,
                    Aspect = Aspect.AspectFill
                };
                sv_Users.BackgroundColor = Color.Transparent;
                ParentGrid.BackgroundColor = Color.Transparent;
                sts_BackGroundGrid.Children.Add(bgImage);
                sts_BackGroundGrid.Children.Add(ParentGrid);
                Content = sts_BackGroundGrid;
            }
            else
            {
                Content = ParentGrid;
            }
                

            // Comparing the nullable with true treats null as false. Starting through
            // GetDescendants pushes (0, label text) as the first trail entry, so backing out of
            // this first level reaches DrawRoot.
            if(this.DataManager.MultiUser.HasDescendants != null && this.DataManager.MultiUser.HasDescendants == true)
            {
                GetDescendants(this.DataManager.MultiUser.MultiUserId, this.DataManager.MultiUser.Firstname + ' ' + this.DataManager.MultiUser.Surname);
            }
            else
            {
                DrawRoot();
            }

        }

        /// <summary>
        /// The type check runs the scroll only when the content grid's first child is the nav
        /// button strip.
        /// </summary>
        internal void ScrollNavButtonIntoView(double deviceWidth) {
            if (((Grid)Content).Children[0] is StatsNavButtons)
            {
                ((StatsNavButtons)((Grid)Content).Children[0]).DelayedScrollIntoView(deviceWidth);
            }
        }
        /// <summary>
        /// Resets to the root view: current id 0, back bar hidden, spinner stopped, and a single
        /// row for the logged-in user faded in from transparent over 250 ms.
        /// </summary>
        private void DrawRoot()
        {
            i_CurrentMultiUserId = 0;
            sl_Users.Children.Clear();
            g_Back.IsVisible = false;

            ai_Loading.IsVisible = false;
            ai_Loading.IsRunning = false;

            sl_Users.Opacity = 0;
            AddUserToStack(this.DataManager.MultiUser.MultiUserId, this.DataManager.MultiUser.Firstname + ' ' + this.DataManager.MultiUser.Surname, this.DataManager.MultiUser.Position, this.DataManager.MultiUser.HasDescendants, this.DataManager.MultiUser.HasDescendants == true);
            sl_Users.FadeTo(1, 250);
        }

        /// <summary>
        /// Pushes the level being left onto the trail unless called from GoBack, then shows the
        /// back bar naming Name and requests the direct descendants of MultiUserId. A result with
        /// Item1 false passes null on, which only stops the spinner and leaves the list empty; an
        /// exception shows the API fault message instead.
        /// </summary>
        async void GetDescendants(int MultiUserId, string Name, bool GoingBack = false)
        {
            if (!GoingBack)
                l_Trail.Add(new KeyValuePair<int, string>(i_CurrentMultiUserId, lbl_BackName.Text));

            i_CurrentMultiUserId = MultiUserId;
            sl_Users.Children.Clear();

            g_Back.ClassId = MultiUserId.ToString();
            lbl_BackName.Text = Name.Trim();
            g_Back.IsVisible = true;
            ai_Loading.IsVisible = true;
            ai_Loading.IsRunning = true;
            try
            {
                // The query reads the field set just above, so it carries the same id as
                // MultiUserId.
                var res = await DataManager.api.CallApiAsync<List<Base_MultiUsersHierarchyInfoLiteExtended>>(
                    path: $"/v1/Stats/DirectDescendants?CurrentMultiUserId={this.i_CurrentMultiUserId}",
                    requestMethod: RequestMethod.GET
                );

                if (res.Item1)
                    GetDirectDescendantsCompleted(res.Item2);
                else
                    GetDirectDescendantsCompleted(null);
            }
            catch
            {
                DataManager.APIFaultMessage("Stats/DirectDescendants");
            }
        }


        /// <summary>
        /// Pops the last trail entry; id 0 means the previous level was the root, and any other id
        /// is refetched with GoingBack true so it isn't pushed a second time.
        /// </summary>
        private void GoBack()
        {
            if (!ai_Loading.IsVisible)
            {
                int i_MultiUserId = l_Trail.Last().Key;
                string s_Name = l_Trail.Last().Value;
                l_Trail.RemoveAt(l_Trail.Count - 1);
                if (i_MultiUserId == 0)
                {
                    DrawRoot();
                    return;
                }
                GetDescendants(i_MultiUserId, s_Name, true);
            }
        }


        /// <summary>
        /// Runs after the awaited API call, so every view change is marshalled onto the main
        /// thread. The spinner is stopped before the null check so a failed fetch still clears the
        /// busy state.
        /// </summary>
        private void GetDirectDescendantsCompleted(List<Base_MultiUsersHierarchyInfoLiteExtended> l)
        {

            try
            {
                Device.BeginInvokeOnMainThread(() =>
                 {
                     if (ai_Loading != null)
                     {
                         ai_Loading.IsVisible = false;
                         ai_Loading.IsRunning = false;
                     }

                     if (l == null || sl_Users == null)
                         return;

                     // True when any returned person has HasChildren equal to 1.
                     bool b_IncludeDescStatsColumn = l.Count(c => c.HasChildren == 1) > 0;

                     sl_Users.Opacity = 0;
                     // Rows appear sorted by surname, and null items are skipped.
                     foreach (var item in l.OrderBy(o => o.Surname))
                     {
                         if (item != null)
                             AddUserToStack(item.MultiUserId, item.Firstname + ' ' + item.Surname, item.Position, item.HasChildren == 1, b_IncludeDescStatsColumn);
                     }

                     sl_Users.FadeTo(1, 250);
                 });
            }
            catch (Exception e)
            {
                DataManager.GenericFaultHandling(e);
            }
        }

        /// <summary>
        /// Builds one white 50-unit row with the name in the star column and the action icons in
        /// the auto column. Every row gets the individual-record icon; only rows with
        /// HasDescendants true also get the descendant-stats and next-level icons, and null counts
        /// as false.
        /// </summary>
        private void AddUserToStack(int MultiUserId, string Name, string Position, bool? HasDescendants, bool IncludeDescStatsColumn)
        {

            Grid gr = new Grid()
            {
                Padding = new Thickness(10, 0.0),
                Margin = new Thickness(0.0, 0.0),
                RowSpacing = 0,
                ColumnSpacing = 10,
                HeightRequest = 50,
                BackgroundColor = Color.White
            };

            gr.RowDefinitions.Add(new RowDefinition());

            gr.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gr.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.0, GridUnitType.Auto) });

            double widthImages = 25;
            Label uiLabel = new Label()
            {
                Text = Name.Trim(),
                TextColor = DataManager.Options.DarkText,
                FontFamily = DataManager.Options.TextFamily,
                FontSize = 15,
                VerticalOptions = LayoutOptions.Center
            };
            gr.Children.Add(uiLabel);

            // ClassId packs id and name as "id-name", e.g. "42-Jane Smith"; the handlers split at
            // the first '-' to get 42 and "Jane Smith".
            BoxView bv_HitArea = new BoxView()
            {
                ClassId = MultiUserId.ToString() + '-' + Name,
                BackgroundColor = DataManager.Options.Transparent,
                AutomationId = "sts_hierarchy_PressUser"
            };

            // Tapping the name drills down when the person has descendants and otherwise opens
            // their individual stats.
            bv_HitArea.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(x =>
                {
                    if (!ai_Loading.IsVisible)
                    {
                        if (HasDescendants != null && (bool)HasDescendants)
                        {
                            int i_MultiUserId = Int32.Parse(bv_HitArea.ClassId.Substring(0, bv_HitArea.ClassId.IndexOf("-", StringComparison.Ordinal)));
                            string s_Name = bv_HitArea.ClassId.Substring(bv_HitArea.ClassId.IndexOf("-", StringComparison.Ordinal) + 1);
                            DataManager.RecordActivity(34, "Stats - Hierarchy - Selected MultiUserId:" + i_MultiUserId.ToString());
                            GetDescendants(i_MultiUserId, s_Name);
                        }
                        else
                        {
                            int i_ParentMultiUserId = Int32.Parse(bv_HitArea.ClassId.Substring(0, bv_HitArea.ClassId.IndexOf("-", StringComparison.Ordinal)));
                            GoToEmployeesStats(i_ParentMultiUserId, Name, Position);
                        }
                    }
                }),

            });
            // Spans column 0, row 0, over the name label, so the whole name area takes the tap.
            gr.Children.Add(bv_HitArea, 0, 1, 0, 1);

            StackLayout sl_ImageHolder = new StackLayout() { HorizontalOptions = LayoutOptions.EndAndExpand, Orientation = StackOrientation.Horizontal };
            gr.Children.Add(sl_ImageHolder, 1, 0);

            Image img_IndividualRec = new Image()
            {
                ClassId = MultiUserId.ToString(),
                WidthRequest = widthImages,
                HeightRequest = widthImages,
                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.HierarchyStats.png"),
                Aspect = Aspect.AspectFit,
                AutomationId = "sts_hierarchy_IndividualRecord"
            };
            img_IndividualRec.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(x =>
                {
                    img_IndividualRec.Opacity = 0.5;
                    img_IndividualRec.FadeTo(1, 250);

                    // Here ClassId holds only the id, so it parses directly.
                    int i_ParentMultiUserId = Int32.Parse(img_IndividualRec.ClassId);

                    GoToEmployeesStats(i_ParentMultiUserId, Name, Position);
                }),
            });
            sl_ImageHolder.Children.Add(img_IndividualRec);


            if (HasDescendants != null && (bool)HasDescendants)
            {

                Image img_DescStats = new Image()
                {
                    ClassId = MultiUserId.ToString(),
                    WidthRequest = widthImages,
                    HeightRequest = widthImages,
                    Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.HierarchyLevel.png"),
                    Aspect = Aspect.AspectFit,
                    AutomationId = "sts_hierarchy_DescendantStats"
                };
                img_DescStats.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Command(x =>
                    {
                        img_DescStats.Opacity = 0.5;
                        img_DescStats.FadeTo(1, 250);
                        int i_ParentMultiUserId = Int32.Parse(img_DescStats.ClassId);

                        // Reassigns the captured Name parameter, so later taps on this row's
                        // handlers that read Name also see "MY STATS".
                        if (i_ParentMultiUserId == this.DataManager.MultiUser.MultiUserId) { Name = "MY STATS"; }

                       // Loads the descendant-stats, individual and training-record subpages for
                       // this person, then shows the descendant-stats page.
                       s_ParentPage.p_DescStatsV2.LoadDescLoggedInUserStats(i_ParentMultiUserId);
                       s_ParentPage.p_DescStatsV2.ChangeMyStatsLabel(Name);
                       s_ParentPage.p_DescStatsV2.CallDescendantsSummary(i_ParentMultiUserId);

                        // MultiUserId equals i_ParentMultiUserId, since the ClassId was built from
                        // it.
                        s_ParentPage.p_IndStats.LoadStats(0, MultiUserId, Name, Position);
                        s_ParentPage.p_IndStats.ChangeMyStatsLabel(Name);

                        s_ParentPage.p_TrainRec.LoadTrainingRecord(i_ParentMultiUserId, Name, Position);
                        s_ParentPage.p_TrainRec.ChangeMyStatsLabel(Name);

                        DataManager.RecordActivity(34, "Stats - Hierarchy - Descendant Stats Button for MultiUserId:" + i_ParentMultiUserId.ToString());

                        s_ParentPage.SwitchPage(StatsPage.DescStats);

                        if (((Grid)Content).Children[0] is StatsNavButtons)
                        {
                            ((StatsNavButtons)((Grid)Content).Children[0]).ChangeMyStatsLabel(Name);
                        }
                    }),
                });
                sl_ImageHolder.Children.Add(img_DescStats);


                Image img_NextStats = new Image()
                {
                    ClassId = MultiUserId.ToString() + '-' + Name,
                    WidthRequest = widthImages,
                    HeightRequest = widthImages,
                    Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.HierarchyNext.png"),
                    Aspect = Aspect.AspectFit,
                    AutomationId = "sts_hierarchy_Next"
                };
                // Drills one level down, the same as tapping the name of a person who has
                // descendants.
                img_NextStats.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Command(x =>
                    {
                        img_NextStats.Opacity = 0.5;
                        img_NextStats.FadeTo(1, 250);
                        int i_ParentMultiUserId = Int32.Parse(img_NextStats.ClassId.Substring(0, img_NextStats.ClassId.IndexOf("-", StringComparison.Ordinal)));
                        string s_Name = img_NextStats.ClassId.Substring(img_NextStats.ClassId.IndexOf("-", StringComparison.Ordinal) + 1);
                        DataManager.RecordActivity(34, "Stats - Hierarchy - Descendant Stats Button for MultiUserId:" + i_ParentMultiUserId.ToString());
                        GetDescendants(i_ParentMultiUserId, s_Name);
                    }),
                });
                sl_ImageHolder.Children.Add(img_NextStats);
            }


            sl_Users.Children.Add(gr);

        }

        /// <summary>
        /// Clears the failed-courses filter, and relabels as "MY STATS" when the id is the
        /// logged-in user's. It then loads all three subpages with the same id, logs the activity,
        /// switches to MyStats and updates the nav strip label when that strip is the content's
        /// first child.
        /// </summary>
        private void GoToEmployeesStats(int i_MultiUserId, string Name, string Position)
        {
            s_ParentPage.p_DescStatsV2.FailedCoursesFilter = false;
            if (i_MultiUserId == this.DataManager.MultiUser.MultiUserId) { Name = "MY STATS"; }

            s_ParentPage.p_IndStats.LoadStats(0, i_MultiUserId, Name, Position);
            s_ParentPage.p_IndStats.ChangeMyStatsLabel(Name);

            s_ParentPage.p_TrainRec.LoadTrainingRecord(i_MultiUserId, Name, Position);
            s_ParentPage.p_TrainRec.ChangeMyStatsLabel(Name);

            s_ParentPage.p_DescStatsV2.ChangeMyStatsLabel(Name);
            s_ParentPage.p_DescStatsV2.LoadDescLoggedInUserStats(i_MultiUserId);
            s_ParentPage.p_DescStatsV2.CallDescendantsSummary(i_MultiUserId);

            DataManager.RecordActivity(34, "Stats - Hierarchy - Training Record Button for MultiUserId:" + i_MultiUserId.ToString());
            s_ParentPage.SwitchPage(StatsPage.MyStats); 
            if (((Grid)Content).Children[0] is StatsNavButtons)
            {
                ((StatsNavButtons)((Grid)Content).Children[0]).ChangeMyStatsLabel(Name);
            }
        }

    }
}
