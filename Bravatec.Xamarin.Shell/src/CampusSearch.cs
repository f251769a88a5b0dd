/*
 * Builds a campus search page in which an entry box feeds a one-second delayed search against the
 * campus search API, and the returned channels are drawn either as history and popular suggestions
 * (blank term) or as result rows (any other term). Control runs from the entry events through
 * GetSearchResults, which waits and then starts GetSearchResultsAsync; that method stores the
 * channels and category filters in fields and posts DrawEmptySearch or DrawSearches to the main
 * thread. Those fields are shared state: s_SearchTerm decides whether a delayed search still
 * applies, l_Channels holds the last response, and l_AllFilters and l_ActiveFilters decide which
 * rows the draw methods show. Tapping a result goes through Object_Tapped, which either starts a
 * course through an SSO call in LaunchCourse or fetches a bookshelf resource and opens it through
 * OpenBookshelfItem. Several API calls here block the calling thread with Task.Run(...).Result
 * until they finish.
 */
using Bravatec.Core.Models;
using Bravatec.Core.Models.Api;
using Bravatec.Xamarin.Forms;
using Enums = Bravatec.Xamarin.Forms.Enums;
using Bravatec.Xamarin.Forms.Controls;
using Bravatec.Xamarin.Forms.Menu;
using Bravatec.Xamarin.Shell.Classes;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using Plugin.Permissions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Api = Bravatec.Xamarin.Shell.Classes.Api;
using Channel = Bravatec.Core.Models.Api.Campus.Channel;
using Device = Xamarin.Forms.Device;
using Exception = System.Exception;
using Permission = Plugin.Permissions.Abstractions.Permission;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;
using Result = Bravatec.Core.Models.Api.Campus.Search.Result;

namespace Bravatec.Xamarin.Shell
{
    public class CampusSearch : MenuContainerPage
    {
        /// <summary>
        /// Shared by every API call and by all styling; the constructor passes it to the Api
        /// instance below, and other methods use its own api member.
        /// </summary>
        private DataManager dataManager;
        private Entry e_Search;
        private readonly Api Api;
        /// <summary>
        /// sl_Headers holds the "Showing results for" row in result mode, and in blank-term mode it
        /// holds every section header and suggestion row; sl_Entries holds only result rows and the
        /// "No Results Found" label.
        /// </summary>
        private StackLayout sl_Headers, sl_Entries;
        /// <summary>
        /// Only ever set back to 0 here, through Interlocked.Exchange, at the end of each
        /// navigation branch in OpenBookshelfItem and LaunchCourse.
        /// </summary>
        private double _isNavigating;
        private Grid g_Body;
        private ILoadingOverlayControl _overlayController;
        /// <summary>
        /// Resolved from the DependencyService on first read and cached; if no implementation is
        /// registered the result is null and the lookup is repeated on each later read, which is
        /// why GetSearchResults checks it for null.
        /// </summary>
        public ILoadingOverlayControl OverlayController => _overlayController ?? (_overlayController = DependencyService.Get<ILoadingOverlayControl>());

        private List<Channel> l_Results = new List<Channel>();
        /// <summary>
        /// Latest term the user committed; the delayed search compares against it, so every path
        /// that starts a search sets it first.
        /// </summary>
        private string s_SearchTerm = "";

        /// <summary>
        /// Distinct Category values of all results in the last response, rebuilt on every
        /// successful search and listed as checkboxes by DrawFilterScreen.
        /// </summary>
        private List<string> l_AllFilters = new List<string>();
        /// <summary>
        /// Categories currently shown; results with a blank Category pass regardless of this list.
        /// </summary>
        private List<string> l_ActiveFilters = new List<string>();

        /// <summary>
        /// Channels from the last successful response, read by both draw methods and replaced only
        /// when a call succeeds.
        /// </summary>
        private List<Channel> l_Channels = new List<Channel>();

        public CampusSearch(DataManager dm) : base(false)
        {
            dataManager = dm;
            Api = new Api(dataManager);

            // Row 0 is the 60 high search bar and row 1 sizes to the scrolling result area; the
            // filter screen is later laid over both rows.
            g_Body = new Grid { BackgroundColor = dataManager.Options.PageBackground };
            g_Body.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
            g_Body.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            Grid g_Header = new Grid { BackgroundColor = Color.White, Padding = 10 };
            // Column 0 is the 40 wide search icon and column 1 takes the rest for the entry.
            g_Header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            g_Header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            BoxView bx_TouchMask = new BoxView { AutomationId = "Campus Run Search", Color = Color.Transparent, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
            // The button, the icon and the transparent mask below all go into cell 0,0, stacked in
            // the order added, so the mask added last sits on top and receives the taps.
            g_Header.Children.Add(new Button { Text = "", BackgroundColor = Color.LightGray, BorderColor = Color.LightGray, CornerRadius = 5, BorderWidth = 1 });
            g_Header.Children.Add(new SvgCachedImage
            {
                Source = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.icon_search.svg"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10, 10),
                DownsampleToViewSize = true,
                HeightRequest = 30,
                WidthRequest = 30
            });
            g_Header.Children.Add(bx_TouchMask);

            e_Search = new Entry
            {
                BackgroundColor = Color.White,
                FontSize = dataManager.Options.PrimaryTextSize,
                FontFamily = dataManager.Options.TextFamily,
                PlaceholderColor = Color.FromHex("C6C6C6"),
                TextColor = dataManager.Options.DarkText,
                Placeholder = "Search...",
                Margin = new Thickness(10, 0),
                AutomationId = "Campus Main Search"
            };

            // The search runs when the entry loses focus, not on each keystroke, and only for
            // terms of three or more characters.
            e_Search.Unfocused += (object sender, FocusEventArgs e) =>
            {
                s_SearchTerm = e_Search.Text;

                // Example: "ab" stores the term but starts nothing; "abc" records the activity and
                // schedules a search for "abc".
                if (e_Search.Text != null && e_Search.Text.Length > 2)
                {
                    dataManager.RecordActivity((int)Enums.UserActivity.Interaction, "Campus Search Changed - " + e_Search.Text);
                    GetSearchResults(e_Search.Text);
                }
            };
            g_Header.Children.Add(e_Search, 1, 0);

            // Tapping the icon only warns about short terms; it starts no search itself, so a
            // valid term is searched when the entry loses focus.
            bx_TouchMask.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    s_SearchTerm = e_Search.Text;
                    if (e_Search.Text == null || e_Search.Text.Length < 3)
                    {
                        DisplayAlert("Warning", "Search term must be at least 3 characters", "OK");
                    }
                })
            });

            // Only a cleared box starts a search here, which brings back the blank-term view;
            // non-empty edits wait for the Unfocused handler.
            e_Search.TextChanged += async (object sender, TextChangedEventArgs e) =>
            {
                s_SearchTerm = e_Search.Text;
                if (string.IsNullOrWhiteSpace(e_Search.Text))
                {
                    // The stored term is forced to "", so the delayed check in GetSearchResults
                    // only passes when the text is exactly ""; for null or whitespace text the
                    // captured value differs and no search runs.
                    s_SearchTerm = "";
                    GetSearchResults(e_Search.Text);
                }

            };
            g_Header.Children.Add(e_Search);
            g_Body.Children.Add(g_Header);

            sl_Headers = new StackLayout { BackgroundColor = dataManager.Options.PageBackground };
            sl_Entries = new StackLayout { BackgroundColor = Color.White };

            // Two auto-sized rows stack the header stack above the result stack inside one scroll
            // view.
            Grid g_StackHolder = new Grid();
            g_StackHolder.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_StackHolder.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            g_StackHolder.Children.Add(sl_Headers, 0, 0);
            g_StackHolder.Children.Add(sl_Entries, 0, 1);

            ScrollView sv = new ScrollView() { Content = g_StackHolder, Orientation = ScrollOrientation.Vertical };
            g_Body.Children.Add(sv, 0, 1);
            // s_SearchTerm starts as "", so this first delayed call matches and loads the history
            // and popular lists after one second.
            GetSearchResults("");
            Content = g_Body;
        }

        // Made synchronous via task because it seemed to be getting cancelled
        private bool CheckIsApiEnabled()
        {
            try
            {
                DataManager dm = dataManager;

                // Task.Run moves the async call off the calling thread and .Result blocks until it
                // finishes; a failure arrives as an exception and is reported as false below.
                bool b = Task.Run(async () => await new Api(dm).IsApiEnabled()).Result;
                if (b)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Call this for every keystroke during search
        /// The user stops typing then after 1 second, initiates the search
        /// </summary>
        private void GetSearchResults(string searchTerm)
        {
            // Show processing
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                // Captured term versus the latest one: if the user committed "abcd" within the
                // second after "abc" was scheduled, the "abc" timer finds a mismatch and does
                // nothing, so only the last term is searched.
                if (s_SearchTerm == searchTerm)
                {
                    // Create populate overlay 
                    if (OverlayController != null && !OverlayController.IsOverlayVisible())
                    {
                        OverlayController.ShowOverlay();
                        OverlayController.ChangeOverlayText("Loading Results...");
                    }

                    // Started without awaiting, as this method is async void; the timer callback
                    // returns straight away.
                    GetSearchResultsAsync(searchTerm);
                }

                // Returning false stops Device.StartTimer after this single tick.
                return false;
            });
        }

        private async void GetSearchResultsAsync(string searchTerm)
        {
            List<Channel> channels = new List<Channel>();
            bool success = false;
            var query = "";

            // A blank term asks for the autocomplete endpoint, whose channels feed the History and
            // Popular sections of DrawEmptySearch.
            if (string.IsNullOrWhiteSpace(searchTerm))
            {
                query = "/autocomplete";
            }
            else
            {
                //We dont want to search in content because of performance reasons for mobile app; The content data is too large to process through.
                query = "?term=" + searchTerm + "&IncludeContent=false&IncludeSmart=false";
            }

            // Any exception is swallowed and leaves success false, so a thrown call and a reported
            // failure both end in the same alert.
            try
            {
                (success, channels) = await Api.CallApiAsync<List<Channel>>("/v1/campus/search" + query, RequestMethod.Get);
            }
            catch (Exception) { }

            // On failure the previous channels, filters and drawn rows are kept as they were.
            if (!success)
            {
                SomethingWentWrong();
                return;
            }

            // Update the filters using all results
            // Add new filters only
            l_AllFilters.Clear();
            // Each child is cast to Result to read its Category; per channel duplicates go first,
            // then across channels below. Example: channels with categories [eLearning, Bookshelf]
            // and [Bookshelf] give [eLearning, Bookshelf].
            foreach (Channel temp in channels)
            {
                l_AllFilters.AddRange(temp.Children.Select(t => ((Result)t).Category).Distinct());
            }

            // Remove any duplications
            l_AllFilters = l_AllFilters.Distinct().ToList();

            // Default to all checked
            l_ActiveFilters.AddRange(l_AllFilters.Except(l_ActiveFilters));

            l_Channels = channels;

            // The term, not the shape of the data, chooses the drawing: blank shows suggestions,
            // anything else shows results.
            if (string.IsNullOrWhiteSpace(searchTerm))
            {
                // The draw methods rebuild views, so the work is posted to the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    DrawEmptySearch();
                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    DrawSearches();
                });
            }
        }

        /// <summary>
        /// Deletes one history entry on the server, then reloads using the current entry text.
        /// </summary>
        private async void ArchiveSearchTermAsync(string searchTerm)
        {
            try
            {
                await Api.CallApiAsync<int>("/v1/campus/search/history" +
                    "?term=" + searchTerm, RequestMethod.Delete);

                // This goes through the one-second delay, so the reload only happens if
                // s_SearchTerm still equals the entry text then; if the delete throws, the catch
                // skips the reload.
                GetSearchResults(e_Search.Text);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Draw a list of search results
        /// </summary>
        private void DrawSearches()
        {
            // Both stacks are cleared, so rows from the blank-term view or an earlier search never
            // mix with the new results.
            sl_Headers.Children.Clear();
            sl_Entries.Children.Clear();

            // Header Row
            Grid g_Header = new Grid();
            // Column 0 holds the header text and column 1 is a 60 wide refine button built from a
            // background box, an icon and a touch mask stacked in the same cell.
            g_Header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            g_Header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
            g_Header.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });

            g_Header.Children.Add(new Label
            {
                Text = "Showing results for " + s_SearchTerm,
                FontFamily = dataManager.Options.TextFamily,
                FontSize = dataManager.Options.SecondaryTextSize,
                TextColor = dataManager.Options.DarkText,
                Margin = new Thickness(10),
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            });

            g_Header.Children.Add(new BoxView { Color = Color.FromHex("E2E2E8"), CornerRadius = 3, Margin = 10 }, 1, 0);

            g_Header.Children.Add(new SvgCachedImage
            {
                Source = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.refine.svg"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = 20
            }, 1, 0);

            BoxView bx_TouchMask = new BoxView { Color = Color.Transparent, CornerRadius = 0, Margin = 0 };
            g_Header.Children.Add(bx_TouchMask, 1, 0);

            bx_TouchMask.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    Grid g_FilterScreen = DrawFilterScreen();
                    // The filter screen spans column 0 to 1 and rows 0 to 2 of the page grid, so
                    // it covers both the search bar and the results until its close control
                    // removes it.
                    g_Body.Children.Add(g_FilterScreen, 0, 1, 0, 2);
                })
            });

            sl_Headers.Children.Add(g_Header);

            foreach (Channel channel in l_Channels)
            {
                // Skip if there is nothing to show
                if (channel.Children.Count <= 0) continue;

                // Keeps a child if its Category is blank or still active, then takes at most the
                // first 50 per channel before the cast, so the cap counts filtered items only.
                List<Result> results = channel.Children.Where(t => String.IsNullOrWhiteSpace(((Result)t).Category) || l_ActiveFilters.Contains(((Result)t).Category)).Take(50).Cast<Result>().ToList();

                // The index restarts at 1 for each channel, so automation ids such as "Campus
                // Search Item 1" can repeat across channels.
                int index = 0;
                foreach (Result result in results)
                {
                    index += 1;
                    Grid g_Result = new Grid();
                    int i_ItemHeight = 40;

                    // Only channels whose Category is "Smart" or "Search" produce rows; any other
                    // channel falls to the default case and draws nothing.
                    switch (channel.Category)
                    {
                        case "Smart":
                        case "Search":
                            // The 80 high row is split 2 to 1 by the star rows, giving the name
                            // about two thirds of the height and the category label the rest.
                            i_ItemHeight = 80; //double row to add gap for smaller text without image       
                            g_Result.HeightRequest = i_ItemHeight;
                            g_Result.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });
                            g_Result.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                            g_Result.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                            g_Result.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                            // Add image if appropriate... this should include catalogue images, product thumbnails, etc.
                            if (result.Icon != null)
                            {
                                ImageSource whichImage;
                                if (!string.IsNullOrWhiteSpace(result.Icon)) // Check the response doesn't return a null or empty value 
                                {
                                    // new Uri needs an absolute address here and throws
                                    // UriFormatException for a relative or malformed string.
                                    whichImage = ImageSource.FromUri(new Uri(result.Icon));
                                }
                                else
                                {
                                    whichImage = DefaultSource(result);
                                }

                                // The image spans rows 0 to 2 of column 0, so it sits beside both
                                // the name and the category.
                                g_Result.Children.Add(new CachedImageExtended
                                {
                                    BackgroundColor = Color.FromHex("EAEAEF"),
                                    Source = whichImage,
                                    DownsampleToViewSize = true,
                                    Margin = 10,
                                    HeightRequest = i_ItemHeight,
                                    WidthRequest = i_ItemHeight,
                                    HorizontalOptions = LayoutOptions.Center,
                                    VerticalOptions = LayoutOptions.Center,
                                }, 0, 1, 0, 2);
                            }

                            g_Result.Children.Add(new Label
                            {
                                Text = result.Name,
                                FontSize = dataManager.Options.PrimaryTextSize,
                                TextColor = dataManager.Options.DarkText,
                                FontFamily = dataManager.Options.TextFamily,
                                Margin = new Thickness(10, 5),
                                VerticalTextAlignment = TextAlignment.Center,
                                MaxLines = 2,
                                LineBreakMode = LineBreakMode.TailTruncation
                            }, 1, 0);

                            // Subtitle, so we know where this result came from
                            g_Result.Children.Add(new Label
                            {
                                Text = result.Category,
                                FontSize = dataManager.Options.SmallTextSize,
                                TextColor = dataManager.Options.DarkText,
                                FontFamily = dataManager.Options.TextFamilyLight,
                                Margin = new Thickness(10, 0)
                            }, 1, 1);

                            // A one pixel line at the bottom of column 1 across both rows
                            // separates this row from the next.
                            g_Result.Children.Add(new BoxView { HeightRequest = 1, VerticalOptions = LayoutOptions.End, HorizontalOptions = LayoutOptions.FillAndExpand, Color = Color.FromHex("F4F4F6") }, 1, 2, 0, 2);

                            g_Result.AutomationId = "Campus Search Item " + index.ToString();
                            g_Result.GestureRecognizers.Add(new TapGestureRecognizer
                            {
                                Command = new Command(() =>
                                {
                                    // The foreach variable is fresh on each pass, so every row's
                                    // tap handler holds its own result.
                                    Object_Tapped(result);
                                })
                            });
                            sl_Entries.Children.Add(g_Result);
                            break;

                        default:
                            break;
                    }
                }
            }

            // If no results...
            if (sl_Entries.Children.Count == 0)
            {
                sl_Entries.Children.Add(new Label
                {
                    Text = "No Results Found...",
                    TextColor = dataManager.Options.DarkText,
                    Margin = new Thickness(20, 0, 40, 0),
                    MaxLines = 1,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    HeightRequest = 60,
                    FontFamily = dataManager.Options.TextFamily,
                    FontSize = dataManager.Options.SecondaryTextSize
                });
            }
            // The overlay shown by GetSearchResults is hidden only after the rows are built.
            OverlayController.HideOverlay();
        }

        /// <summary>
        /// Show search history/most popular when search box is empty
        /// </summary>
        private void DrawEmptySearch()
        {
            sl_Headers.Children.Clear();
            sl_Entries.Children.Clear();

            // In this view the section headers and every suggestion row go into sl_Headers, so
            // sl_Entries stays empty.
            foreach (Channel channel in l_Channels)
            {
                // Skip if there is nothing to show
                if (channel.Children.Count <= 0)
                    continue;

                // Category Header
                Grid g_SearchSectionHeader = new Grid { HeightRequest = 60 };
                g_SearchSectionHeader.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                g_SearchSectionHeader.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                g_SearchSectionHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
                g_SearchSectionHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                // Section Header Label
                g_SearchSectionHeader.Children.Add(new Label { Text = channel.Category, TextColor = dataManager.Options.DarkGrey, FontFamily = dataManager.Options.TextFamily, FontSize = dataManager.Options.SecondaryTextSize }, 1, 1);
                sl_Headers.Children.Add(g_SearchSectionHeader);

                // Search History / Popular
                List<Result> results = channel.Children.Where(t => String.IsNullOrWhiteSpace(((Result)t).Category) || l_ActiveFilters.Contains(((Result)t).Category)).Take(50).Cast<Result>().ToList();

                int index = 0;
                foreach (Result result in results)
                {
                    index += 1;
                    Grid g_Result = new Grid();
                    int i_ItemHeight = 40;

                    // "History" rows get a delete control and "Popular" rows do not; channels with
                    // other names draw only their header.
                    switch (channel.Category)
                    {
                        case "History":
                            i_ItemHeight = 50;

                            g_Result.RowDefinitions.Add(new RowDefinition { Height = new GridLength(i_ItemHeight) });
                            g_Result.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                            g_Result.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });

                            // Bold background for primary result
                            g_Result.Children.Add(new BoxView { Color = Color.FromHex("EAEAEF"), CornerRadius = 20, HeightRequest = i_ItemHeight, VerticalOptions = LayoutOptions.Center, Margin = new Thickness(10, 5) }, 0, 2, 0, 1);

                            Label l_SearchResult = new Label
                            {
                                Text = result.Name,
                                TextColor = dataManager.Options.DarkText,
                                MaxLines = 1,
                                LineBreakMode = LineBreakMode.TailTruncation,
                                Margin = new Thickness(20, 0, 40, 0),
                                VerticalTextAlignment = TextAlignment.Center,
                                AutomationId = "Campus Search Item " + index.ToString(),
                                FontFamily = dataManager.Options.TextFamily,
                                FontSize = dataManager.Options.PrimaryTextSize
                            };

                            l_SearchResult.GestureRecognizers.Add(new TapGestureRecognizer
                            {
                                Command = new Command(() =>
                                {
                                    // Setting the entry text fires TextChanged, which does nothing
                                    // for non-blank text; s_SearchTerm is set before the call so
                                    // the delayed check in GetSearchResults matches this term.
                                    e_Search.Text = l_SearchResult.Text;
                                    s_SearchTerm = l_SearchResult.Text;
                                    GetSearchResults(l_SearchResult.Text);
                                })
                            });

                            g_Result.Children.Add(l_SearchResult);

                            // Search History removal control.
                            CachedImageExtended ci_Delete = new CachedImageExtended
                            {
                                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.CrossGrey.png"),
                                DownsampleToViewSize = true,
                                VerticalOptions = LayoutOptions.Center,
                                HorizontalOptions = LayoutOptions.End,
                                HeightRequest = 20,
                                WidthRequest = 20,
                                Margin = new Thickness(20, 0)
                            };

                            g_Result.Children.Add(ci_Delete, 1, 0);

                            // The transparent mask covers only the 50 wide column holding the
                            // cross, so deletion needs a tap there and taps on the text still
                            // search.
                            BoxView bx_TouchMask = new BoxView { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, Color = Color.Transparent, AutomationId = "Campus Search Delete Item " + index.ToString() };
                            bx_TouchMask.GestureRecognizers.Add(new TapGestureRecognizer()
                            {
                                Command = new Command(async () =>
                                {
                                    g_Result.FadeTo(0, 2000);
                                    // The row is hidden at once; the server delete and reload
                                    // follow through ArchiveSearchTermAsync.
                                    g_Result.IsVisible = false;
                                    ArchiveSearchTermAsync(result.Name);
                                })
                            });

                            g_Result.Children.Add(bx_TouchMask, 1, 0);

                            sl_Headers.Children.Add(g_Result);
                            break;

                        case "Popular":
                            i_ItemHeight = 40;

                            Label lbl_Popular = new Label
                            {
                                Text = result.Name,
                                FontSize = dataManager.Options.PrimaryTextSize,
                                TextColor = dataManager.Options.DarkText,
                                Margin = new Thickness(20, 0, 40, 0),
                                VerticalTextAlignment = TextAlignment.Center,
                                HeightRequest = i_ItemHeight,
                                AutomationId = "Campus Search Item " + index.ToString(),
                                FontFamily = dataManager.Options.TextFamily,
                                MaxLines = 1,
                                LineBreakMode = LineBreakMode.TailTruncation
                            };

                            lbl_Popular.GestureRecognizers.Add(new TapGestureRecognizer
                            {
                                Command = new Command(() =>
                                {
                                    // Same steps as a history tap: fill the box, store the term so
                                    // the delayed check matches, then search.
                                    e_Search.Text = lbl_Popular.Text;
                                    s_SearchTerm = lbl_Popular.Text;
                                    GetSearchResults(lbl_Popular.Text);
                                })
                            });

                            g_Result.Children.Add(lbl_Popular);
                            sl_Headers.Children.Add(g_Result);
                            break;

                        default:
                            break;
                    }
                }
            }
            OverlayController.HideOverlay();
        }

        /// <summary>
        /// Draw filter options 
        /// </summary>
        /// <returns></returns>
        private Grid DrawFilterScreen()
        {
            // Returned unattached; the caller in DrawSearches places it over the page grid.
            Grid g_FilterScreen = new Grid
            {
                BackgroundColor = Color.White,
                Margin = 10,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            // Row 0 is a 60 high header with the title and close button, and row 1 takes the rest
            // for the checkbox list.
            g_FilterScreen.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
            g_FilterScreen.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            // Header
            g_FilterScreen.Children.Add(new Label { Text = "Filters", VerticalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Start, FontSize = dataManager.Options.LargeTextSize, TextColor = Color.Black, FontFamily = dataManager.Options.TextFamilyBold, Margin = new Thickness(15, 0) });

            // Close (modal) button
            Grid g_Button = new Grid { HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center, Margin = new Thickness(15, 0) };
            g_Button.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            g_Button.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            g_Button.Children.Add(new BoxView { Color = Color.FromHex("E2E2E8"), CornerRadius = 3 });
            g_Button.Children.Add(new CachedImageExtended
            {
                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.CrossGrey.png"),
                DownsampleToViewSize = true,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Margin = 10
            });

            // The mask is added to the filter screen itself at row 0, filling that row, so a tap
            // anywhere across the header closes the screen, not just on the cross.
            BoxView bx_TouchMask = new BoxView { Color = Color.Transparent, CornerRadius = 0, Margin = 0, AutomationId = "Discover Filter Close" };
            bx_TouchMask.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    dataManager.RecordActivity((int)Enums.UserActivity.Bookshelf, "Campus Search Update Filters");
                    // Removing the overlay and redrawing here is the only point where checkbox
                    // changes show up in the results.
                    g_Body.Children.Remove(g_FilterScreen);
                    DrawSearches();
                })
            });
            g_FilterScreen.Children.Add(g_Button);
            g_FilterScreen.Children.Add(bx_TouchMask);

            // List of filters
            StackLayout sl_List = new StackLayout();
            g_FilterScreen.Children.Add(sl_List, 0, 1);

            // Create controls for each available filter
            foreach (string s in l_AllFilters)
            {
                Grid g_Filter = new Grid { ClassId = s };
                g_Filter.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
                g_Filter.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                g_Filter.Children.Add(new FontLabel
                {
                    Text = s,
                    TextColor = dataManager.Options.DarkText,
                    FontSize = dataManager.Options.PrimaryTextSize,
                    FontFamily = dataManager.Options.TextFamilyLight,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Start,
                    Margin = new Thickness(20, 0, 0, 0)
                }, 1, 0);

                // Add at the front, so it appears before the label
                Checkbox sw_State = new Checkbox
                {
                    IsChecked = l_ActiveFilters.Contains(s),
                    ClassId = s,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 40,
                    HeightRequest = 40,
                    Margin = new Thickness(0, 0, 0, 0),
                    AutomationId = "ath_Usr_Filter " + s
                };
                g_Filter.Children.Add(sw_State);

                // The handler only edits l_ActiveFilters; nothing is redrawn until the screen is
                // closed.
                sw_State.OnCheckChanged += (sender, e) =>
                {
                    if (sw_State.IsChecked)
                    {
                        // The box is checked only while its entry is in the list, so checking
                        // adds the one entry and unchecking removes it.
                        l_ActiveFilters.Add(s);
                    }
                    else
                    {
                        l_ActiveFilters.Remove(s);
                    }
                };

                sl_List.Children.Add(g_Filter);
            }
            return g_FilterScreen;
        }

        private void Object_Tapped(Result result)
        {
            // Results without an action do nothing when tapped.
            if (result.Action == null || result.Action.Count == 0)
            {
                return;
            }

            // Only the first action and the value of its first property are used; the action's
            // Value names what kind of id that value is.
            var action = result.Action.First();
            object value = action.Properties.First().Value;

            switch (result.Category)
            {
                case "eLearning":
                    // Example: action Value "Product" with value "123" gives LaunchCourse(123, 0,
                    // "", false); "CustomCourse" gives LaunchCourse(0, 123, "", false); any other
                    // Value passes 0 for both. int.Parse throws on a non-numeric value.
                    int productId = action.Value.ToString() == "Product" ? int.Parse(value.ToString()) : 0;
                    LaunchCourse(productId, action.Value.ToString() == "CustomCourse" ? int.Parse(value.ToString()) : 0, "", false);
                    break;

                // The resource is fetched with its storage URL, blocking the tap handler until the
                // call returns; a failed call opens nothing and shows no message.
                case "Bookshelf":
                    (bool success, Bravatec.Core.Models.Sql.Tables.Resources resource) = Task.Run(async () => await dataManager.api.CallApiAsync<Bravatec.Core.Models.Sql.Tables.Resources>
                        (String.Format("/v1/bookshelf/ResourceId?Id={0}&GetAzureUrl=true", value), RequestMethod.Get)).Result;

                    if (success)
                    {
                        var sUrl = resource.AzureUrl;
                        OpenBookshelfItem(Convert.ToInt32(resource.ResourceId), sUrl, resource.Description, null);
                    }
                    break;

                default:
                    DisplayAlert("Oops", "Unsupported object type", "OK");
                    break;
            }
        }

        /// <summary>
        /// The result argument is not read; every caller gets the same bundled blank image.
        /// </summary>
        private ImageSource DefaultSource(Result result)
        {
            string blank = "Bravatec.Xamarin.Shell.Images.blank.svg";
            return ImageSource.FromResource(blank);
        }

        /// <summary>
        /// Open url inside app of documents, deep link or else external
        /// </summary>
        /// <param name="Url"></param>
        private void OpenBookshelfItem(int ResourceId, string Url, string Description, string resourceType = null)
        {
            // Marks the resource on the server first and blocks until the call ends; the returned
            // value is discarded.
            _ = Task.Run(async () =>
                 await dataManager.api.CallApiAsync<bool>(String.Format("/v1/bookshelf/MarkResourceId?Id={0}", ResourceId), RequestMethod.Post)
             ).Result;

            dataManager.RecordActivity((Int32)Enums.UserActivity.Bookshelf, "Bookshelf - Item Selected - ResourceId:" + ResourceId.ToString());

            Grid openPage = new Grid { BackgroundColor = Color.White };
            ActivityIndicator pageLoader = new ActivityIndicator { Color = dataManager.Options.ActivityIndicatorColor, IsVisible = true, IsEnabled = true, IsRunning = true, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            openPage.Children.Add(pageLoader, 0, 0);
            // Three paths: HTML file types show the address as a full-width image inside a pushed
            // page; on Android, files other than video and plain URLs are opened outside the app;
            // video, URLs and any other type on non-Android platforms end in the last branch.
            if (Url.GetFileType() == FileType.Html)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    string s_HTML = "<html><head><style type=\"text/css\"> html,body { margin:0; padding:0; background: #FFFFFF; color: #242424; font-size:13px; font-family: Verdana, Geneva, sans-serif; } </style></head><body><div style=\"width:100%;text-align:center;\"><img style=\"width:100%;\" src=\"" + Bravatec.Xamarin.Forms.HelperMethods.GetUrl(Url) + "\" /></div></body></html>";

                    ContentPage detailPage = new ContentPage { BackgroundColor = dataManager.Options.PageBackground, Title = Description };
                    CustomWKWebView wv_HTML = new CustomWKWebView { BackgroundColor = dataManager.Options.PageBackground, IsVisible = true };

                    openPage.Children.Add(wv_HTML, 0, 0);

                    //After page load
                    wv_HTML.Navigated += (sender, e) =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            if (pageLoader != null && openPage.Children.Contains(pageLoader))
                            {
                                wv_HTML.IsVisible = true;
                                openPage.Children.Remove(pageLoader);
                            }
                        });
                    };

                    // The source is set after the Navigated handler is attached, so the first load
                    // is caught.
                    wv_HTML.Source = new HtmlWebViewSource { Html = s_HTML };

                    Navigation.PushAsync(detailPage);

                    //UWP android issue
                    NavigationPage.SetHasNavigationBar(detailPage, dataManager.Options.ShowNavBarMenu);
                    // The back button is shown only on iOS.
                    NavigationPage.SetHasBackButton(detailPage, Device.RuntimePlatform == Device.iOS);

                    detailPage.Content = wv_HTML;

                    Interlocked.Exchange(ref _isNavigating, 0);
                });
            }
            else if (Device.RuntimePlatform == Device.Android && Url.GetFileType() != FileType.Video && Url.GetFileType() != FileType.Url)
            {
                // Only PDFs take the device-specific path; other files on this branch go straight
                // to the system handler.
                if (Url.GetFileType() == FileType.Pdf)
                {
                    // Without a registered IDevice implementation the code skips the API level
                    // check and opens the URL through the system.
                    IDevice device = DependencyService.Get<IDevice>();
                    if (device != null)
                    {
                        // On older Android API levels a storage permission check runs first, with
                        // an alert if it is denied. Once granted, the file opens through the system.
                        if (device.OldAPILevel())
                        {
                            try
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    PermissionStatus st = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                                    if (st != PermissionStatus.Granted)
                                    {
                                        await DisplayAlert(HelperMethods.GetTranslationText("Need Access", dataManager), HelperMethods.GetTranslationText("This app requires access to storage in order to download files", dataManager), "OK");
                                    }
                                    else
                                    {
                                        Device.OpenUri(new Uri(Url));
                                    }
                                });
                            }
                            catch (Exception ex) { }
                        }
                        else
                        {
                            // Non-ASCII characters are encoded and spaces become %20 before the
                            // address is opened in a new page.
                            Bravatec.Xamarin.Forms.HelperMethods.OpenLinkInNewPage(Url.EncodeNonAsciiCharacters().Replace(" ", "%20"));
                        }
                    }
                    else
                    {
                        Device.OpenUri(new Uri(Url));
                    }
                }
                else
                {
                    Device.OpenUri(new Uri(Url));
                }
                // Runs once the open has been requested; on the older API path the permission
                // check is still pending on the main thread.
                Interlocked.Exchange(ref _isNavigating, 0);
            }
            else
            {
                // URL - and an external eg youtube or external website
                Device.BeginInvokeOnMainThread(() =>
                {
                    ContentPage detailPage = new ContentPage { BackgroundColor = dataManager.Options.PageBackground, Title = Description };
                    NavigationPage.SetHasNavigationBar(detailPage, dataManager.Options.ShowNavBarMenu);
                    // Android hands the link to the system and pushes nothing; other platforms
                    // show it in a WebView inside the pushed page.
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        Device.OpenUri(new Uri(Bravatec.Xamarin.Forms.HelperMethods.GetUrl(Url)));
                    }
                    else
                    {
                        WebView wv_Url = new WebView { BackgroundColor = dataManager.Options.PageBackground, Source = Bravatec.Xamarin.Forms.HelperMethods.GetUrl(Url) };

                        detailPage.Content = wv_Url;
                        Navigation.PushAsync(detailPage);
                    }
                    Interlocked.Exchange(ref _isNavigating, 0);
                });
            }
        }

        public void LaunchCourse(int ProductId, int CustomCourseId, string Title, bool Scorm)
        {
            // The activity entry records ProductId even when a custom course is launched.
            dataManager.RecordActivity((Int32)Enums.UserActivity.Bookshelf, "Courses - Launch ProductId:" + ProductId.ToString());

            dataManager.CurrentCourseId = CustomCourseId;
            // Default key is "{course}-{single user}-{multi user}", with the custom id chosen when
            // above 0 and "0" for a missing user. Example: CustomCourseId 7, SingleId 5, no multi
            // user gives "7-5-0". Scorm launches keep this form.
            string s_Key = (CustomCourseId > 0 ? CustomCourseId.ToString() : ProductId.ToString()) + "-" + (dataManager.SingleUser != null ? dataManager.SingleUser.SingleId.ToString() : "0") + "-" + (dataManager.MultiUser != null ? dataManager.MultiUser.MultiUserId.ToString() : "0");

            //Temp support for old site - legacy.
            if (!Scorm)
            {
                // Non-Scorm launches replace the key with a tilde-separated one; a ProductId above
                // 0 takes precedence and also replaces CurrentCourseId set above.
                if (ProductId > 0)
                {
                    dataManager.CurrentCourseId = ProductId;
                    //Needs to point to ProductID
                    s_Key = ProductId.ToString() + "~" + (dataManager.SingleUser != null ? dataManager.SingleUser.SingleId.ToString() : "0") + "~" + (dataManager.MultiUser != null ? dataManager.MultiUser.MultiUserId.ToString() : "0") + "~" + String.Format("cplapps{0}://{1}", dataManager.Options.ApplicationId, DependencyService.Get<Bravatec.Xamarin.Forms.Classes.Interfaces.IDeviceInfo>().GetBundleIdentifier().ToLower()) + "~true";
                }
                else
                {
                    s_Key = CustomCourseId + "~" + (dataManager.SingleUser != null ? dataManager.SingleUser.SingleId.ToString() : "0") + "~" + (dataManager.MultiUser != null ? dataManager.MultiUser.MultiUserId.ToString() : "0") + "~" + String.Format("cplapps{0}://{1}", dataManager.Options.ApplicationId, DependencyService.Get<Bravatec.Xamarin.Forms.Classes.Interfaces.IDeviceInfo>().GetBundleIdentifier().ToLower()) + "~true";
                }
            }

            // The ClientGuid label is chosen in order: "Custom " when CustomCourseId is above 0,
            // else "Scorm " for Scorm, else a branding-dependent prefix or nothing, followed by
            // the platform name.
            string s_Query = "ClientGuid=Launch " + (CustomCourseId > 0 ? "Custom " : Scorm ? "Scorm " : dataManager.Options.BrandingName == "MIRIVOSystems" ? "MIRIVOSystems" : "") + "Course inside app - " + Device.RuntimePlatform;

            s_Query += "&Key=" + s_Key;

            try
            {
                (bool success, string s_SsoGuid) = Task.Run(async () => await dataManager.api.CallApiAsync<string>("/v1/courses/SSO" + "?" + s_Query, RequestMethod.Post)).Result;

                if (success && !String.IsNullOrWhiteSpace(s_SsoGuid))
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        CourseViewer cv_Course = new CourseViewer(dataManager, Title);

                        if (Scorm)
                        {

                            // Scorm launches drop "/5console" from the console root and open the
                            // framed Scorm page with the SSO value.
                            Device.OpenUri(new Uri(dataManager.Options.ConsoleRootUrl.Replace("/5console", "") + "/" + "ScormLaunchFramed.aspx?SSO=" + s_SsoGuid));
                        }
                        else
                        {
                            // Custom courses use their own host; otherwise the test or live course
                            // host is chosen by the UseTestWebservice option.
                            string s_Url = CustomCourseId > 0 ? "https://customcourse.example/?sso=" + s_SsoGuid : Bravatec.Xamarin.Forms.Options.UseTestWebservice ? "https://coursedev.example/?SSO=" + s_SsoGuid : "https://course.example/?SSO=" + s_SsoGuid;

                            // The viewer is given the same address that is then opened through the
                            // system.
                            cv_Course.wv_WebView.Source = s_Url;
                            Device.OpenUri(new Uri(s_Url));
                        }

                        Interlocked.Exchange(ref _isNavigating, 0);
                    });
                }
            }
            catch
            {
                // Any exception from the SSO request lands here and is reported through the data
                // manager under "Courses/SSO".
                dataManager.APIFaultMessage("Courses/SSO", null);
            }
        }

        /// <summary>
        /// Used by GetSearchResultsAsync when the search call fails.
        /// </summary>
        private void SomethingWentWrong()
        {
            // Posted to the main thread because it can be reached from an async continuation.
            Device.BeginInvokeOnMainThread(() =>
            {
                DisplayAlert("Something went wrong", "An error occurred while trying to retrieve the requested data. Please check your connection and try again.", "OK");
            });
        }
    }
}
