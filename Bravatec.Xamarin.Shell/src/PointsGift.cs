/*
 * Shows a page where the signed-in user gives miles to another user for a chosen reason, and sends
 * the award to the points API. The constructor builds the layout and fills the site list, from the
 * data manager's cache or through GetSites. PopulateFields then loads the reasons, their values
 * and descriptions, and the user list. Picking a site, a user and a reason sets the shared fields
 * that the send path reads. Sending runs in order through a confirmation, GetCurrentPeriod, the
 * allocation check in GetMonthlyPointAllocationCompleted and AssignPoints. API calls block on
 * Task.Run(...).Result, and control changes are posted with Device.BeginInvokeOnMainThread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using Bravatec.Core.Enums.Sql;

namespace Bravatec.Xamarin.Shell
{
    public class PointsGift : MenuContainerPage
    {
        /// <summary>
        /// Id of the recipient, looked up in UserLink by the chosen display name; AssignPoints
        /// sends it as the User parameter.
        /// </summary>
        private int i_SelectedUserID;
        private int? i_SelectedSiteID;
        private DataManager dataManager;
        private Options Options;
        private Bravatec.Xamarin.Forms.Generic_Configuration gc_Value;
        private ActivityIndicator ai_Loader;
        private PickerExtended p_reason;
        private PickerExtended p_name;
        private PickerExtended p_site;
        private Label lbl_review;
        private Label lbl_points;
        private Entry e_ReviewReason;

        /// <summary>
        /// Monthly cap, compared only when UserManagedMiles is true.
        /// </summary>
        private int i_MonthlyPts;
        /// <summary>
        /// These two flags record that a user and a reason have been picked; the send button is
        /// enabled only when both are set.
        /// </summary>
        private bool b_NameSelected;
        private bool b_ReasonSelected;
        /// <summary>
        /// Optional user passed to the constructor; PopulateFields preselects it in the name picker
        /// once the names are loaded.
        /// </summary>
        private MultiUserSummary mu_AddToPicker;
        private Button btn_send;
        /// <summary>
        /// Maps each display name "Firstname Surname" to the pair (MultiUserId, SiteId). Lookups go
        /// by name and take the first match, so two users with the same full name resolve to the
        /// earlier entry.
        /// </summary>
        private List<KeyValuePair<KeyValuePair<int, int?>, string>> UserLink = new List<KeyValuePair<KeyValuePair<int, int?>, string>>();
        /// <summary>
        /// Maps a site name to its SiteId; the site picker handler looks up ids here by the picked
        /// text.
        /// </summary>
        private List<KeyValuePair<int?, string>> SiteLink = new List<KeyValuePair<int?, string>>();
        /// <summary>
        /// Set when the GiftByPosition call returns false. It makes the send check use the monthly
        /// cap and keeps the site picker hidden.
        /// </summary>
        private bool UserManagedMiles;
        private Grid g_info;
        private Grid g_main;
        /// <summary>
        /// Weekly multiplier taken from the part of a reason's value before "x", and 0 when the
        /// value has no "x". A value above 0 turns on the weekly check in
        /// GetMonthlyPointAllocationCompleted.
        /// </summary>
        private int PointsPerWeek;
        /// <summary>
        /// Portrait height of the points banner row, set from the screen height in the constructor.
        /// </summary>
        private double GridRowHeight;

        /// <summary>
        /// Filled from the OnTheSpotProperties call. Entries join to a reason's config entry
        /// through Parent_Id, and give the text shown in lbl_review.
        /// </summary>
        private List<Bravatec.Xamarin.Forms.Generic_Configuration> l_OnTheSpotDescriptions = new List<Bravatec.Xamarin.Forms.Generic_Configuration>();
        /// <summary>
        /// Also filled from OnTheSpotProperties and joined by Parent_Id; gives the mile value of
        /// each reason, such as "10" or "3x10".
        /// </summary>
        private List<Bravatec.Xamarin.Forms.Generic_Configuration> l_OnTheSpotValues = new List<Bravatec.Xamarin.Forms.Generic_Configuration>();

        private double d_DeviceWidth;

        private double d_DeviceHeight;

        private bool b_Landscape;

        /// <summary>
        /// Read in a field initializer, before the constructor body runs, so the application must
        /// already have a main page with a laid-out height.
        /// </summary>
        double d_ScreenHeight = global::Xamarin.Forms.Application.Current.MainPage.Height;
        /// <summary>
        /// Replaced by the response of GetCurrentPeriod; its Id is sent as ParentId when the points
        /// are assigned.
        /// </summary>
        private LeaguePointsPeriod Period = new Bravatec.Xamarin.Forms.LeaguePointsPeriod();

        /// <summary>
        /// PopulateFields chooses which reasons to list by whether a reason's config Id appears as
        /// a Link_Id in this list.
        /// </summary>
        private List<Bravatec.Xamarin.Forms.GenericLink> l_ReasonsByPosition = new List<Bravatec.Xamarin.Forms.GenericLink>();

        public PointsGift(DataManager dm, Options options, MultiUserSummary mu_AutoComplete = null) : base(false)
        {
            Title = "Gift";

            dataManager = dm;
            Options = options;

            // Leaves 120 units for the rest and halves the remainder; a screen 800 high gives (800
            // - 120) / 2 = 340.
            GridRowHeight = (d_ScreenHeight - 120) / 2;

            ai_Loader = new ActivityIndicator()
            {
                IsRunning = true,
                IsVisible = true,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Color = dataManager.Options.ActivityIndicatorColor,
            };

            mu_AddToPicker = mu_AutoComplete;

            BackgroundColor = Color.White;

            // Reads the multi-level config entry with key id 879. The entry must exist, because
            // FirstOrDefault would otherwise yield null, and its Value must be an integer string.
            i_MonthlyPts = Convert.ToInt32(dataManager.MultiUser.GenericConfigMultiLevel.Where(w => w.Generic_Configuration_Key_Id == 879).FirstOrDefault().Value);

            g_main = new Grid();

            // Three rows: the points banner, a star row that holds the loader and later the
            // pickers, and a fixed 55-high row for the send button.
            g_main.RowDefinitions.Add(new RowDefinition() { Height = GridRowHeight });
            g_main.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            g_main.RowDefinitions.Add(new RowDefinition() { Height = 55 });

            Grid g_points = new Grid();
            // The 20/60/20 star columns keep the points text in the middle fifth-to-four-fifths
            // band over the backing image.
            g_points.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0.2, GridUnitType.Star) });
            g_points.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0.6, GridUnitType.Star) });
            g_points.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0.2, GridUnitType.Star) });

            Image img_boarder = new Image()
            {
                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.PointsSystem.giftbacking.png"),
                Aspect = Aspect.Fill
            };

            lbl_points = new Label()
            {
                Text = "--",
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
                FontSize = 35d,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };

            Label lbl_points_type = new Label()
            {
                Text = "Miles",
                TextColor = Color.White,
                FontSize = 24d,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };

            StackLayout sl_points_box = new StackLayout()
            {
                Spacing = 0,
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Children = { lbl_points, lbl_points_type }
            };

            g_points.Children.Add(img_boarder, 0, 0);
            // Placing the stack at row 1 makes the grid create implicit rows, so the image below
            // can span three rows and three columns as a backdrop.
            g_points.Children.Add(sl_points_box, 1, 1);

            Grid.SetColumnSpan(img_boarder, 3);
            Grid.SetRowSpan(img_boarder, 3);

            g_info = new Grid();
            g_info.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            g_info.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

            p_site = new PickerExtended()
            {
                Title = "Pick Site",
                BackgroundColor = Color.FromHex("EDEDED"),
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 45,
                WidthRequest = 200,
                IsVisible = false,
                PlaceholderTextColor = Color.DarkGray,
            };
            // Picking a site resolves its id by name in SiteLink, clears the user choice, reason
            // and points, disables sending, then loads that site's users. A name missing from
            // SiteLink gives a null id.
            p_site.SelectedIndexChanged += (sender, e) =>
            {
                var SelectedSite = "";
                int? i_site = 0;
                SelectedSite = p_site.Items[p_site.SelectedIndex];
                i_site = SiteLink.FirstOrDefault(w => w.Value == SelectedSite).Key;
                if (SelectedSite != null)
                {
                    p_name.Items.Clear();
                    // Clearing the reason raises P_Reason_SelectedIndexChanged with index -1,
                    // which that handler ignores, so the flags reset on the next line stay false.
                    p_reason.SelectedItem = null;
                    b_NameSelected = b_ReasonSelected = false;
                    lbl_points.Text = "";
                    btn_send.IsEnabled = false;
                    GetSiteMultiUsers(i_site);
                }
            };

            p_name = new PickerExtended()
            {
                Title = "Pick User",
                BackgroundColor = Color.FromHex("EDEDED"),
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 45,
                WidthRequest = 200,
                PlaceholderTextColor = Color.DarkGray,
            };
            // Only a real selection counts; index -1, raised when the picker is cleared, leaves
            // the flags and ids as they were.
            p_name.SelectedIndexChanged += (sender, e) =>
            {
                if (p_name.SelectedIndex > -1)
                {
                    b_NameSelected = true;
                    // The send button needs both a name and a reason to have been chosen, and the
                    // free-text reason typed when it is shown.
                    if (b_ReasonSelected && b_NameSelected && !(e_ReviewReason.IsVisible && string.IsNullOrWhiteSpace(e_ReviewReason.Text)))
                    {
                        btn_send.IsEnabled = true;
                    }
                    var SelectedUser = "";
                    SelectedUser = p_name.Items[p_name.SelectedIndex];

                    // Both ids come from the same name lookup, so they always describe the same
                    // UserLink entry.
                    i_SelectedUserID = UserLink.FirstOrDefault(w => w.Value == SelectedUser).Key.Key;
                    i_SelectedSiteID = UserLink.FirstOrDefault(w => w.Value == SelectedUser).Key.Value;
                }
            };

            p_reason = new PickerExtended()
            {
                Title = "Pick Reason",
                BackgroundColor = Color.FromHex("EDEDED"),
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center,
                IsEnabled = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 45,
                WidthRequest = 200,
                PlaceholderTextColor = Color.DarkGray,
            };
            // Reason selection sets the points, description and weekly multiplier that the send
            // path later reads.
            p_reason.SelectedIndexChanged += P_Reason_SelectedIndexChanged;

            lbl_review = new Label()
            {
                TextColor = Color.Black,
                FontSize = 25d,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };

            // Shown only for the "User to User Gift" reason, where the user types the note instead
            // of the fixed description; its text then becomes the note sent with the award.
            e_ReviewReason = new Entry()
            {
                TextColor = Color.Black,
                FontSize = 20d,
                HorizontalTextAlignment = TextAlignment.Center,
                Placeholder = "Give a reason (max 30 char)",
                HeightRequest = 45,
                IsVisible = false,
                MaxLength = 30,
            };

            StackLayout sl_pickers = new StackLayout()
            {
                Spacing = 15,
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(15, 5),
                Children = { p_site, p_name, p_reason, lbl_review, e_ReviewReason }
            };

            g_info.Children.Add(sl_pickers);

            // Starts disabled and is enabled by the picker and entry handlers once the choices are
            // complete.
            btn_send = new FontButton()
            {
                FontFamily = options.PointsPageFontFamily,
                TextColor = Color.Black,
                BackgroundColor = Color.Yellow,
                Margin = 0,
                BorderWidth = 0,
                CornerRadius = 0,
                Text = "SEND GIFT",
                IsEnabled = false,
            };

            e_ReviewReason.TextChanged += (sender, e) =>
            {
                // Typing any text into the free-text reason enables sending once a name is chosen;
                // emptying it disables sending again.
                btn_send.IsEnabled = b_NameSelected && !string.IsNullOrWhiteSpace(e_ReviewReason.Text);
            };

            btn_send.Clicked += Btn_Send_Clicked;

            g_main.Children.Add(g_points, 0, 0);
            g_main.Children.Add(btn_send, 0, 2);
            // The loader sits in row 1 until PopulateFields adds g_info to the same row and hides
            // the loader.
            g_main.Children.Add(ai_Loader, 0, 1);

            var sv_main = new ScrollView();
            sv_main.Padding = 0;
            sv_main.Margin = 0;
            sv_main.Content = g_main;

            this.Content = sv_main;

            // The site list is cached on the data manager and is fetched only when it is still
            // empty. Either way the site picker is filled from it.
            if (dataManager.l_Sites.Count == 0)
            {
                // Runs asynchronously, so the constructor returns before the sites or reasons are
                // loaded.
                GetSites();
            }
            else
            {
                foreach (var site in dataManager.l_Sites)
                {
                    p_site.Items.Add(site.SiteName);
                    SiteLink.Add(new KeyValuePair<int?, string>(site.SiteId, site.SiteName));
                }

                PopulateFields();
            }
        }

        /// <summary>
        /// Fetches all sites on a worker thread and stores them on the data manager, where the
        /// constructor finds them on later visits. It then fills the site picker and calls
        /// PopulateFields on the main thread. If the call reports failure, neither step runs and
        /// the loader keeps spinning.
        /// </summary>
        private async void GetSites()
        {
            await Task.Run(async () =>
            {
                var apiResult = Task.Run(async () =>
                {
                    return await dataManager.api.CallApiAsync<List<Site_View>>("/v1/misc/Sites", RequestMethod.GET);
                }).Result;
                if (apiResult.Result)
                {
                    dataManager.l_Sites = apiResult.Response;

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        foreach (var site in dataManager.l_Sites)
                        {
                            p_site.Items.Add(site.SiteName);
                            SiteLink.Add(new KeyValuePair<int?, string>(site.SiteId, site.SiteName));
                        }

                        PopulateFields();
                    });
                }
            });
        }

        /// <summary>
        /// Loads the page content in three steps. GiftByPosition chooses which reasons to list.
        /// OnTheSpotProperties supplies each reason's value and description and reveals the
        /// pickers. A final main-thread step fills the user list or shows the site picker. The last
        /// step runs even when the GiftByPosition call fails.
        /// </summary>
        private void PopulateFields()
        {
            var apiResult = Task.Run(async () =>
            {
                return await dataManager.api.CallApiAsync<bool>("/v1/profile/GiftByPosition", RequestMethod.GET);
            }).Result;

            if (apiResult.Result)
            {
                // True lists only reasons linked in l_ReasonsByPosition. False lists only the
                // unlinked ones and marks the miles as user-managed.
                if (apiResult.Response)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        foreach (var gc in dataManager.MultiUser.GenericConfigMultiLevel.Where(w => w.Generic_Configuration_Key_Id == (int)ConfigurationKey.Points_OnTheSpot))
                        {
                            if (l_ReasonsByPosition.Where(c => c.Link_Id == gc.Id).Count() > 0)
                                p_reason.Items.Add(gc.Value);
                        }
                    });
                }
                else
                {
                    UserManagedMiles = true;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        foreach (var gc in dataManager.MultiUser.GenericConfigMultiLevel.Where(w => w.Generic_Configuration_Key_Id == (int)ConfigurationKey.Points_OnTheSpot))
                        {
                            if (l_ReasonsByPosition.Where(c => c.Link_Id == gc.Id).Count() == 0)
                                p_reason.Items.Add(gc.Value);
                        }
                    });
                }
                var onTheSpotResult = Task.Run(async () =>
                {
                    return await dataManager.api.CallApiAsync<List<Bravatec.Xamarin.Forms.Generic_Configuration>>("v1/points/OnTheSpotProperties", RequestMethod.GET);
                }).Result;

                if (onTheSpotResult.Result)
                {
                    // One response holds both kinds of entry; they are split by configuration key
                    // so P_Reason_SelectedIndexChanged can find each kind by Parent_Id.
                    l_OnTheSpotValues = onTheSpotResult.Response.Where(w => w.Generic_Configuration_Key_Id == (int)ConfigurationKey.Points_OnTheSpotValues).ToList();
                    l_OnTheSpotDescriptions = onTheSpotResult.Response.Where(w => w.Generic_Configuration_Key_Id == (int)ConfigurationKey.Points_OnTheSpotDescription).ToList();

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // spinner
                        ai_Loader.IsVisible = false;
                        ai_Loader.IsRunning = false;

                        p_reason.IsEnabled = true;

                        g_main.Children.Add(g_info, 0, 1);
                        if (mu_AddToPicker != null)
                        {
                            // This preselects the user passed in, once the callback below has filled
                            // the names. If the name is not in the list, IndexOf gives -1 and nothing
                            // is selected.
                            Device.BeginInvokeOnMainThread(() => p_name.SelectedIndex = p_name.Items.IndexOf(mu_AddToPicker.Firstname + " " + mu_AddToPicker.Surname));
                        }
                    });
                }
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                // A user whose SiteId is 0 picks a site first, and names load per site through
                // GetSiteMultiUsers. Other users get the hub's site users at once. Both lists
                // leave out the signed-in user and any first name "virtual" in any case, and are
                // sorted by first name.
                if (dataManager.MultiUser.SiteId.HasValue && dataManager.MultiUser.SiteId == 0 && !UserManagedMiles)
                {
                    p_site.IsVisible = true;
                    p_name.IsEnabled = false;
                }
                else
                {
                    foreach (var user in PointsHub.l_SiteUsers.Where(w => w.MultiUserId != dataManager.MultiUser.MultiUserId && w.Firstname.ToLower() != "virtual").OrderBy(o => o.Firstname))
                    {
                        p_name.Items.Add(user.Firstname + " " + user.Surname);
                        // user.SiteId.Value requires every listed user to have a site id.
                        UserLink.Add(new KeyValuePair<KeyValuePair<int, int?>, string>(new KeyValuePair<int, int?>(user.MultiUserId, user.SiteId.Value), user.Firstname + " " + user.Surname));
                    }
                }
            });
        }

        /// <summary>
        /// Loads the users of one site into the name picker and appends them to UserLink. Site 5
        /// gives the query "DescendantsBased=false&amp;SiteId=5", and a null site gives "SiteId="
        /// with no value. Any exception is caught and discarded, leaving the picker as it was.
        /// </summary>
        private void GetSiteMultiUsers(int? siteid)
        {
            string s_Query = "";
            s_Query = "DescendantsBased=false";
            s_Query += string.Format("&SiteId={0}", siteid);
            try
            {
                var apiResult = Task.Run(async () =>
                {
                    return await dataManager.api.CallApiAsync<List<MultiUser>>(
                        "/v1/misc/Users?" + s_Query, RequestMethod.GET);
                }).Result;

                if (apiResult.Result)
                {
                    // Replaced on each successful call, so the picker shows only the latest site's
                    // users.
                    l_PickSiteUsers = apiResult.Response;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        p_name.IsEnabled = true;
                        p_name.Items.Clear();
                        foreach (var user in l_PickSiteUsers.Where(w => w.MultiUserId != dataManager.MultiUser.MultiUserId && w.Firstname.ToLower() != "virtual").OrderBy(o => o.Firstname))
                        {
                            p_name.Items.Add(user.Firstname + " " + user.Surname);
                            UserLink.Add(new KeyValuePair<KeyValuePair<int, int?>, string>(new KeyValuePair<int, int?>(user.MultiUserId, user.SiteId.Value), user.Firstname + " " + user.Surname));
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        private List<MultiUser> l_PickSiteUsers = new List<MultiUser>();

        /// <summary>
        /// Builds the note from the entry when it is shown, else from the description label, and
        /// asks for confirmation. On OK, the button and entry are disabled before the server checks
        /// start, so the award cannot be sent twice while they run.
        /// </summary>
        private async void Btn_Send_Clicked(object sender, EventArgs e)
        {
            string s_ReviewText = lbl_review.Text;
            if (e_ReviewReason.IsVisible)
                s_ReviewText = e_ReviewReason.Text;

            if (await DisplayAlert("Confirmation", "You are about to award " + p_name.SelectedItem + " with " + lbl_points.Text + " Miles for " + s_ReviewText, "OK", "CANCEL"))
            {
                btn_send.IsEnabled = false;
                e_ReviewReason.IsEnabled = false;

                GetCurrentPeriod();
            }
        }

        /// <summary>
        /// Fetches the current league period. On success it stores the period and hands it to the
        /// allocation check, and the return skips the code below. A failed call or any exception
        /// falls through to re-enable sending and show an error.
        /// </summary>
        private void GetCurrentPeriod()
        {
            try
            {
                var apiResult = Task.Run(async () =>
                {
                    return await dataManager.api.CallApiAsync<LeaguePointsPeriod>(
                        "/v1/points/GetPeriodPoints", RequestMethod.GET);
                }).Result;

                if (apiResult.Result)
                {
                    Period = apiResult.Response;

                    GetMonthlyPointAllocationCompleted(apiResult.Response);
                    return;
                }
            }
            catch { }

            // The button was disabled before the confirmation, so it is enabled again here to
            // let the user retry after a failed check.
            btn_send.IsEnabled = true;
            DisplayAlert("Oops!", "Something went wrong, please try again", "OK");
        }

        /// <summary>
        /// Decides whether the award fits the sender's limits before AssignPoints runs; each
        /// refusal re-enables the button and shows a warning. An unparsable points label counts as
        /// 0 through TryParse.
        /// </summary>
        private void GetMonthlyPointAllocationCompleted(LeaguePointsPeriod result)
        {
            var li_CurrentAllocations = result.currentPeriodLeaguePoints;

            if (UserManagedMiles)
            {
                // check to see if total points are going to go above coach allocation for month
                if (li_CurrentAllocations.Count > 0)
                {
                    // Monthly check: the sum of every allocation in the period plus the new award
                    // must not exceed the cap. Allocations 40 and 30 plus a 50-mile gift give 120,
                    // which a cap of 100 refuses.
                    int total = 0;
                    foreach (var item in li_CurrentAllocations)
                    {
                        total += item.Value;
                    }
                    int newPointTotal = 0;
                    int.TryParse(lbl_points.Text, out newPointTotal);

                    if ((total + newPointTotal) > i_MonthlyPts)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            btn_send.IsEnabled = true;
                            DisplayAlert("Warning", "Unfortunately, you have exceeded your allocation for this month", "OK");
                        });

                        return;
                    }
                }
                else
                {
                    // With no allocations yet, only the new award is compared with the cap, so 50
                    // miles against a cap of 40 is refused.
                    int newPointTotal = 0;
                    int.TryParse(lbl_points.Text, out newPointTotal);
                    if (i_MonthlyPts < newPointTotal)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            btn_send.IsEnabled = true;
                            DisplayAlert("Warning", "Unfortunately, the point alloction has been set too high for this gift", "OK");
                        });

                        return;
                    }
                }
            }
            else if (PointsPerWeek > 0)
            {
                if(li_CurrentAllocations.Count > 0)
                {
                    int returnTotal = 0;
                    int daysToGoBackToStartOfWeek = 0;
                    DateTime dt = DateTime.Now;
                    // Counts back to the most recent Monday, with today counting when it is
                    // Monday; on a Thursday the loop ends at -3.
                    while (dt.DayOfWeek != DayOfWeek.Monday)
                    {
                        daysToGoBackToStartOfWeek--;
                        dt = DateTime.Now.AddDays(daysToGoBackToStartOfWeek);
                    }
                    //filter all the awards by the current reason
                    foreach (var returnData in li_CurrentAllocations.Where(w=>w.Create_Date.Date >= DateTime.Now.Date.AddDays(daysToGoBackToStartOfWeek)))
                    {
                        if (lbl_review.Text == returnData.Notes || lbl_review.Text == returnData.Parent_Information)
                            returnTotal += returnData.Value;
                    }
                    int newPointTotal = 0;
                    int.TryParse(lbl_points.Text, out newPointTotal);

                    // The weekly limit is the multiplier times the reason's value. With "3x10" the
                    // limit is 30, so 20 earlier plus 10 passes and 30 earlier plus 10 is refused.
                    if ((returnTotal + newPointTotal) > (PointsPerWeek * newPointTotal))
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            btn_send.IsEnabled = true;
                            DisplayAlert("Warning", "Unfortunately, you have exceeded your allocation for " + lbl_review.Text, "OK");
                        });

                        return;
                    }
                }
            }
            AssignPoints();
        }

        /// <summary>
        /// Posts the award with the recipient, mile value, period id and note. The value and note
        /// are URL-escaped, and the note is the typed text when the entry is shown, else the
        /// description.
        /// </summary>
        private async void AssignPoints()
        {
            try
            {
                var apiResult = Task.Run(async () =>
                {
                    return await dataManager.api.CallApiAsync<Bravatec.Xamarin.Forms.IdObj>(string.Format("/v1/points/AssignPeriodPoints?User={0}&Value={1}&ParentId={2}&Note={3}", i_SelectedUserID, Uri.EscapeDataString(lbl_points.Text ?? string.Empty), Period.Id, Uri.EscapeDataString((e_ReviewReason.IsVisible ? e_ReviewReason.Text : lbl_review.Text) ?? string.Empty)), RequestMethod.POST);
                }).Result;

                // Success needs both a successful call and a returned Id above 0; the page then
                // closes. Any other outcome re-enables sending so the user can try again.
                if (apiResult.Result && apiResult.Response?.Id > 0)
                {
                    await DisplayAlert("Success", "Your gift has been received", "OK");

                    await Navigation.PopAsync();
                }
                else
                {
                    btn_send.IsEnabled = true;
                    await DisplayAlert("Oops!", "No gifts today", "OK");
                }
            }
            catch
            {
                btn_send.IsEnabled = true;
                await DisplayAlert("Oops!", "Something went wrong, please try again", "OK");
            }
        }

        /// <summary>
        /// Finds the picked reason's config entry by its text, then its description and value by
        /// Parent_Id. It sets the points label, the weekly multiplier and which note control is
        /// shown, and enables sending.
        /// </summary>
        private void P_Reason_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (p_reason.SelectedIndex > -1)
            {
                b_ReasonSelected = true;
                // Enables sending as soon as a user is also chosen; the last step of this method
                // may disable it again for the free-text reason.
                if (b_ReasonSelected && b_NameSelected)
                {
                    btn_send.IsEnabled = true;
                }
                var s_reason = p_reason.Items[p_reason.SelectedIndex];

                var gc_Parent = dataManager.MultiUser.GenericConfigMultiLevel.Where(w => w.Generic_Configuration_Key_Id == (int)ConfigurationKey.Points_OnTheSpot)?.FirstOrDefault(f => f.Value == s_reason);
                // A reason text with no matching config entry stops here, leaving the labels as
                // they were.
                if (gc_Parent == null)
                    return;
                var gc_desc = l_OnTheSpotDescriptions.Where(w => w.Parent_Id == gc_Parent.Id).FirstOrDefault();

                if (gc_desc != null)
                    lbl_review.Text = gc_desc.Value;

                gc_Value = l_OnTheSpotValues.Where(w => w.Parent_Id == gc_Parent.Id).FirstOrDefault();

                if (gc_Value != null)
                {
                    // A value with an "x", in either case, holds "multiplier x miles": "2x15"
                    // gives PointsPerWeek 2 and the label "15". A value without one, such as "5",
                    // sets the label to "5" and turns off the weekly check. A non-numeric prefix
                    // leaves PointsPerWeek at 0 through TryParse.
                    if (gc_Value.Value.ToLower().Contains("x"))
                    {
                        int.TryParse(gc_Value.Value.Substring(0, gc_Value.Value.ToLower().IndexOf("x")), out PointsPerWeek);
                        lbl_points.Text = gc_Value.Value.Substring(gc_Value.Value.ToLower().IndexOf("x") + 1);
                    }
                    else
                    {
                        PointsPerWeek = 0;
                        lbl_points.Text = gc_Value.Value;
                    }

                    // "User to User Gift" swaps the fixed description for the free-text entry, and
                    // the entry's TextChanged handler then decides when sending is allowed.
                    lbl_review.IsVisible = (s_reason != "User to User Gift");

                    e_ReviewReason.IsVisible = (s_reason == "User to User Gift");

                    // For the other reasons, sending is enabled as soon as a mile value is found
                    // and a name is chosen.
                    btn_send.IsEnabled = b_NameSelected && (s_reason != "User to User Gift");
                }
            }
        }

        /// <summary>
        /// Resizes the banner row on each layout pass. In portrait the row uses GridRowHeight; in
        /// landscape it shrinks to 50 so the pickers and button still fit.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            d_DeviceWidth = width;
            d_DeviceHeight = height;

            // The orientation is judged only by comparing width with height, so a square size
            // counts as landscape.
            if (width < height)
            {
                b_Landscape = false;
                g_main.RowDefinitions[0].Height = GridRowHeight;
            }
            else
            {
                b_Landscape = true;
                g_main.RowDefinitions[0].Height = 50;
            }
        }
    }
}
