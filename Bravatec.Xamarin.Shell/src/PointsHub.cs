/*
 * Builds a points hub page and loads its data in the background. The page has a header row with
 * the profile picture, the total points and, for admins only, a cog. Below it are a 2×2 grid of
 * tiles and a row of bottom buttons. Once the page is built, the constructor starts two
 * fire-and-forget loads. The first fetches the user's points, updates the total label and then
 * fetches the profile picture. The second fetches the site's users, and only if that succeeds does
 * it attach the shared tap handler and the send-gift click handler. Navigation is chosen from a
 * tapped grid's ClassId or a clicked button's Text.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using Bravatec.Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class PointsHub : MenuContainerPage
    {
        /// <summary>
        /// Static, so every PointsHub instance shares it. GetUserPointsTotal replaces it wholesale
        /// on a successful fetch rather than appending to it.
        /// </summary>
        public static List<GenericLeaguePointTable> l_MyBreakdown = new List<GenericLeaguePointTable>();
        /// <summary>
        /// Per-instance list that GetUserPointsTotal overwrites when a fetch succeeds. It stays
        /// empty until then.
        /// </summary>
        public List<PointsTotal> l_MyPoints = new List<PointsTotal>();
        /// <summary>
        /// Public and static, so any code may change it. OnAppearing copies it into the label each
        /// time the page shows.
        /// </summary>
        public static int i_TotalPoints;
        /// <summary>
        /// Holds the raw profile picture value from the last successful profile fetch. It stays
        /// empty when the member has no picture.
        /// </summary>
        public static string MyProfilePicture = "";
        /// <summary>
        /// Filled only when the site-users request succeeds. That same success is what attaches the
        /// tap and send-gift handlers.
        /// </summary>
        public static List<MultiUser> l_SiteUsers = new List<MultiUser>();

        Label lbl_totalPoints;
        /// <summary>
        /// A single recognizer is shared by six grids: the profile picture, the four tiles and the
        /// admin cog. Tapped_Tapped tells them apart by the sender's ClassId. The recognizer has no
        /// handler until GetSiteMultiUsers succeeds.
        /// </summary>
        TapGestureRecognizer tapped = new TapGestureRecognizer();
        Image img_profile;
        Button btn_sendgift;
        DataManager dataManager;
        Options Options;
        /// <summary>
        /// When true, GetProfilePic pushes the profile page after a successful profile fetch,
        /// whether or not a picture is found.
        /// </summary>
        bool ReDirectToUserProfile;
        bool UserManagedMiles;

        /// <summary>
        /// Refreshes the total label from the static total whenever the page appears, such as when
        /// returning from a pushed page. That way it reflects the latest value stored there.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (lbl_totalPoints != null)
                lbl_totalPoints.Text = i_TotalPoints.ToString();
        }

        /// <summary>
        /// Builds the whole layout synchronously. It then starts the two background loads, which
        /// the constructor does not wait for.
        /// </summary>
        public PointsHub(DataManager dm, Options options, bool ReDirectToProfile = false) : base(false)
        {
            Title = "FENVODOR Miles";
            ReDirectToUserProfile = ReDirectToProfile;
            BackgroundColor = Color.FromHex("E5E500");
            dataManager = dm;
            Options = options;

            // The first row is fixed at 60 units, and the remaining height is split 2:1 between
            // the tile grid and the bottom buttons. For example, with 660 units available, 600
            // remain after the first row, giving 400 for the tiles and 200 for the buttons.
            Grid content = new Grid
            {
                Margin = 0,
                Padding = 0,
                RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(60, GridUnitType.Absolute) },
                        new RowDefinition { Height = new GridLength(2, GridUnitType.Star) },
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                    },
                ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                    }
            };

            //ProfilePic,points and admin button
            Grid points = new Grid
            {
                Padding = 10,
                BackgroundColor = Color.White,
                ColumnDefinitions =
                {
                    new ColumnDefinition{Width = new GridLength(40, GridUnitType.Absolute)},
                    new ColumnDefinition{Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition{Width = new GridLength(40, GridUnitType.Absolute)},
                }
            };


            // ClassId "ProfileImage" must match its case in Tapped_Tapped, or tapping the picture
            // navigates nowhere. The same holds for every tile's ClassId.
            Grid profilePic = new Grid
            {
                ClassId = "ProfileImage"
            };
            img_profile = new Image
            {
                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.PersonPlaceholder.png")
            };
            profilePic.Children.Add(img_profile);
            // The recognizer is attached now but has no handler yet, so taps on the picture do
            // nothing until the site users load.
            profilePic.GestureRecognizers.Add(tapped);

            // Shows "0" until GetUserPointsTotal succeeds. It stays "0" if that request fails.
            lbl_totalPoints = new Label
            {
                Text = "0",
                FontAttributes = FontAttributes.Bold,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 25,
                TextColor = Color.Black
            };

            Label miles = new Label
            {
                Text = "miles",
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 18,
                TextColor = Color.Black
            };

            StackLayout pointsStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    lbl_totalPoints,
                    miles
                }
            };

            Grid adminImg = new Grid
            {
                ClassId = "Admin"
            };
            Image cogImg = new Image
            {
                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.PointsSystem.cog.png")
            };
            // The cog grid is always built and later given the recognizer. It is placed on screen
            // only in the admin case below.
            adminImg.Children.Add(cogImg, 0, 0);
            points.Children.Add(profilePic, 0, 0);
            points.Children.Add(pointsStack, 1, 0);
            // The cog appears only when Admin equals 1. Otherwise column 2 of the header stays
            // empty.
            if (dataManager.MultiUser.Admin != null && dataManager.MultiUser.Admin == 1)
                points.Children.Add(adminImg, 2, 0);

            //Achievements, Leaderboard,Pass and Activity Buttons
            Grid btnGrid = new Grid
            {
                Padding = 15,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                }
            };

            // Every tile uses this pattern. There are three rows in a 1:5:2 ratio, so a 160-unit
            // tile gives 20, 100 and 40. A white button spans all three rows as the background,
            // with the image in the middle row and the caption in the bottom row.
            Grid Achievements = new Grid
            {
                ClassId = "Achievements",
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(5, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(2, GridUnitType.Star) }
                }
            };

            Image achievementsImg = new Image
            {
                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.PointsSystem.passport.png"),
            };

            Button achievementsBtn = new Button
            {
                BackgroundColor = Color.White,
            };

            Label achievementsLbl = new FontLabel
            {
                Text = "PASSPORT",
                HorizontalTextAlignment = TextAlignment.Center,
                FontFamily = options.PointsPageFontFamily,
                TextColor = Color.Black,
            };

            // The button is added before the image and label so that those later children draw on
            // top of it.
            Achievements.Children.Add(achievementsBtn, 0, 0);
            Grid.SetRowSpan(achievementsBtn, 3);
            Achievements.Children.Add(achievementsImg, 0, 1);
            Achievements.Children.Add(achievementsLbl, 0, 2);

            Grid Activity = new Grid
            {
                ClassId = "Activity",
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(5, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(2, GridUnitType.Star) }
                }
            };

            Image ActivityImg = new Image
            {
                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.PointsSystem.activity.png"),
            };


            Button ActivityBtn = new Button
            {
                BackgroundColor = Color.White,
            };

            Label ActivityLbl = new FontLabel
            {
                Text = "ACTIVITY",
                HorizontalTextAlignment = TextAlignment.Center,
                FontFamily = options.PointsPageFontFamily,
                TextColor = Color.Black,
            };

            Activity.Children.Add(ActivityBtn, 0, 0);
            Grid.SetRowSpan(ActivityBtn, 3);
            Activity.Children.Add(ActivityImg, 0, 1);
            Activity.Children.Add(ActivityLbl, 0, 2);

            Grid Prizes = new Grid
            {
                ClassId = "Prizes",
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(5, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(2, GridUnitType.Star) }
                }
            };

            Image PrizesImg = new Image
            {
                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.PointsSystem.prizes.png"),
            };

            Button PrizesBtn = new Button
            {
                BackgroundColor = Color.White,
            };

            Label PrizesLbl = new FontLabel
            {
                Text = "PRIZES",
                HorizontalTextAlignment = TextAlignment.Center,
                FontFamily = options.PointsPageFontFamily,
                TextColor = Color.Black,
            };

            Prizes.Children.Add(PrizesBtn, 0, 0);
            Prizes.Children.Add(PrizesImg, 0, 1);
            Grid.SetRowSpan(PrizesBtn, 3);
            Prizes.Children.Add(PrizesLbl, 0, 2);

            Grid Leaders = new Grid
            {
                ClassId = "Leaders",
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(5, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(2, GridUnitType.Star) }
                }
            };

            Image LeadersImg = new Image
            {
                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.PointsSystem.leaderboard.png"),
            };

            Button LeadersBtn = new Button
            {
                BackgroundColor = Color.White,
            };

            Label LeadersLbl = new FontLabel
            {
                Text = "LEADERBOARDS",
                HorizontalTextAlignment = TextAlignment.Center,
                FontFamily = options.PointsPageFontFamily,
                TextColor = Color.Black,
            };

            Leaders.Children.Add(LeadersBtn, 0, 0);
            Leaders.Children.Add(LeadersImg, 0, 1);
            Grid.SetRowSpan(LeadersBtn, 3);
            Leaders.Children.Add(LeadersLbl, 0, 2);

            // Lays out the tiles as Passport and Activity on the first row, Prizes and
            // Leaderboards on the second.
            btnGrid.Children.Add(Achievements, 0, 0);
            btnGrid.Children.Add(Activity, 1, 0);
            btnGrid.Children.Add(Prizes, 0, 1);
            btnGrid.Children.Add(Leaders, 1, 1);

            //SendGift and Info Button
            Grid bottomBtn = new Grid
            {
                Padding = 10,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                }
            };



            // Kept in a field because GetSiteMultiUsers attaches its Clicked handler later. Its
            // Text "SEND GIFT" is the key Btn_Clicked switches on, so changing the text breaks
            // navigation.
            btn_sendgift = new FontButton
            {
                Text = "SEND GIFT",
                FontFamily = options.PointsPageFontFamily,
                BackgroundColor = Color.White,
                TextColor = Color.FromHex("3ACBB0"),
                Margin = 5,
                HeightRequest = 55
            };
     
            // The texts "FAQS" and "T&Cs" are also the keys used in Btn_Clicked's switch.
            Button infobtn = new FontButton
            {
                Text = "FAQS",
                BackgroundColor = Color.Yellow,
                TextColor = Color.Black,
                Margin = 5,
                FontFamily = options.PointsPageFontFamily,
            };
            Button Tcsbtn = new FontButton
            {
                Text = "T&Cs",
                BackgroundColor = Color.Yellow,
                TextColor = Color.Black,
                Margin = 5,
                FontFamily = options.PointsPageFontFamily,
            };

            bottomBtn.Children.Add(btn_sendgift, 0, 0);
            // Send Gift spans both columns of the first row, with FAQs and T&Cs side by side below
            // it.
            Grid.SetColumnSpan(btn_sendgift, 2);
            bottomBtn.Children.Add(infobtn, 0, 1);
            bottomBtn.Children.Add(Tcsbtn, 1, 1);

            Achievements.GestureRecognizers.Add(tapped);
            Activity.GestureRecognizers.Add(tapped);
            Prizes.GestureRecognizers.Add(tapped);
            Leaders.GestureRecognizers.Add(tapped);
            adminImg.GestureRecognizers.Add(tapped);

            // FAQs and T&Cs work as soon as the page is built, unlike Send Gift and the tiles,
            // which wait for the site users.
            infobtn.Clicked += Btn_Clicked;
            Tcsbtn.Clicked += Btn_Clicked;

            content.Children.Add(points, 0, 0);
            content.Children.Add(btnGrid, 0, 1);
            content.Children.Add(bottomBtn, 0, 2);

            Content = content;

            // Both are async void and start together, so they run concurrently with no order
            // between them. Neither delays the page appearing.
            GetUserPointsTotal();
            GetSiteMultiUsers();

        }

        /// <summary>
        /// Runs on a thread-pool thread and blocks it on the inner task's Result until the API
        /// answers. Item1 of the result is the success flag and Item2 is the payload. On failure
        /// nothing is changed and the profile picture is never fetched.
        /// </summary>
        private async void GetUserPointsTotal()
        {
            await Task.Run(async () =>
            {
                var x = Task.Run(async () => await dataManager.api.CallApiAsync<IndividualPointBrekadown>("/v1/points/UsersPoints", RequestMethod.GET)).Result;
                bool p_success = x.Item1;
                var p_result = x.Item2;
                if (p_success)
                {
                    // Replaces the instance list and the two static fields with the fetched values
                    // before the UI is touched.
                    l_MyPoints = p_result.l_UserPoints;
                    i_TotalPoints = p_result.TotalPoints;
                    l_MyBreakdown = p_result.l_UserBreakdown;
                    // The label is a UI element, so its update is posted to the main thread. The
                    // static total is already set, so OnAppearing would show the same value.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        lbl_totalPoints.Text = p_result.TotalPoints.ToString();
                    });

                    // Called directly on this background thread, so the profile request starts
                    // only after the points request has succeeded.
                    GetProfilePic();
                }
            });
        }

        /// <summary>
        /// Fetches the users of the current site, then enables tile taps and Send Gift. For
        /// example, with SiteId 42 the request is
        /// "/v1/misc/Users?DescendantsBased=false&amp;SiteId=42". Any exception is swallowed, which
        /// leaves those handlers unattached.
        /// </summary>
        private async void GetSiteMultiUsers()
        {
            await Task.Run(async () =>
            {
                string s_Query = "";
                s_Query = "DescendantsBased=false";
                s_Query += string.Format("&SiteId={0}", dataManager.MultiUser.SiteId);
                try
                {
                    var x = Task.Run(async () => await dataManager.api.CallApiAsync<List<MultiUser>>("/v1/misc/Users?" + s_Query, RequestMethod.GET)).Result;
                    bool p_success = x.Item1;
                    var p_result = x.Item2;
                    if (p_success)
                    {
                        // This replaces the shared static list, so any other PointsHub instance
                        // sees the new users too.
                        l_SiteUsers = p_result;

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // The handlers are attached on the main thread only after success.
                            // Until then, or forever if the request fails, taps on the tiles,
                            // picture and cog and clicks on Send Gift do nothing.
                            tapped.Tapped += Tapped_Tapped;
                            btn_sendgift.Clicked += Btn_Clicked;
                        });
                    } 
                }
                catch
                {

                }

            });
        }

        /// <summary>
        /// Runs on the background thread from GetUserPointsTotal and blocks on the profile request.
        /// It loads the member's picture into the header and, when ReDirectToUserProfile is set,
        /// pushes the profile page. Any exception ends it silently.
        /// </summary>
        private void GetProfilePic()
        {
            try
            {
                var x = Task.Run(async () => await dataManager.api.CallApiAsync<Profile>($"/v1/profile/ProfileData?MultiUserId={dataManager.MultiUser.MultiUserId}", RequestMethod.GET)).Result;
                bool p_success = x.Item1;
                var p_result = x.Item2;
                if (p_success && p_result != null)
                {
                    if (p_result == null || string.IsNullOrWhiteSpace(p_result.ProfilePicValue))
                    {
                        // With no picture value, the profile page is still pushed when a redirect
                        // was requested. The method then returns, leaving the placeholder image in
                        // place.
                        if (ReDirectToUserProfile)
                            Device.BeginInvokeOnMainThread(() => Navigation.PushAsync(new PointProfile(dataManager, Options, this)));
                        return;
                    }

                    // Stored before the value is parsed as a URI, so it is kept even when parsing
                    // throws.
                    MyProfilePicture = p_result.ProfilePicValue;

                    // This assignment is posted to the main thread. The stored value must be an
                    // absolute URI, otherwise the Uri constructor throws and the catch below skips
                    // the redirect.
                    var picUri = new Uri(p_result.ProfilePicValue);
                    Device.BeginInvokeOnMainThread(() => img_profile.Source = ImageSource.FromUri(picUri));


                    // This redirect happens at most once per page instance, after the picture
                    // loads. If the member has no picture, the branch above redirects instead.
                    if (ReDirectToUserProfile)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Navigation.PushAsync(new PointProfile(dataManager, Options, this));
                        });
                    }
                }
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// Handles Send Gift, FAQs and T&amp;Cs by matching the clicked button's Text. Any text not
        /// listed in the switch does nothing. Each new page is pushed without awaiting.
        /// </summary>
        private void Btn_Clicked(object sender, EventArgs e)
        {
            var button = (Button)sender;
            // The connectivity check compares the platform service's status string with "no
            // connection" exactly, so any other status lets navigation proceed.
            var c = DependencyService.Get<ISettingsManager>();
            if (c.InternetConnectionStatus() == "no connection")
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("No internet connection", "You must have an internet connection to use this app", "OK");
                });
                return;
            }

            switch (button.Text.ToString())
            {
                case "SEND GIFT":
                    Navigation.PushAsync(new PointsGift(dataManager, Options));
                    break;
                case "FAQS":
                    Navigation.PushAsync(new PointsFAQ(dataManager, Options));
                    break;
                case "T&Cs":
                    Navigation.PushAsync(new PointsTCs(dataManager, Options));
                    break;
            }   
        }

        /// <summary>
        /// Every grid registered with the shared recognizer is a Grid, so the cast holds for all
        /// six. Each target page except the gift, FAQ and T&amp;Cs pages receives this hub as its
        /// third argument.
        /// </summary>
        private void Tapped_Tapped(object sender, EventArgs e)
        {
            var btn = (Grid)sender;
            var c = DependencyService.Get<ISettingsManager>();
            if (c.InternetConnectionStatus() == "no connection")
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("No internet connection", "You must have an internet connection to use this app", "OK");
                });
                return;
            }

            // A ClassId that matches no case falls through and nothing happens.
            switch (btn.ClassId)
            {
                case "ProfileImage":
                    Navigation.PushAsync(new PointProfile(dataManager, Options, this));
                    break;
                case "Admin":
                    Navigation.PushAsync(new PointManager(dataManager, Options, this));
                    break;
                case "Achievements":
                    Navigation.PushAsync(new Achievements(dataManager, Options, this));
                    break;
                case "Activity":
                    Navigation.PushAsync(new PointActivity(dataManager, Options, this));
                    break;
                case "Prizes":
                    Navigation.PushAsync(new PointPrizeMenu(dataManager, Options, this));
                    break;
                case "Leaders":
                    Navigation.PushAsync(new PointLeaders(dataManager, Options, this));
                    break;
            }
        }
    }
}
