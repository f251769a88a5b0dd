/*
 * Builds and runs a user profile page: a header card with picture, name, position, start date or
 * length of service and bio, plus optional progress, promotions, discount and badge sections. The
 * constructor builds the fixed layout and starts two loads without awaiting them, so they may
 * finish in either order. CallProfileData fetches the profile and then runs DrawPage on the UI
 * thread, which fetches audit and picture data, fills the header and hands off to
 * DrawAdditionalElements. CallBadgeData fetches badges and GetLookupTitleReferences merges site
 * overrides before DrawBadges lays them out. Tapping the own picture runs a pick, upload and
 * finish sequence that shares isUploading and fileUpload across its methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bravatec.Xamarin.Forms;
using Enums = Bravatec.Xamarin.Forms.Enums;
using Xamarin.Forms;
using System.IO;
using Plugin.Media.Abstractions;
using System.Threading.Tasks;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using FFImageLoading.Svg.Forms;
using FFImageLoading.Forms;
using Bravatec.Xamarin.Shell.Controllers;
using Bravatec.Xamarin.Forms.Menu;
using Bravatec.Xamarin.Shell.Controls.Widgets;
using Descendant = Bravatec.Core.Models.Api.Authorisation.Descendant;
using PathwayCollection = Bravatec.Core.Models.Api.Pathway.PathwayCollection;
using Position = Bravatec.Core.Models.Onboarding.ThirdParty.Position;

namespace Bravatec.Xamarin.Shell
{
    public class UserProfile : MenuContainerPage
    {
        /// <summary>
        /// Shared context for every request, translation and style lookup on this page; the
        /// constructor sets it and it is never reassigned.
        /// </summary>
        private DataManager DataManager;
        readonly ScrollView sv_info;
        StackLayout sl_Public;
        StackLayout sl_Private;
        Label name;
        Label jobDescription;
        Label startDate;
        Frame bioFrame;
        Grid fr_Badges;
        internal FontLabel lbl_Bio;
        Grid mainGrid, bioGrid;
        readonly ActivityIndicator imageLoader;
        ActivityIndicator pictureLoader;
        SvgCachedImage editButton;
        readonly bool hasSearchBar;
        /// <summary>
        /// Id of the user being shown. The constructor sets it once and every profile, badge and
        /// picture request uses it.
        /// </summary>
        private int ProfileId { get; set; }
        /// <summary>
        /// Starts as the translated "Not set" text and is replaced by the server bio in
        /// CallProfileData. DrawPage shows it, and the edit page receives it.
        /// </summary>
        internal string ProfileBio { get; set; }
        internal MultiUser MultiUser { get; set; }
        private int ProfilePictureId { get; set; }
        /// <summary>
        /// Checked by the picture tap handler so a second pick is refused while an upload runs; the
        /// upload completion and failure paths set it back to false.
        /// </summary>
        private bool isUploading { get; set; }
        bool editMode = false, hasDrawnProducts = false;
        readonly bool hasMessageButton, hasEditPermission;
        readonly TapGestureRecognizer changeProfilePictureTap = new TapGestureRecognizer();
        readonly TapGestureRecognizer ImageTap = new TapGestureRecognizer(), BadgeTap = new TapGestureRecognizer();
        CachedImage changeProfilePictureWin, changeProfilePicture;
        Bravatec.Xamarin.Forms.ImageCircle profilePicture;
        CachedImage imageOverlay;
        readonly Button btn_ManageAccount = new Button();
        FileUpload fileUpload;
        ActivityIndicator userInfoActivityIndicator;
        /// <summary>
        /// Descendant entries; nothing on this page reads or writes this list.
        /// </summary>
        List<Descendant> Descendants;
        List<ProductsUsed> ProductsUsed { get; set; } = new List<ProductsUsed>();
        List<ValidProduct> ValidProducts { get; set; } = new List<ValidProduct>();
        readonly List<Editor> EditableInfo = new List<Editor>();
        /// <summary>
        /// Raw badge list and related lookups; l_AllBadges holds the server result, and
        /// l_BadgesToReturn holds the merged entries that both badge tabs draw from.
        /// </summary>
        readonly List<CampusBadges> l_MIRIVOBadgeData = new List<CampusBadges>();
        /// <summary>
        /// Only appended to in GetLookupTitleReferences; nothing here clears it, so each run of
        /// that method adds its entries again.
        /// </summary>
        readonly List<AppMIRIVOBadgeData> l_BadgesToReturn = new List<AppMIRIVOBadgeData>();
        readonly List<Generic_Configuration> l_BadgeTitles = new List<Generic_Configuration>();
        List<AppMIRIVOBadgeData> l_AllBadges = new List<AppMIRIVOBadgeData>();
        Grid fr_DisplayBadges { get; set; }
        private object _parentPage { get; set; }
        double ProfileTopHeight = 120d;
        Position userPosition;
        ILoadingOverlayControl _overlayController;
        /// <summary>
        /// Resolved from the DependencyService on first use and cached in the backing field; it
        /// stays null when no implementation is registered, which the manage-account handler
        /// checks.
        /// </summary>
        public ILoadingOverlayControl OverlayController => _overlayController ??= DependencyService.Get<ILoadingOverlayControl>();
        /// <summary>
        /// Filled in DrawAdditionalElements in legend order and read by
        /// CanvasViewCourses_PaintSurface. That order sets the order of the pie segments.
        /// </summary>
        readonly List<Status> l_currentSummaryStatus = new List<Status>();
        StackLayout sl_FilterList { get; set; }
        FontLabel fl_MyBadges { get; set; }
        FontLabel fl_AllBadges { get; set; }
        /// <summary>
        /// Section switches set once in the constructor from the multi-level generic configuration;
        /// none of them changes after that.
        /// </summary>
        bool ShowPathwayProgress, ShowPromotions, ShowTallavanDiscount, ShowCourseProgress;
        internal List<Generic_Configuration> bioConfigs { get; set; }
        private List<AuditTrailSummary> l_AuditData { get; set; }
        bool CompanyOnlyBadges = false;
        internal List<Generic_Configuration> config { get; set; }

        /// <summary>
        /// Takes an optional profile id, where null means the signed-in user, and an optional
        /// parent page that is told the new picture URL after an upload. The layout is built
        /// synchronously, and the profile and badge loads start at the end without being awaited.
        /// </summary>
        public UserProfile(DataManager dataManager, int? profileId = null, object parentPage = null): base(false)
        {
            DataManager = dataManager;

            // A missing id falls back to the signed-in user, so every own-profile check below
            // compares equal.
            if (!profileId.HasValue)
            {
                profileId = DataManager.MultiUser.MultiUserId;
            }

            // Each flag needs a UserProfileSections entry whose value matches the literal section
            // name, and the profile must also be the signed-in user's own. Another user's profile
            // therefore never shows progress, pathway or promotions sections.
            ShowCourseProgress = dataManager.MultiUser.GenericConfigMultiLevel.Any(a => a.Generic_Configuration_Key_Id == (int)Enums.GenericConfigType.UserProfileSections && a.Value == "Course Progress") && profileId == DataManager.MultiUser.MultiUserId;
            ShowPathwayProgress = dataManager.MultiUser.GenericConfigMultiLevel.Any(a => a.Generic_Configuration_Key_Id == (int)Enums.GenericConfigType.UserProfileSections && a.Value == "Pathway Progress") && profileId == DataManager.MultiUser.MultiUserId;
            ShowPromotions = dataManager.MultiUser.GenericConfigMultiLevel.Any(a => a.Generic_Configuration_Key_Id == (int)Enums.GenericConfigType.UserProfileSections && a.Value == "Promotions") && profileId == DataManager.MultiUser.MultiUserId;
            // Uses a separate configuration key that must hold the value "1", and like the flags
            // above it applies only on the user's own profile.
            ShowTallavanDiscount = dataManager.MultiUser.GenericConfigMultiLevel.Any(a => a.Generic_Configuration_Key_Id == (int)Enums.GenericConfigType.TALLAVANHideUniformDiscountWidget && a.Value == "1") && profileId == DataManager.MultiUser.MultiUserId;

            // Default bio shown when the server returns no bio or a bio reading "not set".
            ProfileBio = HelperMethods.GetTranslationText("Not set", DataManager);
            _parentPage = parentPage;

            NavigationPage.SetHasBackButton(this, DataManager.Options.ShowNavbarButtons);
            NavigationPage.SetHasNavigationBar(this, DataManager.Options.ShowNavBarMenu);

            BackgroundColor = dataManager.Options.PageBackground;

            hasMessageButton = hasMessageButton && (profileId != DataManager.MultiUser.MultiUserId);
            // Editing needs the user's own profile, and it is turned off for the one MultiId value
            // listed here even on the user's own profile.
            hasEditPermission = profileId == DataManager.MultiUser.MultiUserId && DataManager.MultiUser.MultiId != 93691;

            // Safe to read .Value because the null case was replaced by the signed-in user's id
            // above.
            ProfileId = profileId.Value;

            Title = HelperMethods.GetTranslationText("User Profile", DataManager);

            double imageWidth, imageHeight;
            // The picture is a 150 by 150 circle. The grids below use half of that, 75, as a row
            // height so the picture straddles the top edge of the bio card.
            imageHeight = imageWidth = 150d;

            // Rows 0 and 1 are 75 each and hold the picture. The bio card spans rows 1 and 2,
            // progress goes in row 3, promotions in row 4, the discount widget in row 6, the badge
            // header in row 7 and the badge grid in row 8.
            mainGrid = new Grid()
            {
                Margin = new Thickness(5, 15, 5, 5),
                BackgroundColor = Color.Transparent,
                ColumnSpacing = 0,
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(imageHeight / 2, GridUnitType.Absolute) },
                    new RowDefinition { Height = new GridLength(imageHeight / 2, GridUnitType.Absolute) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                }
            };

            var profileTopGrid = new Grid
            {
                BackgroundColor = Color.Transparent,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(imageHeight / 2, GridUnitType.Absolute) },
                    new RowDefinition { Height = new GridLength(imageHeight / 2, GridUnitType.Absolute) },
                }
            };

            // Shows a bundled placeholder until DrawPage finds a picture path or an upload
            // completes.
            profilePicture = new Bravatec.Xamarin.Forms.ImageCircle
            {
                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.PersonPlaceholder.png"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFill,
                ClassId = "unchanged",
                BorderColor = Color.White,
                BorderWidth = 2,
                WidthRequest = imageWidth,
                HeightRequest = imageHeight,
                DownsampleToViewSize = true,
                AutomationId = "prf_ProfilePicture"
            };
            // Spans both 75-unit rows so the 150-unit circle is centred across them.
            profileTopGrid.Children.Add(profilePicture, 0, 1, 0, 2);

            // Only the user's own profile gets the tap that starts the picture change flow.
            if (hasEditPermission)
            {
                profilePicture.GestureRecognizers.Add(changeProfilePictureTap);
                changeProfilePictureTap.Tapped += ChangeProfilePictureTap_Tapped;
            }

            // Shares the picture's cell and stays hidden until TogglePictureUploadIndicator(true)
            // runs during an upload.
            pictureLoader = new ActivityIndicator
            {
                Color = Color.White,
                IsRunning = false,
                IsVisible = false,
                HeightRequest = 30,
                WidthRequest = 30,
            };

            profileTopGrid.Children.Add(pictureLoader, 0, 1, 0, 2);

            // Running from the start over the picture area, and hidden at the end of DrawPage once
            // the header text is filled.
            userInfoActivityIndicator = new ActivityIndicator
            {
                Color = dataManager.Options.ActivityIndicatorColor,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                IsRunning = true
            };

            profileTopGrid.Children.Add(userInfoActivityIndicator, 0, 1, 0, 2);

            var bioTopGrid = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 5
            };

            // The three header labels hold a single space until DrawPage writes the name, position
            // and start date.
            name = new FontLabel
            {
                Text = " ",
                FontFamily = dataManager.Options.TextFamilyBold,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = dataManager.Options.LargeTextSize,
                Margin = new Thickness(0, 10, 0, 10),
            };
            bioTopGrid.Children.Add(name);

            jobDescription = new FontLabel
            {
                Text = " ",
                FontFamily = dataManager.Options.TextFamily,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = dataManager.Options.PrimaryTextSize,
            };
            bioTopGrid.Children.Add(jobDescription);

            startDate = new FontLabel
            {
                Text = " ",
                FontFamily = dataManager.Options.TextFamilyLight,
                TextColor = dataManager.Options.CaptionTextColor,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = dataManager.Options.PrimaryTextSize,
                Margin = new Thickness(0, 0, 0, 10),
            };
            bioTopGrid.Children.Add(startDate);

            // Row 0 is a 75-unit spacer under the lower half of the picture. Row 1 holds the name
            // block, row 2 the Bio heading and edit icon, row 3 the bio text and row 4 the
            // manage-account button.
            bioGrid = new Grid
            {
                RowSpacing = 0,
                Margin = 5,

                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(imageHeight / 2, GridUnitType.Absolute) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                }
            };

            // A light gray box with a white box inset by 1 on top gives the card a 1-unit border.
            // Both span all five rows so the border wraps every section.
            bioGrid.Children.Add(new BoxView
            {
                Color = Color.LightGray,
                CornerRadius = 5,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
            }, 0, 1, 0, 5);

            bioGrid.Children.Add(new BoxView
            {
                Color = Color.White,
                CornerRadius = 5,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Margin = 1
            }, 0, 1, 0, 5);

            bioGrid.Children.Add(bioTopGrid, 0, 1);

            // Divider drawn at the bottom of row 1, between the name block and the Bio heading.
            bioGrid.Children.Add(new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = Color.LightGray,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
            }, 0, 1);

            if (hasEditPermission)
            {
                // Divider under the bio text, added only when the manage-account button below it
                // exists.
                bioGrid.Children.Add(new BoxView
                {
                    HeightRequest = 1,
                    BackgroundColor = Color.LightGray,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.End,
                }, 0, 3);

                // Replaces the field's initial Button. A readonly field can still be assigned in
                // the constructor, so on other users' profiles the unused initial button stays in
                // place.
                btn_ManageAccount = new Button
                {
                    Text = HelperMethods.GetTranslationText("Manage your account", DataManager),
                    TextColor = dataManager.Options.ButtonText,
                    BackgroundColor = dataManager.Options.ButtonBackground,
                    CornerRadius = 5,
                    Margin = new Thickness(20, 15, 20, 20),
                    AutomationId = "prf_ManageAccountButton"
                };

                btn_ManageAccount.Clicked += (sender, e) =>
                {
                    // Shows the transfer overlay only when it is available and not already shown,
                    // so repeated taps do not stack the overlay text.
                    if (OverlayController != null && !OverlayController.IsOverlayVisible())
                    {
                        OverlayController.ShowOverlay();
                        OverlayController.ChangeOverlayText(HelperMethods.GetTranslationText("Transferring to your account page", DataManager));

                        // The timer callback returns false, so it runs once and hides the overlay
                        // 3 seconds later whether or not navigation has finished.
                        Device.StartTimer(TimeSpan.FromSeconds(3), () =>
                        {
                            OverlayController.HideOverlay();

                            return false;
                        });
                    }
                    
                    var deviceId = Plugin.DeviceInfo.CrossDeviceInfo.Current.Id;
                    var deviceType = Device.RuntimePlatform;
                    // The saved API token is stored encrypted and is decrypted with this device's
                    // id before use.
                    var EncryptedToken = DependencyService.Get<ISettingsManager>().Load("ApiAuthToken");
                    var token = DependencyService.Get<ISettingsManager>().DecryptToken(EncryptedToken, deviceId);

                    // The decrypted token, the device id and the runtime platform name are passed
                    // as query parameters to the account page, which AccountsSecurity opens.
                    var url = $"https://account.profilehub.example/Security?-Account%2FAccess&Token={token}&DeviceId={deviceId}&DeviceType={deviceType}";
                    var accountsSecurity = new AccountsSecurity(url);
                    Navigation.PushAsync(accountsSecurity);
                };

                bioGrid.Children.Add(btn_ManageAccount, 0, 4);
            }

            // Bio heading, placed in row 2 where the edit icon also sits at the right end.
            bioGrid.Children.Add(new FontLabel
            {
                Text = HelperMethods.GetTranslationText("Bio", DataManager),
                Margin = new Thickness(15, 25, 0, 0),
                FontFamily = dataManager.Options.TextFamilyBold,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = dataManager.Options.PrimaryTextSize,
            }, 0, 2);

            if (hasEditPermission)
            {
                editButton = new SvgCachedImage()
                {
                    HeightRequest = 35,
                    WidthRequest = 35,
                    Source = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.EditIconBlack.svg"),
                    Margin = new Thickness(0, 15, 15, 0),
                    IsVisible = true,
                    IsEnabled = true,
                    Aspect = Aspect.AspectFill,
                    HorizontalOptions = LayoutOptions.End,
                    AutomationId = "prf_EditButton"
                };

                // Shares row 2 with the Bio heading; HorizontalOptions End keeps it on the right.
                bioGrid.Children.Add(editButton, 0, 2);

                editButton.GestureRecognizers.Add(ImageTap);
                // Tapping the icon pushes the bio edit page through EditButtonClick.
                ImageTap.Tapped += EditButtonClick;
            }

            // A transparent 100-unit box sits behind the bio label, so row 3 keeps that height
            // even when the bio text is empty or one line.
            bioGrid.Children.Add(new BoxView { HeightRequest = 100, BackgroundColor = Color.Transparent, HorizontalOptions = LayoutOptions.Fill }, 0, 3);
            lbl_Bio = new FontLabel
            {
                Text = "",
                FontFamily = dataManager.Options.TextFamily,
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                FontSize = dataManager.Options.PrimaryTextSize,
                BackgroundColor = Color.White,
                Margin = new Thickness(15, 5, 15, 5),
                LineHeight = 1.5,
            };
            bioGrid.Children.Add(lbl_Bio, 0, 3);

            // The card spans main rows 1 and 2; its own 75-unit first row lines up with the lower
            // half of the picture.
            mainGrid.Children.Add(bioGrid, 0, 1, 1, 3);

            // Added after the bio card so the picture and its spinners draw on top of the card
            // where they overlap.
            mainGrid.Children.Add(profileTopGrid, 0, 1, 0, 2);

            imageLoader = new ActivityIndicator
            {
                Color = DataManager.Options.ActivityIndicatorColor,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };

            if (ShowTallavanDiscount)
            {
                // Goes in row 6 only when the discount flag is set for the user's own profile.
                mainGrid.Children.Add(new DiscountsWidget(dataManager), 0, 6);
            }

            // A MultiDisableBadges entry with the value "1" removes the whole badge section and
            // skips the badge request further down.
            var excludeBadges = (dataManager?.MultiUser != null && dataManager.MultiUser.GenericConfigMultiLevel.Any(a => a.Generic_Configuration_Key_Id == (int)Enums.GenericConfigType.MultiDisableBadges && a.Value == "1"));

            if (!excludeBadges)
            {
                // Row 7 container. It first shows a "Retrieving Badge data" placeholder and later
                // gets the My and All filter labels when badges arrive.
                fr_Badges = new Grid
                {
                    IsVisible = true,
                    BackgroundColor = Color.White,
                    Margin = 5,
                    Padding = new Thickness(0, 10, 0, 10),
                };

                mainGrid.Children.Add(fr_Badges, 0, 7);

                sl_FilterList = new StackLayout
                {
                    Margin = new Thickness(10, 5, 5, 5),
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 15
                };

                // "My" starts in the selected colour, which is Primary when Primary equals
                // AltPrimary and AltPrimary otherwise. "All" starts in Secondary, and
                // BadgeTap_Tapped swaps these colours.
                fl_MyBadges = new FontLabel
                {
                    ClassId = "My",
                    Text = HelperMethods.GetTranslationText("My Badges", DataManager),
                    TextColor = DataManager.Options.Primary == DataManager.Options.AltPrimary ? DataManager.Options.Primary : DataManager.Options.AltPrimary,
                    FontFamily = DataManager.Options.TextFamilyBold,
                    FontSize = dataManager.Options.LargeTextSize,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    AutomationId = "prf_MyBadgesButton",
                };
                sl_FilterList.Children.Add(fl_MyBadges);
                // Both labels share one recognizer, and the handler tells them apart by sender and
                // ClassId.
                fl_MyBadges.GestureRecognizers.Add(BadgeTap);

                fl_AllBadges = new FontLabel()
                {
                    ClassId = "All",
                    Text = HelperMethods.GetTranslationText("All Badges", DataManager),
                    TextColor = DataManager.Options.Secondary,
                    FontFamily = DataManager.Options.TextFamilyBold,
                    FontSize = dataManager.Options.LargeTextSize,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    AutomationId = "prf_AllBadgesButton",
                };
                sl_FilterList.Children.Add(fl_AllBadges);
                fl_AllBadges.GestureRecognizers.Add(BadgeTap);
                // Attached once for the shared recognizer, so each tap on either label runs the
                // handler a single time.
                BadgeTap.Tapped += BadgeTap_Tapped;

                fr_Badges.Children.Clear();

                fr_Badges.Children.Add(new FontLabel
                {
                    Text = HelperMethods.GetTranslationText("Retrieving Badge data", DataManager),
                    TextColor = DataManager.Options.DarkText,
                    FontFamily = DataManager.Options.TextFamily,
                    FontSize = dataManager.Options.SecondaryTextSize,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                });

                // Row 8 grid, hidden until DrawBadges has something to show.
                fr_DisplayBadges = new Grid
                {
                    IsVisible = false,
                    BackgroundColor = Color.White,
                    Margin = 5,
                    Padding = new Thickness(0, 10, 0, 10),
                };

                mainGrid.Children.Add(fr_DisplayBadges, 0, 8);
            }

            // With a background image the scroll view is layered over an image that fills the
            // page; otherwise the scroll view is the whole content.
            if (dataManager.Options.ProfileBackgroundImageSource != null)
            {
                Grid backgroundHolder = new Grid();
                backgroundHolder.Children.Add(new Image { Source = dataManager.Options.ProfileBackgroundImageSource, Aspect = Aspect.AspectFill });
                backgroundHolder.Children.Add(new ScrollView { Content = mainGrid, IsClippedToBounds = true });

                if (!excludeBadges)
                {
                    // Makes the badge header see-through so the background image shows behind it.
                    sl_FilterList.BackgroundColor = Color.Transparent;
                    fr_Badges.BackgroundColor = Color.Transparent;
                }

                Content = backgroundHolder;
            } else
            {
                Content = new ScrollView { Content = mainGrid, IsClippedToBounds = true };
            }
           

            // Both loads are async void and not awaited, so the constructor returns at once and
            // the page fills in as each load completes.
            CallProfileData();

            if (!excludeBadges)
            {
                CallBadgeData();
            }
        }

        /// <summary>
        /// Runs the profile request on a worker thread and stores the user, picture id, position
        /// and bio in fields. It then queues DrawPage on the UI thread in every case, whether the
        /// call succeeds, fails or throws, so the header is always drawn, with defaults if needed.
        /// </summary>
        async void CallProfileData()
        {
            await Task.Run(async () =>
            {
                try
                {
                    // Returns a tuple of a success flag and the payload. Position=true asks for
                    // the user's position so DrawPage can prefer it over audit data.
                    var ProfileData = await DataManager.api.CallApiAsync<Profile>($"/v1/profile/ProfileData?MultiUserId={this.ProfileId}&Position=true");

                    if (ProfileData.Item1)
                    {
                        MultiUser = ProfileData.Item2.mu_Profile;
                        ProfilePictureId = ProfileData.Item2.ProfilePictureId;
                        // Overwrites the shared site list on DataManager; DrawPage searches this
                        // list to build the site suffix.
                        DataManager.l_Sites = ProfileData.Item2.l_Sites;

                        userPosition = ProfileData.Item2.p_Position;

                        if (ProfileData.Item2.Bio != null)
                        {
                            ProfileBio = ProfileData.Item2.Bio.Value;
                            bioConfigs = new List<Generic_Configuration>();
                            bioConfigs.Add(ProfileData.Item2.Bio);

                            // A bio stored as "not set" in any letter case is replaced by the
                            // translated default text.
                            if (ProfileBio.ToLower() == "not set")
                                ProfileBio = HelperMethods.GetTranslationText("Not set", DataManager);
                        }
                    }

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DrawPage();
                    });
                }
                catch (Exception ex)
                {
                    // The exception is not shown; the page is drawn with whatever fields were set
                    // before the failure.
                    var s_ex = ex.ToString();
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DrawPage();
                    });
                }
            });
        }

        /// <summary>
        /// Sends the same request as CallProfileData but only returns the tuple, leaving every
        /// field unchanged.
        /// </summary>
        async Task<(bool, Profile)> CallProfileDataAsync()
        {
            return await DataManager.api.CallApiAsync<Profile>($"/v1/profile/ProfileData?MultiUserId={this.ProfileId}&Position=true");
        }

        /// <summary>
        /// Handles a tap on either filter label. It gives the tapped label the selected colour and
        /// the other label Secondary, then redraws from l_BadgesToReturn, showing earned badges
        /// only unless the tapped label's ClassId is "All".
        /// </summary>
        private void BadgeTap_Tapped(object sender, EventArgs e)
        {
            FontLabel fl_Sender = (FontLabel)sender;

            fl_Sender.TextColor = DataManager.Options.Primary == DataManager.Options.AltPrimary ? DataManager.Options.Primary : DataManager.Options.AltPrimary;

            // Looks for the first FontLabel sibling that is not the sender; with exactly two
            // labels in the row this is the other filter.
            var otherFontLabel = (FontLabel)((StackLayout)fl_Sender.Parent).Children.Where(f => f is FontLabel && f != fl_Sender).FirstOrDefault();
            if (otherFontLabel != null)
                otherFontLabel.TextColor = DataManager.Options.Secondary;

            Device.BeginInvokeOnMainThread(() =>
            {
                DrawBadges(l_BadgesToReturn, fl_Sender.ClassId != "All", false);
            });
        }

        /// <summary>
        /// Fetches the profile user's badges off the UI thread and passes a successful non-null
        /// result to GetLookupTitleReferences. Only exceptions raise an alert; a failed or null
        /// result leaves the "Retrieving Badge data" placeholder in place.
        /// </summary>
        async void CallBadgeData()
        {
            try
            {
                await Task.Run(async () =>
                {
                    // The request is wrapped in a second Task.Run and read through .Result, so
                    // this worker thread blocks until the badge call finishes.
                    var result = Task.Run(async () =>
                    {
                        return await DataManager.api.CallApiAsync<List<AppMIRIVOBadgeData>>(string.Format("/v1/profile/BadgeData?MultiUserId={0}", ProfileId));

                    }).Result;

                    bool success = result.Item1;
                    var l_Badges = result.Item2;
                    
                    if (success && l_Badges != null)
                    {
                        l_AllBadges = l_Badges;

                        // Runs on the worker thread, which is why that method moves its drawing
                        // onto the main thread.
                        GetLookupTitleReferences(l_AllBadges);
                    }
                });
            }
            catch (Exception ex)
            {
                var s_ex = ex.ToString();
                await DisplayAlert("Oops", "Could not collect badge data", "OK");
            }
        }

        /// <summary>
        /// For each badge it applies display overrides from a sibling badge with the same title
        /// key. A badge whose ParentId equals the user's MultiId wins; otherwise one with ParentId
        /// 1 is used. Entries with both an icon and a name are added to l_BadgesToReturn, and the
        /// first draw runs on the UI thread.
        /// </summary>
        private void GetLookupTitleReferences(List<AppMIRIVOBadgeData> l_Badges)
        {
            try
            {
                foreach (var badgeData in l_AllBadges)
                {
                    AppMIRIVOBadgeData displayData = badgeData;

                    // Checks for a site-specific variant: a badge with the same title key whose
                    // ParentId is the signed-in user's MultiId.
                    if (l_AllBadges.Where(w => w.BadgeTitles.Key == badgeData.BadgeTitles.Key && w.ParentId == DataManager.MultiUser.MultiId).ToList().Count > 0)
                    {
                        AppMIRIVOBadgeData siteLookupBadge = l_AllBadges.Where(f => f.BadgeTitles.Key == badgeData.BadgeTitles.Key && f.ParentId == DataManager.MultiUser.MultiId).FirstOrDefault();

                        List<int> l_SiteChildes = l_BadgeTitles.Where(w => w.Id == DataManager.MultiUser.MultiId).Select(s => s.Id).ToList();
                        
                        // Only non-null override fields are copied, so a variant without a name
                        // keeps the original name.
                        if (siteLookupBadge.BadgeName != null)
                            displayData.BadgeName = siteLookupBadge.BadgeName;
                        if (siteLookupBadge.BadgeDesc.Value != null)
                            displayData.BadgeDesc = siteLookupBadge.BadgeDesc;
                        if (badgeData.IconURL != null)
                            displayData.IconURL = siteLookupBadge.IconURL;
                    }
                    else
                    {
                        //Multi site has no badge specific to it, that is okay, lets see if there is a specific to site type, if so use that
                        AppMIRIVOBadgeData siteTypeLookupBadge = l_AllBadges.Where(w => w.BadgeTitles.Key == badgeData.BadgeTitles.Key && w.ParentId == 1).FirstOrDefault();

                        List<int> l_SiteChildes = l_BadgeTitles.Where(w => w.Parent_Id == DataManager.MultiUser.MultiId).Select(s => s.Id).ToList();



                        if (siteTypeLookupBadge != null)
                        {
                            if (siteTypeLookupBadge.BadgeName != null)
                                displayData.BadgeName = siteTypeLookupBadge.BadgeName;
                            if (siteTypeLookupBadge.BadgeDesc.Value != null)
                                displayData.BadgeDesc = siteTypeLookupBadge.BadgeDesc;
                            if (siteTypeLookupBadge.IconURL != null)
                                displayData.IconURL = siteTypeLookupBadge.IconURL;
                        }
                    }
                    // Badges still missing an icon or a name are left out of both tabs.
                    if (displayData.IconURL != null && displayData.BadgeName != null)//If we have a lookup badge, lets ad it to the collection
                    {
                        l_BadgesToReturn.Add(displayData);
                    }
                    // Children inherit the parent's icon only when there is more than one child,
                    // which is also the only case where tapping drills into them.
                    if (displayData.ChildBadges.Count > 1)
                    {
                        foreach (var sourceBadge in displayData.ChildBadges)
                        {
                            sourceBadge.IconURL = displayData.IconURL;
                        }
                    }

                }
            }
            catch(Exception ex){
                // Errors during merging are swallowed; whatever was added to l_BadgesToReturn
                // before the error is still drawn below.
                var exm = ex.ToString();
            }
            Device.BeginInvokeOnMainThread(() =>
            {
                // With no displayable badges the placeholder text stays and the filter labels are
                // never shown.
                if (l_BadgesToReturn.Count > 0)
                {
                    fr_Badges.Children.Clear();
                    // Replaces the placeholder with the My/All filter row, and the first draw
                    // shows the My (earned) view to match the label colours.
                    fr_Badges.Children.Add(sl_FilterList);

                    DrawBadges(l_BadgesToReturn, true, false);
                }
            });
        }

        /// <summary>
        /// Builds a badge icon URI named after the configuration id, such as "42.png". Parent_Id 1
        /// uses the shared badge folder; any other parent uses a per-parent folder, and that URI is
        /// swapped for the shared one when IsFile is false.
        /// </summary>
        private static Uri GetBadgeIcon(Generic_Configuration BadgeLookupData)
        {
            string badgeImage = BadgeLookupData.Id + ".png";
            Uri IconURL = null;

            //Check to see if we need to load the badge for single Site or multi
            if (BadgeLookupData.Parent_Id != 1)
            {
                //This is a site specific badge, lets load the specific badges, if no image for the site, we wiull load the default 
                IconURL = new Uri("https://cdn.profilehub.example/badges/" + BadgeLookupData.Parent_Id + "/" + badgeImage);

                if (!IconURL.IsFile)
                {
                    IconURL = new Uri("https://cdn.profilehub.example/badges/" + badgeImage);
                }
            }
            else
            {
                IconURL = new Uri("https://cdn.profilehub.example/badges/" + badgeImage);
            }

            return IconURL;
        }

        /// <summary>
        /// Rebuilds row 8 as a wrapping grid of badge tiles from the given list. ShowMyBadges keeps
        /// earned badges only, and ShowChildBadges shows a drill-down list with a Back tile. The
        /// All view also gets a completion bar under the tiles.
        /// </summary>
        private void DrawBadges(List<AppMIRIVOBadgeData> l_BadgesReturn, bool ShowMyBadges, bool ShowChildBadges)
        {
            // The empty check runs before filtering, so a My view with no earned badges still
            // shows an empty grid instead of hiding it.
            if (l_BadgesReturn.Count == 0)
            {
                fr_DisplayBadges.IsVisible = false;
                return;
            }

            //Set up some calculations to work out per row
            double ScreenWidth = Application.Current.MainPage.Width;
            double imageHeight = Application.Current.MainPage.Width / 3 - 20; //Just incase someone has some ridicuolu long badge names
            // Worked example: a page 360 wide gives tiles 360/3 - 20 = 100 high, and 360/100 = 3.6
            // rounds to 4, minus 1 gives 3. Columns 0 to 2 are filled before wrapping.
            double maxColumns = Math.Round(ScreenWidth / imageHeight, 0, MidpointRounding.AwayFromZero) -1; //We need to remove one because the grid actually starts at 0, so checking the length would be a one out (two off in this case)

            fr_Badges.IsVisible = true;

            fr_DisplayBadges.IsVisible = true;

            int col = 0;
            var badgeGrid = new Grid()
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                }
            };
            fr_DisplayBadges.Children.Clear();
            fr_DisplayBadges.Children.Add(badgeGrid);

            // Copies the list so the Back tile inserted below does not change the caller's list,
            // such as a parent's ChildBadges.
            var l_SourceData = l_BadgesReturn.ToList();

            if (ShowMyBadges && !ShowChildBadges)
                l_SourceData = l_BadgesReturn.Where(w => w.EarntBadge).ToList();

            // A pseudo badge named "Back" at index 0 is drawn with the return image and marked
            // earned, so it shows at full opacity.
            if (ShowChildBadges)
                l_SourceData.Insert(0, new AppMIRIVOBadgeData { BadgeDesc = new KeyValuePair<int, string>(0, "Back"), BadgeName = "Back", EarntBadge = true });

            foreach (var hbd in l_SourceData)
            {
                var badgeStack = new StackLayout();

                //Load up the default image
                var mirivoImage = new CachedImage()
                {
                    Source = hbd.BadgeName == "Back" ? ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.BadgeReturn.png") : ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.BadgePlaceholder.png"),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Aspect = Aspect.AspectFit,
                    WidthRequest = imageHeight,
                    HeightRequest = imageHeight,
                    DownsampleToViewSize = true,
                    Opacity = hbd.EarntBadge ? 1 : 0.4
                };

                //Check to see if this is the return to main badge button, or if there is actually one to load from remote, otherwise load the default image
                if (hbd.BadgeName == "Back")
                {
                    mirivoImage.Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.BadgeReturn.png");
                }
                else
                {
                    mirivoImage.Source = hbd.IconURL;
                }

                badgeStack.Children.Add(mirivoImage);
                badgeStack.Children.Add(
                                new FontLabel
                                {
                                    Text = hbd.BadgeName != null ? hbd.BadgeName : "",
                                    FontFamily = DataManager.Options.TextFamily,
                                    TextColor = hbd.EarntBadge ? Color.Black : Color.Gray,
                                    HorizontalTextAlignment = TextAlignment.Center,
                                    FontSize = DataManager.Options.PrimaryTextSize,
                                    Margin = new Thickness(0, 5, 0, 10),
                                    MaxLines = 3,
                                    AutomationId = "prf_BadgeButton"
                                });

                // The command captures this tile's badge. Back restores the top-level view, an
                // earned badge with more than one child drills into its children, and any other
                // tap shows an alert saying whether the badge was collected.
                badgeStack.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() =>
                    {
                        if (hbd.BadgeName == "Back")
                        {
                            // Back restores the earlier filter by checking which tab currently
                            // holds the selected colour.
                            DrawBadges(l_BadgesToReturn, fl_MyBadges.TextColor == DataManager.Options.AltPrimary, false);
                        }
                        else if (hbd.EarntBadge)
                        {
                            // With one child or none, the tap shows the description alert instead
                            // of drilling in.
                            if (hbd.ChildBadges.Count > 1)
                            {
                                DrawBadges(hbd.ChildBadges, true, true);
                            }
                            else
                            {
                                DisplayAlert(hbd.BadgeDesc.Value, "Badge collected", "OK");
                            }
                        }
                        else
                            DisplayAlert(hbd.BadgeDesc.Value, "Badge not collected", "OK");

                    })
                });

                //Check to see what badges this is, as this site has two (or more) badges titled the same
                //These two are AppStore/Google accounts and we need to exclude these badges or skip them from the MIRIVO badge listing
                if (DataManager.MultiUser.MultiId == 119264 && (hbd.BadgeName == "Android" || hbd.BadgeName == "Windows"))
                {
                    continue;
                }
                else
                {
                    // Tiles go into the current last row; the row count minus one is that row's
                    // index.
                    badgeGrid.Children.Add(badgeStack, col, badgeGrid.RowDefinitions.Count - 1);
                    col += 1;

                    // When the column count reaches maxColumns, a new Auto row is added and col
                    // returns to 0 for the next tile.
                    if (col >= maxColumns)
                    {
                        badgeGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                        col = 0;
                    }
                }
            }

            // The completion bar appears only in the top-level All view, not in My or drill-down
            // views.
            if (!ShowMyBadges && !ShowChildBadges)
            {
                double persent = 0;
                double pixels = 100;
                //Lets draw the proportion block
                if (l_SourceData.Count > 0)
                {
                    // Worked example: 3 earned out of 12 gives 3/12 = 0.25, scaled to 25. The
                    // filled and empty columns below then get star widths 25 and 75.
                    persent = (double)l_SourceData.Where(c => c.EarntBadge).Count() / l_SourceData.Count();
                    if (persent > 0)
                        persent = persent * 100;
                }

                // The bar gets its own new row after the last tile row.
                badgeGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                var parentContainer = new Grid()
                {
                    Padding = 0,
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    Margin = new Thickness(15, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = 10,
                };

                parentContainer.Children.Add(new Grid()
                {
                    Padding = 0,
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    BackgroundColor = DataManager.Options.LightGrey,
                    Children = {
                                    { new BoxView
                                        {
                                            // The filled part turns a fixed green only at exactly
                                            // 100 percent; otherwise it uses the Primary colour.
                                            BackgroundColor = persent == 100 ? Color.FromHex("52EAC1") : DataManager.Options.Primary
                                        }
                                    },
                                    { new BoxView
                                        {
                                            BackgroundColor = DataManager.Options.LightGrey

                                        },1, 0
                                    }}, ColumnDefinitions = { new ColumnDefinition { }, new ColumnDefinition { } }
                });

                // Spans columns 0 up to maxColumns in the new row, so the bar is as wide as a full
                // row of tiles.
                badgeGrid.Children.Add(parentContainer, 0, (int)maxColumns, badgeGrid.RowDefinitions.Count - 1, badgeGrid.RowDefinitions.Count);

                // At 100 percent the empty column gets an absolute width of 0, and at 0 percent
                // the filled column does, so the bar shows one solid colour instead of a leftover
                // sliver.
                if (persent != 0 && l_SourceData.Count > 0)
                {
                    ((Grid)parentContainer.Children[0]).ColumnDefinitions[0].Width = new GridLength(persent, GridUnitType.Star);
                    if (pixels == persent)
                        ((Grid)parentContainer.Children[0]).ColumnDefinitions[1].Width = new GridLength(0, GridUnitType.Absolute);
                    else
                        ((Grid)parentContainer.Children[0]).ColumnDefinitions[1].Width = new GridLength(pixels - persent, GridUnitType.Star);
                }
                else
                {
                    ((Grid)parentContainer.Children[0]).ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Absolute);
                    ((Grid)parentContainer.Children[0]).ColumnDefinitions[1].Width = new GridLength(pixels, GridUnitType.Star);
                }
            }
        }

        /// <summary>
        /// Fills the header after the profile load. It fetches audit trail entries and the picture
        /// path, each in its own try so one failure does not block the other. It then builds the
        /// position and site text, name, start date or length of service and bio, hides the spinner
        /// and queues DrawAdditionalElements.
        /// </summary>
        async void DrawPage()
        {
            List<AuditTrailSummary> l_PositionData;
            try
            {
                // The audit trail request carries no user id; the result is used both for the
                // position fallback and for the promotions section.
                var result = await Task.Run(async () =>
                {
                    return await DataManager.api.CallApiAsync<List<AuditTrailSummary>>($"/v1/profile/AuditTrail");

                });

                if (result.Item1)
                {
                    l_AuditData = result.Item2;
                }
            }catch(Exception ex)
            {
                // On failure l_AuditData keeps its earlier value, null on the first run, which the
                // null-coalescing line below replaces with an empty list.
                DataManager.APIFaultMessage("Profile/ProfileAuditTrail", null);
            }

            try
            {
                var Imageresult = await Task.Run(async () =>
                {
                    return await DataManager.api.CallApiAsync<Dictionary<int, string>>($"/v1/profile/Profile?Id={ProfileId}");
                });

                if (Imageresult.Item1)
                {
                    // The result maps user ids to picture paths. A missing id gives the default
                    // pair with a null value, so the picture keeps its placeholder.
                    var ImagePath = Imageresult.Item2.Where(w => w.Key == ProfileId).FirstOrDefault().Value;

                    if (!string.IsNullOrWhiteSpace(ImagePath) && !string.IsNullOrEmpty(ImagePath))
                    {
                        profilePicture.Source = ImageSource.FromUri(new Uri(ImagePath));
                    }
                }
            }catch(Exception ex)
            {

            }

            // Guarantees a non-null list for the position filter here and for the promotion counts
            // in DrawAdditionalElements.
            l_AuditData ??= new List<AuditTrailSummary>();
            l_PositionData = l_AuditData.Where(w => w.NewDescription == "PositionId").ToList();

            string siteSuffix = "";

            // Position text comes first from the profile's position, then from the last matching
            // audit entry with a non-blank description, and finally from the literal "No
            // Position".
            if (userPosition != null && !string.IsNullOrWhiteSpace(userPosition?.Description))
            {
                jobDescription.Text = userPosition?.Description;
            }
            else if (l_PositionData != null && l_PositionData.Count> 0)
            {
                var dataOutput= l_PositionData.LastOrDefault(l => !string.IsNullOrWhiteSpace(l.NewDescription));

                jobDescription.Text = dataOutput.NewDescription;
            }
            else
            {
                jobDescription.Text = "No Position";
            }
            //Lets add on the site/body to the description string
            if (MultiUser != null && MultiUser.SiteId != null)
            {
                var siteResult = DataManager.l_Sites.FirstOrDefault(f => f.SiteId == MultiUser.SiteId);

                if (siteResult == null || string.IsNullOrWhiteSpace(siteResult.SiteName))
                    siteSuffix = ", Head Office";
                else
                    siteSuffix = ", " + siteResult.SiteName;
            }
            else
            {
                siteSuffix = ", No Site";
            }

            jobDescription.Text += siteSuffix;

            // The name is written only when the profile loaded; otherwise the label keeps its
            // single space.
            if (MultiUser != null)
                name.Text = MultiUser.Firstname.Trim() + " " + MultiUser.Surname.Trim();
            // Start date is written first. When ShowLengthService is on and a past date exists, it
            // is replaced by the length of service.
            startDate.Text = HelperMethods.GetTranslationText("Start Date", DataManager) + ": " +
                (MultiUser?.StartDate != null ? MultiUser.StartDate.Value.ToString("MMM dd, yyyy") : HelperMethods.GetTranslationText("not set", DataManager));

            // Length of service replaces the start date only when the option is on and the start
            // date is not in the future.
            if (MultiUser != null && DataManager.Options.ShowLengthService)
            {
                if (MultiUser.StartDate.HasValue && MultiUser.StartDate.Value <= DateTime.Now)
                {
                    TimeSpan difference = DateTime.Now - MultiUser.StartDate.Value;

                    // Adding the difference to DateTime.MinValue turns it into a calendar
                    // position, and subtracting 1 from year and month gives whole elapsed years
                    // and months. For example, 800 days lands in month 3 of year 3, giving 2
                    // years, 2 months.
                    var timeSpanToDateTime = DateTime.MinValue + difference;
                    var years = timeSpanToDateTime.Year - 1;
                    var months = timeSpanToDateTime.Month - 1;

                    // Singular wording is chosen by comparing the number's text with "1", so 0 and
                    // 2 both use the plural.
                    startDate.Text = years.ToString() + " " + (years.ToString() == "1" ? HelperMethods.GetTranslationText("Year", DataManager) : HelperMethods.GetTranslationText("Years", DataManager)) + ", " +
                        months.ToString() + " " + (months.ToString() == "1" ? HelperMethods.GetTranslationText("Month", DataManager) : HelperMethods.GetTranslationText("Months", DataManager));
                }
            }

            // The bio text is passed through ConvertUnicode before display.
            lbl_Bio.Text = ProfileBio.ConvertUnicode();

            userInfoActivityIndicator.IsVisible = false;

            // Queued so the optional sections are built after this method's header updates.
            Device.BeginInvokeOnMainThread(() =>
            {
                DrawAdditionalElements(l_AuditData);
            });
        }

        /// <summary>
        /// Adds the optional sections under the header card. Progress goes in row 3: a pathway ring
        /// and, if enabled, a course completion pie with legend. Promotions go in row 4: a dated
        /// list of audit entries with previous values. Both read fields filled earlier by DrawPage
        /// and the profile load.
        /// </summary>
        async void DrawAdditionalElements(List<AuditTrailSummary> l_PositionData)
        {
            if (ShowPathwayProgress)
            {
                //Lets first show the "pathway" / Progress section ABOVE the promotions ste [for now anyway]
                var l_PathwayProgress = await GetPathwayProgress();

                // Card layout with a 50-unit header row and an Auto content row; two stacked boxes
                // draw the same 1-unit border as the bio card.
                var progressHolderGrid = new Grid()
                {
                    Margin = 10,
                    RowDefinitions =
                                {
                                    new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) },
                                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                                }
                };

                progressHolderGrid.Children.Add(new BoxView
                {
                    Color = Color.LightGray,
                    CornerRadius = 5,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill,
                }, 0, 1, 0, 2);

                progressHolderGrid.Children.Add(new BoxView
                {
                    Color = Color.White,
                    CornerRadius = 5,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill,
                    Margin = 1
                }, 0, 1, 0, 2);

                progressHolderGrid.Children.Add(new Label
                {
                    Text = "Progress",
                    TextColor = Color.Black,
                    FontSize = DataManager.Options.SecondaryTextSize,
                    FontFamily = DataManager.Options.TextFamilyBold,
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(10, 0),
                    VerticalOptions = LayoutOptions.FillAndExpand
                }, 0, 0);

                progressHolderGrid.Children.Add(new BoxView { Color = Color.LightGray, HeightRequest = 1, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.End }, 0, 0);

                // The content grid has a 140 by 140 cell for the pathway ring at the top left and
                // a star column for the pathway name. Rows 1 and 2 hold the course pie and legend
                // when enabled.
                var pathWayGrid = new Grid
                {
                    Margin = 0,
                    BackgroundColor = Color.Transparent,
                    ColumnDefinitions =
                                        {
                                            new ColumnDefinition { Width = new GridLength(140, GridUnitType.Absolute) },
                                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)},
                                        },
                    RowDefinitions =
                                        {
                                            new RowDefinition { Height = new GridLength(140, GridUnitType.Absolute) },
                                            new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                                            new RowDefinition { Height = new GridLength(1, GridUnitType.Auto)}
                                        }
                };

                SKCanvasView canvasView = new SKCanvasView
                {
                    Margin = new Thickness(0, 0),
                };

                // Runs on every repaint of the canvas and draws two arcs in the same rectangle:
                // the completed share in green, then the rest in light gray.
                canvasView.PaintSurface += (object sender, SKPaintSurfaceEventArgs e) =>
                {
                    SKImageInfo info = e.Info;
                    SKSurface surface = e.Surface;
                    SKCanvas canvas = surface.Canvas;

                    canvas.Clear();

                    SKRect rect;

                    float Margintop = Device.RuntimePlatform == "iOS" ? 65 : 80;

                    // Half of 65 on iOS or 80 elsewhere is used as the inset. On a 280 by 280 iOS
                    // surface the rectangle runs from 32.5 to 247.5 on both axes.
                    Margintop = Margintop / 2;

                    var widthHeight = (info.Width < info.Height ? info.Width : info.Height) - Margintop;

                    rect = new SKRect(Margintop, Margintop, widthHeight, widthHeight);

                    // Converts the percentage to degrees of a full circle, so 25 percent gives 90
                    // degrees, rounded to a whole degree.
                    var degrees = (float)(l_PathwayProgress.PercentageComplete / 100 * 360);
                    degrees = (float)Math.Round(degrees, 0);

                    var notDone = 360 - degrees;
                    SKPaint progressPaint = new SKPaint
                    {
                        Style = SKPaintStyle.Stroke,
                        Color = new SKColor(0, 169, 108),
                        StrokeWidth = 25
                    };

                    using (SKPath path = new SKPath())
                    {
                        // SkiaSharp measures arc angles clockwise from three o'clock, so -90
                        // starts at twelve o'clock and the arc fills clockwise.
                        path.AddArc(rect, -90, degrees);
                        canvas.DrawPath(path, progressPaint);
                    }

                    SKPaint emptyPaint = new SKPaint
                    {
                        Style = SKPaintStyle.Stroke,
                        Color = new SKColor(242, 242, 242),
                        StrokeWidth = 25
                    };

                    using (SKPath path = new SKPath())
                    {
                        // The gray arc begins where the green arc ended and covers the remaining
                        // degrees, closing the circle.
                        path.AddArc(rect, -90 + degrees, notDone);
                        canvas.DrawPath(path, emptyPaint);
                    }
                };

                canvasView.IgnorePixelScaling = false;

                pathWayGrid.Children.Add(canvasView);

                // The centre text is the percentage rounded to a whole number, laid over the ring
                // in the same cell.
                string displayText = Math.Round(l_PathwayProgress.PercentageComplete, 0).ToString();

                pathWayGrid.Children.Add(new FontLabel
                {
                    FormattedText = new FormattedString
                    {
                        Spans =
                        {
                            new Span
                            {
                                Text = displayText + "%\n",
                                FontSize = DataManager.Options.SecondaryTextSize
                            },
                            new Span
                            {
                                Text = $"complete",
                                FontSize = DataManager.Options.SmallTextSize
                            }
                        },
                    },
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = DataManager.Options.DarkText,
                    FontFamily = DataManager.Options.TextFamilyLight,
                    Margin = new Thickness(5, 0, 0, 0)
                });

                pathWayGrid.Children.Add(new Label
                {
                    Text = "Pathway: " + l_PathwayProgress.Description,
                    Margin = 10,
                    FontSize = DataManager.Options.PrimaryTextSize,
                    FontFamily = DataManager.Options.TextFamilyBold,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = DataManager.Options.DarkText
                }, 1, 0);

                if (ShowCourseProgress)
                {
                    //Lets now import the course completion
                    try
                    {
                        var results = await Task.Run(async () =>
                        {
                            // Uses the signed-in user's id. ShowCourseProgress is only true on the
                            // user's own profile, so this always matches the shown profile.
                            return await DataManager.api.CallApiAsync<List<MIRIVONextGenStatsSummary>>($"/v1/stats/IndividualStatsSummary?CurrentMultiUserId={DataManager.MultiUser.MultiUserId}");
                        });

                        bool success = results.Item1;
                        var l_CourseData = results.Item2;

                        // Only the first summary in the result is used; an empty or failed result
                        // leaves the progress section without a pie or legend.
                        if (success && l_CourseData != null && l_CourseData?.Count > 0)
                        {
                            var f_Data = l_CourseData[0];

                            // This order sets both the legend order and the order of the pie
                            // segments, starting with Passed at twelve o'clock.
                            var l_Keys = new List<KeyValuePair<string, Color>>();
                            l_Keys.Add(new KeyValuePair<string, Color>("Passed", Color.FromHex("#45C7B3")));
                            l_Keys.Add(new KeyValuePair<string, Color>("Failed", Color.FromHex("#FE5C6A")));
                            l_Keys.Add(new KeyValuePair<string, Color>("In Progress", Color.FromHex("#9F85F5")));
                            l_Keys.Add(new KeyValuePair<string, Color>("Not Started", Color.FromHex("#F0F0F0")));

                            var total = f_Data.NoPassed + f_Data.Failed + f_Data.PartComplete + f_Data.NotStarted;

                            var statsStack = new StackLayout
                            {

                            };

                            statsStack.Children.Add(new Label
                            {
                                Text = "Course Completion",
                                TextColor = DataManager.Options.DarkText,
                                FontFamily = DataManager.Options.TextFamilyBold,
                                FontSize = DataManager.Options.PrimaryTextSize
                            });

                            foreach (KeyValuePair<string, Color> key in l_Keys)
                            {
                                var bVal = new BoxView
                                {
                                    HeightRequest = 10,
                                    CornerRadius = 5,
                                    WidthRequest = 10,
                                    VerticalOptions = LayoutOptions.Center,
                                    HorizontalOptions = LayoutOptions.Center,
                                    BackgroundColor = key.Value
                                };

                                var lVal = new FontLabel
                                {
                                    Text = key.Key,
                                    TextColor = DataManager.Options.DarkText,
                                    FontFamily = DataManager.Options.TextFamilyLight,
                                    FontSize = DataManager.Options.PrimaryTextSize
                                };

                                statsStack.Children.Add(new StackLayout
                                {
                                    Margin = new Thickness(0, 15, 0, 0),
                                    Orientation = StackOrientation.Horizontal,
                                    Children = { bVal, lVal },
                                    VerticalOptions = LayoutOptions.Center
                                });

                                // Every status carries the same total, and the switch below fills
                                // in its own count from the summary.
                                Status lStatus = new Status
                                {
                                    Title = key.Key,
                                    Colour = key.Value,
                                    Total = total,
                                };

                                switch (key.Key)
                                {
                                    case "Passed":
                                        lStatus.Value = f_Data.NoPassed;
                                        break;
                                    case "Failed":
                                        lStatus.Value = f_Data.Failed;
                                        break;
                                    case "In Progress":
                                        lStatus.Value = f_Data.PartComplete;
                                        break;
                                    case "Not Started":
                                        lStatus.Value = f_Data.NotStarted;
                                        break;
                                }

                                // Appended to the page-level list that
                                // CanvasViewCourses_PaintSurface reads when it paints.
                                l_currentSummaryStatus.Add(lStatus);
                            }

                            pathWayGrid.Children.Add(statsStack, 1, 1);

                            //=========== Progress Graph =============\\
                            SKCanvasView canvasViewCourses = new SKCanvasView
                            {
                                Margin = new Thickness(0, 20),
                                HeightRequest = 120,
                                WidthRequest = 140,
                            };

                            canvasViewCourses.PaintSurface += CanvasViewCourses_PaintSurface;
                            canvasViewCourses.IgnorePixelScaling = false;

                            pathWayGrid.Children.Add(canvasViewCourses, 0, 1);

                            // Passed share as a percentage. For example, 6 passed out of a total
                            // of 8 gives 75.
                            var max = (float)(f_Data.NoPassed * 100) / total;
                            int displayPersent = 0;

                            // With a zero total the division gives NaN, which Convert.ToInt32
                            // would throw on, so the display stays at 0.
                            if (total > 0)
                            {
                                displayPersent = Convert.ToInt32(max);
                            }

                            pathWayGrid.Children.Add(new FontLabel
                            {
                                FormattedText = new FormattedString
                                {
                                    Spans =
                                            {
                                                new Span
                                                {
                                                    Text = displayPersent.ToString() + "%\n",
                                                    FontSize = 16d
                                                },
                                                new Span
                                                {
                                                    Text = $"complete",
                                                    FontSize = 11d
                                                }
                                            },
                                },
                                VerticalOptions = LayoutOptions.Center,
                                HorizontalOptions = LayoutOptions.Center,
                                VerticalTextAlignment = TextAlignment.Center,
                                HorizontalTextAlignment = TextAlignment.Center,
                                TextColor = DataManager.Options.DarkText,
                                FontFamily = DataManager.Options.TextFamilyLight,
                                FontSize = DataManager.Options.PrimaryTextSize,
                                Margin = new Thickness(12, 0, 0, 0)
                            }, 0, 1);
                        }
                    }
                    catch (Exception ex)
                    {

                    }
                }

                progressHolderGrid.Children.Add(pathWayGrid, 0, 1);

                // The whole progress card goes in main row 3, between the bio card and the
                // promotions card.
                mainGrid.Children.Add(progressHolderGrid, 0, 3);
            }

            //Lets draw the promotions section
            if (ShowPromotions)
            {
                // Counts audit entries that have a change date and a previous value; with none, no
                // promotions card is added.
                int PromotionCount = l_AuditData.Count(t => t.ChangeDate != null && !string.IsNullOrWhiteSpace(t.Oldvalue));
                if (PromotionCount > 0)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        var promoHolderGrid = new Grid()
                        {
                            Margin = 10,
                            RowDefinitions =
                                {
                                    new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) },
                                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                                }
                        };

                        promoHolderGrid.Children.Add(new BoxView
                        {
                            Color = Color.LightGray,
                            CornerRadius = 5,
                            HorizontalOptions = LayoutOptions.Fill,
                            VerticalOptions = LayoutOptions.Fill,
                        }, 0, 1, 0, 2);

                        promoHolderGrid.Children.Add(new BoxView
                        {
                            Color = Color.White,
                            CornerRadius = 5,
                            HorizontalOptions = LayoutOptions.Fill,
                            VerticalOptions = LayoutOptions.Fill,
                            Margin = 1
                        }, 0, 1, 0, 2);

                        promoHolderGrid.Children.Add(new Label
                        {
                            Text = "Promotions",
                            TextColor = Color.Black,
                            FontSize = DataManager.Options.SecondaryTextSize,
                            FontFamily = DataManager.Options.TextFamilyBold,
                            VerticalTextAlignment = TextAlignment.Center,
                            Margin = new Thickness(10, 0),
                            VerticalOptions = LayoutOptions.FillAndExpand
                        }, 0, 0);


                        var stackLayout = new StackLayout { Spacing = 0 };
                        promoHolderGrid.Children.Add(stackLayout, 0, 1);

                        // The listed entries must also have a previous description, so the list
                        // can be shorter than the count above. Entries are sorted oldest first.
                        foreach (var item in l_AuditData.Where(t => t.ChangeDate != null && !string.IsNullOrWhiteSpace(t.OldDescription) && !string.IsNullOrWhiteSpace(t.Oldvalue)).OrderBy(s => s.ChangeDate))
                        {
                            stackLayout.Children.Add(new BoxView { Color = Color.LightGray, HeightRequest = 1, HorizontalOptions = LayoutOptions.FillAndExpand });

                            var grid = new Grid
                            {
                                BackgroundColor = Color.Transparent,
                                HeightRequest = 50,
                                ColumnDefinitions = {
                                        new ColumnDefinition{ Width = new GridLength(30, GridUnitType.Absolute) },
                                        new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star) },
                                        new ColumnDefinition{ Width = new GridLength(120, GridUnitType.Absolute) }
                            }
                            };

                            grid.Children.Add(new CachedImage
                            {
                                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Tick.png"),
                                Margin = new Thickness(10, 10, 10, 0),
                                HeightRequest = 15
                            }, 0, 0);

                            grid.Children.Add(new Label
                            {
                                Text = item.OldDescription,
                                TextColor = Color.Black,
                                FontFamily = DataManager.Options.TextFamily,
                                Margin = new Thickness(10, 0),
                                VerticalTextAlignment = TextAlignment.Center,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                FontSize = DataManager.Options.PrimaryTextSize
                            }, 1, 0);

                            grid.Children.Add(new Label
                            {
                                Text = item.ChangeDate.ToString("dd MMM yyyy"),
                                TextColor = DataManager.Options.DarkerGrey,
                                FontFamily = DataManager.Options.TextFamily,
                                Margin = 5,
                                VerticalTextAlignment = TextAlignment.Center,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                FontSize = DataManager.Options.SmallTextSize
                            }, 2, 0);

                            stackLayout.Children.Add(grid);
                        }

                        // Added to main row 4, below the progress section.
                        mainGrid.Children.Add(promoHolderGrid, 0, 4);
                    });
                }
            }
        }

        /// <summary>
        /// Opens the bio editor with the current bio and a reference to this page.
        /// </summary>
        void EditButtonClick(object sender, EventArgs e)
        {
            Navigation.PushAsync(new UserProfileEditBio(DataManager, ProfileBio, this));
        }

        /// <summary>
        /// After the user confirms and no upload is running, it gets a photo from the user and
        /// copies it into a new FileUpload as bytes with a "jpg" extension. It then shows the
        /// upload spinner and starts UploadFileApi without awaiting it.
        /// </summary>
        async void ChangeProfilePictureTap_Tapped(object sender, EventArgs e)
        { 
            var buttonPressed = await DisplayAlert("Change Profile Picture?", "Do you wish to change your profile picture?", "OK", "Cancel");

            if(!buttonPressed)
            {
                return;
            }

            // Checked after the confirmation dialog, so during an upload the dialog still appears
            // but nothing further happens.
            if (isUploading) return;

            (Enums.ContentType, MediaFile) mediaResult = await MediaController.GetPhotoFromUserAction(DataManager);

            MediaFile file = mediaResult.Item2;

            // A cancelled or empty pick only shows a notice; fileUpload and the indicators are
            // left untouched.
            if (file == null)
            {
                await DisplayAlert(HelperMethods.GetTranslationText("Notice", DataManager), HelperMethods.GetTranslationText("Please select a photo", DataManager), HelperMethods.GetTranslationText("Close", DataManager));
                return;
            }

            fileUpload = new FileUpload();

            // The whole photo is read into memory first, and the media file is disposed before the
            // upload starts.
            using (MemoryStream ms = new MemoryStream())
            {
                file.GetStream().CopyTo(ms);

                fileUpload.FileExtention = "jpg";
                fileUpload.BytesToUpload = ms.ToArray().ToList();

                file.Dispose();

                TogglePictureUploadIndicator(true);

                UploadFileApi();
            }
        }

        /// <summary>
        /// Switches between the upload spinner and the edit controls on the UI thread. editButton
        /// exists only with edit permission, and the picture tap that leads here is attached only
        /// under the same condition.
        /// </summary>
        private void TogglePictureUploadIndicator(bool active)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                pictureLoader.IsRunning = active;
                pictureLoader.IsVisible = active;

                btn_ManageAccount.IsVisible = !active;
                editButton.IsVisible = !active;
            });
        }

        /// <summary>
        /// Completion callback for creating an upload record. It takes the new id from the result,
        /// sets it as the upload and picture id, and starts the chunked upload from chunk 0 when
        /// the id is positive. A non-positive id shows an error, and exceptions go to the generic
        /// fault handler.
        /// </summary>
        private void Create_Generic_ConfigurationCompleted(IAsyncResult result)
        {
            try
            {
                var res = DataManager.DataAccess.GetList<NewIdObj>(result);

                // The upload id is taken only when exactly one new id comes back.
                if (res.Count == 1)
                {
                    fileUpload.UploadId = res[0].NewId;
                }

                ProfilePictureId = res[0].NewId;

                if (fileUpload.UploadId > 0)
                {
                    fileUpload.CurrentChunk = 0;
                    isUploading = true;
                    UploadNextChunk();
                }
                else
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                       await DisplayAlert(HelperMethods.GetTranslationText("Error", DataManager), HelperMethods.GetTranslationText("Error starting upload", DataManager), "OK");
                    });
                }
            }
            catch (Exception ex)
            {
                DataManager.GenericFaultHandling(ex);
            }
        }

        /// <summary>
        /// Single-request upload sequence. CreateUpload returns an id, the whole byte array is sent
        /// under that id, and EndUpload returns the image URL. A non-blank URL updates the picture,
        /// the flags and a QuizHome parent; failures reset the flags and indicator and show an
        /// error.
        /// </summary>
        async void UploadFileApi()
        {
            Bravatec.Xamarin.Forms.IdObj ConfigId = null;
            string ImageURL;
            try
            {
                // TableId=2 and the signed-in user's id are sent as the upload record's owner.
                var CreateResult = await DataManager.api.CallApiAsync<IdObj>($"/v1/profile/CreateUpload?ParentId={DataManager.MultiUser.MultiUserId}&TableId=2",
                        Bravatec.Xamarin.Forms.RequestMethod.GET);

                bool success = CreateResult.Item1;
                ConfigId = CreateResult.Item2;
                //If an ID is returned, lets get the data from the api

                if(success)
                {
                    // The file name is the id followed by the extension with any dot removed; an
                    // id of 512 gives "512.jpg".
                    await DataManager.api.UploadFile($"/v1/misc/UploadFile?Container=userprofilepics", Bravatec.Xamarin.Forms.RequestMethod.GET, fileUpload.BytesToUpload.ToArray(), ConfigId.Id.ToString(),
                    $"{ConfigId.Id}.{fileUpload.FileExtention.Replace(".", "")}");

                    // EndUpload is sent as a POST, and its string payload is the new image URL.
                    var EndResult = await DataManager.api.CallApiAsync<string>($"/v1/profile/EndUpload?Id={ConfigId.Id}", Bravatec.Xamarin.Forms.RequestMethod.POST);
                    ImageURL = EndResult.Item2;

                    if(!string.IsNullOrWhiteSpace(ImageURL))
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            profilePicture.Source = ImageURL;

                            ProfilePictureId = ConfigId.Id;

                            isUploading = false;
                            TogglePictureUploadIndicator(false);

                            DisplayAlert(HelperMethods.GetTranslationText("Notice", DataManager), HelperMethods.GetTranslationText("Profile picture has been updated successfully", DataManager) + "!", HelperMethods.GetTranslationText("Close", DataManager));
                            // A QuizHome parent gets the new URL so it can show the updated
                            // picture too.
                            if (_parentPage != null)
                            {
                                if(_parentPage is QuizHome)
                                {
                                    ((QuizHome)_parentPage).parentPageIndividualURL = ImageURL;
                                }
                            }
                        });
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            isUploading = false;
                            TogglePictureUploadIndicator(false);
                            await DisplayAlert(HelperMethods.GetTranslationText("Error", DataManager), "Error uploading profile picture", "OK");
                        });
                    }
                }
                else
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        isUploading = false;
                        TogglePictureUploadIndicator(false);
                        await DisplayAlert(HelperMethods.GetTranslationText("Error", DataManager), "Error uploading profile picture", "OK");
                    });
                }
            }catch(Exception ex)
            {
                // An exception resets the upload state and restores the edit controls without
                // showing any message.
                isUploading = false;
                TogglePictureUploadIndicator(false);
            }
        }

        /// <summary>
        /// Sends fileUpload.BytesToUpload in pieces of ChunkSize bytes, removing each piece from
        /// the front of the list and calling itself again after each successful send. When the list
        /// is empty it calls EndUpload and shows the returned URL as the picture. A failed piece
        /// shows the server's message translated.
        /// </summary>
        async void UploadNextChunk()
        {
            // Recursion ends when every byte has been removed from the list; that pass runs the
            // finishing branch instead.
            if (fileUpload.BytesToUpload.Count > 0)
            {
                //Get the first chunk of bytes.
                byte[] chunk = fileUpload.BytesToUpload.Take(fileUpload.ChunkSize).ToArray();
                //Remove those bytes from the list.
                fileUpload.BytesToUpload.RemoveRange(0, chunk.Length);
                //Update the offset
                fileUpload.CurrentChunk += 1;

                //Do the api call to upload the file.
                try
                {
                    var result = await DataManager.api.UploadFile($"/v1/misc/UploadFile?Container=userprofilepics", Bravatec.Xamarin.Forms.RequestMethod.GET, chunk, fileUpload.UploadId.ToString(),
                        $"{fileUpload.UploadId}.{fileUpload.FileExtention.Replace(".", "")}");


                    bool success = result.Item1;
                    string s_result = result.Item2;

                    // Each recursive call is async void and not awaited, so the next piece starts
                    // once this one reports success.
                    if (success)
                    {
                        //Lets loop around again and upload the next chunk
                        UploadNextChunk();
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            isUploading = false;
                            await DisplayAlert(HelperMethods.GetTranslationText("Upload Failed", DataManager), HelperMethods.GetTranslationText(s_result, DataManager), "OK");
                        });
                    }
                }
                catch(Exception ex)
                {
                    var s_ex = ex.ToString();
                    // A thrown exception reports an API fault and stops the sequence; no further
                    // pieces are sent.
                    DataManager.APIFaultMessage("Misc/UploadFile", null);
                }
            }
            else
            {
                //On completion we need fetch the new image so it updates in the APP   
                var result = Task.Run(async () =>
                {
                    return await DataManager.api.CallApiAsync<string>($"/v1/profile/EndUpload?Id={fileUpload.UploadId}", Bravatec.Xamarin.Forms.RequestMethod.POST);

                }).Result;

                bool success = result.Item1;
                string s_result = result.Item2;

                if (success && !string.IsNullOrWhiteSpace(s_result))
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        profilePicture.Source = s_result;

                        isUploading = false;
                        TogglePictureUploadIndicator(false);
                        DisplayAlert(HelperMethods.GetTranslationText("Notice", DataManager), HelperMethods.GetTranslationText("Profile picture has been updated successfully", DataManager) + "!", HelperMethods.GetTranslationText("Close", DataManager));
                        if (_parentPage != null)
                        {
                            if (_parentPage is QuizHome)
                            {
                                ((QuizHome)_parentPage).parentPageIndividualURL = s_result;
                            }
                        }
                    });
                }
                else
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayAlert(HelperMethods.GetTranslationText("Error", DataManager), "Error uploading profile picture", "OK");
                    });
                }

            }
        }

        /// <summary>
        /// Loads the pathways for the signed-in user's MultiId, then the campus status of the first
        /// pathway. It returns the percentage and reference of the last breakdown entry with a
        /// non-zero percentage. Any failure or exception returns the fresh default object, and
        /// exceptions also report an API fault.
        /// </summary>
        async Task<PathwayProgressInfo> GetPathwayProgress()
        {
            PathwayProgressInfo returnObj = new PathwayProgressInfo();
            try
            {
                var pwResult = await Task.Run(async () =>
                {
                    return await DataManager.api.CallApiAsync<PathwayCollection>(string.Format("/v1/pathway/pathways?multiId={0}", DataManager.MultiUser.MultiId));

                });

                bool success = pwResult.Item1;
                var l_Pathways = pwResult.Item2;

                if (success && l_Pathways != null)
                {
                    var csResult = await Task.Run(async () =>
                    {
                        // Only the first pathway in the collection is considered.
                        return await DataManager.api.CallApiAsync<Bravatec.Core.Models.Api.Campus.Status>($"/v1/campus/widget/user/status/pathway/{l_Pathways.pathways[0].Id}", Bravatec.Xamarin.Forms.RequestMethod.GET);
                    });

                    bool status = csResult.Item1;
                    var progress = csResult.Item2;

                    if (status && progress != null && progress.Breakdown != null && progress.Breakdown.Count!= 0)
                    {
                        // FindLastIndex searches from the end, so the result is the furthest stage
                        // with any progress.
                        int sourceInt = progress.Breakdown.FindLastIndex(obj => obj.Percentage != 0);

                        returnObj.PercentageComplete = progress.Breakdown[sourceInt].Percentage;
                        returnObj.Description = progress.Breakdown[sourceInt].Ref;
                        return returnObj;
                    }
                }
                return returnObj;
            }
            catch (Exception ex)
            {
                DataManager.APIFaultMessage("pathway/pathway", null);
                return returnObj;
            }
        }

        /// <summary>
        /// Paints the course completion pie as consecutive stroked arcs, one per status. Each arc's
        /// sweep is 360 degrees times its value over the total, and each starts where the previous
        /// one ended, beginning at -90 (twelve o'clock). With no totals a full light gray ring is
        /// drawn instead.
        /// </summary>
        void CanvasViewCourses_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            SKImageInfo info = e.Info;
            SKSurface surface = e.Surface;
            SKCanvas canvas = surface.Canvas;
            canvas.Clear();

            SKRect rect;

            var Margintop = Device.RuntimePlatform == "iOS" ? 20 : 20;
            var Marginleft = Device.RuntimePlatform == "iOS" ? 50 : 45;

            // The rectangle is inset from the left and top and a little less from the right. On an
            // Android surface of 400 by 240 it runs from (45, 20) to (365, 220).
            rect = new SKRect(Marginleft, Margintop, info.Width - (Marginleft - 10), info.Height - Margintop);

            var degreeStart = -90f;

            foreach (Status stat in l_currentSummaryStatus)
            {
                // The running angle is the start of this segment, and the share below is how far
                // it sweeps. The running angle then moves past it for the next status.
                float sweepAngle = degreeStart;
                float startAngle = 360f * (stat.Value / stat.Total);
                float degrees = startAngle;
                degreeStart = degreeStart + startAngle;

                SKPaint progressPaint = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    Color = stat.Colour.ToSKColor(),
                    StrokeWidth = 30
                };

                using (SKPath path = new SKPath())
                {
                    path.AddArc(rect, sweepAngle, degrees);
                    canvas.DrawPath(path, progressPaint);
                }
            }

            // The sum of Total is zero only when there are no statuses or every status has a zero
            // total; then the empty ring keeps the chart from being blank.
            if (l_currentSummaryStatus.Sum(s => s.Total) == 0)
            {

                SKPaint emptyPaint = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    Color = Color.LightGray.ToSKColor(),
                    StrokeWidth = 20
                };

                using (SKPath path = new SKPath())
                {
                    path.AddArc(rect, -90, 360);
                    canvas.DrawPath(path, emptyPaint);
                }
            }
        }
    }

}
