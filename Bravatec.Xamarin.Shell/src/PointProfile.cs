/*
 * Builds a profile page from a server summary, then adds the signed-in user's remaining monthly
 * gift allowance to it. The constructor decides whose profile is shown and fills mu_CurrentUser
 * and ExtraProfileInfo. GetSummaryAndBio then fetches the bio on a worker thread and builds the
 * whole layout on the main thread. As its last layout step it calls GetGiftByPositionStatus, which
 * chains to CallGetPeriod and GetMonthlyPointAllocationCompleted. That chain sets NoLimitPerMonth
 * and i_PointsRemaining and appends a row to sl_profileContent, which must already hold the built
 * layout. Btn_SendGift_Clicked reads the gc and i_PointsRemaining values this sequence leaves
 * behind.
 */
using System;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using Xamarin.Forms;
using System.Linq;
using System.Threading.Tasks;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// Profile page for either the signed-in user or a colleague; the constructor records whose
    /// profile it is and starts GetSummaryAndBio, which builds the summary, bio and layout.
    /// </summary>
    public class PointProfile : MenuContainerPage
    {
        private DataManager dataManager;
        private Options options;
        /// <summary>
        /// Set during layout to the first matching entry in the signed-in user's multi-level
        /// config. It stays null until then, and also when no entry matches.
        /// </summary>
        private Generic_Configuration gc;
        /// <summary>
        /// Kept only so it can be handed on to RecipientPicker when the search button is used.
        /// </summary>
        private object ph_Parent;

        /// <summary>
        /// The user being viewed. For the own profile this is the signed-in user's object itself;
        /// for a colleague it is a new copy built from the passed summary.
        /// </summary>
        MultiUserExtended mu_CurrentUser;
        /// <summary>
        /// False only when a summary is passed in. It decides whether the picture comes from the
        /// cached own picture or from a per-user fetch.
        /// </summary>
        bool b_ShowLoggedInUser = true;
        /// <summary>
        /// Supplies the displayed name, position and site name, and the site id used for the gift
        /// check. For the own profile only the id, names and position are copied into it.
        /// </summary>
        MultiUserSummary ExtraProfileInfo = new MultiUserSummary();
        Generic_Configuration gc_Biography = new Generic_Configuration();

        /// <summary>
        /// Replaced by a fresh StackLayout during layout. The later points row goes into whichever
        /// instance the field holds at that moment.
        /// </summary>
        StackLayout sl_profileContent = new StackLayout();
        Image img_profileImage;
        int ProfilePictureId { get; set; }

        /// <summary>
        /// Assigned only for the own profile; a colleague's page leaves it at 0, which steers the
        /// title check in GetSummaryAndBio.
        /// </summary>
        int ProfileId { get; set; }

        /// <summary>
        /// Assigned only when viewing a colleague; both stay 0 for the own profile.
        /// </summary>
        int i_ViewedMUID;
        int i_ViewedSiteID;

        /// <summary>
        /// When true, GetMonthlyPointAllocationCompleted skips the subtraction and the points row.
        /// i_PointsRemaining then keeps the full configured allowance.
        /// </summary>
        bool NoLimitPerMonth;
        int i_PointsRemaining;

        public PointProfile(DataManager dm, Options Options, object parent, MultiUserSummary mu_profile = null)
            : base(false)
        {
            Title = "Personal Profile";
            dataManager = dm;
            options = Options;
            ph_Parent = parent;
            BackgroundColor = Color.White;

            // A null summary means the signed-in user is viewing their own profile.
            if (mu_profile == null)
            {
                ProfileId = dataManager.MultiUser.MultiUserId;
                mu_CurrentUser = dataManager.MultiUser;
                ExtraProfileInfo = new MultiUserSummary()
                {
                    MultiUserId = mu_CurrentUser.MultiUserId,
                    Firstname = mu_CurrentUser.Firstname,
                    Surname = mu_CurrentUser.Surname,
                    Position = mu_CurrentUser.Position
                };
            }
            else
            {
                b_ShowLoggedInUser = false;
                ExtraProfileInfo = mu_profile;

                // Copying into a MultiUserExtended lets the rest of the page read one type in both
                // cases. SiteId is carried over so the summary call can pass it.
                mu_CurrentUser = new MultiUserExtended()
                {
                    MultiId = mu_profile.MultiId,
                    MultiUserId = mu_profile.MultiUserId,
                    Firstname = mu_profile.Firstname,
                    Surname = mu_profile.Surname,
                    Position = mu_profile.Position,
                    PositionId = mu_profile.PositionId,
                    SiteId = mu_profile.SiteId
                };

                i_ViewedMUID = mu_CurrentUser.MultiUserId;
                // SiteId is nullable; a profile with no site leaves i_ViewedSiteID at 0.
                i_ViewedSiteID = mu_CurrentUser.SiteId.GetValueOrDefault();
            }

            // Started without awaiting, so the constructor returns an empty page and Content is
            // filled in later.
            GetSummaryAndBio();
        }

        /// <summary>
        /// Fetches the summary and bio, then builds the page on the main thread. Exceptions thrown
        /// while fetching land in the catch below and show an alert. A call that fails without
        /// throwing, or returns no payload, leaves the page empty and shows no alert.
        /// </summary>
        private async void GetSummaryAndBio()
        {
            try
            {
                await Task.Run(async () =>
                {
                    (bool success, MultiUserSummaryProfile ms_Summary) = Task.Run(async () =>
                    {
                        // A site id of 0 is passed as null, and string.Format writes null as
                        // nothing. For example, user 12 with site 0 becomes
                        // "MultiUserId=12&SiteId=". A null SiteId is formatted the same way.
                        return await dataManager.api.CallApiAsync<MultiUserSummaryProfile>(string.Format("/v1/points/SummaryAndBio?MultiUserId={0}&SiteId={1}", mu_CurrentUser.MultiUserId, mu_CurrentUser.SiteId == 0 ? null : mu_CurrentUser.SiteId));
                    }).Result;

                    if (success && ms_Summary != null)
                    {
                        // The controls are created and assigned to Content inside this block,
                        // which runs on the main thread.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // Gives "My User Profile" for the own profile. For a colleague
                            // ProfileId is 0, so the result is the text with a leading space.
                            Title = (ProfileId == dataManager.MultiUser.MultiUserId ? "My" : "") + " User Profile";

                            Grid grid = new Grid();
                            // Rows, top to bottom: the picture and name sized to content, the
                            // scrolling details filling the remaining space, and a fixed 65-unit
                            // button bar.
                            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(65, GridUnitType.Absolute) });

                            Grid gridProfileAndPosition = new Grid { Padding = 10 };
                            gridProfileAndPosition.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                            img_profileImage = new Image { HeightRequest = 150, WidthRequest = 150 };

                            // The own profile uses the cached PointsHub picture and falls back to
                            // the bundled placeholder when that is blank.
                            if (b_ShowLoggedInUser == true)
                            {
                                if (String.IsNullOrWhiteSpace(PointsHub.MyProfilePicture))
                                {
                                    img_profileImage.Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.PersonPlaceholder.png");
                                }
                                else
                                {
                                    img_profileImage.Source = PointsHub.MyProfilePicture;
                                }
                            }
                            else
                            {
                                // The placeholder is set first. GetCurrentUserProfilePicture then
                                // swaps in the colleague's picture, if the server has one, before
                                // this block continues.
                                img_profileImage.Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.PersonPlaceholder.png");
                                GetCurrentUserProfilePicture();
                            }

                            Label lable_Name = new Label()
                            {
                                Text = ExtraProfileInfo.Firstname + " " + ExtraProfileInfo.Surname,
                                FontSize = 18,
                                FontAttributes = FontAttributes.Bold,
                                VerticalTextAlignment = TextAlignment.Center,
                                HorizontalTextAlignment = TextAlignment.Center,
                                TextColor = dataManager.Options.DarkText
                            };

                            Label lable_Position = new Label()
                            {
                                Text = ExtraProfileInfo.Position,
                                FontSize = 16,
                                VerticalTextAlignment = TextAlignment.Center,
                                HorizontalTextAlignment = TextAlignment.Center,
                                TextColor = dataManager.Options.DarkText
                            };

                            StackLayout sl_ImageAndName = new StackLayout()
                            {
                                VerticalOptions = LayoutOptions.Center,
                                HorizontalOptions = LayoutOptions.Center                                
                            };

                            sl_ImageAndName.Children.Add(img_profileImage);
                            sl_ImageAndName.Children.Add(lable_Name);
                            sl_ImageAndName.Children.Add(lable_Position);
                            
                            gridProfileAndPosition.Children.Add(sl_ImageAndName, 0, 0);
                            grid.Children.Add(gridProfileAndPosition);

                            sl_profileContent = new StackLayout
                            {
                                Orientation = StackOrientation.Vertical,
                                Padding = 20,
                                Spacing = 15
                            };

                            Label label_Location = new FontLabel
                            {
                                Text = "Location",
                                FontAttributes = FontAttributes.Bold,
                                FontFamily = options.PointsPageFontFamily,
                                TextColor = dataManager.Options.DarkText
                            };

                            // Shows "No Site" whenever SiteName is null.
                            Label label_LocationVal = new FontLabel
                            {
                                FontFamily = options.PointsPageFontFamily,
                                Text = ExtraProfileInfo?.SiteName != null ? ExtraProfileInfo?.SiteName : "No Site",
                                TextColor = dataManager.Options.DarkText
                            };

                            BoxView boxView1 = new BoxView
                            {
                                HeightRequest = 2,
                                BackgroundColor = Color.Gray,
                                Opacity = 0.8
                            };

                            Label label_Biography = new FontLabel
                            {
                                Text = HelperMethods.GetTranslationText("Biography", dataManager),
                                FontAttributes = FontAttributes.Bold,
                                FontFamily = options.PointsPageFontFamily,
                                TextColor = dataManager.Options.DarkText
                            };

                            // A blank or whitespace-only bio is shown as "Bio not set".
                            Label label_BiographyVal = new FontLabel
                            {
                                FontFamily = options.PointsPageFontFamily,
                                Text = ms_Summary != null && !string.IsNullOrWhiteSpace(ms_Summary.Bio) ? ms_Summary.Bio : "Bio not set",
                                TextColor = dataManager.Options.DarkText
                            };

                            BoxView boxView2 = new BoxView
                            {
                                HeightRequest = 2,
                                BackgroundColor = Color.Gray,
                                Opacity = 0.8
                            };

                            Button btn_SendGift = new FontButton
                            {
                                ClassId = "Gift",
                                Text = "Send Gift",
                                BorderWidth = 2,
                                BorderColor = Color.FromHex("3ACBB0"),
                                BackgroundColor = Color.White,
                                TextColor = Color.FromHex("3ACBB0"),
                                FontFamily = options.PointsPageFontFamily
                            };

                            // A null gc here is caught later by the guard in Btn_SendGift_Clicked,
                            // which refuses to send.
                            gc = dataManager.MultiUser.GenericConfigMultiLevel.FirstOrDefault(w => w.Generic_Configuration_Key_Id == 879); // Gift Points

                            sl_profileContent.Children.Add(label_Location);
                            sl_profileContent.Children.Add(label_LocationVal);
                            sl_profileContent.Children.Add(boxView1);
                            sl_profileContent.Children.Add(label_Biography);
                            sl_profileContent.Children.Add(label_BiographyVal);
                            sl_profileContent.Children.Add(boxView2);
                            // The gift button appears only for someone else's profile, when the
                            // signed-in user has a site and both users share it. For example,
                            // sites 4 and 4 show the button, while a viewed site of null hides it.
                            if (mu_CurrentUser.MultiUserId != dataManager.MultiUser.MultiUserId && dataManager.MultiUser.SiteId != null && ExtraProfileInfo.SiteId == dataManager.MultiUser.SiteId)
                                sl_profileContent.Children.Add(btn_SendGift);

                            var sv_SearchContent = new ScrollView();
                            sv_SearchContent.Content = sl_profileContent;

                            grid.Children.Add(sv_SearchContent, 0, 1);

                            // A bottom bar with two equal-width columns.
                            Grid grid2 = new Grid() { BackgroundColor = Color.Yellow };
                            grid2.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                            grid2.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                            // The ClassId values, not the variable names, drive Btn_Clicked. This
                            // button carries "Stats" and btn_Profile carries "Search".
                            Button btn_Search = new FontButton
                            {
                                ClassId = "Stats",
                                Text = "STATS",
                                BackgroundColor = Color.Yellow,
                                TextColor = Color.Black,
                                FontFamily = options.PointsPageFontFamily
                            };

                            Button btn_Profile = new FontButton
                            {
                                ClassId = "Search",
                                Text = "SEARCH USERS",
                                BackgroundColor = Color.Yellow,
                                TextColor = Color.Black,
                                FontFamily = options.PointsPageFontFamily
                            };

                            // A colleague's page shows only the search button, spanning both
                            // columns. The own profile shows search on the left and stats on the
                            // right.
                            if (mu_CurrentUser.MultiUserId != dataManager.MultiUser.MultiUserId)
                            {
                                grid2.Children.Add(btn_Profile, 0, 2, 0, 1);
                            }
                            else
                            {
                                grid2.Children.Add(btn_Profile);
                                grid2.Children.Add(btn_Search, 1, 0);
                            }

                            grid.Children.Add(grid2, 0, 2);

                            // Content must be set before the gift chain runs, because that chain
                            // appends to sl_profileContent.
                            Content = grid;

                            // only getting the one that matter
                            GetGiftByPositionStatus();

                            // The handlers are attached only after the gift chain has returned, so
                            // no button reacts before i_PointsRemaining is set.
                            btn_SendGift.Clicked += Btn_SendGift_Clicked;
                            btn_Search.Clicked += Btn_Clicked;
                            btn_Profile.Clicked += Btn_Clicked;
                        });
                    }
                });

                return;
            }

            catch (Exception ex)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("Notice", "Unable to retrieve profile data", "OK");
                });
            }
        }

        /// <summary>
        /// Asks the server whether gifting has no monthly limit and, on success, moves on to the
        /// period points. Exceptions from here or from CallGetPeriod are caught and dropped, so the
        /// remaining-points row simply does not appear.
        /// </summary>
        private void GetGiftByPositionStatus()
        {
            try
            {
                (bool success, bool giftMonthly) = Task.Run(async () =>
               {
                   return await dataManager.api.CallApiAsync<bool>("/v1/points/GiftByPosition");
               }).Result;

                if (success)
                {
                    NoLimitPerMonth = giftMonthly;

                    CallGetPeriod();
                }

                return;
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        /// <summary>
        /// Fetches the current period's point entries and passes them on only on success. It has no
        /// catch of its own, so errors surface in GetGiftByPositionStatus.
        /// </summary>
        private void CallGetPeriod()
        {
            (bool success, LeaguePointsPeriod result) = Task.Run(async () =>
            {
                return await dataManager.api.CallApiAsync<LeaguePointsPeriod>("/v1/points/GetPeriodPoints");
            }).Result;

            if (success)
                GetMonthlyPointAllocationCompleted(result);

            return;
        }

        /// <summary>
        /// Starts from the configured allowance and subtracts each current-period entry, clamping
        /// at zero. For example, 500 less 120 and 200 leaves 180, while entries totalling 600 give
        /// -100, which becomes 0.
        /// </summary>
        private void GetMonthlyPointAllocationCompleted(LeaguePointsPeriod p_result)
        {
            var collection = p_result.currentPeriodLeaguePoints;

            // get points available to send per month
            i_PointsRemaining = Convert.ToInt32(gc.Value);

            // With no limit, no row is added and the full allowance remains in i_PointsRemaining.
            if (!NoLimitPerMonth)
            {
                if (collection.Count > 0)
                {
                    foreach (var item in collection)
                    {
                        i_PointsRemaining = i_PointsRemaining - item.Value;
                    }

                    if (i_PointsRemaining < 0) i_PointsRemaining = 0;
                }

                // The row is built on the main thread and appended below the existing content.
                Device.BeginInvokeOnMainThread(() =>
                {
                    var stackLayoutPointsRemaining = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 4, HorizontalOptions = LayoutOptions.Center };

                    var pointsRemaining = new Label { Text = "0", FontAttributes = FontAttributes.Bold, WidthRequest = 50, FontFamily = dataManager.Options.PointsPageFontFamily, TextColor = dataManager.Options.DarkText };
                    pointsRemaining.Text = i_PointsRemaining.ToString();

                    var pointsRemainingText = new Label { FontFamily = dataManager.Options.PointsPageFontFamily, Text = "miles remaining to gift this month", TextColor = dataManager.Options.DarkText };

                    stackLayoutPointsRemaining.Children.Add(pointsRemaining);
                    stackLayoutPointsRemaining.Children.Add(pointsRemainingText);

                    sl_profileContent.Children.Add(stackLayoutPointsRemaining);
                });
            }
        }

        /// <summary>
        /// Routes both bar buttons by ClassId. Search opens a recipient picker, and Stats opens
        /// individual stats.
        /// </summary>
        void Btn_Clicked(object sender, EventArgs e)
        {
            var button = sender as Button;

            switch (button.ClassId)
            {
                case "Search":
                    RecipientPicker rp = new RecipientPicker(dataManager, this, null, true, ph_Parent);
                    rp.Title = "Select profile";

                    Navigation.PushAsync(rp, true);
                    break;

                case "Stats":
                    // Always shows the signed-in user's own stats, matching the fact that the
                    // Stats button is added only on the own profile.
                    Navigation.PushAsync(new StatsIndividual(dataManager, this, dataManager.MultiUser.MultiUserId, dataManager.MultiUser.UserName, dataManager.MultiUser.Position, true), true);
                    break;
            }
        }

        /// <summary>
        /// Loads the viewed user's profile data and replaces the placeholder only when a non-blank
        /// picture value comes back. Any failure leaves the placeholder in place.
        /// </summary>
        void GetCurrentUserProfilePicture()
        {
            try
            {
                (bool success, Profile profile) = Task.Run(async () =>
                {
                    return await dataManager.api.CallApiAsync<Profile>(string.Format("/v1/profile/ProfileData?MultiUserId={0}", mu_CurrentUser.MultiUserId));
                }).Result;

                if (success)
                {
                    if (profile != null && !String.IsNullOrWhiteSpace(profile.ProfilePicValue))
                    {
                        img_profileImage.Source = profile.ProfilePicValue;
                    }
                }

                return;
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Opens the gift page for the viewed user unless the allowance check below refuses.
        /// </summary>
        async void Btn_SendGift_Clicked(object sender, EventArgs e)
        {
            // Sending is refused when no gift allowance is configured or none of it remains.
            // Example: with 500 allowed, 499 remaining passes but 0 is refused.
            if (gc == null || i_PointsRemaining <= 0)
            {
                await DisplayAlert("Warning", "Unfortunately, you don't have enough miles to send a gift this month", "OK");
                return;
            }

            await Navigation.PushAsync(new PointsGift(dataManager, options, ExtraProfileInfo));
        }
    }
}
