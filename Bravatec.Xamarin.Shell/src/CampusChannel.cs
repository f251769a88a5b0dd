/*
 * Builds the on-screen body of one campus channel as a Grid. The constructor finds the channel by
 * case-insensitive name, gives the grid one star-sized row and calls DrawContent once. DrawContent
 * picks a single layout from the kinds of widget the channel holds, checked in a fixed order:
 * Legacy pages, then Discover, then LearningJourney, and otherwise a vertical scroll of slider
 * strips followed by a tile grid. The slider and tile helpers append their views to a shared
 * StackLayout, and the tile layout's row and column bookkeeping decides where each tile lands. The
 * tablet flag is read once per instance and steers sizes in every helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Essentials;

using Bravatec.Core;
using Bravatec.Core.Interfaces;
using Bravatec.Core.Interfaces.Api;
using Bravatec.Core.Interfaces.Api.Campus;
using Bravatec.Core.Models;
using Bravatec.Core.Models.Api;
using Bravatec.Core.Models.Api.Campus;
using Bravatec.Core.Models.Api.Campus.Widget;
using Widget = Bravatec.Core.Models.Api.Campus.Widget;
using Widgets = Bravatec.Xamarin.Shell.Controls.Widgets;
namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// The control is itself the grid that holds the channel content, so callers place an instance
    /// directly into their own layout.
    /// </summary>
    public class CampusChannel : Grid
    {
        /// <summary>
        /// Passed to each child control this class builds, and supplies the font families and sizes
        /// used in the news popover.
        /// </summary>
        private DataManager dataManager;

        /// <summary>
        /// Name requested by the caller; compared case-insensitively against each channel's Name.
        /// </summary>
        string CurrentChannel = "";

        List<Channel> l_Channels = new List<Channel>();
        /// <summary>
        /// Null when no channel name matches, in which case DrawContent throws on first use and its
        /// catch leaves the grid empty.
        /// </summary>
        Channel ch_CurrentChannel;

        Bravatec.Xamarin.Shell.Classes.Api api = new Bravatec.Xamarin.Shell.Classes.Api();
        
        /// <summary>
        /// Alias of this, so every Children.Add and RowDefinitions change lands on the control
        /// itself.
        /// </summary>
        Grid g_Body;
        /// <summary>
        /// Evaluated once when the instance is created, not on later resizes. If MainPage is null
        /// the lifted comparison yields false, so the phone layout is used; a main page 768 wide
        /// gives the tablet layout.
        /// </summary>
        bool b_TabletView = Application.Current.MainPage?.Width > 500 ? true : false;

        /// <summary>
        /// Fields must be assigned before DrawContent runs, because it reads ch_CurrentChannel and
        /// dataManager.
        /// </summary>
        public CampusChannel(DataManager _dataManager, string _Channel, List<Channel> _Channels)
        {
            dataManager = _dataManager;

            CurrentChannel = _Channel;

            l_Channels = _Channels;

            // With duplicate names the first match wins. A channel whose Name is null makes
            // ToLower throw here, outside DrawContent's catch.
            ch_CurrentChannel = l_Channels.FirstOrDefault(t => t.Name.ToLower() == CurrentChannel.ToLower());

            g_Body = this;

            // Row 0 holds whichever view DrawContent adds; the news branch inserts an extra header
            // row above it.
            g_Body.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });

            DrawContent();
        }

        /// <summary>
        /// Branches are tried in priority order and only one runs, so a channel holding both Legacy
        /// and Discover widgets shows only the Legacy page. Any exception is caught and discarded,
        /// leaving whatever children were already added.
        /// </summary>
        void DrawContent()
        {
            try
            {

                // The branch triggers if any child is Legacy, but the page is read from the first
                // child, so a channel whose first child is another type hits an invalid cast and
                // the outer catch leaves the body empty.
                if (ch_CurrentChannel.Children.Count(w => w is Legacy) > 0)
                {
                    if (ch_CurrentChannel.Children.FirstOrDefault() == null) return;

                    // The page string is matched by lowercase substring in the order stats, news,
                    // bookshelf, default, messages; the first hit wins, and a page matching none
                    // of them adds nothing.
                    Legacy currentWidget = (Legacy)ch_CurrentChannel.Children[0];

                    // Draw page based on old legacy pages

                    if (currentWidget.Page.ToLower().Contains("stats"))
                    {
                        // IMPORTANT: We need to pass the MultiUser ID for this page unlike the stats on the "Profile" page. This makes
                        // this a compromised profile page view, however the page will work as its essentially the same code but
                        // targeting a different user.

                        // Need to find the latest instance of the menu in the stack, it is possible another legacy menu item is
                        // in the stack but is NOT really an instance of the menu. Otherwise we get a null exception here.
                        var m = (Bravatec.Xamarin.Forms.Menu.Menu)Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault(l => l is Bravatec.Xamarin.Forms.Menu.Menu);

                        // m is the topmost Menu in the navigation stack, or null if none is
                        // present; it is passed through unchanged.
                        Controls.Legacy.DrawMyStats content = new Controls.Legacy.DrawMyStats(dataManager, m, dataManager.MultiUser.MultiUserId);

                        g_Body.Children.Add(content, 0, 0);
                    }
                    else if (currentWidget.Page.ToLower().Contains("news"))
                    {
                        // Inserting at index 0 pushes the star row down to index 1, which is why
                        // the news content is added to row 1 instead of row 0.
                        g_Body.RowDefinitions.Insert(0, new RowDefinition() { Height = new GridLength(70, GridUnitType.Absolute) });

                        // Add tag names popover
                        Grid g_TagPopover = new Grid { HeightRequest = 100, WidthRequest = 260, BackgroundColor = Color.Transparent, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, IsVisible = false };

                        // Semi-transparent full-body overlay, hidden until shown by other code; a
                        // tap on it hides both itself and the tag popover.
                        BoxView bv_PopupOverlay = new BoxView { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.FromRgba(0, 0, 0, .5), IsVisible = false };
                        // The command closes over both local views, so the tap always hides the
                        // same overlay and popover instances that are passed to DrawNews.
                        bv_PopupOverlay.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => {

                            g_TagPopover.IsVisible = false;
                            bv_PopupOverlay.IsVisible = false;

                        })});

                        // The two column widths, 100 and 160, add up to the popover's WidthRequest
                        // of 260.
                        g_TagPopover.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100, GridUnitType.Absolute) });
                        g_TagPopover.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(160, GridUnitType.Absolute) });

                        // Star weights 5:2:3 split the 100-unit popover height into rows of about
                        // 50, 20 and 30.
                        g_TagPopover.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(5, GridUnitType.Star) });
                        g_TagPopover.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(2, GridUnitType.Star) });
                        g_TagPopover.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(3, GridUnitType.Star) });

                        // Tag date
                        g_TagPopover.Children.Add(new BoxView { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.Fill, BackgroundColor = Color.White, CornerRadius = 4 }, 0, 2, 0, 3);
                        // An 80-square box with corner radius 40 draws a circle in the left
                        // column, spanning all three rows behind the date label added next.
                        g_TagPopover.Children.Add(new BoxView { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, BackgroundColor = Color.FromHex("152835"), CornerRadius = 40, HeightRequest = 80, WidthRequest = 80, Margin = new Thickness(10) }, 0, 1, 0, 3);
                        // This label shares the circle's cell and is added after it, so it draws
                        // on top of the circle.
                        g_TagPopover.Children.Add(new Label { VerticalOptions = LayoutOptions.CenterAndExpand, VerticalTextAlignment = TextAlignment.Center, FontFamily = dataManager.Options.TextFamilyBold, FontSize = dataManager.Options.LargeTextSize, HorizontalOptions = LayoutOptions.Fill, HorizontalTextAlignment = TextAlignment.Center, Margin = new Thickness(10), TextColor = Color.White }, 0, 1, 0, 3);

                        // Tag name
                        g_TagPopover.Children.Add(new Label { VerticalOptions = LayoutOptions.CenterAndExpand, VerticalTextAlignment = TextAlignment.Center, FontFamily = dataManager.Options.TextFamilyBold, FontSize = dataManager.Options.PrimaryTextSize, HorizontalOptions = LayoutOptions.Fill, Margin = new Thickness(5, 5, 5, 0), MaxLines = 2 }, 1, 0);

                        // Tag details
                        g_TagPopover.Children.Add(new Label { VerticalOptions = LayoutOptions.CenterAndExpand, VerticalTextAlignment = TextAlignment.Start, FontFamily = dataManager.Options.TextFamily, FontSize = dataManager.Options.PrimaryTextSize, HorizontalOptions = LayoutOptions.Fill, Margin = new Thickness(5, 0), MaxLines = 1 }, 1, 1);

                        // Tag details
                        g_TagPopover.Children.Add(new Label { VerticalOptions = LayoutOptions.CenterAndExpand, VerticalTextAlignment = TextAlignment.Start, FontFamily = dataManager.Options.TextFamily, FontSize = dataManager.Options.PrimaryTextSize, HorizontalOptions = LayoutOptions.Fill, Margin = new Thickness(5, 0, 5, 5), MaxLines = 1 }, 1, 2);

                        // DrawNews receives the body grid, this control, the overlay and the
                        // popover so it can reach them after construction.
                        var content = new Controls.DrawNews(dataManager, g_Body, this, 0, bv_PopupOverlay, g_TagPopover);

                        // Row 1 is the star row; row 0 is the 70-unit header added above.
                        g_Body.Children.Add(content, 0, 1);
                        // The overlay and popover span every row and are added after the content,
                        // so they draw above it.
                        g_Body.Children.Add(bv_PopupOverlay, 0, 1, 0, g_Body.RowDefinitions.Count);
                        g_Body.Children.Add(g_TagPopover, 0, 1, 0, g_Body.RowDefinitions.Count);
                    }
                    else if (currentWidget.Page.ToLower().Contains("bookshelf"))
                    {
                        // Same topmost-Menu lookup as the stats branch; m may be null.
                        var m = (Bravatec.Xamarin.Forms.Menu.Menu)Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault(l => l is Bravatec.Xamarin.Forms.Menu.Menu);

                        Controls.Legacy.DrawBookshelf content = new Controls.Legacy.DrawBookshelf(dataManager, 0, m);

                        g_Body.Children.Add(content, 0, 0);
                    }
                    else if (currentWidget.Page.ToLower().Contains("default"))
                    {
                        var m = (Bravatec.Xamarin.Forms.Menu.Menu)Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault(l => l is Bravatec.Xamarin.Forms.Menu.Menu);

                        // The second argument is passed as null here, unlike the other legacy
                        // pages.
                        Controls.Legacy.DrawLegacyCourses content = new Controls.Legacy.DrawLegacyCourses(dataManager, null, m);

                        g_Body.Children.Add(content, 0, 0);
                    }
                    else if (currentWidget.Page.ToLower().Contains("messages"))
                    {
                        Controls.Legacy.DrawMessages content = new Controls.Legacy.DrawMessages(dataManager, 0);

                        // The body height is pinned to the main page height at draw time and does
                        // not follow later size changes.
                        g_Body.HeightRequest = Application.Current.MainPage.Height;
                        g_Body.Children.Add(content, 0, 0);
                    }

                }
                else if (ch_CurrentChannel.Children.Count(w => w is Discover) > 0)
                {
                    // Discover content is wrapped in a vertical scroll so that reaching the bottom
                    // can request more results.
                    ScrollView sv_DiscoverScroller = new ScrollView { Orientation = ScrollOrientation.Vertical };

                    var discoverWidget = (Discover)ch_CurrentChannel.Children.FirstOrDefault(t => t is Discover);

                    var content = new Widgets.Discover(dataManager, g_Body, discoverWidget);

                    sv_DiscoverScroller.Content = content;

                    // Captured by the Scrolled handler below; it stays in this method's closure
                    // and is shared by every Scrolled event of this scroller.
                    bool b_LoadingResults = false;

                    sv_DiscoverScroller.Scrolled += (sender, e) =>
                    {
                        var displayInfo = DeviceDisplay.MainDisplayInfo;

                        if (!b_LoadingResults)
                        {

                            ScrollView s = (ScrollView)sender;

                            // Fires once the view is within 50 units of the bottom: with content
                            // 2000 tall and a viewport of 800, loading starts when ScrollY exceeds
                            // 1150.
                            if (s.ScrollY > (s.ContentSize.Height - s.Height - 50))
                            {
                                // Rechecked so the flag is set right before loading, even though
                                // the outer check already passed.
                                if (!b_LoadingResults)
                                {
                                    b_LoadingResults = true;

                                    if (content != null)
                                    {
                                        content.DrawDiscover(false);

                                        // The flag clears one second later whether or not loading
                                        // has finished, so at most one load starts per second;
                                        // returning false makes the timer fire only once.
                                        Device.StartTimer(TimeSpan.FromSeconds(1.0), () =>
                                        {
                                            b_LoadingResults = false;

                                            return false;
                                        });
                                    }
                                }
                            }
                        }
                    };

                    g_Body.Children.Add(sv_DiscoverScroller, 0, 0);
                }
                else if (ch_CurrentChannel.Children.Count(w => w is LearningJourney) > 0)
                {
                    var learningJourneyWidget = (LearningJourney)ch_CurrentChannel.Children.FirstOrDefault(t => t is LearningJourney);

                    // The learning journey view gets a white background and fills the single star
                    // row.
                    Widgets.LearningJourneys content = new Widgets.LearningJourneys(dataManager, g_Body, learningJourneyWidget) { BackgroundColor = Color.White, VerticalOptions = LayoutOptions.FillAndExpand };

                    g_Body.Children.Add(content, 0, 0);
                }
                else
                {
                    // Fallback layout: slider strips first, then the tile grid, stacked vertically
                    // inside one scroll view.
                    ScrollView sv_Main = new ScrollView { Orientation = ScrollOrientation.Vertical };
                    StackLayout sl_Tiles = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand };

                    // UserProgress and List widgets share one slider strip, in the order they
                    // appear in the channel.
                    if (ch_CurrentChannel.Children.Count(t => t is UserProgress || t is Widget.List) > 0)
                    {
                        DrawSliderWidgets(ch_CurrentChannel.Children.Where(t => t is UserProgress || t is Widget.List).ToList(), sl_Tiles);
                    }

                    // Check for reports to display
                    try
                    {
                        // Reports get their own strip inside a separate try, so a failure here
                        // still lets the tiles below be drawn.
                        if (ch_CurrentChannel.Children.Count(t => t is Report) > 0)
                        {
                            DrawSliderWidgets(ch_CurrentChannel.Children.Where(t => t is Report).ToList(), sl_Tiles);
                        }
                    }
                    catch (System.Exception re)
                    {
                        var rea = re.ToString();
                    }

                    if (ch_CurrentChannel.Children.Count(t => t is Widget.Tile) > 0)
                    {
                        // The flag passed is true only when a strip was already added and the
                        // channel has more than one child; DrawTilesV3 can still switch to two
                        // columns on its own.
                        DrawTilesV3(ch_CurrentChannel.Children.Where(t => t is Widget.Tile).ToList(), sl_Tiles, sl_Tiles.Children.Count > 0 && ch_CurrentChannel.Children.Count > 1);
                    }

                    sv_Main.Content = sl_Tiles;
                    g_Body.Children.Add(sv_Main, 0, 0);
                }
            }
            catch (Exception ex)
            {
                var test = ex.ToString();
            }
        }

        /// <summary>
        /// Each call builds one independent strip. On a tablet the cards sit side by side in a
        /// horizontal scroll; on a phone they are pages of a carousel with a row of dot buttons
        /// that mirror and drive the selected page.
        /// </summary>
        void DrawSliderWidgets(List<IChannelObject> SliderWidgetList, StackLayout sl_Tiles)
        {
            // These defaults are replaced in one branch below; the other branch's instances are
            // never added to the page.
            Bravatec.Xamarin.Forms.Controls.CarouselLayout cv_MainScroller = new Bravatec.Xamarin.Forms.Controls.CarouselLayout();

            ScrollView sv_DiscoverScroller = new ScrollView();
            StackLayout sl_SortedChannels = new StackLayout();

            // Shared by the carousel's Scrolled handler and every dot's Clicked handler, so both
            // agree on which page is selected.
            int i_SelectedTab = 0;

            StackLayout sl_Dots = new StackLayout { HeightRequest = 50, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, Orientation = StackOrientation.Horizontal };

            if (b_TabletView)
            {
                sl_SortedChannels = new StackLayout { Orientation = StackOrientation.Horizontal, BackgroundColor = Color.Transparent };

                sv_DiscoverScroller = new ScrollView { BackgroundColor = Color.Transparent, HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 400, Orientation = ScrollOrientation.Horizontal, Content = sl_SortedChannels, HorizontalScrollBarVisibility = ScrollBarVisibility.Never, VerticalScrollBarVisibility = ScrollBarVisibility.Never, Margin = 0, AutomationId = "Campus Channels Headers Scroll"};

                sl_Tiles.Children.Add(sv_DiscoverScroller);
            }
            else
            {
                cv_MainScroller = new Bravatec.Xamarin.Forms.Controls.CarouselLayout { BackgroundColor = Color.Transparent, HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 400, HorizontalScrollBarVisibility = ScrollBarVisibility.Never, VerticalScrollBarVisibility = ScrollBarVisibility.Never, Padding = 0 };
                // Repaints the dots only when the carousel's SelectedIndex differs from the stored
                // tab, so ordinary scroll events between pages do no work.
                cv_MainScroller.Scrolled += (object sender, ScrolledEventArgs e) => {

                    if (i_SelectedTab != cv_MainScroller.SelectedIndex)
                    {
                        i_SelectedTab = cv_MainScroller.SelectedIndex;

                        for (int cs = 0; cs < sl_Dots.Children.Count; cs++)
                        {
                            var btn_dot = sl_Dots.Children[cs] as Button;

                            // The selected dot is dark and the rest light; this colour also serves
                            // as the selection test in the click handler.
                            btn_dot.BackgroundColor = cs == i_SelectedTab ? Color.FromHex("3F3D56") : Color.FromHex("E6E5F2");
                        }

                    }
                };

                sl_Tiles.Children.Add(cv_MainScroller);
                sl_Tiles.Children.Add(sl_Dots);
            }

            for (int i = 0; i < SliderWidgetList.Count; i++)
            {
                var a = SliderWidgetList[i];

                try
                {

                    Bravatec.Xamarin.Forms.CustomFrame sd = null;
                    // Picks the widget's platform entry named exactly "Mobile" and casts it to the
                    // mobile platform type.
                    Bravatec.Core.Models.Api.Campus.Widget.Platform.Mobile objPlatform = (Bravatec.Core.Models.Api.Campus.Widget.Platform.Mobile)((Widget.Base)a).Platforms.FirstOrDefault(t => t.Name == "Mobile");

                    // The view type is resolved by reflection from the platform's Namespace, Class
                    // and Assembly, and its constructor must accept (DataManager, widget). Any
                    // exception while resolving or constructing is caught below and that widget is
                    // skipped.
                    sd = (Bravatec.Xamarin.Forms.CustomFrame)Activator.CreateInstance(
                            Type.GetType($"{objPlatform?.Namespace}.{objPlatform?.Class}, {objPlatform?.Assembly}"), new object[] { dataManager, a });

                    if (sd != null)
                    {
                        sd.BackgroundColor = Color.White;
                        sd.Padding = new Thickness(0, 0);
                        sd.HorizontalOptions = LayoutOptions.FillAndExpand;
                        // Card height is 450 on a tablet and 380 on a phone.
                        sd.HeightRequest = b_TabletView ? 450 : 380;
                        sd.IsClippedToBounds = true;
                        sd.CornerRadius = 3;
                        sd.Margin = new Thickness(10, 6, 10, 6);

                        if (b_TabletView)
                        {
                            sd.WidthRequest = 400;
                            // On a tablet the card gets a fixed width of 400 and no vertical
                            // margin, so several cards line up across the horizontal scroll.
                            sd.Margin = new Thickness(10, 0, 10, 0);

                            sl_SortedChannels.Children.Add(sd);
                        } else {
                            // Each card is wrapped in its own Grid, which becomes one page of the
                            // carousel.
                            var g_SCInner = new Grid();
                            g_SCInner.Children.Add(sd);

                            cv_MainScroller.Children.Add(g_SCInner);

                        }
                    }
                }
                catch (Exception khj)
                {
                    var rda = khj.ToString();
                }

            }

            // Dots are made after the loop so their count equals the number of carousel pages that
            // were actually created.
            if (!b_TabletView)
            {
                // create the selector buttons
                if (sl_Dots.Children.Count <= 0)
                {
                    for (int cs = 0; cs < cv_MainScroller.Children.Count; cs++)
                    {
                        // A per-iteration copy; capturing cs directly would leave every handler
                        // with the loop's final value.
                        int index = cs;

                        Button dot = new Button { CornerRadius = Convert.ToInt32(6), HeightRequest = 12, WidthRequest = 12, BackgroundColor = cs == i_SelectedTab ? Color.FromHex("3F3D56") : Color.FromHex("E6E5F2"), Margin = new Thickness(5, 0), VerticalOptions = LayoutOptions.Center, AutomationId = "Campus_WidgetDots" };
                        dot.Clicked += (sender, e) => {

                            // Clicking the dot that is already selected does nothing; selection is
                            // detected by the dot's colour.
                            if (dot.BackgroundColor != Color.FromHex("3F3D56"))
                            {
                                var c = cv_MainScroller.Children[index];

                                // On iOS the carousel always scrolls to the chosen page; elsewhere
                                // it scrolls only when the carousel is not focused. Both paths
                                // then update SelectedIndex.
                                if (Device.RuntimePlatform == Device.iOS)
                                {
                                    cv_MainScroller.ScrollToAsync(c, ScrollToPosition.Center, true);

                                    i_SelectedTab = index;

                                    cv_MainScroller.SelectedIndex = i_SelectedTab;
                                }
                                else
                                {
                                    if (!cv_MainScroller.IsFocused)
                                    {
                                        cv_MainScroller.ScrollToAsync(c, ScrollToPosition.Center, true);
                                    }

                                    i_SelectedTab = index;

                                    cv_MainScroller.SelectedIndex = i_SelectedTab;
                                }

                                // Repaints every dot so only the newly selected index shows the
                                // dark colour.
                                for (int ds = 0; ds < sl_Dots.Children.Count; ds++)
                                {
                                    var btn_dot = sl_Dots.Children[ds] as Button;

                                    btn_dot.BackgroundColor = ds == i_SelectedTab ? Color.FromHex("3F3D56") : Color.FromHex("E6E5F2");
                                }
                            }
                        };

                        sl_Dots.Children.Add(dot);
                    }
                }
            }
        }

        /// <summary>
        /// Places tiles in a one- or two-column grid in list order, filling each row left to right
        /// before starting the next.
        /// </summary>
        void DrawTiles(List<IChannelObject> list, StackLayout sl_Tiles, bool TwoColumns)
        {
            int i_ColumnNumber = TwoColumns ? 2 : 1;

            Grid g_GridForTiles = new Grid();

            for (int i = 0; i < i_ColumnNumber; i++)
            {
                g_GridForTiles.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            }

            // In two columns every row has this fixed height: 400 on a tablet, 200 on a phone.
            int l_RowHeight = b_TabletView ? 400 : 200;

            int i_RowNumber = -1;
            
            int i_NextColumn = 0;
            int i_NextRow = 0;
            int id_TimeId = 0;

            foreach (IChannelObject child in list)
            {
                // i_NextRow counts tiles placed, so in two columns tiles 0, 1, 2, 3 land at (col
                // 0, row 0), (1, 0), (0, 1), (1, 1).
                i_NextColumn = i_NextRow % i_ColumnNumber;

                // A new row is created only when a tile starts in column 0.
                if (i_NextColumn == 0)
                {
                    if (TwoColumns)
                        g_GridForTiles.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(l_RowHeight, GridUnitType.Absolute) });
                    else
                        g_GridForTiles.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });

                    i_RowNumber++;
                }

                var ti_Current = (Widget.Tile)child;

                var windowWidth = Application.Current.MainPage.Width - 20;

                double t_width = 0;

                if (TwoColumns)
                {
                    // In two columns the size handed to the tile equals the fixed row height.
                    t_width = l_RowHeight;
                }
                else
                {
                    // One-column size comes from the tile's span ratio: a page 400 wide gives 380,
                    // and Rowspan 2 with Colspan 5 yields 380 × 2 / 10 = 76.
                    t_width = windowWidth * ti_Current.Rowspan / (ti_Current.Colspan * 2);
                }

                // id_TimeId is passed by reference, so one counter is shared by every tile built
                // in this call.
                var test = new Widgets.Tile(dataManager, ti_Current, t_width, windowWidth, ref id_TimeId)
                {
                    IsClippedToBounds = true,
                    Margin = new Thickness(10, 5),
                    Padding = 0,
                    CornerRadius = new CornerRadius(Device.RuntimePlatform == Device.iOS ? 10 : 30),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HasShadow = false,
                    BorderColor = Color.Transparent,
                };

                g_GridForTiles.Children.Add(test, i_NextColumn, i_RowNumber);

                i_NextRow++;
            }

            sl_Tiles.Children.Add(g_GridForTiles);
        }

        /// <summary>
        /// Two-column grid in which a wide tile (Colspan above 4) spans both columns and a tall
        /// tile (Rowspan above 4) spans two rows.
        /// </summary>
        void DrawTilesV2(List<IChannelObject> list, StackLayout sl_Tiles, bool TwoColumns)
        {
            // Cycle through list first to see if we need a 2 column layout for all tiles aka. colspan < 5
            foreach (IChannelObject child in list)
            {
                // A single tile narrower than 5 switches the whole grid to two columns, whatever
                // the caller passed.
                Widget.Tile t = (Widget.Tile)child;

                if (t.Colspan < 5)
                {
                    TwoColumns = true;
                    break;
                }
            }

            int i_ColumnNumber = TwoColumns ? 2 : 1;

            Grid g_GridForTiles = new Grid();

            for (int i = 0; i < i_ColumnNumber; i++)
            {
                g_GridForTiles.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            }

            int l_RowHeight = b_TabletView ? 400 : 200;

            int i_RowNumber = -1;

            int i_NextColumn = 0;
            int i_NextRow = 0;
            int id_TimeId = 0;

            // Set after a tall tile is placed so that the next tile adds an extra row and advances
            // the row counter past it.
            bool b_TwoColumns = false;

            // Set after a wide tile so that the following tile is forced back to column 0.
            bool b_NextIfStatement = false;
            foreach (IChannelObject child in list)
            {
                i_NextColumn = i_NextRow % i_ColumnNumber;

                if (b_NextIfStatement)
                {
                    i_NextColumn = 0;
                    b_NextIfStatement = false;
                }

                var ti_Current = (Widget.Tile)child;

                if (i_NextColumn == 0)
                {
                    // In two columns a narrow or tall tile starting a row gets a fixed-height row;
                    // otherwise the row is sized to its content.
                    if (TwoColumns && ti_Current.Colspan < 5)
                        g_GridForTiles.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(l_RowHeight, GridUnitType.Absolute) });
                    else if (TwoColumns && ti_Current.Rowspan > 4)
                        g_GridForTiles.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(l_RowHeight, GridUnitType.Absolute) });
                    else
                        g_GridForTiles.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });

                    i_RowNumber++;
                }
                else if (TwoColumns && ti_Current.Rowspan > 4)
                {
                    g_GridForTiles.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(l_RowHeight, GridUnitType.Absolute) });
                }

                bool b_SpanBothColumns = false;

                var windowWidth = Application.Current.MainPage.Width - 20;
                double t_width = 0;

                if (TwoColumns)
                {
                    t_width = l_RowHeight;
                    if (ti_Current.Colspan > 4)
                    {
                        b_SpanBothColumns = true;

                        // When the previous tile was tall, one extra row is added and the row
                        // counter moves past both rows it occupied.
                        if (b_TwoColumns)
                        {
                            g_GridForTiles.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(l_RowHeight, GridUnitType.Absolute) });
                            i_RowNumber++;
                            i_RowNumber++;
                        }
                    }
                }
                else
                {
                    t_width = windowWidth * ti_Current.Rowspan / (ti_Current.Colspan * 2);
                }

                var test = new Widgets.Tile(dataManager, ti_Current, t_width, windowWidth, ref id_TimeId)
                {
                    IsClippedToBounds = true,
                    Margin = new Thickness(10, 5),
                    Padding = 0,
                    CornerRadius = new CornerRadius(Device.RuntimePlatform == Device.iOS ? 10 : 30),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HasShadow = false,
                    BorderColor = Color.Transparent,
                };

                if (TwoColumns)
                {
                    // Wide tiles end at column 2 to span both columns; tall tiles end two rows
                    // below their start.
                    g_GridForTiles.Children.Add(test, i_NextColumn, b_SpanBothColumns ? 2 : i_NextColumn + 1, i_RowNumber, i_RowNumber + (ti_Current.Rowspan > 4 ? 2 : 1));

                    i_NextRow++;
                    if (b_TwoColumns)
                    {
                        b_TwoColumns = false;

                        i_NextRow++;

                        i_RowNumber++;
                    }

                    // A wide tile bumps the tile counter so the next tile's column comes out
                    // right, and the flag pins that tile to column 0.
                    if (TwoColumns && ti_Current.Colspan > 4)
                    {
                        b_NextIfStatement = true;
                        i_NextRow++;
                    }

                    if (ti_Current.Rowspan > 4)
                    {
                        b_TwoColumns = true;
                    }
                }
                else
                {
                    g_GridForTiles.Children.Add(test, i_NextColumn, i_RowNumber);
                }
            }

            sl_Tiles.Children.Add(g_GridForTiles);
        }

        /// <summary>
        /// Builds the tile grid for the fallback layout. Tiles are measured in unit rows of 100
        /// (tablet) or 50 (phone), and a tile occupies Rowspan unit rows. In two columns, narrow
        /// tiles fill a band column by column, while a wide tile closes the band and takes a
        /// full-width row of its own.
        /// </summary>
        void DrawTilesV3(List<IChannelObject> list, StackLayout sl_Tiles, bool TwoColumns)
        {
            // Cycle through list first to see if we need a 2 column layout for all tiles aka. colspan < 5
            foreach (IChannelObject child in list)
            {
                // A single tile narrower than 5 switches the whole grid to two columns, whatever
                // the caller passed.
                Widget.Tile t = (Widget.Tile)child;

                if (t.Colspan < 5)
                {
                    TwoColumns = true;
                    break;
                }
            }

            int i_ColumnNumber = TwoColumns ? 2 : 1;

            Grid g_GridForTiles = new Grid();

            for (int i = 0; i < i_ColumnNumber; i++)
            {
                g_GridForTiles.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            }

            int i_RowHeight = b_TabletView ? 100 : 50;

            int i_RowNumber = -1;

            int i_NextColumn = 0;
            int id_TimeId = 0;

            // True when the next narrow tile begins a new band: the left column is filled first
            // and the following tiles go to the right until it catches up.
            bool b_NextIsFirstColumn = true;

            // Next free unit row in the left and right column of the current band.
            int i_CurRow1 = -1;
            int i_CurRow2 = -1;

            foreach (IChannelObject child in list)
            {
                Widget.Tile ti_Current;

                // A child that is not a Tile is skipped instead of ending the loop.
                try { ti_Current = (Widget.Tile)child; }
                catch { continue; }

                if (TwoColumns) {

                    // A wide tile gets one auto-height row spanning both columns, with height unit
                    // × Rowspan and width page width minus 20, and any open band ends.
                    if (ti_Current.Colspan > 4)    //  if wide widget aka. Promo / Course Feeds
                    {
                        i_NextColumn = 0;

                        g_GridForTiles.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });

                        i_RowNumber++;

                        i_CurRow1 = i_CurRow2 = i_RowNumber + 1;

                        double windowWidth = Application.Current.MainPage.Width - 20;
                        double widgetHeight = i_RowHeight * ti_Current.Rowspan;


                        Widgets.Tile widget = new Widgets.Tile(dataManager, ti_Current, widgetHeight, windowWidth, ref id_TimeId)
                        {
                            IsClippedToBounds = true,
                            Margin = new Thickness(10, 5),
                            Padding = 0,
                            CornerRadius = new CornerRadius(Device.RuntimePlatform == Device.iOS ? 10 : 30),
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            HasShadow = false,
                            BorderColor = Color.Transparent,
                        };

                        g_GridForTiles.Children.Add(widget, i_NextColumn, 2, i_RowNumber, i_RowNumber + 1);

                        b_NextIsFirstColumn = true;

                        continue;
                    }

                    int rowToInsert;

                    double currentWindowWidth;
                    double currentWidgetHeight;

                    Widgets.Tile currentWidget;

                    // A new band adds Rowspan unit rows for the left tile. On a phone, starting
                    // with nothing placed, a Rowspan 4 tile adds rows 0–3 and sets both column
                    // cursors to 0.
                    if (b_NextIsFirstColumn)
                    {
                        i_CurRow1 = i_CurRow2 = i_RowNumber + 1;

                        for (int k = 0; k < ti_Current.Rowspan; k++)
                        {
                            g_GridForTiles.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(i_RowHeight, GridUnitType.Absolute) });

                            i_RowNumber++;
                        }

                        i_NextColumn = 0;
                        b_NextIsFirstColumn = false;
                    }

                    // Continuing that example, a Rowspan 2 tile goes to the right column at row 0
                    // and a second Rowspan 2 tile at row 2; the right cursor then reaches 4, equal
                    // to the left, and the next narrow tile opens a new band.
                    rowToInsert = 0;

                    if (i_NextColumn == 0)
                        rowToInsert = i_CurRow1;
                    else
                    {
                        rowToInsert = i_CurRow2;

                        // If the right column would grow past the left, the missing unit rows are
                        // added: left Rowspan 2 and right Rowspan 4 adds 2 rows, and the band ends
                        // at row 4.
                        if (i_CurRow2 + ti_Current.Rowspan > i_CurRow1)
                        {
                            int missingRows = i_CurRow2 + ti_Current.Rowspan - i_CurRow1;

                            for (int m = 0; m < missingRows; m++)
                            {
                                g_GridForTiles.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(i_RowHeight, GridUnitType.Absolute) });

                                i_RowNumber++;
                            }
                        }
                    }

                    // A narrow tile is sized to half the page width minus 20, and its height is
                    // one unit row per Rowspan.
                    currentWindowWidth = Application.Current.MainPage.Width / 2 - 20;
                    currentWidgetHeight = i_RowHeight * ti_Current.Rowspan;

                    currentWidget = new Widgets.Tile(dataManager, ti_Current, currentWidgetHeight, currentWindowWidth, ref id_TimeId)
                    {
                        IsClippedToBounds = true,
                        Margin = new Thickness(10, 5),
                        Padding = 0,
                        CornerRadius = new CornerRadius(Device.RuntimePlatform == Device.iOS ? 10 : 30),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        HasShadow = false,
                        BorderColor = Color.Transparent,
                    };

                    // The tile spans one column and Rowspan unit rows from the chosen cursor.
                    g_GridForTiles.Children.Add(currentWidget, i_NextColumn, i_NextColumn + 1, rowToInsert, rowToInsert + ti_Current.Rowspan);

                    // Only the first narrow tile of a band uses the left column; i_NextColumn
                    // stays at 1 for every later tile until a new band resets it.
                    if (i_NextColumn == 0)
                    {
                        i_CurRow1 = i_CurRow1 + ti_Current.Rowspan;
                        i_NextColumn++;
                    }
                    else
                    {
                        i_CurRow2 = i_CurRow2 + ti_Current.Rowspan;

                        // The band closes as soon as the right column is at least as tall as the
                        // left.
                        if (i_CurRow2 >= i_CurRow1)
                        {
                            b_NextIsFirstColumn = true;
                        }
                    }
                }
                else
                {
                    // In one column each tile gets its own auto-height row and i_NextColumn stays
                    // 0.
                    g_GridForTiles.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });

                    i_RowNumber++;

                    double windowWidth = Application.Current.MainPage.Width - 20;
                    double widgetHeight = 0;

                    // Height follows the span ratio: on a page 400 wide the width is 380, so
                    // Rowspan 2 with Colspan 5 gives 380 × 2 / 10 = 76.
                    widgetHeight = windowWidth * ti_Current.Rowspan / (ti_Current.Colspan * 2);
                    
                    Widgets.Tile widget = new Widgets.Tile(dataManager, ti_Current, widgetHeight, windowWidth, ref id_TimeId)
                    {
                        IsClippedToBounds = true,
                        Margin = new Thickness(10, 5),
                        Padding = 0,
                        CornerRadius = new CornerRadius(Device.RuntimePlatform == Device.iOS ? 10 : 30),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        HasShadow = false,
                        BorderColor = Color.Transparent,
                    };

                    g_GridForTiles.Children.Add(widget, i_NextColumn, i_RowNumber);
                }
            }

            sl_Tiles.Children.Add(g_GridForTiles);
        }

        /// <summary>
        /// Uses the same case-insensitive name comparison as the constructor's channel lookup.
        /// </summary>
        bool MatchesCurrentChannel(Bravatec.Core.Models.Api.Campus.Channel t)
        {
            return t.Name.ToLower() == CurrentChannel.ToLower();
        }
    }
}
