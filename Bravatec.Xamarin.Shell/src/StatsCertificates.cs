/*
 * Shows the signed-in user's certificates and, for a multi-user who has descendants, lets them
 * browse those descendants' certificates either by person or by course, then download or share any
 * certificate. The constructor builds a four-row grid where the lists, the no-records label, the
 * status label and the spinner all overlap in the last row, and only their IsVisible flags decide
 * which one shows. Loading runs through a chain of fire-and-forget async calls: the product list
 * (cached or fetched), then LoadLoggedInUserCerts, LoadCerts, and either the single-user pass
 * dates or GetCerts and LoopThroughCertsAndDraw. Titles and icons are looked up in
 * TempProductsUsed, so it must be filled before any certificate rows are built. Tapping a
 * certificate row goes through ItemClicked to DownloadCertificate, whose returned session id
 * ManipulateSSO uses to open the share sheet or push a ViewCertificate page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class StatsCertificates : MenuContainerPage
    {
        /// <summary>
        /// Shared source of options, the API client, the signed-in single or multi user and the
        /// cached l_ProductsUsed list that every load step reads.
        /// </summary>
        private DataManager DataManager;
        private int _isNavigating;
        /// <summary>
        /// Read only in the constructor: when the product cache is empty, products are fetched only
        /// if this is null.
        /// </summary>
        private Stats s_ParentPage;
        private Label lbl_NoRecordsMsg;
        private ListView lv_List, lv_DescendantsList;
        private ListView lv_Courses;
        /// <summary>
        /// The one spinner in the content row. LoadCerts removes it and adds it again so it is the
        /// last child and draws above the overlapping lists.
        /// </summary>
        internal ActivityIndicator ai_Loading;
        /// <summary>
        /// Set by LoadCerts. Rows whose API result has MultiUserId 0 take this value instead, so
        /// downloads still carry a user id.
        /// </summary>
        private int i_CurrentMultiUserId;
        private CustomEntry e_Search;
        /// <summary>
        /// Searched by EventCourseId for certificate rows that have neither a ProductId nor a
        /// CustomCourseId.
        /// </summary>
        private List<Events_View> l_EventsMulti = new List<Events_View>();
        /// <summary>
        /// The user id that LoadLoggedInUserCerts passes on. It is fixed in example mode, otherwise
        /// it is the multi-user id or the single id.
        /// </summary>
        private int UseMuid;
        /// <summary>
        /// Example mode: dates show today instead of the pass date, an explanatory alert appears
        /// after drawing, the product cache is not overwritten, and the flag is passed on to
        /// ViewCertificate.
        /// </summary>
        private bool TempCert;
        /// <summary>
        /// The page's own copy of the product list, used for title and icon lookups. ToList gives
        /// this page a separate list object from the cache.
        /// </summary>
        private List<ProductsUsed> TempProductsUsed = new List<ProductsUsed>();
        /// <summary>
        /// Both are created only for multi-users whose HasDescendants is true. Otherwise they stay
        /// null, which is why the search handler checks sl_DescendantFilter for null.
        /// </summary>
        private StackLayout sl_FilterStates, sl_DescendantFilter;

        private List<GetMultiUserPassDatesResult> l_DescendantsCertificates = new List<GetMultiUserPassDatesResult>();
        /// <summary>
        /// Raw descendant list from the API, kept with duplicates and virtual users. It supplies
        /// names for course rows and the id list posted when a course is tapped.
        /// </summary>
        private List<MultiUserSummary> l_DescendantUsers = new List<MultiUserSummary>();
        /// <summary>
        /// Descendants to show: one entry per MultiUserId, non-virtual only, and never the
        /// signed-in user. It backs the descendants list and its search.
        /// </summary>
        private List<ListViewItemUser> l_AllDescendants = new List<ListViewItemUser>();
        /// <summary>
        /// Courses built from descendants' certificates by GetDescProds. They are shown sorted by
        /// title and filtered by the search box on the Courses sub-tab.
        /// </summary>
        private List<CoursesListViewItem> l_AllDescCourses = new List<CoursesListViewItem>();
        internal Grid g_Main;
        /// <summary>
        /// The multi-user's own certificate rows. LoopThroughCertsAndDraw appends to it when
        /// mycerts is true, while l_ItemsToDraw is cleared at each draw.
        /// </summary>
        private List<CertsListViewItem> l_AllMyCerts = new List<CertsListViewItem>();
        /// <summary>
        /// Rows shared by three paths: single-user certificates, one tapped descendant's
        /// certificates, and per-course descendant certificates. For single users the search box
        /// filters this list.
        /// </summary>
        private List<CertsListViewItem> l_ItemsToDraw = new List<CertsListViewItem>();
        /// <summary>
        /// Set once LoadDescendants has a successful response. Until then, choosing the descendants
        /// tab leaves the retrieving label and spinner showing.
        /// </summary>
        private bool CalledDescendants = false;
        /// <summary>
        /// Set at the start of GetDescProds, before its request, so a Courses tap during a load in
        /// flight does not start a second one.
        /// </summary>
        private bool CalledCourses = false;

        #region LoadingOverlay
        private ILoadingOverlayControl _overlayController;
        /// <summary>
        /// Fetched lazily from DependencyService on first read and then kept. ShowOverlay and
        /// HideOverlay check it for null before use.
        /// </summary>
        public ILoadingOverlayControl OverlayController
        {
            get => _overlayController ?? (_overlayController = DependencyService.Get<ILoadingOverlayControl>());
        }
        #endregion

        /// <summary>
        /// Status label placed over the content row on the descendants tab. It is created on demand
        /// and removed again by SwitchToDefaultListView.
        /// </summary>
        private FontLabel f_Label;
        private int PageSize = 100;
        /// <summary>
        /// Debounce flag for certificate taps. ItemClicked sets it and a one-second timer clears
        /// it.
        /// </summary>
        private bool DownloadItemClicked;

        /// <summary>
        /// ExampleCert switches the page into example mode. ParentPage only affects whether
        /// products are fetched when the cache is empty.
        /// </summary>
        public StatsCertificates(DataManager dataManager, Stats ParentPage, bool ExampleCert = false) : base (false)
        {
            this.DataManager = dataManager;
            s_ParentPage = ParentPage;
            BackgroundColor = this.DataManager.Options.PageBackground;
            Padding = 0;
            // Uses PageTitles["Certificates"] when the dictionary exists and has that key, and
            // falls back to "Certificates" when the dictionary is null or lacks the key.
            Title = this.DataManager.Options.PageTitles != null ? this.DataManager.Options.PageTitles.Keys.Contains("Certificates") ? this.DataManager.Options.PageTitles["Certificates"] : "Certificates" : "Certificates";
            NavigationPage.SetHasBackButton(this, this.DataManager.Options.ShowNavbarButtons);
            NavigationPage.SetHasNavigationBar(this, this.DataManager.Options.ShowNavBarMenu);

            if (this.DataManager.Options.BackgroundImage != null)
                BackgroundImageSource = DataManager.Options.BackgroundImage;
            // When MultiUser is null and the page is not in example mode, SingleUser is
            // dereferenced, so one of the two users must be signed in.
            UseMuid = ExampleCert ? 112457 : dataManager.MultiUser != null ? dataManager.MultiUser.MultiUserId : dataManager.SingleUser.SingleId;
            TempCert = ExampleCert;

            // Rows: 0 search, 1 top filter, 2 sub filter, all Auto height, and 3 for the content.
            // Rows 1 and 2 collapse to nothing for users without the filter bars.
            g_Main = new Grid { RowSpacing = 0, ColumnSpacing = 0, Padding = 0, BackgroundColor = this.DataManager.Options.PageBackground };
            g_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            // Starts disabled. Each drawing step enables it once a list has been filled, so there
            // is nothing to search before data arrives.
            this.e_Search = new CustomEntry()
            {
                Text = "",
                BackgroundColor = Color.White,
                TextColor = this.DataManager.Options.DarkText,
                HeightRequest = 40,
                PlaceholderColor = this.DataManager.Options.PlaceholderTextColour,
                IsEnabled = false,
                Placeholder = HelperMethods.GetTranslationText("Search", this.DataManager),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Keyboard = Keyboard.Create(KeyboardFlags.None),
                AutomationId = "sts_cert_EntrySearch"
            };
            this.e_Search.TextChanged += E_Search_TextChanged;

            Frame outerSearch = new Frame()
            {
                BackgroundColor = Color.Transparent,
                HasShadow = false,
                Padding = new Thickness(10, 0, 10, 0),
                Content = this.e_Search,
                HeightRequest = 60,
                Margin = new Thickness(0, 3, 0, 0),
            };
            // Added without a row or column, so it lands in row 0.
            g_Main.Children.Add(outerSearch);

            FontLabel myCertsLabel, fl_Descendants, fl_Courses;
            // Hidden until the descendants tab is chosen. Taps go to
            // Lv_DescendantsList_ItemTapped.
            lv_DescendantsList = new ListView(ListViewCachingStrategy.RetainElement) { RowHeight = 50, BackgroundColor = Color.Transparent, SeparatorVisibility = SeparatorVisibility.None, AutomationId = "sts_cers_ListViewDescendants", IsVisible = false };
            AutomationProperties.SetIsInAccessibleTree(lv_DescendantsList, false);
            lv_DescendantsList.ItemTemplate = new DataTemplate(typeof(ListViewRowRecipients));
            this.lv_DescendantsList.ItemTapped += Lv_DescendantsList_ItemTapped;
            // Hidden until the Courses sub-tab is chosen. Its tap handler is attached later, by
            // GetDescProds or OnFilterButtonClick.
            lv_Courses = new ListView(ListViewCachingStrategy.RetainElement) { BackgroundColor = this.DataManager.Options.PageBackground, AutomationId = "sts_cers_ListViewCourses", SeparatorVisibility = SeparatorVisibility.None, IsVisible = false };
            AutomationProperties.SetIsInAccessibleTree(lv_Courses, false);
            lv_Courses.ItemTemplate = new DataTemplate(typeof(ListViewRowWithIconNoDesc));

            // Filter bars are built only when the multi-user has HasDescendants set and true. A
            // null or false value skips them and LoadDescendants.
            if (dataManager.MultiUser != null)
            {
                if (dataManager.MultiUser.HasDescendants.HasValue)
                {
                    if (dataManager.MultiUser.HasDescendants.Value)
                    {
                        sl_FilterStates = new StackLayout
                        {
                            Spacing = 8,
                            BackgroundColor = Color.Transparent,
                            Orientation = StackOrientation.Horizontal,
                            Margin = new Thickness(15, 0, 0, 10)
                        };

                        // Reads "My " plus CertsTitle, or plus the page title when CertsTitle is
                        // an empty string. It starts highlighted (AltPrimary) as the selected tab.
                        myCertsLabel = new FontLabel
                        {
                            Text = $"My {(this.DataManager.Options.CertsTitle != "" ? this.DataManager.Options.CertsTitle : Title)}",
                            ClassId = "my certs",
                            TextColor = this.DataManager.Options.AltPrimary,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            FontSize = dataManager.Options.LargeTextSize,
                            Margin = 5,
                            FontFamily = dataManager.Options.TextFamilyBold,
                            AutomationId = "sts_certs_Mycerts"
                        };
                        var mycertstapped = new TapGestureRecognizer
                        {
                            Command = new Command(
                            () =>
                            {
                                // The text colour doubles as selection state: the tap acts only
                                // when this tab is currently unselected (Secondary), so tapping
                                // the active tab does nothing.
                                if (myCertsLabel.TextColor == dataManager.Options.Secondary)
                                {
                                    OnFilterButtonClick("my certs");
                                }
                            })
                        };
                        myCertsLabel.GestureRecognizers.Add(mycertstapped);

                        // Top-level tab whose ClassId "team" matches the filter string its tap
                        // sends, so OnFilterButtonClick can highlight it.
                        FontLabel fl_Team = new FontLabel
                        {
                            Text = "Descendants",
                            ClassId = "team",
                            TextColor = this.DataManager.Options.Secondary,
                            BackgroundColor = Color.Transparent,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            FontSize = dataManager.Options.LargeTextSize,
                            Margin = 5,
                            FontFamily = dataManager.Options.TextFamilyBold,
                            AutomationId = "sts_certs_Team"
                        };

                        sl_FilterStates.Children.Add(myCertsLabel);
                        sl_FilterStates.Children.Add(fl_Team);

                        g_Main.Children.Add(sl_FilterStates, 0, 1);

                        // Sub-tabs for the descendants view, hidden until OnFilterButtonClick
                        // handles a team filter.
                        sl_DescendantFilter = new StackLayout
                        {
                            Spacing = 4,
                            BackgroundColor = Color.Transparent,
                            Orientation = StackOrientation.Horizontal,
                            Margin = new Thickness(15, 0, 0, 10),
                            IsVisible = false
                        };

                        // The colour of this label is what E_Search_TextChanged checks
                        // (AltPrimary) to decide whether the search filters courses or
                        // descendants.
                        fl_Courses = new FontLabel
                        {
                            Text = $"Courses",
                            ClassId = "team_courses",
                            TextColor = this.DataManager.Options.Secondary,
                            BackgroundColor = Color.Transparent,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            FontSize = dataManager.Options.SecondaryTextSize,
                            Margin = 5,
                            FontFamily = dataManager.Options.TextFamily,
                            AutomationId = "sts_certs_Team_Courses"
                        };

                        // Starts as the selected sub-tab, matching the descendants list being the
                        // first view on the team tab.
                        fl_Descendants = new FontLabel
                        {
                            Text = "Descendants",
                            ClassId = "team_desc",
                            TextColor = this.DataManager.Options.AltPrimary,
                            BackgroundColor = Color.Transparent,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            FontSize = dataManager.Options.SecondaryTextSize,
                            Margin = 5,
                            FontFamily = dataManager.Options.TextFamily,
                            AutomationId = "sts_certs_Team_Descendants"
                        };

                        sl_DescendantFilter.Children.Add(fl_Courses);
                        sl_DescendantFilter.Children.Add(fl_Descendants);

                        g_Main.Children.Add(sl_DescendantFilter, 0, 2);

                        var descendanttapped = new TapGestureRecognizer
                        {
                            Command = new Command(
                            () =>
                            {
                                    // Tapping the top tab always resets the sub-tabs to
                                    // Descendants. "team" has no "team_" prefix, so the top bar is
                                    // recoloured too.
                                    fl_Descendants.TextColor = dataManager.Options.AltPrimary;
                                    fl_Courses.TextColor = dataManager.Options.Secondary;
                                    OnFilterButtonClick("team");
                            })
                        };
                        var coursetapped = new TapGestureRecognizer
                        {
                            Command = new Command(
                            () =>
                            {
                                    // "team_courses" starts with "team_", so OnFilterButtonClick
                                    // leaves the top bar alone; the sub-tab colours are set here
                                    // instead.
                                    fl_Descendants.TextColor = dataManager.Options.Secondary;
                                    fl_Courses.TextColor = dataManager.Options.AltPrimary;
                                    OnFilterButtonClick("team_courses");
                            })
                        };
                        var descendanttappedinner = new TapGestureRecognizer
                        {
                            Command = new Command(
                            () =>
                            {
                                    fl_Descendants.TextColor = dataManager.Options.AltPrimary;
                                    fl_Courses.TextColor = dataManager.Options.Secondary;
                                    // "team_desc" falls through to the same descendants branch as
                                    // "team" but leaves the top-bar colours unchanged.
                                    OnFilterButtonClick("team_desc");
                            })
                        };

                        fl_Courses.GestureRecognizers.Add(coursetapped);
                        fl_Descendants.GestureRecognizers.Add(descendanttappedinner);
                        fl_Team.GestureRecognizers.Add(descendanttapped);


                        // Not awaited: the request runs while construction continues, and when it
                        // finishes it also starts GetDescProds so courses are preloaded.
                        LoadDescendants();
                    }
                }
            }

            // Default list for the user's own certificates and for any list of certificate rows.
            // Taps go to ItemClicked.
            lv_List = new ListView(ListViewCachingStrategy.RetainElement) { BackgroundColor = Color.Transparent, RowHeight = 55, SeparatorVisibility = SeparatorVisibility.None, AutomationId = "sts_certs_Listview" };
            AutomationProperties.SetIsInAccessibleTree(lv_List, false);
            lv_List.ItemTemplate = new DataTemplate(typeof(ListViewCerts));
            lv_List.ItemTapped += ItemClicked;
            g_Main.Children.Add(lv_List, 0, 3);

            // All content-row views share row 3. Later children draw on top, which is why the
            // spinner is added last and starts visible and running.
            g_Main.Children.Add(lv_Courses, 0, 3);
            g_Main.Children.Add(lv_DescendantsList, 0, 3);

            lbl_NoRecordsMsg = new Label { Text = "You do not have any certificates available to save or print", IsVisible = false, FontSize = this.DataManager.Options.PrimaryTextSize, TextColor = this.DataManager.Options.AlternativeTextOnDarkBackground, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Start, Margin = new Thickness(0, 50, 0, 0) };
            g_Main.Children.Add(lbl_NoRecordsMsg, 0, 3);

            ai_Loading = new ActivityIndicator() { Color = this.DataManager.Options.ActivityIndicatorColor, IsVisible = true, IsRunning = true, WidthRequest = 30, HeightRequest = 30, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            g_Main.Children.Add(this.ai_Loading, 0, 3);

            // With a background image, g_Main is wrapped in another grid above the image and made
            // transparent. Content is a Grid either way, which ScrollNavButtonIntoView casts to.
            if (dataManager.Options.PageBackgroundImageSource != null)
            {
                Grid backgroundImageContainer = new Grid();

                backgroundImageContainer.Children.Add(
                    new Image
                    {
                        Source = dataManager.Options.PageBackgroundImageSource,
                        Aspect = Aspect.AspectFill
                    });

                backgroundImageContainer.Children.Add(g_Main);
                this.g_Main.BackgroundColor = Color.Transparent;
                Content = backgroundImageContainer;
            }
            else
                Content = g_Main;

            // With an empty cache and a parent page, nothing is loaded here and the spinner keeps
            // running until LoadLoggedInUserCerts or LoadCerts is called.
            if (this.DataManager.l_ProductsUsed.Count == 0)
            {
                if (s_ParentPage == null)
                    LoadAllProducts();
            }
            else
            {
                // With a filled cache, certificates load at once from a copy of it, skipping the
                // product request.
                TempProductsUsed = this.DataManager.l_ProductsUsed.ToList();
                LoadLoggedInUserCerts();
            }
        }

        /// <summary>
        /// Fetches the descendant list and builds l_AllDescendants. For example, entries A(1),
        /// A(1), B(2, virtual) and the signed-in user give just A. It then starts GetDescProds
        /// whether or not this request succeeded.
        /// </summary>
        private async void LoadDescendants()
        {
            try
            {
                (bool, List<MultiUserSummary>) response = await DataManager.api.CallApiAsync<List<MultiUserSummary>>("v1/misc/Descendants");
                if (response.Item1)
                {
                    l_DescendantUsers = response.Item2;

                    // GroupBy on MultiUserId keeps the first entry per user, so duplicate rows
                    // from the API appear once.
                    foreach (var distinct in l_DescendantUsers.GroupBy(t => t.MultiUserId).Select(w => w.FirstOrDefault()))
                    {
                        // A null VirtualUser counts as a real user, the same as 0.
                        if (!distinct.VirtualUser.HasValue || (distinct.VirtualUser.HasValue && distinct.VirtualUser.Value == 0))
                        {
                            ListViewItemUser l = new ListViewItemUser
                            {
                                MultiUserId = distinct.MultiUserId,
                                MultiId = distinct.MultiId,
                                Title = distinct.Title,
                                Firstname = distinct.Firstname,
                                Surname = distinct.Surname,
                                TextColour = DataManager.Options.DarkText,
                                VirtualUser = distinct.VirtualUser,
                                dm = DataManager,
                                TitleTextFontFamily = this.DataManager.Options.TextFamily,
                                TitleTextFontSize = this.DataManager.Options.SecondaryTextSize
                            };

                            // MultiUser is non-null here because the constructor only calls this
                            // method inside the MultiUser branch.
                            if (distinct.MultiUserId != DataManager.MultiUser.MultiUserId)
                                l_AllDescendants.Add(l);
                        }
                    }

                    // Set before the list source is posted to the UI thread; OnFilterButtonClick
                    // reads it to decide whether the list is ready.
                    CalledDescendants = true;

                    // The continuation after await may not be on the UI thread, so the ItemsSource
                    // change is posted to the main thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        lv_DescendantsList.ItemsSource = l_AllDescendants;
                    });

                }
            }
            catch (Exception e)
            {
                // Report an error
                DataManager.APIFaultMessage("Misc/Descendants");
            }

            GetDescProds();
        }

        /// <summary>
        /// Fetches the full product list and hands it to GetProductsUsedCompleted, which then loads
        /// certificates. A false success flag ends the chain without a message, while an exception
        /// reports a fault.
        /// </summary>
        private async void LoadAllProducts()
        {
            try
            {
                (bool, List<ProductsUsed>) response = await DataManager.api.CallApiAsync<List<ProductsUsed>>("/v1/courses/AllProducts");
                if (response.Item1)
                {
                    GetProductsUsedCompleted(response.Item2);
                }
            }
            catch
            {
                // Report an error
                DataManager.APIFaultMessage("Courses/AllProducts");
            }
        }

        /// <summary>
        /// Loads one descendant's certificates into l_ItemsToDraw and shows them in lv_List.
        /// Clearing the selection lets the same row be tapped again.
        /// </summary>
        private async void Lv_DescendantsList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
            
            // Acts only when the tapped item is a MultiUserSummary.
            if (e.Item is MultiUserSummary)
            {
                MultiUserSummary mus = e.Item as MultiUserSummary;
                if (mus != null)
                {
                    try
                    {
                        (bool, List<GetMultiUserPassDatesResult>) response = await DataManager.api.CallApiAsync<List<GetMultiUserPassDatesResult>>($"v1/stats/MultiUserCertificates?MultiUserId={mus.MultiUserId}");
                        if (response.Item1)
                        {
                            var l_results = response.Item2;
                            if (l_results != null && l_results.Count > 0)
                            {
                                ((ListView)sender).IsVisible = false;
                                // mycerts false routes rows into l_ItemsToDraw, leaving the user's
                                // own list in l_AllMyCerts untouched.
                                LoopThroughCertsAndDraw(l_results, false);
                                // Takes away the status label and puts lv_List back in the content
                                // row so the drawn rows show.
                                SwitchToDefaultListView();
                            }
                            else
                            {
                                ((ListView)sender).IsVisible = false;
                                lbl_NoRecordsMsg.IsVisible = true;
                                lbl_NoRecordsMsg.Text = "Descendant has no Certificates";
                                ai_Loading.IsRunning = false;
                                ai_Loading.IsVisible = false;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Report an error
                        DataManager.APIFaultMessage("Stats/MultiUserCertificates");
                    }

                    // The handler is detached while the text is cleared, so clearing does not run
                    // E_Search_TextChanged and swap the visible list back.
                    e_Search.TextChanged -= E_Search_TextChanged;
                    e_Search.Text = "";
                    e_Search.TextChanged += E_Search_TextChanged;
                }
            }
        }

        /// <summary>
        /// Refilters whichever list matches the current tab on every keystroke, matching
        /// case-insensitively with Contains. For example, "fire" matches a course titled "Fire
        /// Safety".
        /// </summary>
        private void E_Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Logs the keystroke with activity code 37 and the current search text.
            DataManager.RecordActivity(37, "Courses - Search Text Changed - " + e_Search.Text);
            // The message text changes here but stays hidden. Later reveals show "No Search
            // Results" unless a path resets the text, as Lv_Courses_ItemTapped does.
            lbl_NoRecordsMsg.Text = "No Search Results";
            lbl_NoRecordsMsg.IsVisible = false;

            if (sl_DescendantFilter != null && sl_DescendantFilter.IsVisible)
            {
                // The Courses sub-tab is active when its label is AltPrimary. The constructor
                // always adds that label, so the lookup finds it.
                if ((sl_DescendantFilter.Children.FirstOrDefault(t => t is FontLabel && t.ClassId == "team_courses") as FontLabel).TextColor == DataManager.Options.AltPrimary)
                {
                    lv_List.IsVisible = false;
                    lv_DescendantsList.IsVisible = false;
                    lv_Courses.ItemsSource = null;
                    lv_Courses.IsVisible = true;
                    // Courses are sorted by title, matching how GetDescProds shows them.
                    lv_Courses.ItemsSource = l_AllDescCourses.Where(t => t.TitleText.ToLower().Contains(e_Search.Text.ToLower())).OrderBy(s => s.TitleText);
                }
                else
                {
                    lv_List.IsVisible = false;
                    lv_Courses.IsVisible = false;
                    lv_DescendantsList.ItemsSource = null;
                    lv_DescendantsList.IsVisible = true;
                    // Setting ItemsSource to null first, here and below, forces the ListView to
                    // rebind even when the new source has the same items.
                    lv_DescendantsList.ItemsSource = l_AllDescendants.Where(t => t.TitleText.ToLower().Contains(e_Search.Text.ToLower()));
                }
            }
            else
            {
                lv_DescendantsList.IsVisible = false;
                lv_Courses.IsVisible = false;
                lv_List.ItemsSource = null;
                lv_List.IsVisible = true;
                // Single users' rows live in l_ItemsToDraw and multi-users' own rows in
                // l_AllMyCerts, so the source depends on which user is signed in.
                lv_List.ItemsSource = (DataManager.SingleUser != null ? l_ItemsToDraw : l_AllMyCerts).Where(t => t.CourseNameText.ToLower().Contains(e_Search.Text.ToLower()));
            }
        }

        /// <summary>
        /// Removes the status label, if present, so it no longer covers the content row, then adds
        /// lv_List at row 3.
        /// </summary>
        private void SwitchToDefaultListView()
        {
            if (f_Label != null && g_Main.Children.Contains(f_Label))
            {
                g_Main.Children.Remove(f_Label);
                f_Label = null;
            }
            g_Main.Children.Add(lv_List, 0, 3);
        }

        /// <summary>
        /// Handles the filter strings "my certs", "team", "team_courses" and "team_desc". It first
        /// hides every content view and silently clears the search, then shows only the view for
        /// the chosen filter.
        /// </summary>
        private void OnFilterButtonClick(string filter)
        {
            lbl_NoRecordsMsg.IsVisible = false;
            lv_Courses.IsVisible = false;
            lv_DescendantsList.IsVisible = false;
            lv_List.IsVisible = false;
            e_Search.TextChanged -= E_Search_TextChanged;
            e_Search.Text = "";
            e_Search.TextChanged += E_Search_TextChanged;

            // Only top-level filters recolour the top bar: the child whose ClassId equals the
            // filter becomes AltPrimary and the others Secondary.
            if (!filter.StartsWith("team_"))
            {
                foreach (var v in sl_FilterStates.Children)
                {
                    if (v != null)
                    {
                        if (v.ClassId == filter)
                        {
                            if (v is Label)
                                (v as Label).TextColor = DataManager.Options.AltPrimary;
                            v.BackgroundColor = Color.Transparent;
                        }
                        else
                        {
                            if (v is Label)
                                (v as Label).TextColor = DataManager.Options.Secondary;
                            v.BackgroundColor = Color.Transparent;
                        }
                    }
                }
            }

            // The "my" branch shows the user's own list and hides the sub-tabs. With no own
            // certificates the list source stays null.
            if (filter.StartsWith("my", StringComparison.Ordinal))
            {
                sl_DescendantFilter.IsVisible = false;
                lv_List.IsVisible = true;
                ai_Loading.IsVisible = false;
                ai_Loading.IsRunning = false;
                lv_List.ItemsSource = null;
                if(l_AllMyCerts.Count > 0)
                {
                    lv_List.ItemsSource = l_AllMyCerts;
                }
                SwitchToDefaultListView();

            }
            else if (filter.StartsWith("team_courses"))
            {
                // With no courses yet, the spinner and empty courses list are shown. If a load
                // already started, the early return leaves them for GetDescProds' closing
                // main-thread step, which stops the spinner and fills the list.
                if (l_AllDescCourses.Count == 0)
                {
                    ai_Loading.IsVisible = true;
                    ai_Loading.IsRunning = true;
                    lv_Courses.IsVisible = true;
                    if (CalledCourses)
                        return;

                    GetDescProds();
                }
                else
                {
                    // Cached courses are shown sorted. The tap handler is removed before adding it
                    // so repeated visits keep one subscription.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        lv_Courses.IsVisible = true;
                        lv_Courses.ItemsSource = l_AllDescCourses.OrderBy(o => o.TitleText);
                        lv_Courses.ItemTapped -= Lv_Courses_ItemTapped;
                        lv_Courses.ItemTapped += Lv_Courses_ItemTapped;
                        ai_Loading.IsVisible = false;
                        ai_Loading.IsRunning = false;
                    });
                }
            }
            else
            {
                // Descendants branch, for "team" and "team_desc": the list, sub-tabs, spinner and
                // a "Retrieving Data" label show until the data is known to be ready.
                lv_DescendantsList.IsVisible = true;
                sl_DescendantFilter.IsVisible = true;
                lbl_NoRecordsMsg.IsVisible = false;
                ai_Loading.IsVisible = true;
                ai_Loading.IsRunning = true;

                if (f_Label == null)
                {
                    f_Label = new FontLabel
                    {
                        Text = "Retrieving Data. Please be patient...",
                        TextColor = this.DataManager.Options.Secondary,
                        BackgroundColor = Color.Transparent,
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Start,
                        FontSize = 15,
                        Margin = new Thickness(5, 50, 5, 0),
                        FontFamily = DataManager.Options.TextFamilyLight
                    };
                    g_Main.Children.Add(f_Label, 0, 3);
                }


                // If LoadDescendants has not finished yet, nothing more happens here and the label
                // and spinner stay showing.
                if (CalledDescendants)
                {
                    if (l_AllDescendants.Count == 0)
                    {
                        // An empty descendant list reuses the status label for the "No Descendant
                        // Certificates available" message.
                        if (f_Label != null)
                            f_Label.Text = "No Descendant Certificates available";
                        else
                        {
                            f_Label = new FontLabel
                            {
                                Text = "No Descendant Certificates available",
                                TextColor = this.DataManager.Options.Secondary,
                                BackgroundColor = Color.Transparent,
                                HorizontalOptions = LayoutOptions.Center,
                                HorizontalTextAlignment = TextAlignment.Center,
                                VerticalOptions = LayoutOptions.Start,
                                FontSize = 15,
                                Margin = new Thickness(5, 50, 5, 0),
                                FontFamily = DataManager.Options.TextFamilyLight
                            };
                            g_Main.Children.Add(f_Label, 0, 3);
                        }
                    }
                    else
                    {

                        // With descendants loaded, the status label is removed and the list
                        // rebound from l_AllDescendants.
                        if (f_Label != null && g_Main.Children.Contains(f_Label))
                            g_Main.Children.Remove(f_Label);

                        lv_DescendantsList.ItemsSource = null;
                        lv_DescendantsList.ItemsSource = l_AllDescendants;
                        ai_Loading.IsVisible = false;
                        ai_Loading.IsRunning = false;
                    }
                }
            }
        }

        /// <summary>
        /// For a tapped course, fetches every descendant's certificates for that product and lists
        /// them by person: each row's CourseNameText holds the descendant's full name, not the
        /// course.
        /// </summary>
        private async void Lv_Courses_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {

                CoursesListViewItem list_Item = e.Item as CoursesListViewItem;

                // Ids come from the raw l_DescendantUsers, so duplicates and virtual users are
                // included in the posted list.
                List<int> l_mus = l_DescendantUsers.Select(s => s.MultiUserId).ToList();

                try
                {
                    (bool, List<GetMultiUserPassDatesResult>) response = await DataManager.api.CallApiAsync<List<GetMultiUserPassDatesResult>>($"v1/stats/DescendantsCertsByProduct?ProductId={list_Item.Id}&BrandingId={DataManager.Options.BrandingId}", RequestMethod.Post, l_mus);
                    if (response.Item1)
                    {
                        var l_results = response.Item2;

                        List<GetMultiUserPassDatesResult> l_processMUR = new List<GetMultiUserPassDatesResult>();
                        l_processMUR = l_results;

                        // An empty result changes nothing, so the courses list stays on screen
                        // with its earlier rows.
                        if (l_processMUR.Count > 0)
                        {
                            l_ItemsToDraw.Clear();

                            foreach (GetMultiUserPassDatesResult pd in l_processMUR)
                            {
                                // Same fallback as in LoopThroughCertsAndDraw: a MultiUserId of 0
                                // takes the id last passed to LoadCerts.
                                if (pd.MultiUserId == 0)
                                    pd.MultiUserId = i_CurrentMultiUserId;

                                string s_description = "";
                                ImageSource i_Icon = "";
                                int i_Margin = 0;

                                // Lookup order is ProductId, then CustomCourseId, then
                                // EventCourseId. Custom courses use ImageUrl for the icon and
                                // products use IconUrl.
                                if (pd.ProductId != 0)
                                {
                                    var prod = TempProductsUsed.FirstOrDefault(f => f.ProductId == pd.ProductId);

                                    if (prod != null)
                                    {
                                        s_description = prod.Title;
                                        i_Icon = Bravatec.Xamarin.Forms.HelperMethods.GetUrl(prod.IconUrl);
                                    }
                                }
                                else if (pd.CustomCourseId != 0)
                                {
                                    var prod = TempProductsUsed.FirstOrDefault(f => f.CustomCourseId == pd.CustomCourseId);

                                    if (prod != null)
                                    {
                                        s_description = prod.Title;
                                        i_Icon = Bravatec.Xamarin.Forms.HelperMethods.GetUrl(prod.ImageUrl);
                                    }
                                }
                                else
                                {
                                    var prod = l_EventsMulti.FirstOrDefault(f => f.EventCourseId == pd.EventCourseId);

                                    if (prod != null)
                                    {
                                        s_description = prod.CourseName;
                                        i_Icon = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.icon_event.png");
                                        i_Margin = 10;
                                    }
                                }

                                // The row's name comes from the first l_DescendantUsers entry with
                                // the same MultiUserId.
                                var user = l_DescendantUsers.Where(w => w.MultiUserId == pd.MultiUserId).FirstOrDefault();

                                var ms = new CertsListViewItem
                                {
                                    TextColour = DataManager.Options.DarkText,
                                    BackgroundColour = Color.White,
                                    CourseNameText = user.FullName,
                                    DateText = !TempCert ? pd.PassDate.ToString("MMM dd\nyyyy") : DateTime.Now.ToString("MMM dd\nyyyy"),
                                    SingleId = 0,
                                    MultiUserId = pd.MultiUserId,
                                    ProductId = pd.ProductId,
                                    CustomCourseId = pd.CustomCourseId,
                                    PassDate = pd.PassDate,
                                    FakedPass = pd.FakedPass,
                                    CertId = pd.CertId,
                                    EventCourseId = pd.EventCourseId,
                                    DividerColour = DataManager.Options.PageBackground,
                                    iconUrl = i_Icon,
                                    objectPage = this,
                                    IconMargin = i_Margin,
                                    CourseNameFontSize = this.DataManager.Options.PrimaryTextSize,
                                    DateTextSize = this.DataManager.Options.SmallTextSize,
                                    DateTextColour = this.DataManager.Options.CaptionTextColor,
                                    DateFontFamily = this.DataManager.Options.TextFamily,
                                    CourseNameFontFamily = this.DataManager.Options.TextFamily
                                };

                                // The signed-in user's own certificate is left out of this
                                // descendant view.
                                if (user.MultiUserId != DataManager.MultiUser.MultiUserId)
                                    l_ItemsToDraw.Add(ms);
                            }

                            Device.BeginInvokeOnMainThread(() =>
                            {
                                lv_List.ItemsSource = null;
                                lv_List.BackgroundColor = DataManager.Options.PageBackground;
                                lv_List.ItemsSource = l_ItemsToDraw;
                                lbl_NoRecordsMsg.Text = "You do not have any certificates available to save or print";
                                // With no rows, both the no-records message and the spinner are
                                // shown.
                                lbl_NoRecordsMsg.IsVisible = (l_ItemsToDraw.Count == 0);
                                ai_Loading.IsRunning = (l_ItemsToDraw.Count == 0);
                                ai_Loading.IsVisible = (l_ItemsToDraw.Count == 0);
                                e_Search.IsEnabled = true;

                                if (TempCert)
                                {
                                    DisplayAlert("Example Certs", "When completing an e-learning course, you will be given a Certificate like one of these examples. You can share and/or download these certs for your greater needs. If you don't have a login and wish to gain access to the app, please contact support at " + DataManager.Options.LandingPageSupportNumber, "OK");
                                }

                                // Switches from the courses list to lv_List only when rows exist;
                                // otherwise the courses list stays visible under the message.
                                if (l_ItemsToDraw.Count != 0)
                                {
                                    lv_List.IsVisible = true;
                                    lv_Courses.IsVisible = false;
                                }
                            });
                        }
                    }
                }
                catch (Exception exce)
                {
                    exce.ToString();
                }
            }
            catch(Exception f)
            {
                f.ToString();
            }
        }

        /// <summary>
        /// Acts only when the Content grid's first child is a StatsNavButtons, passing the device
        /// width on to its delayed scroll.
        /// </summary>
        internal void ScrollNavButtonIntoView(double deviceWidth)
        {
            if (((Grid)Content).Children[0] is StatsNavButtons)
                ( (StatsNavButtons)((Grid)Content).Children[0] ).DelayedScrollIntoView(deviceWidth);
        }

        /// <summary>
        /// Passes UseMuid in the slot for whichever user is signed in and 0 in the other. For
        /// example, a multi-user gives LoadCerts(0, UseMuid). LoadCerts checks SingleId first.
        /// </summary>
        internal void LoadLoggedInUserCerts()
        {
            int iSMuid = DataManager.SingleUser != null ? UseMuid : 0;
            int iMMuid = DataManager.MultiUser != null ? UseMuid : 0;

            LoadCerts(iSMuid, iMMuid);
        }

        /// <summary>
        /// Normal mode replaces the cache with only the active products. Example mode leaves the
        /// cache and copies it as it is, without using the fetched list.
        /// </summary>
        private void GetProductsUsedCompleted(List<ProductsUsed> result)
        {
            try
            {
                if (!TempCert)
                {
                    DataManager.l_ProductsUsed = result;
                    DataManager.l_ProductsUsed = DataManager.l_ProductsUsed.Where(w => w.Active).ToList();
                }
                TempProductsUsed = DataManager.l_ProductsUsed.ToList();
                // Certificate loading touches views, so it is posted to the main thread after the
                // product list is in place.
                Device.BeginInvokeOnMainThread(() =>
                {
                    LoadLoggedInUserCerts(); // waits on api call back to complete before loading certs
                });
            }
            catch (Exception exce)
            {
                DataManager.GenericFaultHandling(exce);
            }
        }

        /// <summary>
        /// Entry point for loading a user's certificates. A positive SingleId takes the single-user
        /// path, otherwise a positive MultiUserId takes the multi-user path, and with neither the
        /// spinner keeps running.
        /// </summary>
        internal async void LoadCerts(int SingleId, int MultiUserId)
        {
            i_CurrentMultiUserId = MultiUserId;
            lv_List.ItemsSource = null;

            // Remove-then-add makes the spinner the last child in the grid so it draws above the
            // lists in row 3.
            g_Main.Children.Remove(ai_Loading);
            g_Main.Children.Add(ai_Loading, 0, 3);
            ai_Loading.IsVisible = true;
            ai_Loading.IsRunning = true;
            lbl_NoRecordsMsg.IsVisible = false;

            if (SingleId > 0)
            {
                try
                {
                    (bool, List<GetSingleUserPassDatesResult>) response = await DataManager.api.CallApiAsync<List<GetSingleUserPassDatesResult>>("v1/stats/SingleUserPassDates");
                    if (response.Item1)
                    {
                        // The single-user endpoint takes no id in the query; the rows are built by
                        // GetSingleUserPassDatesCompleted.
                        GetSingleUserPassDatesCompleted(response.Item2);
                    }
                    else
                    {
                        // Report an error
                        DataManager.APIFaultMessage("Stats/SingleUserPassDates");
                        ai_Loading.IsRunning = false;
                        ai_Loading.IsVisible = false;
                    }
                }
                catch
                {
                }
            }
            else if (MultiUserId > 0)
            {
                try
                {
                    ai_Loading.IsVisible = true;
                    ai_Loading.IsRunning = true;
                    // Not awaited: GetCerts posts its own drawing, or its spinner reset on
                    // failure, to the main thread.
                    GetCerts(MultiUserId);
                }
                catch(Exception)
                {
                    // Report an error
                    DataManager.APIFaultMessage("Stats/MultiUserCertificates");
                }
            }
        }

        /// <summary>
        /// Fetches the multi-user's certificates with the branding id and draws them as the user's
        /// own (mycerts true). On failure it reports a fault and stops the spinner.
        /// </summary>
        private async void GetCerts(int MultiUserId)
        {
            try
            {
                (bool, List<GetMultiUserPassDatesResult>) response = await DataManager.api.CallApiAsync<List<GetMultiUserPassDatesResult>>($"v1/stats/MultiUserCertificates?MultiUserId={MultiUserId}&BrandingId={this.DataManager.Options.BrandingId}");
                if (response.Item1)
                {
                    var l_results = response.Item2;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        LoopThroughCertsAndDraw(l_results, true);
                    });
                }
                else
                {
                    // Report an error
                    DataManager.APIFaultMessage("Stats/MultiUserCertificates");
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ai_Loading.IsRunning = false;
                        ai_Loading.IsVisible = false;
                    });
                }
            }
            catch(Exception ec)
            {
                ec.ToString();
            }
        }

        /// <summary>
        /// Builds l_AllDescCourses from all descendants' certificates and binds it, sorted, to the
        /// courses list. The closing main-thread step runs even when the response flag is false,
        /// showing whatever list already exists.
        /// </summary>
        private async void GetDescProds()
        {
            try
            {
                CalledCourses = true;
                (bool, List<GetMultiUserPassDatesResult>) response = await DataManager.api.CallApiAsync<List<GetMultiUserPassDatesResult>>($"v1/stats/Descendants?BrandingId={DataManager.Options.BrandingId}");
                if (response.Item1)
                {
                    var l_results = response.Item2;

                    // Keeps one record per CertId, so the same certificate returned twice counts
                    // once.
                    var l_TempList = l_results.GroupBy(g => g.CertId).Select(s => s.First()).ToList();

                    foreach (var mur in l_TempList)
                    {
                        // A product matches when either its ProductId or its CustomCourseId equals
                        // the record's ProductId. Records with no matching product produce no
                        // course.
                        var prod = TempProductsUsed.Where(w => w.ProductId == mur.ProductId || w.CustomCourseId == mur.ProductId).FirstOrDefault();
                        if (prod != null)
                        {
                            var c = new CoursesListViewItem
                            {
                                TitleText = prod.Title,
                                TextColor = DataManager.Options.DarkText,
                                TextSize = DataManager.Options.PrimaryTextSize,
                                TextFont = DataManager.Options.TextFamily,
                                IconUrl = prod.IconUrl,
                                BackgroundColour = Color.White,
                                DividerColour = DataManager.Options.PageBackground,
                                Id = mur.ProductId
                            };

                            // Courses come only from other users' certificates. The Contains check
                            // stops the same item being added twice.
                            if (mur.MultiUserId != DataManager.MultiUser.MultiUserId)
                            {
                                if (!l_AllDescCourses.Contains(c))
                                {
                                    l_AllDescCourses.Add(c);
                                }
                            }
                        }
                    }
                }

                Device.BeginInvokeOnMainThread(() =>
                {
                    ai_Loading.IsVisible = false;
                    ai_Loading.IsRunning = false;
                    lv_Courses.ItemsSource = null;
                    lv_Courses.ItemsSource = l_AllDescCourses.OrderBy(o => o.TitleText);
                    // Remove-then-add keeps a single ItemTapped subscription however many times
                    // this runs.
                    lv_Courses.ItemTapped -= Lv_Courses_ItemTapped;
                    lv_Courses.ItemTapped += Lv_Courses_ItemTapped;
                });
            }
            catch (Exception ec)
            {
                ec.ToString();
            }
        }

        /// <summary>
        /// Builds one row per product that has a pass date, in product-title order, taking the
        /// first pass date whose ProductId matches. Pass dates for products missing from
        /// TempProductsUsed produce no row.
        /// </summary>
        private void GetSingleUserPassDatesCompleted(List<GetSingleUserPassDatesResult> result)
        {
            try
            {
                List<GetSingleUserPassDatesResult> l_results = result;

                foreach (ProductsUsed p in TempProductsUsed.OrderBy(o => o.Title))
                {
                    var pd = l_results.FirstOrDefault(f => f.ProductId == p.ProductId);
                    if (pd != null)
                    {
                        CertsListViewItem ms = new CertsListViewItem { TextColour = DataManager.Options.DarkText, BackgroundColour = Color.White };

                        // A blank product title falls back to "Certificate".
                        ms.CourseNameText = string.IsNullOrWhiteSpace(p.Title) ? "Certificate" : p.Title;
                        // The date format puts the abbreviated month and two-digit day on one line
                        // and the year on the next. Example mode shows today instead.
                        ms.DateText = !TempCert ? pd.PassDate.ToString("MMM dd\nyyyy") : DateTime.Now.ToString("MMM dd\nyyyy");
                        ms.SingleId = pd.SingleId;
                        ms.MultiUserId = 0;
                        ms.ProductId = pd.ProductId;
                        ms.CustomCourseId = 0;
                        ms.PassDate = pd.PassDate;
                        ms.FakedPass = 0;

                        // Custom-course products use ImageUrl for the icon; other products use
                        // IconUrl.
                        ms.iconUrl = p.CustomCourseId > 0 ? Bravatec.Xamarin.Forms.HelperMethods.GetUrl(p.ImageUrl) : Bravatec.Xamarin.Forms.HelperMethods.GetUrl(p.IconUrl);
                        ms.objectPage = this;
                        ms.DividerColour = DataManager.Options.PageBackground;
                        ms.CourseNameFontSize = this.DataManager.Options.PrimaryTextSize;
                        ms.DateTextSize = this.DataManager.Options.SmallTextSize;
                        ms.DateTextColour = this.DataManager.Options.CaptionTextColor;
                        ms.DateFontFamily = this.DataManager.Options.TextFamily;
                        ms.CourseNameFontFamily = this.DataManager.Options.TextFamily;
                        // Single-user rows go to l_ItemsToDraw only, not l_AllMyCerts, so the
                        // search box filters l_ItemsToDraw for single users.
                        l_ItemsToDraw.Add(ms);
                    }
                }
                // The list, message and search box are updated on the main thread, and an empty
                // result shows the no-records message.
                Device.BeginInvokeOnMainThread(() =>
                {
                    lv_List.ItemsSource = null;
                    lv_List.ItemsSource = l_ItemsToDraw;
                    lbl_NoRecordsMsg.IsVisible = (l_ItemsToDraw.Count == 0);
                    ai_Loading.IsRunning = false;
                    ai_Loading.IsVisible = false;
                    e_Search.IsEnabled = true;
                });
            }
            catch (Exception exce)
            {
                DataManager.GenericFaultHandling(exce);
            }
        }

        /// <summary>
        /// Turns API certificate records into list rows. mycerts true appends to l_AllMyCerts;
        /// false clears and fills l_ItemsToDraw. The UI update is posted to the main thread, so
        /// callers may run it from either thread.
        /// </summary>
        private void LoopThroughCertsAndDraw(List<GetMultiUserPassDatesResult> l, bool mycerts)
        {
            l_ItemsToDraw.Clear();

            foreach (GetMultiUserPassDatesResult pd in l)
            {

                // A MultiUserId of 0 takes i_CurrentMultiUserId, the id last passed to LoadCerts.
                if (pd.MultiUserId == 0)
                    pd.MultiUserId = i_CurrentMultiUserId;

                string s_description = "";
                ImageSource i_Icon = "";
                int i_Margin = 0;

                // Title and icon come from the product, else the custom course, else the event
                // list. Event rows get the embedded event icon and a 10-unit icon margin.
                if (pd.ProductId != 0)
                {
                    var prod = TempProductsUsed.FirstOrDefault(f => f.ProductId == pd.ProductId);

                    if (prod != null)
                    {
                        s_description = prod.Title;
                        i_Icon = Bravatec.Xamarin.Forms.HelperMethods.GetUrl(prod.IconUrl);
                    }
                }
                else if (pd.CustomCourseId != 0)
                {
                    var prod = TempProductsUsed.FirstOrDefault(f => f.CustomCourseId == pd.CustomCourseId);

                    if (prod != null)
                    {
                        s_description = prod.Title;
                        i_Icon = Bravatec.Xamarin.Forms.HelperMethods.GetUrl(prod.ImageUrl);
                    }
                }
                else
                {
                    var prod = l_EventsMulti.FirstOrDefault(f => f.EventCourseId == pd.EventCourseId);

                    if (prod != null)
                    {
                        s_description = prod.CourseName;
                        i_Icon = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.icon_event.png");
                        i_Margin = 10;
                    }
                }

                var ms = new CertsListViewItem
                {
                    TextColour = DataManager.Options.DarkText,
                    BackgroundColour = Color.White,
                    CourseNameText = string.IsNullOrWhiteSpace(s_description) ? "Certificate" : s_description,
                    DateText = !TempCert ? pd.PassDate.ToString("MMM dd\nyyyy") : DateTime.Now.ToString("MMM dd\nyyyy"),
                    SingleId = 0,
                    MultiUserId = pd.MultiUserId,
                    ProductId = pd.ProductId,
                    CustomCourseId = pd.CustomCourseId,
                    PassDate = pd.PassDate,
                    FakedPass = pd.FakedPass,
                    CertId = pd.CertId,
                    EventCourseId = pd.EventCourseId,
                    DividerColour = DataManager.Options.PageBackground,
                    iconUrl = i_Icon,
                    objectPage = this,
                    IconMargin = i_Margin,
                    CourseNameFontSize = this.DataManager.Options.PrimaryTextSize,
                    DateTextSize = this.DataManager.Options.SmallTextSize,
                    DateTextColour = this.DataManager.Options.CaptionTextColor,
                    DateFontFamily = this.DataManager.Options.TextFamily,
                    CourseNameFontFamily = this.DataManager.Options.TextFamily
                };
                if (mycerts)
                    l_AllMyCerts.Add(ms);
                else
                    l_ItemsToDraw.Add(ms);
            }
            Device.BeginInvokeOnMainThread(() =>
            {
                lv_List.ItemsSource = null;
                lv_List.ItemsSource = mycerts ? l_AllMyCerts : l_ItemsToDraw;
                lv_List.IsVisible = true;
                // The no-records message reflects whichever list was just bound.
                lbl_NoRecordsMsg.IsVisible = mycerts ? (l_AllMyCerts.Count == 0) : (l_ItemsToDraw.Count == 0);
                ai_Loading.IsRunning = false;
                ai_Loading.IsVisible = false;
                e_Search.IsEnabled = true;

                // Example mode shows this alert after each draw.
                if (TempCert)
                {
                    DisplayAlert("Example Certs", "When completing an e-learning course, you will be given a Certificate like one of these examples. You can share and/or download these certs for your greater needs. If you don't have a login and wish to gain access to the app, please contact support at " + DataManager.Options.LandingPageSupportNumber, "OK");
                }
            });
        }

        /// <summary>
        /// Starts a download only when no tap has started one within the last second. For example,
        /// taps at 0 s and 0.5 s give one download, because the timer from each tap clears the flag
        /// once.
        /// </summary>
        private void ItemClicked(object sender, ItemTappedEventArgs e)
        {
            CertsListViewItem c = e.Item as CertsListViewItem;
            ((ListView)sender).SelectedItem = null;

            if (!DownloadItemClicked)
            {
                DownloadItemClicked = true;
                DownloadCertificate(c, false);
            }
            Device.StartTimer(TimeSpan.FromSeconds(1.0), () =>
            {
                DownloadItemClicked = false;
                // Returning false makes the timer run once.
                return false;
            });
        }

        /// <summary>
        /// Applies two gates before downloading: multi-users with ManagerOnlyCerts and no
        /// descendants are refused, and rows with FakedPass 1 get an alert. Otherwise it posts the
        /// row's certificate keys and passes the returned session id to ManipulateSSO.
        /// </summary>
        internal async void DownloadCertificate(CertsListViewItem c, bool ShowShareIntent)
        {
            if (DataManager.MultiUser != null && DataManager.MultiUser.ManagerOnlyCerts && (!DataManager.MultiUser.HasDescendants.HasValue || !DataManager.MultiUser.HasDescendants.Value))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("Restriction", "Only Managers are allowed to save your certificate", "OK");
                });
            }
            else
            {
                if (c.FakedPass == 1)
                {
                    await DisplayAlert("Certificate Unavailable", "This course was not completed on this platform.", "OK");
                }
                else
                {
                    // The overlay stays up until ManipulateSSO or a failure branch hides it on the
                    // main thread.
                    ShowOverlay();
                    try
                    {
                        // Only the identifying fields of the row are sent; display fields stay
                        // behind.
                        var clv = new CertsListView
                        {
                            SingleId = c.SingleId,
                            MultiUserId = c.MultiUserId,
                            ProductId = c.ProductId,
                            CustomCourseId = c.CustomCourseId,
                            FakedPass = c.FakedPass,
                            PassDate = c.PassDate,
                            CertId = c.CertId,
                            EventCourseId = c.EventCourseId
                        };

                        (bool, string) response = await DataManager.api.CallApiAsync<string>("/v1/stats/DownloadCertificate", RequestMethod.Post, clv);
                        if (response.Item1)
                        {
                            string s_SsoGuid = response.Item2;
                            ManipulateSSO(s_SsoGuid, ShowShareIntent);
                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                HideOverlay();
                                DisplayAlert("Certificate Unavailable", "Certificate not available online for this course.", "OK");
                            });
                        }
                    }
                    catch (Exception)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            HideOverlay();
                            DisplayAlert("Certificate Unavailable", "Certificate not available online for this course.", "OK");
                        });
                    }
                }
            }
        }

        /// <summary>
        /// With ShowShareIntent, opens the platform share sheet for the certificate URL with the
        /// session id escaped as a query value (null becomes empty). Otherwise it pushes
        /// ViewCertificate with the raw id and the example flag.
        /// </summary>
        private void ManipulateSSO(string s_SsoGuid, bool ShowShareIntent)
        {
            if (ShowShareIntent)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    DependencyService.Get<IShareable>().OpenShareIntent($"https://www.certificates.example/xconsole/Certificate.ashx?SessionId={Uri.EscapeDataString(s_SsoGuid ?? string.Empty)}&Share=true");
                    HideOverlay();
                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    HideOverlay();
                    Navigation.PushAsync(new ViewCertificate(DataManager, s_SsoGuid, TempCert));
                });
            }
        }

        /// <summary>
        /// Shows the overlay and sets its text only when it is not already visible, so overlapping
        /// calls do not show it twice.
        /// </summary>
        internal void ShowOverlay()
        {
            if (OverlayController != null && OverlayController.IsOverlayVisible() == false)
            {
                OverlayController.ShowOverlay();
                OverlayController.ChangeOverlayText("Downloading...");
            }
        }

        /// <summary>
        /// Hides the overlay whenever a controller exists, whether or not it is currently visible.
        /// </summary>
        internal void HideOverlay()
        {
            if (OverlayController != null)
            {
                OverlayController.HideOverlay();
            }
        }
    }
}
