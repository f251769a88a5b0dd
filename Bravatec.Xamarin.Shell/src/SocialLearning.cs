/*
 * Shows user uploads in two tabs, Live and Pending, with a search box that filters both and a
 * button that opens a posting page. The constructor fetches icon data first and then the first
 * page of uploads; GetUserUploads stores that page's items, image maps and pending items, and
 * CheckPostsAndDraw turns them into row objects through DrawLiveList and DrawPendingList. Rows
 * build up across pages in l_LiveItemsToDraw and l_PendingItemsToDraw, one per Id, and each draw
 * rebinds a list view to the rows that match the search text. Scrolling to the last live row
 * raises the page number and calls RefreshData for the next page, while a set ChildContextChanged
 * makes OnAppearing reset paging and reload. When the application id is 1078 the page shows only
 * static images instead.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// Page for the social learning feed; it derives from MenuContainerPage and passes false to its
    /// constructor.
    /// </summary>
    public class SocialLearning : MenuContainerPage
    {
        /// <summary>
        /// Supplies Options (colours, fonts, titles, flags), the api client and activity logging;
        /// it is assigned only in the constructor branch that builds the feed layout.
        /// </summary>
        DataManager DataManager;
        readonly Entry e_Search;
        /// <summary>
        /// Both lists share grid row 2 and SwitchTab keeps only one of them visible.
        /// </summary>
        readonly ListView lv_Live, lv_Pending;
        readonly Button btn_Upload;
        readonly ActivityIndicator ai_Loading;
        readonly Label lbl_NoItems;
        readonly StackLayout sl_LivePending;
        readonly Label lbl_Live, lbl_Pending;
        /// <summary>
        /// Pending uploads from the latest response, rebuilt by CheckPostsAndDraw on every
        /// successful fetch; an absent list becomes an empty collection, not null.
        /// </summary>
        public ObservableCollection<UserUploads> l_PendingItems;
        readonly Label lbl_GetPending;
        /// <summary>
        /// The last live row at the moment paging started; DrawLiveList scrolls back to it after
        /// rebinding so the view stays where the user was reading.
        /// </summary>
        SocialLearningListViewItem LastSeenItem;
        /// <summary>
        /// Positive value read from configuration key 1223 and sent as the TimeFrame query
        /// parameter; it stays null when the entry is missing, unparsable, or zero or below.
        /// </summary>
        int? TimeFrame;
        /// <summary>
        /// Public so other pages can set it; OnAppearing clears it and runs a full reload of the
        /// live feed.
        /// </summary>
        public bool ChildContextChanged;
        SocialLearningListViewItem lastAppearedItem;
        /// <summary>
        /// Holds only the latest page returned by the API; each fetch replaces it, while earlier
        /// pages live on as rows in l_LiveItemsToDraw.
        /// </summary>
        internal List<SocialWithReadFlag> l_Social = new List<SocialWithReadFlag>();
        public ObservableCollection<UserUploads> l_SocialLearningItems = new ObservableCollection<UserUploads>();
        /// <summary>
        /// Page number sent as CurrentPage; it starts at 1, grows by one for each scroll-triggered
        /// load, and OnAppearing sets it back to 1.
        /// </summary>
        int i_CurrentPage = 1;
        int i_PageSize = 20;
        /// <summary>
        /// Both image maps are keyed by a file name whose part before the first dot is an upload
        /// Id, so a key "42.jpg" gives media to the row with Id 42.
        /// </summary>
        Dictionary<string, string> uploadImages = new Dictionary<string, string>();
        Dictionary<string, string> pendingUploadImages = new Dictionary<string, string>();
        List<Documents> l_CustomIcons = new List<Documents>();
        List<Generic_Configuration> l_Icons = new List<Generic_Configuration>();
        /// <summary>
        /// Filled from the response's AzureUrls map; keys are compared with an item's Category to
        /// give the row a CustomUrl.
        /// </summary>
        Dictionary<string, string> l_CustomUrls = new Dictionary<string, string>();
        readonly ObservableCollection<SocialLearningListViewItem> l_ItemsToDraw = new ObservableCollection<SocialLearningListViewItem>();
        /// <summary>
        /// All live rows drawn since the last reset, at most one per Id; only OnAppearing clears
        /// it, so later pages append to it.
        /// </summary>
        public ObservableCollection<SocialLearningListViewItem> l_LiveItemsToDraw = new ObservableCollection<SocialLearningListViewItem>();
        /// <summary>
        /// All pending rows drawn so far, one per Id; nothing in this class clears it, so a reload
        /// updates existing rows in place.
        /// </summary>
        public ObservableCollection<SocialLearningListViewItem> l_PendingItemsToDraw = new ObservableCollection<SocialLearningListViewItem>();

        /// <summary>
        /// Upload Ids passed to the constructor; after the first fetch the matching item is opened
        /// and the field drops to 0, so it opens only once.
        /// </summary>
        int i_UserUploadIdSubmittedForReview;
        int i_UserUploadIdApproved;

        public enum Tab { Live, Pending };

        /// <summary>
        /// Records the last tab passed to SwitchTab; which tab is active is otherwise judged by
        /// comparing each label's TextColor with Options.Primary.
        /// </summary>
        Tab _selectedTab;
        public Tab SelectedTab
        {
            get { return _selectedTab; }
            set
            {
                _selectedTab = value;
            }
        }

        /// <summary>
        /// Reloads only when ChildContextChanged is set; live rows and the latest page are cleared
        /// and paging restarts at page 1, but pending rows are kept and DrawPendingList later
        /// updates them by Id.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (ChildContextChanged)
            {
                ChildContextChanged = false;
                l_LiveItemsToDraw.Clear();
                l_Social.Clear();
                i_CurrentPage = 1;
                i_PageSize = 20;
                // The null check covers the coming-soon layout, where the labels are never
                // created; the colour test means the Live tab is not showing.
                if (lbl_Live != null && lbl_Live.TextColor != DataManager.Options.Primary)
                {
                    SwitchTab(Tab.Live);
                }
                RefreshData();
            }
        }

        /// <summary>
        /// Optional Ids of 0 mean nothing is opened automatically after loading.
        /// </summary>
        public SocialLearning(DataManager dataManager, int UserUploadIdSubmittedForReview = 0, int UserUploadIdApproved = 0) : base(false)
        {
            // When several entries carry key 1223, the value of the last one wins.
            if (dataManager.MultiUser.GenericConfigMultiLevel.Where(c => c.Generic_Configuration_Key_Id == 1223).Count() > 0)
            {
                int i = 0;
                int.TryParse(dataManager.MultiUser.GenericConfigMultiLevel.Where(l => l.Generic_Configuration_Key_Id == 1223).Last().Value, out i);
                if (i > 0)
                {
                    TimeFrame = i;
                }
            }
            // Any other application id builds the full feed; 1078 gets the image-only layout in
            // the else branch.
            if(dataManager.Options.ApplicationId != 1078)
            {
                DataManager = dataManager;
                Title = "Social Learning";
            
                // A "Social Learning" entry in PageTitles overrides the default title.
                Title = DataManager.Options.PageTitles != null && DataManager.Options.PageTitles.Keys.Contains("Social Learning") ? DataManager.Options.PageTitles["Social Learning"] : "Social Learning";
                if (DataManager.Options.BackgroundImage != null)
                {
                    this.BackgroundImageSource = DataManager.Options.BackgroundImage;
                }

                NavigationPage.SetHasBackButton(this, DataManager.Options.ShowNavbarButtons);
                NavigationPage.SetHasNavigationBar(this, DataManager.Options.ShowNavBarMenu);
                this.BackgroundColor = DataManager.Options.PageBackground;

                i_UserUploadIdSubmittedForReview = UserUploadIdSubmittedForReview;
                i_UserUploadIdApproved = UserUploadIdApproved;

                // Row 0 holds the tab strip, row 1 has zero height, row 2 holds the lists, the
                // loading indicator and the status labels stacked on each other, and row 3 holds
                // the upload button.
                var Grid = new Grid { RowSpacing = 0, ColumnSpacing = 0, Padding = 0, BackgroundColor = DataManager.Options.PageBackground };

                Grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                Grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0, GridUnitType.Absolute) });
                Grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                Grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

                // The tab strip stays hidden until a fetch returns at least one pending item,
                // which is when CheckPostsAndDraw makes it visible.
                sl_LivePending = new StackLayout { IsVisible = false, Orientation = StackOrientation.Horizontal, Spacing = 10, BackgroundColor = DataManager.Options.PageBackground, HeightRequest = 50 };

                // Live starts in Primary and Pending in Secondary; these colours are the tab state
                // that SwitchTab, OnAppearing and SetNoItemsLabelVisibility read.
                lbl_Live = new FontLabel { FontFamily = DataManager.Options.TextFamilyBold, Text = "Live", TextColor = DataManager.Options.Primary, FontSize = DataManager.Options.LargeTextSize, Margin = new Thickness(15, 0, 0, 0), HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
                lbl_Live.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => { SwitchTab(Tab.Live); }) });
                sl_LivePending.Children.Add(lbl_Live);

                lbl_Pending = new FontLabel { FontFamily = DataManager.Options.TextFamilyBold, Text = "Pending", TextColor = DataManager.Options.Secondary, FontSize = DataManager.Options.LargeTextSize, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
                lbl_Pending.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => { SwitchTab(Tab.Pending); }) });
                sl_LivePending.Children.Add(lbl_Pending);

                Grid.Children.Add(sl_LivePending);

                e_Search = new Entry { PlaceholderColor = DataManager.Options.PlaceholderTextColour, BackgroundColor = DataManager.Options.SearchBar, TextColor = DataManager.Options.DarkText, Placeholder = "Search", VerticalOptions = LayoutOptions.Center, Keyboard = Keyboard.Create(KeyboardFlags.None), FontFamily = dataManager.Options.TextFamily, FontSize = dataManager.Options.PrimaryTextSize };

                // Each keystroke logs the text and filters both lists again from cached data, with
                // no API call; the live rows are rebuilt from the latest page only.
                e_Search.TextChanged += (sender, e) =>
                {
                    DataManager.RecordActivity(37, "Social Learning - Search Text Changed - " + e_Search.Text);
                    DrawLiveList();
                    DrawPendingList(false);
                };

                var SearchBorder = new Frame { HasShadow = false, BackgroundColor = DataManager.Options.Transparent, Padding = 10 };

                SearchBorder.Content = e_Search;

                lv_Live = new ListView(ListViewCachingStrategy.RetainElement) { HasUnevenRows = true, BackgroundColor = Color.White, SeparatorVisibility = SeparatorVisibility.None };
                // Infinite scroll: when the last bound row appears and no load is running, the row
                // is remembered, the page number rises and the next page is fetched. The indicator
                // being visible is what blocks a second request while one is in flight.
                lv_Live.ItemAppearing += (sender, e) =>
                {
                    lastAppearedItem = e.Item as SocialLearningListViewItem;
                    SocialLearningListViewItem lastInList = lv_Live.ItemsSource.Cast<SocialLearningListViewItem>().Last();
                    if (lastInList == lastAppearedItem && !ai_Loading.IsVisible)
                    {
                        LastSeenItem = lastInList;
                        DisableListViewWhileLoading();
                        i_CurrentPage++;
                        RefreshData();
                    }
                };
                // Live rows use the template with actions and pending rows the NoAction variant;
                // both share ItemClicked.
                lv_Live.ItemTemplate = new DataTemplate(typeof(ListViewRowWithIconAndComments));
                lv_Live.ItemTapped += ItemClicked;

                Grid.Children.Add(lv_Live, 0, 2);

                lv_Pending = new ListView(ListViewCachingStrategy.RetainElement) { IsVisible = false, HasUnevenRows = true, BackgroundColor = Color.White, SeparatorVisibility = SeparatorVisibility.None };

                lv_Pending.ItemTemplate = new DataTemplate(typeof(ListViewRowIconCommentsNoAction));

                lv_Pending.ItemTapped += ItemClicked;

                Grid.Children.Add(lv_Pending, 0, 2);

                // Starts visible and running because the first fetch begins in this constructor;
                // EnableListViewWhileLoading hides it.
                ai_Loading = new ActivityIndicator { Color = dataManager.Options.ActivityIndicatorColor, IsVisible = true, IsRunning = true, WidthRequest = 30, HeightRequest = 30, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };

                Grid.Children.Add(ai_Loading, 0, 2);

                // SwitchTab shows this label when the Pending tab opens before any pending list is
                // bound, and DrawPendingList hides it after binding.
                lbl_GetPending = new Label { IsVisible = false, Text = "Loading Pending Items", FontSize = dataManager.Options.PrimaryTextSize, TextColor = DataManager.Options.DarkText, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, FontFamily = dataManager.Options.TextFamily };

                Grid.Children.Add(lbl_GetPending, 0, 2);

                lbl_NoItems = new Label { IsVisible = false, Text = "No items", FontSize = dataManager.Options.PrimaryTextSize, TextColor = DataManager.Options.DarkText, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, FontFamily = dataManager.Options.TextFamily };

                Grid.Children.Add(lbl_NoItems, 0, 2);

                // In the sample app view the button is disabled, so nothing can be posted.
                btn_Upload = new Bravatec.Xamarin.Forms.BackgroundButton { IsEnabled = !dataManager.Options.SampleAppView, Text = "Post Item", FontFamily = this.DataManager.Options.TextFamily, BackgroundColor = DataManager.Options.ButtonBackground, TextColor = DataManager.Options.ButtonText, FontSize = DataManager.Options.PrimaryTextSize, FontAttributes = FontAttributes.Bold, BorderRadius = 0 };

                btn_Upload.Clicked += (sender, e) =>
                {
                    DataManager.RecordActivity(34, "Social Learning - Upload Video BackgroundButton");
                    // Passes this page along so the post page can reach it afterwards.
                    Navigation.PushAsync(new SocialLearningPost(DataManager, this));
                };

                var f_UploadBorder = new Frame { Padding = 3, BackgroundColor = DataManager.Options.PageBackground, HasShadow = false, Content = btn_Upload };

                Grid.Children.Add(f_UploadBorder, 0, 3);

                // Hides the upload button while the search box has focus and shows it again on
                // unfocus.
                e_Search.Focused += (sender, e) =>
                {
                    f_UploadBorder.IsVisible = false;
                };

                e_Search.Unfocused += (sender, e) =>
                {
                    f_UploadBorder.IsVisible = true;
                };

                // Starts the load chain without waiting; GetUserIcons runs GetUserUploads once it
                // is done.
                GetUserIcons(i_CurrentPage, TimeFrame);

                Content = Grid;
            }
            else
            {
                // Image-only layout: a background image with a centred image over it, both taken
                // from embedded resources with separate files for tablets.
                var comingSoonGrid = new Grid()
                {
                    Margin = 0,
                    Padding = 0
                };
                Title = "Social Learning";
                var bgImage = new Image
                {
                    Aspect = Aspect.AspectFill,
                    Margin = 0,
                    Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.background1.png")
                };
                if(Device.Idiom == TargetIdiom.Tablet)
					bgImage.Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.background2.png");

                var soonGrid = new Grid()
                {
                    Margin = 0,
                    Padding = 0
                };
                var soonImage = new Image
                {
                    Aspect = Aspect.AspectFit,
                    Margin = 0,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.coming_soon1.png")
                };
                if (Device.Idiom == TargetIdiom.Tablet)
					soonImage.Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.coming_soon2.png");

                comingSoonGrid.Children.Add(bgImage, 0, 0);
                comingSoonGrid.Children.Add(soonGrid, 0, 0);
                soonGrid.Children.Add(soonImage, 0, 0);
                Content = comingSoonGrid;
            }

            
        }

        /// <summary>
        /// Loads icon data from the API on a worker task and then always moves on to the first
        /// uploads fetch, even when the icon call fails, so the rows are drawn without custom icons
        /// or URLs.
        /// </summary>
        private async void GetUserIcons(int i_CurrentPage, int? TimeFrame = null)
        {
            try
            {
                var iconsReturn = await Task.Run(async () => await DataManager.api.CallApiAsync<SocialLearningIcons>("/v1/misc/SocialLearningIcons"));
                // Item1 is the call's success flag and Item2 the parsed payload; on failure the
                // icon fields keep their previous values.
                if (iconsReturn.Item1)
                {
                    l_Icons = iconsReturn.Item2.l_Icons;
                    l_CustomIcons = iconsReturn.Item2.l_CustomIcons;
                    l_CustomUrls = iconsReturn.Item2.AzureUrls;
                }
            }
            catch
            {
                DataManager.APIFaultMessage("Misc/SocialLearningIcons");
            }

            GetUserUploads(i_CurrentPage, TimeFrame);
        }

        /// <summary>
        /// Builds the query from the page and time frame, so page 3 with a time frame of 30 gives
        /// "CurrentPage=3&amp;TimeFrame=30", then stores the response and hands the pending items
        /// to CheckPostsAndDraw.
        /// </summary>
        async void GetUserUploads(int i_CurrentPage, int? TimeFrame = null)
        {
            string request = $"CurrentPage={i_CurrentPage}";
            if (TimeFrame.HasValue)
            {
                request += $"&TimeFrame={TimeFrame}";
            }
            try
            {
                var results = await DataManager.api.CallApiAsync<SocialLearningUploads>("/v1/misc/UserUploads?" + request);
                if (results.Item1 && results.Item2 != null)
                {
                    l_Social = results.Item2.l_UserUploads;
                    // A null list gives an empty collection, so DrawLiveList adds nothing and rows
                    // from earlier pages remain.
                    l_SocialLearningItems = l_Social != null ? new ObservableCollection<UserUploads>(l_Social) : new ObservableCollection<UserUploads>();
                    uploadImages = results.Item2.l_UploadImages;
                    pendingUploadImages = results.Item2.l_PendingUploadImages;
                    CheckPostsAndDraw(results.Item2.l_Pending);
                }
                else
                {
                    // An unsuccessful response draws nothing and just takes down the loading
                    // indicator.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        EnableListViewWhileLoading();
                    });
                }
            }
            catch
            {
                DataManager.APIFaultMessage("Misc/UserUploads");
            }
        }

        /// <summary>
        /// Shows the indicator and disables the live list on the main thread, then fetches the page
        /// in i_CurrentPage; paging, OnAppearing and other classes go through this method.
        /// </summary>
        internal void RefreshData()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                DisableListViewWhileLoading();
            });
            GetUserUploads(i_CurrentPage, TimeFrame);
        }

        /// <summary>
        /// Changes colours and visibility only when the target tab is not already highlighted, so a
        /// repeated tap logs no new activity; SelectedTab and the no-items label are updated in
        /// every case.
        /// </summary>
        void SwitchTab(Tab TabToSwitchTo)
        {
            switch (TabToSwitchTo)
            {
                case Tab.Live:
                    if (lbl_Live.TextColor != DataManager.Options.Primary)
                    {
                        DataManager.RecordActivity(34, "Social Learning - Live Tab");
                        lbl_Live.TextColor = DataManager.Options.Primary;
                        lbl_Pending.TextColor = DataManager.Options.Secondary;
                        lv_Live.IsVisible = true;
                        lv_Pending.IsVisible = false;
                        lbl_GetPending.IsVisible = false;
                    }
                    break;
                case Tab.Pending:
                    if (lbl_Pending.TextColor != DataManager.Options.Primary)
                    {
                        DataManager.RecordActivity(34, "Social Learning - Pending Tab");
                        lbl_Pending.TextColor = DataManager.Options.Primary;
                        lbl_Live.TextColor = DataManager.Options.Secondary;
                        lv_Pending.IsVisible = true;
                        lv_Live.IsVisible = false;
                        // A null ItemsSource means the pending list has never been drawn, so the
                        // loading label stands in until DrawPendingList runs.
                        if(lv_Pending.ItemsSource == null)
                        {
                            lbl_GetPending.IsVisible = true;
                        }
                    }
                    break;
            }
            SelectedTab = TabToSwitchTo;
            SetNoItemsLabelVisibility();
        }

        /// <summary>
        /// Draws the live list, replaces l_PendingItems, and then on the main thread opens any
        /// approved item that was asked for, reveals the tabs and draws pending items, and opens
        /// any item submitted for review.
        /// </summary>
        void CheckPostsAndDraw(List<UserUploads> items)
        {
            DrawLiveList();

            l_PendingItems = items != null ? new ObservableCollection<UserUploads>(items) : new ObservableCollection<UserUploads>();

            Device.BeginInvokeOnMainThread(() =>
            {
                if (i_UserUploadIdApproved > 0)
                {
                    // Searched for only in the latest page, so an approved Id that is not on page
                    // 1 opens nothing.
                    var approved = l_SocialLearningItems.FirstOrDefault(f => f.Id == i_UserUploadIdApproved);
                    // Reset before navigating so later refreshes of the same page do not open the
                    // item again.
                    i_UserUploadIdApproved = 0;
                    if (approved != null)
                    {
                        Navigation.PushAsync(new SocialLearningView(DataManager, approved, this));
                    }
                }
                if (l_PendingItems.Count > 0)
                {
                    sl_LivePending.IsVisible = true;

                    // This nested call is queued to run after the rest of this block, so the
                    // SwitchTab below happens first and its "Loading Pending Items" label is then
                    // hidden by DrawPendingList.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DrawPendingList();
                    });
                }

                if (i_UserUploadIdSubmittedForReview > 0)
                {
                    var submitted = l_PendingItems.FirstOrDefault(f => f.Id == i_UserUploadIdSubmittedForReview);
                    i_UserUploadIdSubmittedForReview = 0;
                    if (submitted != null)
                    {
                        SwitchTab(Tab.Pending);
                        Navigation.PushAsync(new SocialLearningView(DataManager, submitted, this));
                    }
                }
            });
        }

        /// <summary>
        /// Builds rows for the live list from the current page's items, newest UploadEndDate first,
        /// and shows the rows drawn so far that match the search text. An empty search term matches
        /// every row, because Contains("") is always true.
        /// </summary>
        public void DrawLiveList()
        {
            try
            {
                string s_SearchTerm = !String.IsNullOrWhiteSpace(e_Search.Text) ? e_Search.Text.ToLower() : "";

                // Each item is cast to SocialWithReadFlag, the type l_Social holds.
                foreach (SocialWithReadFlag item in l_SocialLearningItems.OrderByDescending(o => o.UploadEndDate))
                {
                    var sllvi = new SocialLearningListViewItem(DataManager.Options)
                    {
                        TextColour = DataManager.Options.DarkText,
                        BackgroundColour = Color.White,
                        Approved = item.Approved,
                        Category = item.Category,
                        CheckedById = item.CheckedById,
                        CheckedDate = item.CheckedDate,
                        Description = item.Description.DecodeEncodedNonAsciiCharacters(),
                        FileType = item.FileType,
                        Id = item.Id,
                        MultiUserId = item.MultiUserId,
                        Rejected = item.Rejected,
                        Tags = item.Tags.DecodeEncodedNonAsciiCharacters(),
                        Title = item.Title.DecodeEncodedNonAsciiCharacters(),
                        UploadEndDate = item.UploadEndDate,
                        UploadStartDate = item.UploadStartDate,
                        Author = item.Author,
                        SiteName = item.SiteName,
                        Viewed = item.Viewed,
                        ReadDate = item.ReadDate,
                        CustomIcons = l_CustomIcons.Count > 0,
                        Comments = item.Comments,
                        Likes = item.Likes,
                        Liked = item.Liked,
                        Disliked = item.Disliked,
                        Dislikes = item.Dislikes,
                        DataManager = DataManager,
                        InLiveList = true,
                        InPendingList = false,
                        sl_SocialLearning = this,
                        DeleteUrl = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.delete.png"),
                        DividerColour = DataManager.Options.PageBackground
                    };
                    // Matches a URL whose lower-case key contains the category after lower-casing
                    // and removing "!" and "/", so "Health/Safety!" looks for "healthsafety";
                    // DrawPendingList instead requires an exact key match.
                    var url = l_CustomUrls.FirstOrDefault(f => f.Key.ToLower().Contains(sllvi.Category.ToLower().Replace("!", "").Replace("/", "")));
                    if (url.Key != null)
                    {
                        sllvi.CustomUrl = url.Value;
                    }
                    // Compares the part of the key before its first dot with the Id, so "17.png"
                    // matches Id 17.
                    var image = uploadImages.FirstOrDefault(f => f.Key.Substring(0, f.Key.IndexOf(".", StringComparison.Ordinal)) == sllvi.Id.ToString());
                    if (image.Key != null)
                    {
                        sllvi.MediaActive = true;
                        sllvi.MediaUrl = image.Value;
                    }
                    else
                    {
                        sllvi.MediaActive = false;
                    }
                    sllvi.BackgroundColour = Color.White;
                    // A new Id is appended; for an existing Id only the like, dislike and comment
                    // values are refreshed, so each page adds its rows, newest first, after those
                    // of earlier pages.
                    if (l_LiveItemsToDraw.Count(c => c.Id == sllvi.Id) == 0)
                    {
                        l_LiveItemsToDraw.Add(sllvi);
                    }
                    else
                    {
                        var existing = l_LiveItemsToDraw.FirstOrDefault(f => f.Id == sllvi.Id);
                        if (existing != null)
                        {
                            existing.Dislikes = sllvi.Dislikes;
                            existing.Disliked = sllvi.Disliked;
                            existing.Likes = sllvi.Likes;
                            existing.Liked = sllvi.Liked;
                            existing.Comments = sllvi.Comments;
                        }
                    }
                }

                // Clearing the source first makes the view rebind; the new source is a filtered
                // copy, so the cached rows are not changed by filtering.
                lv_Live.ItemsSource = null;
                lv_Live.ItemsSource = new ObservableCollection<SocialLearningListViewItem>(l_LiveItemsToDraw.Where(w => w.Title.ToLower().Contains(s_SearchTerm) || w.Category.ToLower().Contains(s_SearchTerm) || w.Tags.ToLower().Contains(s_SearchTerm) || w.Author.ToLower().Contains(s_SearchTerm)));
                // Keeps the place after a page is appended by scrolling back to the row that
                // triggered paging.
                lv_Live.ScrollTo(LastSeenItem, ScrollToPosition.End, false);

                // Hides the indicator half a second later, which also allows the next page
                // request.
                EnableListViewWhileLoading();
                SetNoItemsLabelVisibility();
            }
            catch (Exception ex)
            {
                // Exceptions are caught and dropped, and the list keeps whatever binding it had
                // last.
                ex.ToString();
            }
        }

        /// <summary>
        /// Disables only the live list; the pending list stays interactive. The visible indicator
        /// also acts as the paging guard in ItemAppearing.
        /// </summary>
        void DisableListViewWhileLoading()
        {
            ai_Loading.IsRunning = true;
            ai_Loading.IsVisible = true;
            lv_Live.IsEnabled = false;
        }

        /// <summary>
        /// The timer runs once because the callback returns false; until it fires the indicator
        /// stays visible, so ItemAppearing cannot request another page in that half second.
        /// </summary>
        void EnableListViewWhileLoading()
        {
            Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
            {
                ai_Loading.IsRunning = false;
                ai_Loading.IsVisible = false;
                lv_Live.IsEnabled = true;
                return false;
            });
        }

        /// <summary>
        /// Works like DrawLiveList but uses the pending items and image map, matches CustomUrl by
        /// exact category, and also refreshes Title and Description on existing rows; Removed picks
        /// the scroll position.
        /// </summary>
        internal void DrawPendingList(bool Removed = false)
        {
            try
            {
                string s_SearchTerm = !String.IsNullOrWhiteSpace(e_Search.Text) ? e_Search.Text.ToLower() : "";

                foreach (var item in l_PendingItems.OrderByDescending(o => o.UploadEndDate))
                {

                    var sllvi = new SocialLearningListViewItem(DataManager.Options)
                    {
                        TextColour = DataManager.Options.DarkText,
                        BackgroundColour = Color.White,
                        Approved = item.Approved,
                        Category = item.Category,
                        CheckedById = item.CheckedById,
                        CheckedDate = item.CheckedDate,
                        Description = item.Description.DecodeEncodedNonAsciiCharacters(),
                        FileType = item.FileType,
                        Id = item.Id,
                        MultiUserId = item.MultiUserId,
                        Rejected = item.Rejected,
                        Tags = item.Tags.DecodeEncodedNonAsciiCharacters(),
                        Title = item.Title.DecodeEncodedNonAsciiCharacters(),
                        UploadEndDate = item.UploadEndDate,
                        UploadStartDate = item.UploadStartDate,
                        Author = item.Author,
                        SiteName = item.SiteName,
                        Liked = item.Liked,
                        Comments = item.Comments,
                        Likes = item.Likes,
                        CustomIcons = l_CustomIcons.Count > 0,
                        Dislikes = item.Dislikes,
                        Disliked = item.Disliked,
                        DataManager = DataManager,
                        InLiveList = false,
                        InPendingList = true,
                        sl_SocialLearning = this,
                        DividerColour = DataManager.Options.PageBackground
                    };
                    // Needs an exact, case-sensitive key equal to the category.
                    var url = l_CustomUrls.FirstOrDefault(f => f.Key == sllvi.Category);
                    if (url.Key != null)
                    {
                        sllvi.CustomUrl = url.Value;
                    }
                    var image = pendingUploadImages.FirstOrDefault(f => f.Key.Substring(0, f.Key.IndexOf(".", StringComparison.Ordinal)) == sllvi.Id.ToString());
                    if (image.Key != null)
                    {
                        sllvi.MediaUrl = image.Value;
                        sllvi.MediaActive = true;
                    }
                    else
                    {
                        sllvi.MediaActive = false;
                    }
                    // One row per Id; rows that have already been drawn are updated in place and
                    // are not added again.
                    if (l_PendingItemsToDraw.Count(c => c.Id == sllvi.Id) == 0)
                    {
                        l_PendingItemsToDraw.Add(sllvi);
                    }
                    else
                    {
                        var existing = l_PendingItemsToDraw.FirstOrDefault(f => f.Id == sllvi.Id);
                        if (existing != null)
                        {
                            existing.Dislikes = sllvi.Dislikes;
                            existing.Disliked = sllvi.Disliked;
                            existing.Likes = sllvi.Likes;
                            existing.Liked = sllvi.Liked;
                            existing.Comments = sllvi.Comments;
                            existing.Title = sllvi.Title;
                            existing.Description = sllvi.Description;
                        }
                    }
                }

                lv_Pending.ItemsSource = null;
                // Same filter as the live list: the lower-cased search text is looked for in
                // title, category, tags and author.
                lv_Pending.ItemsSource = new ObservableCollection<SocialLearningListViewItem>(l_PendingItemsToDraw.Where(w => w.Title.ToLower().Contains(s_SearchTerm) || w.Category.ToLower().Contains(s_SearchTerm) || w.Tags.ToLower().Contains(s_SearchTerm) || w.Author.ToLower().Contains(s_SearchTerm)));
                if (Removed)
                {
                    lv_Pending.ScrollTo(l_PendingItemsToDraw, ScrollToPosition.Start, false);
                }
                else
                {
                    lv_Pending.ScrollTo(l_PendingItemsToDraw, ScrollToPosition.End, false);
                }
                SetNoItemsLabelVisibility();

                // Pending items have been drawn, so the loading label is no longer needed.
                lbl_GetPending.IsVisible = false;
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        /// <summary>
        /// Shows "No items" when the active tab's list is bound but has no matching rows; a list
        /// that was never bound (null) counts as not empty, so the label stays hidden before the
        /// first draw.
        /// </summary>
        void SetNoItemsLabelVisibility()
        {
            try
            {
                // Because && binds tighter than ||, this is two checks: the live list is empty and
                // Live is active, or the pending list is empty and Pending is active.
                if ((lv_Live.ItemsSource != null && lv_Live.ItemsSource.Cast<SocialLearningListViewItem>().Count() == 0) && lbl_Live.TextColor == DataManager.Options.Primary || (lv_Pending.ItemsSource != null && lv_Pending.ItemsSource.Cast<SocialLearningListViewItem>().Count() == 0) && lbl_Pending.TextColor == DataManager.Options.Primary)
                {
                    lbl_NoItems.IsVisible = true;
                }
                else
                {
                    lbl_NoItems.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        /// <summary>
        /// Opens the tapped row in SocialLearningView after marking it viewed and logging the tap;
        /// taps on anything other than a row object are ignored.
        /// </summary>
        private void ItemClicked(object sender, ItemTappedEventArgs e)
        {
            var sllvi = e.Item as SocialLearningListViewItem;
            if (sllvi == null)
            {
                return;
            }
            // If no rows are drawn, the tap only clears the selection and opens nothing. (The
            // latest page alone, l_SocialLearningItems, is empty once paging passes the end.)
            if (l_LiveItemsToDraw.Count == 0 && l_PendingItemsToDraw.Count == 0)
            {
                ((ListView)sender).SelectedItem = null;
                return;
            }
            // Clearing SelectedItem lets the same row be tapped again; the row is marked viewed in
            // place, so its cell can reflect that.
            sllvi.Viewed = true;
            ((ListView)sender).SelectedItem = null;
            // Copies the row's fields into a new UserUploads with decoded title, tags and
            // description; media URL, read date and viewed flag are not copied.
            UserUploads item = new UserUploads
            {
                Approved = sllvi.Approved,
                Author = sllvi.Author,
                Category = sllvi.Category,
                CheckedById = sllvi.CheckedById,
                CheckedDate = sllvi.CheckedDate,
                Comments = sllvi.Comments,
                Description = sllvi.Description,
                Disliked = sllvi.Disliked,
                Dislikes = sllvi.Dislikes,
                FileType = sllvi.FileType,
                Id = sllvi.Id,
                Liked = sllvi.Liked,
                Likes = sllvi.Likes,
                MultiUserId = sllvi.MultiUserId,
                Rejected = sllvi.Rejected,
                SiteName = sllvi.SiteName,
                Tags = sllvi.Tags,
                Title = sllvi.Title,
                UploadStartDate = sllvi.UploadStartDate,
                UploadEndDate = sllvi.UploadEndDate
            };
            DataManager.RecordActivity(34, "Social Learning - Item Selected - UserUploadId:" + sllvi.Id.ToString());
            Navigation.PushAsync(new SocialLearningView(DataManager, item, this));
        }
    }
}
