/*
 * Builds the campus-style home menu. The constructor copies branding JSON onto the shared Options
 * object, resolves those raw values into colours, fonts and sizes, and wires up the grid layout,
 * the tile header and the footers. A render-complete handler runs the terms-and-conditions check.
 * An appear handler syncs the navigation bar colour, may resolve a branding id and refreshes the
 * activity summary; on the first draw it selects a channel and schedules the splash items.
 * GetConfiguration fills the sidebar tiles from the campus channels and then calls LoadChannels,
 * which draws the channel tabs; tapping a tab goes through SwitchChannel, which puts a
 * CampusChannel view in row 1 of MainUpdatesGrid. GenerateFooter builds the bottom tab bar and
 * stores it in the static footerGrid, which ToggleHighlightedFooters later recolours.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Bravatec.Core.Models.Api.Campus.Widget;
using Bravatec.Core.Models.Api.Campus.Widget.Platform;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Controls;
using Bravatec.Xamarin.Forms.Controls.CampusHomepage;
using Bravatec.Xamarin.Forms.Menu;
using Bravatec.Xamarin.Shell.Classes;
using FFImageLoading.Svg.Forms;
using Newtonsoft.Json.Linq;
using Plugin.DeviceInfo;
using Xamarin.Essentials;
using Xamarin.Forms;
using Branding = Bravatec.Core.Models.Sql.Tables.Branding;
using Options = Bravatec.Xamarin.Forms.Options;

namespace Bravatec.Xamarin.Shell.Menu
{
    /// <summary>
    /// Menu data for the campus home screen. RenderOnCreation is set to false, so the constructor
    /// only prepares layout, tiles and handlers, and the base menu draws them later.
    /// </summary>
    public class MainMenuV3 : BaseMenuData
    {
        /// <summary>
        /// Backing field for SettingsManager. The footer tap handler reads this field directly, so
        /// its offline check only runs once something has already resolved the property, for
        /// example GetConfiguration or ErrorHandling.
        /// </summary>
        private ISettingsManager _settingsManager;

        /// <summary>
        /// Resolved from DependencyService on first access and cached in the field after that.
        /// </summary>
        public ISettingsManager SettingsManager
        {
            get { return _settingsManager ??= DependencyService.Get<ISettingsManager>(); }
        }

        /// <summary>
        /// Used as the TileHeader. Row 0 holds the channel tab strip (ClassId "Channels") and row 1
        /// holds the CampusChannel view for the selected channel.
        /// </summary>
        private Grid MainUpdatesGrid;
        private CarouselLayout cv_MainScroller;
        private Options o_options;
        private List<Status> l_currentSummaryStatus;
        private List<ActivityView> l_MenuActivities;
        ILoadingOverlayControl _overlayController;
        /// <summary>
        /// Resolved lazily from DependencyService and cached, in the same way as SettingsManager.
        /// </summary>
        public ILoadingOverlayControl OverlayController
        {
            get { return _overlayController ??= DependencyService.Get<ILoadingOverlayControl>(); }
        }
        /// <summary>
        /// Records whether the footer last drew the red activity dot while focus was "Home". The
        /// Home footer tap compares it with DataManager.b_ShowActivityBubble to decide whether to
        /// open NavCtr.
        /// </summary>
        private bool ActivityBubbleShowing;
        private bool FenberenSocialsAdded = false;
        public bool b_RefreshData = false;


        /// <summary>
        /// Set once in the constructor from the main page width. For example, a width of 600 gives
        /// true; with no main page the lifted comparison is false.
        /// </summary>
        private bool b_TabletView = false;
        private Bravatec.Xamarin.Forms.MIRIVONextGenStatsSummary mirivo_StatsSummary;
        private int i_SelectedTab;
        /// <summary>
        /// Horizontal strip of channel labels. It is null until LoadChannels runs, which is why
        /// SwitchChannel checks it before recolouring.
        /// </summary>
        private StackLayout sl_Headers;
        /// <summary>
        /// Lower-cased name of the selected channel. SwitchChannel uses it to find the parent
        /// channel when switching to a child channel.
        /// </summary>
        private string CurrentChannel;

        private bool b_AllowNavigation;


        /// <summary>
        /// i_Page is passed to GetActivity on each appearance.
        /// </summary>
        int i_Page = 0, i_Page_Size;
        Bravatec.Xamarin.Forms.Menu.Menu _currentMenu;

        /// <summary>
        /// Static, so it is shared by every instance. The constructor assigns a simple logo/version
        /// grid, and GenerateFooter replaces it with the tab grid that ToggleHighlightedFooters
        /// walks.
        /// </summary>
        public static Grid footerGrid;

        /// <summary>
        /// The sidebar flag only controls whether SidebarData is set at the end of construction;
        /// the render-complete handler sets SidebarData again regardless.
        /// </summary>
        public MainMenuV3(Options options, bool sidebar = true) : base(options)
        {
            this.o_options = options;
            this.Margin = new Thickness(0);
            this.Padding = new Thickness(0);
            this.ColumnSpacing = 5;
            this.RowSpacing = 1;
            this.CanScroll = false;
            this.BackgroundColor = options.AppPageBackgroundColor;
            // The background applied here uses the pre-branding value; it is applied again after
            // branding has had a chance to replace it.
            if (options.MenuBackgroundImage != null)
            {
                this.BackgroundImage = options.MenuBackgroundImage;
            }

            // If there is no main page, Width is null and both the tablet check and the column
            // checks come out false.
            b_TabletView = Application.Current.MainPage?.Width > 500;

            // Column count by main page width: under 350 gives 1, over 900 gives 3, anything else
            // gives 2. For example, 320 gives 1 column and 1024 gives 3 equal star columns.
            int columns = 2;
            if (Application.Current.MainPage?.Width < 350)
            {
                columns = 1;
            }

            if (Application.Current.MainPage?.Width > 900)
            {
                columns = 3;
            }

            this.Columns = new ColumnDefinitionCollection();
            for (var i = 0; i < columns; i++)
            {
                this.Columns.Add(new ColumnDefinition
                {
                    Width = new GridLength(1, GridUnitType.Star)
                });
            }

            this.RowTemplate = new RowDefinition
            {
                Height = new GridLength(1, GridUnitType.Auto)
            };
            
            // Maps the "login" action key to Logout.
            this.Actions = new Dictionary<string, System.Action>
            {
                {"login", Logout}
            };

            this.Tiles = new List<MenuTile>();


            try
            {
                Api api = new Api { };
                // Returns the branding JSON chosen by CallBrandingJSONByUserGroup. A null or blank
                // result skips the whole branding block, so Options keeps its defaults.
                var branding = options.GetBrandingJson(DataManager, options.CallBrandingJSONByUserGroup);
            if (!string.IsNullOrWhiteSpace(branding))
            {

                    //not the best way but fine for now. The string value in the options need to be the exact same as the parameter name
                    foreach (var item in JObject.Parse(branding).Properties())
                    {
                        // Each property is copied in its own try, so a value that ToObject cannot
                        // convert to the target property type is dropped without stopping the
                        // other properties. JSON names with no matching Options property are
                        // ignored.
                        try
                        {
                            var prop = item.Name;
                            var destinationProperty = options.GetType().GetRuntimeProperties().FirstOrDefault(t => t.Name == prop);
                            if (destinationProperty != null)
                            {
                                destinationProperty.SetValue(options, item.Value.ToObject(destinationProperty.PropertyType));
                            }
                        }
                        catch (Exception) {

                }
                    }

                // Once the raw string and nullable fields are copied, each typed option is derived
                // from them; a blank or missing raw value keeps the option's current value.
                options.Primary = !string.IsNullOrWhiteSpace(options.PrimaryHex) ? Color.FromHex(options.PrimaryHex) : options.Primary;
                // Fallback chain: AppPrimaryHex first, then PrimaryHex, then the current value.
                // For example, a blank AppPrimaryHex and a PrimaryHex of "#FF0000" make
                // PrimaryAppColour red.
                options.PrimaryAppColour = !string.IsNullOrWhiteSpace(options.AppPrimaryHex) ? Color.FromHex(options.AppPrimaryHex) : (!string.IsNullOrWhiteSpace(options.PrimaryHex) ? Color.FromHex(options.PrimaryHex) : options.PrimaryAppColour);
                // ButtonBackground uses the same chain: ButtonBackgroundHex, then PrimaryHex, then
                // the current value.
                options.ButtonBackground = !string.IsNullOrWhiteSpace(options.ButtonBackgroundHex) ? Color.FromHex(options.ButtonBackgroundHex) : (!string.IsNullOrWhiteSpace(options.PrimaryHex) ? Color.FromHex(options.PrimaryHex) : options.ButtonBackground);
                options.Secondary = !string.IsNullOrWhiteSpace(options.SecondaryHex) ? Color.FromHex(options.SecondaryHex) : options.Secondary;
                options.NavBarBackground = !string.IsNullOrWhiteSpace(options.NavBarHex) ? Color.FromHex(options.NavBarHex) : options.NavBarBackground;
                options.DefaultAvailableEventHex = !string.IsNullOrWhiteSpace(options.AvailableEventHex) ? options.AvailableEventHex : options.DefaultAvailableEventHex;
                // A non-blank URI string replaces the image with a URI image source. A string that
                // is not a valid absolute URI throws here and ends the branding block through the
                // outer catch.
                options.MenuBackgroundImage = !string.IsNullOrWhiteSpace(options.MenuBackgroundImageUri) ? ImageSource.FromUri(new Uri(options.MenuBackgroundImageUri)) : options.MenuBackgroundImage;
                // The title collections are only replaced when the branding supplied them, that
                // is, when they are non-null.
                if (options.Page_Titles != null)
                {
                    options.PageTitles = options.Page_Titles;
                }

                if (options.Staff_Titles != null)
                {
                    options.StaffTitles = options.Staff_Titles;
                }

                if (options.User_Titles != null)
                {
                    options.UserTitles = options.User_Titles;
                }

                options.NavBarText = !string.IsNullOrWhiteSpace(options.NavBarTextHex) ? Color.FromHex(options.NavBarTextHex) : options.NavBarText;

                // Nullable overrides: a value is used only when HasValue is true, otherwise the
                // existing size or id stays.
                options.SmallTextSize = options._SmallTextSize.HasValue ? options._SmallTextSize.Value : options.SmallTextSize;
                options.PrimaryTextSize = options._PrimaryTextSize.HasValue ? options._PrimaryTextSize.Value : options.PrimaryTextSize;
                options.SecondaryTextSize = options._SecondaryTextSize.HasValue ? options._SecondaryTextSize.Value : options.SecondaryTextSize;
                options.LargeTextSize = options._LargeTextSize.HasValue ? options._LargeTextSize.Value : options.LargeTextSize;
                options.MenuTextSize = options._MenuTextSize.HasValue ? options._MenuTextSize.Value : options.MenuTextSize;
                options.BrandingId = options._BrandingId.HasValue ? options._BrandingId.Value : options.BrandingId;

                options.CDNMenuContainerHeaderImage = !string.IsNullOrWhiteSpace(options.CDN_MenuContainerHeaderImage) ? options.CDN_MenuContainerHeaderImage : options.CDNMenuContainerHeaderImage;

                options.MenuGridBG = !string.IsNullOrWhiteSpace(options._MenuGridBG) ? Color.FromHex(options._MenuGridBG) : options.MenuGridBG;
                options.MenuTilesTitleColour = !string.IsNullOrWhiteSpace(options._MenuTilesTitleColour) ? Color.FromHex(options._MenuTilesTitleColour) : options.MenuTilesTitleColour;
                options.MenuTilesDescColour = !string.IsNullOrWhiteSpace(options._MenuTilesDescColour) ? Color.FromHex(options._MenuTilesDescColour) : options.MenuTilesDescColour;
                options.MenuTitlesSecondaryColor = !string.IsNullOrWhiteSpace(options._MenuTitlesSecondaryColor) ? Color.FromHex(options._MenuTitlesSecondaryColor) : options.MenuTitlesSecondaryColor;

                options.SideMenuHeaderBackground = !string.IsNullOrWhiteSpace(options._SideMenuHeaderBackground) ? Color.FromHex(options._SideMenuHeaderBackground) : options.SideMenuHeaderBackground;

                options.CampusAltPrimary = !string.IsNullOrWhiteSpace(options._CampusAltPrimary) ? Color.FromHex(options._CampusAltPrimary) : options.CampusAltPrimary;
                options.CampusAltSecondary = !string.IsNullOrWhiteSpace(options._CampusAltSecondary) ? Color.FromHex(options._CampusAltSecondary) : options.CampusAltSecondary;

                options.CampusHeaderBackground = !string.IsNullOrWhiteSpace(options._CampusHeaderBackground) ? Color.FromHex(options._CampusHeaderBackground) : options.CampusHeaderBackground;

                options.ShowCampusTileGradient = options._ShowCampusTileGradient.HasValue ? options._ShowCampusTileGradient.Value : options.ShowCampusTileGradient;
                options.LoginPageBackground = !string.IsNullOrWhiteSpace(options._LoginPageBackground) ? Color.FromHex(options._LoginPageBackground) : options.LoginPageBackground;

                // An empty or blank _SurveyBanner keeps the current banner.
                options.SurveyBanner = !string.IsNullOrWhiteSpace(options._SurveyBanner) ? ImageSource.FromUri(new Uri(options._SurveyBanner)) : options.SurveyBanner;
                options.SurveyBannerPrimaryText = !string.IsNullOrWhiteSpace(options._SurveyBannerPrimaryText) ? Color.FromHex(options._SurveyBannerPrimaryText) : options.SurveyBannerPrimaryText;
                options.SurveyBannerSecondaryText = !string.IsNullOrWhiteSpace(options._SurveyBannerSecondaryText) ? Color.FromHex(options._SurveyBannerSecondaryText) : options.SurveyBannerSecondaryText;
                options.SurveyButtonBackground = !string.IsNullOrWhiteSpace(options._SurveyButtonBackground) ? Color.FromHex(options._SurveyButtonBackground) : options.SurveyButtonBackground;

                options.CoursesDescription = !string.IsNullOrWhiteSpace(options._CoursesDescription) ? options._CoursesDescription : options.CoursesDescription;

                options.StatsDescription = !string.IsNullOrWhiteSpace(options._StatsDescription) ? options._StatsDescription : options.StatsDescription;
                options.MessagesDescription = !string.IsNullOrWhiteSpace(options._MessagesDescription) ? options._MessagesDescription : options.MessagesDescription;
                options.NewsDescription = !string.IsNullOrWhiteSpace(options._NewsDescription) ? options._NewsDescription : options.NewsDescription;
                options.EventsDescription = !string.IsNullOrWhiteSpace(options._EventsDescription) ? options._EventsDescription : options.EventsDescription;
                options.CertificatesDescription = !string.IsNullOrWhiteSpace(options._CertificatesDescription) ? options._CertificatesDescription : options.CertificatesDescription;
                options.AppraisalsDescription = !string.IsNullOrWhiteSpace(options._AppraisalsDescription) ? options._AppraisalsDescription : options.AppraisalsDescription;
                options.AuthorisationsDescription = !string.IsNullOrWhiteSpace(options._AuthorisationsDescription) ? options._AuthorisationsDescription : options.AuthorisationsDescription;
                options.BookshelfDescription = !string.IsNullOrWhiteSpace(options._BookshelfDescription) ? options._BookshelfDescription : options.BookshelfDescription;
                options.CoffeeChatsDescription = !string.IsNullOrWhiteSpace(options._CoffeeChatsDescription) ? options._CoffeeChatsDescription : options.CoffeeChatsDescription;
                options.ProfileDescription = !string.IsNullOrWhiteSpace(options._ProfileDescription) ? options._ProfileDescription : options.ProfileDescription;
                options.SurveysDescription = !string.IsNullOrWhiteSpace(options._SurveysDescription) ? options._SurveysDescription : options.SurveysDescription;

                options.MenuNewsTitle = !string.IsNullOrWhiteSpace(options._MenuNewsTitle) ? options._MenuNewsTitle : options.MenuNewsTitle;

                options.CoffeeChatButtonColour = !string.IsNullOrWhiteSpace(options._CoffeeChatButtonColour) ? Color.FromHex(options._CoffeeChatButtonColour) : options.CoffeeChatButtonColour;

                options.SocialMediaHeaderText = !string.IsNullOrWhiteSpace(options._SocialMediaHeaderText) ? options._SocialMediaHeaderText : options.SocialMediaHeaderText;

                options.NoEventsLabelText = !string.IsNullOrWhiteSpace(options._NoEventsLabelText) ? options._NoEventsLabelText : options.NoEventsLabelText;


                // A platform font is chosen only when both the iOS and the Android names are
                // non-blank. If only the iOS name is set, TextFamily is left unchanged on both
                // platforms.
                options.TextFamily = !string.IsNullOrWhiteSpace(options.TextFamilyiOS) && !string.IsNullOrWhiteSpace(options.TextFamilyAndroid) ? (Device.RuntimePlatform == "iOS" ? options.TextFamilyiOS : options.TextFamilyAndroid) : options.TextFamily;
                options.TextFamilyBold = !string.IsNullOrWhiteSpace(options.TextFamilyBoldiOS) && !string.IsNullOrWhiteSpace(options.TextFamilyBoldAndroid) ? (Device.RuntimePlatform == "iOS" ? options.TextFamilyBoldiOS : options.TextFamilyBoldAndroid) : options.TextFamilyBold;
                options.TextFamilyLight = !string.IsNullOrWhiteSpace(options.TextFamilyLightiOS) && !string.IsNullOrWhiteSpace(options.TextFamilyLightAndroid) ? (Device.RuntimePlatform == "iOS" ? options.TextFamilyLightiOS : options.TextFamilyLightAndroid) : options.TextFamilyLight;

                options.CampusChannelFont = !string.IsNullOrWhiteSpace(options.CampusChannelFontiOS) && !string.IsNullOrWhiteSpace(options.CampusChannelFontAndroid) ? (Device.RuntimePlatform == "iOS" ? options.CampusChannelFontiOS : options.CampusChannelFontAndroid) : options.CampusChannelFont;
                options.CampusTileFont = !string.IsNullOrWhiteSpace(options.CampusTileFontiOS) && !string.IsNullOrWhiteSpace(options.CampusTileFontAndroid) ? (Device.RuntimePlatform == "iOS" ? options.CampusTileFontiOS : options.CampusTileFontAndroid) : options.CampusTileFont;

                options.CampusChannelsFontSize = options._CampusChannelsFontSize.HasValue ? options._CampusChannelsFontSize.Value : options.CampusChannelsFontSize;

                // From here on, the colour overrides test only for null, so an empty string is
                // still passed to Color.FromHex.
                options.FooterUnselectedColour = options._FooterUnselectedColour != null ? Color.FromHex(options._FooterUnselectedColour) : options.FooterUnselectedColour;
                options.FooterTextFontSize = options._FooterTextFontSize.HasValue ? options._FooterTextFontSize.Value : options.FooterTextFontSize;

                //custom options
                options.ActivityIndicatorColor = options._ActivityIndicatorColor != null ? Color.FromHex(options._ActivityIndicatorColor) : options.ActivityIndicatorColor;
                options.AlternativeTextOnDarkBackground = options._AlternativeTextOnDarkBackground != null ? Color.FromHex(options._AlternativeTextOnDarkBackground) : options.AlternativeTextOnDarkBackground;
                options.AlternativeColorTextDarkBG = options._AlternativeColorTextDarkBG != null ? Color.FromHex(options._AlternativeColorTextDarkBG) : options.AlternativeColorTextDarkBG;

                options.QuizPrimaryColor = options._QuizPrimaryColor != null ? Color.FromHex(options._QuizPrimaryColor) : options.QuizPrimaryColor;
                options.QuizPrimaryBGColor = options._QuizPrimaryBGColor != null ? Color.FromHex(options._QuizPrimaryBGColor) : options.QuizPrimaryBGColor;
                options.QuizSecondaryBGColor = options._QuizSecondaryBGColor != null ? Color.FromHex(options._QuizSecondaryBGColor) : options.QuizSecondaryBGColor;
                options.QuizSecondaryColor = options._QuizSecondaryColor != null ? Color.FromHex(options._QuizSecondaryColor) : options.QuizSecondaryColor;
                options.QuizPrimaryText = options._QuizPrimaryText != null ? Color.FromHex(options._QuizPrimaryText) : options.QuizPrimaryText;
                options.QuizButtonText = options._QuizButtonText != null ? Color.FromHex(options._QuizButtonText) : options.QuizButtonText;
                options.QuizButtonBG = options._QuizButtonBG != null ? Color.FromHex(options._QuizButtonBG) : options.QuizButtonBG;
                // QuizOpacity follows the nullable HasValue rule used for the text sizes.
                options.QuizOpacity = options._QuizOpacity.HasValue ? options._QuizOpacity.Value : options.QuizOpacity;

                options.l_FooterIcons = options.l_FooterIcons;

            }
            }
            catch { }
            // Reapplied because the branding block may have replaced MenuBackgroundImage after the
            // first assignment. If the branding block threw partway, the assignments it already
            // made stay in place.
            if (options.MenuBackgroundImage != null)
            {
                this.BackgroundImage = options.MenuBackgroundImage;
            }

            this.HasTileHeader = true;
            // The tile header row takes the remaining height (star), and MainUpdatesGrid is placed
            // in it as the TileHeader.
            this.TileHeaderRow = new RowDefinition()
            {
                Height = new GridLength(1, GridUnitType.Star),
            };
            this.HasHeader = false;
            //using a 1 by 1 grid so we can have multiple controls in the header
            this.FixedHeader = false;
            this.MainUpdatesGrid = new Grid()
            {
                Padding = new Thickness(0, 0, 0, 0),
                Margin = new Thickness(0),
            };

            this.TileHeader = MainUpdatesGrid;

            

            this.HasTileFooter = true;
            this.TileFooterRow = new RowDefinition()
            {
                Height = new GridLength(options.LogoutButtonRowHeight, GridUnitType.Absolute),
            };
            this.FixedFooter = true;
            this.FooterRow = new RowDefinition()
            {
                Height = new GridLength(1, GridUnitType.Auto),
            };
            // Initial static footer: a 1 px row for a divider line, a 50 px row for the logos
            // image, and a 20 px row holding the version label (start-aligned) over a background
            // box.
            footerGrid = new Grid() { RowSpacing = 0, Padding = 0, BackgroundColor = Color.White };
            footerGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Absolute) });
            footerGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(50, GridUnitType.Absolute) });
            footerGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(20, GridUnitType.Absolute) });

            footerGrid.Children.Add(new BoxView { BackgroundColor = this.Options.FooterBackground, HeightRequest = 1 }, 0, 0);
            footerGrid.Children.Add(new Image { Source = this.Options.FooterLogos, HorizontalOptions = LayoutOptions.Center, Aspect = Aspect.AspectFit, VerticalOptions = LayoutOptions.End }, 0, 1);
            footerGrid.Children.Add(new BoxView { BackgroundColor = this.Options.FooterBackground }, 0, 2);
            footerGrid.Children.Add(new Label { Margin = new Thickness(20, 0, 0, 0), Text = this.Options.VersionLabelText, TextColor = this.Options.LightText, FontSize = 10, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center }, 0, 2);

            // Kept until render completes, when DisplayNameInFooter receives it together with
            // footerGrid.
            Label nameLabel = new Label { TextColor = this.Options.LightText, FontSize = 10, HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center, Margin = new Thickness(0, 0, 10, 0) };
            this.Footer = footerGrid;
            this.HasTileFooter = true;
            // This later assignment is the TileFooterRow in effect, with an Auto height.
            this.TileFooterRow = new RowDefinition()
            {
                Height = new GridLength(1, GridUnitType.Auto),
            };
            this.ShowPageFooterOnMenu = true;
            this.HasPageFooter = true;
            this.PageFooterRow = new RowDefinition()
            {
                Height = new GridLength(1, GridUnitType.Auto),
            };
            this.HasFooter = false;
            // The page footer is built lazily by GenerateFooter each time the generator runs, and
            // that call replaces the static footerGrid.
            this.PageFooterContentGenerator = () => GenerateFooter(this.DataManager);
            this.RenderOnCreation = false;

            this.RenderCompleteEventHandlers = new List<EventHandler<MenuEventArgs>>
            {
                //This event is launched from base menu when page has finished loading.
                //Run any API that requires an authenticated user in here

                (sender, e) =>
                {
                    // Runs after the base menu has rendered, when DataManager is available for the
                    // user's name.
                    this.DisplayNameInFooter(footerGrid, nameLabel);

                    //Clear side bar
                    this.SidebarData = new MenuSidebarData
                    {
                        Items = this._menuNavigationItems,
                    };
                    // The terms check only happens for multi-user logins.
                    if (this.DataManager.MultiUser != null)
                    {
                        TermsManager terms = new TermsManager(this.DataManager);
                        // On error, the user is alerted and logged out. If the terms are not yet
                        // agreed, the Welcome modal is pushed with this menu and the event args.
                        // If they are agreed, nothing happens.
                        terms.TermsCompleted += async (s, ea) =>
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                if (ea.Error)
                                {
                                    await Application.Current.MainPage.DisplayAlert("Login Failed", "Please accept our terms and conditions to continue!", "OK");
                                    this.DataManager.Logout(this, false);
                                }
                                else if (!ea.Agreed)
                                {
                                    await Application.Current.MainPage.Navigation.PushModalAsync(new Welcome(ea.DataManager, ea, this));
                                }
                            });
                        };
                        // An error or a refusal logs the user out. Acceptance pops the top modal,
                        // which is the Welcome page pushed by the handler above.
                        terms.TermsAgreedCompleted += async (s, ea) =>
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                if (ea.Error || !ea.Agreed)
                                {
                                    await Application.Current.MainPage.DisplayAlert("Login Failed", "Please accept our terms and conditions to continue!", "OK");
                                    this.DataManager.Logout(this, false);
                                }
                                else
                                {
                                    await Application.Current.MainPage.Navigation.PopModalAsync();
                                }
                            });
                        };
                        // GetTerms is deferred by 500 ms and runs once, because returning false
                        // stops the timer. Any exception it throws is swallowed, so the menu stays
                        // usable.
                        Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
                        {
                            try
                            {
                                terms.GetTerms();
                            }
                            catch (Exception) { }

                            return false;
                        });
                    }
                }
            };
            // Runs on every appearance of the menu, not only the first, so each step below either
            // guards itself or is cheap to repeat.
            this.AppearEventHandlers.Add(
                (sender, e) =>
                {

                    if(this.DataManager != null)
                    {
                        // Casts MainPage to NavigationPage and only assigns the colour when it
                        // differs from the branded one.
                        if (((NavigationPage)Application.Current.MainPage).BarBackgroundColor != this.DataManager.Options.NavBarBackground)
                        {
                            ((NavigationPage)Application.Current.MainPage).BarBackgroundColor = this.DataManager.Options.NavBarBackground;
                        }
                    }

                    // The FenberenSocialsAdded flag makes sure these social configuration entries
                    // are appended only once per instance, not on every appearance.
                    if (options.ApplicationId == 11 && !FenberenSocialsAdded)
                    {
                        // These entries are appended to the multi user's in-memory
                        // GenericConfigMultiLevel list with MultiId as parent. GetConfiguration
                        // searches this same list for configuration keys.
                        this.DataManager.MultiUser.GenericConfigMultiLevel.Add(new Generic_Configuration() { Generic_Configuration_Key_Id = 406, Parent_Id = DataManager.MultiUser.MultiId, Generic_Configuration_Table_Id = 1, Value = "https://www.facebook.com/examplepage" });
                        this.DataManager.MultiUser.GenericConfigMultiLevel.Add(new Generic_Configuration() { Generic_Configuration_Key_Id = 407, Parent_Id = DataManager.MultiUser.MultiId, Generic_Configuration_Table_Id = 1, Value = "https://twitter.com/examplepage" });
                        this.DataManager.MultiUser.GenericConfigMultiLevel.Add(new Generic_Configuration() { Generic_Configuration_Key_Id = 408, Parent_Id = DataManager.MultiUser.MultiId, Generic_Configuration_Table_Id = 1, Value = "https://www.linkedin.com/company/examplepage" });
                        this.DataManager.MultiUser.GenericConfigMultiLevel.Add(new Generic_Configuration() { Generic_Configuration_Key_Id = 1532, Parent_Id = DataManager.MultiUser.MultiId, Generic_Configuration_Table_Id = 1, Value = "1" });
                        FenberenSocialsAdded = true;
                    }
                    try
                    {
                        // Only runs when user-level branding is requested and no BrandingId has
                        // been set yet. Once it succeeds, BrandingId has a value and later
                        // appearances skip the calls.
                        if (this.o_options.GetUserBrandingId && this.DataManager != null)
                        {
                            if (!this.DataManager.Options.BrandingId.HasValue)
                            {
                                // CurrentDomain is left empty when the test webservice is in use.
                                SessionProperties SP = new SessionProperties()
                                {
                                    ApplicationId = 2,
                                    CurrentDomain = Options.UseTestWebservice ? "" : "console.jalberia.co.uk",
                                    App = false,
                                    IP_Address = null,
                                    Url = "",
                                    BrowserName = "",
                                    BrowserPlatform = "",
                                    BrowserVersion = "",
                                    UserAgent = "",
                                    Version = "",
                                };
                                (bool Success, SessionActionReturn sessionData) = Task.Run(async ()
                                    => await this.DataManager.api.CallApiAsync<SessionActionReturn>(
                                        $"/v1/account/SessionActions",
                                        RequestMethod.POST,
                                        SP))
                                    .Result;
                                // Task.Run(...).Result makes the appear handler wait for each
                                // call. The branding lookup only happens when the session call
                                // succeeds and reports no access.
                                if (Success && !sessionData.hasAccess)
                                {
                                    var BrandingUrl = sessionData.UrlString.Replace("http://", "").Replace("https://", "").Replace("/default.aspx", "").Replace("/Home.aspx", "").Replace("?", "");
                                    (bool Success1, Branding branding) = Task.Run(async () => await DataManager.api.CallApiAsync<Branding>($"/v1/modules/branding?url={BrandingUrl}", RequestMethod.GET)).Result;
                                    if (Success1 && branding != null)
                                    {
                                        DataManager.Options.BrandingId = (int)branding.BrandingId;
                                    }
                                }

                            }

                        }
                    }
                    catch
                    {

                    }



                    // GetActivity is async void, so the appear handler does not wait for it. The
                    // footer built later reads the av_SummaryCount it stores.
                    GetActivity(this.i_Page, e.Menu);


                    // The first-draw flag lives on DataManager, so the initial channel switch and
                    // the splash check happen once per DataManager, not once per appearance.
                    if (!this.DataManager.b_InitialDrawOnLoadMenuV3)
                    {
                        // No channels means the homepage cannot render. ErrorHandling is queued on
                        // the UI thread, and if it throws synchronously the user is logged out.
                        if (this.o_options.l_Channels == null || this.o_options.l_Channels.Count == 0)
                        {
                            Device.BeginInvokeOnMainThread(() => { try { ErrorHandling(); } catch { this.DataManager.Logout(this); } });
                        }
                        else if (this.o_options.l_Channels.Any(t => { return t.Name.ToLower() != "header"; }))
                        {
                            // Selects the first channel whose Name is not "header";
                            // GetConfiguration and LoadChannels filter on Category instead. Splash
                            // items are fetched one second later, after the channel view has been
                            // added.
                            SwitchChannel(
                                this.o_options.l_Channels.FirstOrDefault(t => { return t.Name.ToLower() != "header"; }).Name,
                                this.o_options.l_Channels.FirstOrDefault(t => { return t.Name.ToLower() != "header"; }).Id,
                                false);
                            this.DataManager.b_InitialDrawOnLoadMenuV3 = true;
                            Device.StartTimer(TimeSpan.FromSeconds(1), () => { this.GetSplashItems(); return false; });
                        }
                    }
                }
            );

            // Configuration is only built here when a page already exists and the user has at
            // least one stored session.
            var DashList = DataManager.LoadStoredSessionsForUser ();
            if(CurrentPage != null && DashList.Count > 0)
            {
                GetConfiguration(true);
            }

            if (sidebar)
            {
                this.SidebarData = new MenuSidebarData
                {
                    Items = _menuNavigationItems,
                };
            }
        }

        /// <summary>
        /// Builds one channel tab. StyleId carries the channel id as text, or "" when there is no
        /// id, and Tap_Header_Tapped parses it back. The selected flag only picks the initial text
        /// colour.
        /// </summary>
        private Label AddChannelLabels(string type, bool selected, long? ChannelId, int ChannelNo)
        {
            Label label = new Label
            {
                ClassId = type,
                StyleId = ChannelId != null ? ChannelId.Value.ToString() : "",
                AutomationId = "Campus Channel " + ChannelNo,
                Text = type,
                TextColor = selected ? o_options.CampusAltPrimary : o_options.CampusAltSecondary,
                FontSize = o_options.CampusChannelsFontSize,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                Margin = new Thickness(5, 5),
                MaxLines = 1,
                FontFamily = o_options.CampusChannelFont,
            };

            TapGestureRecognizer TapGesture = new TapGestureRecognizer();
            TapGesture.Tapped += Tap_Header_Tapped;

            label.GestureRecognizers.Add(TapGesture);
            return label;
        }

        /// <summary>
        /// Switches to the tapped tab's channel by id. A label whose StyleId is empty or does not
        /// parse as an int does nothing. The label text is passed as the channel name, and activity
        /// type 34 is recorded.
        /// </summary>
        private void Tap_Header_Tapped(object sender, EventArgs e)
        {
            var label = (sender as Label);
            if (int.TryParse(label.StyleId, out int channelId))
            {
                SwitchChannel(label.Text, channelId, false);
                DataManager.RecordActivity(34, "Campus Switch Channel - " + label.Text);
            }
        }

        /// <summary>
        /// Fills Tiles, and through AddToSideBarPanel the sidebar items, in a fixed order: optional
        /// Content Hub plus a blank tile, channel entries plus a blank tile, header context-menu
        /// entries, a blank tile, then Account, Help and Log Out. It then calls LoadChannels. Any
        /// exception ends the build silently, leaving the tiles added up to that point.
        /// </summary>
        private void GetConfiguration(bool InitialDraw = false)
        {
            try
            {
                // Channels are fetched only when the list is empty and the API is enabled, so an
                // already-loaded list is reused.
                if (o_options.l_Channels.Count == 0)
                {

                    Api api = new Api { };
                        if (CheckIsApiEnabled(DataManager))
                        {
                        o_options.l_Channels = o_options.GetCampusConfiguration();
                    }
                }

                // Content Hub is shown when the stored "ContentHub" setting is "true", or when it
                // is not hidden, a multi user exists, and no configuration entry has key 1767 with
                // value "1".
                if (SettingsManager.Load("ContentHub") == "true" || (!o_options.HideContentHub && DataManager?.MultiUser != null && !DataManager.MultiUser.GenericConfigMultiLevel.Exists(
                                                                          a =>
                                                                          {
                                                                              return a.Generic_Configuration_Key_Id == 1767 && a.Value == "1";
                                                                          }
                                                                      ))
                    )
                {
                    // The "*ContentHub" token makes AddToSideBarPanel use the dedicated Content
                    // Hub sidebar item instead of the generic button.
                    Tiles.Add(AddToSideBarPanel(this, "*ContentHub", null, null, null, false, FFImageLoading.Svg.Forms.SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.TileSvgs.ContentHub.svg", null, 0, 0, true, null), "", true));
                    Tiles.Add(AddToSideBarPanel(this, "", null, null, null, false, null, "", true));
                }

                // Channel entries are only added when there is more than one non-header channel.
                // With a single channel, the sidebar gets no channel list.
                if (o_options.l_Channels.Count(t => { return t.Category.ToLower() != "header"; }) > 1)
                {
                    foreach (var channel in o_options.l_Channels.Where(t => { return t.Category.ToLower() != "header"; }))
                    {
                        var enumerable = channel.Children.Where(t => { return t is Bravatec.Core.Models.Api.Campus.Widget.Base; });
                        // A channel qualifies only if it has at least one Base widget child
                        // targeting the Mobile platform. LoadChannels uses the same test, so
                        // sidebar entries and tabs match.
                        if (channel.Children.Count > 0 && enumerable.Any(t =>
                        {
                            return ((Bravatec.Core.Models.Api.Campus.Widget.Base)t).Platforms.Any(s =>
                            {
                                return s is Mobile;
                            });
                        }))
                        {
                            // The token "Channel~" + name marks the entry as a channel in
                            // AddNavigationBarButton, and the id is passed so the click can switch
                            // channel.
                            Tiles.Add(AddToSideBarPanel(this, $"Channel~{channel.Name}", null, null, null, false, null, null, true, channel.Id));
                        }
                    }

                    Tiles.Add(AddToSideBarPanel(this, "", null, null, null, false, null, "", true));
                }

                // this is hack to get submenus when the tiles are not defined in the campus homepage.
                if (o_options.l_Channels.Any(t => { return t.Category.ToLower() == "header"; }))
                {
                    // Takes the first ContextMenu child of the first header-category channel; null
                    // when there is none.
                    var contexMenu = o_options.l_Channels.First(t =>
                    {
                        return t.Category.ToLower() == "header";
                    }).Children.FirstOrDefault(t =>
                    {
                        return t is ContextMenu;
                    }) as ContextMenu;

                    if (contexMenu != null)
                    {
                        // Only items with at least one action are listed. Each item's tile label
                        // comes from its "Text" content, and its icon from the first media entry
                        // as an SVG URI.
                        foreach (var item in contexMenu.Items.Where(t => t.Action.Count > 0))
                        {
                            try
                            {
                                // When Media is empty, new Uri(null) throws and the per-item catch
                                // skips that item, so one bad item doesn't stop the rest.
                                Tiles.Add(AddToSideBarPanel(this, item.Content.FirstOrDefault(t => t.Name == "Text")?.Value.ToString(), null, null, null, false, FFImageLoading.Svg.Forms.SvgImageSource.FromUri(new Uri(item.Media.FirstOrDefault()?.Value.ToString()), 0, 0, true, null), "", true));
                                // The lookup matches on the first content entry, so it finds the
                                // item just added only when that entry is the "Text" one.
                                var existingItem = _menuNavigationItems.FirstOrDefault(t => t.Token == item.Content.FirstOrDefault()?.Value.ToString());
                                if (existingItem != null)
                                {
                                    // Replaces the click handlers: first unwind pages back to the
                                    // menu, then run the item's tile action, showing a warning if
                                    // it throws.
                                    existingItem.ButtonClickEvents = new List<EventHandler>
                                    {
                                        async (sender, e) =>
                                        {
                                            //Clear the navigation stack just before you navigate to the next page
                                            foreach (var l in CurrentPage.Navigation.NavigationStack.Reverse())
                                            {
                                                if (l is Bravatec.Xamarin.Forms.Menu.Menu)
                                                {
                                                    break;
                                                }
                                                else
                                                {
                                                    // On iOS each page is removed from the stack
                                                    // directly; on other platforms the main page is
                                                    // popped once per page above the menu.
                                                    if (Device.RuntimePlatform == Device.iOS)
                                                    {
                                                        l.Navigation.RemovePage(l);
                                                    }
                                                    else
                                                    {
                                                        Application.Current.MainPage.Navigation.PopAsync();
                                                    }
                                                }
                                            }
                                            // Forces a collection after the unwound pages are
                                            // released.
                                            GC.Collect();

                                           
                                                try
                                                {
                                                    await Bravatec.Xamarin.Shell.Controls.Widgets.Tile.TileAction(
                                                        item.Content.FirstOrDefault(t => t.Name == "Text")?.Value.ToString(),
                                                        item.Action,
                                                        this.DataManager,
                                                        0);
                                                }
                                                catch (Exception ex)
                                                {
                                                    Device.BeginInvokeOnMainThread(()=>{

                                                        Application.Current.MainPage.DisplayAlert("Warning", "Error Loading Tile action", "OK");
                                                        });
                                                }
                                            }
                                    };
                                }
                            }
                            catch (Exception ex)
                            {
                            }
                        }
                    }
                }

                // Fixed tail of the menu. Click behaviour comes from GenerateButtonClicks, which
                // receives these tile names.
                Tiles.Add(AddToSideBarPanel(this, "", null, null, null, false, null, "", true));
                Tiles.Add(AddToSideBarPanel(this, "Account", this.Options.MenuTilesSvgAccounts, null, null, false, this.Options.SvgMenuAccounts, "", true));
                Tiles.Add(AddToSideBarPanel(this, "Help", this.Options.MenuTilesSvgVacancy, null, null, false, this.Options.SvgMenuHelp, "", true));
                Tiles.Add(AddToSideBarPanel(this, "Log Out", this.Options.MenuTilesSvgVacancy, null, null, false, this.Options.SvgMenuLogOut, "", true));

                // Draws the channel tabs from the same l_Channels list, after the tiles are built.
                LoadChannels();
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        /// <summary>
        /// Rebuilds the tab strip from scratch. Children are cleared, and the first non-header
        /// channel (matched by Name) is drawn as selected.
        /// </summary>
        private void LoadChannels()
        {
            this.MainUpdatesGrid.Children.Clear();

            this.MainUpdatesGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            this.MainUpdatesGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            sl_Headers = new StackLayout { Orientation = StackOrientation.Horizontal, HeightRequest = 60, HorizontalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(20, 0, 20, 0), BackgroundColor = Color.Transparent };
            int CampusChannelNumber = 0;


            foreach (var t in o_options.l_Channels.Where(t => { return t.Category.ToLower() != "header"; }))
            {
                var enumerable = t.Children.Where(t => { return t is Bravatec.Core.Models.Api.Campus.Widget.Base; });
                if (t.Children.Count > 0 && enumerable.Any(t =>
                    {
                        return ((Bravatec.Core.Models.Api.Campus.Widget.Base)t).Platforms.Any(s =>
                        {
                            return s is Mobile;
                        });
                    }))
                {
                    // The tab number only counts qualifying channels. For example, if the second
                    // channel has no mobile widgets, the third channel becomes "Campus Channel 2".
                    CampusChannelNumber++;
                    this.sl_Headers.Children.Add(AddChannelLabels(t.Name, t.Id == this.o_options.l_Channels.First(t => { return t.Name.ToLower() != "header"; }).Id, t.Id, CampusChannelNumber));
                }
            }

            ScrollView hScroll = new ScrollView
            {
                 Padding = new Thickness(0),
                ClassId = "Channels",
                Orientation = ScrollOrientation.Horizontal,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Default,
                HeightRequest = 60,
                Content = sl_Headers,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent
            };


            // The tab strip and its background are only shown for two or more tabs; with one tab,
            // row 0 stays empty. Both carry ClassId "Channels" so SwitchChannel keeps them when it
            // clears the grid.
            if (sl_Headers.Children.Count > 1)
            {
                this.MainUpdatesGrid.Children.Add(
                    new BoxView
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Color = this.o_options.CampusHeaderBackground,
                        ClassId = "Channels"
                    },
                    0,
                    0);
                this.MainUpdatesGrid.Children.Add(
                    hScroll,
                    0,
                    0);
            }

            // Reached after GetConfiguration when no channels were loaded; the same guarded
            // ErrorHandling call as in the appear handler.
            if (this.o_options.l_Channels.Count == 0)
            {
                Device.BeginInvokeOnMainThread(() => { try { ErrorHandling(); } catch { this.DataManager.Logout(this); } });
            }
        }

        /// <summary>
        /// With the API enabled, a missing configuration is shown as an error and the user is
        /// logged out. Otherwise the stored token is decrypted with the device id. If RememberMe is
        /// not "true" or the token is blank, the user is asked to sign in again, and logout happens
        /// only when they choose OK. In any other case nothing happens.
        /// </summary>
        async void ErrorHandling()
        {
            if (CheckIsApiEnabled(DataManager))
            {
                await Application.Current.MainPage.DisplayAlert("Error", "Unable to load homepage configuration. Logging out", "OK");
                this.DataManager.Logout(this);
            }
            else
            {
                var deviceId = CrossDeviceInfo.Current.Id;

                var userToken = SettingsManager.DecryptToken(SettingsManager.Load("ApiAuthToken"), deviceId);
                var RememberMe = SettingsManager.Load("RememberMe");
                if (RememberMe.ToLower() != "true" || string.IsNullOrWhiteSpace(userToken))
                {
                    if (await Application.Current.MainPage.DisplayAlert("Error", "Sorry, you need to sign back in due to inactivity", "OK", "Cancel")){
                        this.DataManager.Logout(this);
                        }
                    }
                }
            }

        /// <summary>
        /// Resolves the channel, then either redirects for a pathway trigger or redraws. Resolution
        /// order: a positive id picks a child of the current channel (ChildChannel true) or a
        /// top-level channel by id. Otherwise the lookup is by case-insensitive name, and an empty
        /// name means the first non-header channel. For example, SwitchChannel("News") uses the
        /// default id 0 and matches by name.
        /// </summary>
        internal void SwitchChannel(string Channel, long? ChannelId = 0, bool ChildChannel = false)
        {
            Bravatec.Core.Models.Api.Campus.Channel channel;
            if (ChannelId != null && ChannelId > 0)
            {
                if (ChildChannel)
                {
                    // Depends on CurrentChannel being set by an earlier switch, because the parent
                    // is found by that lower-cased name.
                    channel = (Bravatec.Core.Models.Api.Campus.Channel)o_options.l_Channels.FirstOrDefault(t => { return t.Name.ToLower() == CurrentChannel; }).Children.FirstOrDefault(t =>
                    {
                        return t is Bravatec.Core.Models.Api.Campus.Channel && ((Bravatec.Core.Models.Api.Campus.Channel)t).Id == ChannelId;
                    });
                }
                else
                {
                    channel = o_options.l_Channels.FirstOrDefault(t => { return t.Id == ChannelId; });
                }
            }
            else
            {
                channel = o_options.l_Channels.FirstOrDefault(t => { return Channel != "" ? t.Name.ToLower() == Channel.ToLower() : t.Name.ToLower() != "header"; });
            }

            // An unknown channel only shows an alert; the current tabs and content stay as they
            // are.
            if (channel == null)
            {
                Application.Current.MainPage.DisplayAlert("Warning", "This channel is not available", "OK");
                return;
            }

            // for career pathway redirect and don't show content.
            try
            {
                // Inspects the first action of the channel's first child, cast to Tile. If any
                // property has Ref "trigger" (case-insensitive), the method returns without
                // switching, whether or not the value is "pathway". A non-Tile first child, or an
                // empty list, throws, and the catch falls through to a normal switch.
                if (((Bravatec.Core.Models.Api.Campus.Widget.Tile)channel.Children.First()).Action.First().Properties != null)
                {
                    if (((Bravatec.Core.Models.Api.Campus.Widget.Tile)channel.Children.First()).Action.First().Properties.Any(t =>
                        {
                            return t.Ref != null && t.Ref.ToLower() == "trigger";
                        }))
                    {
                        if (((Bravatec.Core.Models.Api.Campus.Widget.Tile)channel.Children.First()).Action.First().Value.ToString() == "pathway")
                        {
                            // Default destination, replaced by the "Destination" property when the
                            // action has one.
                            var s_PathwayUrl = "https://careerpathway.jalberia.co.uk/";
                            if (((Bravatec.Core.Models.Api.Campus.Widget.Tile)channel.Children.First()).Action.First().Properties != null && ((Bravatec.Core.Models.Api.Campus.Widget.Tile)channel.Children.First()).Action.First().Properties.Count > 0)
                            {
                                if (((Bravatec.Core.Models.Api.Campus.Widget.Tile)channel.Children.First()).Action.First().Properties.Exists(t => t.Ref == "Destination"))
                                {
                                    s_PathwayUrl = ((Bravatec.Core.Models.Api.Campus.Widget.Tile)channel.Children.First()).Action.First().Properties.First(t => t.Ref == "Destination").Value.ToString();
                                }
                            }

                            _ = Task.Run(async () =>
                              {
                                  //geta user identity for pathways SSO
                                  (bool Success, Bravatec.Core.Models.Sql.LookupResult pathwayData) = await DataManager.api.CallApiAsync<Bravatec.Core.Models.Sql.LookupResult>($"/v1/account/user/sso?url={s_PathwayUrl}", RequestMethod.GET);
                                  if (Success && pathwayData != null)
                                  {
                                      Device.BeginInvokeOnMainThread(() =>
                                      {
                                          var returnURL = $"cplapps{DataManager.Options.ApplicationId}://{DependencyService.Get<Bravatec.Xamarin.Forms.Classes.Interfaces.IDeviceInfo>().GetBundleIdentifier().ToLower()}";
                                          Launcher.TryOpenAsync(new Uri($"{s_PathwayUrl}/?ReturnToUrl={returnURL.Replace("/", "%2F").Replace(":", "%3A")}&SSO={pathwayData.Description}"));
                                      });
                                  }
                                  else
                                  {
                                      Device.BeginInvokeOnMainThread(() =>
                                      {
                                          Launcher.TryOpenAsync(new Uri(s_PathwayUrl));
                                      });
                                  }
                              }
                            );
                        }
                        return;
                    }
                }
            }
            catch (Exception)
            {
            }

            // Recolours the tabs by comparing each label's StyleId with the channel id, so a
            // channel with a null id leaves every tab unselected.
            this.CurrentChannel = channel.Name.ToLower();
            if (this.sl_Headers != null)
            {
                foreach (var v in sl_Headers.Children)
                {
                    var label = v as Label;
                    if (label != null)
                    {
                        if (channel.Id != null && label.StyleId == channel.Id.Value.ToString())
                        {
                            label.TextColor = o_options.CampusAltPrimary;
                        }
                        else
                        {
                            label.TextColor = o_options.CampusAltSecondary;
                        }
                    }
                }
            }

            // Enumerable.Reverse buffers the children first, so removing inside the loop is safe.
            // Everything except the "Channels" tab strip and its background is removed.
            foreach (var v in this.MainUpdatesGrid.Children.Reverse())
            {
                if (v.ClassId != "Channels")
                {
                    this.MainUpdatesGrid.Children.Remove(v);
                }
            }

            // Closes any "FilterScreen" overlays left on the current menu page, so they do not sit
            // over the new channel.
            if (Application.Current.MainPage is not null && Application.Current.MainPage is NavigationPage)
            {
                if (((NavigationPage)Application.Current.MainPage)
                    .CurrentPage is Bravatec.Xamarin.Forms.Menu.Menu)
                {

                    Grid content = (Grid)((Bravatec.Xamarin.Forms.Menu.Menu)((NavigationPage)Application.Current.MainPage).CurrentPage).Content;
                    foreach (var v in content.Children.Reverse())
                    {
                        if (v.ClassId == "FilterScreen")
                        {
                            content.Children.Remove(v);
                        }
                    }
                }
            }

            // Unwinds pages above the menu so the new channel appears on the menu itself. It uses
            // the same iOS-remove versus pop split as the context-menu clicks.
            foreach (var page in CurrentPage.Navigation.NavigationStack.Reverse())
            {
                if (page is Bravatec.Xamarin.Forms.Menu.Menu)
                {
                    break;
                }
                else
                {
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        page.Navigation.RemovePage(page);
                    }
                    else
                    {
                        Application.Current.MainPage.Navigation.PopAsync();
                    }
                }
            }
            // Row 1 receives a new CampusChannel built for just the resolved channel.
            this.MainUpdatesGrid.Children.Add(
                new CampusChannel(
                    this.DataManager,
                    CurrentChannel,
                    new List<Bravatec.Core.Models.Api.Campus.Channel>
                    {
                        channel
                    }
                ),
                0,
                1
            );

            // clear current tiles and widgets
            var menu = (Bravatec.Xamarin.Forms.Menu.Menu)Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault(t => t is Bravatec.Xamarin.Forms.Menu.Menu);
            // The tile grid and the footer grid inside the topmost menu are hidden, so only the
            // channel content shows.
            var tilesInner = menu.tileGridInner?.Children.FirstOrDefault(t => { return t is Grid && t.ClassId == "Tiles"; });
            if (tilesInner is Grid tileGrid)
            {
                tileGrid.IsVisible = false;
            }

            var footerInner = menu.tileGridInner?.Children.FirstOrDefault(t => { return t is Grid && t.ClassId == "Footer"; });
            if (footerInner is Grid footerGrid)
            {
                footerGrid.IsVisible = false;
            }
        }

        /// <summary>
        /// Fetches the activity feed and stores its summary. The bubble flag is set when the unseen
        /// count differs from the stored one; for example, stored 3 and new 5 gives true, and equal
        /// counts give false. Any failure, including a null feed, is swallowed and leaves the
        /// previous values.
        /// </summary>
        private async void GetActivity(int PageCount, Bravatec.Xamarin.Forms.Menu.Menu _menu)
        {
            try
            {
                    var activityView = (await DataManager.api.CallApiAsync<ActivityFeed>("/v1/Activity/", RequestMethod.GET)).Item2;
                var ShowActivityBubble = DataManager.av_SummaryCount.Unseen_Count != activityView.av_Summary.Unseen_Count;

                DataManager.b_ShowActivityBubble = ShowActivityBubble;

                DataManager.av_SummaryCount = activityView.av_Summary;
            }
            catch (Exception e)
            {
            }
        }
        
        /// <summary>
        /// Fallback after the splash check. A returned survey is pushed as a SplashSurvey page on
        /// the UI thread, and an exception reports an API fault for the survey endpoint.
        /// </summary>
        private async void GetSurvey()
        {
            Generic_Survey engagementSurvey = null;
            try
            {
                var (Success, engagementSurvey1) = await DataManager.api.CallApiAsync<Generic_Survey>($"/v1/survey/engagementSurvey", RequestMethod.GET);
                engagementSurvey = engagementSurvey1;
                if (Success && engagementSurvey is not null)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ((NavigationPage)Application.Current.MainPage).Navigation.PushAsync(new SplashSurvey(DataManager, engagementSurvey));
                    });
                }
            }
            catch
            {
                DataManager.APIFaultMessage("Survey/EngagementSurvey");
            }
        }
        /// <summary>
        /// If the call succeeds with items, only the first item is shown as a full overlay. If it
        /// succeeds with no items, the survey is checked. If Success is false, nothing more
        /// happens. An exception also falls back to the survey check.
        /// </summary>
        private async void GetSplashItems()
        {
            try
            {
                var (Success, SplashItems) = await DataManager.api.CallApiAsync<List<Bravatec.Core.Models.Api.Campus.Splash.Item>>($"/v1/campus/splash/items", RequestMethod.GET);
                if (Success)
                {
                    if (SplashItems is not null && SplashItems.Any())
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // Overlay layout: title and description share two star rows, and the
                            // "View resource" button sits in the Auto bottom row.
                            Grid splashItem = new Grid()
                            {
                                VerticalOptions = LayoutOptions.FillAndExpand,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                BackgroundColor = Color.White
                            };
                            splashItem.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                            splashItem.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                            splashItem.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });

                            splashItem.Children.Add(new Label()
                            {
                                Text = SplashItems[0].Title,
                                HorizontalOptions = LayoutOptions.Center,
                                HorizontalTextAlignment = TextAlignment.Center,
                                VerticalOptions = LayoutOptions.End,
                                FontSize = DataManager.Options.LargeTextSize,
                                FontFamily = DataManager.Options.TextFamilyBold,
                                Margin = new Thickness(16,20),
                                VerticalTextAlignment = TextAlignment.End,
                            }, 0, 0);
                            splashItem.Children.Add(new Label()
                            {
                                Text = SplashItems[0].Description,
                                HorizontalOptions = LayoutOptions.Center,
                                HorizontalTextAlignment = TextAlignment.Center,
                                VerticalOptions = LayoutOptions.Start,
                                FontSize = DataManager.Options.SecondaryTextSize,
                                FontFamily = DataManager.Options.TextFamily,
                                Margin = new Thickness(16),
                                VerticalTextAlignment = TextAlignment.Start,
                            }, 0, 1);


                            Button viewResource = new Button()
                            {
                                Text = "View resource",
                                VerticalOptions = LayoutOptions.End,
                                HorizontalOptions = LayoutOptions.Fill,
                                FontSize = DataManager.Options.PrimaryTextSize,
                                FontFamily = DataManager.Options.TextFamily,
                                BackgroundColor = DataManager.Options.Primary,
                                TextColor = Color.White,
                                Margin = new Thickness(16)
                            };
                            splashItem.Children.Add(viewResource, 0, 2);

                            ((Bravatec.Xamarin.Forms.Menu.Menu)Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault(l => { return l is Bravatec.Xamarin.Forms.Menu.Menu; })).BaseContent.Children.Add(
                                    splashItem
                                    );
                            // Disabling menu navigation makes the footer tap handler ignore taps
                            // while the overlay is up; the button click turns it back on.
                            DataManager.Options.AllowMenuNavigation = false;
                            viewResource.Clicked += (s, e) =>
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    // The item is marked as viewed first, with the click handler
                                    // waiting for that call. The overlay is then removed from the
                                    // topmost menu, and the item's tile action is started without
                                    // being awaited.
                                    var ViewedRes = Task.Run(async () =>
                                        await DataManager.api.CallApiAsync<JValue>($"/v1/campus/splash/item/{SplashItems[0].Id}/viewed", RequestMethod.GET))
                                        .Result;

                                    ((Bravatec.Xamarin.Forms.Menu.Menu)Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault(l => { return l is Bravatec.Xamarin.Forms.Menu.Menu; })).BaseContent.Children.Remove(
                                    splashItem
                                    );


                                    Bravatec.Xamarin.Shell.Controls.Widgets.Tile.TileAction(SplashItems[0].Title, SplashItems[0].Actions, DataManager, 0);
                                    DataManager.Options.AllowMenuNavigation = true;
                                });
                            };

                            return;
                        });



                        return;
                    }
                    else
                    {
                        GetSurvey();
                    }
                }
            }
            catch
            {
                GetSurvey();
            }
        }

        /// <summary>
        /// Creates a menu tile whose token is the tile name, whose "visibility" action is the given
        /// delegate, and whose clicks come from GenerateButtonClicks. It then registers a sidebar
        /// item: the "*ContentHub" name always gets the Content Hub item, and other names get a
        /// button only when showOnSideBar is true.
        /// </summary>
        public static MenuTile AddToSideBarPanel(MainMenuV3 layout, string tileName, SvgImageSource icon, int? genericConfigKey = null, BooleanDelegate visibilityAction = null, bool showTile = true, SvgImageSource svgIcon = null, string description = "", bool showOnSideBar = true, long? CampusChannelId = null)
        {
            var menuTile = new MenuTile()
            {
                IsButton = true,
                GenericConfigKey = genericConfigKey,
                Actions = new Dictionary<string, BooleanDelegate>
                 {
                     {"visibility", visibilityAction},
                 },
                IsVisible = showTile,
                Token = tileName,
                ButtonClickEvents = GenerateButtonClicks(tileName, layout, genericConfigKey, CampusChannelId),
                CanScroll = false,
                Width = 1,
                Height = 1
            };

            menuTile.Content = CreateTileContent(menuTile, tileName, tileName, icon, layout.Options, description);

            if (tileName == "*ContentHub")
            {
                AddNavigationBarContentHub(layout, "Content Hub", menuTile, svgIcon);
            }
            else if (showOnSideBar)
            {
                AddNavigationBarButton(layout, tileName, menuTile, svgIcon);
            }
            return menuTile;
        }

        /// <summary>
        /// Content Hub sidebar entry with a fixed title and colours, a 2 px divider, the SVG shown
        /// and no notification bubble. It shares the tile's click events and token.
        /// </summary>
        private static void AddNavigationBarContentHub(MainMenuV3 layout, string tileName, MenuTile tile, SvgImageSource svgIcon)
        {
            var item = new MenuSidebarItem
            {
                Title = "Content Hub",
                ButtonClickEvents = tile.ButtonClickEvents,
                Token = tile.Token,
                DividerRow = new GridLength(2, GridUnitType.Absolute),
                BackgroundColor = Color.FromHex("#eaeaef"),
                TextColor = Color.FromHex("#3f3d56"),
                FontSize = 20,
                Margin = 5,
                ImgIcon = svgIcon,
                TextFontFamily = layout.o_options.TextFamilyBold,
                ShowSVG = true,
                ShowNotification = false
            };
            layout._menuNavigationItems.Add(item);
        }

        /// <summary>
        /// Any name containing "Channel" is styled as a channel entry: 20 pt text, SVG hidden, a 15
        /// px icon column. Other entries use 15 pt text. The "Channel~" prefix is removed before
        /// the title is formatted, so "Channel~News" displays as "News".
        /// </summary>
        private static void AddNavigationBarButton(MainMenuV3 layout, string tileName, MenuTile tile, SvgImageSource svgIcon)
        {

            var isContextMenu =

                tileName.Contains("Channel");

            var item = new MenuSidebarItem
            {
                Title = tileName.Replace("Channel~", "").Format(layout.Options.MenuTileTextType),
                ButtonClickEvents = tile.ButtonClickEvents,
                Token = tile.Token,
                DividerRow = new GridLength(0, GridUnitType.Absolute),
                BackgroundColor = Color.White,
                TextColor = Color.Black,
                FontSize = isContextMenu ? 20 : 15,
                Margin = 5,
                ImgIcon = svgIcon,
                TextFontFamily = layout.o_options.TextFamilyBold,
            };
            if (isContextMenu)
            {
                item.SVGGridWidth = new GridLength(15, GridUnitType.Absolute);
                item.ShowSVG = false;
            }

            // The bubble count comes from the base menu data for this item, and the bubble is
            // shown only when the count is above zero.
            int notifcationCount = BaseMenuData.GetNotificationBubbleCount(item);

            item.NotificationCount = notifcationCount.ToString();
            item.ShowNotification = notifcationCount > 0;

            layout._menuNavigationItems.Add(item);
        }

        /// <summary>
        /// Builds the visual for a tile: a 50 px single-row grid with a rounded Primary-coloured
        /// box behind an inner grid. The inner grid holds three columns: an auto-width 30x30 icon,
        /// the white label in the star column, and the notification bubble in a fixed 25 px column.
        /// </summary>
        public static Grid CreateTileContent(MenuTile tile, string tileName, string id, SvgImageSource icon, Options options, string Description)
        {
            var outer = new Grid
            {
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(5, 5),
                ColumnSpacing = 5,
                RowSpacing = 0,
            };
            outer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) });

            var inner = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(5, 0)
            };
            inner.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            inner.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            inner.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25, GridUnitType.Absolute) });

            outer.Children.Add(
                new BoxView
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    CornerRadius = 5,
                    BackgroundColor = options.Primary
                }
            );

            inner.Children.Add(
                new SvgCachedImage
                {
                    DownsampleToViewSize = true,
                    WidthRequest = 30,
                    HeightRequest = 30,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Aspect = Aspect.AspectFit,
                    Margin = 0,
                    Source = icon
                }
            );

            inner.Children.Add(
                new Label
                {
                    Text = tileName,
                    TextColor = Color.White,
                    BackgroundColor = Color.Transparent,
                    VerticalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center,
                    FontFamily = options.TextFamilyBold,
                    FontSize = 14
                }, 1, 0
            );


            var notificationBubble = AddGenericNotificationBubble(options, tile);

            notificationBubble.Margin = new Thickness(0, 10);
            notificationBubble.HorizontalOptions = LayoutOptions.Start;
            notificationBubble.VerticalOptions = LayoutOptions.Center;

            inner.Children.Add(
                notificationBubble,
                2,
                0
            );

            outer.Children.Add(inner);

            return outer;
        }

        /// <summary>
        /// Builds the bottom tab bar and publishes it as the static footerGrid. Single-user logins
        /// get three columns and only the Home, Courses and Stats items. Others get one column per
        /// configured footer item.
        /// </summary>
        private Frame GenerateFooter(DataManager da_datamanager)
        {
            Frame dividing_line = (new Frame
            {
                BackgroundColor = Color.FromHex("9A9A9A"),
                Padding = new Thickness(0, 1, 0, 0),
            });

            Frame back_line = (new Frame()
            {
                Margin = new Thickness(0, 1, 0, 0),
                Padding = (Device.RuntimePlatform == "Android" ? new Thickness(0, 1, 0, 0) : new Thickness(0)),
                BackgroundColor = Options.MenuFooterColour
            });

            var footerGrid = new Grid
            {
                RowSpacing = 0,
                Padding = new Thickness(0),
                Margin = new Thickness(20, 0),
                ColumnSpacing = 0,
                BackgroundColor = Options.MenuFooterColour,
                HeightRequest = Device.RuntimePlatform == "Android" ? 70 : 80
            };

            MainMenuV3.footerGrid = footerGrid;

            int ColumnCount = 0;
            if (this.DataManager.SingleUser != null)
            {
                ColumnCount = 3;
            }
            else
            {
                ColumnCount = o_options.kvp_FooterItems.Count;
            }

            for (int i = 0; i < ColumnCount; i++)
            {
                footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            }

            List<KeyValuePair<string, string>> l_Footer = new List<KeyValuePair<string, string>>();
            var tapGestureRecognizer = new TapGestureRecognizer();

            // l_Footer is the same list object as kvp_FooterItems, so the RemoveAll below also
            // changes the list held by the options.
            l_Footer = o_options.kvp_FooterItems;
            if (this.DataManager.SingleUser != null)
            {
                l_Footer.RemoveAll(r => r.Key != "Home" && r.Key != "Courses" && r.Key != "Stats");
            }

            for (int i = 0; i < l_Footer.Count; i++)
            {
                var image = new SvgCachedImage();
                Grid Item_Footer = new Grid();
                // ClassId keeps the item key for routing the tap, and AutomationId keeps the
                // display text, which is compared with FooterFocus.
                Item_Footer.ClassId = l_Footer[i].Key;
                Item_Footer.AutomationId = l_Footer[i].Value;
                Item_Footer.BackgroundColor = Options.MenuFooterColour;
                Item_Footer.Margin = new Thickness(0, 5);

                Item_Footer.VerticalOptions = Device.RuntimePlatform == "iOS" ? LayoutOptions.Start : LayoutOptions.Center;

                Item_Footer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30, GridUnitType.Absolute) });
                Item_Footer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                image.VerticalOptions = LayoutOptions.Fill;
                Label labelFooter = new FontLabel
                {
                    Text = l_Footer[i].Value,
                    TextColor = o_options.FooterUnselectedColour,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontFamily = o_options.TextFamilyLight,
                    FontSize = o_options.FooterTextFontSize,
                    HorizontalOptions = LayoutOptions.Center,
                };


                // The focused item is matched by display text. It gets the selected icon and the
                // PrimaryAppColour label, which the tap handler later treats as "already
                // selected".
                if (l_Footer[i].Value == o_options.FooterFocus)
                {
                    RenderFooterIcons(true, l_Footer[i].Key, image, o_options);
                    labelFooter.TextColor = o_options.PrimaryAppColour;
                }
                else
                {
                    RenderFooterIcons(false, l_Footer[i].Key, image, o_options);
                }



                Item_Footer.Children.Add(image, 0, 0);
                Item_Footer.Children.Add(labelFooter, 0, 1);


                int UnseenCount = 0;

                UnseenCount = DataManager.av_SummaryCount.Unseen_Count;

                // The red dot appears on the Activity item when it is not focused and there are
                // unseen items. FooterFocus holds display text, so the "Home" checks match only
                // when the home item's text is "Home".
                if (o_options.FooterFocus != l_Footer[i].Value && l_Footer[i].Key == "Activity" && UnseenCount > 0)
                {

                        if (o_options.FooterFocus == "Home")
                        {
                            ActivityBubbleShowing = true;
                        }
                        Item_Footer.Children.Add(
                              new BoxView
                              {
                                  BackgroundColor = Color.Red,
                                  HorizontalOptions = LayoutOptions.End,
                                  VerticalOptions = LayoutOptions.Start,
                                  Margin = new Thickness(0, 0, 10, 0),
                                  CornerRadius = 6,
                                  HeightRequest = 12,
                                  WidthRequest = 12

                              }
                          );
                }
                else if (o_options.FooterFocus == "Home" && UnseenCount == 0)
                {
                    ActivityBubbleShowing = false;
                }

                // One TapGestureRecognizer is shared by all items; the sender grid identifies
                // which item was tapped.
                footerGrid.Children.Add(Item_Footer, i, 0);
                Item_Footer.GestureRecognizers.Add(tapGestureRecognizer);
            }

            // Debounce flag: it is set on a handled tap and cleared 250 ms after handling
            // finishes, so rapid repeat taps are dropped.
            bool b_StopSpam = false;

            tapGestureRecognizer.Tapped += async (sender, e) =>
            {
                var tappedLabel = (Label)((Grid)sender).Children.FirstOrDefault(f => f is Label);
                // Taps are ignored while menu navigation is disabled, such as under the splash
                // overlay, and on the item whose label already has the selected colour.
                if (!this.DataManager.Options.AllowMenuNavigation || (tappedLabel != null && tappedLabel.TextColor == this.o_options.PrimaryAppColour))
                {
                    return;
                }

                if (!b_StopSpam)
                {
                    b_StopSpam = true;
                    var mp = Application.Current.MainPage;
                    // Unwinds to the menu first. On iOS with exactly two pages on the stack, the
                    // page is removed; otherwise each page is popped and awaited.
                    foreach (var p in Application.Current.MainPage.Navigation.NavigationStack.Reverse())
                    {
                        if (p is Bravatec.Xamarin.Forms.Menu.Menu)
                        {
                            break;
                        }
                        else if (Device.RuntimePlatform == "iOS" && mp.Navigation.NavigationStack.Count == 2)
                        {
                            mp.Navigation.RemovePage(p);
                        }
                        else
                        {
                            await Application.Current.MainPage.Navigation.PopAsync();
                        }
                    }
                    GC.Collect();

                    var Item_Footer = (Grid)sender;


                    if (_settingsManager != null && _settingsManager.InternetConnectionStatus() == "no connection")
                    {
                        await Application.Current.MainPage.DisplayAlert("No internet connection available", "Unavailable in offline mode", "OK");
                    }
                    else
                    {
                        // Focus moves to the tapped item's display text before navigating, so the
                        // next footer render highlights it.
                        this.o_options.FooterFocus = Item_Footer.AutomationId;

                        switch (Item_Footer.ClassId)
                        {
                            case "Home":
                                // Home only does something extra when the bubble state differs
                                // from what this footer last showed; then NavCtr is pushed
                                // modally. Otherwise the earlier unwind back to the menu is the
                                // whole effect.
                                if (da_datamanager.b_ShowActivityBubble != this.ActivityBubbleShowing)
                                {
                                    try
                                    {
                                        await Application.Current.MainPage.Navigation.PushModalAsync(new NavCtr(da_datamanager));
                                    }
                                    catch (Exception ex)
                                    {
                                        ex.ToString();
                                    }
                                    break;
                                }
                                break;
                            case "Courses":
                                await Application.Current.MainPage.Navigation.PushAsync(new Courses(da_datamanager));
                                break;
                            case "Library":
                                await Application.Current.MainPage.Navigation.PushAsync(new Bookshelf(da_datamanager, 0));
                                break;
                            case "Stats":
                                await Application.Current.MainPage.Navigation.PushAsync(new Stats(da_datamanager));
                                break;
                            case "Profile":
                                await Application.Current.MainPage.Navigation.PushAsync(new UserProfile(da_datamanager, DataManager.MultiUser.MultiUserId));
                                break;
                            case "News":
                                await Application.Current.MainPage.Navigation.PushAsync(new NewsPage(da_datamanager, 0, 0));
                                break;
                            case "Inbox":
                                await Application.Current.MainPage.Navigation.PushAsync(new MessagesPage(da_datamanager));

                                break;
                            case "Activity":
                                await Application.Current.MainPage.Navigation.PushAsync(new ActivityCenter(da_datamanager));

                                break;
                            case "Search":
                                var SearchPage = new CampusSearch(da_datamanager);
                                await Application.Current.MainPage.Navigation.PushAsync(SearchPage);
                                break;
                            // Keys without a built-in page are handed to the options' FooterClick
                            // with the item key.
                            default:
                                o_options.FooterClick(Item_Footer.ClassId);
                                break;
                        }
                    }
                    Device.StartTimer(TimeSpan.FromMilliseconds(250), () => { b_StopSpam = false; return false; });
                    GC.Collect();
                    mp = null;
                }
            };

            // For one specific MultiUserId the tab grid is not attached, and an empty back_line
            // frame is returned. On Android, the bar is wrapped in a grey frame whose 1 px top
            // padding shows as a divider line.
            if (da_datamanager.MultiUser?.MultiUserId != 2090299)
            {
                back_line.Content = footerGrid;
                if (Device.RuntimePlatform == "Android")
                {
                    dividing_line.Content = back_line;
                    return dividing_line;
                }
            }
            return back_line;
        }

        /// <summary>
        /// Finds the icon configuration whose FooterTerm equals the item key. When selected, it
        /// prefers the remote BrandingSource over LocalSource; when unselected, it prefers
        /// UnselectedBrandingSource over UnselectedLocalSource. An item with no configuration keeps
        /// its current image.
        /// </summary>
        static void RenderFooterIcons(bool Selected, string Type, SvgCachedImage img, Options o_options)
        {
            var Branding = o_options.l_FooterIcons.FirstOrDefault(t => t.FooterTerm == Type);
            if (Branding != null)
            {
                img.Source = Selected ? !string.IsNullOrWhiteSpace(Branding.BrandingSource) ? SvgImageSource.FromUri(new Uri(Branding.BrandingSource)) : Branding.LocalSource : !string.IsNullOrWhiteSpace(Branding.UnselectedBrandingSource) ? SvgImageSource.FromUri(new Uri(Branding.UnselectedBrandingSource)) : Branding.UnselectedLocalSource;
            }
        }

        /// <summary>
        /// Recolours whatever grid footerGrid currently points to, matching ClassId
        /// case-insensitively, so "courses" highlights the "Courses" item. Before GenerateFooter
        /// has run, footerGrid holds the constructor's grid, which has no Grid children, so nothing
        /// changes.
        /// </summary>
        public static void ToggleHighlightedFooters(String Type, Options opt)
        {
            foreach (Grid FooterTile in footerGrid.Children.Where(w => w is Grid))
            {
                var img = (SvgCachedImage)FooterTile.Children.FirstOrDefault(f => f is SvgCachedImage);
                var label = (Label)FooterTile.Children.FirstOrDefault(f => f is Label);
                if (FooterTile.ClassId.ToLower() == Type.ToLower())
                {
                    RenderFooterIcons(true, FooterTile.ClassId, img, opt);
                    label.TextColor = opt.PrimaryAppColour;
                }
                else
                {
                    RenderFooterIcons(false, FooterTile.ClassId, img, opt);
                    label.TextColor = opt.FooterUnselectedColour;
                }
            }
        }
    }
}
