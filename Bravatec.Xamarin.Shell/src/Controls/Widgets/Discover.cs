/*
 * Shows a paged, filterable feed of campus items as cards inside a two-row Grid, with a header of
 * feed chips and an explore button that opens a full-screen filter overlay. The constructor builds
 * the header and starts the first clearing draw. DrawDiscover asks GetFeedItems for one page,
 * whose request is assembled from the shared selection fields (page, parent group, search term,
 * tag, feed). On a clearing draw it also reloads popular tags and builds the feed chips, then adds
 * cards on the UI thread through DrawDiscoverGridTile. Chip taps land in DiscoverTag_Tapped, which
 * resets every selection, sets the one tapped and redraws from page 1, while card taps go to
 * DiscoverAction, which can open a group and push a breadcrumb. A non-clearing DrawDiscover call
 * appends the next page until a short page sets b_EndReached.
 */
using Bravatec.Core.Interfaces.Api.Campus;
using Bravatec.Core.Models.Api.Campus;
using Bravatec.Core.Models.Api.Campus.List;
using Bravatec.Core.Models.Api.Campus.Request;
using Bravatec.Core.Models.Api.Campus.Search;
using Bravatec.Core.Models.Api.Campus.Widget;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using FFImageLoading.Extensions;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell.Controls.Widgets
{
    /// <summary>
    /// Child 0 is the explore header in the Auto row. Child 1 is the tiles grid in the Star row;
    /// the first DrawDiscover that reaches its UI step creates it, and later draws reuse it.
    /// </summary>
    public class Discover : Grid
    {
        #region Fields

        /// <summary>
        /// 1-based page number for the feed request. It is 0 until the first draw, each clearing
        /// draw sets it to 1, and each appending draw adds one.
        /// </summary>
        short i_DiscoverPage = 0;
        /// <summary>
        /// Id of the group being browsed; 0 means the top level. While it is above 0, feed and tag
        /// requests send only this group filter instead of the data source properties.
        /// </summary>
        int i_ParentGroupId = 0;

        /// <summary>
        /// True once a page returned fewer than i_PageSize items. Every fetched page sets it again,
        /// so a clearing draw that gets a full page turns it back off.
        /// </summary>
        bool b_EndReached = false;
        /// <summary>
        /// Decided once in the constructor from the main page width, so a later rotation or resize
        /// does not change the tile column count.
        /// </summary>
        bool b_TabletView = false;

        /// <summary>
        /// Trail of opened groups, mapping group id to display name. The code treats the last entry
        /// as the current group and draws the breadcrumb bar whenever the trail is not empty.
        /// </summary>
        Dictionary<long, string> l_DiscoverBreadcrumbs = new Dictionary<long, string>();
        /// <summary>
        /// Popular tag names from the tags call. Each clearing draw empties and refills it, and the
        /// next filter screen that is built shows them as Tag chips.
        /// </summary>
        List<string> l_DiscoverTags = new List<string>();
        /// <summary>
        /// Resource types seen in the loaded pages, offered as Type chips on the filter screen.
        /// Clearing draws reset it and appending draws grow it.
        /// </summary>
        List<string> l_DiscoverTypes = new List<string>();

        /// <summary>
        /// Supplies the API client, the styling options, activity recording and the fault message
        /// used throughout.
        /// </summary>
        DataManager dataManager = null;
        Grid g_Body = null;
        /// <summary>
        /// Widget configuration; only its data sources are read, and only in the constructor.
        /// </summary>
        Bravatec.Core.Models.Api.Campus.Widget.Discover widget = null;

        /// <summary>
        /// Backing field for OverlayController.
        /// </summary>
        ILoadingOverlayControl _overlayController;

        /// <summary>
        /// Tag name sent as a "tag" variable; empty means no tag filter.
        /// </summary>
        string SelectedTag = "";
        /// <summary>
        /// Type filter applied on the client while drawing tiles. "All" turns it off; any other
        /// value is compared case-insensitively with each item's resource type.
        /// </summary>
        string SelectedFilter = "All";

        /// <summary>
        /// Committed search text, sent as a "text" variable; only tapping a Search chip sets it.
        /// </summary>
        string searchTerm = "";
        /// <summary>
        /// Latest text typed in the filter screen search box, which pending autocomplete timers
        /// compare against.
        /// </summary>
        string TagSearchTerm = "";
        /// <summary>
        /// Feed id as text; empty means no feed filter. Its content also picks the empty-page
        /// message and the "for you" card layout.
        /// </summary>
        string SelectedFeed = "";

        /// <summary>
        /// sl_Feeds holds the chips in the header strip and sv_Feeds scrolls them horizontally;
        /// both are created once in the constructor.
        /// </summary>
        StackLayout sl_Feeds = null;
        ScrollView sv_Feeds = null;
        /// <summary>
        /// Autocomplete chip row of the most recently built filter screen; each new filter screen
        /// replaces it.
        /// </summary>
        StackLayout sl_SearchTags = null;

        /// <summary>
        /// Item id whose card gets a coloured border, or -1 for none. A value of 0 or more also
        /// hides the explore button and leaves the "All" chip unselected.
        /// </summary>
        int itemToHighlight = -1;
        /// <summary>
        /// First data source of type "api". Its properties supply request variables and the list of
        /// feed chips.
        /// </summary>
        DataSource ApiSource = null;
        /// <summary>
        /// Whether the strip starts with an "All" chip. When false and no feed is chosen,
        /// DrawDiscover selects the first feed chip itself.
        /// </summary>
        bool HasAllFeed = true;
        /// <summary>
        /// Items per feed page; also the threshold that sets b_EndReached.
        /// </summary>
        short i_PageSize = 12;

        #endregion

        #region Properties

        /// <summary>
        /// Resolved lazily from DependencyService on first use and cached. While resolution returns
        /// null, each get tries again and callers skip the overlay.
        /// </summary>
        public ILoadingOverlayControl OverlayController
        {
            get
            {
                if (_overlayController == null)
                {
                    _overlayController = DependencyService.Get<ILoadingOverlayControl>();
                }
                return _overlayController;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Controls whether cards outside "for you" get a share button. It stays false until the
        /// background check in the constructor returns true.
        /// </summary>
        bool AllowShareForYou = false;

        /// <summary>
        /// Builds the header, starts the sharing check without awaiting it and starts the first
        /// clearing draw. selectedFeed preselects a feed id, and itemToHighlight names a card to
        /// outline. The overlay shown here is hidden when a draw finishes.
        /// </summary>
        public Discover(DataManager dm, Grid g_Parent, Bravatec.Core.Models.Api.Campus.Widget.Discover discover, string selectedFeed="", int? itemToHighlight = null)
        {
            #region Get the datasource

            dataManager = dm;

            g_Body = g_Parent;
            widget = discover;

            if (widget.DataSource != null)
            {
                // Only the first data source with Type "api" is used. HasAllFeed turns false when
                // that source has a property with Type "option", Ref "hideallfeed" and the string
                // value "true"; any other value keeps the "All" chip.
                ApiSource = widget.DataSource.FirstOrDefault(t => t.Type == "api");
                HasAllFeed = !ApiSource.Properties.Exists(t => t.Type == "option" && t.Ref == "hideallfeed" && (string)t.Value == "true");
            }
            // With no main page, the lifted comparison with null is false and the one-column phone
            // layout is used. For example, a width of 768 gives two tile columns and a width of
            // 375 gives one.
            b_TabletView = Application.Current.MainPage?.Width > 500 ? true : false;

            #endregion

            SelectedFeed = selectedFeed;
            // Shown before the header is built; ShowOverlay does nothing if an overlay is already
            // visible.
            ShowOverlay("Loading...");

            // Row 0 sizes to the header, and row 1 takes the remaining height for the tiles grid.
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            // A null argument leaves the field at -1.
            if (itemToHighlight != null)
            {
                this.itemToHighlight = itemToHighlight.Value;
            }

            // Header card. Row 0 is a 40-high explore button across columns 0 and 1 (40 wide for
            // the icon, 60 for the text). Row 1 is the feed strip across all three columns.
            Grid g_Explore = new Grid { BackgroundColor = Color.White, Margin = 10, Padding = 10 };
            g_Explore.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });
            g_Explore.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_Explore.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Absolute) });
            g_Explore.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60, GridUnitType.Absolute) });
            g_Explore.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // The nullable comparison is false for null, so the button is drawn when no item is
            // highlighted or the value is negative. This matches the itemToHighlight < 0 check
            // used for the "All" chip.
            if (itemToHighlight == null || itemToHighlight < 0)
            {
                // Grey rounded background under the icon and the "Explore" text.
                g_Explore.Children.Add(new BoxView { Color = Color.FromHex("E2E2E8"), Margin = 0, CornerRadius = 3 }, 0, 2, 0, 1);
                g_Explore.Children.Add(new SvgCachedImage { Source = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.icon_search.svg"), HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, HeightRequest = 20, WidthRequest = 20, Margin = 10 }, 0, 0);
                g_Explore.Children.Add(new Label { Text = "Explore", TextColor = dataManager.Options.DarkText, FontFamily = dataManager.Options.TextFamilyLight, FontSize = dataManager.Options.SecondaryTextSize, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center, VerticalTextAlignment = TextAlignment.Center, Margin = 0 }, 1, 0);

                // Transparent tap target over the same two cells. It is added after the icon and
                // text, so it sits above them and receives the tap.
                BoxView b_DiscoverFilter = new BoxView { Color = Color.Transparent, Margin = 0, CornerRadius = 0, AutomationId = "Discover Open Filter" };
                g_Explore.Children.Add(b_DiscoverFilter, 0, 2, 0, 1);

                b_DiscoverFilter.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() =>
                    {
                        // A fresh overlay is built on every tap, so it lists the tags and types
                        // known at that moment.
                        Grid g_DiscoverFilter = DrawDiscoverFilterScreen();

                        // The overlay joins the root Grid of the current Menu page so that it
                        // covers it. When the main page is not a NavigationPage, or its current
                        // page is not a Menu, nothing is shown.
                        if (Application.Current.MainPage != null && Application.Current.MainPage is NavigationPage)
                        {
                            Bravatec.Xamarin.Forms.Menu.Menu CurrentPage = (Application.Current.MainPage as NavigationPage).CurrentPage as Bravatec.Xamarin.Forms.Menu.Menu;
                            if (CurrentPage != null)
                            {
                                ((Grid)CurrentPage.Content).Children.Add(g_DiscoverFilter);
                            }
                        }
                    })
                });
            }

            // Horizontal chip row, 60 high. DrawDiscover fills it with Feed chips, and
            // DiscoverTag_Tapped replaces them with a single Remove chip.
            sl_Feeds = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Fill, Orientation = StackOrientation.Horizontal, HeightRequest = 60 };

            sv_Feeds = new ScrollView { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Fill, Orientation = ScrollOrientation.Horizontal, Content = sl_Feeds, HeightRequest = 60 };
            // Spans columns 0 to 2 in row 1 of the header.
            g_Explore.Children.Add(sv_Feeds, 0, 3, 1, 2);


            // Runs in the background and is not awaited, so the constructor and the first draw go
            // on without it. A failed call (Item1 false) leaves sharing off.
            Task.Run(async () =>
            {
                var result = await dataManager.api.CallApiAsync<JValue>("/v1/campus/widget/discover/foryou");
                if (result.Item1)
                {
                    // The reply is read as a boolean through an explicit conversion of the
                    // JValue's value.
                    AllowShareForYou = (bool)result.Item2.Value;
                }
            });

            #region AddExisting

            // Added first with no position, so it becomes Children[0] at row 0. DiscoverTag_Tapped
            // reaches it through Children.First() to collapse or restore its button row.
            Children.Add(g_Explore);
            #endregion

            // Clearing draw: page 1, tags, feed chips and tiles.
            DrawDiscover(true);
        }

        #endregion



        #region Feeds

        /// <summary>
        /// Builds the WidgetList body from the shared fields and fetches one page. DrawDiscover
        /// must set i_DiscoverPage first, because it is copied into Page here.
        /// </summary>
        async Task<Feed> GetFeedItems()
        {
            WidgetList l_List = new WidgetList
            {
                Page = i_DiscoverPage,
                PageSize = i_PageSize,
                Variables = new List<Variable>()
            };

            // Inside a group, only the group filter is sent and the data source properties are
            // left out.
            if (i_ParentGroupId > 0)
            {
                l_List.Variables.Add(new Variable { Name = "[campus].[feed_item]", Ref = "filter", Value = i_ParentGroupId });
            }
            else
            {
                // Each data source property other than the endpoint becomes a variable, with Name
                // taken from its Ref and Ref taken from its Type. For example, a property with
                // Type "option" and Ref "hideallfeed" is sent as Name "hideallfeed", Ref "option".
                foreach (DataSource.Property w in ApiSource.Properties)
                {
                    if (w.Ref != "endpoint")
                    {
                        l_List.Variables.Add(new Variable { Name = w.Ref, Ref = w.Type, Value = w.Value });
                    }
                }
            }
            // Search text from a tapped Search chip is added as a "text" filter on feed items.
            if (!string.IsNullOrWhiteSpace(searchTerm))
            {
                l_List.Variables.Add(new Variable { Name = "[campus].[feed_item]", Ref = "text", Value = searchTerm });
            }
            // Tag picked from a popular or autocomplete Tag chip.
            if (!string.IsNullOrWhiteSpace(SelectedTag))
            {
                l_List.Variables.Add(new Variable { Name = "[campus].[feed_item]", Ref = "tag", Value = SelectedTag });
            }
            if (!string.IsNullOrWhiteSpace(SelectedFeed))
            {
                // A chosen feed replaces every other "filter" variable, including the parent group
                // filter and the data source filters, so only this feed filter is sent; text and
                // tag variables are kept.
                l_List.Variables.RemoveAll(filter => filter.Name != "[campus].[feed]" && filter.Ref == "filter");
                l_List.Variables.Add(new Variable { Name = "[campus].[feed]", Ref = "filter", Value = SelectedFeed });
            }
            // The whole body goes out in a PUT. The success flag in Item1 is not read here. A null
            // Item2 makes the next use of FeedResult throw, and DrawDiscover's catch then reports
            // an API fault.
            var l_ApiResult = await dataManager.api.CallApiAsync<Feed>("/v1/campus/widget/discover?returnLikes=true", Bravatec.Xamarin.Forms.RequestMethod.PUT, l_List);
            Feed FeedResult = l_ApiResult.Item2;

            // A full page means more may follow; a short page (fewer than i_PageSize items, e.g. 7
            // of 12) marks the end so further non-clearing draws stop asking.
            b_EndReached = FeedResult.Items.Count < i_PageSize;
            // The result also carries feed names in Feeds, which DrawDiscover uses to label feed
            // chips.
            return FeedResult;
        }

        /// <summary>
        /// Loads one page and shows it. True restarts at page 1, reloads popular tags, may build
        /// the feed chips and replaces all tiles; false appends the next page after the existing
        /// tiles. Being async void, it returns to its caller when it first awaits, and callers
        /// cannot wait for it to finish.
        /// </summary>
        internal async void DrawDiscover(bool b_ClearEntries)
        {
            // Only appending is blocked at the end of the feed; a clearing draw always reloads
            // from page 1.
            if (b_EndReached && !b_ClearEntries)
                return;

            // Clearing restarts paging at 1; appending asks for the next page. i_DiscoverPage is a
            // short, so the count wraps past 32767.
            i_DiscoverPage = b_ClearEntries ? (short)1 : (short)(i_DiscoverPage + 1);

            // The catch covers the API calls and the data handling up to the queued UI update.
            // Exceptions thrown inside the main-thread lambda below happen later and are not
            // caught here.
            try
            {
                #region Get the items from the API           

                // Fetched before the clearing work, so its Feeds names are ready for the chips.
                Feed FeedResults = await GetFeedItems();

                #endregion

                if (b_ClearEntries)
                {
                    // Types are rebuilt from this page further down, and tags are refilled from
                    // the tags call.
                    l_DiscoverTypes.Clear();
                    l_DiscoverTags.Clear();

                    // Tags request: always page 1 with 10 tags, scoped by the same group or data
                    // source variables as the feed request but without the search, tag or feed
                    // selection.
                    WidgetList l_Tags = new WidgetList
                    {
                        Page = 1,
                        PageSize = 10,
                        Variables = new List<Variable>()
                    };

                    if (i_ParentGroupId > 0)
                    {
                        l_Tags.Variables.Add(new Variable { Name = "[campus].[feed_item]", Ref = "filter", Value = i_ParentGroupId });
                    }
                    else
                    {
                        foreach (DataSource.Property w in ApiSource.Properties)
                        {
                            if (w.Ref != "endpoint")
                            {
                                l_Tags.Variables.Add(new Variable { Name = w.Ref, Ref = w.Type, Value = w.Value });
                            }
                        }
                    }

                    List<Channel> TagsResult = new List<Channel>();
                    // Item2 is used directly; a null result skips filling the tags.
                    TagsResult = (await dataManager.api.CallApiAsync<List<Channel>>("/v1/campus/discover/tags", Bravatec.Xamarin.Forms.RequestMethod.PUT, l_Tags)).Item2;

                    if (TagsResult != null && TagsResult.Count > 0)
                    {
                        // Only the first channel is read, and each of its children is cast to
                        // Result for its Name. A child of another type throws, which ends this
                        // draw in the catch.
                        Channel c_Results = TagsResult.First();

                        l_DiscoverTags.AddRange(c_Results.Children.Select(t => ((Result)t).Name));
                    }


                    // The feed strip is built once, while it is empty; later clearing draws leave
                    // it as it is. A tag, type or search selection replaces its contents with a
                    // single "Remove" chip, so it is not empty then.
                    if (sv_Feeds.IsVisible && sl_Feeds.Children.Count == 0)
                    {
                        sl_Feeds.Children.Clear();

                        // "campus.feed" properties name the feeds to offer, in configuration
                        // order. Any "showavailablefeeds" property switches to listing every feed
                        // the response names.
                        var DiscoverFeeds = ApiSource.Properties.Where(t => t.Ref == "campus.feed").ToList();
                        var ShowAvailableFeeds = ApiSource.Properties.Where(t => t.Ref == "showavailablefeeds").ToList();

                        // For example, two "campus.feed" properties and no "showavailablefeeds"
                        // give an optional "All" chip plus up to two named chips. Adding a
                        // "showavailablefeeds" property lists all of FeedResults.Feeds instead.
                        if (DiscoverFeeds.Count > 0 && ShowAvailableFeeds.Count == 0)
                        {
                            #region Specifc Feeds Listed

                            if (HasAllFeed)
                            {
                                // The "All" chip starts selected unless a card is to be
                                // highlighted.
                                if (itemToHighlight < 0)
                                {
                                    sl_Feeds.Children.Add(GetTagGrid("All", "Feed", true, "", 5));
                                }
                                else
                                {
                                    sl_Feeds.Children.Add(GetTagGrid("All", "Feed", false, "", 5));
                                }
                            }

                            // Chip ids keep the configured value text, so SelectedFeed later holds
                            // exactly that text.
                            foreach (var feed in DiscoverFeeds)
                            {
                                // Configured feed ids that the response does not name are skipped,
                                // so a feed the server did not return gets no chip. long.Parse
                                // throws on a value that is not a number, and the catch below then
                                // reports an API fault.
                                FeedResults.Feeds.TryGetValue(long.Parse(feed.Value.ToString()), out string feedName);
                                if (!string.IsNullOrWhiteSpace(feedName))
                                {
                                    sl_Feeds.Children.Add(GetTagGrid(feedName, "Feed", false, feed.Value.ToString(), 5));
                                }
                            }
                            #endregion
                        }
                        else
                        {
                            #region All Feeds Listed

                            // When the response names no feeds the strip stays empty, and the next
                            // clearing draw tries to build it again.
                            if (FeedResults.Feeds.Count > 0)
                            {
                                if (HasAllFeed)
                                {
                                    if (itemToHighlight < 0)
                                    {
                                        sl_Feeds.Children.Add(GetTagGrid("All", "Feed", true, "", 5));
                                    }
                                    else
                                    {
                                        sl_Feeds.Children.Add(GetTagGrid("All", "Feed", false, "", 5));
                                    }
                                }

                                // Chips follow the response's enumeration order, and each chip's
                                // id is the feed key as text.
                                foreach (KeyValuePair<long, string> f in FeedResults.Feeds)
                                {
                                    sl_Feeds.Children.Add(GetTagGrid(f.Value, "Feed", false, "" + f.Key, 5));
                                }
                            }
                            #endregion
                        }

                        // With no "All" chip and no feed chosen, the first chip is selected by
                        // tapping it in code. That tap redraws, so this draw returns before adding
                        // tiles to avoid drawing the page twice.
                        if (HasAllFeed == false && string.IsNullOrWhiteSpace(SelectedFeed))
                        {
                            // An empty strip gives null here. DiscoverTag_Tapped ignores a null
                            // sender, and this draw still returns.
                            Grid g_Feed = (Grid)sl_Feeds.Children.FirstOrDefault();
                            // Handled as a Feed chip: SelectedFeed becomes its id, the chips are
                            // recoloured and DrawDiscover(true) runs again. The strip is no longer
                            // empty, so that draw skips this block and adds tiles.
                            DiscoverTag_Tapped(g_Feed, new EventArgs());
                            return;
                        }
                    }
                }

                #region Add the view

                // Types are gathered from every loaded page, with "item" when an item has no
                // "resource type" property, and then made distinct; the filter screen lists them
                // as type chips.
                l_DiscoverTypes.AddRange(FeedResults.Items.Select(t =>
                 {
                     // An item without a "resource type" property (matched case-insensitively)
                     // counts as "item", the same fallback the type filter uses below.
                     if (!t.Properties.Any(a => a.Ref.ToLower() == "resource type"))
                     {
                         return "item";
                     }

                     // The value keeps its original case. The filter compares in lower case, so a
                     // chip "Video" still matches a stored "video".
                     return (string)t.Properties.FirstOrDefault(a => a.Ref.ToLower() == "resource type").Value.ToString();

                 }));
                // Distinct keeps the first-seen order, so chips appear in the order their types
                // were met.
                l_DiscoverTypes = l_DiscoverTypes.Distinct().ToList();


                // Grid changes must run on the UI thread, because this method continues after
                // awaits on whatever thread the API call resumed on.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Either created or reused below; the same instance receives every page of the
                    // current view.
                    Grid g_Tiles;

                    // Child 1 is the tiles grid once it has been created; child 0 is always the
                    // explore header added in the constructor.
                    if (this.Children.Count > 1 && this.Children[1] is Grid)
                    {
                        // Reused across draws; clearing draws empty it below.
                        g_Tiles = (Grid)this.Children[1];
                        // ClassId records which group the tiles belong to; 0 means the top level.
                        g_Tiles.ClassId = i_ParentGroupId.ToString();
                    }
                    else
                    {
                        // StyleId "Tiles" names the grid, and ClassId records the group it shows.
                        g_Tiles = new Grid
                        {
                            BackgroundColor = Color.Transparent,
                            ClassId = i_ParentGroupId.ToString(),
                            StyleId = "Tiles",
                            RowSpacing = 0,
                            ColumnSpacing = 0
                        };
                        // Placed at column 0, row 1 of this widget.
                        this.Children.Add(g_Tiles, 0, 1);
                    }

                    // Starts at -1 so that the first tile's row step gives row 0. With a
                    // breadcrumb bar it is set to 0, and the first tile lands in row 1.
                    int i_Row = -1;
                    if (b_ClearEntries)
                    {
                        // Removes every old tile, row and column definition before laying out page
                        // 1.
                        g_Tiles.Children.Clear();
                        g_Tiles.RowDefinitions.Clear();
                        g_Tiles.ColumnDefinitions.Clear();

                        // There is always one star column; DrawDiscoverGridTile wraps rows based
                        // on this column count.
                        g_Tiles.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                        // Wide screens (main page wider than 500) use two tile columns, and
                        // DrawDiscoverGridTile wraps rows according to this column count.
                        if (b_TabletView)
                        {
                            // Second equal column on wide screens.
                            g_Tiles.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                        }

                        // The breadcrumb bar takes row 0, so i_Row starts at 0 here and the first
                        // tile row becomes 1.
                        if (l_DiscoverBreadcrumbs.Count > 0)
                        {
                            #region Breadcrumbs

                            // 50-high bar with a 50-wide back arrow column and the group name in
                            // the rest. Its StyleId lets the tile layout skip it when counting
                            // tiles.
                            Grid g_Breadcrumbs = new Grid { BackgroundColor = Color.White, StyleId = "Breadcrumbs" };
                            g_Breadcrumbs.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) });
                            g_Breadcrumbs.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Absolute) });
                            g_Breadcrumbs.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                            // The arrow image is turned 180 degrees to point back.
                            CachedImageExtended image = new CachedImageExtended
                            {
                                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.HierarchyNext.png"),
                                Rotation = 180,
                                VerticalOptions = LayoutOptions.Center,
                                HorizontalOptions = LayoutOptions.Center,
                                HeightRequest = 30,
                                WidthRequest = 30
                            };
                            g_Breadcrumbs.Children.Add(image);
                            // The whole bar is the tap target, not only the arrow.
                            g_Breadcrumbs.GestureRecognizers.Add(new TapGestureRecognizer
                            {
                                Command = new Command(() =>
                                {
                                    try
                                    {
                                        #region Remove the last one                                        

                                        // Dropping the last crumb goes up one level. The parent
                                        // becomes the new last crumb, or 0 (top level) when none
                                        // are left. An empty trail makes Last() throw, and the
                                        // empty catch ignores it.
                                        l_DiscoverBreadcrumbs.Remove(l_DiscoverBreadcrumbs.Last().Key);
                                        // The same cast to int is used when entering a group.
                                        i_ParentGroupId = l_DiscoverBreadcrumbs.Count > 0 ? (int)l_DiscoverBreadcrumbs.Last().Key : 0;
                                        // The redraw starts from page 1 of the parent group.
                                        DrawDiscover(true);

                                        #endregion
                                    }
                                    catch (Exception)
                                    {
                                    }
                                })
                            });

                            // Shows the name of the group currently open.
                            g_Breadcrumbs.Children.Add(new Label { Text = l_DiscoverBreadcrumbs.Last().Value, TextColor = Color.Black, FontSize = dataManager.Options.SecondaryTextSize, FontFamily = dataManager.Options.TextFamily, Margin = new Thickness(10, 0), VerticalTextAlignment = TextAlignment.Center }, 1, 0);
                            
                            g_Tiles.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                            // Row 0, spanning every tile column.
                            g_Tiles.Children.Add(g_Breadcrumbs, 0, g_Tiles.ColumnDefinitions.Count, 0, 1);
                            i_Row = 0;

                            #endregion
                        }
                    }
                    else
                    {
                        // When appending, counting continues from the last row so new tiles go
                        // after the ones already shown.
                        i_Row = g_Tiles.RowDefinitions.Count - 1;
                    }

                    // Column cursor for DrawDiscoverGridTile, which resets it to 0 on each new
                    // row.
                    int i_Column = 0;

                    #region Add the results

                    // The empty message only shows for an empty first page; an empty later page
                    // simply adds nothing.
                    if (i_DiscoverPage == 1 && FeedResults.Items.Count == 0)
                    {
                        // One star row fills the tile area, so the message sits near its top.
                        g_Tiles.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                        // A selected feed id containing "-9999" gets the recommendation-style
                        // empty message instead of "No Results". That test is also true for
                        // "-99999".
                        if (SelectedFeed.Contains("-9999"))
                        {
                            // Both labels share one cell spanning two columns. Their top margins
                            // of 50 and 100 stack the title above the explanation.
                            g_Tiles.Children.Add(new Label { Text = "Nothing to view yet.", TextColor = dataManager.Options.DarkText, FontSize = dataManager.Options.SecondaryTextSize, Margin = new Thickness(0, 50), FontFamily = dataManager.Options.TextFamilyBold, VerticalTextAlignment = TextAlignment.Start, HorizontalTextAlignment = TextAlignment.Center }, 0, 2, 0, 1);
                            g_Tiles.Children.Add(new Label { Text = "Come back later to see new recommendations. In the meantime check out the other feeds available to you.", TextColor = dataManager.Options.DarkGrey, FontSize = dataManager.Options.SecondaryTextSize, Margin = new Thickness(15, 100, 15, 0), FontFamily = dataManager.Options.TextFamily, VerticalTextAlignment = TextAlignment.Start, HorizontalTextAlignment = TextAlignment.Center }, 0, 2, 0, 1);
                        }
                        else
                        {
                            // Message for an empty first page of any other feed, tag, search or
                            // group.
                            g_Tiles.Children.Add(new Label { Text = "No Results", TextColor = dataManager.Options.DarkText, FontSize = dataManager.Options.SecondaryTextSize, Margin = new Thickness(0, 50), FontFamily = dataManager.Options.TextFamilyBold, VerticalTextAlignment = TextAlignment.Start, HorizontalTextAlignment = TextAlignment.Center }, 0, 2, 0, 1);
                        }
                    }
                    else
                    {
                        // Number of tiles drawn on this page. It restarts at 0 for each page, so
                        // AutomationIds repeat across pages.
                        int i_Item = 0;
                        foreach (Bravatec.Core.Models.Api.Campus.List.Item item in FeedResults.Items)
                        {
                            // The type filter is applied here on the client, against each loaded
                            // page, so a page can show fewer tiles than i_PageSize or none at all.
                            if (SelectedFilter != "All")
                            {
                                // Items with no property list count as type "item".
                                Bravatec.Core.Models.Api.Campus.List.Property ItemType = item.Properties != null ? item.Properties.FirstOrDefault(a => a.Ref.ToLower() == "resource type") : null;

                                // Lower-cased for the comparison; a missing type becomes "item".
                                string CurrentType = ItemType != null ? ItemType.Value.ToString().ToLower() : "item";

                                // For example, SelectedFilter "Article" keeps items whose type
                                // lowers to "article" and skips the rest. With SelectedFilter
                                // "item", only items without a resource type are shown.
                                if (CurrentType != SelectedFilter.ToLower())
                                {
                                    continue;
                                }
                            }

                            // The cursors are updated by reference, so the next tile continues
                            // from this one's cell.
                            DrawDiscoverGridTile(item, g_Tiles, ref i_Column, ref i_Row, ref i_Item);

                            // i_Item counts only the tiles actually drawn and gives each tile its
                            // AutomationId.
                            ++i_Item;
                        }
                    }
                    #endregion                    


                    // Hidden only after every tile of this page is in the grid.
                    HideOverlay();
                });

                #endregion
            }
            catch (Exception)
            {
                // Reports the failure with a context label, then hides the overlay on the main
                // thread.
                dataManager.APIFaultMessage("Campus/Discover", null);

                Device.BeginInvokeOnMainThread(() =>
                {
                    HideOverlay();
                });
            }
        }

        /// <summary>
        /// Draws one 80-high list row: a cover image, a two-line title and an optional pin.
        /// </summary>
        void DrawDiscoverListRow(Bravatec.Core.Models.Api.Campus.List.Item item, Grid g_Tiles, ref int i_Row)
        {
            // Any property with Ref "pinned" marks the item, whatever its value.
            var isPinned = item.Properties.Any(a => a.Ref.ToLower() == "pinned");

            // Each row is a fixed 80 high. i_Row is increased before use so it matches the row
            // just added.
            g_Tiles.RowDefinitions.Add(new RowDefinition { Height = new GridLength(80, GridUnitType.Absolute) });
            i_Row += 1;

            var g_Tile = new Grid
            {
                Margin = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White
            };
            // An 80-wide column for the cover and the rest for the title.
            g_Tile.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Absolute) });
            g_Tile.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // A 1-high line at the bottom of the row, across both columns, separates the rows.
            g_Tile.Children.Add(new BoxView { Color = Color.FromHex("ECEBEF"), HeightRequest = 1, VerticalOptions = LayoutOptions.End, HorizontalOptions = LayoutOptions.Fill }, 0, 2, 0, 1);

            // DownsampleToViewSize loads the cover at the size it is drawn.
            var img_Cover = new CachedImageExtended() { DownsampleToViewSize = true, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, Aspect = Aspect.AspectFill, Margin = 10 };
            // Only the first media entry is used. A value that is not a valid URI throws, the
            // catch ignores it, and the cover stays empty.
            if (item.Media.Count > 0)
            {
                try
                {
                    #region Load Cover image

                    img_Cover.Source = ImageSource.FromUri(new Uri(item.Media[0].Value.ToString()));

                    #endregion
                }
                catch (Exception)
                {
                }
            }
            g_Tile.Children.Add(img_Cover, 0, 0);

            // The title is the first content entry with Ref "text", with HTML entities decoded.
            var Name = item.Content.FirstOrDefault(t => t.Ref == "text");
            if (Name != null)
            {
                // A pinned item keeps a 30 right margin so the title does not run under the pin.
                g_Tile.Children.Add(new Label { Text = WebUtility.HtmlDecode(Name.Value.ToString()), TextColor = dataManager.Options.DarkText, FontSize = dataManager.Options.SecondaryTextSize, Margin = isPinned ? new Thickness(10, 0, 30, 10) : new Thickness(10, 0), FontFamily = dataManager.Options.CampusTileFont, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Start, MaxLines = 2, LineBreakMode = LineBreakMode.TailTruncation }, 1, 0);
            }

            if (isPinned)
            {
                g_Tile.Children.Add(new SvgCachedImage
                {
                    HorizontalOptions = LayoutOptions.End,
                    HeightRequest = 25,
                    WidthRequest = 25,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = 5,
                    Source = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.pin.svg"),
                }, 1, 0);
            }

            // The AutomationId uses the row index.
            g_Tile.AutomationId = "Discover Tile " + i_Row;

            g_Tile.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // The tap passes the title content along; DiscoverAction uses it as the
                    // breadcrumb name when the item is a group.
                    DiscoverAction(item, Name);
                })
            });

            // Always placed in column 0.
            g_Tiles.Children.Add(g_Tile, 0, i_Row);
        }

        /// <summary>
        /// Draws one card into the tiles grid and moves the shared column and row cursors forward.
        /// The cursors are passed by ref so the next tile continues from where this one ended.
        /// </summary>
        void DrawDiscoverGridTile(Bravatec.Core.Models.Api.Campus.List.Item item, Grid g_Tiles, ref int i_Column, ref int i_Row, ref int i_Item)
        {
            // A selected feed id containing "-99999" selects the "for you" layout: taller cards,
            // the reasons panel, highlighting and no share button.
            var SelectedIsAll = SelectedFeed.Contains("-99999");

            // Any "pinned" property marks the card, whatever its value.
            var isPinned = item.Properties.Any(a => a.Ref.ToLower() == "pinned");

            // FeedId stays 0 when the item has no "feedid" property or its value is not an int;
            // the share tap then does nothing.
            int FeedId = 0;
            var FeedIdProperty = item.Properties.FirstOrDefault(a => a.Ref.ToLower() == "feedid");
            if (FeedIdProperty != null)
            {
                int.TryParse(FeedIdProperty.Value.ToString(), out FeedId);
            }
            // "for you" cards get 380 instead of 350.
            var Height = SelectedIsAll ? 380 : 350;

            // A new row starts whenever the count of children other than the breadcrumb bar is a
            // multiple of the column count.
            if (g_Tiles.Children.Count(c => c.StyleId != "Breadcrumbs") % g_Tiles.ColumnDefinitions.Count == 0)
            {
                // For example, with two columns and no breadcrumbs, tile counts of 0, 1, 2 and 3
                // already present give row 0 column 0, row 0 column 1, row 1 column 0 and row 1
                // column 1. With one column, every tile opens a new row. The count includes tiles
                // from earlier pages, so appending continues the pattern.
                g_Tiles.RowDefinitions.Add(new RowDefinition { Height = new GridLength(Height, GridUnitType.Auto) });
                i_Column = 0;
                i_Row += 1;
            }
            else
            {
                i_Column += 1;
            }

            // Clipped so the covers and the badge stay inside the card.
            var g_Tile = new Grid
            {
                Margin = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsClippedToBounds = true,
                BackgroundColor = Color.White,
                AutomationId = "Discover Tile " + i_Item,
            };

            // Cover width is half the page minus 20, sized for the two-column layout. It throws if
            // MainPage is null, and that exception is not caught here.
            double i_ImageWidth = Application.Current.MainPage.Width / 2 - 20;
            // With media, row 0 is the 200-high cover area and row 1 holds the card body. Without
            // media, a 5-high spacer takes the place of the cover.
            if (item.Media.Count > 0)
            {
                g_Tile.RowDefinitions.Add(new RowDefinition { Height = new GridLength(200, GridUnitType.Absolute) });
                g_Tile.RowDefinitions.Add(new RowDefinition { Height = new GridLength(SelectedIsAll ? 150 : 120, GridUnitType.Auto) });

                #region Add Image

                // ClassId "id|index" marks the position of each cover in the rotation; index 0 is
                // the visible one.
                var img_Cover = new CachedImage() { ClassId = item.Id + "|0", HeightRequest = 200, WidthRequest = i_ImageWidth, HorizontalOptions = LayoutOptions.Fill, Aspect = Aspect.AspectFill };
                // Cover 0 is the one visible from the start.
                g_Tile.Children.Add(img_Cover, 0, 0);

                // Resource-type badge: a semi-transparent white pill with an icon and the type
                // name, placed at the bottom of the cover.
                if (item.Properties.Any(t => t.Ref.ToLower() == "itemtype"))
                {
                    // The property value is used both as the label text and to build the icon file
                    // name.
                    string currType = item.Properties.FirstOrDefault(t => t.Ref.ToLower() == "itemtype").Value.ToString();

                    Grid g_ResourceType = new Grid { VerticalOptions = LayoutOptions.End, Margin = 20, BackgroundColor = Color.Transparent };
                    g_ResourceType.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) });

                    g_ResourceType.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Absolute) });
                    g_ResourceType.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                    g_ResourceType.Children.Add(new BoxView { Color = Color.White, Opacity = 0.85, CornerRadius = 25 }, 0, 2, 0, 1);
                    g_ResourceType.Children.Add(new Label { Text = currType, TextColor = dataManager.Options.DarkText, FontSize = dataManager.Options.SecondaryTextSize, FontFamily = dataManager.Options.TextFamily, Margin = new Thickness(0, 5, 10, 5), VerticalTextAlignment = TextAlignment.Center }, 1, 0);

                    // The icon file name is the type with spaces removed and lower-cased, so
                    // "Video Clip" gives "videoclip.svg", loaded from a remote server.
                    g_ResourceType.Children.Add(new SvgCachedImage
                    {
                        HorizontalOptions = LayoutOptions.Fill,
                        Aspect = Aspect.AspectFit,
                        HeightRequest = 25,
                        WidthRequest = 25,
                        VerticalOptions = LayoutOptions.Fill,
                        Margin = 8,
                        Source = SvgImageSource.FromUri(new Uri("https://assets-cdn.example/campus/assets/ItemTypes/" + currType.Replace(" ", "").ToLower() + ".svg")),
                        BackgroundColor = Color.Transparent
                    }, 0, 0);

                    
                    // Added after the cover in the same cell, so it draws on top of it.
                    g_Tile.Children.Add(g_ResourceType, 0, 0);
                }

                // A media value that is not a valid URI throws. The catch ignores it, and any
                // later covers and the rotation timer are then skipped.
                try
                {
                    // The first media entry is the cover shown first.
                    img_Cover.Source = ImageSource.FromUri(new Uri(item.Media[0].Value.ToString()));

                    for (var i = 1; i < item.Media.Count; i++)
                    {
                        // Extra covers start invisible and stack in the same cell as cover 0, so
                        // the timer below can cross-fade between them.
                        CachedImage img_CoverAlt = new CachedImage() { ClassId = item.Id + "|" + i, Opacity = 0 };
                        // Each extra cover gets ClassId "id|i", where i is its media index.
                        img_CoverAlt.Source = ImageSource.FromUri(new Uri(item.Media[i].Value.ToString()));
                        img_CoverAlt.VerticalOptions = LayoutOptions.FillAndExpand;
                        img_CoverAlt.HorizontalOptions = LayoutOptions.FillAndExpand;
                        img_CoverAlt.Aspect = Aspect.AspectFill;
                        g_Tile.Children.Add(img_CoverAlt, 0, 0);
                    }

                    // Every 2 seconds the visible cover fades out and the next index fades in,
                    // going back to 0 after the last. The timer keeps running while the tile's card
                    // is in the tiles grid and stops once it has been removed.
                    Device.StartTimer(TimeSpan.FromSeconds(2), () =>
                    {
                        // Searches the tile for the first CachedImage that is not fully
                        // transparent; right after creation that is cover 0.
                        CachedImage lastImg = (CachedImage)g_Tile.Children.FirstOrDefault(f => f is CachedImage && f.Opacity != 0);
                        // The index after "|" is read and increased by one; for example "42|1"
                        // goes to "42|2", or back to "42|0" when no such image exists.
                        int.TryParse(lastImg.ClassId.Substring(lastImg.ClassId.IndexOf("|") + 1), out int i_CoverCounter);
                        // For example, an item with three media entries cycles through 0, 1, 2 and
                        // back to 0, because the search for index 3 finds nothing.
                        i_CoverCounter++;
                        var nextClassId = lastImg.ClassId.Substring(0, lastImg.ClassId.IndexOf("|") + 1) + i_CoverCounter;

                        var newImage = (CachedImage)g_Tile.Children.FirstOrDefault(f => f is CachedImage && f.ClassId == nextClassId);

                        if (newImage == null)
                        {
                            nextClassId = lastImg.ClassId.Substring(0, lastImg.ClassId.IndexOf("|") + 1) + "0";
                            newImage = (CachedImage)g_Tile.Children.FirstOrDefault(f => f is CachedImage && f.ClassId == nextClassId);
                        }

                        if (lastImg != null)
                        {
                            // Both fades last 250 ms and run together.
                            lastImg.FadeTo(0, 250);
                        }

                        if (newImage != null)
                        {
                            newImage.FadeTo(1, 250);
                        }

                        // A plain card sits in z_Frame, whose parent is the tiles grid. A
                        // highlighted card has one more Frame around it, hence the two checks.
                        // Returning false stops the timer.
                        return g_Tile.Parent?.Parent == g_Tiles || g_Tile.Parent?.Parent?.Parent == g_Tiles;
                    });
                    #endregion
                }
                catch (Exception)
                {
                }
            }
            else
            {
                // No cover: a 5-high spacer row, then the card body, sized 355 in "for you" and
                // 325 elsewhere.
                g_Tile.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5, GridUnitType.Absolute) });
                g_Tile.RowDefinitions.Add(new RowDefinition { Height = new GridLength(SelectedIsAll ? 355 : 325, GridUnitType.Auto) });
            }

            var TitleContent = item.Content.FirstOrDefault(t => t.Ref == "text");
            // The title is empty when there is no "text" content.
            Label ImageHeader = new Label { Text = TitleContent != null ? WebUtility.HtmlDecode(TitleContent.Value.ToString()) : "", TextColor = dataManager.Options.DarkerGrey, FontSize = dataManager.Options.LargeTextSize, Margin = new Thickness(15, 0), FontFamily = dataManager.Options.CampusTileFont, VerticalTextAlignment = TextAlignment.Center };

            var Published = item.Properties.FirstOrDefault(t => t.Ref == "activationdate");
            // Date text comes from PublishDateString; without "activationdate" the label is empty.
            Label ImageDate = new Label { Text = Published != null ? PublishDateString(Published.Value.ToString()) : "", TextColor = dataManager.Options.DarkGrey, FontSize = dataManager.Options.PrimaryTextSize, Margin = new Thickness(15, 0), FontFamily = dataManager.Options.TextFamily, VerticalTextAlignment = TextAlignment.Center };

            // "👍-user" holds the user's own reaction id, and "👍" holds the total count.
            Bravatec.Core.Models.Api.Campus.List.Property count_like = item.Properties.FirstOrDefault(t => t.Ref == "👍-user");
            Bravatec.Core.Models.Api.Campus.List.Property count_total = item.Properties.FirstOrDefault(t => t.Ref == "👍");

            // Reaction id of the user's like, or 0 when not liked.
            int i_UserLike = 0;
            // The item counts as liked only when the user's reaction value parses as an int.
            // ClassId stores that reaction id ("0" means not liked), which the like handler uses
            // to decide between DELETE and PUT.
            bool b_LikedByUser = count_like != null && int.TryParse(count_like.Value.ToString(), out i_UserLike);

            // StyleId carries the item id for the like request.
            var Like = new SvgCachedImage { Margin = new Thickness(10, 0, 10, 20), Aspect = Aspect.Fill, WidthRequest = 30, Source = SvgImageSource.FromResource(b_LikedByUser ? "Bravatec.Xamarin.Shell.Images.liked.svg" : "Bravatec.Xamarin.Shell.Images.like.svg"), ClassId = string.Format("{0}", i_UserLike), StyleId = string.Format("{0}", item.Id) };
            // Shows the total, or "0" when absent. DiscoverItemLike_Tapped parses this text and
            // adds or subtracts one.
            Label LikeCount = new Label { Text = count_total != null ? WebUtility.HtmlDecode(count_total.Value.ToString()) : "0", TextColor = dataManager.Options.DarkerGrey, FontSize = dataManager.Options.PrimaryTextSize, Margin = new Thickness(0, 8, 0, 12), FontFamily = dataManager.Options.TextFamily };

            var tapGestureRecognizer = new TapGestureRecognizer();
            // The handler finds the count label through the icon's parent, so Like and LikeCount
            // must share the footer grid.
            tapGestureRecognizer.Tapped += DiscoverItemLike_Tapped;
            Like.GestureRecognizers.Add(tapGestureRecognizer);

            // Tapping the card opens the item through DiscoverAction, passing its title content.
            g_Tile.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    DiscoverAction(item, TitleContent);
                })
            });

            // Corner radius is 10 on iOS and 30 on other platforms; the tile becomes the frame's
            // content below.
            CustomFrame z_Frame = new CustomFrame()
            {
                IsClippedToBounds = true,
                Margin = new Thickness(10, 10, 10, 10),
                Padding = new Thickness(0, 0),
                CornerRadius = Device.RuntimePlatform == Device.iOS ? 10 : 30,
                BackgroundColor = Color.Transparent,
                HasShadow = false,
                BorderColor = Color.Transparent
            };


            // Card body rows, in order: title (Auto), date (20), a star filler only when there is
            // no media, the reasons panel (Auto) only in "for you", and a 50-high footer.
            Grid g_DiscoverItem = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };

            g_DiscoverItem.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Auto) });
            g_DiscoverItem.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20, GridUnitType.Absolute) });
            if (item.Media.Count == 0)
            {
                g_DiscoverItem.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            }
            if (SelectedIsAll)
            {
                g_DiscoverItem.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            }
            g_DiscoverItem.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) });

            // The white background spans every row defined so far, which is why the row
            // definitions must all be added before this line.
            g_DiscoverItem.Children.Add(new BoxView { Color = Color.White }, 0, 1, 0, g_DiscoverItem.RowDefinitions.Count);
            // Title in row 0, date in row 1.
            g_DiscoverItem.Children.Add(ImageHeader, 0, 0);
            g_DiscoverItem.Children.Add(ImageDate, 0, 1);

            if (SelectedIsAll)
            {
                #region For you reasons

                // Container for a rounded tinted background with the reasons stacked over it.
                Grid g_ReasonsContainer = new Grid { VerticalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Transparent };
                g_ReasonsContainer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                // The reasons panel sits after the title and date rows. It goes in row 3 when the
                // item has no media, because that layout has an extra filler row at 2.
                g_DiscoverItem.Children.Add(g_ReasonsContainer, 0, item.Media.Count == 0 ? 3 : 2);

                StackLayout g_ReasonsLayout = new StackLayout
                {
                    Margin = new Thickness(5, 0),
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // Rounded tinted background behind the reasons, inset 10 horizontally and 5
                // vertically.
                g_ReasonsContainer.Children.Add(new BoxView { Margin = new Thickness(10, 5), VerticalOptions = LayoutOptions.FillAndExpand, Color = Color.FromHex("E5F2F2"), CornerRadius = 18 });
                g_ReasonsContainer.Children.Add(g_ReasonsLayout);

                // First narrative entry with non-empty text. When one exists, each reason row gets
                // an info icon and can be tapped to show it.
                Content ForYouNarrative = item.Content.FirstOrDefault(f => f.Ref.ToLower() == "for_you_narrative" && f.Value.ToString() != "");

                // One row per "for_you_reason" content entry, in content order.
                foreach (var t in item.Content.Where(w => w.Ref == "for_you_reason"))
                {

                    Grid g_ReasonItem = new Grid { VerticalOptions = LayoutOptions.FillAndExpand };
                    g_ReasonItem.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                    g_ReasonItem.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                    g_ReasonItem.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    // A third column is added only when a narrative exists, to hold the info icon.
                    if (ForYouNarrative != null)
                    {
                        g_ReasonItem.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Absolute) });
                    }

                    // Star icon in column 0.
                    g_ReasonItem.Children.Add(new SvgCachedImage
                    {
                        HorizontalOptions = LayoutOptions.Center,
                        HeightRequest = 25,
                        WidthRequest = 25,
                        VerticalOptions = LayoutOptions.Center,
                        Margin = new Thickness(15, 5, 5, 5),
                        Source = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.ForYouFeedStar.svg"),
                    });
                    // Reason text in column 1; this is the label the narrative toggle edits.
                    g_ReasonItem.Children.Add(new Label { Text = t.Value.ToString(), FontFamily = dataManager.Options.TextFamily, FontSize = dataManager.Options.SecondaryTextSize, VerticalTextAlignment = TextAlignment.Center, TextColor = Color.Black, Margin = new Thickness(10, 6, 15, 6) }, 1, 0);
                    if (ForYouNarrative != null)
                    {
                        // Info icon in the third column, marking the row as expandable.
                        g_ReasonItem.Children.Add(new CachedImage()
                        {
                            HorizontalOptions = LayoutOptions.Center,
                            HeightRequest = 20,
                            WidthRequest = 20,
                            VerticalOptions = LayoutOptions.Center,
                            Margin = new Thickness(0, 0, 12, 0),
                            Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.InfoIcon.png"),
                        }, 2, 0);
                    }
                    // Stacked in content order.
                    g_ReasonsLayout.Children.Add(g_ReasonItem);

                    if (ForYouNarrative != null)
                    {
                        g_ReasonItem.GestureRecognizers.Add(new TapGestureRecognizer()
                        {
                            Command = new Command(() =>
                            {
                                // Tapping a reason adds the narrative under the reason text, and
                                // tapping again removes it. ClassId "Narrative" marks that it is
                                // showing. Last() throws if there is no label, rather than
                                // returning null.
                                var narrativelabel = (Label)g_ReasonItem.Children.Last(l => l is Label);
                                // A null ClassId means the narrative is hidden.
                                if (narrativelabel != null)
                                {
                                    if (narrativelabel.ClassId == null)
                                    {
                                        narrativelabel.ClassId = "Narrative";
                                        // For example, the reason "Popular in your group" becomes
                                        // "Popular in your group" followed by a line break and the
                                        // narrative.
                                        narrativelabel.Text = narrativelabel.Text += "\n" + ForYouNarrative.Value.ToString();
                                    }
                                    else
                                    {
                                        narrativelabel.ClassId = null;
                                        // Removing the same line-break-prefixed text restores the
                                        // reason as it was.
                                        narrativelabel.Text = narrativelabel.Text.Replace("\n" + ForYouNarrative.Value.ToString(), "");
                                    }
                                }
                            })
                        });
                    }
                }
                #endregion
            }

            // Footer columns outside "for you": 50 for like, 110 for the count (the share button
            // sits at its right edge), a star spacer and 50 for the pin. In "for you" the 110
            // column is dropped, so column 1 becomes the star column and the pin moves to column
            // 2.
            Grid g_Footer = new Grid { Margin = new Thickness(5, 0) };
            g_Footer.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Absolute) }); 
            
            if (!SelectedIsAll)
                g_Footer.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(110, GridUnitType.Absolute) });
            
            g_Footer.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            g_Footer.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Absolute) });

            // Like icon in column 0, with the count label next to it in column 1.
            g_Footer.Children.Add(Like, 0, 0);
            g_Footer.Children.Add(LikeCount, 1, 0);

            // Share button: an 85 by 35 rounded box with a share icon, aligned to the end of its
            // cell.
            Grid g_ShareButton = new Grid
            {
                HeightRequest = 35,
                WidthRequest = 85,
                Margin = new Thickness(5, 0, 10, 5),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                BackgroundColor = Color.Transparent
            };
            // The BoxView's default colour forms the button background.
            g_ShareButton.Children.Add(new BoxView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = 10
            });
            g_ShareButton.Children.Add(new SvgCachedImage
            {
                HorizontalOptions = LayoutOptions.Start,
                HeightRequest = 25,
                WidthRequest = 25,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(5, 0, 5, 5),
                Source = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.share.svg"),
            });

            // The share button is created for every tile but only placed in the footer outside
            // "for you" and only when the server allowed sharing. AllowShareForYou is set by a
            // background call, so tiles drawn before that reply arrive without the button.
            if (!SelectedIsAll && AllowShareForYou)
            {
                // Column 1 also holds the count label; End alignment places the button at the
                // right of that 110-wide column.
                g_Footer.Children.Add(g_ShareButton, 1, 0);
            }
            // The tap handler is attached whether or not the button is shown.
            g_ShareButton.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    // Items without a feedid property (or with one that is not an int) cannot be
                    // shared.
                    if (FeedId == 0)
                        return;

                    // The name is read again at tap time, with HTML entities decoded, and passed
                    // to the share page.
                    var Name = "";
                    var NameContent = item.Content.FirstOrDefault(t => t.Ref == "text");
                    if (NameContent != null)
                    {
                        Name = WebUtility.HtmlDecode(NameContent.Value.ToString());
                    }

                    // Pushed on this view's Navigation with the item's feed id, item id and name.
                    Navigation.PushAsync(new DiscoverShareItem(dataManager, FeedId, item.Id, Name));
                })
            });

            // The footer always takes the last row, however many rows were added above it.
            g_DiscoverItem.Children.Add(g_Footer, 0, g_DiscoverItem.RowDefinitions.Count - 1);

            // Card body in tile row 1, below the cover or the spacer.
            g_Tile.Children.Add(g_DiscoverItem, 0, 1);

            if (isPinned)
            {
                // The pin goes in the footer's last column: 3 outside "for you", 2 inside.
                g_Footer.Children.Add(new SvgCachedImage
                {
                    HorizontalOptions = LayoutOptions.End,
                    HeightRequest = 25,
                    WidthRequest = 25,
                    VerticalOptions = LayoutOptions.Start,
                    Margin = 5,
                    Source = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.pin.svg"),
                }, SelectedIsAll ? 2 : 3, 0);
            }
            // The highlight only applies in the "for you" feed; the -2 padding on the outer frame
            // leaves a thin primary-coloured border around the card.
            if (item.Id == itemToHighlight && itemToHighlight != -1 && SelectedIsAll)
            {
                // Outer frame in the primary colour, behind the card.
                Frame g_HighlightedTile = new Frame
                {
                    BackgroundColor = dataManager.Options.Primary,
                    Padding = new Thickness(-2),
                    Margin = new Thickness(0),
                    CornerRadius = 10,
                    IsClippedToBounds = true
                };
                // The card frame's padding is set to 0 inside the highlight.
                z_Frame.Padding = new Thickness(0);
                z_Frame.Content = g_Tile;
                g_HighlightedTile.Content = z_Frame;

                // Here the highlight frame, not z_Frame, is the child of the tiles grid.
                g_Tiles.Children.Add(g_HighlightedTile, i_Column, i_Row);
            }
            else
            {
                z_Frame.Content = g_Tile;
                // A normal card places z_Frame at the cursor cell.
                g_Tiles.Children.Add(z_Frame, i_Column, i_Row);
            }
        }

        #endregion

        #region Search/Filter

        /// <summary>
        /// Builds the full-screen filter overlay with search, popular tags and types. The caller
        /// adds it to the current Menu page, and ClassId "FilterScreen" lets DiscoverTag_Tapped
        /// find it and remove it.
        /// </summary>
        Grid DrawDiscoverFilterScreen()
        {
            #region Base Control
            // Root of the overlay: one star cell holding a vertical ScrollView.
            Grid g_Explore = new Grid
            {
                BackgroundColor = Color.White,
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ClassId = "FilterScreen",
                RowSpacing = 0
            };
            // Scrolls the whole filter content vertically.
            var sv_Explore = new ScrollView
            {
                BackgroundColor = Color.White,
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = ScrollOrientation.Vertical
            };

            g_Explore.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            g_Explore.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            #endregion

            #region Header
            // Content grid rows: 0 holds the 60-high title and close button, 1 the search, 2 the
            // popular tags and 3 the types. The Auto rows collapse when empty.
            var g_DiscoverCloseExplore = new Grid { BackgroundColor = Color.White, Margin = new Thickness(0, 0, 0, 0), HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.FillAndExpand };
            g_DiscoverCloseExplore.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60, GridUnitType.Absolute) });
            g_DiscoverCloseExplore.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_DiscoverCloseExplore.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_DiscoverCloseExplore.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });


            // Title at the left of row 0.
            g_DiscoverCloseExplore.Children.Add(new Label { Text = "Explore", HorizontalOptions = LayoutOptions.Start, FontSize = dataManager.Options.LargeTextSize, TextColor = Color.Black, FontFamily = dataManager.Options.TextFamilyBold, Margin = new Thickness(15, 0), VerticalTextAlignment = TextAlignment.Center }, 0, 0);
            // 40 by 40 grey close button at the right of row 0.
            var g_DiscoverClose = new Grid { HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center, Margin = new Thickness(15, 0) };
            g_DiscoverClose.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });
            g_DiscoverClose.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Absolute) });
            g_DiscoverClose.Children.Add(new BoxView { Color = Color.FromHex("E2E2E8"), CornerRadius = 3 });
            g_DiscoverClose.Children.Add(new CachedImageExtended { Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.CrossGrey.png"), DownsampleToViewSize = true, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, Margin = 10 });
            // Transparent box added over row 0 after the title and button, so a tap anywhere in
            // that row closes the screen.
            var b_CloseFilters = new BoxView { Color = Color.Transparent, CornerRadius = 0, Margin = 0, AutomationId = "Discover Filter Close" };
            b_CloseFilters.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    ((Grid)g_Explore.Parent).Children.Remove(g_Explore);
                })
            });
            g_DiscoverCloseExplore.Children.Add(g_DiscoverClose);
            g_DiscoverCloseExplore.Children.Add(b_CloseFilters);



            #endregion

            #region Search screen

            #region base
            // Search block: row 0 holds the entry, and row 1 holds the results header, hidden at
            // first.
            Grid g_DiscoverSearch = new Grid();
            g_DiscoverSearch.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            g_DiscoverSearch.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            // The results row starts at 0 height and is opened to 150 only once the search text is
            // longer than 2 characters.
            g_DiscoverSearch.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0, GridUnitType.Absolute) });
            #endregion

            #region Common
            // Light background spanning both rows.
            g_DiscoverSearch.Children.Add(new BoxView { HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Fill, Color = Color.FromHex("FBFBFB") }, 0, 1, 0, 2);

            // The entry sits in row 0.
            Entry e_DiscoverySearch = new Entry { BackgroundColor = Color.White, TextColor = dataManager.Options.DarkText, Margin = 20, Placeholder = "Search...", AutomationId = "Campus Discover Search" };
            g_DiscoverSearch.Children.Add(e_DiscoverySearch);

            // Results header rows: 0 holds the "Search for term" line with a Search chip, 1 the
            // "Results" caption and 2 the autocomplete tag chips.
            Grid g_SearchHeader = new Grid { HorizontalOptions = LayoutOptions.Fill };
            g_SearchHeader.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });
            g_SearchHeader.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });
            g_SearchHeader.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60, GridUnitType.Absolute) });
            // Placed in row 1 of the search block, which stays at 0 height until opened.
            g_DiscoverSearch.Children.Add(g_SearchHeader, 0, 1);

            // "Results" caption in row 1.
            g_SearchHeader.Children.Add(new Label { Text = "Results", FontFamily = dataManager.Options.TextFamilyBold, FontSize = dataManager.Options.SecondaryTextSize, VerticalTextAlignment = TextAlignment.Center, TextColor = Color.Black, Margin = new Thickness(10, 0) }, 0, 1);


            // A 120-wide caption column and a column for the chip.
            Grid g_SearchForTerm = new Grid { VerticalOptions = LayoutOptions.Fill, HorizontalOptions = LayoutOptions.Fill };
            g_SearchForTerm.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });
            g_SearchForTerm.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(120, GridUnitType.Absolute) });
            g_SearchForTerm.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            g_SearchHeader.Children.Add(g_SearchForTerm, 0, 0);

            // Stored in the field so the autocomplete callback fills the most recently built
            // screen.
            sl_SearchTags = new StackLayout { VerticalOptions = LayoutOptions.Fill, HorizontalOptions = LayoutOptions.FillAndExpand, Orientation = StackOrientation.Horizontal };
            ScrollView sv_SearchTags = new ScrollView { VerticalOptions = LayoutOptions.Fill, HorizontalOptions = LayoutOptions.FillAndExpand, Orientation = ScrollOrientation.Horizontal, Content = sl_SearchTags, Margin = new Thickness(0, 0, 0, 10)};
            g_SearchHeader.Children.Add(sv_SearchTags, 0, 2);

            // Each change records the text, then opens or closes the results.
            e_DiscoverySearch.TextChanged += (object sender, TextChangedEventArgs e) =>
            {
                // The latest text is recorded so each pending autocomplete timer can tell whether
                // it is still current.
                TagSearchTerm = e_DiscoverySearch.Text;

                // Three or more characters open the results: "abc" opens them, and deleting back
                // to "ab" closes them again.
                if (e_DiscoverySearch.Text.Length > 2)
                {
                    // The row definition is replaced rather than edited in place.
                    g_DiscoverSearch.RowDefinitions[1] = new RowDefinition { Height = new GridLength(150, GridUnitType.Absolute) };

                    // The previous Search chip is dropped. The new one carries the full text, and
                    // tapping it makes that text searchTerm.
                    g_SearchForTerm.Children.Clear();
                    g_SearchForTerm.Children.Add(new Label { Text = "Search for term", FontFamily = dataManager.Options.TextFamily, FontSize = dataManager.Options.SecondaryTextSize, HorizontalTextAlignment = TextAlignment.Start, HorizontalOptions = LayoutOptions.Fill, VerticalTextAlignment = TextAlignment.Center, TextColor = dataManager.Options.DarkText, Margin = new Thickness(10, 5, 0, 0) }, 0, 0);
                    g_SearchForTerm.Children.Add(GetTagGrid(e_DiscoverySearch.Text, "Search"), 1, 0);

                    // Every keystroke from three characters on schedules a delayed autocomplete
                    // check.
                    GetAutoCompleteTags(e_DiscoverySearch.Text);
                }
                else
                {
                    // Pending timers for longer text no longer match TagSearchTerm, so they skip
                    // the API call.
                    g_DiscoverSearch.RowDefinitions[1] = new RowDefinition { Height = new GridLength(0, GridUnitType.Absolute) };
                }
            };
            #endregion

            // The search block goes in row 1 of the content grid.
            g_DiscoverCloseExplore.Children.Add(g_DiscoverSearch, 0, 1);
            #endregion

            
            // Without popular tags, row 2 stays empty.
            if (l_DiscoverTags.Count > 0)
            {
                #region Tags

                // A 60-high caption row and a 250-high chip area.
                Grid g_DiscoverTags = new Grid { HorizontalOptions = LayoutOptions.Fill };
                g_DiscoverTags.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60, GridUnitType.Absolute) });
                g_DiscoverTags.RowDefinitions.Add(new RowDefinition { Height = new GridLength(250, GridUnitType.Absolute) });
                g_DiscoverTags.Children.Add(new Label { Text = "Popular Tags", FontSize = dataManager.Options.SecondaryTextSize, TextColor = Color.Black, FontFamily = dataManager.Options.TextFamilyBold, VerticalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Start, Margin = new Thickness(15, 0) });

                StackLayout g_TagList = new StackLayout { HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Start, Margin = new Thickness(10, 0) };
                // Wrapping row layout, so tags flow onto more lines.
                FlexLayout g_TagLayout = new FlexLayout
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    Direction = FlexDirection.Row,
                    Wrap = FlexWrap.Wrap,
                    JustifyContent = FlexJustify.Start,
                    AlignItems = FlexAlignItems.Start,
                    AlignContent = FlexAlignContent.Start
                };
                foreach (var tag in l_DiscoverTags)
                {
                    // Tag chips; a tap sets SelectedTag.
                    g_TagLayout.Children.Add(GetTagGrid(tag, "Tag"));
                }
                g_TagList.Children.Add(g_TagLayout);
                g_DiscoverTags.Children.Add(g_TagList, 0, 1);



                // Row 2 of the content grid.
                g_DiscoverCloseExplore.Children.Add(g_DiscoverTags, 0, 2);
                #endregion
            }

            #region Type Filter

            // A 60-high caption row and a 120-high chip area, 20 below the tags.
            Grid g_DiscoverType = new Grid { Margin = new Thickness(0, 20, 0, 0) };
            g_DiscoverType.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60, GridUnitType.Absolute) });
            g_DiscoverType.RowDefinitions.Add(new RowDefinition { Height = new GridLength(120, GridUnitType.Absolute) });
            g_DiscoverType.Children.Add(new Label { Text = "Type", FontSize = dataManager.Options.SecondaryTextSize, TextColor = Color.Black, FontFamily = dataManager.Options.TextFamilyBold, VerticalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Start, Margin = new Thickness(15, 0) }, 0, 2, 0, 1);

            // Same wrapping layout as the tags.
            FlexLayout g_TypeCards = new FlexLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                Direction = FlexDirection.Row,
                Wrap = FlexWrap.Wrap,
                Margin = new Thickness(5, 0),
                JustifyContent = FlexJustify.Start,
                AlignItems = FlexAlignItems.Start,
                AlignContent = FlexAlignContent.Start
            };
            foreach (var type in l_DiscoverTypes)
            {
                // Type chips; a tap sets SelectedFilter to the chip text. The list covers only the
                // pages loaded so far.
                g_TypeCards.Children.Add(GetTagGrid(type, "Type"));
            }
            g_DiscoverType.Children.Add(g_TypeCards, 0, 1);

            // Row 3 of the content grid.
            g_DiscoverCloseExplore.Children.Add(g_DiscoverType, 0, 3);
            #endregion


            #region AddExisting
            // The ScrollView holds the content grid, and the root holds the ScrollView.
            sv_Explore.Content = g_DiscoverCloseExplore;

            g_Explore.Children.Add(sv_Explore);


            #endregion

            // The caller adds the returned grid to the current Menu page.
            return g_Explore;
        }

        /// <summary>
        /// Debounces autocomplete: after 500 ms the request is made only if the term has not
        /// changed in the meantime, so only the last keystroke in a burst calls the API.
        /// </summary>
        void GetAutoCompleteTags(string InputSearchTerm)
        {
            // The catch covers only the scheduling of the timer; the callback runs later, outside
            // it.
            try
            {
                Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
                {
                    // For example, if "mat" and then "math" are typed within 500 ms, the "mat"
                    // timer finds TagSearchTerm is "math" and does nothing, and only the "math"
                    // timer calls the API.
                    if (InputSearchTerm == TagSearchTerm)
                    {
                        // Result blocks the timer callback, which runs on the UI thread, until the
                        // API replies.
                        var result = Task.Run(async () =>
                        {
                            // The term is added as a query only when it is not blank, after
                            // EncodeNonAsciiCharacters.
                            return await dataManager.api.CallApiAsync<List<Channel>>("/v1/campus/discover/tags/autocomplete" + (!string.IsNullOrWhiteSpace(InputSearchTerm) ? "?term=" + InputSearchTerm.EncodeNonAsciiCharacters() : ""));
                        }).Result;

                        // Item1 is the success flag and Item2 the channel list.
                        bool success = result.Item1;
                        List<Channel> results = result.Item2;

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // Chips are shown only when the call succeeded and the first channel
                            // has children; every other outcome shows the no-match text.
                            if (success && results != null && results.Count > 0 && results[0].Children.Count > 0)
                            {
                                // Replaces the previous suggestions.
                                sl_SearchTags.Children.Clear();
                                foreach (IChannelObject tag in results[0].Children)
                                {
                                    // These chips behave like popular tags: a tap sets
                                    // SelectedTag.
                                    sl_SearchTags.Children.Add(GetTagGrid(tag.Name, "Tag"));
                                }
                            }
                            else
                            {
                                sl_SearchTags.Children.Clear();
                                // Also shown after a failed call, not only when nothing matched.
                                sl_SearchTags.Children.Add(new Label { Text = "No tags match your search term...", TextColor = dataManager.Options.DarkText, FontSize = dataManager.Options.PrimaryTextSize, FontFamily = dataManager.Options.TextFamily, Margin = new Thickness(10, 0), VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Start, VerticalOptions = LayoutOptions.Fill, HorizontalOptions = LayoutOptions.Start });
                            }
                        });
                    }

                    // Returning false runs the timer only once.
                    return false;
                });
            }
            catch (Exception)
            {
                dataManager.APIFaultMessage("discover/tags/autocomplete", null);
            }
        }
        /// <summary>
        /// Builds a chip whose ClassId carries its kind (Tag, Type, Feed, Search, Remove or Locked)
        /// for DiscoverTag_Tapped. The label's ClassId carries the feed id. The BoxView stays at
        /// index 0 and the label at index 1, which the Feed case relies on.
        /// </summary>
        Grid GetTagGrid(string Text, string Type, bool Selected = false, string id="", int MarginLeft = 5)
        {
            // Every chip is handled by DiscoverTag_Tapped.
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += DiscoverTag_Tapped;

            // The chip's ClassId picks the case in DiscoverTag_Tapped. MarginLeft sets both
            // horizontal margins, and 5 sets the top and bottom.
            Grid g_TagArea = new Grid
            {
                ClassId = Type,
                Margin = new Thickness(MarginLeft, 5),
            };
            // 40 high; column 0 sizes to the text.
            g_TagArea.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });
            g_TagArea.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            // A second column is reserved only for the "X" of a Remove chip (25) or the lock icon
            // (40).
            g_TagArea.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(Type == "Remove" ? 25 : (Type == "Locked" ? 40 : 0), GridUnitType.Absolute) });

            // Selected chips are dark with white text and others light grey; the box spans both
            // columns.
            g_TagArea.Children.Add(new BoxView { Color = Selected ? Color.FromHex("20083F") : Color.FromHex("EAEAEF"), CornerRadius = 20, ClassId = Type, AutomationId = "Discover Select Tag" }, 0, 2, 0, 1);
            // The label's ClassId carries the id; only Feed chips pass one, and the "All" chip's
            // is empty. Text is limited to one line with tail truncation.
            g_TagArea.Children.Add(new Label { Text = Text, MaxLines = 1, FontFamily = dataManager.Options.TextFamily, FontSize = dataManager.Options.SecondaryTextSize, TextColor = Selected ? Color.White : dataManager.Options.DarkText, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, Margin = new Thickness(15, 0), ClassId = id, LineBreakMode = LineBreakMode.TailTruncation }, 0, 0);
            if (Type == "Remove")
            {
                // White "X" in column 1 of a Remove chip.
                g_TagArea.Children.Add(new Label { Text = "X", MaxLines = 1, FontFamily = dataManager.Options.TextFamily, FontSize = dataManager.Options.SecondaryTextSize, TextColor = Color.White, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Start, Margin = new Thickness(0, 0) }, 1, 0);
            }
            if (Type == "Locked")
            {
                // Lock icon in column 1 of a Locked chip.
                g_TagArea.Children.Add(new SvgCachedImage { Margin = new Thickness(5), Aspect = Aspect.AspectFit, HeightRequest = 20, Source = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.white_lock.svg") }, 1, 0);
            }

            // The whole chip is the tap target.
            g_TagArea.GestureRecognizers.Add(tapGestureRecognizer);

            return g_TagArea;
        }

        /// <summary>
        /// Handles every chip tap: resets all selections, applies the tapped one, closes the filter
        /// screen if it is open, and redraws from page 1.
        /// </summary>
        protected void DiscoverTag_Tapped(Object sender, EventArgs e)
        {
            Grid s = sender as Grid;

            // Locked chips ignore taps.
            if (s != null && s.ClassId != "Locked")
            {
                // The first label is the chip text; the "X" label of a Remove chip comes after it.
                Label lbl_Val = s.Children.FirstOrDefault(t => t is Label) as Label;

                // Reset
                SelectedTag = "";
                // Only one selection is active at a time: a tag, a type, a search or a feed.
                SelectedFilter = "All";
                searchTerm = "";
                SelectedFeed = "";

                switch (s.ClassId)
                {
                    // A tag hides the explore button row and leaves a single selected Remove chip
                    // showing the tag.
                    case "Tag":
                        SelectedTag = lbl_Val.Text;
                        sl_Feeds.Children.Clear();
                        ((Grid)Children.First()).RowDefinitions[0] = new RowDefinition { Height = new GridLength(0, GridUnitType.Absolute) };
                        sl_Feeds.Children.Add(GetTagGrid(lbl_Val.Text, "Remove", true, "", 5));
                        break;

                    // Same as Tag, but sets the client-side type filter.
                    case "Type":
                        SelectedFilter = lbl_Val.Text;
                        sl_Feeds.Children.Clear();
                        ((Grid)Children.First()).RowDefinitions[0] = new RowDefinition { Height = new GridLength(0, GridUnitType.Absolute) };
                        sl_Feeds.Children.Add(GetTagGrid(lbl_Val.Text, "Remove", true, "", 5));
                        break;

                    // Feed chip: the explore row comes back and the strip keeps all its chips.
                    case "Feed":
                        ((Grid)Children.First()).RowDefinitions[0] = new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) };
                        // The feed id comes from the label's ClassId; an empty id (the "All" chip)
                        // means no feed filter.
                        SelectedFeed = lbl_Val.ClassId;
                        // Every strip child is a chip Grid here, with its BoxView at index 0 and
                        // its text label at index 1.
                        foreach(var grd in sl_Feeds.Children)
                        {
                            Grid row = grd as Grid;
                            BoxView bx = row.Children[0] as BoxView;
                            Label lbl = row.Children[1] as Label;
                            // Chips are matched by label text, so two feeds with the same name
                            // would both show as selected.
                            bx.Color = lbl.Text == lbl_Val.Text ? Color.FromHex("20083F") : Color.FromHex("EAEAEF");
                            lbl.TextColor = lbl.Text == lbl_Val.Text ? Color.White : dataManager.Options.DarkText;
                        }
                        break;
                    // Every selection was already reset above, so removal only clears the strip
                    // and restores the explore row. The next draw rebuilds the feed chips and,
                    // when there is no "All" chip, selects the first feed again.
                    case "Remove":
                        // Removing the active chip clears the strip, so the next clearing draw
                        // rebuilds the feed chips.
                        sl_Feeds.Children.Clear();
                        ((Grid)Children.First()).RowDefinitions[0] = new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) };
                        break;

                    // Search chip from the filter screen: sets searchTerm, then behaves like Tag.
                    case "Search":
                        searchTerm = lbl_Val.Text;
                        sl_Feeds.Children.Clear();
                        ((Grid)Children.First()).RowDefinitions[0] = new RowDefinition { Height = new GridLength(0, GridUnitType.Absolute) };
                        sl_Feeds.Children.Add(GetTagGrid(lbl_Val.Text, "Remove", true, "", 5));
                        break;

                }
                // The cast throws if MainPage is not a NavigationPage.
                Bravatec.Xamarin.Forms.Menu.Menu CurrentPage = ((NavigationPage)Application.Current.MainPage).CurrentPage as Bravatec.Xamarin.Forms.Menu.Menu;
                // If the filter screen is open on the Menu page, it is closed.
                if (CurrentPage != null)
                {
                    var g_Container = (Grid)CurrentPage.Content;
                    Grid g_FilterContainer = g_Container.Children.FirstOrDefault(t => t is Grid && t.ClassId == "FilterScreen") as Grid;
                    if (g_FilterContainer != null)
                    {
                        g_Container.Children.Remove(g_FilterContainer);
                    }
                }

                // The overlay stays until the redraw finishes.
                ShowOverlay("Loading...");

                if (sl_Feeds.Children.Count > 0)
                {
                    // The strip is shown whenever it has chips; DrawDiscover builds feed chips
                    // only while the strip is visible.
                    sv_Feeds.IsVisible = true;
                }

                
                // Clearing redraw with the new selection, from page 1.
                DrawDiscover(true);
            }
        }

        #endregion


        #region Feed Tile Actions

        /// <summary>
        /// Toggles the user's like. ClassId holds the reaction id: when it is not "0" that reaction
        /// is deleted, otherwise a new reaction is created and its id is stored. The count label
        /// changes by one either way.
        /// </summary>
        protected async void DiscoverItemLike_Tapped(Object sender, EventArgs e)
        {
            // Any failure, including a count or id that is not a number, ends in the API fault
            // message.
            try
            {
                // The sender is the like icon added by DrawDiscoverGridTile.
                var img_Like = (SvgCachedImage)sender;

                // The icon's parent is the footer. Its first label is the count, because the like
                // icon, share button and pin are not labels.
                Label lbl_LikeCount = ((Grid)img_Like.Parent).Children.FirstOrDefault(t => t is Label) as Label;
                // int.Parse throws on a count that is not a number, and the catch then reports an
                // API fault.
                var i_LikeCount = lbl_LikeCount != null ? int.Parse(lbl_LikeCount.Text) : 0;

                int i_OldReaction;
                // A non-zero ClassId means the user already has a reaction, which is deleted.
                if (img_Like.ClassId != "0")
                {
                    i_OldReaction = int.Parse(img_Like.ClassId);
                    // The reply is not inspected; the icon, count and ClassId change whenever the
                    // call does not throw.
                    var result = await dataManager.api.CallApiAsync<JValue>(string.Format("/v1/campus//reactions/{0}", i_OldReaction), Bravatec.Xamarin.Forms.RequestMethod.DELETE);

                    img_Like.Source = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.like.svg");
                    // For example, a count of "5" becomes "4" and the icon returns to the empty
                    // one.
                    lbl_LikeCount.Text = string.Format("{0}", (i_LikeCount - 1));
                    img_Like.ClassId = "0";
                }
                else
                {
                    // StyleId holds the item id.
                    int fi = int.Parse(img_Like.StyleId);

                    // The PUT creates a 👍 reaction and returns its id in Item2.
                    var result = await dataManager.api.CallApiAsync<int>(string.Format("/v1/campus/feeditem/{0}/reactions?reaction=👍", fi), Bravatec.Xamarin.Forms.RequestMethod.PUT);
                    int reactionId = result.Item2;

                    img_Like.Source = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.liked.svg");
                    // For example, "5" becomes "6".
                    lbl_LikeCount.Text = string.Format("{0}", (i_LikeCount + 1));
                    // Stored so that the next tap deletes this reaction.
                    img_Like.ClassId = string.Format("{0}", reactionId);
                }
            }
            catch (Exception)
            {
                // Same fault path for both directions of the toggle.
                dataManager.APIFaultMessage("Campus/Discover/FeedItem/React", null);
            }
        }

        /// <summary>
        /// Records the tap, marks the item viewed and then acts on its first action only. The
        /// viewed call blocks the UI thread until it returns.
        /// </summary>
        void DiscoverAction(Bravatec.Core.Models.Api.Campus.List.Item item, Content Name)
        {
            // Activity is recorded for every tap, even when the item has no action.
            dataManager.RecordActivity(34, "Campus Discover Item Tapped - " + item.Id);

            // Items without actions do nothing more.
            if (item.Action.Count > 0)
            {
                // The reply is not used.
                var viewed = Task.Run(async () =>
                {
                    return await dataManager.api.CallApiAsync<JValue>(string.Format("/v1/campus/discover/feed/item/{0}/viewed", item.Id));
                }).Result;

                // Only the first action counts.
                Bravatec.Core.Models.Api.Campus.List.Action taction = item.Action.FirstOrDefault();
                // Refs other than these three do nothing.
                switch (taction.Ref.ToString())
                {
                    case "container":
                        // The item id is nullable; a null id skips entering the group.
                        if (item.Id != null)
                        {
                            ShowOverlay("Loading...");

                            // Entering a group adds a breadcrumb. Add throws if the id is already
                            // in the trail, and Name.Value throws if the item has no text content.
                            l_DiscoverBreadcrumbs.Add(item.Id.Value, Name.Value.ToString());

                            // The group id becomes the parent filter for the next draw.
                            i_ParentGroupId = (int)item.Id;
                            // Clearing draw inside the group. The breadcrumb bar appears because
                            // the trail is now not empty.
                            DrawDiscover(true);
                        }
                        break;

                    case "absoluteurl":
                        // The action value must be an absolute URI; otherwise the constructor
                        // throws.
                        Device.OpenUri(new Uri(taction.Value.ToString(), UriKind.Absolute));
                        break;

                    case "resourcedownload":
                        if (item.Properties.FirstOrDefault(t => t.Ref == "filename") != null || item.Action.Count > 0)
                        {
                            #region Download Resource

                            #region Check access to download
                            // Any failure here, including a failed call or an empty reply, is
                            // ignored and nothing opens.
                            try
                            {
                                var r = Task.Run(async () =>
                                {
                                    // The download link is fetched from the server at tap time
                                    // instead of being taken from the item, and it is only opened
                                    // when the reply holds a non-blank URL.
                                    return await dataManager.api.CallApiAsync<Core.Models.Api.Campus.List.Response>(string.Format("/v1/campus/discover/item/{0}/action?Ref={1}", item.Id, item.Action[0].Ref));
                                }).Result;

                                // The first action of the first returned item holds the link.
                                if (r.Item2.Items.Count > 0 && r.Item2.Items[0].Action.Count > 0)
                                {
                                    string url = r.Item2.Items[0].Action[0].Value.ToString();
                                    if (!string.IsNullOrWhiteSpace(url))
                                    {
                                        // Handed to the platform to open.
                                        Device.OpenUri(new Uri(url, UriKind.Absolute));
                                    }
                                }
                            }
                            catch
                            {
                            }

                            #endregion

                            #endregion
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Formats a date in words: "Today", "Yesterday", the weekday within the last week, "Last
        /// Week" from 8 to 14 days ago, and "dd MMM yyyy" before that. Text that does not parse
        /// gives "".
        /// </summary>
        string PublishDateString(string InputDateString)
        {
            // Stays empty when parsing fails.
            string ret = "";

            DateTime dt;
            // On failure dt is DateTime.MinValue; only res is checked afterwards.
            bool res = DateTime.TryParse(InputDateString, out dt);
            // Converted to local time, so days are judged by the device's calendar.
            dt = dt.ToLocalTime();
            if (res == true)
            {
                // The result of this call is discarded, so dt keeps its local time.
                dt.ToUniversalTime();
                // Only the date parts are compared, so the time of day does not matter.
                if (dt.Date == DateTime.Today)
                {
                    ret = "Today";
                }
                else if (dt.Date == DateTime.Today.AddDays(-1))
                {
                    ret = "Yesterday";
                }
                else if (dt.Date < DateTime.Today.AddDays(-14))
                {
                    // For example, 15 or more days ago gives day, short month and year. Exactly 14
                    // days ago is not earlier than Today minus 14, so it falls through to "Last
                    // Week".
                    ret = dt.ToString("dd MMM yyyy");
                }
                else if (dt.Date < DateTime.Today.AddDays(-7))
                {
                    // Reached for dates 8 to 14 days ago.
                    ret = "Last Week";
                }
                else
                {
                    // Covers the last 7 days and any future date; exactly 7 days ago gives today's
                    // weekday name. DayOfWeek.ToString gives the English name, such as "Monday".
                    ret = dt.DayOfWeek.ToString();
                }
            }

            return ret;
        }
        #endregion

        #region Common
        /// <summary>
        /// The overlay is only shown if it is not already visible, so repeated calls do not stack;
        /// the text is set after it is shown.
        /// </summary>
        void ShowOverlay(string message)
        {
            // With no controller, nothing is shown.
            if (OverlayController != null && !OverlayController.IsOverlayVisible())
            {
                OverlayController.ShowOverlay();
                // The text is changed after the overlay appears.
                OverlayController.ChangeOverlayText(message);
            }
        }
        /// <summary>
        /// Hides the overlay only when it is visible, so calling it with none shown does nothing.
        /// </summary>
        void HideOverlay()
        {
            if (OverlayController != null && OverlayController.IsOverlayVisible())
            {
                OverlayController.HideOverlay();
            }
        }
        #endregion
    }
}
