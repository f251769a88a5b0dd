/*
 * Shows a searchable, alphabetically ordered list of incident sites and opens the incident list
 * for a tapped site. The constructor builds a two-row grid, then either draws from the site list
 * cached on DataManager or fetches it from the API first. Both paths end in DrawSiteList, which
 * hides the spinner and enables search. Each search keystroke filters the cached list again, so
 * typing makes no further network call. Rows are site records copied into
 * ListViewItemSiteWithAddress, which adds colours and fonts for the row template.
 */
using System.Linq;
using Xamarin.Forms;
using System.Collections.Generic;

using Bravatec.Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class IncidentsSites : Bravatec.Xamarin.Forms.Menu.MenuContainerPage
    {
        /// <summary>
        /// Supplies options, API access and activity logging, and holds the cached l_IncidentSites
        /// list, so later pages built with the same instance can skip the fetch.
        /// </summary>
        DataManager DataManager;
        
        /// <summary>
        /// The search box starts disabled and DrawSiteList enables it once sites are available.
        /// </summary>
        private Entry e_Search;
        private ListView lv_List;
        private Label lbl_NoResults;
        private Label lbl_NoItems;
        private ActivityIndicator ai_Loading;


        public IncidentsSites(DataManager dataManager) : base(false)
        {
            this.DataManager = dataManager;

            BackgroundColor = this.DataManager.Options.PageBackground;
            Title = "Select Site";
            if(this.DataManager.Options.BackgroundImage != null)
            {
                BackgroundImageSource = this.DataManager.Options.BackgroundImage;
            }

            NavigationPage.SetHasBackButton(this, DataManager.Options.ShowNavbarButtons);
            NavigationPage.SetHasNavigationBar(this, DataManager.Options.ShowNavBarMenu);

            // Row 0 sizes to its content and holds the search bar; row 1 takes the remaining
            // height and stacks the list, both empty-state labels and the spinner in one cell,
            // switched by visibility.
            var grid = new Grid { Padding = 0, RowSpacing = 0 };
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            // Added without row arguments, so it lands in row 0 behind the search frame.
            grid.Children.Add(new BoxView
            {
                BackgroundColor = this.DataManager.Options.Transparent,
            });

            e_Search = new Entry
            {
                BackgroundColor = this.DataManager.Options.SearchBar,
                HeightRequest = 45,
                TextColor = this.DataManager.Options.DarkText,
                IsEnabled = false,
                Placeholder = "Search",
                VerticalOptions = LayoutOptions.Center,
                Keyboard = Keyboard.Create(KeyboardFlags.None),
                AutomationId = "sts_incsites_SearchEntry"
            };
            // Logs the new text under activity code 34's neighbour 37, then redraws from the
            // cached list without refetching.
            e_Search.TextChanged += (sender, e) =>
            {
                DataManager.RecordActivity(37, "Incidents - Sites - Search Text Changed - " + e_Search.Text);
                DrawSiteList();
            };

            var searchFrame = new Frame
            {
                HasShadow = false,
                BackgroundColor = Color.Transparent,
                Padding = 10,
                Content = e_Search
            };

            grid.Children.Add(searchFrame);

            lv_List = new ListView(ListViewCachingStrategy.RetainElement)
            {
                BackgroundColor = this.DataManager.Options.PageBackground,
                RowHeight = 50,
                SeparatorVisibility = SeparatorVisibility.None,
                AutomationId = "sts_incsites_LV"
            };
            // Rows render through ListViewRowRecipients, and the items are the
            // ListViewItemSiteWithAddress objects built in DrawSiteList.
            lv_List.ItemTemplate = new DataTemplate(typeof(ListViewRowRecipients));
            lv_List.ItemTapped += ItemClicked;

            lbl_NoResults = new Label
            {
                IsVisible = false,
                Text = "No search results",
                TextColor = this.DataManager.Options.AlternativeTextOnDarkBackground,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                FontSize = dataManager.Options.SecondaryTextSize,
                FontFamily = dataManager.Options.TextFamily
            };

            lbl_NoItems = new Label
            {
                IsVisible = false,
                Text = "No sites",
                TextColor = this.DataManager.Options.DarkText,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                FontSize = dataManager.Options.SecondaryTextSize,
                FontFamily = dataManager.Options.TextFamily
            };
            grid.Children.Add(lv_List, 0, 1);
            grid.Children.Add(lbl_NoResults, 0, 1);
            grid.Children.Add(lbl_NoItems, 0, 1);

            ai_Loading = new ActivityIndicator
            {
                Color = this.DataManager.Options.ActivityIndicatorColor,
                IsVisible = true,
                IsRunning = true,
                WidthRequest = 30,
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };
            grid.Children.Add(ai_Loading, 0, 1);

            // A non-empty cached list is drawn at once; an empty one triggers a fetch, so a site
            // list that is genuinely empty is fetched again each time the page is built.
            if (DataManager.l_IncidentSites.Count > 0)
            {
                DrawSiteList();
            }
            else
            {
                ai_Loading.IsVisible = true;
                ai_Loading.IsRunning = true;
                GetSiteList();
            }

            // With a page background image, the grid and list turn transparent and sit over an
            // aspect-filled image in an outer grid, so the image shows through.
            if(dataManager.Options.PageBackgroundImageSource != null)
            {
                var innergrid = new Grid();

                grid.BackgroundColor = Color.Transparent;
                lv_List.BackgroundColor = Color.Transparent;

                innergrid.Children.Add(new Image
                {
                    Source = dataManager.Options.PageBackgroundImageSource,
                    Aspect = Aspect.AspectFill,
                });
                innergrid.Children.Add(grid);

                Content = innergrid;
            }
            else
            {
                Content = grid;
            }
        }

        /// <summary>
        /// The API call returns a tuple whose first item flags success and whose second holds the
        /// sites. On success the cache is replaced and drawn on the main thread, because the code
        /// after the await may resume on another thread. On failure only an alert appears, so the
        /// spinner keeps running and search stays disabled.
        /// </summary>
        private async void GetSiteList()
        {
            var returnObject = await DataManager.api.CallApiAsync<List<Site_View>>("/v1/misc/IncidentSites", RequestMethod.GET);
            if (returnObject.Item1)
            {
                DataManager.l_IncidentSites = returnObject.Item2;
                Device.BeginInvokeOnMainThread(() =>
                {
                    DrawSiteList();
                });
            }
            else
            {
                DisplayAlert("Oops", "Something went wrong", "OK");
            }
        }

        /// <summary>
        /// Rebuilds ItemsSource from scratch on each call and resets both empty-state labels before
        /// deciding which one to show.
        /// </summary>
        private void DrawSiteList()
        {
            ai_Loading.IsVisible = false;
            ai_Loading.IsRunning = false;
            e_Search.IsEnabled = true;

            lbl_NoResults.IsVisible = false;
            lbl_NoItems.IsVisible = false;

            var searchedList = new List<ListViewItemSiteWithAddress>();
            // Empty or whitespace-only text becomes "", which every name contains, so all sites
            // are listed. For example, "  North " becomes "north" and matches both "North Depot"
            // and "Northgate".
            string s_SearchTerm = string.IsNullOrWhiteSpace(e_Search.Text) ? "" : e_Search.Text.ToLower().Trim();

            foreach (Site_View t in DataManager.l_IncidentSites
                .Where(w => w.SiteName.ToLower().Contains(s_SearchTerm))
                .OrderBy(o => o.SiteName))
                {
                    var addItem = new ListViewItemSiteWithAddress
                {
                    MultiId = t.MultiId,
                    SiteId = t.SiteId,
                    SiteName = t.SiteName,
                    SiteMultiUserId = t.SiteMultiUserId,
                    ExternalReference = t.ExternalReference,
                    DivisionId = t.DivisionId,
                    Division = t.Division,
                    Region = t.Region,
                    TextColour = DataManager.Options.DarkText,
                    BackgroundColour = Color.White,
                    Address = t.Address,
                    SiteNo = t.SiteNo,
                    DividerColour = DataManager.Options.PageBackground,
                    TitleTextFontFamily = DataManager.Options.TextFamily,
                    TitleTextFontSize = DataManager.Options.SecondaryTextSize,
                };
                    searchedList.Add(addItem);
                }

            lv_List.ItemsSource = searchedList;

            // Checked before the search count, so an empty cache shows "No sites" rather than "No
            // search results".
            if (DataManager.l_IncidentSites.Count == 0)
            {
                lbl_NoItems.IsVisible = true;

                return;
            }

            if (searchedList.Count == 0)
                {
                    lbl_NoResults.IsVisible = true;
                }
        }


        /// <summary>
        /// Items are ListViewItemSiteWithAddress, a Site_View subtype, so the cast yields the
        /// tapped site. Clearing SelectedItem removes the row highlight. The handler then logs code
        /// 34 with the SiteId and pushes IncidentsList for that site, passing true.
        /// </summary>
        private void ItemClicked(object sender, ItemTappedEventArgs e)
        {
            var site = e.Item as Site_View;
            ((ListView)sender).SelectedItem = null;

            DataManager.RecordActivity(34, "Incidents - Sites - Selected SiteId:" + site.SiteId.Value.ToString());

            Navigation.PushAsync(new IncidentsList(DataManager, site, true));
        }
    }

    /// <summary>
    /// Adds display values for one list row to a site record. TitleText and TitleTextFormatted both
    /// return SiteName, and Spacing always returns a zero GridLength.
    /// </summary>
    public class ListViewItemSiteWithAddress : Site_View
    {
        public string TitleText => SiteName;
        public string TitleTextFormatted => SiteName;
        public Color TextColour { get; set; }
        public Color BackgroundColour { get; set; }
        public GridLength Spacing { get { return new GridLength(0); } }
        public Color DividerColour { get; set; }
        public string TitleTextFontFamily { get; set; }
        public double TitleTextFontSize { get; set; }

    }
}
