/*
 * Shows a leaderboard page in which a picker switches between a company-wide ranking of users, a
 * ranking of sites, and, when the user's site is known, a ranking limited to that site's users.
 * The constructor builds the layout and starts loading user totals. The picker handler then sends
 * each choice to a loader (CallUserPoints or CallSitePoints). Each loader fetches its list once,
 * merges duplicate rows by Parent_Id, sums their points, assigns tie-aware ranks and hands off to
 * a ReFormat method. That method swaps the header layout and row template, binds the list and
 * hides the loading spinner. The fetched lists stay cached in fields, so later switches only
 * re-rank and rebind.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;

namespace Bravatec.Xamarin.Shell
{    
    public class PointLeaders : MenuContainerPage
    {
        private DataManager dataManager;
        private Options Options;
        /// <summary>
        /// Its ItemTemplate and ItemsSource are replaced on every switch between the user and site
        /// views.
        /// </summary>
        private ListView lv_Leaderboard = new ListView();
        private PointsHub PointData;
        private ActivityIndicator ai_Loading;
        /// <summary>
        /// Merged and ranked user totals. It is cached after the first successful fetch, and
        /// CallUserPoints fetches only while it is empty.
        /// </summary>
        List<PointsTotal> l_UserPoints = new List<PointsTotal>();
        /// <summary>
        /// The signed-in user's entry in l_UserPoints, or null when the user has no entry there.
        /// </summary>
        PointsTotal pt_PersonalRank = new PointsTotal();
        Label lbl_PersonalRank, lbl_PersonalName, lbl_SiteName;
        PickerExtended p_Leaderboard_Selection;
        /// <summary>
        /// Merged and ranked site totals, cached the same way as l_UserPoints.
        /// </summary>
        List<PointsTotal> l_SitePoints = new List<PointsTotal>();
        Label lbl_HeaderName, lbl_HeaderSite, lbl_HeaderPts;
        Grid g_header;
        /// <summary>
        /// Records the kind of row currently shown: 0 means each row's Parent_Id is a user id, and
        /// 1 means it is a site id. Lv_Leaderboard_ItemTapped reads it when building the profile to
        /// open.
        /// </summary>
        int leaderboardindex;

        public PointLeaders(DataManager dm, Options options, PointsHub pointdata) : base(false)
        {
            BackgroundColor = Color.White;
            dataManager = dm;
            Options = options;
            PointData = pointdata;

            this.ai_Loading = new ActivityIndicator
            {
                IsVisible = true,
                IsRunning = true,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Color = dm.Options.ActivityIndicatorColor
            };

            this.Title = "Leaderboard";

            var AllGrid = new Grid();
            // Rows from top to bottom: picker bar (60), column headers (25), the list (fills the
            // remaining space) and the signed-in user's own bar (65).
            AllGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60, GridUnitType.Absolute) });
            AllGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25, GridUnitType.Absolute) });
            AllGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            AllGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(65, GridUnitType.Absolute) });

            var searchGrid = new Grid { Padding = 10 };
            searchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            searchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(32, GridUnitType.Absolute) });

            p_Leaderboard_Selection = new PickerExtended()
            {
                Title = "Leaderboards",
                BackgroundColor = Color.FromHex("EDEDED"),
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 54,
                PlaceholderTextColor = Color.DarkGray,
                FontSize = 15
            };

            p_Leaderboard_Selection.Items.Add("Global Leaderboard");
            p_Leaderboard_Selection.Items.Add("Site Leaderboard");
            // The index is set before SelectedIndexChanged is subscribed further down, so this
            // initial selection does not run the handler. The constructor loads the global list
            // directly at its end instead.
            p_Leaderboard_Selection.SelectedIndex = 0;

            // The own-site option can only be labelled once the site list is known. If no sites
            // are cached, they are fetched first and the option is added when they arrive.
            if (dataManager.l_Sites.Count == 0)
            {
                CallSites();
            }
            else
            {
                AddSiteOption();
            }

            p_Leaderboard_Selection.SelectedItem = p_Leaderboard_Selection.Items[0];
            p_Leaderboard_Selection.SelectedIndexChanged += P_Leaderboard_Selection_SelectedIndexChanged;

            searchGrid.Children.Add(p_Leaderboard_Selection);
            AllGrid.Children.Add(searchGrid);

            var tg_NoticeTap = new TapGestureRecognizer();
            var InfoImage = new CachedImageExtended
            {
                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.InfoIcon.png"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 30,
                WidthRequest = 30,
                DownsampleToViewSize = true
            };

            searchGrid.Children.Add(InfoImage, 1, 0);
            InfoImage.GestureRecognizers.Add(tg_NoticeTap);
            tg_NoticeTap.Tapped += (sender, e) =>
            {
                DisplayAlert("Notice", "The Leaderboard is an accumulative tally from when you started receieving Miles. This may differ to your Current Miles tally as this value takes into account any redeemed prizes.", "OK");
            };

            g_header = new Grid { Padding = new Thickness(10,0,10,0) };
            g_header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(35, GridUnitType.Absolute) });
            g_header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Absolute) });
            g_header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            g_header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            g_header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Absolute) });

            // Header columns are 35 and 30 wide, then two equal star columns, then 50. "Name"
            // spans columns 1–2 because Add(view, left, right, top, bottom) treats right as
            // exclusive.
            g_header.Children.Add( new Label { Text = "Rank", FontSize = 13, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Start, TextColor = Color.Black});
            lbl_HeaderName = new Label { Text = "Name", FontSize = 13, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.Black};
            g_header.Children.Add(lbl_HeaderName, 1, 3, 0, 1);
            lbl_HeaderSite = new Label() { Text = "Site Name", FontSize = 13, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.Black };
            g_header.Children.Add(lbl_HeaderSite, 3, 0);
            lbl_HeaderPts = new Label { Text = "Miles", FontSize = 13, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.End, TextColor = Color.Black };
            g_header.Children.Add(lbl_HeaderPts, 4, 0);

            AllGrid.Children.Add(g_header, 0, 1);

            lv_Leaderboard.SeparatorVisibility = SeparatorVisibility.None;
            lv_Leaderboard.RowHeight = 50;
            lv_Leaderboard.ItemTemplate = new DataTemplate(typeof(PointLeadersView));
            lv_Leaderboard.ItemTapped += Lv_Leaderboard_ItemTapped;
            AllGrid.Children.Add(lv_Leaderboard, 0, 2);
            
            var personalgrid = new Grid { BackgroundColor = Color.Yellow , Padding = new Thickness(10, 0, 10, 0) };
            personalgrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60, GridUnitType.Absolute) });
            personalgrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            personalgrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            personalgrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100, GridUnitType.Absolute) });

            lbl_PersonalRank = new Label { FontSize = 17, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Start, FontAttributes = FontAttributes.Bold, TextColor = Color.Black };
            lbl_PersonalName = new Label { FontSize = 15, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Start, FontAttributes = FontAttributes.Bold, TextColor = Color.Black };
            lbl_SiteName = new Label { FontSize = 12, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.Black };

            var PointsHolder = new StackLayout { VerticalOptions = LayoutOptions.Center,HorizontalOptions = LayoutOptions.EndAndExpand, Spacing = 0, Orientation = StackOrientation.Horizontal };
            // Reads the static PointsHub.i_TotalPoints once, at construction. The width grows when
            // the text is longer than three characters: 1250 gives "1250", length 4, so the width
            // is 55, while 999 gives width 45.
            var PersonalPoints = new Label { WidthRequest = PointsHub.i_TotalPoints.ToString().Length > 3 ? 55 : 45, VerticalTextAlignment = TextAlignment.Center, Text = PointsHub.i_TotalPoints.ToString(), FontAttributes = FontAttributes.Bold, FontSize = Device.RuntimePlatform == Device.Android ? 15 : 17, TextColor = Color.Black, HorizontalTextAlignment = TextAlignment.Start, Margin = 0 };
            var PersonalPointText = new Label { VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, Text = "Current\nMiles", FontSize = Device.RuntimePlatform == Device.Android ? 11 : 12, TextColor = Color.Black };
            PointsHolder.Children.Add(PersonalPoints);
            PointsHolder.Children.Add(PersonalPointText);

            personalgrid.Children.Add(lbl_PersonalRank, 0, 0);
            personalgrid.Children.Add(lbl_PersonalName, 1, 3, 0, 1);
            personalgrid.Children.Add(PointsHolder, 3, 0);
            AllGrid.Children.Add(personalgrid, 0, 3);

            // The spinner goes into the same cell as the list and is added after it, so it draws
            // on top until a ReFormat method hides it.
            AllGrid.Children.Add(ai_Loading, 0, 2);
            this.Content = AllGrid;
            CallUserPoints();
        }
        
        public class Points : PointLeadersView
        {
            public string GlobalRank { get; set; }
            public string UserName { get; set; }
            public string UserSite { get; set; }
            public string UserPoints { get; set; }
            public ImageSource ProfilePic { get; set; }
        }

        /// <summary>
        /// Runs the fetch on a worker thread and blocks there on .Result. On success it stores the
        /// sites in the shared dataManager.l_Sites and adds the own-site option on the UI thread.
        /// On failure nothing changes, and the picker keeps only its two fixed items.
        /// </summary>
        private async void CallSites()
        {
            await Task.Run(async() =>
            {
                var dataManagerResult = Task.Run(async () => await dataManager.api.CallApiAsync<List<Site_View>>("/v1/misc/Sites", RequestMethod.GET)).Result;

                if (dataManagerResult.Item1)
                {
                    var fj = dataManagerResult.Item2;
                    dataManager.l_Sites = fj;

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        AddSiteOption();
                    });
                }
            });
        }

        private void AddSiteOption()
        {
            // Finds the site whose SiteId matches the signed-in user's SiteId. If the user has no
            // SiteId, or no cached site matches, sv is null and no third option is added.
            var sv = dataManager.l_Sites.FirstOrDefault(f => dataManager.MultiUser.SiteId.HasValue && f.SiteId == dataManager.MultiUser.SiteId.Value);

            if (sv != null)
            {
                // Items are changed on the main thread because this method is reached both from
                // the constructor and from CallSites' worker thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    var sitestring = "Leaderboard at " + sv.SiteName;
                    p_Leaderboard_Selection.Items.Add(sitestring);
                });
            }
        }

        /// <summary>
        /// On the first call, it fetches company points, merges and ranks them, fills the user's
        /// own bar and binds the global list. Later calls reuse the cached list: they re-rank it,
        /// optionally over only the user's site members, and rebind.
        /// </summary>
        private async void CallUserPoints(bool OwnSiteOnly = false)
        {
            // An empty list means nothing has been loaded yet. A successful but empty API result
            // keeps it empty, so the next call fetches again.
            if (l_UserPoints.Count == 0)
            {
                await Task.Run(async () =>
                {
                    var dataManagerResult = Task.Run(async () => await dataManager.api.CallApiAsync<List<PointsTotal>>("/v1/points/CompanyPoints", RequestMethod.GET)).Result;

                    if (dataManagerResult.Item1)
                    {
                        l_UserPoints = dataManagerResult.Item2;

                        // Keeps the full response, because the grouping below keeps only the first
                        // row of each Parent_Id.
                        var templist = l_UserPoints.ToList();
                        l_UserPoints = l_UserPoints.GroupBy(g => g.Parent_Id).Select(s => s.First()).ToList();

                        foreach (PointsTotal pt_Add in l_UserPoints)
                        {
                            // Sums every row with the same Parent_Id into the kept row. For
                            // example, rows (7, 30) and (7, 20) become one row for 7 with 50.
                            var temppointlist = templist.Where(w => w.Parent_Id == pt_Add.Parent_Id).Select(s => s.Total_Points).ToList();
                            pt_Add.Total_Points = temppointlist.Sum();
                        }

                        l_UserPoints = l_UserPoints.OrderByDescending(o => o.Total_Points).ToList();

                        // Competition ranking: i is the position in the sorted list, n is a
                        // negative offset that grows for each tie, and p is the previous total.
                        // Totals 50, 40, 40, 30 give ranks 1, 2, 2, 4.
                        var i = 0;
                        var n = 0;
                        var p = 0;

                        foreach (var points in l_UserPoints)
                        {
                            i++;

                            if (points.Total_Points == p)
                            {
                                n--;
                            }
                            else
                            {
                                n = 0;
                            }

                            points.RankOrder = (i + n).ToString();
                            p = points.Total_Points;

                            if (points.Site_Name == null)
                            {
                                points.Site_Name = "Head Office";
                            }

                            Device.BeginInvokeOnMainThread(() =>
                            {
                                // Rows without a profile picture fall back to an embedded
                                // placeholder image resource.
                                points.ProfilePic = !string.IsNullOrWhiteSpace(points.ProfilePic) ? points.ProfilePic : "Bravatec.Xamarin.Shell.Images.PersonPlaceholder.png";
                            });
                        }

                        // Here Parent_Id is a user id, so the signed-in user's row is found by
                        // MultiUserId.
                        pt_PersonalRank = l_UserPoints.FirstOrDefault(f => f.Parent_Id == this.dataManager.MultiUser.MultiUserId);

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // Shows the rank followed by the suffix from
                            // HelperMethods.ReturnAbbreviation, or "--" when the user has no row.
                            // In that case the name comes from MultiUser instead.
                            lbl_PersonalRank.Text = pt_PersonalRank != null ? pt_PersonalRank?.RankOrder.ToString() + HelperMethods.ReturnAbbreviation(pt_PersonalRank?.RankOrder) : "--";
                            lbl_PersonalName.Text = pt_PersonalRank != null ? pt_PersonalRank?.Firstname + " " + pt_PersonalRank?.Surname : this.dataManager.MultiUser.Firstname + " " + this.dataManager.MultiUser.Surname;
                            lbl_SiteName.Text = pt_PersonalRank?.Site_Name;

                            ReFormatUserLeaderBoard(false);
                        });
                    }
                });
            }
            else
            {
                var i = 0;
                var n = 0;
                var p = 0;

                // ToList copies the list but not the PointsTotal objects. Ranks are therefore
                // written onto the cached rows, which is why they are recomputed on every switch
                // between the global and own-site views.
                var ranklist = l_UserPoints.ToList();

                if (OwnSiteOnly)
                {
                    // Restricts ranking to members of the user's site, taken from the static
                    // PointsHub.l_SiteUsers. With totals 50, 40, 30, where only the 40 and 30 rows
                    // belong to the site, the ranks become 1 and 2.
                    var l_SiteMuids = PointsHub.l_SiteUsers.Select(s => s.MultiUserId).ToList();
                    ranklist = ranklist.Where(w => l_SiteMuids.Contains(w.Parent_Id)).ToList();
                }

                foreach (var points in ranklist)
                {
                    i++;

                    if (points.Total_Points == p)
                    {
                        n--;
                    }
                    else
                    {
                        n = 0;
                    }

                    points.RankOrder = (i + n).ToString();
                    p = points.Total_Points;
                }

                ReFormatUserLeaderBoard(OwnSiteOnly);
            }
        }

        /// <summary>
        /// Puts the header back into the user-row layout and switches the template back to
        /// PointLeadersView, undoing ReFormatSiteLeaderBoard. It then binds either all cached users
        /// or only site members, and hides the spinner.
        /// </summary>
        private void ReFormatUserLeaderBoard(bool OwnSiteOnly = false)
        {
            g_header.Children.Add(lbl_HeaderName, 1, 3, 0, 1);
            g_header.Children.Add(lbl_HeaderSite, 3, 0);
            g_header.Children.Add(lbl_HeaderPts, 4, 0);
            lv_Leaderboard.ItemTemplate = new DataTemplate(typeof(PointLeadersView));

            if (OwnSiteOnly)
            {
                var l_SiteMuids = PointsHub.l_SiteUsers.Select(s => s.MultiUserId).ToList();
                // Applies the same site-member filter used for ranking, so the displayed rows
                // match the ranks just assigned to them.
                lv_Leaderboard.ItemsSource = new ObservableCollection<PointsTotal>(l_UserPoints).Where(w => l_SiteMuids.Contains(w.Parent_Id)).ToList();
            }
            else
            {
                lv_Leaderboard.ItemsSource = new ObservableCollection<PointsTotal>(l_UserPoints).ToList();
            }

            this.ai_Loading.IsVisible = false;
            this.ai_Loading.IsRunning = false;
        }

        /// <summary>
        /// Loads site totals once, merging and ranking them the same way as user totals. Every
        /// later call just rebinds the cached list.
        /// </summary>
        private async void CallSitePoints()
        {
            if (l_SitePoints.Count == 0)
            {
                // Awaited directly, with no worker thread. The display update after it is still
                // marshalled through ReFormatSiteLeaderBoard.
                var dataManagerResult = await dataManager.api.CallApiAsync<List<PointsTotal>>("/v1/points/SitePoints", RequestMethod.GET);

                if (dataManagerResult.Item1)
                {
                    l_SitePoints = dataManagerResult.Item2;

                    var templist = l_SitePoints.ToList();
                    l_SitePoints = l_SitePoints.GroupBy(g => g.Parent_Id).Select(s => s.First()).ToList();
                    

                    foreach (PointsTotal pt_Add in l_SitePoints)
                    {
                        var temppointlist = templist.Where(w => w.Parent_Id == pt_Add.Parent_Id).Select(s => s.Total_Points).ToList();
                        pt_Add.Total_Points = temppointlist.Sum();
                    }
                    l_SitePoints = l_SitePoints.OrderByDescending(o => o.Total_Points).ToList();

                    var i = 0;
                    var n = 0;
                    var p = 0;

                    foreach (var pt in l_SitePoints)
                    {
                        // In this list Parent_Id is a site id. Names are resolved once, on the
                        // first successful load, from whatever dataManager.l_Sites holds at that
                        // time.
                        var storedsite = dataManager.l_Sites.FirstOrDefault(f => f.SiteId != null && f.SiteId == pt.Parent_Id);

                        if(storedsite != null)
                        {
                            pt.Site_Name = storedsite.SiteName;
                        }
                        else
                        {
                            pt.Site_Name = "Site Unavailable";
                        }

                        i++;

                        if (pt.Total_Points == p)
                        {
                            n--;
                        }
                        else
                        {
                            n = 0;
                        }

                        pt.RankOrder = (i + n).ToString();
                        p = pt.Total_Points;
                    }

                    ReFormatSiteLeaderBoard();
                }
                else
                {
                    // On failure the spinner is hidden and the list keeps its previous contents.
                    // l_SitePoints stays empty, so the next selection retries the fetch.
                    this.ai_Loading.IsVisible = false;
                    this.ai_Loading.IsRunning = false;
                }
            }
            else
            {
                ReFormatSiteLeaderBoard();
            }
        }

        /// <summary>
        /// Rearranges the header for site rows by dropping the name column and widening the site
        /// column. It also switches the template to PointLeadersSiteView and binds the cached site
        /// totals.
        /// </summary>
        private void ReFormatSiteLeaderBoard()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                g_header.Children.Remove(lbl_HeaderName);
                g_header.Children.Add(lbl_HeaderSite, 2, 5, 0, 1);
                g_header.Children.Add(lbl_HeaderPts, 5, 0);

                lv_Leaderboard.ItemTemplate = new DataTemplate(typeof(PointLeadersSiteView));
                lv_Leaderboard.ItemsSource = new ObservableCollection<PointsTotal>(l_SitePoints).ToList();

                this.ai_Loading.IsVisible = false;
                this.ai_Loading.IsRunning = false;
            });
        }

        void P_Leaderboard_Selection_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Reads the item text rather than the index. The third option's text contains the site
            // name, so only the two fixed labels are matched by case, and that option reaches
            // default.
            var value = p_Leaderboard_Selection.Items[p_Leaderboard_Selection.SelectedIndex];

            this.ai_Loading.IsVisible = true;
            this.ai_Loading.IsRunning = true;

            switch (value)
            {
                case "Global Leaderboard":
                    leaderboardindex = 0;
                    CallUserPoints();
                    break;
                case "Site Leaderboard":
                    leaderboardindex = 1;
                    CallSitePoints();
                    break;
                default:
                    leaderboardindex = 0;
                    // The own-site view shows user rows, so the index is 0, and the cached global
                    // list is re-ranked over site members only.
                    CallUserPoints(true);
                    break;
            }
        }

        /// <summary>
        /// Opens a profile for the tapped row. The row's Parent_Id is passed as a user id or a site
        /// id depending on leaderboardindex.
        /// </summary>
        private void Lv_Leaderboard_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var lb = e.Item as PointsTotal;

            if (lb != null)
            {
                var user = new MultiUserSummary() { Firstname = lb.Firstname, Surname = lb.Surname, SiteName = lb.Site_Name, MultiId = this.dataManager.MultiUser.MultiId };

                if (leaderboardindex == 0)
                {
                    user.MultiUserId = lb.Parent_Id;
                }
                else
                {
                    user.SiteId = lb.Parent_Id;
                }

                this.Navigation.PushAsync(new PointProfile(dataManager, this.dataManager.Options, this, user));
            }

            // Clears the selection after 250 ms so the same row can be tapped again. Returning
            // false stops Device.StartTimer from repeating.
            Device.StartTimer(TimeSpan.FromMilliseconds(250), () =>
            {
                ((ListView)sender).SelectedItem = null;
                return false;
            });
        }
    }
}
