/*
 * Shows the prizes the user can buy with points (labelled "miles"), fetched from the API each time
 * the page appears and laid out two per row in a scrolling grid. The constructor builds the fixed
 * top bar (profile picture, point total, and a cog for admins) and shows a loading overlay on iOS.
 * OnAppearing clears the prize lists and calls CallPrizes, which fetches on a worker thread and
 * passes the result to GetPrizesCompleted. GetPrizesCompleted fills kvp_Prizes and l_PrizeURLS on
 * the main thread, then calls DrawPrizes. Each tile stores its prize Id in ClassId and its cost in
 * AutomationId, which Tap_Prize_Tapped reads back to check earlier claims and the balance before
 * opening PointPrizes.
 */
using Bravatec.Xamarin.Forms.Menu;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class PointPrizeMenu : MenuContainerPage
    {
        #region Properties

        //Data from previous page
        DataManager dataManager;
        Options Options;
        /// <summary>
        /// Passed on unchanged to every page this one navigates to.
        /// </summary>
        PointsHub PointData;

        //General use labels
        Label lbl_points;

        //Grids
        Grid g_main, g_buttons, g_topbar;
        /// <summary>
        /// Hidden and stopped at the end of DrawPrizes.
        /// </summary>
        ActivityIndicator ai_loading;

        //Tap handlers
        TapGestureRecognizer tapped = new TapGestureRecognizer();
        /// <summary>
        /// One recognizer is shared by every prize tile, so Tap_Prize_Tapped tells tiles apart
        /// through the sender grid's ClassId.
        /// </summary>
        TapGestureRecognizer tap_prize = new TapGestureRecognizer();

        //Determine rows and columns needed
        double d_DeviceWidth;
        /// <summary>
        /// Set in OnSizeAllocated: true when width is greater than or equal to height, so a square
        /// size counts as landscape.
        /// </summary>
        bool b_Landscape;
        /// <summary>
        /// Set in DrawPrizes to the prize count divided by two, rounded away from zero, so 5 prizes
        /// give 3.
        /// </summary>
        double i_rowsNeeded;
        double i_columnsNeeded;
        double i_prizeCount;
        double i_builtRows;

        /// <summary>
        /// Holds g_buttons once DrawPrizes has run; it sits in row 1 of g_main below the top bar.
        /// </summary>
        ScrollView sv_MainBody = new ScrollView();
        /// <summary>
        /// Replaced by the API list in GetPrizesCompleted and passed to PointManager from the admin
        /// cog; it stays empty until prizes load.
        /// </summary>
        List<Prizes> l_AllPrizes = new List<Prizes>();

        List<Bravatec.Xamarin.Forms.Documents> l_prizes;
        List<string> l_PrizeURLS = new List<string>();
        /// <summary>
        /// One entry per prize: the inner key is the prize Id paired with "Cost;Name", and the
        /// value is the image URL. For example, Id 4, cost 500 and name Mug give ((4, "500;Mug"),
        /// url).
        /// </summary>
        List<KeyValuePair<KeyValuePair<int, string>, string>> kvp_Prizes = new List<KeyValuePair<KeyValuePair<int, string>, string>>();

        List<PointsTotal> l_PrizesRedeemed = new List<PointsTotal>();

        /// <summary>
        /// Backing field for OverlayController, filled lazily from the DependencyService.
        /// </summary>
        private ILoadingOverlayControl _overlayController;
        public ILoadingOverlayControl OverlayController
        {
            get
            {
                // The resolved service is cached; if the DependencyService returns null, the
                // lookup is tried again on the next access.
                return _overlayController ?? (_overlayController = DependencyService.Get<ILoadingOverlayControl>());

            }
        }

        #endregion

        /// <summary>
        /// Displays a list of all prizes and allows user to purchase them
        /// </summary>
        /// <param name="dm">Data manager used to call the api</param>
        /// <param name="options">Options from the previous page</param>
        /// <param name="ph_Home">Points data from the previous page</param>
        public PointPrizeMenu(DataManager dm, Options options, PointsHub ph_Home) : base(false)
        {
            BackgroundColor = Color.FromHex("E5E500");

            dataManager = dm;
            Options = options;
            PointData = ph_Home;
            Title = "Prizes";

            g_main = new Grid()
            {
                Margin = 0,
                Padding = 0,
            };
            // Row 0 holds the 60-unit top bar and row 1 takes the rest for the scrolling prize
            // grid.
            g_main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60, GridUnitType.Absolute) });
            g_main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            g_main.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            g_main.Children.Add(sv_MainBody, 0, 1);

            g_topbar = new Grid()
            {
                Padding = 10,
                BackgroundColor = Color.White
            };
            // Three columns: the profile picture on the left, the point total in the middle, and
            // the admin cog on the right.
            g_topbar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Absolute) });
            g_topbar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            g_topbar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Absolute) });

            #region Profile

            Grid g_Profile = new Grid() { ClassId = "Profile" };
            Image Profile = new Image();
            // PointsHub.MyProfilePicture is read statically; a blank value falls back to the
            // embedded placeholder image, otherwise the string is converted to an image source.
            if (string.IsNullOrWhiteSpace(PointsHub.MyProfilePicture))
            {
                Profile.Source = ImageSource.FromResource($"Bravatec.Xamarin.Shell.Images.PersonPlaceholder.png");
            }
            else
            {
                Profile.Source = PointsHub.MyProfilePicture;
            }

            g_Profile.Children.Add(Profile);
            g_Profile.GestureRecognizers.Add(tapped);
            // Subscribed once here; Tapped_Tapped tells the profile grid and the admin cog apart
            // by their ClassId.
            tapped.Tapped += Tapped_Tapped;

            #endregion

            #region Admin

            // Shows the static point total as it was at construction; OnAppearing refreshes it on
            // each return to the page.
            lbl_points = new Label()
            { 
                Text = PointsHub.i_TotalPoints.ToString(), 
                FontAttributes = FontAttributes.Bold, 
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 25,
                TextColor = dm.Options.DarkText
            };

            Label lbl_miles = new Label()
            {
                Text = "miles",
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 18,
                TextColor = dm.Options.DarkText
            };

            StackLayout sl_Points = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Children = { lbl_points, lbl_miles }
            };

            Grid g_Admin = new Grid() { ClassId = "Admin" };
            Image img_Admin = new Image()
            {
                Source = ImageSource.FromResource($"Bravatec.Xamarin.Shell.Images.PointsSystem.cog.png"),
            };
            g_Admin.Children.Add(img_Admin, 0, 0);

            g_topbar.Children.Add(g_Profile, 0, 0);
            g_topbar.Children.Add(sl_Points, 1, 0);

            // The cog is added and made tappable only when Admin has a value equal to 1.
            if (dataManager.MultiUser.Admin.HasValue && dataManager.MultiUser.Admin.Value == 1)
            {
                g_topbar.Children.Add(g_Admin, 2, 0);
                g_Admin.GestureRecognizers.Add(tapped);
            }

            #endregion

            #region Buttons

            g_buttons = new Grid() { Padding = 15};
            g_buttons.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            g_buttons.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            ai_loading = new ActivityIndicator
            {
                IsRunning = true,
                IsVisible = true,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Color = dataManager.Options.ActivityIndicatorColor
            };

            #endregion

            g_main.Children.Add(g_topbar, 0, 0);
            Content = g_main;

            // Keeps the point entries with a negative total.
            l_PrizesRedeemed = PointData.l_MyPoints.Where(w => w.Total_Points < 0).ToList();

            // The loading overlay is used only on iOS. It is hidden again in GetPrizesCompleted.
            if (Device.RuntimePlatform == Device.iOS)
            {
                if (OverlayController != null && OverlayController.IsOverlayVisible() == false)
                {
                    OverlayController.ShowOverlay();
                    OverlayController.ChangeOverlayText("Loading Prizes. Please wait...");
                }
            }
        }



        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Detaches the prize handler before DrawPrizes attaches it again, so repeated
            // appearances don't stack subscriptions and open PointPrizes several times per tap.
            tap_prize.Tapped -= Tap_Prize_Tapped;
            // Both lists are rebuilt from scratch on each appearance; without this, tiles from the
            // previous load would be drawn again next to the new ones.
            l_PrizeURLS = new List<string>();
            kvp_Prizes = new List<KeyValuePair<KeyValuePair<int, string>, string>>();

            if (lbl_points != null)
            {
                lbl_points.Text = PointsHub.i_TotalPoints.ToString();
            }

            CallPrizes();
        }

        /// <summary>
        /// Pulls prize images from the api
        /// </summary>
        private async void CallPrizes()
        {
            #region Pull data from API
            // The request runs on a worker thread. GetPrizesCompleted is called only when Item1
            // reports success, with the prize list in Item2; on failure a warning is shown and any
            // iOS overlay is hidden.
            await Task.Run(async () =>
            {
                // Blocking on Result holds only the worker thread from the outer Task.Run. Item1
                // is the success flag and Item2 is the prize list.
                var res = Task.Run(async () => { return await dataManager.api.CallApiAsync<List<Prizes>>("v1/points/Prizes"); }).Result;
                if (res.Item1) { GetPrizesCompleted(res.Item2); }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DisplayAlert("Warning", "Couldn't load prizes at this time. Please try again", "OK");

                        if (Device.RuntimePlatform == Device.iOS && OverlayController != null && OverlayController.IsOverlayVisible() == true)
                        {
                            OverlayController.HideOverlay();
                        }
                    });
                }
            });
            #endregion
        }

        /// <summary>
        /// Get response from api
        /// </summary>
        /// <param name="r">Prizes returned by the api</param>
        public void GetPrizesCompleted(List<Prizes> r)
        {
            try
            {
                // Runs on the worker thread from CallPrizes, so the lists are filled on the main
                // thread, where DrawPrizes also reads them.
                Device.BeginInvokeOnMainThread(() =>
                {
                    l_AllPrizes = r;
                    foreach (var prize in r)
                    {
                        // Cost and name are joined with ';' into one string; DrawPrizes takes the
                        // cost from the first part, and Tap_Prize_Tapped takes the name after the
                        // first ';'.
                        kvp_Prizes.Add(new KeyValuePair<KeyValuePair<int, string>, string>(new KeyValuePair<int, string>(prize.Id, prize.Cost + ";" + prize.Name), prize.ImageUrl));
                        l_PrizeURLS.Add(prize.ImageUrl);
                    }

                    // A second queued step runs after the lists are filled: it hides the iOS
                    // overlay, clears its text, and then draws the tiles.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            if (OverlayController != null && OverlayController.IsOverlayVisible() == true)
                            {
                                OverlayController.HideOverlay();
                                OverlayController.ChangeOverlayText("");
                            }
                        }

                        DrawPrizes();
                    });
                });
            }
            catch
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("Warning", "Couldn't load prizes at this time. Please try again", "OK");

                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        if (OverlayController != null && OverlayController.IsOverlayVisible() == true)
                        {
                            OverlayController.HideOverlay();
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Build and draw the prize info
        /// </summary>
        private void DrawPrizes()
        {
            // Worked example with 5 prizes: the count is 5, with two columns, and rows needed
            // comes to 2.5, which rounds to 3.
            i_prizeCount = l_PrizeURLS.Count();
            i_columnsNeeded = 2;
            i_rowsNeeded = Math.Round(i_prizeCount / i_columnsNeeded, MidpointRounding.AwayFromZero);

            g_buttons.RowDefinitions.Clear();
            g_buttons.Children.Clear();
            // Each row is half the page width tall, so tiles in the two equal columns come out
            // roughly square. The width is the one captured at draw time, because resizing doesn't
            // redraw.
            g_buttons.RowDefinitions.Add(new RowDefinition { Height = new GridLength(d_DeviceWidth / 2, GridUnitType.Absolute) });

            int x = 0;

            for (int ctr = 0; ctr < l_PrizeURLS.Count; ctr++)
            {
                int remainder = 0;
                // ctr / 2 is written out and parsed as an int. Only whole results parse: ctr 2
                // gives "1", so a new row starts and x resets to 0; ctr 3 gives "1.5", which fails
                // and leaves remainder 0. ctr 0 parses to 0 and uses the first row added above.
                double leftover = ctr / i_columnsNeeded;
                int.TryParse(leftover.ToString(), out remainder);

                if (remainder > 0)
                {
                    g_buttons.RowDefinitions.Add(new RowDefinition { Height = new GridLength(d_DeviceWidth / 2, GridUnitType.Absolute) });
                    x = 0;
                }
                // A tile grid for one prize (it hides the page-level g_main field inside this
                // loop). Rows split 1:5:2 stars: the white button spans all three as a backdrop,
                // the image sits in the middle and the price button at the bottom.
                Grid g_main = new Grid() { Padding = new Thickness(10, 10) };
                g_main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                g_main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5, GridUnitType.Star) });
                g_main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });

                Image image = new Image
                {
                    Source = ImageSource.FromUri(new Uri(l_PrizeURLS[ctr]))
                };

                Button btn_Img = new Button
                {
                    BackgroundColor = Color.White,
                };

                Button btn = new Button
                {
                    Text = "",
                    BackgroundColor = Color.Yellow,
                    TextColor = Color.Black,
                };

                // Matches the prize by image URL. If two prizes share a URL, both tiles get the
                // first prize's Id and cost. With no match, the default pair has a null value, so
                // the button stays blank and ClassId and AutomationId are left unset.
                var prizeKey = kvp_Prizes.FirstOrDefault(f => f.Value == l_PrizeURLS[ctr]);
                if (prizeKey.Key.Value != null)
                {
                    var s = prizeKey.Key.Value.Split(';');
                    if (s.ToList().Count > 1)
                    {
                        // From "500;Mug", s[0] is "500", so the button reads "500 miles".
                        btn.Text = s[0] + " miles";
                        g_main.ClassId = prizeKey.Key.Key.ToString();
                        g_main.AutomationId = s[0];
                    }
                }

                g_main.Children.Add(btn_Img, 0, 0);
                g_main.Children.Add(image, 0, 1);
                Grid.SetRowSpan(btn_Img, 3);
                g_main.Children.Add(btn, 0, 2);
                // The tile goes into the newest row, in column x (0 or 1).
                g_buttons.Children.Add(g_main, x, g_buttons.RowDefinitions.Count - 1);
                x += 1;
                g_main.GestureRecognizers.Add(tap_prize);
            }

            // Attached once per draw, after all tiles share the recognizer; OnAppearing removes it
            // before the next draw.
            tap_prize.Tapped += Tap_Prize_Tapped;

            sv_MainBody.Content = g_buttons;
            ai_loading.IsVisible = false;
            ai_loading.IsRunning = false;
        }

        /// <summary>
        /// checks to make sure prize can be redeemed. If so, call next page
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Tap_Prize_Tapped(object sender, EventArgs e)
        {
            var btn = sender as Grid;
            // The tile's ClassId holds the prize Id as a string, so the Id is compared as a
            // string.
            var kvp_Prize = kvp_Prizes.FirstOrDefault(w => w.Key.Key.ToString() == btn.ClassId);
            var s_Prize = "";

            // The claim check runs only when the user's breakdown has at least one entry with
            // configuration Id 17.
            if (kvp_Prize.Key.Value != null && PointsHub.l_MyBreakdown.Count(c => c.Generic_Configuration_Table_Id == 17) > 0)
            {
                // Takes everything after the first ';', so "500;Mug" gives "Mug". Breakdown
                // entries are matched by this name in Notes, not by Id.
                s_Prize = kvp_Prize.Key.Value.Substring(kvp_Prize.Key.Value.IndexOf(";") + 1);
                //They have prizes! Check whether this one is already claimed
                if (PointsHub.l_MyBreakdown.FirstOrDefault(f => f.Notes == s_Prize) != null)
                {
                    DisplayAlert("Redeemed!", "You have already claimed this prize", "OK");
                    return;
                }
            }

            // AutomationId holds the cost string set in DrawPrizes. A tile without a matched prize
            // has a null AutomationId, which Convert.ToInt32 turns into 0. For example, 300 points
            // against a cost of 500 shows the alert.
            if (PointsHub.i_TotalPoints < Convert.ToInt32(btn.AutomationId))
            {
                // The prize name is used as the title only when the claim check above set it;
                // otherwise the title is "Warning".
                DisplayAlert((string.IsNullOrWhiteSpace(s_Prize) ? "Warning" : s_Prize), "You don't have enough miles to redeem this prize", "OK");
                return;
            }

            // The full prize pair (Id, "Cost;Name", image URL) goes to PointPrizes.
            Navigation.PushAsync(new PointPrizes(dataManager, Options, PointData, kvp_Prize));
        }

        private void Tapped_Tapped(object sender, EventArgs e)
        {
            // The ClassId values were set on the two top-bar grids in the constructor; other
            // values are ignored.
            switch ((sender as Grid).ClassId)
            {
                case "Profile":
                    Navigation.PushAsync(new PointProfile(dataManager, Options, PointData, null));
                    break;
                case "Admin":
                    Navigation.PushAsync(new PointManager(dataManager, Options, PointData, l_AllPrizes));
                    break;
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Stored for DrawPrizes, which sizes its rows from this width; until the first size
            // allocation it is 0.
            d_DeviceWidth = width;

            if (width < height) //If width is less than height, must be portrait
            {
                b_Landscape = false;
            }
            else
            {
                b_Landscape = true;
            }
        }
    }
}
