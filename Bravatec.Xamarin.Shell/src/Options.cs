/*
 * Holds the shell app's branding and behaviour settings on top of the base Options: colours,
 * fonts, texts, embedded image and SVG resources, layout sizes and feature switches, with defaults
 * mostly set by field initializers and exposed through get/set properties. Many backing fields are
 * nullable, so their properties return a colour or font from the base class, or from another
 * property here, until a value is assigned. SelectMainMenu calls GetCampusConfiguration, which
 * fetches the campus channel list from the API, blocks until it arrives and retries untyped if
 * needed. When channels exist it returns MainMenuV3, otherwise MainMenuV2. CampusTypeBinder limits
 * which types the channel JSON may name through $type hints. GetBrandingJson posts the user-group
 * or multi-user locations of a Settings.json file and returns the first branding value as text, or
 * an empty string on any failure.
 */
using Bravatec.Xamarin.Shell.Classes;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Classes.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using FFImageLoading.Svg.Forms;
using static Bravatec.Xamarin.Forms.LoginBase;
using Bravatec.Core.Enums.Campus;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// Overrides ContactEmail and ContactNumber of the base Options and reads base.DarkText as a
    /// fallback colour. Most members are a private field with a public wrapper property, and the
    /// wrapper's name does not always match the field's.
    /// </summary>
    public class Options : Bravatec.Xamarin.Forms.Options
    {
        #region Variables for Options
        /// <summary>
        /// Backs CallBrandingJSONByUserGroup and is false by default. GetBrandingJson does not read
        /// it: its own b_ByUserGroup parameter defaults to true, so callers pass the choice
        /// explicitly.
        /// </summary>
        private bool _callBrandingJSONByUserGroup = false;
        #endregion


        #region Options Changed Items
        /// <summary>
        /// Backs PrimaryAppColour. The same six hex digits appear, with a leading '#', in
        /// _defaultAvailableEventHex; Color.FromHex accepts either form.
        /// </summary>
        private Color _primaryAppColour = Color.FromHex("0EC4C7");
        /// <summary>
        /// PrimaryHex and the other hex-string properties below default to an empty string, not
        /// null, so a reader gets "" until a value is assigned. This class does not convert them
        /// into its Color fields.
        /// </summary>
        public string PrimaryHex { get; set; } = "";

        /// <summary>
        /// Read and written through the BodyBGColor property, not through a property named after
        /// the field.
        /// </summary>
        private Color _newsBGColour = Color.White;
        public string AppPrimaryHex { get; set; } = "";

        public string ButtonBackgroundHex { get; set; } = "";
        public string SecondaryHex { get; set; } = "";
        public string NavBarHex { get; set; } = "";
        public string NavBarTextHex { get; set; } = "";
        public string AvailableEventHex { get; set; } = "";
        /// <summary>
        /// Holds a string rather than an ImageSource and, like the hex strings, starts empty.
        /// </summary>
        public string CDN_MenuContainerHeaderImage { get; set; } = "";

        private Color _extraSocialMediaBG = Color.White;
        /// <summary>
        /// Has no initializer, so AlternativeTextOnDarkBackground returns base.DarkText until a
        /// colour is assigned.
        /// </summary>
        private Color? _textOnDarkBackground;
        private Color _captionTextColor = Color.FromHex("8C8B9A");

        /// <summary>
        /// Null until assigned; TileBGImage returns it as it is.
        /// </summary>
        private ImageSource _tileBGImage;

        /// <summary>
        /// Starts on "Home", which is both the first key of _kvp_FooterItems and the first
        /// FooterTerm in _l_FooterIcons.
        /// </summary>
        private string _footerFocus = "Home";
        private Color _activityIndicatorColor = Color.Black;
        /// <summary>
        /// Kept as a string with a '#' prefix, unlike the bare digits passed to Color.FromHex
        /// elsewhere in this class.
        /// </summary>
        private string _defaultAvailableEventHex = "#0EC4C7";


        /// <summary>
        /// Five footer entries in list order: Home, Courses, Library, Stats and Profile. Each pair
        /// holds the same text as its key and its value.
        /// </summary>
        private List<KeyValuePair<string, string>> _kvp_FooterItems = new List<KeyValuePair<string, string>>() {
            new KeyValuePair<string, string>("Home", "Home"),
            new KeyValuePair<string, string>("Courses", "Courses"),
            new KeyValuePair<string, string>("Library", "Library"),
            new KeyValuePair<string, string>("Stats", "Stats"),
            new KeyValuePair<string, string>("Profile", "Profile")
        };

        /// <summary>
        /// Starts empty. Each entry pairs an image with a string.
        /// </summary>
        private List<KeyValuePair<ImageSource, string>> _kvp_ExtraSocialMediaItems = new List<KeyValuePair<ImageSource, string>>();


        /// <summary>
        /// Each footer initializer builds its own SvgImageSource from an embedded resource name.
        /// The plain icons come first and their _selected counterparts follow further down.
        /// </summary>
        private SvgImageSource imgs_SvgFooterHomeUrl = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Footers.home.svg");
        private SvgImageSource imgs_SvgFooterFeaturesUrl = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Footers.features.svg");
        private SvgImageSource imgs_SvgFooterSignInUrl = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Footers.sign_in.svg");
        private SvgImageSource imgs_SvgFooterCoursesUrl = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Footers.courses.svg");
        private SvgImageSource imgs_SvgFooterBookshelfUrl = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Footers.bookshelf.svg");
        private SvgImageSource imgs_SvgFooterProfileUrl = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Footers.profile.svg");
        private SvgImageSource imgs_SvgFooterStatsUrl = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Footers.stats.svg");
        /// <summary>
        /// The activity icon gets both variants in this block; its selected form sits here rather
        /// than with the other selected icons below.
        /// </summary>
        private SvgImageSource imgs_SvgFooterActivityUrl = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Footers.activity.svg");
        private SvgImageSource imgs_SvgFooterActivitySelectedUrl = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Footers.activity_selected.svg");

        /// <summary>
        /// The plain messages footer icon has no initializer, so SvgFooterMessagesUrl returns null
        /// until assigned.
        /// </summary>
        private SvgImageSource imgs_SvgFooterMessagesUrl;

        /// <summary>
        /// The plain news footer icon also starts null, and so does SvgFooterNewsUrl.
        /// </summary>
        private SvgImageSource imgs_SvgFooterNewsUrl;

        private SvgImageSource imgs_SvgFooterHomeSelectedUrl = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Footers.home_selected.svg");
        private SvgImageSource imgs_SvgFooterFeaturesSelectedUrl = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Footers.features_selected.svg");
        private SvgImageSource imgs_SvgFooterSignInSelectedUrl = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Footers.sign_in_selected.svg");
        private SvgImageSource imgs_SvgFooterCoursesSelectedUrl = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Footers.courses_selected.svg");
        private SvgImageSource imgs_SvgFooterBookshelfSelectedUrl = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Footers.bookshelf_selected.svg");
        private SvgImageSource imgs_SvgFooterProfileSelectedUrl = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Footers.profile_selected.svg");
        private SvgImageSource imgs_SvgFooterStatsSelectedUrl = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Footers.stats_selected.svg");
        /// <summary>
        /// The selected messages and news icons have no default either, unlike every other selected
        /// footer icon.
        /// </summary>
        private SvgImageSource imgs_SvgFooterMessagesSelectedUrl;
        private SvgImageSource imgs_SvgFooterNewsSelectedUrl;

        /// <summary>
        /// Pairs each footer term with a plain and a selected SVG. It lists the same five terms in
        /// the same order as _kvp_FooterItems, and maps Library to the bookshelf SVGs. Its sources
        /// come from separate FromResource calls, so replacing SvgFooterHomeUrl or another footer
        /// property does not change these entries.
        /// </summary>
        private List<FooterIcons> _l_FooterIcons = new List<FooterIcons>()
        {
            new FooterIcons()
            {
                // UnselectedLocalSource takes the plain SVG and LocalSource the _selected one, as
                // the resource names show for all five entries.
                FooterTerm ="Home",
                UnselectedLocalSource = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Footers.home.svg"),
                LocalSource = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Footers.home_selected.svg")
            },
            new FooterIcons()
            {
                FooterTerm ="Courses",
                UnselectedLocalSource = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Footers.courses.svg"),
                LocalSource = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Footers.courses_selected.svg")
            },
            new FooterIcons()
            {
                FooterTerm ="Library",
                UnselectedLocalSource = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Footers.bookshelf.svg"),
                LocalSource = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Footers.bookshelf_selected.svg")
            },
            new FooterIcons()
            {
                FooterTerm ="Stats",
                UnselectedLocalSource = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Footers.stats.svg"),
                LocalSource = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Footers.stats_selected.svg")
            },
            new FooterIcons()
            {
                FooterTerm ="Profile",
                UnselectedLocalSource = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Footers.profile.svg"),
                LocalSource = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Footers.profile_selected.svg")
            },
        };

        /// <summary>
        /// Six feature cards, each with a name, a description and an image. Inbox uses the messages
        /// image and Checklists uses the authorisations image.
        /// </summary>
        private List<Bravatec.Xamarin.Forms.Features> _kvp_Features = new List<Bravatec.Xamarin.Forms.Features>
        {
            new Bravatec.Xamarin.Forms.Features()
            {
                Name ="Events",
                Description = "Boost team engagement, share knowledge and increase connection and interest",
                img_Source= ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.FeaturesEvents.png")

            },
            new Bravatec.Xamarin.Forms.Features()
            {
                Name ="Inbox",
                Description = "Interact with your staff / colleagues and be notified of newly assigned courses",
                img_Source= ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.FeaturesMessages.png")

            },
            new Bravatec.Xamarin.Forms.Features()
            {
                Name ="Certificates",
                Description = "View and download your certificates",
                img_Source= ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.FeaturesCertificates.png")

            },
            new Bravatec.Xamarin.Forms.Features()
            {
                Name ="Appraisals",
                Description = "Empower your team with clear direction, feedback exchange and recognition",
                img_Source= ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.FeaturesAppraisals.png")
            },
            new Bravatec.Xamarin.Forms.Features()
            {
                Name ="Surveys",
                Description = "Improve communication and engagement by encouraging team feedback",
                img_Source=ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.FeaturesSurveys.png")
            },
            new Bravatec.Xamarin.Forms.Features()
            {
                Name= "Checklists",
                Description = "Manages and monitors team tasks to meet deadlines and track performance",
                img_Source=ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.FeaturesAuthorisations.png")
            }
        };

        #region SVG Icons
        /// <summary>
        /// Off by default and exposed through SvgMenu.
        /// </summary>
        private bool _SvgMenu = false;
        /// <summary>
        /// Menu-slider SVGs. Several fields load the same resource, each as its own instance:
        /// Training uses the news SVG, EventTrainer and Events share the events SVG, and Survey,
        /// Rota and Rotas all load the surveys SVG.
        /// </summary>
        private SvgImageSource imgs_SvgMenuCourses = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.MenuSlider.MenuCourses.svg");
        private SvgImageSource imgs_SvgMenuMessages = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.MenuSlider.MenuMessages.svg");
        private SvgImageSource imgs_SvgMenuStats = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.MenuSlider.menu_stats.svg");
        private SvgImageSource imgs_SvgMenuBookshelf = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.MenuSlider.MenuBookshelf.svg");
        private SvgImageSource imgs_SvgMenuNews = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.MenuSlider.MenuNews.svg");
        /// <summary>
        /// Loads the same news SVG as imgs_SvgMenuNews, so the Training and News menu entries look
        /// alike until one is replaced.
        /// </summary>
        private SvgImageSource imgs_SvgMenuTraining = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.MenuSlider.MenuNews.svg");
        private SvgImageSource imgs_SvgMenuVideos = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.MenuSlider.MenuVideo.svg");
        /// <summary>
        /// Backs SvgMenuCareerPathway.
        /// </summary>
        private SvgImageSource _svgMenuPathway = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.MenuSlider.MenuPathway.svg");
        private SvgImageSource imgs_SvgMenuSocial = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.MenuSlider.MenuSocial.svg");
        /// <summary>
        /// Backs SvgMenuEventTrainer and starts with the same resource as imgs_SvgMenuEvents.
        /// </summary>
        private SvgImageSource _svgMenuEventTrainer = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.MenuSlider.MenuEvents.svg");

        private SvgImageSource imgs_SvgMenuCerts = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.MenuSlider.MenuCertificates.svg");
        private SvgImageSource imgs_SvgMenuEvents = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.MenuSlider.MenuEvents.svg");
        private SvgImageSource imgs_SvgMenuCoffeeChats = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.MenuSlider.MenuCoffeeChats.svg");
        private SvgImageSource imgs_SvgMenuAppraisals = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.MenuSlider.MenuAppraisals.svg");
        private SvgImageSource imgs_SvgMenuAuthorisations = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.MenuSlider.MenuAuthorisations.svg");
        private SvgImageSource imgs_SvgMenuSurvey = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.MenuSlider.MenuSurveys.svg");
        /// <summary>
        /// Rota and Rotas both point at the surveys resource, and each backs its own property,
        /// SvgMenuRota and SvgMenuRotas.
        /// </summary>
        private SvgImageSource imgs_SvgMenuRota = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.MenuSlider.MenuSurveys.svg");
        private SvgImageSource _svgMenuUserProfile = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.MenuSlider.MenuProfile.svg");
        private SvgImageSource _svgMenuAccounts = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.MenuSlider.MenuAccount.svg");
        private SvgImageSource imgs_SvgMenuRotas = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.MenuSlider.MenuSurveys.svg");
        private SvgImageSource imgs_SvgMenuQuiz = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.MenuSlider.MenuQuiz.svg");
        /// <summary>
        /// The resource name here is spelled MenuVancancy, and it must match the embedded file name
        /// exactly for the image to load.
        /// </summary>
        private SvgImageSource imgs_SvgMenuVacancy = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.MenuSlider.MenuVancancy.svg");
        /// <summary>
        /// Backs SvgMenuLogOut, whose capitalisation differs from this field's.
        /// </summary>
        private SvgImageSource imgs_SvgMenuLogout = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.MenuSlider.MenuLogout.svg");
        private SvgImageSource imgs_SvgMenuHelp = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.MenuSlider.MenuHelp.svg");
        #endregion
        #endregion

        #region TileDescription
        /// <summary>
        /// Default tile descriptions, one per feature. Each backs a Description property with the
        /// same stem and has nothing to do with the public underscore-prefixed description
        /// properties further down.
        /// </summary>
        private string _coursesDescription = "Take your courses to further your development in order for you to be compliant in your industry";
        private string _messagesDescription = "Interact with the team and be notified for newly assigned courses";
        private string _eventsDescription = "Browse your company events and see if there are any that could potentially take your fancy in your area";
        private string _statsDescription = "Monitor your individual progress, while Managers can monitor their team's progress.";
        private string _bookshelfDescription = "Browse material to enhance your learning and keep up-to-date with your company operations";
        private string _appraisalsDescription = "Here is your opportunity to gain feedback from your manager and raise any concerns you may have";
        private string _authorisationsDescription = "Track your performance and meet your goals and targets";
        private string _profileDescription = "Upload a picture of yourself and keep your profile up-to-date. Check what Badges you have unlocked";
        private string _surveysDescription = "Helps your company gauge employee consensus with feedback forms";
        private string _rotaDescription = "Take a look at your upcoming shifts in the near future";
        /// <summary>
        /// Vacancies, training record and miles descriptions start as empty strings, unlike the
        /// other descriptions here.
        /// </summary>
        private string _vacanciesDescription = "";
        private string _newsDescription = "Keep up-to-date and engage with the latest news articles from your company";
        private string _trainingRecordDescription = "";
        private string _quizDescription = "Team and Individual Quizzes for a bit of fun and engagement within your site. See how far up the leaderboard you can go";
        private string _milesDescription = "";
        private string _pathwayDescription = "A useful tool for you to see your career pathway in your company";
        private string _eventTrainerDescription = "Functionality for Event Trainers to fill out a Register and mark the Outcome of users on the Event";
        private string _certificatesDescription = "Gives access in order for you to share your Certificates when you have completed your compliance courses";
        private string _socialLearningDescription = "Interact with your colleagues by uploading images and videos with work based content";
        private string _coffeeChatsDescription = "Have a quick catch up with your line manager. Highlight any concerns you may have";
        /// <summary>
        /// Backs VideosDescription; the field name is singular.
        /// </summary>
        private string _videoDescription = "Quick access to the latest company videos that are currently being circulated";
        private string _sitestatsDescription = "Observe user compliance stats across all sites in the company";
        #endregion

        #region Variables

        /// <summary>
        /// A public field that the HideFooters property also reads and writes, so both ways of
        /// reaching it change the same value.
        /// </summary>
        public bool b_HideFooters = false;
        private bool b_HideContentHub = false;
        /// <summary>
        /// Backs Bundle. GetBrandingJson does not use it and takes the bundle identifier from the
        /// IDeviceInfo dependency service instead.
        /// </summary>
        private string s_Bundle = "";

        private string s_BrandingName = "";

        /// <summary>
        /// Zero until assigned and exposed through PathwayId.
        /// </summary>
        private int i_PathwayId = 0;
        private bool b_ExcludePathwayCourses = false;

        /// <summary>
        /// Null until a branding id is assigned. The public _BrandingId auto-property further down
        /// stores its own value separately.
        /// </summary>
        private int? i_BrandingId = null;
        private bool _getUserBrandingId = false;

        /// <summary>
        /// The messages page limit defaults to 25 items.
        /// </summary>
        public int MessagesPageLimit { get; set; } = 25;

        private bool _useDrawCampusTilesV2 = false;

        /// <summary>
        /// The ShowNavBarMenu setter stores into this field, but that property's getter returns
        /// true regardless of it.
        /// </summary>
        private bool _showNavBarMenu = false;

        private bool _eventsShowDate24hr = false;
        private bool _simpleLoginPage = false;

        /// <summary>
        /// A uniform margin of 50 on all four sides.
        /// </summary>
        private Thickness _LandingLogoMargin = new Thickness(50);

        /// <summary>
        /// True by default, so ShowNavbarButtons starts false on every platform except iOS.
        /// </summary>
        private bool _hideNavBarButtons = true;

        private bool b_HideLoginHeader = false;

        /// <summary>
        /// Has no initializer, so TileClicks returns null on a new instance until a dictionary is
        /// assigned.
        /// </summary>
        private Dictionary<string, Action> _tileClicks;

        #region Quiz
        /// <summary>
        /// Nullable so that QuizButtonBG can fall back to ButtonBackground while no quiz button
        /// colour is set.
        /// </summary>
        private Color? _Quiz_ButtonBG;
        /// <summary>
        /// Nullable so that QuizButtonText can fall back to ButtonText while it is unset.
        /// </summary>
        private Color? _Quiz_ButtonText;
        #endregion

        #endregion
        #region Variables for portal settings

        #region Strings
        /// <summary>
        /// Landing page login text and colours. Each field backs a LandingPage property with the
        /// same stem.
        /// </summary>
        private string s_LandingPageLoginText = "Realise your potential with us";

        private Color c_LandingPageLoginBackgroundColor = Color.White;

        private Color c_LandingPageLoginTextColor = Color.FromHex("292929");
        private Color c_LandingPageBusinessSolutions = Color.White;

        private Color c_LandingPageTitleColor = Color.FromHex("292929");

        private string s_LandingPageSupportNumber = "01632 960000";

        /// <summary>
        /// Backs LandingPageHeaderBackgroundColor and is white by default.
        /// </summary>
        private Color _landingPageHeaderBackgroundColor = Color.White;
        /// <summary>
        /// The support number text, the support email text and the progress-complete colour below
        /// all start from the same RGB value, but each is a separate field.
        /// </summary>
        private Color c_LandingPageSupportNumberTextColor = Color.FromRgb(255, 160, 0);

        /// <summary>
        /// Backs LandingPageSupportEmail, which the ContactEmail override forwards to.
        /// </summary>
        private string s_LandingPageSupportEmail = "support@learning.example";

        private Color c_LandingPageSupportEmailTextColor = Color.FromRgb(255, 160, 0);

        private string s_LandingPageSupportTeamMessage = "Available between 8am-6pm, Mon-Fri";

        private Color c_LandingPageSupportTeamMessageTextColor = Color.FromRgb(0, 0, 0);

        /// <summary>
        /// The page background and the landing page background start with the same hex value but
        /// are separate fields.
        /// </summary>
        private Color c_AppPageBackgroundColor = Color.FromHex("F0F0F0");

        private Color c_AppLandingPageBackgroundColor = Color.FromHex("F0F0F0");


        /// <summary>
        /// The landing header image and the menu header logo load the same embedded png through
        /// separate ImageSource instances.
        /// </summary>
        private ImageSource _landingPageHeaderImage = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.LoginLogoOrangeBG.png");

        /// <summary>
        /// Backs ConsoleRootUrl, which returns the string as stored without adding or removing a
        /// trailing slash.
        /// </summary>
        private string s_ConsoleRootUrl = "http://console.portal.example/5console";

        private ImageSource imgs_MenuHeaderLogo = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.LoginLogoOrangeBG.png");
        #endregion
        #region Quiz Variable
        /// <summary>
        /// Both quiz fonts start as empty strings, not null. QuizFontFamily and QuizFontFamilyBold
        /// therefore return "" and only fall back to TextFamily after null is assigned.
        /// </summary>
        private string _quizFontFamily = "";
        private string _quizFontFamilyBold = "";
        private ImageSource imgs_QuizLogo = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.QuizLogo.png");
        #endregion
        #region Images
        /// <summary>
        /// The landing banner is a raster ImageSource, while the landing header logo on the next
        /// line is an SvgImageSource.
        /// </summary>
        private ImageSource imgs_LandingHeaderBanner = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.MainMenuV2.png");
        private SvgImageSource imgs_LandingHeaderLogo = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.bravatec_logo_white.svg");
        private ImageSource imgs_FooterLogos = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.FooterLogos.png");
        /// <summary>
        /// Menu tile images. Stats and sites share the stats png. Training, videos, incidents,
        /// coffee chats, appraisals, vacancy, apprenticeships, generic URIs, accounts and pathway
        /// all load the appraisals png.
        /// </summary>
        private ImageSource imgs_MenuCourses = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.FeaturesCourses.png");
        private ImageSource imgs_MenuMessages = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.FeaturesMessages.png");
        private ImageSource imgs_MenuStats = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.FeaturesStats.png");
        private ImageSource imgs_MenuSites = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.FeaturesStats.png");
        private ImageSource imgs_MenuBookshelf = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.FeaturesBookshelf.png");
        private ImageSource imgs_MenuNews = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.FeaturesNews.png");
        private ImageSource imgs_MenuTraining = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.FeaturesAppraisals.png");
        private ImageSource imgs_MenuVideos = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.FeaturesAppraisals.png");
        /// <summary>
        /// The social image and _menuUserProfile load the same profile png.
        /// </summary>
        private ImageSource imgs_MenuSocial = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.FeaturesProfile.png");
        private ImageSource imgs_MenuCerts = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.FeaturesCertificates.png");
        private ImageSource imgs_MenuIncidents = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.FeaturesAppraisals.png");
        private ImageSource imgs_MenuEvents = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.FeaturesEvents.png");
        private ImageSource imgs_MenuCoffeeChats = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.FeaturesAppraisals.png");
        private ImageSource imgs_MenuAppraisals = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.FeaturesAppraisals.png");
        private ImageSource imgs_MenuAuthorisations = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.FeaturesAuthorisations.png");
        private ImageSource imgs_MenuSurvey = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.FeaturesSurveys.png");
        /// <summary>
        /// The quiz tile reuses the surveys image.
        /// </summary>
        private ImageSource imgs_MenuQuiz = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.FeaturesSurveys.png");
        private ImageSource imgs_MenuVacancy = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.FeaturesAppraisals.png");
        private ImageSource imgs_MenuApprenticeships = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.FeaturesAppraisals.png");
        private ImageSource imgs_GenericUris = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.FeaturesAppraisals.png");
        private ImageSource _menuUserProfile = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.FeaturesProfile.png");
        private ImageSource _menuAccounts = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.FeaturesAppraisals.png");

        private ImageSource _menuPathway = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.FeaturesAppraisals.png");
        /// <summary>
        /// The event trainer reuses the events image and the rota reuses the news image.
        /// </summary>
        private ImageSource _menuEventTrainer = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.FeaturesEvents.png");
        private ImageSource _menuRota = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.FeaturesNews.png");
        /// <summary>
        /// Backs MenuPrepped.
        /// </summary>
        private ImageSource imgs_MenuPrepped = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.PreppedIcon.png");
        /// <summary>
        /// The download icon and the finished-download icon further down are separate images, each
        /// with its own property.
        /// </summary>
        private ImageSource _downloadIcon = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.DownloadIcon.png");
        /// <summary>
        /// Leaderboard images numbered 1 to 3 back QuizLBIndividual, QuizLBTeam and QuizLBSite, in
        /// that order.
        /// </summary>
        private ImageSource imgs_QuizLBIndividual = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.QuizLeaderboard1.png");
        private ImageSource imgs_QuizLBTeam = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.QuizLeaderboard2.png");
        private ImageSource imgs_QuizLBSite = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.QuizLeaderboard3.png");
        private ImageSource imgs_QuizBannerCross = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.QuizCross.png");

        private ImageSource imgs_ComingSoonHeader = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.ComingSoonGeneric.jpg");

        /// <summary>
        /// Four event-status images, exposed as EventStatus_green, EventStatus_orange,
        /// EventStatus_red and EventStatus_none.
        /// </summary>
        private ImageSource imgs_EventStatus_green = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.EventStatus_green.png");
        private ImageSource imgs_EventStatus_orange = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.EventStatus_orange.png");
        private ImageSource imgs_EventStatus_red = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.EventStatus_red.png");
        private ImageSource imgs_EventStatus_none = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.EventStatus_none.png");

        /// <summary>
        /// Read and written through the property named imgs_Login.
        /// </summary>
        private ImageSource imgLogin = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.loungers_login_logo_test.png");

        private ImageSource _finishedDownloadIcon = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.FinishedDownloadIcon.png");
        /// <summary>
        /// The two quiz backgrounds are jpg resources, while the other quiz icons in this block are
        /// png.
        /// </summary>
        private ImageSource _QuizBG = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.BGQuiz.jpg");
        private ImageSource _QuizQuestionBG = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.BGQuestionQuiz.jpg");
        private ImageSource _QuizEdit = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.QuizEdit.png");
        private ImageSource _QuizHelpIcon = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.QuizHelpIcon.png");
        private ImageSource _QuizExitIcon = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.QuizExitIcon.png");
        private ImageSource _QuizManageTeam = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.QuizManageTeam.png");
        private ImageSource _QuizTeamPlaceholder = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.QuizTeamPlaceholder.png");
        #endregion
        #region Colours
        /// <summary>
        /// Quiz colours. The secondary colour and the secondary background are nullable yet start
        /// with their own values.
        /// </summary>
        private Color _Quiz_PrimaryColor = Color.FromHex("152835");
        private Color? _Quiz_SecondaryColor = Color.FromHex("EBEBEB");
        private Color _Quiz_PrimaryBGColor = Color.FromHex("F2F2F2");
        private Color? _Quiz_SecondaryBGColor = Color.FromHex("152835");
        /// <summary>
        /// Defaults to 0.9. The QuizOpacity setter stores any double without clamping it to the 0
        /// to 1 range.
        /// </summary>
        private double _Quiz_Opacity = 0.9;
        private Color _Quiz_PrimaryText = Color.White;
        #endregion

        #region Language
        /// <summary>
        /// These start as empty dictionaries, not null, so lookups through PageTitles, StaffTitles,
        /// UserTitles and TranslateTerms work on a new instance. The public Page_Titles,
        /// Staff_Titles and User_Titles auto-properties are separate and start null.
        /// </summary>
        private Dictionary<string, string> _pageTitles = new Dictionary<string, string>();
        private Dictionary<string, string> _staffTitles = new Dictionary<string, string>();
        private Dictionary<string, string> _userTitles = new Dictionary<string, string>();
        private Dictionary<string, string> _translateTerms = new Dictionary<string, string>();

        #endregion
        #region Switches
        /// <summary>
        /// Message history is off by default.
        /// </summary>
        private bool _enableMessageHistory = false;
        /// <summary>
        /// The events map defaults to the satellite MapType from Xamarin.Forms.Maps.
        /// </summary>
        private global::Xamarin.Forms.Maps.MapType _eventsMapType = global::Xamarin.Forms.Maps.MapType.Satellite;
        /// <summary>
        /// Showing the login name in the footer is on by default.
        /// </summary>
        private bool b_ShowLoginNameInFooter = true;
        private bool _hasEventImage = true;
        private bool _moveEventsPageSwitchBottom = false;
        private bool _hideSocialDislike = false;
        private bool _enableRecipientPositionTabUserProfile = false;
        /// <summary>
        /// Has no initializer, so EventsMapPosition returns the default value of EventMapPosition
        /// until it is set.
        /// </summary>
        private EventMapPosition _eventMapPosition;

        private ImageSource _loginLogoImageSource = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.LoginLogo.png");

        private bool _ShowDownloadButton = false;
        /// <summary>
        /// The default survey banner image; its text colours on the next lines are nullable.
        /// </summary>
        private ImageSource _surveyBanner = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.BRAVATECSurveyBanner.png");
        /// <summary>
        /// Has no default, so SurveyBannerPrimaryText returns white until a colour is assigned.
        /// </summary>
        private Color? _surveyBannerPrimaryText;
        /// <summary>
        /// Has no default, so SurveyBannerSecondaryText returns Primary until a colour is assigned.
        /// </summary>
        private Color? _surveyBannerSecondaryText;


        /// <summary>
        /// The landing background image starts null.
        /// </summary>
        private ImageSource _landingBackgroundImageSource;

        /// <summary>
        /// HideFooterOnLoginPage starts false.
        /// </summary>
        private bool _hideFooterOnLoginPage;

        #endregion
        #region Colours

        /// <summary>
        /// Colours for the completed and the not-completed parts of a progress bar.
        /// </summary>
        private Color _progressBarCompleteColor = Color.FromRgb(255, 160, 0);
        private Color _progressBarNotCompleteColor = Color.White;
        private Color _loginPageIndicatorColor = Color.Black;
        #endregion
        #region Layout
        /// <summary>
        /// The menu header row is sized Auto, while LogoutButtonRowHeight below is a fixed 40.
        /// </summary>
        private GridLength _menuHeaderRow = new GridLength(1, GridUnitType.Auto);
        private int _logoutButtonRowHeight = 40;
        /// <summary>
        /// Has no default, so MenuBackgroundImage is null until assigned.
        /// </summary>
        private ImageSource _menuBackgroundImage;
        /// <summary>
        /// The menu grid height is 110 and the menu text size is 10. The public _MenuTextSize is a
        /// nullable int kept separately.
        /// </summary>
        private int _menuGridHeight = 110;
        private int _menuTextSize = 10;
        /// <summary>
        /// Nullable, so StatsHierachyTabBackground returns SubMenuBackBar until it is set.
        /// </summary>
        private Color? _statsHierarchyTabBackground;
        #endregion
        #region Unknown
        /// <summary>
        /// Although its property is named NewsNotificationBubbleColor, this field holds an
        /// ImageSource loaded from a png.
        /// </summary>
        private ImageSource _newsNotificationBubbleColor = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.OrangeCircle.png");
        private bool _requestEmails = false;

        /// <summary>
        /// Null until the first read, when the TextConfig getter fills it from
        /// TextConfig.Defaults().
        /// </summary>
        private Dictionary<string, string> _textConfig;

        /// <summary>
        /// The button label and the active-state label for the social learning dislike control.
        /// </summary>
        private string _socialLearningDislikeButtonText = "Dislike";
        private string _socialLearningDislikeActiveText = "Disliked";

        /// <summary>
        /// Backs UserProfileBackgroundImage, a jpg resource.
        /// </summary>
        private ImageSource _userProfileBackgroundImage = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.background.jpg");

        private bool _showStatsDocumentButton = true;
        /// <summary>
        /// Star ratings on social learning are on by default, as are the stats document button
        /// above and the news "comment more" link below.
        /// </summary>
        private bool _showStarRatingOnSocialLearning = true;

        private bool _showNewsCommentMore = true;


        /// <summary>
        /// Nullable, so ShowNavigationForCoursePlayer follows ShowNavBarMenu until it is set.
        /// </summary>
        private bool? _showNavigationForCoursePlayer;

        /// <summary>
        /// Notification bubbles are cleared on launch by default.
        /// </summary>
        private bool _clearNotificationBubblesOnLaunch = true;

        /// <summary>
        /// Opening the user profile from social learning reactions is on by default.
        /// </summary>
        private bool _openUserProfileOnSocialLearningReactions = true;

        /// <summary>
        /// This auto-property and the messages archive switch below both default to true.
        /// </summary>
        public bool ShowSocialLearningDeleteButtonForReviewers { get; set; } = true;

        //Messages
        public bool ShowMessagesArchiveButton { get; set; } = true;
        #endregion


        /// <summary>
        /// Each landing page item pairs an image with a key/value pair of strings. The list starts
        /// empty.
        /// </summary>
        private List<KeyValuePair<ImageSource, KeyValuePair<string, string>>> _kvp_LandingPageItems = new List<KeyValuePair<ImageSource, KeyValuePair<string, string>>>();

        /// <summary>
        /// The landing logo height is 220, and the login button margin on the next line is zero on
        /// every side.
        /// </summary>
        private int _LandingLogoHeight = 220;
        private Thickness _LandingLoginButtonMargin = new Thickness(0);


        /// <summary>
        /// The pathway images here have no defaults and stay null until assigned.
        /// </summary>
        private ImageSource _PathwayBackgroundImage;
        private ImageSource _PathwayIcon;
        private ImageSource _PathwayMenuIcon;
        /// <summary>
        /// The default pathway menu display mode. It is stored as free text and not checked against
        /// a fixed set of values.
        /// </summary>
        private string _PathwayMenuDisplay = "IconText";
        private Color _PathwayBackgroundColor = Color.White;

        private ImageSource _PathwayFolderIconBackground;
        private ImageSource _PathwayGroupTileIcon;
        /// <summary>
        /// Bespoke course status icons are off by default, and the four icon strings below start
        /// null.
        /// </summary>
        private bool _BespokeCourseStatusIcons = false;
        private string _CourseStartIcon;
        private string _CourseFailedIcon;
        private string _CourseResumeIcon;
        private string _CourseCompleteIcon;

        /// <summary>
        /// Backs PathwayBackNavColour.
        /// </summary>
        private Color c_PathwayBackNavColour = Color.FromRgb(0, 0, 0);


        /// <summary>
        /// The main button border colour. Both the width size and the border width below default to
        /// 1.
        /// </summary>
        private Color _mainButtonBorderColor = Color.FromRgb(255, 255, 255);
        private int _mainButtonWidthSize = 1;
        private int _mainButtonBorderWidth = 1;


        /// <summary>
        /// The pathway group template height is 150 and the folder header row is 100.
        /// </summary>
        private int _PathwayGroupTemplateHeight = 150;
        private int _PathwayFolderHeaderRow = 100;

        private Color _mainPathwayBGColor = Color.FromHex("F8F8F8");
        /// <summary>
        /// The log-out background and the unassigned pathway text start with the same hex value but
        /// are separate fields.
        /// </summary>
        private Color _logOutBackgroundColor = Color.FromHex("333333");
        private Color _unassignedPathwayTextColor = Color.FromHex("333333");

        private Type _LoginPageType = typeof(Options);


        /// <summary>
        /// Eight hex digits, so Color.FromHex reads the first pair as the alpha channel.
        /// </summary>
        private Color _SiteFinderSearch = Color.FromHex("D9152835");
        /// <summary>
        /// Zero until set. GetBrandingJson takes its multi id from the login page, not from this
        /// field.
        /// </summary>
        private int _MultiId = 0;

        private Color _PathwayCarouselBG = Color.FromHex("152935");

        private bool _ShowCongratsPathway = false;

        /// <summary>
        /// The landing web view string is empty by default.
        /// </summary>
        private string s_LandingWebView = "";

        private ImageSource _unassignedPathwayBG = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.empty.png");

        /// <summary>
        /// An empty map from names to types, exposed as dic_SettingsFile.
        /// </summary>
        private Dictionary<string, Type> _dic_SettingsFile = new Dictionary<string, Type>();

        /// <summary>
        /// The default welcome line and sub-header for career pathways.
        /// </summary>
        private string s_CareerPathwayWelcome = "Welcome to Career Pathway";
        private string s_CareerPathwaySubHeader = "Choose your pathway to start a journey";

        /// <summary>
        /// Backs PathwayBackArrow.
        /// </summary>
        private ImageSource imgs_PathwayBackArrow = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.navigation_arrow.png");

        private bool b_PathwayGroupMenuTileShadow = false;

        /// <summary>
        /// RegularGenericConfig is on by default.
        /// </summary>
        private bool _regularGenericConfig = true;
        /// <summary>
        /// Nullable but starts with a colour rather than null.
        /// </summary>
        private Color? _menuGridBG = Color.FromHex("E4E4E4");

        /// <summary>
        /// Also nullable with a starting colour. SelectMainMenu overwrites it with white when it
        /// picks MainMenuV3.
        /// </summary>
        private Color? _menuTilesTitleColour = Color.FromHex("292929");

        private Color _menuTilesDescColour = Color.Gray;
        private Color _menuFooterColour = Color.White;


        /// <summary>
        /// The footer unselected colour, with a footer text size of 9.0 on the next line. The
        /// public _FooterUnselectedColour and _FooterTextFontSize hold separate string and nullable
        /// values.
        /// </summary>
        private Color _footerUnselectedColour = Color.Black;
        private double _footerTextFontSize = 9.0;
        private ImageSource img_LandingV2HeaderSource = ImageSource.FromResource("");
        private Color _landingV2HeaderColor = Color.Transparent;


        /// <summary>
        /// Backs PathwayCompleteImage.
        /// </summary>
        private ImageSource _pathwayCompleteImage = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.PathwayCompleteTick.png");


        #region Videos and Bookshelf
        /// <summary>
        /// Nullable videos and bookshelf colours. Each getter falls back to a general colour such
        /// as Primary, Secondary, PageBackground, SearchBackground, SearchBar or DarkText until
        /// set.
        /// </summary>
        private Color? _videosSelectedTabBackground;
        private Color? _videosTabBackground;
        private Color? _videosPrimary;
        private Color? _videosTabText;
        private Color? _videosPageBackground;
        private Color? _videosSearchBackground;
        private Color? _videosSearchPlaceholderTextColour;
        private Color? _videosEntryBackground;
        private Color? _videosSearchTextColour;
        /// <summary>
        /// LandingV2Header and VideoAdminUploader both start false.
        /// </summary>
        private bool _landingV2Header;
        private bool _videoAdminUploader;
        /// <summary>
        /// Nullable, so StatsIndividualViewProfileBtn returns ButtonBackground until it is set.
        /// </summary>
        private Color? _statsIndividualViewProfileBtn;
        private Color? _bookshelfSearchBackground;
        private Color? _bookshelfSearchPlaceholderTextColour;
        private Color? _bookshelfEntryBackground;
        private Color? _bookshelfSearchTextColour;
        #endregion


        #region Un Tabbed Carousel

        /// <summary>
        /// The un-tabbed carousel is off by default, with a grey background and white text.
        /// </summary>
        private bool _showUnTabbedCarousel = false;
        private Color _unTabbedCarouselBGColor = Color.FromRgb(210, 210, 210);
        private Color _unTabbedCarouselTextColor = Color.White;

        /// <summary>
        /// Nullable, so UnTabbedCarouselSelectedTextColor returns NavBarBackground until it is set.
        /// </summary>
        private Color? _unTabbedCarouselSelectedTextColor;
        #endregion


        #region EventTrainer
        /// <summary>
        /// The event trainer window defaults to seven days back and, on the next line, seven days
        /// ahead.
        /// </summary>
        private int eventTrainerPastDays = 7;
        private int eventTrainerFutureDays = 7;
        #endregion

        #region PointsPage
        /// <summary>
        /// The points page font starts as an empty string.
        /// </summary>
        private string _pointsPageFontFamily = "";

        #endregion

        #region Alternative Colouring
        /// <summary>
        /// Backs AlternativeColorTextDarkBG, which is separate from AlternativeTextOnDarkBackground
        /// and its DarkText fallback.
        /// </summary>
        private Color _alternativeColorTextDarkBG = Color.FromRgb(0, 0, 0);
        /// <summary>
        /// The label and the description for the my-staff recipient option.
        /// </summary>
        private string _recipientMyStaffLabel = "My Team";
        private string _recipientMyStaffDescription = "ALL OF MY TEAM";
        #endregion


        #region Coffee Chats
        /// <summary>
        /// The coffee chat light and dark text colours; the button colour below shares its default
        /// hex with _primaryAppColour.
        /// </summary>
        private Color _coffeeChatLightText = Color.FromHex("AAAAAA");
        private Color _coffeeChatDarkText = Color.FromHex("4D4D4D");
        private Color _coffeeChatButtonColour = Color.FromHex("0EC4C7");
        #endregion

        /// <summary>
        /// The register option is off by default, and the _registerClick handler on the next line
        /// starts null.
        /// </summary>
        private bool _landingPageRegister;
        private EventHandler _registerClick;

        #region New Branding branding

        /// <summary>
        /// The bookshelf grid design is off by default.
        /// </summary>
        private bool _bookshelfGridDesign = false;


        /// <summary>
        /// Splash survey images are off by default.
        /// </summary>
        private bool _showSplashSurveyImages = false;


        #endregion

        #region Tile Colours 17022020

        /// <summary>
        /// Dark social icons in the menu are off by default.
        /// </summary>
        private bool _menuSocialIconsDark = false;
        /// <summary>
        /// Menu tile SVGs. Training, videos, social, incidents, appraisals and quiz all load the
        /// appraisals SVG. Stats and sites share the stats SVG, and events and event trainer share
        /// the events SVG.
        /// </summary>
        private SvgImageSource imgs_MenuTilesSvgCourses = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.TileSvgs.courses_white.svg");
        private SvgImageSource imgs_MenuTilesSvgMessages = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.TileSvgs.messages_white.svg");
        private SvgImageSource imgs_MenuTilesSvgStats = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.TileSvgs.stats_white.svg");
        private SvgImageSource imgs_MenuTilesSvgSites = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.TileSvgs.stats_white.svg");
        private SvgImageSource imgs_MenuTilesSvgBookshelf = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.TileSvgs.bookshelf_white.svg");
        private SvgImageSource imgs_MenuTilesSvgNews = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.TileSvgs.news_white.svg");
        private SvgImageSource imgs_MenuTilesSvgTraining = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.TileSvgs.appraisals_white.svg");
        private SvgImageSource imgs_MenuTilesSvgVideos = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.TileSvgs.appraisals_white.svg");
        private SvgImageSource imgs_MenuTilesSvgSocial = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.TileSvgs.appraisals_white.svg");
        private SvgImageSource imgs_MenuTilesSvgCerts = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.TileSvgs.certificates_white.svg");
        private SvgImageSource imgs_MenuTilesSvgIncidents = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.TileSvgs.appraisals_white.svg");
        private SvgImageSource imgs_MenuTilesSvgEvents = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.TileSvgs.events_white.svg");
        private SvgImageSource imgs_MenuTilesSvgCoffeeChats = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.TileSvgs.coffeechats_white.svg");
        private SvgImageSource imgs_MenuTilesSvgAppraisals = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.TileSvgs.appraisals_white.svg");
        private SvgImageSource imgs_MenuTilesSvgAuthorisations = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.TileSvgs.authorisations_white.svg");
        private SvgImageSource imgs_MenuTilesSvgSurvey = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.TileSvgs.surveys_white.svg");
        private SvgImageSource imgs_MenuTilesSvgQuiz = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.TileSvgs.appraisals_white.svg");
        private SvgImageSource imgs_MenuTilesSvgVacancy = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.FeaturesAppraisals.png");
        private SvgImageSource imgs_MenuTilesSvgApprenticeships = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.FeaturesAppraisals.png");
        /// <summary>
        /// Backs MenuTilesSvgUserProfile.
        /// </summary>
        private SvgImageSource _MenuTilesSvgUserProfile = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.TileSvgs.profile_white.svg");

        private SvgImageSource _MenuTilesSvgAccounts = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.TileSvgs.account_white.svg");

        /// <summary>
        /// Backs MenuTilesSvgCareerPathway.
        /// </summary>
        private SvgImageSource _MenuTilesSvgPathway = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.FeaturesAppraisals.png");
        private SvgImageSource _MenuTilesSvgEventTrainer = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.TileSvgs.events_white.svg");
        private SvgImageSource _MenuTilesSvgRota = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.FeaturesNews.png");

        /// <summary>
        /// Transparent by default and exposed through BehindTileBackground.
        /// </summary>
        private Color _behindTileBackground = Color.Transparent;

        /// <summary>
        /// An empty dictionary, exposed through StatsTitles.
        /// </summary>
        private Dictionary<string, string> _statsTitles = new Dictionary<string, string>();

        /// <summary>
        /// BigTitleNoDesc and IsUpper both start false.
        /// </summary>
        private bool _bigTitleNoDesc;
        private bool _isUpper;

        /// <summary>
        /// True by default and exposed as IndFillIOS.
        /// </summary>
        private bool _indFillIOS = true;

        #endregion

        #region Nooch Feb

        /// <summary>
        /// Nullable but starts with a colour rather than null.
        /// </summary>
        private Color? _Menu_TitlesSecondaryColor = Color.FromHex("292929");
        /// <summary>
        /// The sidebar text colour; the colour behind the sidebar text on the next line is white.
        /// </summary>
        private Color _SidebarTextColor = Color.FromHex("000000");
        private Color _SidebarBehindText = Color.White;
        /// <summary>
        /// The default news menu title. The landing resources title follows, and CertsTitle starts
        /// as an empty string.
        /// </summary>
        private string _Menu_NewsTitle = "News";
        private string _LandingResourcesTitle = "Resources";
        private string _CertsTitle = "";

        #endregion

        #region Big Changes
        /// <summary>
        /// The newsletter sign-up and the connection pop-up are both on by default.
        /// </summary>
        private bool _ShowNewsletterSignUp = true;
        private bool _ShowConnectionPopUp = true;
        /// <summary>
        /// The profile and page background images start null.
        /// </summary>
        private ImageSource _profileBackgroundImageSource;
        /// <summary>
        /// ShowLengthService starts false.
        /// </summary>
        private bool _showLengthService;
        private ImageSource _pageBackgroundImageSource;
        #endregion

        #region New Generic tiles

        /// <summary>
        /// Nullable styling values for the generic layout. Each getter falls back to a general
        /// value, such as LandingPageLoginTextColor, Primary, Secondary, LargeTextSize or
        /// TextFamilyBold, until one is assigned.
        /// </summary>
        private Color? _PageHeadersColor;
        private Color? _AltPrimary;
        private Color? _Campus_AltPrimary;
        private Color? _Campus_AltSecondary;
        private Color? _Campus_HeaderBackground;
        private double? _Campus_ChannelsFontSize;
        private string _Campus_ChannelFont;
        private string _CampusTileFont;
        /// <summary>
        /// By default campus tile text is End-aligned at size 15, not upper-cased, with the tile
        /// gradient on.
        /// </summary>
        private TextAlignment _CampusTileTextAlignment = TextAlignment.End;
        private double _CampusTileFontSize = 15;
        private bool _CampusTileTextAllCaps = false;
        private bool _Show_CampusTileGradient = true;
        /// <summary>
        /// TileIconFullEnd starts false.
        /// </summary>
        private bool _TileIconFullEnd = false;

        /// <summary>
        /// Backs NoEventsLabelText and starts null.
        /// </summary>
        private string _No_EventsLabelText;

        /// <summary>
        /// Spelled _MenuBGTransprent and exposed as MenuBGTransparent; true by default.
        /// </summary>
        private bool _MenuBGTransprent = true;

        #endregion

        #endregion





    /// <summary>
    /// Field initializers run before this body, so all the defaults above are already in place when
    /// SetDefaults is called.
    /// </summary>
    public Options()
        {
            //Set all Default Properties
            SetDefaults();
        }
        /// <summary>
        /// Has an empty body, so calling it changes no value.
        /// </summary>
        void SetDefaults()
        {
        }

        /// <summary>
        /// Picks the main menu page type. If a current page is given and at least one stored
        /// session exists, it refreshes l_Channels from GetCampusConfiguration; otherwise
        /// l_Channels keeps what it already holds. A non-null l_Channels on this instance together
        /// with a non-empty list on the options argument gives MainMenuV3, and also sets
        /// MenuTilesTitleColour to white on this instance. Any other case gives MainMenuV2.
        /// </summary>
        public Type SelectMainMenu(Page CurrentPage, Options options, bool sidebar = true)
        {
            Api api = new Api(null, null);

            // Stored sessions are loaded first, and the API is only called when that list has at
            // least one entry.
            List<UserSessionStorage> userAccs = DataManager.LoadStoredSessionsForUser();
            if(CurrentPage != null && userAccs.Count > 0)
            {
                // GetCampusConfiguration waits for the API before it returns, so the caller's
                // thread is held for the whole request.
                l_Channels = GetCampusConfiguration();
            }

            // Example: three channels returned gives MainMenuV3, while a null or empty list gives
            // MainMenuV2.
            if(l_Channels != null && options.l_Channels.Count > 0)
            {
                // The white title colour stays on this Options instance after the call.
                MenuTilesTitleColour = Color.White;
                return typeof(Bravatec.Xamarin.Shell.Menu.MainMenuV3);

            }
            return typeof(Bravatec.Xamarin.Shell.Menu.MainMenuV2);
        }
        

        #region Async Events for Getting Settings from Portal
        /// <summary>
        /// Fetches the campus channel list. It first asks the API for a typed list. If that call
        /// reports failure or throws, it repeats the request untyped, parses the payload as a JSON
        /// array and deserializes each element on its own. An element that fails typed
        /// deserialization is rebuilt field by field, and each of its children is tried separately
        /// and dropped if it fails. A successful first call may return null, which is why
        /// SelectMainMenu tests for null.
        /// </summary>
        public List<Bravatec.Core.Models.Api.Campus.Channel> GetCampusConfiguration()
        {
            Api api = new Api(null, null);

            List<Bravatec.Core.Models.Api.Campus.Channel> l_CampusChannels = new List<Bravatec.Core.Models.Api.Campus.Channel>();
            
            try
            {
                // Task.Run starts the async call on the thread pool, so waiting on Result below
                // does not need the calling thread to run the continuation.
                var callApiT = Task.Run(async () =>
                {
                    return await api.CallApiAsync<List<Bravatec.Core.Models.Api.Campus.Channel>>
                            ("/v1/campus/configuration", RequestMethod.GET, null, null, false);
                });
                // Result blocks until the request finishes. A failure inside the task surfaces as
                // an AggregateException, which the catch below handles.
                var callApiResponseI = callApiT.Result;

                bool b_IsSuccessful = callApiResponseI.Item1;
                // Assigned before the success check, so a successful call returns its payload
                // exactly as given, including null.
                l_CampusChannels = callApiResponseI.Item2;

                // An unsuccessful response is turned into an exception so that the untyped retry
                // in the catch block runs.
                if(b_IsSuccessful == false)
                {
                    throw new Exception();
                }
            }
            catch
            {
                // Resets to an empty list, so whatever the first attempt assigned is discarded
                // before the retry fills it.
                l_CampusChannels = new List<Bravatec.Core.Models.Api.Campus.Channel>();
                var callApiT = Task.Run(async () =>
                {
                    // A second request to the same endpoint, typed as object so the payload can be
                    // handled as raw JSON.
                    return await api.CallApiAsync<object>
                            ("/v1/campus/configuration", RequestMethod.GET, null, null, false);
                });
                var callApiResponseI = callApiT.Result;

                bool b_IsSuccessful = callApiResponseI.Item1;
                object l_CampusChannels_String = callApiResponseI.Item2;
                // A null payload ends the method with an empty list rather than null.
                if (l_CampusChannels_String == null)
                {
                    return l_CampusChannels;
                }

                // Relies on ToString of the payload giving JSON text. If the payload is not an
                // array, Parse throws inside the catch block, so that exception leaves this
                // method.
                JArray.Parse(l_CampusChannels_String.ToString()).ForEach((JToken t) =>
                {
                    try
                    {
                        // TypeNameHandling.Auto honours $type hints in the element, and
                        // CampusTypeBinder rejects any hinted type outside the channel-interface
                        // assembly. Such an element ends up in the fallback below.
                        Bravatec.Core.Models.Api.Campus.Channel obj = JsonConvert.DeserializeObject<Bravatec.Core.Models.Api.Campus.Channel>(t.ToString(),
                        new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto, SerializationBinder = new CampusTypeBinder() });
                        l_CampusChannels.Add(obj);
                    }
                    catch (Exception e)
                    {

                        // The fallback copies id, name, category and order by key. A missing key
                        // makes the JToken indexer return null and the following ToString throw. A
                        // non-numeric id or order makes Parse throw. Neither exception is caught
                        // inside this method.
                        Bravatec.Core.Models.Api.Campus.Channel custom_obj = new Bravatec.Core.Models.Api.Campus.Channel();
                        custom_obj.Id = long.Parse(t["id"].ToString());
                        custom_obj.Name = t["name"].ToString();
                        custom_obj.Category = t["category"].ToString();
                        custom_obj.Order = int.Parse(t["order"].ToString());
                        // Media is deserialized as one list with the same binder, so a single
                        // unreadable media item fails the whole rebuild.
                        custom_obj.Media = JsonConvert.DeserializeObject<List<Bravatec.Core.Models.Api.Campus.List.Media>>(t["media"].ToString(),
                        new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto, SerializationBinder = new CampusTypeBinder() });
                        // Children are rebuilt one at a time so that one unreadable child does not
                        // lose the others.
                        custom_obj.Children = new List<Bravatec.Core.Interfaces.Api.Campus.IChannelObject>();
                        foreach (JToken item in JArray.Parse(t["children"].ToString()))
                        {
                            try
                            {
                                // Each child is deserialized against the IChannelObject interface.
                                // That only works when the child carries a $type hint naming a
                                // concrete type CampusTypeBinder accepts. A child that fails is
                                // dropped by the empty catch.
                                custom_obj.Children.Add(JsonConvert.DeserializeObject<Bravatec.Core.Interfaces.Api.Campus.IChannelObject>(item.ToString(),
                            new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto, SerializationBinder = new CampusTypeBinder() }));
                            }
                            catch
                            {
                            }
                        }
                        // Added after its children, at the same point in the sequence as the
                        // element it came from, so channel order matches the array.
                        l_CampusChannels.Add(custom_obj);
                    }
                });
            }

                // Returns the typed list from the first attempt, or the list built by the retry.
                return l_CampusChannels;
        }

        /// <summary>
        /// A serialization binder that admits only types from the assembly that defines
        /// IChannelObject. DefaultSerializationBinder does the actual lookup, and a type it cannot
        /// find, or one from any other assembly, raises JsonSerializationException.
        /// </summary>
        private class CampusTypeBinder : DefaultSerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = base.BindToType(assemblyName, typeName);
                // Example: a $type that resolves to a type from the core runtime library fails the
                // assembly comparison and throws, with the type name in the message.
                if (type == null || type.Assembly != typeof(Bravatec.Core.Interfaces.Api.Campus.IChannelObject).Assembly)
                {
                    throw new JsonSerializationException("Type not permitted: " + typeName);
                }
                return type;
            }
        }

        /// <summary>
        /// The bespoke tile list starts null.
        /// </summary>
        public List<BespokeTile> bespokeTiles { get; set; }

        /// <summary>
        /// The public auto-properties from here on store their values separately from the private
        /// fields and wrapper properties above. For example, assigning Page_Titles does not change
        /// PageTitles, and assigning _CoursesDescription does not change CoursesDescription. They
        /// all start null.
        /// </summary>
        public Dictionary<string, string> Page_Titles { get; set; }
        public Dictionary<string, string> Staff_Titles { get; set; }
        public Dictionary<string, string> User_Titles { get; set; }
        /// <summary>
        /// Text sizes as nullable doubles, starting null. The base-class LargeTextSize used by
        /// CampusChannelsFontSize is a different member.
        /// </summary>
        public double? _SmallTextSize { get; set; }
        public double? _PrimaryTextSize { get; set; }
        public double? _SecondaryTextSize { get; set; }
        public double? _LargeTextSize { get; set; }
        /// <summary>
        /// A nullable int, separate from the int _menuTextSize that MenuTextSize returns.
        /// </summary>
        public int? _MenuTextSize { get; set; }
        /// <summary>
        /// Separate from the nullable i_BrandingId behind BrandingId.
        /// </summary>
        public int? _BrandingId { get; set; }
        public string MenuBackgroundImageUri { get; set; }

        /// <summary>
        /// Colour values here are strings rather than Color, and this class does not parse them
        /// into its Color fields.
        /// </summary>
        public string _MenuGridBG { get; set; }
        public string _MenuTilesTitleColour { get; set; }
        public string _MenuTilesDescColour { get; set; }
        public string _SideMenuHeaderBackground { get; set; }

        /// <summary>
        /// Distinct from the private _No_EventsLabelText that NoEventsLabelText returns.
        /// </summary>
        public string _NoEventsLabelText { get; set; }

        public string _MenuTitlesSecondaryColor { get; set; }
        /// <summary>
        /// _CampusAltPrimary and _CampusAltSecondary are strings. They are separate from the
        /// nullable Color fields _Campus_AltPrimary and _Campus_AltSecondary that CampusAltPrimary
        /// and CampusAltSecondary read.
        /// </summary>
        public string _CampusAltPrimary { get; set; }
        public string _CampusAltSecondary { get; set; }
        public string _CampusHeaderBackground { get; set; }
        /// <summary>
        /// Nullable, unlike the _Show_CampusTileGradient field that ShowCampusTileGradient reads.
        /// </summary>
        public bool? _ShowCampusTileGradient { get; set; }
        
        /// <summary>
        /// Login page and survey banner values as strings, each starting null.
        /// </summary>
        public string _LoginPageBackground { get; set; }
        public string _SurveyBanner { get; set; }
        public string _SurveyBannerPrimaryText { get; set; }
        public string _SurveyBannerSecondaryText { get; set; }
        public string _SurveyButtonBackground { get; set; }
        //Descriptions
        public string _CoursesDescription { get; set; }
        /// <summary>
        /// These description strings share their names with the private description fields only.
        /// They start null, while the fields start with default texts.
        /// </summary>
        public string _StatsDescription { get; set; }
        public string _CertificatesDescription { get; set; }
        public string _BookshelfDescription { get; set; }
        public string _ProfileDescription { get; set; }
        public string _SurveysDescription { get; set; }
        public string _MessagesDescription { get; set; }
        public string _NewsDescription { get; set; }
        public string _AppraisalsDescription { get; set; }
        public string _EventsDescription { get; set; }
        public string _AuthorisationsDescription { get; set; }
        public string _CoffeeChatsDescription { get; set; }
        /// <summary>
        /// Separate from _Menu_NewsTitle, which MenuNewsTitle returns.
        /// </summary>
        public string _MenuNewsTitle { get; set; }
        /// <summary>
        /// A string, separate from the Color field _coffeeChatButtonColour behind
        /// CoffeeChatButtonColour.
        /// </summary>
        public string _CoffeeChatButtonColour { get; set; }
        public string _SocialMediaHeaderText { get; set; }
        //Fonts

        public string TextFamilyiOS { get; set; }
        /// <summary>
        /// Font names are kept as separate properties for iOS and Android, in regular, bold and
        /// light weights.
        /// </summary>
        public string TextFamilyBoldiOS { get; set; }
        public string TextFamilyLightiOS { get; set; }
        public string TextFamilyAndroid { get; set; }
        public string TextFamilyBoldAndroid { get; set; }
        public string TextFamilyLightAndroid { get; set; }

        /// <summary>
        /// Campus channel and tile fonts per platform. CampusChannelFont and CampusTileFont read
        /// their own private fields instead.
        /// </summary>
        public string CampusChannelFontiOS { get; set; }
        public string CampusChannelFontAndroid { get; set; }

        public string CampusTileFontiOS { get; set; }
        public string CampusTileFontAndroid { get; set; }
        /// <summary>
        /// The CampusChannelsFontSize getter reads _Campus_ChannelsFontSize, not this property.
        /// </summary>
        public double? _CampusChannelsFontSize { get; set; }
        public string _FooterUnselectedColour { get; set; }
        public double? _FooterTextFontSize { get; set; }
        /// <summary>
        /// A string, separate from the Color field _activityIndicatorColor behind
        /// ActivityIndicatorColor.
        /// </summary>
        public string _ActivityIndicatorColor { get; set; }

        public string _AlternativeTextOnDarkBackground { get; set; }
        /// <summary>
        /// Both are strings, separate from the Color values behind AlternativeTextOnDarkBackground
        /// and AlternativeColorTextDarkBG.
        /// </summary>
        public string _AlternativeColorTextDarkBG { get; set; }

        /// <summary>
        /// Quiz colours as strings and the opacity as a nullable double. They are separate from the
        /// typed quiz fields that the Quiz properties read.
        /// </summary>
        public string _QuizPrimaryBGColor { get; set; }
        public string _QuizSecondaryBGColor { get; set; }
        public string _QuizPrimaryColor { get; set; }
        public string _QuizSecondaryColor { get; set; }
        public string _QuizPrimaryText { get; set; }
        public string _QuizButtonText { get; set; }
        public string _QuizButtonBG { get; set; }
        public double? _QuizOpacity { get; set; }

        //Toggle side menu options
        public string _Menu_Appraisals { get; set; }
        /// <summary>
        /// One string per side menu entry, each starting null.
        /// </summary>
        public string _Menu_Authorisations { get; set; }
        public string _Menu_Bookshelf { get; set; }
        public string _Menu_Certs { get; set; }
        public string _Menu_CoffeeChats { get; set; }
        public string _Menu_Courses { get; set; }
        public string _Menu_Events { get; set; }
        public string _Menu_Messages { get; set; }
        public string _Menu_News { get; set; }
        public string _Menu_UserProfile { get; set; }
        public string _Menu_CareerPathway { get; set; }
        public string _Menu_Surveys { get; set; }
        public string _Menu_Quiz { get; set; }
        public string _Menu_Social { get; set; }
        public string _Menu_Stats { get; set; }

        /// <summary>
        /// Fetches the branding Settings.json text for the signed-in user. With b_ByUserGroup the
        /// locations come from the user's group ids; otherwise one location is built from the login
        /// page's multi-user id. The first returned configuration's Value is turned into a string.
        /// The method returns an empty string when there is no main page, no stored session, no
        /// login page in multi-user mode, no configuration returned, or any exception.
        /// </summary>
        public string GetBrandingJson(DataManager dm, bool b_ByUserGroup = true)
        {
            try
            {
                List<UserSessionStorage> userAccs = DataManager.LoadStoredSessionsForUser();
                // Both conditions must hold before any API call is made.
                if (global::Xamarin.Forms.Application.Current.MainPage != null && userAccs.Count > 0)
                {
                    Api api = new Api(null, null);



                    List<Bravatec.Core.Models.Api.Campus.Branding.Urls> l_PassIn;
                    List<Bravatec.Core.Models.Api.Campus.Branding.Configuration> l_Json = new List<Core.Models.Api.Campus.Branding.Configuration>();


                    try
                    {
                        if (b_ByUserGroup)
                        {

                            var callAssociationsTask = Task.Run(async () =>
                            {
                                return await api.CallApiAsync<dynamic>
                                        ($"/v1/account/user/association/full", RequestMethod.GET, null, null, false);
                            });
                            // The associations payload is used without checking the success flag
                            // in Item1. A null or malformed payload throws, and the inner catch
                            // returns an empty string.
                            dynamic AssociationsReturned = callAssociationsTask.Result.Item2;

                            // The JSONPath keeps only the ids greater than zero from the first
                            // association's user groups. Example: groups with ids 0, 12 and 40
                            // give 12 and 40.
                            IEnumerable<JToken> l_UserGroups = ((JObject)JObject.Parse(AssociationsReturned.ToString())).SelectTokens("$.associations[0].usergroups[?(@.id > 0)].id");
                            // A single request entry asks for Settings.json as JSON. Locations
                            // starts as an empty array, so it is not null when no group id is
                            // found.
                            l_PassIn = new List<Bravatec.Core.Models.Api.Campus.Branding.Urls>();
                            l_PassIn.Add(new Bravatec.Core.Models.Api.Campus.Branding.Urls());
                            l_PassIn[0].Filename = "Settings.json";
                            l_PassIn[0].ReturnContentType = ContentType.Json;
                            l_PassIn[0].Locations = new string[0];


                            if (l_UserGroups.Count() > 0)
                            {

                                // Each id becomes one location built with the lower-cased bundle
                                // identifier. Example: bundle com.example.App with ids 12 and 40
                                // gives brand/com.example.app/UserGroups/12 and
                                // brand/com.example.app/UserGroups/40.
                                string[] data = l_UserGroups.Select(t =>
                                    string.Format("brand/{0}/UserGroups/{1}", DependencyService.Get<IDeviceInfo>().GetBundleIdentifier().ToLower(), t.ToString())
                                    ).ToArray();
                                l_PassIn[0].Locations = data;


                            }
                        }
                        else
                        {
                            // Multi-user path: the main page is cast to NavigationPage and
                            // searched for a Login page. If the main page is not a NavigationPage,
                            // the cast throws and the inner catch returns an empty string.
                            Login l_LoginPage = (Login)((NavigationPage)global::Xamarin.Forms.Application.Current.MainPage).Pages.FirstOrDefault(t => t is Login);
                            if (l_LoginPage != null)
                            {

                                l_PassIn = new List<Bravatec.Core.Models.Api.Campus.Branding.Urls>();
                                l_PassIn.Add(new Bravatec.Core.Models.Api.Campus.Branding.Urls());
                                l_PassIn[0].Filename = "Settings.json";
                                l_PassIn[0].ReturnContentType = ContentType.Json;
                                // Unlike the user-group path, the bundle identifier is used here
                                // without lower-casing. Example: bundle com.example.App with multi
                                // id 7 gives brand/com.example.App/MultiId/7.
                                l_PassIn[0].Locations = new string[] { string.Format("brand/{0}/MultiId/{1}", DependencyService.Get<IDeviceInfo>().GetBundleIdentifier(), l_LoginPage.mu_MultiUser.MultiId) };

                            }
                            else
                            {
                                return "";
                            }
                        }

                        l_Json = new List<Core.Models.Api.Campus.Branding.Configuration>();
                        // The same request shape is posted in both modes, including an empty
                        // Locations array when the user has no group id above zero.
                        var callT = Task.Run(async () =>
                        {
                            return await api.CallApiAsync<List<Bravatec.Core.Models.Api.Campus.Branding.Configuration>>
                                    ("/v1/campus/configuration/branding", RequestMethod.POST, l_PassIn, null, false);
                        });
                        // Item2 is used without checking the success flag; a null list is handled
                        // below.
                        l_Json = callT.Result.Item2;

                        if (l_Json != null && l_Json.Count > 0)
                        {
                            // Only the first configuration is used and any others are ignored.
                            return l_Json[0].Value.ToString();

                        }
                        else
                        {
                            return "";

                        }
                    }
                    catch (Exception e)
                    {
                        e.ToString();
                        return "";
                    }

                }
                else
                {
                    return "";
                }
            }
            catch (Exception e)
            {
                e.ToString();
                return "";
            }
        }

        #endregion
        public bool CallBrandingJSONByUserGroup
        {
            get
            {

                return _callBrandingJSONByUserGroup;


            }
            set
            {
                _callBrandingJSONByUserGroup = value;
            }
        }

        #region OptionChangedBase


        public Color PrimaryAppColour
        {
            get
            {
                return _primaryAppColour;

            }
            set
            {
                _primaryAppColour = value;
            }
        }

        /// <summary>
        /// Reads and writes _newsBGColour.
        /// </summary>
        public Color BodyBGColor
        {
            get
            {
                return _newsBGColour;

            }
            set
            {
                _newsBGColour = value;
            }
        }

        public Color ExtraSocialMediaBG
        {
            get
            {
                return _extraSocialMediaBG;

            }
            set
            {
                _extraSocialMediaBG = value;
            }
        }

        /// <summary>
        /// Returns base.DarkText until a colour is assigned. The setter takes a non-nullable Color,
        /// so once a value is set the fallback cannot be restored through this property.
        /// </summary>
        public Color AlternativeTextOnDarkBackground
        {
            get
            {
                return _textOnDarkBackground ?? base.DarkText;

            }
            set
            {
                _textOnDarkBackground = value;
            }
        }

        public Color CaptionTextColor
        {
            get
            {
                return _captionTextColor;

            }
            set
            {
                _captionTextColor = value;
            }
        }

        /// <summary>
        /// Free text, not checked against the footer terms in _kvp_FooterItems or _l_FooterIcons.
        /// </summary>
        public string FooterFocus
        {
            get
            {
                return _footerFocus;

            }
            set
            {
                _footerFocus = value;
            }
        }

        public Color ActivityIndicatorColor
        {
            get
            {
                return _activityIndicatorColor;

            }
            set
            {
                _activityIndicatorColor = value;
            }
        }
        public string DefaultAvailableEventHex
        {
            get
            {
                return _defaultAvailableEventHex;

            }
            set
            {
                _defaultAvailableEventHex = value;
            }
        }

        public ImageSource TileBGImage
        {
            get
            {
                return _tileBGImage;

            }
            set
            {
                _tileBGImage = value;
            }
        }
        /// <summary>
        /// The getter returns the stored list itself, so callers can add or remove footer items in
        /// place; the setter swaps in a new list.
        /// </summary>
        public List<KeyValuePair<string, string>> kvp_FooterItems
        {
            get
            {
                return _kvp_FooterItems;

            }
            set
            {
                _kvp_FooterItems = value;
            }
        }

        /// <summary>
        /// Returns the stored list itself, which starts empty.
        /// </summary>
        public List<KeyValuePair<ImageSource, string>> kvp_ExtraSocialMediaItems
        {
            get
            {
                return _kvp_ExtraSocialMediaItems;
            }
            set
            {
                _kvp_ExtraSocialMediaItems = value;
            }
        }

        /// <summary>
        /// Each footer SVG property returns its matching imgs_ field. Assigning one does not update
        /// _l_FooterIcons, which holds its own sources.
        /// </summary>
        public SvgImageSource SvgFooterHomeUrl
        {
            get
            {
                return imgs_SvgFooterHomeUrl;

            }
            set
            {
                imgs_SvgFooterHomeUrl = value;
            }
        }
        public SvgImageSource SvgFooterFeaturesUrl
        {
            get
            {
                return imgs_SvgFooterFeaturesUrl;

            }
            set
            {
                imgs_SvgFooterFeaturesUrl = value;
            }
        }
        public SvgImageSource SvgFooterSignInUrl
        {
            get
            {
                return imgs_SvgFooterSignInUrl;

            }
            set
            {
                imgs_SvgFooterSignInUrl = value;
            }
        }
        public SvgImageSource SvgFooterCoursesUrl
        {
            get
            {
                return imgs_SvgFooterCoursesUrl;

            }
            set
            {
                imgs_SvgFooterCoursesUrl = value;
            }
        }
        public SvgImageSource SvgFooterBookshelfUrl
        {
            get
            {
                return imgs_SvgFooterBookshelfUrl;

            }
            set
            {
                imgs_SvgFooterBookshelfUrl = value;
            }
        }
        public SvgImageSource SvgFooterProfileUrl
        {
            get
            {
                return imgs_SvgFooterProfileUrl;

            }
            set
            {
                imgs_SvgFooterProfileUrl = value;
            }
        }
        public SvgImageSource SvgFooterStatsUrl
        {
            get
            {
                return imgs_SvgFooterStatsUrl;

            }
            set
            {
                imgs_SvgFooterStatsUrl = value;
            }
        }

        public SvgImageSource SvgFooterActivityUrl
        {
            get
            {
                return imgs_SvgFooterActivityUrl;

            }
            set
            {
                imgs_SvgFooterActivityUrl = value;
            }
        }

        public SvgImageSource SvgFooterActivitySelectedUrl
        {
            get
            {
                return imgs_SvgFooterActivitySelectedUrl;

            }
            set
            {
                imgs_SvgFooterActivitySelectedUrl = value;
            }
        }

        /// <summary>
        /// Null unless assigned, because the messages footer field has no default.
        /// </summary>
        public SvgImageSource SvgFooterMessagesUrl
        {
            get
            {
                return imgs_SvgFooterMessagesUrl;

            }
            set
            {
                imgs_SvgFooterMessagesUrl = value;
            }
        }

        /// <summary>
        /// Null unless assigned, because the news footer field has no default.
        /// </summary>
        public SvgImageSource SvgFooterNewsUrl
        {
            get
            {
                return imgs_SvgFooterNewsUrl;

            }
            set
            {
                imgs_SvgFooterNewsUrl = value;
            }
        }
        public SvgImageSource SvgFooterHomeSelectedUrl
        {
            get
            {
                return imgs_SvgFooterHomeSelectedUrl;

            }
            set
            {
                imgs_SvgFooterHomeSelectedUrl = value;
            }
        }
        /// <summary>
        /// Null unless assigned; the same holds for SvgFooterNewsSelectedUrl below.
        /// </summary>
        public SvgImageSource SvgFooterMessagesSelectedUrl
        {
            get
            {
                return imgs_SvgFooterMessagesSelectedUrl;

            }
            set
            {
                imgs_SvgFooterMessagesSelectedUrl = value;
            }
        }
        public SvgImageSource SvgFooterNewsSelectedUrl
        {
            get
            {
                return imgs_SvgFooterNewsSelectedUrl;

            }
            set
            {
                imgs_SvgFooterNewsSelectedUrl = value;
            }
        }


        /// <summary>
        /// Named SvgFooterFeatureSelectedsUrl but backed by imgs_SvgFooterFeaturesSelectedUrl.
        /// </summary>
        public SvgImageSource SvgFooterFeatureSelectedsUrl
        {
            get
            {
                return imgs_SvgFooterFeaturesSelectedUrl;

            }
            set
            {
                imgs_SvgFooterFeaturesSelectedUrl = value;
            }
        }
        public SvgImageSource SvgFooterSignInSelectedUrl
        {
            get
            {
                return imgs_SvgFooterSignInSelectedUrl;

            }
            set
            {
                imgs_SvgFooterSignInSelectedUrl = value;
            }
        }
        public SvgImageSource SvgFooterCoursesSelectedUrl
        {
            get
            {
                return imgs_SvgFooterCoursesSelectedUrl;

            }
            set
            {
                imgs_SvgFooterCoursesSelectedUrl = value;
            }
        }
        public SvgImageSource SvgFooterBookshelfSelectedUrl
        {
            get
            {
                return imgs_SvgFooterBookshelfSelectedUrl;

            }
            set
            {
                imgs_SvgFooterBookshelfSelectedUrl = value;
            }
        }
        public SvgImageSource SvgFooterProfileSelectedUrl
        {
            get
            {
                return imgs_SvgFooterProfileSelectedUrl;

            }
            set
            {
                imgs_SvgFooterProfileSelectedUrl = value;
            }
        }
        public SvgImageSource SvgFooterStatsSelectedUrl
        {
            get
            {
                return imgs_SvgFooterStatsSelectedUrl;

            }
            set
            {
                imgs_SvgFooterStatsSelectedUrl = value;
            }
        }

        /// <summary>
        /// Returns the stored list itself, so in-place edits are seen by every reader of this
        /// instance.
        /// </summary>
        public List<FooterIcons> l_FooterIcons
        {
            get
            {
                return _l_FooterIcons;

            }
            set
            {
                _l_FooterIcons = value;
            }
        }

        /// <summary>
        /// Returns the six-card list itself, so in-place edits persist on this instance.
        /// </summary>
        public List<Features> kvp_Features
        {
            get
            {
                return _kvp_Features;
            }
            set
            {
                _kvp_Features = value;
            }
        }

        /// <summary>
        /// Virtual with an empty body, so calling it on this class does nothing unless a subclass
        /// overrides it.
        /// </summary>
        public virtual void FooterClick(string type)
        {

        }

        public bool SvgMenu
        {
            get
            {
                return _SvgMenu;
            }
            set
            {
                _SvgMenu = value;
            }
        }

        /// <summary>
        /// Each menu-slider SVG property returns its field directly. Several of those fields start
        /// from the same resource, as noted where they are declared.
        /// </summary>
        public SvgImageSource SvgMenuCourses
        {
            get
            {
                return imgs_SvgMenuCourses;

            }
            set
            {
                imgs_SvgMenuCourses = value;
            }
        }
        public SvgImageSource SvgMenuMessages
        {
            get
            {
                return imgs_SvgMenuMessages;

            }
            set
            {
                imgs_SvgMenuMessages = value;
            }
        }
        public SvgImageSource SvgMenuStats
        {
            get
            {
                return imgs_SvgMenuStats;

            }
            set
            {
                imgs_SvgMenuStats = value;
            }
        }
        public SvgImageSource SvgMenuBookshelf
        {
            get
            {
                return imgs_SvgMenuBookshelf;

            }
            set
            {
                imgs_SvgMenuBookshelf = value;
            }
        }
        public SvgImageSource SvgMenuNews
        {
            get
            {
                return imgs_SvgMenuNews;

            }
            set
            {
                imgs_SvgMenuNews = value;
            }
        }
        /// <summary>
        /// Starts with the news SVG, the same resource as SvgMenuNews.
        /// </summary>
        public SvgImageSource SvgMenuTraining
        {
            get
            {
                return imgs_SvgMenuTraining;

            }
            set
            {
                imgs_SvgMenuTraining = value;
            }
        }

        public SvgImageSource SvgMenuVideos
        {
            get
            {
                return imgs_SvgMenuVideos;

            }
            set
            {
                imgs_SvgMenuVideos = value;
            }
        }

        /// <summary>
        /// SvgMenuCareerPathway reads and writes _svgMenuPathway.
        /// </summary>
        public SvgImageSource SvgMenuCareerPathway
        {
            get
            {
                return _svgMenuPathway;

            }
            set
            {
                _svgMenuPathway = value;
            }
        }
        public SvgImageSource SvgMenuSocial
        {
            get
            {
                return imgs_SvgMenuSocial;

            }
            set
            {
                imgs_SvgMenuSocial = value;
            }
        }
        /// <summary>
        /// Starts with the events SVG, the same resource as SvgMenuEvents.
        /// </summary>
        public SvgImageSource SvgMenuEventTrainer
        {
            get
            {
                return _svgMenuEventTrainer;

            }
            set
            {
                _svgMenuEventTrainer = value;
            }
        }
        public SvgImageSource SvgMenuCerts
        {
            get
            {
                return imgs_SvgMenuCerts;

            }
            set
            {
                imgs_SvgMenuCerts = value;
            }
        }
        public SvgImageSource SvgMenuEvents
        {
            get
            {
                return imgs_SvgMenuEvents;

            }
            set
            {
                imgs_SvgMenuEvents = value;
            }
        }
        /// <summary>
        /// Spelled SvgMenuCofeeChats; reads and writes imgs_SvgMenuCoffeeChats.
        /// </summary>
        public SvgImageSource SvgMenuCofeeChats
        {
            get
            {
                return imgs_SvgMenuCoffeeChats;

            }
            set
            {
                imgs_SvgMenuCoffeeChats = value;
            }
        }

        public SvgImageSource SvgMenuAppraisals
        {
            get
            {
                return imgs_SvgMenuAppraisals;

            }
            set
            {
                imgs_SvgMenuAppraisals = value;
            }
        }
        public SvgImageSource SvgMenuAuthorisations
        {
            get
            {
                return imgs_SvgMenuAuthorisations;

            }
            set
            {
                imgs_SvgMenuAuthorisations = value;
            }
        }
        public SvgImageSource SvgMenuSurvey
        {
            get
            {
                return imgs_SvgMenuSurvey;

            }
            set
            {
                imgs_SvgMenuSurvey = value;
            }
        }

        /// <summary>
        /// SvgMenuRota and SvgMenuRotas are separate properties with separate fields, and both
        /// default to the surveys SVG.
        /// </summary>
        public SvgImageSource SvgMenuRota
        {
            get
            {
                return imgs_SvgMenuRota;

            }
            set
            {
                imgs_SvgMenuRota = value;
            }
        }

        public SvgImageSource SvgMenuUserProfile
        {
            get
            {
                return _svgMenuUserProfile;

            }
            set
            {
                _svgMenuUserProfile = value;
            }
        }
        public SvgImageSource SvgMenuAccounts
        {
            get
            {
                return _svgMenuAccounts;

            }
            set
            {
                _svgMenuAccounts = value;
            }
        }

        public SvgImageSource SvgMenuRotas
        {
            get
            {
                return imgs_SvgMenuRotas;

            }
            set
            {
                imgs_SvgMenuRotas = value;
            }
        }
        public SvgImageSource SvgMenuQuiz
        {
            get
            {
                return imgs_SvgMenuQuiz;

            }
            set
            {
                imgs_SvgMenuQuiz = value;
            }
        }
        public SvgImageSource SvgMenuVacancy
        {
            get
            {
                return imgs_SvgMenuVacancy;

            }
            set
            {
                imgs_SvgMenuVacancy = value;
            }
        }
        /// <summary>
        /// SvgMenuLogOut reads and writes imgs_SvgMenuLogout.
        /// </summary>
        public SvgImageSource SvgMenuLogOut
        {
            get
            {
                return imgs_SvgMenuLogout;

            }
            set
            {
                imgs_SvgMenuLogout = value;
            }
        }
        public SvgImageSource SvgMenuHelp
        {
            get
            {
                return imgs_SvgMenuHelp;

            }
            set
            {
                imgs_SvgMenuHelp = value;
            }
        }

        /// <summary>
        /// Each description property returns its private field, which starts with a default text.
        /// None of them reads the public underscore-prefixed description properties.
        /// </summary>
        public string CoursesDescription
        {
            get
            {
                return _coursesDescription;

            }
            set
            {
                _coursesDescription = value;
            }
        }
        public string MessagesDescription
        {
            get
            {
                return _messagesDescription;

            }
            set
            {
                _messagesDescription = value;
            }
        }
        public string EventsDescription
        {
            get
            {
                return _eventsDescription;

            }
            set
            {
                _eventsDescription = value;
            }
        }
        public string StatsDescription
        {
            get
            {
                return _statsDescription;

            }
            set
            {
                _statsDescription = value;
            }
        }
        public string BookshelfDescription
        {
            get
            {
                return _bookshelfDescription;

            }
            set
            {
                _bookshelfDescription = value;
            }
        }
        public string AppraisalsDescription
        {
            get
            {
                return _appraisalsDescription;

            }
            set
            {
                _appraisalsDescription = value;
            }
        }
        public string AuthorisationsDescription
        {
            get
            {
                return _authorisationsDescription;

            }
            set
            {
                _authorisationsDescription = value;
            }
        }
        public string ProfileDescription
        {
            get
            {
                return _profileDescription;

            }
            set
            {
                _profileDescription = value;
            }
        }
        public string SurveysDescription
        {
            get
            {
                return _surveysDescription;

            }
            set
            {
                _surveysDescription = value;
            }
        }
        public string RotaDescription
        {
            get
            {
                return _rotaDescription;

            }
            set
            {
                _rotaDescription = value;
            }
        }
        /// <summary>
        /// Starts as an empty string, as do TrainingRecordDescription and MilesDescription.
        /// </summary>
        public string VacanciesDescription
        {
            get
            {
                return _vacanciesDescription;

            }
            set
            {
                _vacanciesDescription = value;
            }
        }
        public string NewsDescription
        {
            get
            {
                return _newsDescription;

            }
            set
            {
                _newsDescription = value;
            }
        }
        public string TrainingRecordDescription
        {
            get
            {
                return _trainingRecordDescription;

            }
            set
            {
                _trainingRecordDescription = value;
            }
        }
        public string QuizDescription
        {
            get
            {
                return _quizDescription;

            }
            set
            {
                _quizDescription = value;
            }
        }
        public string MilesDescription
        {
            get
            {
                return _milesDescription;

            }
            set
            {
                _milesDescription = value;
            }
        }
        public string PathwayDescription
        {
            get
            {
                return _pathwayDescription;

            }
            set
            {
                _pathwayDescription = value;
            }
        }
        public string EventTrainerDescription
        {
            get
            {
                return _eventTrainerDescription;

            }
            set
            {
                _eventTrainerDescription = value;
            }
        }
        public string CertificatesDescription
        {
            get
            {
                return _certificatesDescription;

            }
            set
            {
                _certificatesDescription = value;
            }
        }
        public string SocialLearningDescription
        {
            get
            {
                return _socialLearningDescription;

            }
            set
            {
                _socialLearningDescription = value;
            }
        }
        public string CoffeeChatsDescription
        {
            get
            {
                return _coffeeChatsDescription;

            }
            set
            {
                _coffeeChatsDescription = value;
            }
        }
        /// <summary>
        /// VideosDescription reads and writes _videoDescription.
        /// </summary>
        public string VideosDescription
        {
            get
            {
                return _videoDescription;

            }
            set
            {
                _videoDescription = value;
            }
        }
        /// <summary>
        /// SiteStatsDescription reads and writes _sitestatsDescription.
        /// </summary>
        public string SiteStatsDescription
        {
            get
            {
                return _sitestatsDescription;

            }
            set
            {
                _sitestatsDescription = value;
            }
        }
        #endregion

        public bool HideContentHub
        {
            get
            {
                return b_HideContentHub;

            }
            set
            {
                b_HideContentHub = value;
            }
        }

        public int PathwayId
        {
            get
            {
                return i_PathwayId;

            }
            set
            {
                i_PathwayId = value;
            }
        }
        public bool ExcludePathwayCourses
        {
            get
            {
                return b_ExcludePathwayCourses;

            }
            set
            {
                b_ExcludePathwayCourses = value;
            }
        }
        /// <summary>
        /// GetBrandingJson does not read this; it asks IDeviceInfo for the bundle identifier.
        /// </summary>
        public string Bundle
        {
            get
            {
                return s_Bundle;

            }
            set
            {
                s_Bundle = value;
            }
        }
        public string BrandingName
        {
            get
            {
                return s_BrandingName;

            }
            set
            {
                s_BrandingName = value;
            }
        }

        /// <summary>
        /// Null until a branding id is assigned; distinct from the public _BrandingId.
        /// </summary>
        public int? BrandingId
        {
            get
            {
                return i_BrandingId;

            }
            set
            {
                i_BrandingId = value;
            }
        }

        public bool GetUserBrandingId
        {
            get
            {
                return _getUserBrandingId;

            }
            set
            {
                _getUserBrandingId = value;
            }
        }

        public bool UseDrawCampusTilesV2
        {
            get
            {
                return _useDrawCampusTilesV2;

            }
            set
            {
                _useDrawCampusTilesV2 = value;
            }
        }

        /// <summary>
        /// The getter returns true whatever was last set, while the setter still stores into
        /// _showNavBarMenu.
        /// </summary>
        public bool ShowNavBarMenu
        {

            get
            {
                return true; // Not allowed for now

            }
            set
            {
                _showNavBarMenu = value;
            }
        }


        public bool EventsShowDate24hr
        {
            get
            {
                return _eventsShowDate24hr;

            }
            set
            {
                _eventsShowDate24hr = value;
            }
        }
        public bool SimpleLoginPage
        {
            get
            {
                return _simpleLoginPage;

            }
            set
            {
                _simpleLoginPage = value;
            }
        }


        public Thickness LandingLogoMargin
        {
            get
            {
                return _LandingLogoMargin;

            }
            set
            {
                _LandingLogoMargin = value;
            }
        }

        /// <summary>
        /// True on iOS regardless of the stored flag; elsewhere true only when the hide flag is
        /// false. The setter stores the inverse of the value. Example: on Android, after
        /// ShowNavbarButtons = false the getter returns false, and after = true it returns true; on
        /// iOS both return true.
        /// </summary>
        public bool ShowNavbarButtons
        {
            get
            {
                return (Device.RuntimePlatform == "iOS") || _hideNavBarButtons == false;

            }
            set
            {
                _hideNavBarButtons = !value;
            }
        }

        #region Tab bar Stuff

        public bool HideLoginHeader
        {
            get
            {
                return b_HideLoginHeader;

            }
            set
            {
                b_HideLoginHeader = value;
            }
        }
        /// <summary>
        /// Shares b_HideFooters with the public field of that name.
        /// </summary>
        public bool HideFooters
        {
            get
            {
                return b_HideFooters;

            }
            set
            {
                b_HideFooters = value;
            }
        }
        #endregion

        #region LoginStuff

        public string LandingPageLoginText
        {
            get
            {
                return s_LandingPageLoginText;
            }
            set
            {
                s_LandingPageLoginText = value;
            }
        }

        public Color LandingPageLoginBackgroundColor
        {
            get
            {
                return c_LandingPageLoginBackgroundColor;
            }
            set
            {
                c_LandingPageLoginBackgroundColor = value;
            }
        }

        public Color LandingPageLoginTextColor
        {
            get
            {
                return c_LandingPageLoginTextColor;
            }
            set
            {
                c_LandingPageLoginTextColor = value;
            }
        }

        public Color LandingPageBusinessSolutions
        {
            get
            {
                return c_LandingPageBusinessSolutions;
            }
            set
            {
                c_LandingPageBusinessSolutions = value;
            }
        }

        public Color LandingPageTitleColor
        {
            get
            {
                return c_LandingPageTitleColor;
            }
            set
            {
                c_LandingPageTitleColor = value;
            }
        }
        /// <summary>
        /// Null unless assigned, so lookups on a new instance meet a null dictionary.
        /// </summary>
        public Dictionary<string, Action> TileClicks
        {
            get
            {
                return _tileClicks;
            }
            set
            {
                _tileClicks = value;
            }
        }
        public string LandingPageSupportNumber
        {
            get
            {
                return s_LandingPageSupportNumber;
            }
            set
            {
                s_LandingPageSupportNumber = value;
            }
        }

        public Color LandingPageHeaderBackgroundColor
        {
            get
            {
                return _landingPageHeaderBackgroundColor;
            }
            set
            {
                _landingPageHeaderBackgroundColor = value;
            }
        }

        public Color LandingPageSupportNumberTextColor
        {
            get
            {
                return c_LandingPageSupportNumberTextColor;
            }
            set
            {
                c_LandingPageSupportNumberTextColor = value;
            }
        }

        public string LandingPageSupportEmail
        {
            get
            {
                return s_LandingPageSupportEmail;
            }
            set
            {
                s_LandingPageSupportEmail = value;
            }
        }

        /// <summary>The support contact the course finder's links open is the landing page's.</summary>
        public override string ContactEmail { get => LandingPageSupportEmail; set => LandingPageSupportEmail = value; }
        /// <summary>
        /// Like ContactEmail, this forwards to the landing page value, so setting ContactNumber
        /// changes LandingPageSupportNumber and the reverse.
        /// </summary>
        public override string ContactNumber { get => LandingPageSupportNumber; set => LandingPageSupportNumber = value; }

        public Color LandingPageSupportEmailTextColor
        {
            get
            {
                return c_LandingPageSupportEmailTextColor;
            }
            set
            {
                c_LandingPageSupportEmailTextColor = value;
            }
        }

        public string LandingPageSupportTeamMessage
        {
            get
            {
                return s_LandingPageSupportTeamMessage;
            }
            set
            {
                s_LandingPageSupportTeamMessage = value;
            }
        }

        public Color LandingPageSupportTeamMessageTextColor
        {
            get
            {
                return c_LandingPageSupportTeamMessageTextColor;
            }
            set
            {
                c_LandingPageSupportTeamMessageTextColor = value;
            }
        }

        public Color AppPageBackgroundColor
        {
            get
            {
                return c_AppPageBackgroundColor;
            }
            set
            {
                c_AppPageBackgroundColor = value;
            }
        }

        public Color AppLandingPageBackgroundColor
        {
            get
            {
                return c_AppLandingPageBackgroundColor;
            }
            set
            {
                c_AppLandingPageBackgroundColor = value;
            }
        }

        public ImageSource LandingPageHeaderImage
        {
            get
            {
                return _landingPageHeaderImage;
            }
            set
            {
                _landingPageHeaderImage = value;
            }
        }

        /// <summary>
        /// Returns the console root string exactly as stored.
        /// </summary>
        public string ConsoleRootUrl
        {
            get
            {
                return s_ConsoleRootUrl;
            }
            set
            {
                s_ConsoleRootUrl = value;
            }
        }

        /// <summary>
        /// Starts with the same png as LandingPageHeaderImage, but each has its own instance.
        /// </summary>
        public ImageSource MenuHeaderLogo
        {
            get
            {
                return imgs_MenuHeaderLogo;
            }
            set
            {
                imgs_MenuHeaderLogo = value;
            }
        }

        #endregion

        #region Quiz Options

        /// <summary>
        /// Returns "" by default because the field starts empty; TextFamily is used only after null
        /// is assigned.
        /// </summary>
        public string QuizFontFamily
        {
            get
            {
                return _quizFontFamily ?? TextFamily;
            }
            set
            {
                _quizFontFamily = value;
            }
        }

        /// <summary>
        /// Follows the same rule as QuizFontFamily, and its fallback is also TextFamily.
        /// </summary>
        public string QuizFontFamilyBold
        {
            get
            {
                return _quizFontFamilyBold ?? TextFamily;
            }
            set
            {
                _quizFontFamilyBold = value;
            }
        }

        public ImageSource QuizLogo
        {
            get
            {
                return imgs_QuizLogo;
            }
            set
            {
                imgs_QuizLogo = value;
            }
        }

        #endregion

        #region Unknown stuff

        public ImageSource LandingHeaderBanner
        {
            get
            {
                return imgs_LandingHeaderBanner;
            }
            set
            {
                imgs_LandingHeaderBanner = value;
            }
        }

        /// <summary>
        /// An SvgImageSource, unlike the raster LandingHeaderBanner.
        /// </summary>
        public SvgImageSource LandingHeaderLogo
        {
            get
            {
                return imgs_LandingHeaderLogo;
            }
            set
            {
                imgs_LandingHeaderLogo = value;
            }
        }

        public ImageSource FooterLogos
        {
            get
            {
                return imgs_FooterLogos;
            }
            set
            {
                imgs_FooterLogos = value;
            }
        }

        /// <summary>
        /// Each menu tile image property returns its field. Several of those fields load the same
        /// resource, as noted where they are declared.
        /// </summary>
        public ImageSource MenuCourses
        {
            get
            {
                return imgs_MenuCourses;
            }
            set
            {
                imgs_MenuCourses = value;
            }
        }

        public ImageSource MenuMessages
        {
            get
            {
                return imgs_MenuMessages;
            }
            set
            {
                imgs_MenuMessages = value;
            }
        }

        public ImageSource MenuStats
        {
            get
            {
                return imgs_MenuStats;
            }
            set
            {
                imgs_MenuStats = value;
            }
        }

        /// <summary>
        /// Starts with the same image as MenuStats but is stored separately.
        /// </summary>
        public ImageSource MenuSites
        {
            get
            {
                return imgs_MenuSites;
            }
            set
            {
                imgs_MenuSites = value;
            }
        }

        public ImageSource MenuBookshelf
        {
            get
            {
                return imgs_MenuBookshelf;
            }
            set
            {
                imgs_MenuBookshelf = value;
            }
        }

        public ImageSource MenuNews
        {
            get
            {
                return imgs_MenuNews;
            }
            set
            {
                imgs_MenuNews = value;
            }
        }

        public ImageSource MenuTraining
        {
            get
            {
                return imgs_MenuTraining;
            }
            set
            {
                imgs_MenuTraining = value;
            }
        }

        public ImageSource MenuVideos
        {
            get
            {
                return imgs_MenuVideos;
            }
            set
            {
                imgs_MenuVideos = value;
            }
        }

        public ImageSource MenuSocial
        {
            get
            {
                return imgs_MenuSocial;
            }
            set
            {
                imgs_MenuSocial = value;
            }
        }

        public ImageSource MenuCerts
        {
            get
            {
                return imgs_MenuCerts;
            }
            set
            {
                imgs_MenuCerts = value;
            }
        }

        public ImageSource MenuIncidents
        {
            get
            {
                return imgs_MenuIncidents;
            }
            set
            {
                imgs_MenuIncidents = value;
            }
        }

        public ImageSource MenuEvents
        {
            get
            {
                return imgs_MenuEvents;
            }
            set
            {
                imgs_MenuEvents = value;
            }
        }

        public ImageSource MenuCoffeeChats
        {
            get
            {
                return imgs_MenuCoffeeChats;
            }
            set
            {
                imgs_MenuCoffeeChats = value;
            }
        }


        public ImageSource MenuAppraisals
        {
            get
            {
                return imgs_MenuAppraisals;
            }
            set
            {
                imgs_MenuAppraisals = value;
            }
        }

        public ImageSource MenuAuthorisations
        {
            get
            {
                return imgs_MenuAuthorisations;
            }
            set
            {
                imgs_MenuAuthorisations = value;
            }
        }

        public ImageSource MenuSurvey
        {
            get
            {
                return imgs_MenuSurvey;
            }
            set
            {
                imgs_MenuSurvey = value;
            }
        }

        public ImageSource MenuQuiz
        {
            get
            {
                return imgs_MenuQuiz;
            }
            set
            {
                imgs_MenuQuiz = value;
            }
        }

        public ImageSource MenuVacancy
        {
            get
            {
                return imgs_MenuVacancy;
            }
            set
            {
                imgs_MenuVacancy = value;
            }
        }

        public ImageSource MenuApprenticeships
        {
            get
            {
                return imgs_MenuApprenticeships;
            }
            set
            {
                imgs_MenuApprenticeships = value;
            }
        }

        public ImageSource GenericUris
        {
            get
            {
                return imgs_GenericUris;
            }
            set
            {
                imgs_GenericUris = value;
            }
        }


        /// <summary>
        /// MenuUserProfile starts with the same profile png as MenuSocial.
        /// </summary>
        public ImageSource MenuUserProfile
        {
            get
            {
                return _menuUserProfile;
            }
            set
            {
                _menuUserProfile = value;
            }
        }
        public ImageSource MenuAccounts
        {
            get
            {
                return _menuAccounts;
            }
            set
            {
                _menuAccounts = value;
            }
        }
        /// <summary>
        /// MenuCareerPathway reads and writes _menuPathway.
        /// </summary>
        public ImageSource MenuCareerPathway
        {
            get
            {
                return _menuPathway;
            }
            set
            {
                _menuPathway = value;
            }
        }
        public ImageSource MenuEventTrainer
        {
            get
            {
                return _menuEventTrainer;
            }
            set
            {
                _menuEventTrainer = value;
            }
        }
        public ImageSource MenuRota
        {
            get
            {
                return _menuRota;
            }
            set
            {
                _menuRota = value;
            }
        }

        public ImageSource MenuPrepped
        {
            get
            {
                return imgs_MenuPrepped;
            }
            set
            {
                imgs_MenuPrepped = value;
            }
        }

        public ImageSource DownloadIcon
        {
            get
            {
                return _downloadIcon;
            }
            set
            {
                _downloadIcon = value;
            }
        }

        public ImageSource QuizLBIndividual
        {
            get
            {
                return imgs_QuizLBIndividual;
            }
            set
            {
                imgs_QuizLBIndividual = value;
            }
        }

        public ImageSource QuizLBTeam
        {
            get
            {
                return imgs_QuizLBTeam;
            }
            set
            {
                imgs_QuizLBTeam = value;
            }
        }

        public ImageSource QuizLBSite
        {
            get
            {
                return imgs_QuizLBSite;
            }
            set
            {
                imgs_QuizLBSite = value;
            }
        }

        public ImageSource QuizBannerCross
        {
            get
            {
                return imgs_QuizBannerCross;
            }
            set
            {
                imgs_QuizBannerCross = value;
            }
        }
        public ImageSource ComingSoonHeader
        {
            get
            {
                return imgs_ComingSoonHeader;
            }
            set
            {
                imgs_ComingSoonHeader = value;
            }
        }

        public ImageSource EventStatus_green
        {
            get
            {
                return imgs_EventStatus_green;
            }
            set
            {
                imgs_EventStatus_green = value;
            }
        }

        public ImageSource EventStatus_orange
        {
            get
            {
                return imgs_EventStatus_orange;
            }
            set
            {
                imgs_EventStatus_orange = value;
            }
        }

        public ImageSource EventStatus_red
        {
            get
            {
                return imgs_EventStatus_red;
            }
            set
            {
                imgs_EventStatus_red = value;
            }
        }

        public ImageSource EventStatus_none
        {
            get
            {
                return imgs_EventStatus_none;
            }
            set
            {
                imgs_EventStatus_none = value;
            }
        }

        /// <summary>
        /// A property named imgs_Login over the field imgLogin.
        /// </summary>
        public ImageSource imgs_Login
        {
            get
            {
                return imgLogin;
            }
            set
            {
                imgLogin = value;
            }
        }

        public ImageSource FinishedDownloadIcon
        {
            get
            {
                return _finishedDownloadIcon;
            }
            set
            {
                _finishedDownloadIcon = value;
            }
        }

        public ImageSource QuizBG
        {
            get
            {
                return _QuizBG;
            }
            set
            {
                _QuizBG = value;
            }
        }

        public ImageSource QuizQuestionBG
        {
            get
            {
                return _QuizQuestionBG;
            }
            set
            {
                _QuizQuestionBG = value;
            }
        }

        public ImageSource QuizEdit
        {
            get
            {
                return _QuizEdit;
            }
            set
            {
                _QuizEdit = value;
            }
        }

        public ImageSource QuizHelpIcon
        {
            get
            {
                return _QuizHelpIcon;
            }
            set
            {
                _QuizHelpIcon = value;
            }
        }

        public ImageSource QuizExitIcon
        {
            get
            {
                return _QuizExitIcon;
            }
            set
            {
                _QuizExitIcon = value;
            }
        }

        public ImageSource QuizManageTeam
        {
            get
            {
                return _QuizManageTeam;
            }
            set
            {
                _QuizManageTeam = value;
            }
        }

        public ImageSource QuizTeamPlaceholder
        {
            get
            {
                return _QuizTeamPlaceholder;
            }
            set
            {
                _QuizTeamPlaceholder = value;
            }
        }

        public Color QuizPrimaryColor
        {
            get
            {
                return _Quiz_PrimaryColor;
            }
            set
            {
                _Quiz_PrimaryColor = value;
            }
        }

        public Color QuizSecondaryColor
        {
            get
            {
                return _Quiz_SecondaryColor ?? _Quiz_PrimaryColor;
            }
            set
            {
                _Quiz_SecondaryColor = value;
            }
        }

        public Color QuizPrimaryBGColor
        {
            get
            {
                return _Quiz_PrimaryBGColor;
            }
            set
            {
                _Quiz_PrimaryBGColor = value;
            }
        }

        public Color QuizSecondaryBGColor
        {
            get
            {
                return _Quiz_SecondaryBGColor ?? _Quiz_PrimaryBGColor;
            }
            set
            {
                _Quiz_SecondaryBGColor = value;
            }
        }
        /// <summary>
        /// Returns ButtonBackground until a colour is assigned. The setter takes a non-nullable
        /// Color, so the fallback cannot be restored afterwards.
        /// </summary>
        public Color QuizButtonBG
        {
            get
            {
                return _Quiz_ButtonBG ?? ButtonBackground;
            }
            set
            {
                _Quiz_ButtonBG = value;
            }
        }
        /// <summary>
        /// Returns ButtonText until a colour is assigned.
        /// </summary>
        public Color QuizButtonText
        {
            get
            {
                return _Quiz_ButtonText ?? ButtonText;
            }
            set
            {
                _Quiz_ButtonText = value;
            }
        }
        /// <summary>
        /// Stores any double; no clamping to the 0 to 1 range takes place.
        /// </summary>
        public double QuizOpacity
        {
            get
            {
                return _Quiz_Opacity;
            }
            set
            {
                _Quiz_Opacity = value;
            }
        }
        public Color QuizPrimaryText
        {
            get
            {
                return _Quiz_PrimaryText;
            }
            set
            {
                _Quiz_PrimaryText = value;
            }
        }
        public bool EnableMessageHistory
        {
            get
            {
                return _enableMessageHistory;
            }
            set
            {
                _enableMessageHistory = value;
            }
        }

        /// <summary>
        /// Returns the stored dictionary itself, so entries added through the getter persist.
        /// Assigning null makes later reads return null.
        /// </summary>
        public Dictionary<string, string> PageTitles
        {
            get
            {
                return _pageTitles;

            }
            set
            {
                _pageTitles = value;
            }
        }

        /// <summary>
        /// Same behaviour as PageTitles: the stored dictionary itself, empty by default.
        /// </summary>
        public Dictionary<string, string> StaffTitles
        {
            get
            {
                return _staffTitles;

            }
            set
            {
                _staffTitles = value;
            }
        }

        public Dictionary<string, string> UserTitles
        {
            get
            {
                return _userTitles;
            }
            set
            {
                _userTitles = value;
            }
        }

        /// <summary>
        /// Returns the stored dictionary itself, empty until terms are added or a dictionary is
        /// assigned.
        /// </summary>
        public Dictionary<string, string> TranslateTerms
        {
            get
            {
                return _translateTerms;
            }
            set
            {
                _translateTerms = value;
            }
        }
        #endregion
        public global::Xamarin.Forms.Maps.MapType EventsMapType
        {
            get
            {
                return _eventsMapType;

            }
            set
            {
                _eventsMapType = value;
            }
        }

        public bool MoveEventsPageSwitchBottom
        {
            get
            {
                return _moveEventsPageSwitchBottom;

            }
            set
            {
                _moveEventsPageSwitchBottom = value;
            }
        }

        public bool HideSocialDislike
        {
            get
            {
                return _hideSocialDislike;

            }
            set
            {
                _hideSocialDislike = value;
            }
        }

        public bool EnableRecipientPositionTabUserProfile
        {
            get
            {
                return _enableRecipientPositionTabUserProfile;

            }
            set
            {
                _enableRecipientPositionTabUserProfile = value;
            }
        }

        /// <summary>
        /// Returns the default value of EventMapPosition until it is set.
        /// </summary>
        public EventMapPosition EventsMapPosition
        {
            get
            {
                return _eventMapPosition;
            }
            set
            {
                _eventMapPosition = value;
            }
        }

        public bool ShowLoginNameInFooter
        {
            get
            {
                return b_ShowLoginNameInFooter;

            }
            set
            {
                b_ShowLoginNameInFooter = value;
            }
        }

        public bool ShowDownloadButton
        {
            get
            {
                return _ShowDownloadButton;

            }
            set
            {
                _ShowDownloadButton = value;
            }
        }

        public bool HasEventImage
        {
            get
            {
                return _hasEventImage;

            }
            set
            {
                _hasEventImage = value;
            }
        }

        public ImageSource LoginLogoImageSource
        {
            get
            {
                return _loginLogoImageSource;

            }
            set
            {
                _loginLogoImageSource = value;
            }
        }

        public ImageSource SurveyBanner
        {
            get
            {
                return _surveyBanner;
            }
            set
            {
                _surveyBanner = value;
            }
        }

        /// <summary>
        /// Returns white until a colour is assigned.
        /// </summary>
        public Color SurveyBannerPrimaryText
        {
            get
            {
                return _surveyBannerPrimaryText ?? Color.White;

            }
            set
            {
                _surveyBannerPrimaryText = value;
            }
        }

        /// <summary>
        /// Returns Primary until a colour is assigned.
        /// </summary>
        public Color SurveyBannerSecondaryText
        {
            get
            {
                return _surveyBannerSecondaryText ?? Primary;

            }
            set
            {
                _surveyBannerSecondaryText = value;
            }
        }

        public ImageSource LandingBackgroundImageSource
        {
            get
            {
                return _landingBackgroundImageSource;

            }
            set
            {
                _landingBackgroundImageSource = value;
            }
        }

        public bool HideFooterOnLoginPage
        {
            get
            {
                return _hideFooterOnLoginPage;

            }
            set
            {
                _hideFooterOnLoginPage = value;
            }
        }

        public Color ProgressBarCompleteColor
        {
            get
            {
                return _progressBarCompleteColor;

            }
            set
            {
                _progressBarCompleteColor = value;
            }
        }

        public Color ProgressBarNotCompleteColor
        {
            get
            {
                return _progressBarNotCompleteColor;

            }
            set
            {
                _progressBarNotCompleteColor = value;
            }
        }

        public Color LoginPageIndicatorColor
        {
            get
            {
                return _loginPageIndicatorColor;

            }
            set
            {
                _loginPageIndicatorColor = value;
            }
        }


        /// <summary>
        /// An Auto GridLength by default.
        /// </summary>
        public GridLength MenuHeaderRow
        {
            get
            {
                return _menuHeaderRow;

            }
            set
            {
                _menuHeaderRow = value;
            }
        }

        public int LogoutButtonRowHeight
        {
            get
            {
                return _logoutButtonRowHeight;

            }
            set
            {
                _logoutButtonRowHeight = value;
            }
        }


        public ImageSource MenuBackgroundImage
        {
            get
            {
                return _menuBackgroundImage;

            }
            set
            {
                _menuBackgroundImage = value;
            }
        }

        public int MenuGridHeight
        {
            get
            {
                return _menuGridHeight;

            }
            set
            {
                _menuGridHeight = value;
            }
        }

        public int MenuTextSize
        {
            get
            {
                return _menuTextSize;

            }
            set
            {
                _menuTextSize = value;
            }
        }

        /// <summary>
        /// Returns an ImageSource even though the name ends in Color.
        /// </summary>
        public ImageSource NewsNotificationBubbleColor
        {
            get
            {
                return _newsNotificationBubbleColor;

            }
            set
            {
                _newsNotificationBubbleColor = value;
            }
        }


        /// <summary>
        /// An auto-property that starts false.
        /// </summary>
        public bool ShowNewsPostersPositionAndSite { get; set; }
        /// <summary>
        /// Nullable and null by default.
        /// </summary>
        public int? RollingNewsCutOffDays { get; set; }

        public string SocialLearningDislikeButtonText
        {
            get
            {
                return _socialLearningDislikeButtonText;
            }
            set
            {
                _socialLearningDislikeButtonText = value;
            }
        }

        public string SocialLearningDislikeActiveText
        {
            get
            {
                return _socialLearningDislikeActiveText;
            }
            set
            {
                _socialLearningDislikeActiveText = value;
            }
        }

        public ImageSource UserProfileBackgroundImage
        {
            get
            {
                return _userProfileBackgroundImage;
            }
            set
            {
                _userProfileBackgroundImage = value;
            }
        }

        /// <summary>
        /// Spelled StatsHierachyTabBackground; returns SubMenuBackBar until a colour is set.
        /// </summary>
        public Color StatsHierachyTabBackground
        {
            get
            {
                return _statsHierarchyTabBackground ?? SubMenuBackBar;
            }
            set
            {
                _statsHierarchyTabBackground = value;
            }
        }

        public bool ShowStatsDocumentButton
        {
            get
            {
                return _showStatsDocumentButton;

            }
            set
            {
                _showStatsDocumentButton = value;
            }
        }

        public bool RequestEmails
        {
            get
            {
                return _requestEmails;
            }
            set
            {
                _requestEmails = value;
            }
        }

        /// <summary>
        /// A lazy default: the first read fills the field from TextConfig.Defaults(), and assigning
        /// null makes the next read rebuild the defaults. The type is written with its full
        /// namespace because the bare name TextConfig inside this class would mean this property.
        /// </summary>
        public Dictionary<string, string> TextConfig
        {
            get
            {
                if (_textConfig == null)
                {
                    _textConfig = Bravatec.Xamarin.Shell.TextConfig.Defaults();
                }
                return _textConfig;
            }
            set
            {
                _textConfig = value;
            }
        }

        public bool ShowStarRatingOnSocialLearning
        {
            get
            {
                return _showStarRatingOnSocialLearning;
            }
            set
            {
                _showStarRatingOnSocialLearning = value;
            }
        }
        public bool ShowNewsCommentMore
        {
            get { return _showNewsCommentMore; }
            set { _showNewsCommentMore = value; }
        }

        /// <summary>
        /// Until a value is set, follows ShowNavBarMenu, whose getter returns true, so the default
        /// here is true.
        /// </summary>
        public bool ShowNavigationForCoursePlayer
        {
            get
            {
                return _showNavigationForCoursePlayer ?? ShowNavBarMenu;

            }
            set
            {
                _showNavigationForCoursePlayer = value;
            }
        }
        public bool ClearNotificationBubblesOnLaunch
        {
            get
            {
                return _clearNotificationBubblesOnLaunch;

            }
            set
            {
                _clearNotificationBubblesOnLaunch = value;
            }
        }
        public bool OpenUserProfileOnSocialLearningReactions
        {
            get
            {
                return _openUserProfileOnSocialLearningReactions;

            }
            set
            {
                _openUserProfileOnSocialLearningReactions = value;
            }
        }

        /// <summary>
        /// Returns the stored list itself, which starts empty.
        /// </summary>
        public List<KeyValuePair<ImageSource, KeyValuePair<string, string>>> kvp_LandingPageItems
        {
            get
            {
                return _kvp_LandingPageItems;

            }
            set
            {
                _kvp_LandingPageItems = value;
            }
        }
        public int LandingLogoHeight
        {
            get
            {
                return _LandingLogoHeight;

            }
            set
            {
                _LandingLogoHeight = value;
            }
        }

        public Thickness LandingLoginButtonMargin
        {
            get
            {
                return _LandingLoginButtonMargin;

            }
            set
            {
                _LandingLoginButtonMargin = value;
            }
        }
        public ImageSource PathwayBackgroundImage
        {
            get
            {
                return _PathwayBackgroundImage;

            }
            set
            {
                _PathwayBackgroundImage = value;
            }
        }
        public ImageSource PathwayIcon
        {
            get
            {
                return _PathwayIcon;

            }
            set
            {
                _PathwayIcon = value;
            }
        }
        public ImageSource PathwayMenuIcon
        {
            get
            {
                return _PathwayMenuIcon;

            }
            set
            {
                _PathwayMenuIcon = value;
            }
        }

        /// <summary>
        /// Accepts any string; nothing here checks it against the "IconText" default or any other
        /// mode.
        /// </summary>
        public string PathwayMenuDisplay
        {
            get
            {
                return _PathwayMenuDisplay;

            }
            set
            {
                _PathwayMenuDisplay = value;
            }
        }

        public Color PathwayBackgroundColor
        {
            get
            {
                return _PathwayBackgroundColor;

            }
            set
            {
                _PathwayBackgroundColor = value;
            }
        }
        public ImageSource PathwayFolderIconBackground
        {
            get
            {
                return _PathwayFolderIconBackground;

            }
            set
            {
                _PathwayFolderIconBackground = value;
            }
        }
        public ImageSource PathwayGroupTileIcon
        {
            get
            {
                return _PathwayGroupTileIcon;

            }
            set
            {
                _PathwayGroupTileIcon = value;
            }
        }
        public Color PathwayBackNavColour
        {
            get
            {
                return c_PathwayBackNavColour;

            }
            set
            {
                c_PathwayBackNavColour = value;
            }
        }

        public Color MainButtonBorderColor
        {
            get
            {
                return _mainButtonBorderColor;

            }
            set
            {
                _mainButtonBorderColor = value;
            }
        }

        public int MainButtonWidthSize
        {
            get
            {
                return _mainButtonWidthSize;

            }
            set
            {
                _mainButtonWidthSize = value;
            }
        }

        public int MainButtonBorderWidth
        {
            get
            {
                return _mainButtonBorderWidth;

            }
            set
            {
                _mainButtonBorderWidth = value;
            }
        }

        public int PathwayGroupTemplateHeight
        {
            get
            {
                return _PathwayGroupTemplateHeight;

            }
            set
            {
                _PathwayGroupTemplateHeight = value;
            }
        }

        public int PathwayFolderHeaderRow
        {
            get
            {
                return _PathwayFolderHeaderRow;

            }
            set
            {
                _PathwayFolderHeaderRow = value;
            }
        }

        public Color MainPathwayBGColor
        {
            get
            {
                return _mainPathwayBGColor;

            }
            set
            {
                _mainPathwayBGColor = value;
            }
        }

        public Color LogOutBackgroundColor
        {
            get
            {
                return _logOutBackgroundColor;

            }
            set
            {
                _logOutBackgroundColor = value;
            }
        }

        public Color UnassignedPathwayTextColor
        {
            get
            {
                return _unassignedPathwayTextColor;

            }
            set
            {
                _unassignedPathwayTextColor = value;
            }
        }

        /// <summary>
        /// Accepts any Type; nothing here checks that it is a page type.
        /// </summary>
        public Type LoginPageType
        {
            get
            {
                return _LoginPageType;

            }
            set
            {
                _LoginPageType = value;
            }
        }

        /// <summary>
        /// Off by default. The four course icon properties below return null until assigned.
        /// </summary>
        public bool BespokeCourseStatusIcons
        {
            get
            {
                return _BespokeCourseStatusIcons;

            }
            set
            {
                _BespokeCourseStatusIcons = value;
            }
        }
        public string CourseStartIcon
        {
            get
            {
                return _CourseStartIcon;

            }
            set
            {
                _CourseStartIcon = value;
            }
        }
        public string CourseFailedIcon
        {
            get
            {
                return _CourseFailedIcon;

            }
            set
            {
                _CourseFailedIcon = value;
            }
        }
        public string CourseResumeIcon
        {
            get
            {
                return _CourseResumeIcon;

            }
            set
            {
                _CourseResumeIcon = value;
            }
        }
        public string CourseCompleteIcon
        {
            get
            {
                return _CourseCompleteIcon;

            }
            set
            {
                _CourseCompleteIcon = value;
            }
        }

        public Color SiteFinderSearch
        {
            get
            {
                return _SiteFinderSearch;
            }
            set
            {
                _SiteFinderSearch = value;
            }
        }
        /// <summary>
        /// Independent of the multi id that GetBrandingJson reads from the login page.
        /// </summary>
        public int MultiId
        {
            get
            {
                return _MultiId;

            }
            set
            {
                _MultiId = value;
            }
        }

        public Color PathwayCarouselBG
        {
            get
            {
                return _PathwayCarouselBG;
            }
            set
            {
                _PathwayCarouselBG = value;
            }
        }

        public bool ShowCongratsPathway
        {
            get
            {
                return _ShowCongratsPathway;

            }
            set
            {
                _ShowCongratsPathway = value;
            }
        }

        public string LandingWebView
        {
            get
            {
                return s_LandingWebView;
            }
            set
            {
                s_LandingWebView = value;
            }
        }

        public ImageSource UnassignedPathwayBG
        {
            get
            {
                return _unassignedPathwayBG;
            }
            set
            {
                _unassignedPathwayBG = value;
            }
        }

        /// <summary>
        /// Returns the stored dictionary itself, which starts empty.
        /// </summary>
        public Dictionary<string, Type> dic_SettingsFile
        {
            get
            {
                return _dic_SettingsFile;
            }
            set
            {
                _dic_SettingsFile = value;
            }
        }

        public string CareerPathwayWelcome
        {
            get
            {
                return s_CareerPathwayWelcome;
            }
            set
            {
                s_CareerPathwayWelcome = value;
            }
        }

        public string CareerPathwaySubHeader
        {
            get
            {
                return s_CareerPathwaySubHeader;
            }
            set
            {
                s_CareerPathwaySubHeader = value;
            }
        }

        public ImageSource PathwayBackArrow
        {
            get
            {
                return imgs_PathwayBackArrow;
            }
            set
            {
                imgs_PathwayBackArrow = value;
            }
        }

        public bool PathwayGroupMenuTileShadow
        {
            get
            {
                return b_PathwayGroupMenuTileShadow;
            }
            set
            {
                b_PathwayGroupMenuTileShadow = value;
            }
        }

        public bool RegularGenericConfig
        {
            get
            {
                return _regularGenericConfig;
            }
            set
            {
                _regularGenericConfig = value;
            }
        }

        public Color MenuGridBG
        {
            get
            {
                return _menuGridBG ?? MenuButtonBackground;
            }
            set
            {
                _menuGridBG = value;
            }
        }

        public Color MenuTilesTitleColour
        {
            get
            {
                return _menuTilesTitleColour ?? LandingPageLoginTextColor;
            }
            set
            {
                _menuTilesTitleColour = value;
            }
        }

        public Color MenuTilesDescColour
        {
            get
            {
                return _menuTilesDescColour;
            }
            set
            {
                _menuTilesDescColour = value;
            }
        }
   
        public Color MenuFooterColour
        {
            get
            {
                return _menuFooterColour;
            }
            set
            {
                _menuFooterColour = value;
            }
        }

        public Color FooterUnselectedColour
        {
            get
            {
                return _footerUnselectedColour;
            }
            set
            {
                _footerUnselectedColour = value;
            }
        }

        public double FooterTextFontSize
        {
            get
            {
                return _footerTextFontSize;
            }
            set
            {
                _footerTextFontSize = value;
            }
        }

        /// <summary>
        /// Returns white until a colour is assigned; VideosTabBackground below behaves the same
        /// way.
        /// </summary>
        public Color VideosSelectedTabBackground
        {
            get
            {
                return _videosSelectedTabBackground ?? Color.White;
            }
            set
            {
                _videosSelectedTabBackground = value;
            }
        }

        public Color VideosTabBackground
        {
            get
            {
                return _videosTabBackground ?? Color.White;
            }
            set
            {
                _videosTabBackground = value;
            }
        }

        /// <summary>
        /// Returns Primary until a colour is assigned.
        /// </summary>
        public Color VideosPrimary
        {
            get
            {
                return _videosPrimary ?? Primary;
            }
            set
            {
                _videosPrimary = value;
            }
        }

        /// <summary>
        /// Returns Secondary until a colour is assigned.
        /// </summary>
        public Color VideosTabText
        {
            get
            {
                return _videosTabText ?? Secondary;
            }
            set
            {
                _videosTabText = value;
            }
        }

        /// <summary>
        /// Returns PageBackground until a colour is assigned.
        /// </summary>
        public Color VideosPageBackground
        {
            get
            {
                return _videosPageBackground ?? PageBackground;
            }
            set
            {
                _videosPageBackground = value;
            }
        }

        /// <summary>
        /// Returns SearchBackground until a colour is assigned; BookshelfSearchBackground follows
        /// the same rule.
        /// </summary>
        public Color VideosSearchBackground
        {
            get
            {
                return _videosSearchBackground ?? SearchBackground;
            }
            set
            {
                _videosSearchBackground = value;
            }
        }

        /// <summary>
        /// Returns PlaceholderTextColour until a colour is assigned.
        /// </summary>
        public Color VideosSearchPlaceholderTextColour
        {
            get
            {
                return _videosSearchPlaceholderTextColour ?? PlaceholderTextColour;
            }
            set
            {
                _videosSearchPlaceholderTextColour = value;
            }
        }

        /// <summary>
        /// Returns SearchBar until a colour is assigned.
        /// </summary>
        public Color VideosEntryBackground
        {
            get
            {
                return _videosEntryBackground ?? SearchBar;
            }
            set
            {
                _videosEntryBackground = value;
            }
        }

        /// <summary>
        /// Returns DarkText until a colour is assigned.
        /// </summary>
        public Color VideosSearchTextColour
        {
            get
            {
                return _videosSearchTextColour ?? DarkText;
            }
            set
            {
                _videosSearchTextColour = value;
            }
        }

        public bool LandingV2Header
        {
            get
            {
                return _landingV2Header;
            }
            set
            {
                _landingV2Header = value;
            }
        }

        /// <summary>
        /// Returns the header source assigned to it, or its initial value until then.
        /// </summary>
        public ImageSource LandingV2HeaderSource
        {
            get
            {
                return img_LandingV2HeaderSource;
            }
            set
            {
                img_LandingV2HeaderSource = value;
            }
        }

        public Color LandingV2HeaderColor
        {
            get
            {
                return _landingV2HeaderColor;
            }
            set
            {
                _landingV2HeaderColor = value;
            }
        }

        public bool VideoAdminUploader
        {
            get
            {
                return _videoAdminUploader;
            }
            set
            {
                _videoAdminUploader = value;
            }
        }

        /// <summary>
        /// Returns ButtonBackground until a colour is assigned.
        /// </summary>
        public Color StatsIndividualViewProfileBtn
        {
            get
            {
                return _statsIndividualViewProfileBtn ?? ButtonBackground;
            }
            set
            {
                _statsIndividualViewProfileBtn = value;
            }
        }

        public Color BookshelfSearchBackground
        {
            get
            {
                return _bookshelfSearchBackground ?? SearchBackground;
            }
            set
            {
                _bookshelfSearchBackground = value;
            }
        }

        /// <summary>
        /// Returns PlaceholderTextColour until a colour is assigned, like its videos counterpart.
        /// </summary>
        public Color BookshelfSearchPlaceholderTextColour
        {
            get
            {
                return _bookshelfSearchPlaceholderTextColour ?? PlaceholderTextColour;
            }
            set
            {
                _bookshelfSearchPlaceholderTextColour = value;
            }
        }

        /// <summary>
        /// Returns SearchBar until a colour is assigned.
        /// </summary>
        public Color BookshelfEntryBackground
        {
            get
            {
                return _bookshelfEntryBackground ?? SearchBar;
            }
            set
            {
                _bookshelfEntryBackground = value;
            }
        }

        /// <summary>
        /// Returns DarkText until a colour is assigned.
        /// </summary>
        public Color BookshelfSearchTextColour
        {
            get
            {
                return _bookshelfSearchTextColour ?? DarkText;
            }
            set
            {
                _bookshelfSearchTextColour = value;
            }
        }

        public ImageSource PathwayCompleteImage
        {
            get
            {
                return _pathwayCompleteImage;
            }
            set
            {
                _pathwayCompleteImage = value;
            }
        }

        public bool ShowUnTabbedCarousel
        {
            get
            {
                return _showUnTabbedCarousel;

            }
            set
            {
                _showUnTabbedCarousel = value;
            }
        }

        public Color UnTabbedCarouselBGColor
        {
            get
            {
                return _unTabbedCarouselBGColor;

            }
            set
            {
                _unTabbedCarouselBGColor = value;
            }
        }

        public Color UnTabbedCarouselTextColor
        {
            get
            {
                return _unTabbedCarouselTextColor;

            }
            set
            {
                _unTabbedCarouselTextColor = value;
            }
        }

        /// <summary>
        /// Returns NavBarBackground until a colour is assigned.
        /// </summary>
        public Color UnTabbedCarouselSelectedTextColor
        {
            get
            {
                return _unTabbedCarouselSelectedTextColor ?? NavBarBackground;

            }
            set
            {
                _unTabbedCarouselSelectedTextColor = value;
            }
        }

        /// <summary>
        /// Stores any int, including zero or negative values; the default is 7.
        /// </summary>
        public int EventTrainerPastDays
        {
            get
            {
                return eventTrainerPastDays;
            }
            set
            {
                eventTrainerPastDays = value;
            }
        }

        /// <summary>
        /// Stores any int, including zero or negative values; the default is 7.
        /// </summary>
        public int EventTrainerFutureDays
        {
            get
            {
                return eventTrainerFutureDays;
            }
            set
            {
                eventTrainerFutureDays = value;
            }
        }

        public string PointsPageFontFamily
        {
            get
            {
                return _pointsPageFontFamily;
            }
            set
            {
                _pointsPageFontFamily = value;
            }
        }

        public Color AlternativeColorTextDarkBG
        {
            get
            {
                return _alternativeColorTextDarkBG;
            }
            set
            {
                _alternativeColorTextDarkBG = value;
            }
        }

        public string RecipientMyStaffLabel
        {
            get
            {
                return _recipientMyStaffLabel;
            }
            set
            {
                _recipientMyStaffLabel = value;
            }
        }

        public string RecipientMyStaffDescription
        {
            get
            {
                return _recipientMyStaffDescription;
            }
            set
            {
                _recipientMyStaffDescription = value;
            }
        }

        public Color CoffeeChatLightText
        {
            get
            {
                return _coffeeChatLightText;
            }
            set
            {
                _coffeeChatLightText = value;
            }
        }

        public Color CoffeeChatDarkText
        {
            get
            {
                return _coffeeChatDarkText;
            }
            set
            {
                _coffeeChatDarkText = value;
            }

        }
        public Color CoffeeChatButtonColour
        {
            get
            {
                return _coffeeChatButtonColour;
            }
            set
            {
                _coffeeChatButtonColour = value;
            }

        }

        public bool LandingPageRegister
        {
            get
            {
                return _landingPageRegister;
            }
            set
            {
                _landingPageRegister = value;
            }
        }

        /// <summary>
        /// Null until a handler is assigned.
        /// </summary>
        public EventHandler RegisterClick
        {
            get
            {
                return _registerClick;
            }
            set
            {
                _registerClick = value;
            }
        }

        #region New Branding 20th November
        public bool BookshelfGridDesign
        {
            get
            {
                return _bookshelfGridDesign;
            }
            set
            {
                _bookshelfGridDesign = value;
            }
        }

        public bool ShowSplashSurveyImages
        {
            get
            {
                return _showSplashSurveyImages;
            }
            set
            {
                _showSplashSurveyImages = value;
            }
        }

        #endregion

        #region Tile Colours 17022020 Per unit

        /// <summary>
        /// Each menu tile SVG property returns its field. Several of those fields share one
        /// resource, as noted where they are declared.
        /// </summary>
        public SvgImageSource MenuTilesSvgCourses
        {
            get
            {
                return imgs_MenuTilesSvgCourses;

            }
            set
            {
                imgs_MenuTilesSvgCourses = value;
            }
        }
        public SvgImageSource MenuTilesSvgMessages
        {
            get
            {
                return imgs_MenuTilesSvgMessages;

            }
            set
            {
                imgs_MenuTilesSvgMessages = value;
            }
        }
        public SvgImageSource MenuTilesSvgStats
        {
            get
            {
                return imgs_MenuTilesSvgStats;

            }
            set
            {
                imgs_MenuTilesSvgStats = value;
            }
        }
    /// <summary>
    /// Starts with the same stats SVG as MenuTilesSvgStats.
    /// </summary>
    public SvgImageSource MenuTilesSvgSites
        {
            get
            {
                return imgs_MenuTilesSvgSites;

            }
            set
            {
                imgs_MenuTilesSvgSites = value;
            }
        }
        public SvgImageSource MenuTilesSvgBookshelf
        {
            get
            {
                return imgs_MenuTilesSvgBookshelf;

            }
            set
            {
                imgs_MenuTilesSvgBookshelf = value;
            }
        }
        public SvgImageSource MenuTilesSvgNews
        {
            get
            {
                return imgs_MenuTilesSvgNews;

            }
            set
            {
                imgs_MenuTilesSvgNews = value;
            }
        }
        public SvgImageSource MenuTilesSvgTraining
        {
            get
            {
                return imgs_MenuTilesSvgTraining;

            }
            set
            {
                imgs_MenuTilesSvgTraining = value;
            }
        }

        public SvgImageSource MenuTilesSvgVideos
        {
            get
            {
                return imgs_MenuTilesSvgVideos;

            }
            set
            {
                imgs_MenuTilesSvgVideos = value;
            }
        }
        public SvgImageSource MenuTilesSvgSocial
        {
            get
            {
                return imgs_MenuTilesSvgSocial;

            }
            set
            {
                imgs_MenuTilesSvgSocial = value;
            }
        }
        public SvgImageSource MenuTilesSvgCerts
        {
            get
            {
                return imgs_MenuTilesSvgCerts;

            }
            set
            {
                imgs_MenuTilesSvgCerts = value;
            }
        }
        public SvgImageSource MenuTilesSvgIncidents
        {
            get
            {
                return imgs_MenuTilesSvgIncidents;

            }
            set
            {
                imgs_MenuTilesSvgIncidents = value;
            }
        }
        public SvgImageSource MenuTilesSvgEvents
        {
            get
            {
                return imgs_MenuTilesSvgEvents;

            }
            set
            {
                imgs_MenuTilesSvgEvents = value;
            }
        }
        public SvgImageSource MenuTilesSvgCoffeeChats
        {
            get
            {
                return imgs_MenuTilesSvgCoffeeChats;

            }
            set
            {
                imgs_MenuTilesSvgCoffeeChats = value;
            }
        }

        public SvgImageSource MenuTilesSvgAppraisals
        {
            get
            {
                return imgs_MenuTilesSvgAppraisals;

            }
            set
            {
                imgs_MenuTilesSvgAppraisals = value;
            }
        }
        public SvgImageSource MenuTilesSvgAuthorisations
        {
            get
            {
                return imgs_MenuTilesSvgAuthorisations;

            }
            set
            {
                imgs_MenuTilesSvgAuthorisations = value;
            }
        }
        public SvgImageSource MenuTilesSvgSurvey
        {
            get
            {
                return imgs_MenuTilesSvgSurvey;

            }
            set
            {
                imgs_MenuTilesSvgSurvey = value;
            }
        }
        public SvgImageSource MenuTilesSvgQuiz
        {
            get
            {
                return imgs_MenuTilesSvgQuiz;

            }
            set
            {
                imgs_MenuTilesSvgQuiz = value;
            }
        }
        public SvgImageSource MenuTilesSvgVacancy
        {
            get
            {
                return imgs_MenuTilesSvgVacancy;

            }
            set
            {
                imgs_MenuTilesSvgVacancy = value;
            }
        }
        public SvgImageSource MenuTilesSvgApprenticeships
        {
            get
            {
                return imgs_MenuTilesSvgApprenticeships;

            }
            set
            {
                imgs_MenuTilesSvgApprenticeships = value;
            }
        }


        public SvgImageSource MenuTilesSvgUserProfile
        {
            get
            {
                return _MenuTilesSvgUserProfile;

            }
            set
            {
                _MenuTilesSvgUserProfile = value;
            }
        }
        public SvgImageSource MenuTilesSvgAccounts
        {
            get
            {
                return _MenuTilesSvgAccounts;

            }
            set
            {
                _MenuTilesSvgAccounts = value;
            }
        }
        /// <summary>
        /// MenuTilesSvgCareerPathway reads and writes _MenuTilesSvgPathway.
        /// </summary>
        public SvgImageSource MenuTilesSvgCareerPathway
        {
            get
            {
                return _MenuTilesSvgPathway;

            }
            set
            {
                _MenuTilesSvgPathway = value;
            }
        }
       /// <summary>
       /// Starts with the same events SVG as MenuTilesSvgEvents.
       /// </summary>
       public SvgImageSource MenuTilesSvgEventTrainer
        {
            get
            {
                return _MenuTilesSvgEventTrainer;

            }
            set
            {
                _MenuTilesSvgEventTrainer = value;
            }
        }
        public SvgImageSource MenuTilesSvgRota
        {
            get
            {
                return _MenuTilesSvgRota;

            }
            set
            {
                _MenuTilesSvgRota = value;
            }
        }

        public bool MenuSocialIconsDark
        {
            get
            {
                return _menuSocialIconsDark;
            }
            set
            {
                _menuSocialIconsDark = value;
            }
        }

        public Color BehindTileBackground
        {
            get
            {
                return _behindTileBackground;

            }
            set
            {
                _behindTileBackground = value;
            }
        }



        #endregion

        #region Styling 11th Feb 2020

        public bool BigTitleNoDesc
        {
            get
            {
                return _bigTitleNoDesc;
            }
            set
            {
                _bigTitleNoDesc = value;
            }
        }

        public bool IsUpper
        {
            get
            {
                return _isUpper;
            }
            set
            {
                _isUpper = value;
            }
        }

        /// <summary>
        /// Returns the stored dictionary itself, which starts empty.
        /// </summary>
        public Dictionary<string, string> StatsTitles
        {
            get
            {
                return _statsTitles;

            }
            set
            {
                _statsTitles = value;
            }
        }

        public bool IndFillIOS
        {
            get
            {
                return _indFillIOS;

            }
            set
            {
                _indFillIOS = value;
            }
        }

    #endregion


    #region Nooch Feb 2020 Complete Site Style and Rework

    /// <summary>
    /// Nullable field with a starting colour. LandingPageLoginTextColor is named as its fallback.
    /// </summary>
    public Color MenuTitlesSecondaryColor
        {
            get
            {
                return _Menu_TitlesSecondaryColor ?? LandingPageLoginTextColor;
            }
            set
            {
                _Menu_TitlesSecondaryColor = value;
            }
        }

        public Color SidebarTextColor
        {
            get
            {
                return _SidebarTextColor;
            }
            set
            {
                _SidebarTextColor = value;
            }
        }

        public Color SidebarBehindText
        {
            get
            {
                return _SidebarBehindText;
            }
            set
            {
                _SidebarBehindText = value;
            }
        }

        /// <summary>
        /// MenuNewsTitle reads _Menu_NewsTitle, not the public _MenuNewsTitle.
        /// </summary>
        public string MenuNewsTitle
        {
            get
            {
                return _Menu_NewsTitle;
            }
            set
            {
                _Menu_NewsTitle = value;
            }
        }

        public string LandingResourcesTitle
        {
            get
            {
                return _LandingResourcesTitle;
            }
            set
            {
                _LandingResourcesTitle = value;
            }
        }

        /// <summary>
        /// Starts as an empty string.
        /// </summary>
        public string CertsTitle
        {
            get
            {
                return _CertsTitle;
            }
            set
            {
                _CertsTitle = value;
            }
        }

        public bool ShowNewsletterSignUp
        {
            get
            {
                return _ShowNewsletterSignUp;
            }
            set
            {
                _ShowNewsletterSignUp = value;
            }
        }

        #endregion


        #region Big CHanges

        public ImageSource ProfileBackgroundImageSource
        {
            get
            {
                return _profileBackgroundImageSource;
            }
            set
            {
                _profileBackgroundImageSource = value;
            }
        }

        public bool ShowLengthService
        {
            get
            {
                return _showLengthService;
            }
            set
            {
                _showLengthService = value;
            }
        }

        public ImageSource PageBackgroundImageSource
        {
            get
            {
                return _pageBackgroundImageSource;
            }
            set
            {
                _pageBackgroundImageSource = value;
            }
        }

        public bool ShowConnectionPopUp
        {
            get
            {
                return _ShowConnectionPopUp;
            }
            set
            {
                _ShowConnectionPopUp = value;
            }
        }

        #endregion

        #region New Generic Layout w Front end carousel

        /// <summary>
        /// Spelled pageHeadersColor with a lower-case first letter; returns
        /// LandingPageLoginTextColor until a colour is assigned.
        /// </summary>
        public Color pageHeadersColor
        {
            get
            {
                return _PageHeadersColor ?? LandingPageLoginTextColor;
            }
            set
            {
                _PageHeadersColor = value;
            }
        }
        /// <summary>
        /// Returns Primary until a colour is assigned.
        /// </summary>
        public Color AltPrimary
        {
            get
            {
                return _AltPrimary ?? Primary;
            }
            set
            {
                _AltPrimary = value;
            }
        }

        /// <summary>
        /// A two-step fallback: _Campus_AltPrimary, then AltPrimary, which itself returns
        /// _AltPrimary or Primary. Example: with neither set the result is Primary; setting only
        /// AltPrimary makes both properties return that colour.
        /// </summary>
        public Color CampusAltPrimary
        {
            get
            {
                return _Campus_AltPrimary ?? AltPrimary;
            }
            set
            {
                _Campus_AltPrimary = value;
            }
        }

        /// <summary>
        /// Returns Secondary until a colour is assigned.
        /// </summary>
        public Color CampusAltSecondary
        {
            get
            {
                return _Campus_AltSecondary ?? Secondary;
            }
            set
            {
                _Campus_AltSecondary = value;
            }
        }

        /// <summary>
        /// Returns white until a colour is assigned.
        /// </summary>
        public Color CampusHeaderBackground
        {
            get
            {
                return _Campus_HeaderBackground ?? Color.White;
            }
            set
            {
                _Campus_HeaderBackground = value;
            }
        }

        /// <summary>
        /// Returns LargeTextSize until a size is assigned.
        /// </summary>
        public double CampusChannelsFontSize
        {
            get
            {
                return _Campus_ChannelsFontSize ?? LargeTextSize;
            }
            set
            {
                _Campus_ChannelsFontSize = value;
            }
        }

        /// <summary>
        /// Returns TextFamilyBold until a font is assigned; CampusTileFont has the same fallback.
        /// </summary>
        public string CampusChannelFont
        {
            get
            {
                return _Campus_ChannelFont ?? TextFamilyBold;
            }
            set
            {
                _Campus_ChannelFont = value;
            }
        }

        public string CampusTileFont
        {
            get
            {
                return _CampusTileFont ?? TextFamilyBold;
            }
            set
            {
                _CampusTileFont = value;
            }
        }

        public TextAlignment CampusTileTextAlignment
        {
            get
            {
                return _CampusTileTextAlignment;
            }
            set
            {
                _CampusTileTextAlignment = value;
            }
        }

        public double CampusTileFontSize
        {
            get
            {
                return _CampusTileFontSize;
            }
            set
            {
                _CampusTileFontSize = value;
            }
        }

        public bool CampusTileTextAllCaps
        {
            get
            {
                return _CampusTileTextAllCaps;
            }
            set
            {
                _CampusTileTextAllCaps = value;
            }
        }

        /// <summary>
        /// ShowCampusTileGradient reads _Show_CampusTileGradient, not the nullable public
        /// _ShowCampusTileGradient.
        /// </summary>
        public bool ShowCampusTileGradient
        {
            get
            {
                return _Show_CampusTileGradient;
            }
            set
            {
                _Show_CampusTileGradient = value;
            }
        }

        public bool TileIconFullEnd
        {
            get
            {
                return _TileIconFullEnd;
            }
            set
            {
                _TileIconFullEnd = value;
            }
        }

        /// <summary>
        /// Reads _No_EventsLabelText and returns null until assigned.
        /// </summary>
        public string NoEventsLabelText
        {
            get
            {
                return _No_EventsLabelText;
            }
            set
            {
                _No_EventsLabelText = value;
            }
        }


        /// <summary>
        /// Reads and writes _MenuBGTransprent.
        /// </summary>
        public bool MenuBGTransparent { get { return _MenuBGTransprent; } set { _MenuBGTransprent = value; } }

        #endregion
    }
}
