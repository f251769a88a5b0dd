/*
 * Builds the page shown before sign-in and loads its content in the background. The page has a
 * scrolling body (banner, login and register buttons, industry news, resources, newsletter signup
 * and course search) and a three-item footer that swaps the scroll view's content between the home
 * body, a features list and an embedded account sign-in web view. The constructor builds the
 * footer and, when the shell has no cached news, a full-page loading cover. It then draws the home
 * body and starts SetUpSession, which authenticates, fetches news, then calls
 * GetMultiUserCompleted to fetch login-button settings and resources. The news and resources draw
 * methods remove a spinner at a fixed child index from grids that DrawHomeContainerPage creates.
 * Card taps find their item by the Url kept in the card's ClassId and open it through a lazily
 * built placeholder DataManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravatec.Core.Models.Api.Campus.Branding;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.AppLanding.Models.Experience;
using Bravatec.Xamarin.Forms.Classes.Interfaces;
using Bravatec.Xamarin.Shell.Classes;
using FFImageLoading.Forms;
using Newtonsoft.Json;
using Plugin.DeviceInfo;
using Xamarin.Forms;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using FFImageLoading.Svg.Forms;
using Bravatec.Core.Enums.Campus;
using Image = Xamarin.Forms.Image;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// Keeps its UI parts in fields so the draw methods, timers and tap handlers can reach them
    /// after construction. Several of these fields (g_Body, btn_Login, btn_Register, industryNews,
    /// industryResources) are replaced each time DrawHomeContainerPage runs. Handlers that read
    /// them therefore act on the latest drawing, not on the one that existed when they were
    /// attached.
    /// </summary>
    public class Landing : ContentPage
    {
        #region Class Variables

        /// <summary>
        /// One data-access object shared by the Authenticate call in SetUpSession and by every
        /// placeholder DataManager built from a tap or button on this page.
        /// </summary>
        private DataAccess _dataAccess = new DataAccess();
        /// <summary>
        /// Read fresh on every access from the menu's static DataManager and cast. It is null when
        /// that static is null, and the explicit cast throws if the static holds another type.
        /// </summary>
        private DataManager DataManagerShell => (DataManager) Bravatec.Xamarin.Forms.Menu.Menu.DataManager;
        /// <summary>
        /// Snapshot of DataManagerShell taken once in the constructor. The cached news and
        /// resources checks use this copy, while GetMultiUserCompleted and TimeCreated read
        /// DataManagerShell again when they run.
        /// </summary>
        private DataManager dm_Shell;

        public bool ShownNoInternetMessage;

        /// <summary>
        /// Current news list. SetUpSession replaces it wholesale, or DrawHomeContainerPage fills it
        /// with a copy of the shell cache. Tap_NewsItem_Tapped searches it by Url, and
        /// OnAppLinkRequestReceived copies it into the signed-in DataManager.
        /// </summary>
        internal List<RSSNewsFeed> l_IndustryNews = new List<RSSNewsFeed>();
        /// <summary>
        /// Current resources list, filled from the deserialised Settings.json or from the shell
        /// cache. Tap_ResourceItem_Tapped searches it by Url.
        /// </summary>
        internal List<ResourcesJson> l_IndustryResources = new List<ResourcesJson>();

        /// <summary>
        /// Reset to 0 atomically at each exit path of OpenBookshelfItem.
        /// </summary>
        private int _isNavigating;

        /// <summary>
        /// Shared by every news card and the hidden View All frame. The handler receives the tapped
        /// Frame as sender and reads its ClassId.
        /// </summary>
        private TapGestureRecognizer tap_NewsItem = new TapGestureRecognizer();
        /// <summary>
        /// Shared by every resource card. Each card's ClassId holds the resource Url used for the
        /// lookup.
        /// </summary>
        private TapGestureRecognizer tap_ResourceItem = new TapGestureRecognizer();
        /// <summary>
        /// Login-button settings from the LoginButtons endpoint. The list starts empty, so until
        /// the settings arrive the login button shows and the register button hides. A Value of "1"
        /// or "2" shows the register button, and any Value other than "2" shows the login button. A
        /// Value longer than one character opens the courses row and supplies the course id. For
        /// example, [{Value:"2"}] shows only the register button.
        /// </summary>
        private List<Generic_Configuration> l_RegisterOption = new List<Generic_Configuration>();

        /// <summary>
        /// Replaced on each DrawHomeContainerPage. GetMultiUserCompleted changes row 3 of whichever
        /// body is current when its posted action runs.
        /// </summary>
        private Grid g_Body = new Grid();

        /// <summary>
        /// Branding, text and layout settings taken from the Login page. Every draw method reads
        /// them.
        /// </summary>
        private Options o_options;
        /// <summary>
        /// Resolved once in the constructor and possibly null. Each connectivity check on this page
        /// treats a null manager as having no connection.
        /// </summary>
        private Bravatec.Xamarin.Forms.ISettingsManager settingsManager;

        /// <summary>
        /// Both buttons are recreated inline on every home drawing. GetMultiUserCompleted later
        /// sets IsVisible on whichever instances are current.
        /// </summary>
        private Button btn_Login;
        private Button btn_Register;

        /// <summary>
        /// The single scroll view in row 0 of g_Container. Its Content is swapped between the home
        /// body, the features grid and the login web view.
        /// </summary>
        private ScrollView sv_Container;

        /// <summary>
        /// Section grids rebuilt on each home drawing. industryNews and industryResources each hold
        /// a title, a View All frame and, at child index 2, a spinner until their list is drawn.
        /// </summary>
        private Grid industryNews;
        private Grid availableCourses;
        private Grid industryResources;
        private Grid newsletter;
        private Grid findCourse;

        private MultiUserExtended mu_Placeholder;

        /// <summary>
        /// Client built with null arguments and used for the news, newsletter and LoginButtons
        /// calls. GetResourcesJson builds its own client.
        /// </summary>
        private Bravatec.Xamarin.Shell.Classes.Api api = new Bravatec.Xamarin.Shell.Classes.Api(null, null);

        /// <summary>
        /// Files reported by IntentHandler once a document download has completed or failed.
        /// </summary>
        private readonly System.Collections.Generic.List<PCLStorage.IFile> _filesToRemoveOnAppearing = new System.Collections.Generic.List<PCLStorage.IFile>();
        #endregion

        /// <summary>
        /// Builds the whole page synchronously from the login page's options, then starts the
        /// asynchronous loading. l_login must be non-null because its options are read straight
        /// away. It is also kept for the token login in NavigateToAccounts.
        /// </summary>
        public Landing(Login l_login)
        {
            // Captured once. Later changes to the menu's DataManager are not seen by the
            // cached-news checks in the constructor and DrawHomeContainerPage.
            dm_Shell = DataManagerShell;
            Options options = l_login.o_Options;

            login = l_login;

            this.o_options = options;
            // The navigation bar stays hidden while the loading cover is up.
            // PlaceholderImageAnimatesAndShowHeaderFooter turns it back on for iOS only.
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);

            settingsManager = DependencyService.Get<ISettingsManager>();

            BackgroundColor = o_options.AppLandingPageBackgroundColor;
            Title = "Home";

            // SetUpSession is async void and returns at its first await, so construction carries
            // on. Its continuation draws into industryNews, which DrawHomeContainerPage creates
            // further down this constructor.
            SetUpSession();

            // Row 0 holds the background image and the scroll view. The footer becomes row 1
            // below, and NavigateToAccounts resizes RowDefinitions[1] to hide or restore it.
            g_Container = new Grid {Padding = 0, RowSpacing = 0, Margin = 0};

            g_Container.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });

            if (o_options.LandingBackgroundImageSource != null)
            {
                // Added before the scroll view, so it sits behind it in the same cell.
                g_Container.Children.Add(new Image() { Source = o_options.LandingBackgroundImageSource, Aspect = Aspect.AspectFill }, 0, 0);
            }

            sv_Container = new ScrollView { Padding = 0 };
            g_Container.Children.Add(sv_Container);

            this.Content = g_Container;

            // Create footer

            fr_FooterGrid = new Frame
            {
                Margin = new Thickness(0, 1, 0, 0),
                Padding = 0,
                BackgroundColor = o_options.MenuFooterColour

            };

            // Three equal star columns, one per footer item. The left and right margins of 40 keep
            // the items away from the screen edges.
            footerGrid = new Grid
            {
                RowSpacing = 0,
                Padding = 0,
                Margin = new Thickness(40, 0, 40, 0),
                ColumnSpacing = 0,
                HeightRequest = 80,
                BackgroundColor = o_options.MenuFooterColour
            };

            footerGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            footerGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            footerGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

            // Each string is the label text, the item's ClassId and the switch key at once. List
            // order sets the column: Features 0, Home 1, Sign In 2.
            List<string> l_Options = new List<string>() { "Features", "Home", "Sign In" };

            // One recognizer is shared by all three items, so the handler tells them apart only by
            // the sender grid's ClassId.
            var ftrTapRecognizer = new TapGestureRecognizer();

            for (int i = 0; i < 3; i++)
            {
                //footer item
                var l_Grid = new Grid()
                {
                    ClassId = l_Options[i],
                    BackgroundColor = o_options.MenuFooterColour,
                    Margin = new Thickness(0, 5),
                    VerticalOptions = Device.RuntimePlatform == "iOS" ? LayoutOptions.Start : LayoutOptions.Center,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(30,GridUnitType.Absolute) },
                        new RowDefinition { Height = new GridLength(1,GridUnitType.Star) }
                    }
                };

                var l_Img = new SvgCachedImage()
                {
                    VerticalOptions = LayoutOptions.Fill
                };

                // Starts in the unselected colour. The Home case below recolours it, so Home
                // appears selected when the page first shows.
                var l_Label = new FontLabel
                {
                    Text = l_Options[i],
                    FontFamily = o_options.TextFamilyLight,
                    TextColor = options.FooterUnselectedColour,
                    FontSize = options.FooterTextFontSize,
                    HorizontalOptions = LayoutOptions.Center
                };


                // Only Home gets its selected icon here. Later highlighting changes go through
                // ToggleHighlightedFooters.
                switch (l_Options[i])
                {
                    case "Home":
                        l_Img.Source = o_options.SvgFooterHomeSelectedUrl;
                        l_Label.TextColor = options.PrimaryAppColour;
                        break;
                    case "Features":
                        l_Img.Source = o_options.SvgFooterFeaturesUrl;
                        break;
                    case "Sign In":
                        l_Img.Source = o_options.SvgFooterSignInUrl;
                        break;
                }

                // The icon fills the 30-high row 0 and the label goes in the star row 1 under it.
                l_Grid.Children.Add(l_Img, 0, 0);
                l_Grid.Children.Add(l_Label, 0, 1);

                footerGrid.Children.Add(l_Grid, i, 0);

                l_Grid.GestureRecognizers.Add(ftrTapRecognizer);
            }

            // Captured by the lambda below, so it is shared by all three footer items. Taps are
            // ignored for 250 ms after one is handled.
            bool b_StopSpam = false;

            ftrTapRecognizer.Tapped += (sender, e) =>
            {
                if (b_StopSpam == false)
                {
                    b_StopSpam = true;

                    Grid l_Grid = (Grid)sender;

                    // Change footer accordingly
                    ToggleHighlightedFooters (l_Grid.ClassId);
                    // ClassId carries the footer label text. Both the switch below and
                    // ToggleHighlightedFooters match against those exact strings, so renaming a
                    // label means updating every match.
                    Title = l_Grid.ClassId;

                    // Home and Features redraw the scroll view content. Sign In either starts a
                    // token login or swaps in the account web view.
                    switch (l_Grid.ClassId)
                    {
                        case "Home":
                            DrawHomeContainerPage(o_options);
                            break;
                        case "Features":
                            DrawFeatures(o_options);
                            break;
                        case "Sign In":
                            NavigateToAccounts();
                            break;
                    }

                    
                    // Returning false makes the timer fire once, so the flag clears after a single
                    // 250 ms tick.
                    Device.StartTimer(TimeSpan.FromMilliseconds(250), () =>
                    {
                        b_StopSpam = false;
                        return false;
                    });
                    
                }

            };

            fr_FooterGrid.Content = footerGrid;

            // The 70-high footer row becomes row 1. NavigateToAccounts sets this row to 0 on
            // Android's security update page and back to 70 at the login page.
            g_Container.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(70,GridUnitType.Absolute) });
            g_Container.Children.Add(fr_FooterGrid, 0, 1);

            // Hide the image when we have industry news returned to us

            if (dm_Shell == null || dm_Shell?.l_CachedIndustryNews.Count == 0)
            {
                // l_IndustryNews is normally still empty here because the news request started by
                // SetUpSession has not returned yet. In that case the cover is built whenever the
                // shell has no cached news.
                if (l_IndustryNews.Count == 0)
                {
                    // then we have no news to show! So show the logo loading screen
                    g_ScreenImage = new Grid
                    {
                        BackgroundColor = Color.Transparent,
                        RowSpacing = 0,
                        Margin = 0,
                        Padding = 0,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                    };

                    // The top half holds the logo, anchored low with a small upward margin. The
                    // bottom half holds the spinner and the Loading text. The two halves slide off
                    // in opposite directions.
                    g_ScreenImageTop = new Grid
                    {
                        BackgroundColor = options.LoginPageBackground,
                        RowSpacing = 0,
                        Margin = 0,
                        Padding = 0,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                    };

                    g_ScreenImageTop.Children.Add(new CachedImage
                    {
                        Aspect = Aspect.AspectFit,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.EndAndExpand,
                        Source = options.LoginLogoImageSource,
                        Margin = new Thickness(0, -15, 0, 0)

                    });
                    // The top half goes in row 0 of the cover and the bottom half in row 1.
                    g_ScreenImage.Children.Add(g_ScreenImageTop);

                    g_ScreenImageBottom = new Grid
                    {
                        BackgroundColor = options.LoginPageBackground,
                        RowSpacing = 0,
                        Margin = 0,
                        Padding = 0,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                    };

                    // The spinner runs from the start and is never stopped. It disappears when the
                    // whole cover is hidden.
                    g_ScreenImageBottom.Children.Add(new ActivityIndicator
                    {
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Start,
                        Margin = new Thickness(0, 0),
                        IsRunning = true,
                        IsVisible = true,
                        Color = o_options.ActivityIndicatorColor
                    });

                    g_ScreenImageBottom.Children.Add(new FontLabel
                    {
                        Text = "Loading...",
                        HorizontalTextAlignment = TextAlignment.Center,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        TextColor = o_options.LoginPageBackgroundText,
                        FontFamily = o_options.TextFamily,
                        FontSize = o_options.PrimaryTextSize,
                        Margin = new Thickness(0, 50)
                    });

                    g_ScreenImage.Children.Add(g_ScreenImageBottom, 0, 1);

                    // Spans every row defined so far (body and footer) so the loading cover hides
                    // the whole page until PlaceholderImageAnimatesAndShowHeaderFooter slides it
                    // away.
                    g_Container.Children.Add(g_ScreenImage, 0, 1, 0, g_Container.RowDefinitions.Count);
                }
            }

            // Handlers are attached once here. Every news and resource card drawn later adds one
            // of these two shared recognizers.
            tap_NewsItem.Tapped += Tap_NewsItem_Tapped;
            tap_ResourceItem.Tapped += Tap_ResourceItem_Tapped;

            // First drawing of the home body. It must come before any news or resources drawing,
            // because those remove child 2 from the section grids built here.
            DrawHomeContainerPage(o_options);

            // 10 seconds should be plenty of time for us to check if theres any news to show
            // if not after this time, then show the homepage as is
            // showing the news after the fact just looks ridiculous in design
            
            Device.StartTimer(TimeSpan.FromSeconds(10), () =>
            {
                // Does nothing when the cover was never built or is already hidden. So the timer
                // only matters when the news call is still pending after 10 seconds.
                PlaceholderImageAnimatesAndShowHeaderFooter();
                return false;
            });
        }

        /// <summary>
        /// Root layout: row 0 holds the content and row 1 the footer. NavigateToAccounts sets the
        /// page Content back to this grid after the Android security update view.
        /// </summary>
        Grid g_Container;
        Frame fr_FooterGrid;
        Grid footerGrid;
            
        /// <summary>
        /// Marks the footer item whose ClassId matches Type, ignoring case, as selected:
        /// primary-colour label and selected icon. Every other item gets the unselected colour and
        /// plain icon. For example, Type "Home" highlights Home and resets Features and Sign In. A
        /// Type matching no item leaves all three unselected. Of the cases below, only home, sign
        /// in and features match the items this page creates.
        /// </summary>
        private void ToggleHighlightedFooters(string Type)
        {
            foreach (Grid grd in footerGrid.Children.Where(w => w is Grid).ToList())
            {
                // Each item grid holds one SvgCachedImage and one label, as built in the
                // constructor. These lookups rely on that shape.
                var img = (SvgCachedImage)grd.Children.FirstOrDefault(f => f is SvgCachedImage);

                var lbl = (Label)grd.Children.FirstOrDefault(f => f is Label);

                // Comparison ignores case, so "Sign In" from the button handler matches the "sign
                // in" case below.
                if (grd.ClassId.ToLower() == Type.ToLower())
                {
                    lbl.TextColor = o_options.PrimaryAppColour;

                    switch (grd.ClassId.ToLower())
                    {
                        case "stats":
                            img.Source = o_options.SvgFooterStatsSelectedUrl; break;
                        case "profile":
                            img.Source = o_options.SvgFooterProfileSelectedUrl; break;
                        case "bookshelf":
                            img.Source = o_options.SvgFooterBookshelfSelectedUrl; break;
                        case "courses":
                            img.Source = o_options.SvgFooterCoursesSelectedUrl; break;
                        case "home":
                            img.Source = o_options.SvgFooterHomeSelectedUrl; break;
                        case "sign in":
                            img.Source = o_options.SvgFooterSignInSelectedUrl; break;
                        case "features":
                            img.Source = o_options.SvgFooterFeatureSelectedsUrl; break;
                    }
                }
                else
                {
                    lbl.TextColor = o_options.FooterUnselectedColour;

                    switch (grd.ClassId.ToLower())
                    {
                        case "stats":
                            img.Source = o_options.SvgFooterStatsUrl; break;
                        case "profile":
                            img.Source = o_options.SvgFooterProfileUrl; break;
                        case "bookshelf":
                            img.Source = o_options.SvgFooterBookshelfUrl; break;
                        case "courses":
                            img.Source = o_options.SvgFooterCoursesUrl; break;
                        case "home":
                            img.Source = o_options.SvgFooterHomeUrl; break;
                        case "sign in":
                            img.Source = o_options.SvgFooterSignInUrl; break;
                        case "features":
                            img.Source = o_options.SvgFooterFeaturesUrl; break;
                    }
                }
            }
        }

        double d_ScreenWidth;
        bool SmallScreen;

        /// <summary>
        /// Replaces the scroll view content with one card per entry in kvp_Features, each showing a
        /// name, a description and an image. The description font shrinks with text length and
        /// screen width. For example, PrimaryTextSize 14 with a 160-character description on a
        /// screen 340 wide gives 14 - 1 - 1 - 1 = 11.
        /// </summary>
        private void DrawFeatures(Options options)
        {
            // Width is sampled at draw time. SmallScreen becomes true when it is under 325.
            d_ScreenWidth = Application.Current.MainPage.Width;

            SmallScreen = d_ScreenWidth < 325;

            int fontSize = 18;

            // Outer grid, with a 15-unit gap between cards.
            var grd = new Grid
            {
                Margin = 20,
                RowSpacing = 15,
                Padding = 0
            };

            // One 110-high row per feature, matching each card's HeightRequest.
            for(int j = 0; j < options.kvp_Features.Count; j++)
            {
                grd.RowDefinitions.Add(new RowDefinition
                {
                    Height = 110,
                });
            }

            // r is the card's row in grd. It counts from 0 in kvp_Features order.
            var r = 0;
            foreach (var feature in options.kvp_Features)
            {
                // Two columns: text in the star column and an 80-wide image column. Two rows: a
                // 30-high name row and the rest for the description. The grey background marks the
                // card.
                var l_Grid = new Grid
                {
                    Padding = 0,
                    Margin = 0,
                    RowSpacing = 0,
                    HeightRequest = 110,
                    BackgroundColor = Color.FromHex("E4E4E4"),
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(30, GridUnitType.Absolute) },
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                    },

                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(80, GridUnitType.Absolute) }
                    }
                };

                //Add name of feature not matter what


                l_Grid.Children.Add(new FontLabel
                {
                    Text = feature.Name,
                    FontSize = fontSize,
                    FontFamily = options.TextFamilyBold,
                    TextColor = options.LandingPageLoginTextColor,
                    Margin = new Thickness(5, 2, 0, 2)
                }, 0, 0); 


                //Add the appropriate description for the screen width

                var descFont = options.PrimaryTextSize;

                // Descriptions over 130 characters get one point smaller and over 150 get two,
                // with one more point off on screens narrower than 350.
                if (feature.Description.Length > 130)
                {
                    descFont -= 1;
                }

                if (feature.Description.Length > 150)
                {
                    descFont -= 1;
                }

                // If reading the main page width throws, the narrow-screen reduction is skipped
                // and drawing carries on.
                try
                {
                    if (Application.Current.MainPage.Width < 350)
                    {
                        descFont -= 1;
                    }
                }
                catch { }

                l_Grid.Children.Add(new FontLabel
                {
                    Text = feature.Description,
                    TextColor = Color.Gray,
                    FontSize = descFont,
                    FontFamily = options.TextFamily,
                    Margin = new Thickness(5, 5),
                    HorizontalTextAlignment = TextAlignment.Start
                }, 0, 1);

            
                // The image spans column 1 and both rows (column 1 up to 2, row 0 up to 2),
                // sitting bottom-right in a 100 by 100 box.
                l_Grid.Children.Add(

                    new Image
                    {
                        Source = feature.img_Source,
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                        VerticalOptions = LayoutOptions.EndAndExpand,
                        Margin = new Thickness(0, 0, 5, 0),
                        Aspect = Aspect.AspectFit,
                        HeightRequest = 100,
                        WidthRequest = 100
                    }, 1, 2, 0, 2);

                grd.Children.Add(l_Grid,0,r);
                r++;


            }



            // Replaces whatever the scroll view held, whether the home body or the login web view.
            sv_Container.Content = grd;
        }

        /// <summary>
        /// Rebuilds g_Body from scratch and sets it as the scroll view content. Rows: 0 banner and
        /// logo, 1 login and register stack, 2 news, 3 available courses (zero high unless
        /// enabled), 4 resources, 5 and 6 the newsletter when enabled, 7 and 8 find a course.
        /// Button handlers are attached to the new controls each time. Any news or resources
        /// already held are drawn at the end.
        /// </summary>
        private void DrawHomeContainerPage(Options options)
        {
            g_Body = new Grid
            {
                Padding = 0,
                RowSpacing = 0,
                Margin = 0
            };

            // Row 0's height equals LandingLogoHeight, matching the HeightRequest of the banner
            // and logo placed in it.
            g_Body.RowDefinitions.Add(new RowDefinition { Height = options.LandingLogoHeight });
            g_Body.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_Body.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            // Row 3 starts at zero height and holds the available courses block. It opens only
            // when some LoginButtons value is longer than one character. The same rule is applied
            // again in GetMultiUserCompleted once the options arrive.
            g_Body.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0, GridUnitType.Absolute) });

            // l_RegisterOption can be null here, because GetMultiUserCompleted stores the
            // LoginButtons result whether or not the call succeeded.
            if (l_RegisterOption != null)
            {
                if (l_RegisterOption.Any(a => a.Value.Length > 1))
                {
                    // Same condition as in GetMultiUserCompleted. Keep the two in step or the
                    // courses row will show differently depending on which runs last.
                    g_Body.RowDefinitions[3].Height = new GridLength(1, GridUnitType.Auto);
                }
            }

            // Row 4 holds the industry resources section.
            g_Body.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            // Rows 5 and 6 hold the newsletter title and form, added only when
            // ShowNewsletterSignUp is set. Otherwise they stay Auto with no children and take no
            // space.
            g_Body.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_Body.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            // Row 7 holds the find-a-course title.
            g_Body.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            // Row 8 holds the find-a-course form.
            g_Body.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            // The BoxView, banner and logo are all added without a position, so they stack in row
            // 0: background colour first, then the banner filling the row, then the logo centred
            // on top.
            g_Body.Children.Add(new BoxView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = options.AppLandingPageBackgroundColor
            });

            g_Body.Children.Add(new CachedImage
            {
                Source = options.LandingHeaderBanner,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = options.LandingLogoHeight,
                Aspect = Aspect.Fill,
                Margin = new Thickness(0)
            });

            g_Body.Children.Add(new SvgCachedImage
            {
                Source = options.LandingHeaderLogo,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = options.LandingLogoHeight,
                Aspect = Aspect.AspectFit,
                Margin = options.LandingLogoMargin


            });

            // Holds the prompt text plus the login and register buttons. The buttons are assigned
            // to fields inline so that GetMultiUserCompleted can later change their visibility.
            var l_Body = new StackLayout
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(10, 15),
                Spacing = 8,
                Children =
                {
                    new FontLabel
                    {
                        Text = options.LandingPageLoginText,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        TextColor = options.LandingPageLoginTextColor,
                        FontFamily = options.TextFamily,
                        BackgroundColor = Color.Transparent,
                        FontAttributes = FontAttributes.Bold,
                        Margin = new Thickness(10),
                        FontSize = options.SecondaryTextSize
                    },
                    (btn_Login = new Button
                    {
                        BackgroundColor = options.ButtonBackground,
                        HeightRequest = 45,
                        BorderColor = options.ButtonBackground,
                        FontFamily = options.TextFamily,
                        BorderWidth = 0,
                        CornerRadius = 5,
                        Text = options.LandingPageRegister ? "Register" : "Sign In",
                        TextColor = options.ButtonText,
                        Margin = new Thickness(10, 0),
                        IsVisible = l_RegisterOption == null || l_RegisterOption.Count == 0 || (l_RegisterOption != null && l_RegisterOption.Any(a => a.Value != "2")),
                        AutomationId = "land_" + (options.LandingPageRegister ? "Register" : "SignIn") + "Btn",
                        FontSize = options.PrimaryTextSize
                    }),
                    (btn_Register = new Button
                    {
                        BackgroundColor = options.ButtonBackground,
                        HeightRequest = 45,
                        BorderColor = options.ButtonBackground,
                        FontFamily = options.TextFamily,
                        BorderWidth = 0,
                        CornerRadius = 5,
                        Text = "Register as a new user",
                        TextColor = options.ButtonText,
                        Margin = new Thickness(10, 0, 10, 0),
                        IsVisible = l_RegisterOption != null && l_RegisterOption.Any(a => a.Value == "1" || a.Value == "2"),
                        FontSize = options.PrimaryTextSize
                    })
                }
            };


            
            // Once built, placeholderData is reused by every later tap on this page. It keeps
            // whatever _session and mu_Placeholder held when the first tap created it.
            btn_Register.Clicked += (sender, e) =>
            {
                if (placeholderData == null)
                {
                    placeholderData = new DataManager(_session, o_options, mu_Placeholder, null, null, _dataAccess);
                }
                
                Navigation.PushAsync(new RegistrationPage(placeholderData, options));
            };
            

            // The login stack goes to row 1.
            g_Body.Children.Add(l_Body, 0, 1);

            //Industry news
            industryNews = new Grid
            {
                Padding = new Thickness(10, 15),
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                }
            };
            
            industryNews.Children.Add(new FontLabel
            {
                Text = "Industry News",
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = options.LandingPageTitleColor,
                FontFamily = options.TextFamilyBold,
                FontSize = options.LargeTextSize,
                Margin = new Thickness(10)
            });


            // Hidden frame that shares row 0 with the title, right-aligned. As child 1, it keeps
            // the spinner at child index 2, where DrawIndustryNewsList expects it.
            Frame fr_ViewAll = new Frame
            {
                IsVisible = false,
                Padding = 0,
                Margin = new Thickness(10),
                HorizontalOptions = LayoutOptions.End,
                HasShadow = false,
                BackgroundColor = Color.Transparent,
                Content = new FontLabel
                {
                    Text = "View All",
                    TextColor = options.LandingPageTitleColor,
                    FontFamily = options.TextFamily,
                    FontSize = options.PrimaryTextSize,
                    IsVisible = false
                }
            };
            industryNews.Children.Add(fr_ViewAll);

            // Shares the news recognizer with the cards. The frame has no ClassId set.
            fr_ViewAll.GestureRecognizers.Add(tap_NewsItem);

            // Child index 2 of the news section: the spinner that DrawIndustryNewsList replaces
            // with the card scroller in row 1.
            industryNews.Children.Add(new ActivityIndicator
            {
                Color = options.ActivityIndicatorColor,
                IsRunning = true,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 50)
            },0,1);

            // The news section goes to row 2 of the body.
            g_Body.Children.Add(industryNews, 0, 2);

            //Available Courses
            availableCourses = new Grid
            {
                Padding = new Thickness(0, 15, 0, 5),
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                }
            };

            // The title goes in row 0 of the section. The white info card with its button goes in
            // row 1.
            availableCourses.Children.Add(new FontLabel
            {
                Text = "Available Courses",
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = options.LandingPageLoginTextColor,
                FontFamily = options.TextFamilyBold,
                FontSize = options.LargeTextSize,
                Margin = new Thickness(10)
            },0,0);

            // Three Auto rows: text in row 0, the button in row 2, and row 1 left empty.
            var availableCourseInfo = new Grid
            {
                BackgroundColor = Color.White,
                RowSpacing = 0,
                Padding = new Thickness(10),
                RowDefinitions =
                    {
                        new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) },
                        new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) },
                        new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) },
                    }
            };

            availableCourseInfo.Children.Add(new FontLabel
            {
                Text = "Take one of our available courses to aid your development",
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = options.LandingPageLoginTextColor,
                FontFamily = options.TextFamily,
                FontSize = options.LargeTextSize,
                Margin = new Thickness(10),
                BackgroundColor = Color.White
            }, 0, 0);

            var btn_Course = new Button
            {
                Text = "Take a Look",
                BackgroundColor = options.ButtonBackground,
                TextColor = options.ButtonText,
                Margin = new Thickness(10),
                FontSize = options.PrimaryTextSize
            };

            availableCourseInfo.Children.Add(btn_Course, 0, 2);
            availableCourses.Children.Add(availableCourseInfo, 0, 1);
            // Row 3 of g_Body, which is zero high unless a LoginButtons value longer than one
            // character has been seen.
            g_Body.Children.Add(availableCourses, 0, 3);
            
            // Opens FindCourse with an empty search and MuIDAssignedCourses as the id. That id is
            // 0 until GetMultiUserCompleted parses one. The nav bar colours are set first so the
            // pushed page shows the branded bar. The cast assumes the main page is a
            // NavigationPage.
            btn_Course.Clicked += (sender, e2) =>
            {

                if (placeholderData == null)
                {
                    placeholderData = new DataManager(_session, o_options, mu_Placeholder, null, null, _dataAccess);
                }
                ((NavigationPage)Application.Current.MainPage).BarBackgroundColor = o_options.NavBarBackground; ((NavigationPage)Application.Current.MainPage).BarTextColor = o_options.NavBarText;
                Navigation.PushAsync(new FindCourse(placeholderData, "", MuIDAssignedCourses));
            };

            //Industry resource
            industryResources = new Grid
            {
                Padding = new Thickness(10, 15),
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                }
            };

            // The section title comes from LandingResourcesTitle, unlike the fixed titles of the
            // other sections.
            industryResources.Children.Add(new FontLabel
            {
                Text = options.LandingResourcesTitle,
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = options.LandingPageTitleColor,
                FontFamily = options.TextFamilyBold,
                FontSize = options.LargeTextSize,
                Margin = new Thickness(10)
            });

            // Visible frame whose label is hidden. As child 1, it keeps the spinner below at index
            // 2 for DrawIndustryResourcesList.
            Frame fr_ViewAllResources = new Frame
            {
                Padding = 0,
                Margin = new Thickness(10),
                HorizontalOptions = LayoutOptions.End,
                HasShadow = false,
                BackgroundColor = Color.Transparent,
                Content = new FontLabel
                {
                    Text = "View All",
                    TextColor = Color.Black,
                    FontFamily = options.TextFamily,
                    FontSize = options.PrimaryTextSize,
                    IsVisible = false
                }
            };
            industryResources.Children.Add(fr_ViewAllResources);

            // Child index 2 of the resources section, replaced by the resource scroller.
            industryResources.Children.Add(new ActivityIndicator
            {
                Color = options.ActivityIndicatorColor,
                IsRunning = true,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 40)
            }, 0, 1);

            // The resources section goes to row 4 of the body.
            g_Body.Children.Add(industryResources, 0, 4);


            // Newsletter sign up

            newsletter = new Grid
            {
                Padding = new Thickness(10, 15, 10, 5),
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                }
            };

            newsletter.Children.Add(new FontLabel
            {
                Text = "Newsletter",
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = options.LandingPageTitleColor,
                FontFamily = options.TextFamilyBold,
                FontSize = options.LargeTextSize,
                Margin = new Thickness(10)
            },0,0);

            // Three Auto rows: the description, the framed email entry and the Sign Up button.
            var newsletterInfo = new Grid
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(10),
                RowDefinitions =
                    {
                        new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) },
                        new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) },
                        new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) },
                    }
            };

            newsletterInfo.Children.Add(new FontLabel
            {
                Text = "Gain insight from our regular e-learning newsletters.",
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = options.LandingPageLoginTextColor,
                FontFamily = options.TextFamily,
                FontSize = options.SecondaryTextSize,
                Margin = new Thickness(15, 10),
                BackgroundColor = Color.White
            },0,0);

            // The email keyboard layout helps entry. The address is still checked by IsValidEmail
            // before sending.
            Entry e_newsletterEmail = new Entry
            {
                FontSize = 15,
                BackgroundColor = options.LoginEntryBackground,
                Placeholder = "Your email address",
                TextColor = Color.Gray,
                PlaceholderColor = options.PlaceholderTextColour,
                HeightRequest = 40,
                Keyboard = Keyboard.Email,
                AutomationId = "land_NewsletterEntry"
            };

            // Wraps the entry in a bordered, rounded frame styled like the login screen. Padding
            // is 1 on Android and 0 elsewhere.
            newsletterInfo.Children.Add(new Frame
            {
                BackgroundColor = options.LoginEntryBackground,
                HasShadow = false,
                Padding = Device.RuntimePlatform == Device.Android ? 1 : 0,
                BorderColor = options.LoginFrameBorderColor,
                Margin = 10,
                CornerRadius = (float)options.LoginFrameCornerRadius,
                Content = e_newsletterEmail
            }, 0, 1);

            Button btn_newsletterSignUp = new Button
            {
                Text = "Sign Up",
                BackgroundColor = options.ButtonBackground,
                TextColor = options.ButtonText,
                Margin = new Thickness(10),
                AutomationId = "land_NewsletterBtn",
                FontSize = options.PrimaryTextSize
            };


            newsletterInfo.Children.Add(btn_newsletterSignUp, 0, 2);

            // Checks the address, disables the button, then calls the signup endpoint with the
            // address in the query string. Empty or whitespace text, or an address that fails
            // IsValidEmail, only shows an alert and leaves the button enabled.
            btn_newsletterSignUp.Clicked += (sender, e) =>
            {
                if (string.IsNullOrWhiteSpace(e_newsletterEmail.Text))
                {
                    DisplayAlert("Search", "Enter your email address", "OK");
                    return;
                }

                if (!e_newsletterEmail.Text.IsValidEmail())
                {
                    DisplayAlert("Invalid email", "Invalid email address", "OK");
                    return;
                }

                btn_newsletterSignUp.IsEnabled = false;
                btn_newsletterSignUp.Text = "Signing Up";
                
                // Built here so that the catch below has a DataManager to report a failure
                // through.
                if (placeholderData == null)
                {
                    placeholderData = new DataManager(_session, o_options, mu_Placeholder, null, null, _dataAccess);
                }

                try {
                    // The return value is discarded. The encoded text used is the one computed
                    // again inside the URL below.
                    e_newsletterEmail.Text.EncodeNonAsciiCharacters();

                    // Blocks the UI thread until the server answers. The button was disabled just
                    // above, and it is re-enabled only on a success response. On failure or a
                    // thrown call, the button stays at "Signing Up".
                    var result = Task.Run(async () => await api.CallApiAsync<List<IdObj>>($"/v1/applanding/newslettersignup?email={e_newsletterEmail.Text.EncodeNonAsciiCharacters()}", RequestMethod.Get)).Result;
                    // Item1 of the result is the success flag and Item2 is the parsed list.
                    var isSuccess = result.Item1;
                    var list_Response = result.Item2;

                    if (isSuccess)
                    {
                        // A negative Id in the first element means the address was already
                        // registered. Any other value counts as a new signup. An empty list would
                        // throw here and fall to the catch.
                        if (list_Response[0].Id < 0)
                        {
                            // The alert and the button reset are posted to the main thread.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                DisplayAlert("Signed up", "This email address is already signed up", "OK");
                                btn_newsletterSignUp.IsEnabled = true;
                                btn_newsletterSignUp.Text = "Sign Up";
                            });
                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                DisplayAlert("Joined!", "Keep a look out for our newsletter in your inbox", "OK");
                                btn_newsletterSignUp.IsEnabled = true;
                                btn_newsletterSignUp.Text = "Sign Up";
                            });
                        }
                    }
                
                } catch {
                    // Reports the failure through the placeholder DataManager, naming this
                    // endpoint.
                    placeholderData.APIFaultMessage("Landing/newslettersignup", null);
                }
            };

            // The newsletter handler is attached either way, but its controls reach the page only
            // when this option is set.
            if (options.ShowNewsletterSignUp)
            {
                g_Body.Children.Add(newsletter, 0, 5);
                g_Body.Children.Add(newsletterInfo, 0, 6);
            }

            //Find a course to suit you

            findCourse = new Grid
            {
                Padding = new Thickness(10, 15, 10, 5),
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                }
            };

            findCourse.Children.Add(new FontLabel
            {
                Text = "Find a Course",
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = options.LandingPageTitleColor,
                FontFamily = options.TextFamilyBold,
                FontSize = options.LargeTextSize,
                Margin = new Thickness(10)
            }, 0, 0);

            var findCourseInfo = new Grid
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(10),
                RowDefinitions =
                    {
                        new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) },
                        new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) },
                        new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) },
                    }
            };

            findCourseInfo.Children.Add(new FontLabel
            {
                Text = "Use the search box below to find a specific course:",
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = options.LandingPageLoginTextColor,
                FontFamily = options.TextFamily,
                FontSize = options.SecondaryTextSize,
                Margin = new Thickness(10),
                BackgroundColor = Color.White
            },0,0);

            // A keyboard created with no flags turns off the default suggestion and capitalization
            // features for the search text.
            Entry e_findCourseSearch = new Entry
            {
                FontSize = options.SecondaryTextSize,
                BackgroundColor = options.LoginEntryBackground,
                Placeholder = "Search...",
                TextColor = Color.Gray,
                PlaceholderColor = options.PlaceholderTextColour,
                HeightRequest = 40,
                Keyboard = Keyboard.Create(KeyboardFlags.None),
                AutomationId = "land_FindCrsEntry"
            };

            findCourseInfo.Children.Add(new Frame
            {
                BackgroundColor = options.LoginEntryBackground,
                HasShadow = false,
                Padding = Device.RuntimePlatform == Device.Android ? 1 : 0,
                BorderColor = options.LoginFrameBorderColor,
                Margin = 10,
                CornerRadius = (float)options.LoginFrameCornerRadius,
                Content = e_findCourseSearch
            }, 0, 1);

            Button btn_findCourseSearch = new Button
            {
                Text = "Search",
                BackgroundColor = options.ButtonBackground,
                TextColor = options.ButtonText,
                Margin = new Thickness(10),
                AutomationId = "land_FindCrsBtn",
                FontSize = options.PrimaryTextSize
            };


            findCourseInfo.Children.Add(btn_findCourseSearch, 0, 2);

            // The find-a-course title and form go to rows 7 and 8.
            g_Body.Children.Add(findCourse, 0, 7);
            g_Body.Children.Add(findCourseInfo, 0, 8);

            // An empty or whitespace search only shows an alert. Otherwise FindCourse opens with
            // the typed text and a course id of 0, unlike the courses button, which passes
            // MuIDAssignedCourses.
            btn_findCourseSearch.Clicked += async (sender, e2) =>
            {
                if (string.IsNullOrWhiteSpace(e_findCourseSearch.Text))
                {
                    await DisplayAlert("Search", "Enter your search for a course", "OK");
                    return;
                }

                if (placeholderData == null)
                {
                    placeholderData = new DataManager(_session, o_options, mu_Placeholder, null, null, _dataAccess);
                }
                ((NavigationPage)Application.Current.MainPage).BarBackgroundColor = o_options.NavBarBackground; ((NavigationPage)Application.Current.MainPage).BarTextColor = o_options.NavBarText;
                await Navigation.PushAsync(new FindCourse(placeholderData, e_findCourseSearch.Text, 0));
            };

            // The body is shown now, and cached lists are drawn into it afterwards.
            sv_Container.Content = g_Body;

            // With LandingPageRegister set, the button captioned Register runs the options'
            // RegisterClick handler. Otherwise it starts sign-in the same way the footer's Sign In
            // item does.
            if (options.LandingPageRegister)
            {
                btn_Login.Clicked += options.RegisterClick;
            }
            else
            {
                btn_Login.Clicked += (sender, e) =>
                {
                    // Disabled to block repeat taps. NavigateToAccounts enables it again when
                    // offline and in the iOS wait branch.
                    btn_Login.IsEnabled = false;
                    Title = "Sign In";

                    NavigateToAccounts();
                    // The footer switches to Sign In after navigation has started.
                    ToggleHighlightedFooters("Sign In");
                };
            }

            // If the news is here already, then show the news
            if (dm_Shell?.l_CachedIndustryNews.Count > 0 || l_IndustryNews.Count > 0)
            {
                // The cached list is copied only when this page has none of its own, so a list
                // already fetched by SetUpSession takes precedence.
                if (l_IndustryNews.Count == 0)
                {
                    // Reached only when dm_Shell had cached news, so the null-conditional does not
                    // yield null here. ToList gives this page its own copy.
                    this.l_IndustryNews = dm_Shell?.l_CachedIndustryNews.ToList();
                }

                // Cached news from the shell DataManager is reused when this page has none, so a
                // redraw can avoid refetching.
                DrawIndustryNewsList(l_IndustryNews);
            }

            if (dm_Shell?.l_CachedIndustryResources.Count > 0 || l_IndustryResources.Count > 0)
            {
                // Same precedence rule as for news: the page's own resources win over the shell
                // cache.
                if(l_IndustryResources.Count == 0)
                {
                    this.l_IndustryResources = dm_Shell?.l_CachedIndustryResources.ToList();
                }

                // DrawIndustryResourcesList posts its work, so the resources spinner is removed
                // after this method returns.
                DrawIndustryResourcesList( l_IndustryResources);
            }
        }

        /// <summary>
        /// The loading cover and its two halves. They stay null when the shell already had cached
        /// news at construction, which the animation method checks before use.
        /// </summary>
        private Grid g_ScreenImage, g_ScreenImageTop, g_ScreenImageBottom;
        public event EventHandler<LoginSuccessfulEventArgs> LoginSuccessful;

        /// <summary>
        /// Session value set by the Authenticate callback. It is null until then and is passed to
        /// every placeholder DataManager.
        /// </summary>
        private string _session;

        private int _loginAttempts;

        /// <summary>
        /// Copy of the guest MultiUserId, set in SetUpSession after news loads.
        /// </summary>
        private int GuestMultiUserId;

        /// <summary>
        /// Handles a deep link that carries a login token. It checks connectivity, clears cookies,
        /// reads the token and the persistent flag from the path and query, and replaces the main
        /// page with a Login page that logs in with that token. When login succeeds, it builds a
        /// DataManager from the event data, carries this page's news and resources over, and pushes
        /// NavCtr modally.
        /// </summary>
        public void OnAppLinkRequestReceived(Uri uri)
        {
            if (settingsManager == null || settingsManager.InternetConnectionStatus() == "no connection")
            {
                DisplayAlert("Notice", "You must have internet connection to login.", "Close");
                return;
            }

            DependencyService.Get<IClearCookies>().Clear();

            var rememberme = false;

            // Any occurrence of persistent=true anywhere in the path or query turns remember-me
            // on.
            rememberme = uri.PathAndQuery.Contains("persistent=true");

            var token = "";

            if (!rememberme)
            {
                // Takes everything after the first "Token=" (6 characters). For example,
                // "/x?Token=abc&persistent=true" gives "abc&persistent=true", and the remembered
                // branch below strips the suffix to leave "abc".
                token = uri.PathAndQuery.Substring(uri.PathAndQuery.IndexOf("Token=", StringComparison.Ordinal)+6);
            }
            else
            {
                // Only the persistent parameter is removed. For example,
                // "Token=abc&persistent=true&x=1" leaves "abc&x=1".
                token = uri.PathAndQuery.Substring(uri.PathAndQuery.IndexOf("Token=", StringComparison.Ordinal) + 6).Replace("&persistent=true", "");
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                // rememberme reaches the Login page as the text "True" or "False" from
                // bool.ToString.
                Login l = new Login(o_options, rememberme.ToString(), token);

                // Replacing MainPage removes this page from navigation. The handler below still
                // holds this page to copy its lists.
                Application.Current.MainPage = new NavigationPage(l);

                l.LoginSuccessful += (sender2, e2) =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // The signed-in DataManager gets a new DataAccess, not this page's.
                        DataManager dataManager =
                            new DataManager(e2.SessionId, e2.options, e2.MultiUserInfo, e2.SingleUserInfo, e2.User_Id, new DataAccess());

                        // Carries the summary count gathered by the Login page.
                        dataManager.av_SummaryCount = l.av_Summary;

                        // Copies news and resources so the signed-in view can start with them
                        // without refetching.
                        dataManager.l_CachedIndustryNews = this.l_IndustryNews.ToList();
                        dataManager.l_CachedIndustryResources = this.l_IndustryResources.ToList();
                        // Pushed modally on the new main page's navigation stack.
                        Application.Current.MainPage.Navigation.PushModalAsync(new NavCtr(dataManager));
                    });
                };
            });
        }
        
        /// <summary>
        /// Starts sign-in. With no connection, or no settings manager, it shows a notice and
        /// re-enables the login button. A remembered device re-encrypts its stored token under the
        /// current device id and asks the Login page to log in with it. Otherwise, apart from the
        /// iOS wait, it puts an account web view into the scroll view and watches its navigation.
        /// </summary>
        private void NavigateToAccounts()
        {
            if (settingsManager == null || settingsManager.InternetConnectionStatus() == "no connection")
            {
                if(btn_Login != null)
                {
                    btn_Login.IsEnabled = true;
                }

                DisplayAlert("Notice", "You must have internet connection to login.", "Close");
                return;
            }

            try
            {

                //Check if this user has clicked remember me before

                if (settingsManager != null && settingsManager.Load("RememberMe").ToLower() == "true")
                {
                    var deviceId = CrossDeviceInfo.Current.Id;

                    // Decrypts and re-encrypts the stored token with the current device id before
                    // the token login.
                    var decryptedToken = settingsManager.DecryptToken(settingsManager.Load("ApiAuthToken"), deviceId);
                    var encryptedToken = settingsManager.EncryptToken(decryptedToken, deviceId);

                    settingsManager.Save("ApiAuthToken", encryptedToken);

                    // The Login page from the constructor performs the token login. This page does
                    // not navigate on this path.
                    login.AttemptTokenLogin();
                }
                else
                {
                    // The stored value is lower-cased before the comparison, so "False" in any
                    // letter case starts the wait.
                    if (settingsManager != null && Device.RuntimePlatform == Device.iOS && settingsManager.Load("AllowLogBackIn").ToLower() == "false")
                    {
                        btn_Login.IsEnabled = true;

                        DisplayAlert("Notice", "Refreshing login screen. Please wait a few moments before logging back in", "OK");

                        // On iOS with AllowLogBackIn set to "false", sign-in is refused for 15
                        // seconds, after which the flag is reset to "true" so the next tap
                        // proceeds.
                        Device.StartTimer(TimeSpan.FromMilliseconds(15000), ()=>
                        {
                            settingsManager.Save("AllowLogBackIn", "true");
                            return false;
                        });
                        return;
                    }

                    //this device is not remembered and is returning to login as a new user, just let them log in
                    // as per normal untrusted device login

                    var deviceId = CrossDeviceInfo.Current.Id;

                    var v_Device = Device.RuntimePlatform;

                    // Cookies are cleared before the account site loads in the web view.
                    DependencyService.Get<IClearCookies>().Clear();

                    // The return URL points at the app's bundle-id scheme. The device id and
                    // platform name are added as query parameters.
                    var s_URL = "https://account.portal.example/Account/Login?ReturnUrl=http%3A%2F%2F" + DependencyService.Get<IDeviceInfo>().GetBundleIdentifier() + "-Account/Access&DeviceId=" + deviceId + "&DeviceType=" + v_Device;

                    // The test flag switches both the login and the logoff URLs to the dev host,
                    // and AccountsUrl below must match for the Navigating checks.
                    if (Options.UseTestWebservice)
                    {
                        s_URL = "https://accountdev.portal.example/Account/Login?ReturnUrl=http%3A%2F%2F" + DependencyService.Get<IDeviceInfo>().GetBundleIdentifier() + "-Account/Access&DeviceId=" + deviceId + "&DeviceType=" + v_Device;
                    }

                    // Set once the web view passes the mandatory-update submit address, and never
                    // cleared for this view. It gates the logoff redirect for the mandatory-update
                    // page.
                    var MandatoryUpdateSubmitted = false;

                    // Base address for every Navigating check. The checks are exact string
                    // comparisons, so any added path, slash or query makes a check miss.
                    var AccountsUrl = Options.UseTestWebservice ? "https://accountdev.portal.example" : "https://account.portal.example";

                    // Logoff address with the same return and device parameters as the login
                    // address. iOS loads it first.
                    var Logout = AccountsUrl + "/Account/Logoff?ReturnUrl=http%3A%2F%2F" + DependencyService.Get<IDeviceInfo>().GetBundleIdentifier() + "-Account/Access&DeviceId=" + deviceId + "&DeviceType=" + v_Device;


                    var ios = Device.RuntimePlatform == Device.iOS;

                    // On iOS the view starts at logoff and switches to the login address after 300
                    // ms, below. Other platforms load the login address directly. Uri always keeps
                    // the login address.
                    var loginView = new MyWebViewAcc
                    {
                        Source = ios ? Logout : s_URL,
                        Uri = s_URL,
                        Options = o_options
                    };

                    if (ios)
                    {
                        //This is a workaround for a bug in IOS
                        //Cannot change the source right away, is ignored for some reason...
                        Device.StartTimer(TimeSpan.FromMilliseconds(300), () =>
                        {
                            loginView.Source = s_URL;
                            return false;
                        });
                    }

                    // Each navigation is compared against several fixed addresses in separate ifs.
                    // The address is checked against every one of them, and none of them cancels
                    // the navigation.
                    loginView.Navigating += (sender, e) =>
                    {
                        if (!MandatoryUpdateSubmitted)
                            MandatoryUpdateSubmitted = e.Url == AccountsUrl + "/SecurityUpdateMandatorySubmit";

                        if (e.Url == AccountsUrl + "/SecurityUpdate" && Device.RuntimePlatform == Device.Android)
                        {
                            // Collapses the footer row and replaces the page content with the web
                            // view while Android shows the security update page.
                            g_Container.RowDefinitions[1].Height = new GridLength(0, GridUnitType.Absolute);
                            Content = loginView;
                        }
                        // A redirect to the app's bundle-id scheme carries the login token and is
                        // handed to the app-link handler instead of loading.
                        if (e.Url.StartsWith("http://" + DependencyService.Get<IDeviceInfo>().GetBundleIdentifier().ToLower(), StringComparison.Ordinal))
                        {
                            // Hands the redirect to the shared app-link handler with this page's
                            // options and settings manager.
                            HelperMethods.OnAppLinkRequestReceived(new Uri(e.Url), o_options, settingsManager);
                        }

                        // if at login screen then show the original view
                        if (e.Url == AccountsUrl + "/Account/Login?ReturnUrl=%2F")
                        {
                            // Restores the 70-high footer and the root content, marks Home, and
                            // rebuilds the home body, which replaces the web view in the scroll
                            // view.
                            g_Container.RowDefinitions[1].Height = new GridLength(70, GridUnitType.Absolute);
                            Content = g_Container;
                            ToggleHighlightedFooters("Home");
                            DrawHomeContainerPage(o_options);
                        }

                        // A single & here still evaluates both sides. The result is the same as &&
                        // because both operands are bool.
                        if (e.Url == AccountsUrl + "/Security" || (e.Url == AccountsUrl + "/SecurityUpdateMandatory" & MandatoryUpdateSubmitted))
                        {
                            var Logoff = AccountsUrl + "/Account/Logoff?ReturnUrl=http%3A%2F%2F" + DependencyService.Get<IDeviceInfo>().GetBundleIdentifier() + "-Account/Access&DeviceId=" + deviceId + "&DeviceType=" + v_Device;

                            // Sends the web view to the logoff address, built with the same
                            // parameters as Logout above.
                            loginView.Source = new Uri(Logoff);
                        }
                    };

                    // The web view replaces the home body in the scroll view. The footer stays
                    // visible unless Android's security update page collapses it.
                    sv_Container.Content = loginView;
                }

            }
            catch(Exception ex)
            {
                // Any error on the remembered-token or web view path shows the exception message
                // as the title and its Source as the body.
                Device.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert(ex.Message, ex.Source, "OK");
                });
            }
            
        }

        /// <summary>
        /// Checks the location permission and asks for it when it is not granted, showing an
        /// explanation first when the platform asks for a rationale. onSuccess runs only once the
        /// permission is granted. Otherwise the user is told to enable it in settings.
        /// </summary>
        private async System.Threading.Tasks.Task GetLocationPermission(Action onSuccess)
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
            if (status != PermissionStatus.Granted)
            {
                if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Location))
                {
                    await DisplayAlert("Location Required", "To access this feature you must first grant us access to use your location.", "OK");
                }

                var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Location);
                // If the result has no Location entry, the earlier status is kept and the user
                // gets the refusal message.
                if (results.ContainsKey(Permission.Location))
                    status = results[Permission.Location];
            }

            if (status == PermissionStatus.Granted)
            {
                onSuccess.Invoke();
            }
            else
            {
                await DisplayAlert("Lacking required permissions.", "If you wish to access this feature, please first enable the location permission. This can be done in your settings.", "OK");
            }
        }

        /// <summary>
        /// Sends an Authenticate request with the parameters below, and its callback stores the
        /// session. Without waiting for that callback, it fetches recent news. On success it draws
        /// the news, sets the guest user and goes on to GetMultiUserCompleted. On a failed result
        /// or an exception it only removes the loading cover.
        /// </summary>
        private async void SetUpSession()
        {
            var authToken = "";
            
            try
            {
                // A missing settings service, or a failed load, leaves the device identifier
                // empty.
                authToken = DependencyService.Get<ISettingsManager>().Load("UserToken");
            }
            catch { }

            // Every platform other than Android is reported as Apple.
            var device = Device.RuntimePlatform == Device.Android ? "Android" : "Apple";

            _dataAccess.GetData("Authenticate", 
            new List<Param>() { 
                new Param("Username", "appv2publicfacing"), 
                new Param("Password", "YOUR_API_PASSWORD"), 
                new Param("DeviceIdentifier", authToken), 
                new Param("DeviceType", device),
                new Param("ApplicationId", o_options.ApplicationId),
                new Param("Version", o_options.VersionLabelText)
            },
            (res) =>
            {
                // Blank values are ignored, so _session stays unset when authentication returns
                // nothing.
                var results = _dataAccess.GetObject<StringResult>(res);
                if (!string.IsNullOrWhiteSpace(results.Value))
                {
                    _session = results.Value;
                }
            });

            var dt_CurrentDate = DateTime.Now;
            // News window covers the last 365 days up to today, first page of 5 items, with dates
            // formatted yyyy-MM-dd.
            var dt_FromDate = dt_CurrentDate - TimeSpan.FromDays(365);

            try
            {
                // Asks for page 1 with 5 items. DrawIndustryNewsList may show fewer of them: 3
                // outside iOS.
                var result = await api.CallApiAsync<List<RSSNewsFeed>>($"/v1/applanding/industrynews?ApplicationId={o_options.ApplicationId}&From={dt_FromDate.ToString("yyyy-MM-dd")}&To={dt_CurrentDate.ToString("yyyy-MM-dd")}&Page=1&PageSize=5");

                var isSuccess = result.Item1;
                var list_response = result.Item2;

                if (isSuccess)
                {
                    this.l_IndustryNews = list_response;
                    // Replaces the news spinner with cards and starts sliding the loading cover
                    // away.
                    DrawIndustryNewsList(l_IndustryNews);

                    // The guest placeholder user is set only after news loads successfully. Until
                    // then, a DataManager built from a tap receives a null mu_Placeholder.
                    mu_Placeholder = new MultiUserExtended
                    {
                        MultiUserId = 2090299,
                        MultiId = 93691
                    };

                    GuestMultiUserId = mu_Placeholder.MultiUserId;

                    // Blocks on the LoginButtons and resources calls before it returns.
                    GetMultiUserCompleted();
                }
                else
                {
                    PlaceholderImageAnimatesAndShowHeaderFooter();
                }
            } 
            catch (Exception ex)
            {
                PlaceholderImageAnimatesAndShowHeaderFooter();
            }
        }

        /// <summary>
        /// Callback-style handler that only stores the parsed news and does not draw it. A parse
        /// failure removes the loading cover.
        /// </summary>
        private void GetRSSNewsCompleted(IAsyncResult result)
        {
            try
            {
                this.l_IndustryNews = this._dataAccess.GetList<RSSNewsFeed>(result);
            }
            catch (Exception ex)
            {
                PlaceholderImageAnimatesAndShowHeaderFooter();
            }
        }

        /// <summary>
        /// Posts to the main thread so that timers, async continuations and callbacks can all call
        /// it.
        /// </summary>
        private void PlaceholderImageAnimatesAndShowHeaderFooter()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // The animation runs once, because the cover is hidden afterward. The call may
                // come from the 10-second timer, from the news draw, or from a failure, and only
                // the first one animates.
                if (g_ScreenImage != null && g_ScreenImage.IsVisible) // if the g_ScreenImage is NOT null, then this logic comtinue, if it IS null, then it doesn't continue, hence preventing crashes
                {
                    uint speed = 500;
                    // Each half slides off by half the page height over 500 ms. Hiding is timed to
                    // the end of the slide.
                    double height = Application.Current.MainPage.Height / 2;

                    g_ScreenImageTop.TranslateTo(0, -height, speed, Easing.CubicIn);
                    g_ScreenImageBottom.TranslateTo(0, (height), speed, Easing.CubicIn);

                    Device.StartTimer(TimeSpan.FromMilliseconds(speed), () =>
                    {
                        // The navigation bar is shown again on iOS only, and is hidden on every
                        // other platform.
                        NavigationPage.SetHasNavigationBar(this, Device.RuntimePlatform == Device.iOS);
                        g_ScreenImage.IsVisible = false;

                        return false;
                    });
                }
            });
        }

        /// <summary>
        /// Built lazily by the first tap or button that needs it, then reused by the others.
        /// </summary>
        DataManager placeholderData;

        /// <summary>
        /// Course id parsed from LoginButtons and passed to FindCourse by the courses button. It is
        /// 0 until then.
        /// </summary>
        private int MuIDAssignedCourses;

        /// <summary>
        /// Runs after news loads. It fetches LoginButtons, applies the visibility rules on the main
        /// thread, then fetches and draws industry resources. If the LoginButtons step throws, an
        /// alert appears and the resources fetch still runs. Exceptions after that point are caught
        /// by the outer handler.
        /// </summary>
        private void GetMultiUserCompleted()
        {
            try
            {
                try
                {
                    // .Result blocks the calling thread until LoginButtons returns. Task.Run keeps
                    // the awaited continuation off this context. The resources fetch below runs
                    // only after this completes.
                    var result = Task.Run(async () => await api.CallApiAsync<List<Generic_Configuration>>($"/v1/applanding/LoginButtons?ApplicationId={o_options.ApplicationId}")).Result;

                    var isSuccess = result.Item1;

                    // Stored whether or not the call succeeded. DrawHomeContainerPage reads it on
                    // the next redraw.
                    l_RegisterOption = result.Item2;

                    if (isSuccess)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // Example: Values ["1", "55"] show the register button (contains "1")
                            // and the login button ("1" is not "2"), open the courses row, and set
                            // MuIDAssignedCourses to 55.
                            btn_Register.IsVisible = l_RegisterOption != null && l_RegisterOption.Any(a => a.Value == "1" || a.Value == "2");

                            btn_Login.IsVisible = l_RegisterOption == null || l_RegisterOption.Count == 0 || (l_RegisterOption != null && l_RegisterOption.Any(a => a.Value != "2"));

                            if (l_RegisterOption != null)
                            {
                                if (l_RegisterOption.Any(a => a.Value.Length > 1))
                                {
                                    // Uses the last multi-character value as the course id passed
                                    // to FindCourse. If the parse fails, MuIDAssignedCourses
                                    // becomes 0.
                                    Int32.TryParse(l_RegisterOption.Last(la => la.Value.Length > 1).Value, out MuIDAssignedCourses);
                                    // Row 3 is the courses row of the body that is current when
                                    // this posted action runs.
                                    g_Body.RowDefinitions[3].Height = new GridLength(1, GridUnitType.Auto);
                                }
                            }
                        });
                    }
                }
                catch
                {
                    Application.Current.MainPage.DisplayAlert("Oops", "Something went wrong... LoginButtons", "OK");
                }

                //Retrieve industry resources that are set in backend
                var s_ResourcesJson = GetResourcesJson(DataManagerShell);
                // An empty string means the fetch failed or returned nothing, and the resources
                // loading indicator is left in place.
                if (s_ResourcesJson.Length > 0)
                {
                    // TypeNameHandling.None keeps the JSON from choosing which .NET types get
                    // created.
                    this.l_IndustryResources = JsonConvert.DeserializeObject<List<ResourcesJson>>(s_ResourcesJson, new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.None });

                    // DrawIndustryResourcesList posts its work to the main thread, so it can be
                    // called from this thread.
                    DrawIndustryResourcesList(l_IndustryResources);
                }
            }
            catch (Exception ex)
            {
                var a = ex.ToString();
            }
        }


        /// <summary>
        /// Asks the AppResources endpoint for Settings.json as a JSON string and blocks until the
        /// answer arrives. It returns the first result's Value as text, or "" for a null or empty
        /// result or any exception.
        /// </summary>
        public string GetResourcesJson(DataManager dm)
        {
            try {
                // A client built for each call, separate from the page's api field.
                var api = new Bravatec.Xamarin.Shell.Classes.Api(null, null);

                var l_PassIn = new List<Bravatec.Core.Models.Api.Campus.Branding.Urls>()
                {
                    new Bravatec.Core.Models.Api.Campus.Branding.Urls
                    {
                        // The server looks for Settings.json in the application's location first
                        // and then in "default". The first entry's Value is returned as raw JSON.
                        Filename = "Settings.json",
                        ReturnContentType = ContentType.JSON_String,
                        Locations = new [] 
                        {
                            $"{o_options.ApplicationId}",
                            "default"
                        }
                    }
                };


                List<Configuration> l_resource = new List<Configuration>();

                try
                {
                    l_resource = Task.Run(async () => await api.CallApiAsync<List<Configuration>>($"/v1/applanding/AppResources", RequestMethod.Post, l_PassIn)).Result.Item2;
                    if (l_resource != null && l_resource.Count > 0)
                    {
                        // The text returned here is deserialised by the caller into ResourcesJson
                        // items.
                        return l_resource[0].Value.ToString();
                    }
                    return "";
                } catch (Exception ex)
                {
                    var a = ex.ToString();
                } 

                return "";
            } catch (Exception ex)
            {
                return "";
            }
        }
        
        /// <summary>
        /// Replaces the news spinner with a horizontal scroller of cards, newest first: up to 5 on
        /// iOS and 3 elsewhere. Cards with an image show the image, date and title. Cards without
        /// one show the date, title and up to six lines of HTML content. Each card's ClassId is its
        /// item's Url. Any exception is caught, leaving the section as it was at that point.
        /// </summary>
        private void DrawIndustryNewsList(List<RSSNewsFeed> l_DrawNews)
        {
            try
            {
                // Now we can remove the loading screen as we have news to show
                PlaceholderImageAnimatesAndShowHeaderFooter();

                var scrollContainer = new ScrollView
                {
                    Orientation = ScrollOrientation.Horizontal,
                    HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                    HeightRequest = 200
                };

                var bodyStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };

                scrollContainer.Content = bodyStack;
                // Index 2 is the loading indicator added third in DrawHomeContainerPage, after the
                // title and the "View All" frame. It is removed before the list goes in, so this
                // must run at most once per DrawHomeContainerPage. A second call would remove the
                // scroll view or throw, and the catch below would drop that quietly.
                this.industryNews.Children.RemoveAt(2);

                // Example: with 8 items on Android, only the 3 with the latest Create_Date are
                // drawn.
                int amt = Device.RuntimePlatform == Device.iOS ? 5 : 3;
                int count = 0;
                // Only the newest items are drawn: 5 on iOS, 3 elsewhere. Items sharing a
                // Create_Date keep their incoming order.
                foreach (var news in l_DrawNews.OrderByDescending(o => o.Create_Date).Take<RSSNewsFeed>(amt))
                {
                    // count numbers the cards from 1 and is used only for their AutomationId.
                    count++;

                    // ClassId carries the news Url, the key Tap_NewsItem_Tapped matches on. Cards
                    // are 220 wide and 205 high on iOS, 220 elsewhere.
                    var frameMe = new Frame
                    {
                        IsClippedToBounds = true,
                        ClassId = news.Url,
                        BackgroundColor = Color.White,
                        Margin = new Thickness(10, 0),
                        Padding = 0,
                        HasShadow = false,
                        HeightRequest = Device.RuntimePlatform == Device.iOS ? 205 : 220,
                        WidthRequest = 220,
                        Content = new Grid
                        {
                            IsClippedToBounds = true,
                        }
                    };

                    // Only the first image URL is used. A null or empty ImageUrls takes the
                    // text-only layout below.
                    if (news.ImageUrls?.Count > 0)
                    {
                        ((Grid)frameMe.Content).RowDefinitions.Add(new RowDefinition { Height = 130 });
                        ((Grid)frameMe.Content).RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                        ((Grid)frameMe.Content).RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                        // Decoded at the 200 by 130 display size. On iOS, IndFillIOS chooses fill
                        // or fit, and other platforms always fit.
                        var img = new CachedImage
                        {
                            Source = ImageSource.FromUri(new Uri(news.ImageUrls[0])),
                            DownsampleToViewSize = true,
                            WidthRequest = 200,
                            HeightRequest = 130,
                            DownsampleHeight = 130,
                            DownsampleWidth = 200,
                            HorizontalOptions = LayoutOptions.Center,
                            VerticalOptions = LayoutOptions.Center,
                            Aspect = Device.RuntimePlatform == Device.iOS ? o_options.IndFillIOS ? Aspect.AspectFill : Aspect.AspectFit : Aspect.AspectFit,
                            Margin = 0
                        };
                        ((Grid)frameMe.Content).Children.Add(img);
                        ((Grid)frameMe.Content).Children.Add(new FontLabel
                        {
                            Text = news.Create_Date.ToString("dd MMM yy"),
                            HorizontalTextAlignment = TextAlignment.Start,
                            TextColor = o_options.DarkGrey,
                            FontFamily = o_options.TextFamily,
                            FontSize = o_options.SmallTextSize,
                            Margin = new Thickness(10, 0)
                        }, 0, 1);

                        // The title sits in the star row under the date, limited to two lines.
                        if (news.Title != null)
                        {
                            ((Grid)frameMe.Content).Children.Add(new FontLabel
                            {
                                Text = news.Title,
                                HorizontalTextAlignment = TextAlignment.Start,
                                TextColor = o_options.DarkerGrey,
                                FontFamily = o_options.TextFamilyBold,
                                FontSize = o_options.SecondaryTextSize,
                                Margin = new Thickness(10, 0),
                                MaxLines = 2
                            }, 0, 2);
                        }
                    }
                    else
                    {
                        ((Grid)frameMe.Content).RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                        ((Grid)frameMe.Content).RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                        ((Grid)frameMe.Content).RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

                        ((Grid)frameMe.Content).Children.Add(new FontLabel
                        {
                            Text = news.Create_Date.ToString("dd MMM yy"),
                            HorizontalTextAlignment = TextAlignment.Start,
                            TextColor = o_options.DarkGrey,
                            FontFamily = o_options.TextFamily,
                            FontSize = o_options.SmallTextSize,
                            Margin = new Thickness(10, 5, 10, 0)
                        });
                        // In the text-only layout the title goes in row 1, truncated at the tail
                        // after two lines.
                        if (news.Title != null)
                        {
                            ((Grid)frameMe.Content).Children.Add(new FontLabel
                            {
                                Text = news.Title,
                                HorizontalTextAlignment = TextAlignment.Start,
                                TextColor = o_options.DarkerGrey,
                                FontFamily = o_options.TextFamilyBold,
                                FontSize = o_options.SecondaryTextSize,
                                Margin = new Thickness(10, 0),
                                MaxLines = 2,
                                LineBreakMode = LineBreakMode.TailTruncation
                            }, 0, 1);
                        }

                        // Content is shown as HTML in row 2, cut to six lines.
                        if (news.Content != null)
                        {
                            var description = new Bravatec.Xamarin.Forms.Controls.HtmlLabel
                            {
                                Text = news.Content.Replace("â€™", "'"),
                                HorizontalTextAlignment = TextAlignment.Start,
                                TextColor = o_options.DarkerGrey,
                                FontFamily = o_options.TextFamily,
                                FontSize = o_options.SecondaryTextSize,
                                Margin = new Thickness(10, 5),
                                MaxLines = 6,
                                LineBreakMode = LineBreakMode.TailTruncation
                            };
                            ((Grid)frameMe.Content).Children.Add(description,0,2);
                        }
                    }

                    // AutomationIds run land_NewsItem1, land_NewsItem2 and so on, in drawn order.
                    frameMe.AutomationId = "land_NewsItem" + count;
                    frameMe.GestureRecognizers.Add(tap_NewsItem);

                    bodyStack.Children.Add(frameMe);
                }

                // The scroller takes row 1 of the news section, where the spinner was.
                this.industryNews.Children.Add(scrollContainer, 0, 1);
            }
            catch (Exception ex)
            {
                string m = ex.Message;
            }
        }

        /// <summary>
        /// Sets the bar colours, refuses when offline, builds placeholderData if needed, then finds
        /// the tapped frame's item and opens it as an RSS news item through the placeholder
        /// DataManager.
        /// </summary>
        private void Tap_NewsItem_Tapped(object sender, EventArgs e)
        {

            ((NavigationPage)Application.Current.MainPage).BarBackgroundColor = o_options.NavBarBackground; ((NavigationPage)Application.Current.MainPage).BarTextColor = o_options.NavBarText;

            if (settingsManager == null || settingsManager.InternetConnectionStatus() == "no connection")
            {

                DisplayAlert("Notice", "You must have internet connection to view news.", "Close");
                return;
            }

            Frame fr_Sender = (Frame)sender;

            if (placeholderData == null)
            {
                placeholderData = new DataManager(_session, o_options, mu_Placeholder, null, null, _dataAccess);
            }

            // News is matched by Url through the frame's ClassId. With duplicate Urls the first
            // one wins. If there is no match, v_News is null and the property reads below throw.
            var v_News = l_IndustryNews.FirstOrDefault<RSSNewsFeed>(f => f.Url == fr_Sender.ClassId);

            // Converts the feed entry into a NewsWithReadFlag, marked active and attributed to
            // Industry News.
            var item = new NewsWithReadFlag
            {
                Active = 1,
                NewsTitle = v_News.Title,
                NewsContent = v_News.Content,
                CreateDate = v_News.Create_Date,
                NewsType = "RSS",
                ImageUrls = v_News.ImageUrls,
                Url = v_News.Url,
                Author = "Industry News"
            };

            HelperMethods.OpenNewsItem(placeholderData, item);
        }

        /// <summary>
        /// Wraps news content in a minimal HTML document after ConvertUnicode. On iOS the style
        /// adds a 10-unit top and bottom margin to span elements.
        /// </summary>
        private String NewsContentWithHTML(String _newscontent)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                    return "<!DOCTYPE html><html><head><style>span { margin: 10px 0; }</style></head><body>" + _newscontent.ConvertUnicode() + "</body></html>";
            }
            else
            {
                return "<!DOCTYPE html><html><head><style></style></head><body>" + _newscontent.ConvertUnicode() + "</body></html>";
            }
        }

        /// <summary>
        /// Turns Live_Start_Date into relative text: a short date for another year, minutes or
        /// hours for today, days within the past week, and otherwise day and month in the UI
        /// language. Live_Start_Date must have a value, because .Value is read directly.
        /// Translations come from DataManagerShell.
        /// </summary>
        private string TimeCreated(NewsWithReadFlag nw)
        {
            string v_String;

            // For a different calendar year, the output is a short date such as "3 Feb 22".
            if (nw.Live_Start_Date.Value.Date.Year != DateTime.Now.Date.Year)
            {
                //Display date without showing time as older than 24 hours
                return nw.Live_Start_Date.Value.ToString("d MMM yy");
            }
            else if (nw.Live_Start_Date.Value.Date == DateTime.Now.Date)
            {
                //Posted today rules
                if (DateTime.Now.Hour == nw.Live_Start_Date.Value.Hour)
                {
                    // Compares minute fields only, within the same hour. A post at :59 gives
                    // AddMinutes(2).Minute == 1, so later minutes in that hour fall to the
                    // "minutes ago" branch.
                    if (DateTime.Now.Minute <= nw.Live_Start_Date.Value.AddMinutes(2).Minute)
                    {
                        return HelperMethods.GetTranslationText("Just now", DataManagerShell);
                    }
                    else
                    {
                        // Example: posted at 10:15 and seen at 10:40. The just-now check is 40 <=
                        // 17, which is false, so the result is 40 - 15 = 25 minutes ago.
                        v_String = (DateTime.Now.Minute - nw.Live_Start_Date.Value.Minute).ToString(); 
                        string v_StringTranslationBit = HelperMethods.GetTranslationText("minutes ago", DataManagerShell);
                        // A "~" in the translation marks where the number goes. For example, "vor
                        // ~ Minuten" with 5 gives "vor 5 Minuten". Without a "~", English is used.
                        if (v_StringTranslationBit.Contains("~"))
                        {
                            return v_StringTranslationBit.Replace("~",v_String);
                        }
                        else
                        {
                            return v_String + " minutes ago";
                        }
                    }
                }
                else if (DateTime.Now.Hour == nw.Live_Start_Date.Value.AddHours(1).Hour)
                {
                    // Compares clock hours only. A post at 09:50 seen at 10:05 gives "1 hour ago".
                    return HelperMethods.GetTranslationText("1 hour ago", DataManagerShell);
                }
                else
                {
                    // Clock-hour difference: posted at 08:59 and seen at 11:01 gives 11 - 8 = 3.
                    v_String = (DateTime.Now.Hour - nw.Live_Start_Date.Value.Hour).ToString();
                    string v_StringTranslationBit = HelperMethods.GetTranslationText("hours ago", DataManagerShell);
                    if (v_StringTranslationBit.Contains("~"))
                    {
                        return v_StringTranslationBit.Replace("~", v_String);
                    }
                    else
                    {
                        return v_String + " hours ago";
                    }
                }
            }
            //Posted within a week display days ago
            else if (DateTime.Now.Date <= nw.Live_Start_Date.Value.Date.AddDays(7))
            {
                // Yesterday's calendar date gives "1 day ago", whatever the hours.
                if (DateTime.Now.Date == nw.Live_Start_Date.Value.Date.AddDays(1))
                {
                    return HelperMethods.GetTranslationText("1 day ago", DataManagerShell);
                }
                else
                {
                    // This DayOfYear difference is meant for dates within the same year. The year
                    // check above sends other years to the date format.
                    v_String = (DateTime.Now.DayOfYear - nw.Live_Start_Date.Value.DayOfYear).ToString();
                    // The number comes from the line above. For example, posted on day 100 and
                    // seen on day 104 gives 4. The "~" rule works the same as for minutes.
                    string v_StringTranslationBit = HelperMethods.GetTranslationText("days ago", DataManagerShell);
                    if (v_StringTranslationBit.Contains("~"))
                    {
                        return v_StringTranslationBit.Replace("~", v_String);
                    }
                    else
                    {
                        return v_String + " days ago";
                    }
                }
            }

            // A culture is built from the two-letter UI language so that month names are
            // localized. For example, German gives "3 Feb." style names.
            var culture = new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
            // Dates older than a week in the current year show day and month only, for example "3
            // Feb" in English.
            return nw.Live_Start_Date.Value.ToString("d MMM",culture);
        }

        /// <summary>
        /// Replaces the resources spinner with a horizontal scroller of cards sorted by Order. Each
        /// card shows the thumbnail, or an embedded icon chosen by Type, above a two-line
        /// description. ClassId holds the Url for Tap_ResourceItem_Tapped.
        /// </summary>
        private void DrawIndustryResourcesList(List<ResourcesJson> l_OrderedResourceList)
        {
            // Do it on the main thread since it involves UI element creation
            // and we connot use the data if the response came in on a thread from the pool
            Device.BeginInvokeOnMainThread(() =>
            {
                var scrollContainer = new ScrollView
                {
                    Orientation = ScrollOrientation.Horizontal,
                    HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                    HeightRequest = 150
                };

                var bodyStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };

                scrollContainer.Content = bodyStack;
                // Index 2 is the loading indicator added after the title and fr_ViewAllResources.
                // Reordering the children in DrawHomeContainerPage would remove the wrong view
                // here.
                this.industryResources.Children.RemoveAt(2);

                // On Android, resources are capped before sorting, unlike news, which sorts before
                // taking.
                if (Device.RuntimePlatform == Device.Android)
                {
                    //On Android we only need the top 5
                    l_OrderedResourceList = l_OrderedResourceList.Take(5).ToList();
                }

                var count = 0;
                // OrderBy is a stable sort, so resources with equal Order keep the order in which
                // they were received.
                foreach (var resource in l_OrderedResourceList.OrderBy(o => o.Order))
                {

                    count++;

                    // ClassId holds the Url text that the tap handler matches. Each card is 130
                    // wide and 150 high.
                    var frameMe = new Frame
                    {
                        ClassId = resource.Url.ToString(),
                        BackgroundColor = Color.White,
                        Margin = new Thickness(10, 0),
                        Padding = 0,
                        HasShadow = false,
                        HeightRequest = 150,
                        WidthRequest = 130,
                        Content = new Grid
                        {
                            Padding = 0,
                            Margin = 0,
                            RowDefinitions =
                            {
                                new RowDefinition { Height = 110 },
                                new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                            },
                        }
                    };

                    var img = new CachedImage
                    {
                        DownsampleToViewSize = true,
                        WidthRequest = 130,
                        HeightRequest = 130,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        Aspect = Aspect.AspectFit,
                        Margin = 0
                    };

                    ((Grid)frameMe.Content).Children.Add(img);

                    // A thumbnail takes precedence when present. Otherwise the lower-cased Type
                    // picks an embedded icon.
                    if (!string.IsNullOrWhiteSpace(resource.ThumbnailUrl))
                    {
                        img.Source = ImageSource.FromUri(new Uri(resource.ThumbnailUrl));
                    }
                    else
                        switch (resource.Type.ToLower())
                        {
                            case "url":
                                img.Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.BookUrl.png");
                                break;
                            case "pdf":
                            case "pdf prompt":
                            case "pdf readonly":
                                img.Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.BookPDF.png");
                                break;
                            case "bmp":
                            case "image":
                            case "jpeg":
                                img.Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.BookImage.png");
                                break;
                            case "csv":
                            case "xls":
                            case "xlsx":
                                img.Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.BookXLS.png");
                                break;
                            case "doc":
                            case "docx":
                                img.Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.BookDoc.png");
                                break;
                            case "ppt":
                            case "pptx":
                                img.Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.BookPPT.png");
                                break;
                            case "wav":
                            case "mp3":
                                img.Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.BookAudio.png");
                                break;
                            case "mov":
                            case "mp4":
                                img.Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.BookVideo.png");
                                break;
                            // Any type not listed above uses the folder icon.
                            default:
                                img.Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.BookFolder.png");
                                break;
                        }


                    ((Grid)frameMe.Content).Children.Add(new FontLabel
                    {
                        Text = resource.Description,
                        HorizontalTextAlignment = TextAlignment.Start,
                        TextColor = o_options.DarkerGrey,
                        FontFamily = o_options.TextFamilyBold,
                        FontSize = o_options.PrimaryTextSize,
                        Margin = new Thickness(10, 0),
                        MaxLines = 2,
                        LineBreakMode = LineBreakMode.TailTruncation
                    }, 0, 1);


                    // AutomationIds run land_ResourceItem1, land_ResourceItem2 and so on, in
                    // sorted order.
                    frameMe.AutomationId = "land_ResourceItem" + count.ToString();
                    bodyStack.Children.Add(frameMe);

                    frameMe.GestureRecognizers.Add(tap_ResourceItem);
                }

                // The scroller takes row 1 of the resources section, where the spinner was.
                this.industryResources.Children.Add(scrollContainer, 0, 1);
            });
        }

        /// <summary>
        /// Guard flag that is set for one second after a resource tap is accepted.
        /// </summary>
        bool ResourceTapped;

        /// <summary>
        /// Sets the bar colours, refuses when offline or within a second of the last accepted tap,
        /// builds placeholderData if needed, then finds the resource by the tapped frame's ClassId
        /// and opens it with its description and type.
        /// </summary>
        private void Tap_ResourceItem_Tapped(object sender, EventArgs e)
        {
            ((NavigationPage)Application.Current.MainPage).BarBackgroundColor = o_options.NavBarBackground; ((NavigationPage)Application.Current.MainPage).BarTextColor = o_options.NavBarText;

            if (settingsManager == null || settingsManager.InternetConnectionStatus() == "no connection")
            {
                DisplayAlert("Notice", "You must have internet connection to view Resources.", "Close");
                return;
            }

            //Stops more than 1 resources tapped
            if (ResourceTapped)
            {
                return;
            }
            // Further resource taps are ignored for one second after one is accepted.
            ResourceTapped = true;

            Frame fr_Sender = (Frame)sender;

            if (placeholderData == null)
            {
                placeholderData = new DataManager(_session, o_options, mu_Placeholder, null, null, _dataAccess);
            }

            // Resources are matched by Url through the frame's ClassId, and nothing opens if none
            // matches.
            var v_Resource = l_IndustryResources.FirstOrDefault(f => f.Url == fr_Sender.ClassId);

            if (v_Resource != null)
            {
                OpenBookshelfItem(placeholderData, v_Resource.Url, v_Resource.Description, v_Resource.Type);
            }

            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                ResourceTapped = false;
                return false;
            });
        }

        /// <summary>
        /// Opens a resource according to its file type and the platform. Images open as an HTML
        /// page with the image at full width. On Android, files other than videos and URLs open
        /// outside the app: PDFs by intent or a new page, everything else through the system.
        /// Remaining cases open in the system on Android and in a WebView page on iOS. dm must be
        /// non-null because its Options are read straight away.
        /// </summary>
        private void OpenBookshelfItem(DataManager dm, string Url, string Description, string resourceType = null)
        {
            // White grid holding a spinner until a web view reports Navigated.
            var openPage = new Grid { BackgroundColor = Color.White };
            var pageLoader = new ActivityIndicator
            {
                Color = dm.Options.ActivityIndicatorColor,
                IsVisible = true,
                IsEnabled = true,
                IsRunning = true,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            openPage.Children.Add(pageLoader, 0, 0);

            // Images are shown inside HTML at full width instead of in a native viewer, so they
            // are not resized.
            if (Url.GetFileType() == FileType.Image)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    //display images without resizing them
                    var html = "<html>" +
                               "<head>" +
                               "<style type=\"text/css\">" +
                               " html,body {" +
                               " margin:0; " +
                               "padding:0; " +
                               "background: #FFFFFF; " +
                               "color: #242424; " +
                               "font-size:13px; " +
                               "font-family: Verdana, Geneva, sans-serif; } </style>" +
                               "</head>" +
                               "<body>" +
                               "<div style=\"width:100%;text-align:center;\">" +
                               "<img style=\"width:100%;\" src=\"" + Bravatec.Xamarin.Forms.HelperMethods.GetUrl(Url) + "\" />" +
                               "</div></body></html>";

                    // The pushed page is titled with the resource description. ShowNavBarMenu
                    // decides whether it has a navigation bar.
                    var s = new ContentPage { Title = Description, BackgroundColor = dm.Options.PageBackground };

                    NavigationPage.SetHasNavigationBar(s, dm.Options.ShowNavBarMenu);

                    var wv = new CustomWKWebView
                    {
                        BackgroundColor = dm.Options.PageBackground,
                        IsVisible = true
                    };

                    openPage.Children.Add(wv, 0, 0);
                    wv.Navigated += (sender, e) =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // Navigated can fire more than once, and the loader is removed only
                            // the first time.
                            if (pageLoader == null || !openPage.Children.Contains(pageLoader))
                                return;
                            wv.IsVisible = true;
                            openPage.Children.Remove(pageLoader);
                        });
                    };

                    // HtmlWebViewSource loads the generated markup directly, with the image
                    // fetched from the resolved URL.
                    wv.Source = new HtmlWebViewSource { Html = html };
                    Navigation.PushAsync(s);

                    s.Content = wv;
                    Interlocked.Exchange(ref _isNavigating, 0);
                });
                return;
            }

            if (Device.RuntimePlatform == Device.Android)
            {
                // On Android, files other than video, URLs and images open outside the app and
                // return here. PDFs go through the device intent or the browser.
                if (Url.GetFileType() != FileType.Video && Url.GetFileType() != FileType.Url)
                {
                    if (Url.GetFileType() == FileType.Pdf)
                    {
                        var device = DependencyService.Get<IDevice>();

                        if (device != null)
                        {
                            // On older API levels, the storage permission is checked before the
                            // file is fetched through IntentDocument, which reports to
                            // IntentHandler.
                            if (device.OldAPILevel())
                            {
                                //if it's lower than 23, we need to ask for permissions first...
                                try
                                {
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        // The status is only checked here. When it is not granted,
                                        // the user is told storage access is needed and nothing
                                        // downloads.
                                        var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);

                                        if (status != PermissionStatus.Granted)
                                        {
                                            await DisplayAlert(HelperMethods.GetTranslationText("Need Access",dm), HelperMethods.GetTranslationText("This app requires access to storage in order to download files",dm), "OK");
                                        }
                                        else
                                        {
                                            //on older android we don't need to do this because we don't get directory views, we can only view by file name
                                            DependencyService.Get<IDevice>().IntentDocument(0, Url, IntentHandler,resourceType);
                                        }
                                    });
                                }
                                catch { }
                            }
                            else
                            {
                                // Spaces become %20 after the non-ASCII encoding. For example, "a
                                // b.pdf" becomes "a%20b.pdf".
                                Bravatec.Xamarin.Forms.HelperMethods.OpenLinkInNewPage(Url.EncodeNonAsciiCharacters().Replace(" ","%20"));
                            }
                        }
                        else
                        {
                            // With no IDevice service, the system opens the URL. It must be
                            // absolute, or the Uri constructor throws.
                            Device.OpenUri(new Uri(Url, UriKind.Absolute));
                        }
                    }
                    else
                    {
                        Device.OpenUri(new Uri(Url, UriKind.Absolute));
                    }

                    // All of Android's outside-the-app paths end here, before any page is built.
                    Interlocked.Exchange(ref _isNavigating, 0);
                    return;
                }

                
            }
            // Reached for images on no platform, for Android videos and URLs, and for every
            // non-image file elsewhere.
            Device.BeginInvokeOnMainThread(() =>
            {
                var s = new ContentPage { Title = Description, BackgroundColor = dm.Options.PageBackground };

                NavigationPage.SetHasNavigationBar(s, dm.Options.ShowNavBarMenu);

                // This branch holds on both mobile platforms, so the else below runs only on other
                // platforms.
                if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
                {
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        // Android hands the resolved URL to the system, and the page s is not
                        // pushed.
                        Device.OpenUri(new Uri(Bravatec.Xamarin.Forms.HelperMethods.GetUrl(Url)));
                    }
                    else
                    {
                        // iOS shows the resolved URL in a plain WebView page.
                        WebView wv = new WebView
                        {
                            BackgroundColor = dm.Options.PageBackground,
                            Source = Bravatec.Xamarin.Forms.HelperMethods.GetUrl(Url)
                        };

                        s.Content = wv;

                        Navigation.PushAsync(s);
                        
                    }
                }
                else
                {
                    //use normal webview
                    var pdfUrl = Bravatec.Xamarin.Forms.HelperMethods.GetUrl(Url);

                    // Files from this storage handler are downloaded and shown by the platform,
                    // while the page only shows a spinner.
                    if (pdfUrl.Contains("http://www.learning-content.example/SecureHandlers/AzureStorage.ashx"))
                    {
                        //this is a pdf file, download and view
                        DependencyService.Get<DownloadPDFFile>().RunThis(pdfUrl,resourceType);
                        // Storage-handler files show only a spinner page with the navigation bar
                        // hidden, while the platform download runs.
                        s.Content = new ActivityIndicator { Color = dm.Options.ActivityIndicatorColor, IsEnabled = true, IsRunning = true};
                        NavigationPage.SetHasNavigationBar(s, false);
                        Navigation.PushAsync(s);
                    }
                    else
                    {
                        //this is not a pdf or doc, view it in a page
                        var wv = new WebView
                        {
                            BackgroundColor = dm.Options.PageBackground,
                            IsVisible = true,
                            Source = pdfUrl
                        };

                        // The web view sits under the spinner in the same cell until Navigated
                        // removes the spinner.
                        openPage.Children.Add(wv, 0, 0);

                        //images show as white screen until forced default webview
                        //pdf sits as is
                        wv.Navigated += (sender, e) =>
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                if (pageLoader == null || !openPage.Children.Contains(pageLoader))
                                    return;
                                wv.IsVisible = true;
                                openPage.Children.Remove(pageLoader);
                            });
                        };

                        s.Content = openPage;
                        Navigation.PushAsync(s);
                    }
                }


                // Runs after every branch of the posted action.
                Interlocked.Exchange(ref _isNavigating, 0);

            });

        }

        /// <summary>
        /// Download callback passed to IntentDocument. It records the file once the download has
        /// completed or failed. On failure it starts deleting the file without awaiting the
        /// deletion, and still records it.
        /// </summary>
        void IntentHandler(DownloadEventArgs downloadArgs)
        {
            // Ignores progress events: the handler acts only when the download has completed or
            // has failed.
            if (downloadArgs == null || (!downloadArgs.Complete && downloadArgs.Exception == null)) return;
            if (downloadArgs.Exception != null)
                downloadArgs.File.DeleteAsync();

            _filesToRemoveOnAppearing.Add(downloadArgs.File);
        }

        /// <summary>
        /// Returning true consumes the hardware back button, so Android's back button never leaves
        /// this page.
        /// </summary>
        protected override bool OnBackButtonPressed() {
            return true;
        }

        /// <summary>
        /// Login page passed to the constructor. NavigateToAccounts calls it for the token login.
        /// </summary>
        Login login;

    }
}
