/*
 * Shows a paged, newest-first list of point activity for the users at the current member's site.
 * The constructor builds a header row and a list view, then sets the title. The title comes from
 * the cached sites, or from GetSite when that cache is empty. When the member has a site id, the
 * constructor also starts GetEveryonePointsTotal. That method fetches and filters the site's
 * users, then hands them to CallSpecificLeaguePointsWithMuIds, which posts their ids to fetch
 * activity records and appends them to l_AllPoints. DrawActivityList turns one page of l_AllPoints
 * into rows in l_Everyones, and Lv_PointActivity_ItemAppearing requests the next page whenever the
 * last row scrolls into view.
 */
using Bravatec.Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using NotifyChangedProperty = Bravatec.Core.NotifyChangedProperty;

namespace Bravatec.Xamarin.Shell
{
    public class PointActivity : Bravatec.Xamarin.Forms.Menu.MenuContainerPage
    {
        #region Class Objects

        private DataManager dataManager;
        private Options Options;
        private PointsHub PointData;
        private ActivityIndicator ai_Loader;
        private ILoadingOverlayControl _overlayController;
        /// <summary>
        /// Resolved through DependencyService on first access and cached. If the lookup returns
        /// null, the next access tries again, so every caller null-checks it.
        /// </summary>
        public ILoadingOverlayControl OverlayController => _overlayController ?? (_overlayController = DependencyService.Get<ILoadingOverlayControl>());

        #endregion

        #region Local Objects

        ListView lv_PointActivity = new ListView();
        /// <summary>
        /// Rows shown by the list. Each page drawn is appended here, so it grows as the user
        /// scrolls.
        /// </summary>
        ObservableCollection<Points> l_Everyones = new ObservableCollection<Points>();
        List<GenericLeaguePointTable> l_Points = new List<GenericLeaguePointTable>();
        /// <summary>
        /// Counts the pages requested after the first one. The skip for the next page is i_Refresh
        /// * i_Take.
        /// </summary>
        Int32 i_Refresh = 0;
        int i_Take = 30;
        /// <summary>
        /// Filtered site users. DrawActivityList uses it to look up display names, and the progress
        /// percentage uses its count.
        /// </summary>
        List<MultiUser> l_AllNames = new List<MultiUser>();
        /// <summary>
        /// Copy of l_AllNames whose ids are posted to the activity call. Records without a user id
        /// are also assigned its first id.
        /// </summary>
        List<MultiUser> l_AllNamesToRemove = new List<MultiUser>();
        /// <summary>
        /// Every activity record fetched. It is re-sorted by Create_Date each time a page is drawn.
        /// </summary>
        List<SiteActivity> l_AllPoints = new List<SiteActivity>();

        #endregion

        #region Constructor

        public PointActivity(DataManager dm, Options options, PointsHub pointdata)
            : base(false)
        {
            // Data manager object for Api calls
            dataManager = dm;

            // Activity Indicator
            ai_Loader = new ActivityIndicator()
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                IsRunning = true,
                IsVisible = true,
                Color = dm.Options.ActivityIndicatorColor
            };

            // Local Options
            this.Options = options;

            // Point Data
            PointData = pointdata;

            // Page Title
            Site_View site = null;
            // With an empty site cache, GetSite sets the title later on the main thread. Until
            // then the title stays unset.
            if (dataManager.MultiUser.SiteId.HasValue)
            {
                if (dm.l_Sites.Count > 0)
                {
                    // If no cached site matches the id, the title is plain "Activity".
                    site = dm.l_Sites.FirstOrDefault(f => f.SiteId == dataManager.MultiUser.SiteId);
                    Title = "Activity" + (site != null ? " at " + site.SiteName : "");
                }
                else
                {
                    GetSite();
                }
            }
            else
            {
                Title = "Activity";
            }

            // GRID
            var grid_Master = new Grid
            {
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(25, GridUnitType.Absolute ) }, // col Headers
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star)} // List View
                }
            };

            Grid grid_HeaderRow = new Grid()
            {
                Margin = 0,
                HeightRequest = 25,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength( 10, GridUnitType.Absolute) },
                    new ColumnDefinition { Width = new GridLength( 1, GridUnitType.Star)},
                    new ColumnDefinition { Width = new GridLength( 1, GridUnitType.Auto)},
                    new ColumnDefinition { Width = new GridLength( 45, GridUnitType.Absolute) }
                }
            };

            // Column 0 is a fixed 10-unit gutter, so the labels sit in columns 1 to 3, over Name,
            // Miles and Date.
            grid_HeaderRow.Children.Add(new Label { VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, Text = "Name", FontSize = 12 }, 1, 0);
            grid_HeaderRow.Children.Add(new Label { VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, Text = "Miles", FontSize = 12 }, 2, 0);
            grid_HeaderRow.Children.Add(new Label { VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, Text = "Date", FontSize = 12 }, 3, 0);
            // The divider starts at column 0 and ends before column 4, so it spans the whole
            // header. It is bottom-aligned, which makes it a 1-unit line under the labels.
            grid_HeaderRow.Children.Add(new BoxView { HeightRequest = 1, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.End, BackgroundColor = Color.FromRgb(201, 201, 201) }, 0, 4, 0, 1);

            lv_PointActivity.ItemTemplate = new DataTemplate(typeof(Pages.PointActivityView));
            // Only the binding context is set here. ItemsSource is assigned in DrawActivityList
            // after the data arrives.
            lv_PointActivity.BindingContext = l_Everyones;
            lv_PointActivity.SeparatorVisibility = SeparatorVisibility.None;
            lv_PointActivity.RowHeight = 60;
            lv_PointActivity.ItemSelected += (sender, e) =>
            {
                Points user = e.SelectedItem as Points; // gets you the model you created
                if (user != null)
                {
                    // The profile is opened for the tapped row's user, with MultiId taken from the
                    // signed-in member.
                    MultiUserSummary mu = new MultiUserSummary() { MultiUserId = user.MuId, MultiId = dataManager.MultiUser.MultiId };
                    Navigation.PushAsync(new PointProfile(dm, dm.Options, this, mu));
                }

                // Clears the selection after 250 ms so the same row can be tapped again. Returning
                // false makes the timer run only once.
                Device.StartTimer(TimeSpan.FromMilliseconds(250), () =>
                {
                    ((ListView)sender).SelectedItem = null;
                    return false;
                });
            };

            lv_PointActivity.ItemAppearing += Lv_PointActivity_ItemAppearing;

            grid_Master.Children.Add(grid_HeaderRow);
            grid_Master.Children.Add(lv_PointActivity, 0, 1);
            // The loader shares row 1 with the list and covers it until DrawActivityList hides it.
            grid_Master.Children.Add(ai_Loader, 0, 1);

            if (dataManager.MultiUser.SiteId.HasValue)
                GetEveryonePointsTotal();
            else
                DisplayAlert("Warning", "No Site Activity to display", "OK");

            Content = grid_Master;
        }

        #endregion

        #region Local Methods

        /// <summary>
        /// Fetches the sites linked to the member and titles the page with the first site's name.
        /// The API work runs on a pool thread, so the title is set through BeginInvokeOnMainThread.
        /// </summary>
        private async void GetSite()
        {
            await Task.Run(async () =>
            {
                // Get the sites belonging to this user
                bool b_Result;
                List<Site_View> l_Result;
                (b_Result, l_Result) = Task.Run(async () =>
                    {
                        // CallApiAsync returns a success flag and the decoded data, which are
                        // deconstructed into the two locals.
                        return await dataManager.api.CallApiAsync<List<Site_View>>($"/v1/misc/Sites?MultiUserId={dataManager.MultiUser.MultiUserId}");
                    }).Result;

                if (b_Result)
                {
                    // If the call fails or returns no named site, the title is left as it was.
                    if (l_Result.Count > 0 && l_Result[0].SiteName != null)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            if (l_Result[0].SiteName != null)
                            {
                                Title = "Activity at " + l_Result[0].SiteName;
                            }
                            else
                            {
                                Title = "Activity";
                            }
                        });
                    }
                }
            });
        }

        private async void GetEveryonePointsTotal()
        {
            // Stop user from page further
            if (OverlayController != null && !OverlayController.IsOverlayVisible())
            {
                OverlayController.ShowOverlay();
                OverlayController.ChangeOverlayText("Retrieving Activity Data. Please wait...");
            }

            await Task.Run(async () =>
            {
                // Get all the users belonging to this multiu
                bool b_Result;
                List<MultiUser> l_Result;
                (b_Result, l_Result) = Task.Run(async () =>
                    {
                        return await dataManager.api.CallApiAsync<List<MultiUser>>($"/v1/misc/Users?DescendantsBased=false&Site={dataManager.MultiUser.SiteId}");
                    }).Result;

                if (b_Result)
                {
                    l_AllNames = l_Result;
                    // Drops users whose first name is "Virtual" or whose PositionId is 346. Users
                    // with no PositionId are kept.
                    l_AllNames = l_AllNames.Where(w => w.Firstname != "Virtual" && (!w.PositionId.HasValue || w.PositionId.Value != 346)).ToList();
                    l_AllNamesToRemove = l_AllNames.ToList();
                }

                // Call api to get list of all object points
                CallSpecificLeaguePointsWithMuIds(l_AllNamesToRemove);
            });
        }

        private void CallSpecificLeaguePointsWithMuIds(List<MultiUser> l_Names)
        {
            // The integer division runs before the value is stored as a double. Called from
            // GetEveryonePointsTotal, both lists hold the same count, e.g. 12 and 12. That gives
            // 1200 / 12 = 100, then 100 - 100 = 0, so the text reads "0%". With no names, the
            // ratio is 0 and the text reads "100%".
            double d_PercentageComplete = l_AllNames.Count > 0 ? ((l_AllNamesToRemove.Count * 100) / l_AllNames.Count) : 0;
            d_PercentageComplete = 100 - d_PercentageComplete;
            Device.BeginInvokeOnMainThread(() =>
            {
                if (OverlayController != null && OverlayController.IsOverlayVisible())
                {
                    OverlayController.ChangeOverlayText("Retrieving Activity Data. " + d_PercentageComplete.ToString() + "%");
                }
            });

            // Call Api
            try
            {
                bool b_Result;
                List<SiteActivity> l_Result;
                (b_Result, l_Result) = Task.Run(async () =>
                {
                    // Posts the list of MultiUserId values as the request body and expects
                    // activity records back.
                    return await dataManager.api.CallApiAsync<List<SiteActivity>>("/v1/points/SiteActivity", Forms.RequestMethod.POST, l_Names.Select(s => s.MultiUserId).ToList());
                }).Result;

                if (b_Result)
                {
                    // populate with mus ids where the answer names none
                    foreach (var point in l_Result.Where(p => p.MultiUserId == 0))
                        point.MultiUserId = l_AllNamesToRemove[0].MultiUserId;

                    l_AllPoints.AddRange(l_Result);
                    // Every path ends in DrawActivityList(0), so the overlay and loader are hidden
                    // whether or not the call succeeded.
                    DrawActivityList(0);
                }
                else
                    DrawActivityList(0);
            }
            catch
            {
                DrawActivityList(0);
            }
        }

        /// <summary>
        /// Sorts all fetched records newest first and takes i_Take of them starting at i_Skip. It
        /// builds a row for each and appends it to l_Everyones. It then hides the overlay and
        /// loader on the main thread.
        /// </summary>
        private void DrawActivityList(int i_Skip)
        {
            if (l_AllPoints.Count > 0)
            {
                // Get Users information
                foreach (var point in l_AllPoints.OrderByDescending(o => o.Create_Date).Skip(i_Skip).Take(i_Take))
                {
                    string profileName = "";
                    int iuserid = 0;
                    // A record with no matching user gets an empty name and MuId 0.
                    MultiUser user = l_AllNames.FirstOrDefault(f => f.MultiUserId == point.MultiUserId);
                    if (user != null)
                    {
                        profileName = user.Firstname + " " + user.Surname;
                        iuserid = user.MultiUserId;
                    }

                    // Get date
                    var dateString = point.Create_Date.ToString("ddd");
                    dateString += " " + point.Create_Date.ToString("dd");
                    dateString += "\n" + point.Create_Date.ToString("MMM");

                    // get action
                    string data = "Other";
                    // Notes take precedence over Parent_Information. If both are null the action
                    // reads "Other".
                    if (point.Notes != null)
                    {
                        data = point.Notes;
                        if (data.Contains(";"))
                        {
                            int end = 0;
                            // The text before the first ';' is parsed as an integer and removed
                            // only when it is positive. For example, "12;Ran 5km" becomes "Ran
                            // 5km", while "0;x" or "abc;x" stays whole because TryParse yields 0.
                            int.TryParse(data.Substring(0, data.IndexOf(";")), out end);
                            if (end > 0)
                            {
                                data = data.Substring(data.IndexOf(";") + 1);
                            }
                        }
                    }
                    else if (point.Parent_Information != null)
                    {
                        data = point.Parent_Information;
                        if (data.Contains(";"))
                        {
                            int end = 0;
                            int.TryParse(data.Substring(0, data.IndexOf(";")), out end);
                            if (end > 0)
                            {
                                data = data.Substring(data.IndexOf(";") + 1);
                            }
                        }
                    }

                    // Actions longer than 40 characters after this removal get font size 12
                    // instead of 14.
                    data = data.Replace("(calculated from start date)", "");
                    l_Everyones.Add(new Points()
                    {
                        MuId = iuserid,
                        ParentId = point.Parent_Id,
                        ProfilePic = !string.IsNullOrWhiteSpace(point.ProfileUrl) ? point.ProfileUrl : ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.PersonPlaceholder.png"),
                        UserName = profileName,
                        PointValue = point.Value,
                        PointAction = data.Replace("(calculated from start date)", ""),
                        PointDate = dateString,
                        FontSize = data.Length > 40 ? 12 : 14 // set size for activity visibility
                    });
                }

                Device.BeginInvokeOnMainThread(() =>
                {
                    if (OverlayController != null && OverlayController.IsOverlayVisible())
                    {
                        OverlayController.HideOverlay();
                    }

                    ai_Loader.IsVisible = false;
                    ai_Loader.IsRunning = false;

                    // Clearing ItemsSource before reassigning the same collection forces the list
                    // to re-read every row.
                    lv_PointActivity.ItemsSource = null;
                    lv_PointActivity.ItemsSource = l_Everyones;
                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (OverlayController != null && OverlayController.IsOverlayVisible())
                    {
                        OverlayController.HideOverlay();
                    }
                    ai_Loader.IsVisible = false;
                    ai_Loader.IsRunning = false;
                });
            }
        }

        #endregion

        #region Lv Events

        /// <summary>
        /// When the row that appears is the last item of ItemsSource (compared by reference), the
        /// next page is drawn if records remain. With 70 records, the first page covers items 0 to
        /// 29. Later appearances of the last row give skip 30, drawing items 30 to 59, then skip
        /// 60, drawing items 60 to 69. The next gives skip 90, which draws nothing, although
        /// i_Refresh keeps rising.
        /// </summary>
        private void Lv_PointActivity_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var user = e.Item as Points;

            // Get last user
            var LastUser = lv_PointActivity.ItemsSource.Cast<Points>().Last();
            if (user == LastUser)
            {
                i_Refresh++;
                int i_Skip = i_Refresh * i_Take;
                if (l_AllPoints.Count > i_Skip)
                {
                    DrawActivityList(i_Skip);
                }
            }
        }

        #endregion

        #region Inner Class

        /// <summary>
        /// Row model for the list. Only ProfilePic raises a change notification; the other values
        /// are set once when the row is created.
        /// </summary>
        public class Points : NotifyChangedProperty
        {
            public int MuId { get; set; }
            public int ParentId { get; set; }
            private ImageSource _profilePic;
            public ImageSource ProfilePic
            {
                get
                {
                    return _profilePic;
                }
                set
                {
                    _profilePic = value;
                    OnPropertyChanged("ProfilePic");
                }
            }
            public string UserName { get; set; }
            public int PointValue { get; set; }
            public int FontSize { get; set; }
            public string PointAction { get; set; }
            public string PointDate { get; set; }
        }

        #endregion
    }
}
