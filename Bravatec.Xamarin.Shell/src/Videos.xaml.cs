/*
 * A page with two tabs, one for videos and one for playlists, whose data comes from the shared
 * DataManager. The constructor builds the layout. If DataManager already holds both video items
 * and playlists, the page draws at once. Otherwise a one-shot timer starts a background chain:
 * videos, then resource categories, then playlists, each completion calling the next, with the
 * last one drawing on the main thread. DrawVideosList filters, searches and sorts the videos, and
 * AddHowToVids pages them into a two-column grid of tiles. Tapping a tile stores the resource in
 * r_ClickedResource, fetches a storage URL, and then either plays the video or runs the
 * permission, overwrite and DownloadManager steps, whose events drive the overlay text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using Xamarin.Forms;
using System.Threading.Tasks;
using static Bravatec.Xamarin.Shell.HelperMethods;
using PCLStorage;
using Plugin.DownloadManager;
using System.ComponentModel;
using Plugin.DownloadManager.Abstractions;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;
using Playlist = Bravatec.Core.Models.Api.Media.Playlist;
using ResourceCategories = Bravatec.Core.Models.Sql.Tables.ResourceCategories;
using Resources = Bravatec.Core.Models.Sql.Tables.Resources;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// Keeps its controls in fields so that tab switches, redraws and download callbacks can reach
    /// them after construction.
    /// </summary>
    public class Videos : MenuContainerPage
    {
        /// <summary>
        /// Holds the shared lists (l_VideoItems, l_ResourceCategories, l_Playlists). Because they
        /// live here and not on the page, a later page built with the same DataManager finds them
        /// filled and skips the API calls.
        /// </summary>
        private DataManager DataManager;
        Grid g_VideosBtn, g_PlaylistsBtn, g_Vids;
        Entry e_SearchVids;
        ScrollView sv_Videos;
        Label lbl_NoItems, lbl_Videos, lbl_Playlists;
        StackLayout sl_Videos;
        /// <summary>
        /// Zero-based page of the video grid. DrawVideosList resets it to 0, and the Back and Next
        /// buttons step it down and up before rebuilding the grid.
        /// </summary>
        Int32 i_CurrentPageIndex = 0;
        /// <summary>
        /// The tile most recently chosen to play or download. filePath, the existence check,
        /// DownloadRequested and GetAzureStorageUrlVideoCompleted all read it, so it must be set
        /// before any of them runs.
        /// </summary>
        Resources r_ClickedResource;
        /// <summary>
        /// Besides showing progress, this spinner acts as a busy flag: tile taps are ignored while
        /// it is running.
        /// </summary>
        ActivityIndicator ai_Loading;
        ListView lv_Playlists;
        Color c_AlternatingRowColour;
        /// <summary>
        /// Created anew for each download. It is kept in a field only so the back button can detach
        /// the handler.
        /// </summary>
        DownloadManager downloadManager;

        IDevice _iDevice;

        /// <summary>
        /// Detaches the progress handler when the device back button leaves the page, so download
        /// events stop reaching this page's overlay and spinner.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (downloadManager != null)
            {
                downloadManager.DownloadPropertyChangedEvent -= HandleDownloadCallback;
            }
            return base.OnBackButtonPressed();
        }
        ILoadingOverlayControl _overlayController;

        /// <summary>
        /// Resolved lazily through DependencyService and cached once found; the tile handlers check
        /// it for null before use.
        /// </summary>
        public ILoadingOverlayControl OverlayController
        {
            get
            {
                return _overlayController ?? (_overlayController = DependencyService.Get<ILoadingOverlayControl>());
            }
        }

        Options _options;

        /// <summary>
        /// Returns the override when the constructor was given one, and DataManager.Options
        /// otherwise. Passing null as optionsOverride therefore means the shared options are used.
        /// </summary>
        private Options Options
        {
            get
            {
                return _options ?? DataManager.Options;
            }
            set
            {
                _options = value;
            }
        }

        /// <summary>
        /// Platform device services, resolved and cached the same lazy way as the overlay
        /// controller.
        /// </summary>
        public IDevice IDevice
        {
            get
            {
                return _iDevice ?? (_iDevice = DependencyService.Get<IDevice>());
            }
        }

        /// <summary>
        /// Re-resolves the platform gallery folder on every access, waiting synchronously on the
        /// async PCLStorage lookup.
        /// </summary>
        IFolder fileDownloadFolder
        {
            get
            {
                return FileSystem.Current.GetFolderFromPathAsync(IDevice.GetLocalGalleryPath()).Result;
            }
        }

        /// <summary>
        /// Target path for a download: the gallery folder plus the clicked file name with spaces
        /// removed, for example "My clip.mp4" becomes "Myclip.mp4". The existence check and
        /// DownloadRequested strip spaces the same way, so all three refer to the same file.
        /// </summary>
        string filePath
        {
            get
            {
                return System.IO.Path.Combine(fileDownloadFolder.Path, r_ClickedResource.FileName.Replace(" ", string.Empty));
            }
        }

        /// <summary>
        /// The filtered, searched list sorted by Description; AddHowToVids pages through it.
        /// </summary>
        List<Resources> l_CurrentHowToVids = new List<Resources>();

        /// <summary>
        /// intialTab selects the tab shown first. optionsOverride restyles the page, but the
        /// background image, font sizes and font families below are still read from
        /// dataManager.Options.
        /// </summary>
        public Videos(DataManager dataManager, VideoTab intialTab = VideoTab.Videos, Options optionsOverride = null) : base(false)
        {
            DataManager = dataManager;
            // Assigned before any Options read, so the getter already knows whether to fall back
            // to DataManager.Options.
            Options = optionsOverride;

            if (dataManager.Options.BackgroundImage != null)
            {
                BackgroundImageSource = dataManager.Options.BackgroundImage;
            }
            BackgroundColor = Options.PageBackground;

            Padding = 0;

            // Uses the "Videos" entry of PageTitles when the dictionary has one, and the plain
            // text "Videos" otherwise.
            Title = (Options.PageTitles != null && Options.PageTitles.Keys.Contains("Videos")) ? Options.PageTitles["Videos"] : "Videos";

            NavigationPage.SetHasBackButton(this, Options.ShowNavbarButtons);
            NavigationPage.SetHasNavigationBar(this, Options.ShowNavBarMenu);

            Grid MainGrid = new Grid()
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                Padding = 0,
                BackgroundColor = Options.VideosPageBackground,
            };
            // Added with column span 0 to 2 and row span 0 to 2, so the image sits behind both the
            // tab bar and the content row.
            if (this.Options.MenuBackgroundImage != null)
            {
                MainGrid.Children.Add(new Image()
                {
                    Source = this.Options.MenuBackgroundImage,
                    Aspect = Aspect.AspectFill
                }, 0, 2, 0, 2);
            }

            // Two equal columns hold the two tab buttons. Row 0 is the 50-high tab bar and row 1
            // takes the remaining height for content.
            MainGrid.ColumnDefinitions.Add(new ColumnDefinition());
            MainGrid.ColumnDefinitions.Add(new ColumnDefinition());

            MainGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(50) });
            MainGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });

            // The Videos tab starts out styled as selected with PrimaryAppColour text. SwitchTab
            // skips any tab whose label already has that colour, so building the page with the
            // Videos tab keeps this styling unchanged.
            g_VideosBtn = new Grid() { BackgroundColor = Options.VideosSelectedTabBackground };
            lbl_Videos = new Label() { Text = "Videos", TextColor = Options.PrimaryAppColour, FontSize = dataManager.Options.LargeTextSize, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, FontFamily = dataManager.Options.TextFamilyBold, AutomationId = "vid_VidsTab" };
            g_VideosBtn.Children.Add(lbl_Videos);
            g_VideosBtn.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() => { SwitchTab(VideoTab.Videos); }) });

            MainGrid.Children.Add(g_VideosBtn, 0, 0);

            g_PlaylistsBtn = new Grid() { BackgroundColor = Options.VideosTabBackground };
            lbl_Playlists = new Label() { Text = "Playlists", TextColor = Options.VideosTabText, FontSize = dataManager.Options.LargeTextSize, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, FontFamily = dataManager.Options.TextFamilyBold, AutomationId = "vid_PlaylistsTab"  };
            g_PlaylistsBtn.Children.Add(lbl_Playlists);
            g_PlaylistsBtn.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() => { SwitchTab(VideoTab.Playlists); }) });

            MainGrid.Children.Add(g_PlaylistsBtn, 1, 0);

            // Shares row 1 and both columns with the video scroll view; SwitchTab toggles which of
            // the two is visible.
            lv_Playlists = new ListView()
            {
                IsVisible = false,
                RowHeight = 50,
                BackgroundColor = this.Options.VideosPageBackground,
                SeparatorVisibility = SeparatorVisibility.None,
                AutomationId = "vid_PlaylistsList"
            };
            AutomationProperties.SetIsInAccessibleTree(lv_Playlists, false);

            // Each row is a ListViewRowWithIconNoDesc bound to a PlaylistListViewItem built in
            // DrawPlaylists.
            lv_Playlists.ItemTemplate = new DataTemplate(typeof(ListViewRowWithIconNoDesc));
            lv_Playlists.ItemTapped += PlaylistItemClicked;

            Grid.SetColumnSpan(lv_Playlists, 2);

            Grid.SetRow(lv_Playlists, 1);

            MainGrid.Children.Add(lv_Playlists);

            // Its content is filled only when DrawVideosList first builds the search bar and grid.
            sv_Videos = new ScrollView()
            {
                BackgroundColor = this.Options.VideosPageBackground
            };

            Grid.SetColumnSpan(sv_Videos, 2);
            Grid.SetRow(sv_Videos, 1);

            MainGrid.Children.Add(sv_Videos);

            // Starts visible and running over the content row. It is hidden by DrawVideosList, or
            // by the fetch callback when nothing could be drawn.
            ai_Loading = new ActivityIndicator() { Color = dataManager.Options.ActivityIndicatorColor, IsVisible = true, IsRunning = true, WidthRequest = 30, HeightRequest = 30, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };

            MainGrid.Children.Add(ai_Loading, 0, 2, 1, 2);

            // Overlays the content row; SwitchTab and SetNoMessagesLabelVisibility decide when it
            // shows.
            lbl_NoItems = new Label()
            {
                IsVisible = false,
                Text = "No items", 
                FontSize = dataManager.Options.SecondaryTextSize,
                TextColor = this.Options.DarkText,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center, 
                FontFamily = dataManager.Options.TextFamily
            };

            MainGrid.Children.Add(lbl_NoItems, 0, 2, 1, 2);

            // Shown only when the VideoAdminUploader option is on and the user's Admin value is 1;
            // it adds a third auto-height row for the button.
            if (Options.VideoAdminUploader && dataManager.MultiUser.Admin == 1)
            {
                MainGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });

                BackgroundButton btnUploadVideo = new BackgroundButton()
                {
                    Text = "Upload Video",
                    BackgroundColor = Options.ButtonBackground,
                    TextColor = Options.ButtonText,
                    FontSize = 20,
                    FontAttributes = FontAttributes.Bold,
                    CornerRadius = 0
                };
                btnUploadVideo.Clicked += (sender, e) =>
                {
                    // Records activity 34 and then opens the upload page.
                    DataManager.RecordActivity(34, "Videos - Upload Video Button");

                    Navigation.PushAsync(new HowToVideoUpload(DataManager));
                };
                Grid.SetColumnSpan(btnUploadVideo, 2);
                Grid.SetRow(btnUploadVideo, 2);

                MainGrid.Children.Add(btnUploadVideo);
            }

            // Cached data path: the page draws synchronously. With zero playlists both tab buttons
            // are hidden, but row 0 keeps its 50 height.
            if (DataManager.l_VideoItems != null && DataManager.l_Playlists != null)
            {
                if (DataManager.l_Playlists.Count == 0)
                {
                    g_VideosBtn.IsVisible = false;
                    g_PlaylistsBtn.IsVisible = false;
                }
                DrawPlaylists();
                DrawVideosList();
            }
            else
            {
                try
                {
                    // The timer callback returns false, so it fires once, 250 ms after
                    // construction. The API calls run on a background task; categories and
                    // playlists are then loaded in turn before anything is drawn.
                    Device.StartTimer(TimeSpan.FromMilliseconds(250), () =>
                    {
                        Task.Run(async () =>
                        {
                            // The result is a tuple whose Item1 is a success flag and Item2 the
                            // data. GetVideosCompleted runs on this background thread and itself
                            // blocks on the categories and playlists calls.
                            var result = await DataManager.api.CallApiAsync<List<Resources>>("/v1/bookshelf/Videos", RequestMethod.GET);

                            if (result.Item1)
                            {
                                GetVideosCompleted(result.Item2);
                            }

                            // If any call in the chain failed, nothing was drawn and sl_Videos is
                            // still null. The spinner is then stopped here so it does not keep
                            // turning.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                if (sl_Videos == null)
                                {
                                    ai_Loading.IsRunning = false;
                                    ai_Loading.IsVisible = false;
                                }
                            });
                        });

                        return false;
                    });
                }
                catch
                {

                }
            }

            // Content is assigned first, then SwitchTab applies the requested tab styling.
            Content = MainGrid;
            SwitchTab(intialTab);
        }

        /// <summary>
        /// Restyles both tab buttons, swaps the visible content and records activity 34. Both cases
        /// are guarded by the label colour check, so tapping a tab whose label text already has
        /// PrimaryAppColour does nothing.
        /// </summary>
        private void SwitchTab(VideoTab TabToSwitchTo)
        {
            switch (TabToSwitchTo)
            {
                case VideoTab.Videos:
                    if (lbl_Videos.TextColor != Options.PrimaryAppColour)
                    {
                        DataManager.RecordActivity(34, "Videos - Videos Tab");

                        g_VideosBtn.BackgroundColor = Options.VideosSelectedTabBackground;
                        lbl_Videos.TextColor = Options.VideosPrimary;

                        g_PlaylistsBtn.BackgroundColor = Options.VideosTabBackground;
                        lbl_Playlists.TextColor = Options.VideosTabText;

                        sv_Videos.IsVisible = true;
                        lv_Playlists.IsVisible = false;

                        // Shown only when the list has loaded and contains no non-thumbnail items;
                        // while l_VideoItems is still null, the label stays hidden.
                        lbl_NoItems.IsVisible = (DataManager.l_VideoItems != null && DataManager.l_VideoItems.Count(c => c.ResourceType != "Thumbnail") == 0);
                    }
                    break;
                case VideoTab.Playlists:
                    if (lbl_Playlists.TextColor != Options.PrimaryAppColour)
                    {
                        DataManager.RecordActivity(34, "Videos - Playlists Tab");

                        g_PlaylistsBtn.BackgroundColor = Options.VideosSelectedTabBackground;
                        lbl_Playlists.TextColor = Options.VideosPrimary;

                        g_VideosBtn.BackgroundColor = Options.VideosTabBackground;
                        lbl_Videos.TextColor = Options.VideosTabText;

                        lv_Playlists.IsVisible = true;
                        sv_Videos.IsVisible = false;

                        // Same rule for playlists: hidden while the list is null, shown when it
                        // loaded empty.
                        lbl_NoItems.IsVisible = DataManager.l_Playlists != null && DataManager.l_Playlists.Count == 0;
                    }
                    break;
            }
        }

        /// <summary>
        /// Applies the videos-tab rule for the empty label after a fresh load, whichever tab is
        /// showing. A null list, or one with at least one non-thumbnail item, hides the label.
        /// </summary>
        private void SetNoMessagesLabelVisibility()
        {
            if (DataManager.l_VideoItems != null)
            {
                if (DataManager.l_VideoItems.Count(c => c.ResourceType != "Thumbnail") == 0)
                {
                    lbl_NoItems.IsVisible = true;

                    return;
                }
            }

            lbl_NoItems.IsVisible = false;
        }

        /// <summary>
        /// Blocks the background load thread until the categories call returns. On failure the
        /// chain stops here, so playlists are not loaded and the fetch callback stops the spinner.
        /// </summary>
        private void GetResourceCategories()
        {
            var result = Task.Run(async () => await DataManager.api.CallApiAsync<List<ResourceCategories>>("/v1/bookshelf/MultiUserResourcesCategory", RequestMethod.GET)).Result;

            if (result.Item1)
            {
                GetResourceCategoriesCompleted(result.Item2);
            }
        }

        /// <summary>
        /// Stores the categories, then fetches and hands on the playlists. Any exception in either
        /// step goes to GenericFaultHandling.
        /// </summary>
        private void GetResourceCategoriesCompleted(List<ResourceCategories> result)
        {
            try
            {
                DataManager.l_ResourceCategories = result;

                // Call Api
                var playlistsResult = Task.Run(async () => await DataManager.api.CallApiAsync<List<Playlist>>($"/v1/misc/GenericPermission?TypeId=5", RequestMethod.GET)).Result;

                if (playlistsResult.Item1)
                {
                    GetPlaylistsCompleted(playlistsResult.Item2);
                }
            }
            catch (Exception ex)
            {
                DataManager.GenericFaultHandling(ex);
            }
        }

        /// <summary>
        /// Stores the videos before loading categories, so both are in place by the time the list
        /// is drawn.
        /// </summary>
        private void GetVideosCompleted(List<Resources> result)
        {
            try
            {
                DataManager.l_VideoItems = result;

                GetResourceCategories();
            }
            catch (Exception ex)
            {
                DataManager.GenericFaultHandling(ex);
            }
        }

        /// <summary>
        /// Runs on the background thread; all control updates are posted to the main thread.
        /// </summary>
        private void GetPlaylistsCompleted(List<Playlist> result)
        {
            try
            {
                DataManager.l_Playlists = result;

                Device.BeginInvokeOnMainThread(() => {

                    // With no playlists there is nothing to switch between, so both tab buttons
                    // are hidden.
                    if (DataManager.l_Playlists.Count == 0)
                    {
                        g_VideosBtn.IsVisible = false;
                        g_PlaylistsBtn.IsVisible = false;
                    }
                    DrawPlaylists();
                    DrawVideosList();
                    SetNoMessagesLabelVisibility();
                });
            }
            catch (Exception ex)
            {
                DataManager.GenericFaultHandling(ex);
            }
        }
        /// <summary>
        /// Called on first draw and on every search keystroke. It hides the spinner, builds the
        /// search bar and grid once, filters and sorts the videos, and redraws from page 0.
        /// </summary>
        private void DrawVideosList()
        {
            ai_Loading.IsRunning = false;
            ai_Loading.IsVisible = false;
            
            // The search bar is built only on the first call. Later calls reuse it, so the typed
            // text survives a redraw and the TextChanged handler is attached only once.
            if (sl_Videos == null)
            {
                sl_Videos = new StackLayout()
                {
                    Orientation = StackOrientation.Vertical,
                    Spacing = 5
                };

                Grid g_Search = new Grid() { Padding = new Thickness(10, 10, 10, 10), BackgroundColor = this.Options.VideosSearchBackground };

                e_SearchVids = new Entry()
                {
                    PlaceholderColor = this.Options.VideosSearchPlaceholderTextColour,
                    Placeholder = GetTranslationText("Search", DataManager),
                    BackgroundColor = this.Options.VideosEntryBackground,
                    TextColor = Options.VideosSearchTextColour,
                    VerticalOptions = LayoutOptions.Start,
                    Keyboard = Keyboard.Create(KeyboardFlags.None),
                    AutomationId = "vid_VidSearch"
                };

                e_SearchVids.TextChanged += SearchVids_TextChanged;
                g_Search.Children.Add(e_SearchVids, 0, 0);

                sl_Videos.Children.Add(g_Search);
            }
            // A new search or redraw always starts from the first page.
            i_CurrentPageIndex = 0;

            List<Resources> ResourcesToShow = new List<Resources>();

            // Thumbnail resources are excluded. The file-name order here is overridden by the
            // Description sort further down.
            foreach (var item in DataManager.l_VideoItems.Where(w => w.ResourceType != "Thumbnail").OrderBy(o => o.FileName))
            {
                // A video without a category is always shown. One with a category is hidden when
                // its category id is non-zero and missing from l_ResourceCategories, or when any
                // ancestor in its parent chain is missing. This needs l_ResourceCategories loaded
                // whenever any video has a category id.
                if (item.ResourceCategoryId != null)
                {
                    Int32 i_ResCatId = item.ResourceCategoryId.Value;

                    //Does resource category have parents?
                    Boolean hasParentsBeenDeleted = false;

                    var ResCat = DataManager.l_ResourceCategories.Where(w => w.ResourceCategoryId == i_ResCatId).ToList();

                    if (i_ResCatId != 0 && ResCat.Count == 0)
                    {
                        hasParentsBeenDeleted = true;
                    }

                    // The walk starts from the parent of this video's own category.
                    foreach (var i in ResCat)
                    {
                        Int32 i_Parent = i.ParentCategoryId;

                        // Follows parent ids until 0. Example: category 7 has parent 3, and 3 has
                        // parent 0. Both are found and the video shows. If 3 were missing from the
                        // list, the video would be hidden.
                        while (i_Parent != 0 && !hasParentsBeenDeleted)
                        {
                            var count = DataManager.l_ResourceCategories.Count(c => c.ResourceCategoryId == i_Parent);

                            if (count == 0)
                            {
                                hasParentsBeenDeleted = true;

                                break;
                            }

                            // Finds an entry here, because the count just above was non-zero.
                            i_Parent = DataManager.l_ResourceCategories.FirstOrDefault(f => f.ResourceCategoryId == i_Parent).ParentCategoryId;
                        }
                    }

                    // A category id of 0 with no matching entry leaves the flag false, so such a
                    // video is shown.
                    if (!hasParentsBeenDeleted)
                    {
                        ResourcesToShow.Add(item);
                    }
                }
                else
                {
                    ResourcesToShow.Add(item);
                }
            }

            // The filter is a case-insensitive substring match on Description, done by
            // MatchesSearchText.
            if (!String.IsNullOrWhiteSpace(e_SearchVids.Text))
            {
                l_CurrentHowToVids = ResourcesToShow.Where(MatchesSearchText).OrderBy(o => o.Description).ToList();
            }
            else
            {
                l_CurrentHowToVids = ResourcesToShow.OrderBy(o => o.Description).ToList();
            }

            // The grid is built once: two equal columns, placed under the search bar, with the
            // stack set as the scroll view's content.
            if (g_Vids == null)
            {
                g_Vids = new Grid()
                {
                    RowSpacing = 10,
                    ColumnSpacing = 10,
                    Padding = new Thickness(10, 0, 10, 10)
                };
                g_Vids.ColumnDefinitions.Add(new ColumnDefinition());
                g_Vids.ColumnDefinitions.Add(new ColumnDefinition());

                sl_Videos.Children.Add(g_Vids);

                sv_Videos.Content = sl_Videos;
            }

            AddHowToVids();
        }

        /// <summary>
        /// Clears the grid and rebuilds only the current page. A page holds 30 tiles, or 20 on
        /// Android. Example: 45 videos on Android give pages 0 to 2, and Next shows while 45
        /// exceeds (index + 1) * 20, that is on pages 0 and 1.
        /// </summary>
        private void AddHowToVids()
        {
            Int32 c_column = 0;

            g_Vids.Children.Clear();
            g_Vids.RowDefinitions.Clear();

            int itemsPerPage = 30;

            if (Device.RuntimePlatform == Device.Android) itemsPerPage = 20;

            // The filtered list is empty but videos exist, so the search matched nothing. The grid
            // shows "No videos" and returns without Back or Next. When there are no videos at all,
            // the loop adds nothing and lbl_NoItems carries the message.
            if (l_CurrentHowToVids.Count == 0)
            {
                if (DataManager.l_VideoItems.Count(c => c.ResourceType != "Thumbnail") > 0)
                {
                    g_Vids.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(150) });
                    Label lbl_NoVideos = new Label() { Text = "No videos", TextColor = Options.DarkText, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, FontSize = this.Options.SecondaryTextSize, FontFamily = this.Options.TextFamily };
                    Grid.SetColumnSpan(lbl_NoVideos, 2);
                    g_Vids.Children.Add(lbl_NoVideos);

                    return;
                }
            }

            // A new row is added whenever a tile starts in column 0, and each tile goes into the
            // newest row.
            foreach (var web in l_CurrentHowToVids.OrderBy(o => o.Description).Skip(itemsPerPage * i_CurrentPageIndex).Take(itemsPerPage))
            {
                if (c_column == 0) g_Vids.RowDefinitions.Add(new RowDefinition());

                Grid g_HowToVid = new Grid() { BackgroundColor = Options.LightGrey, HeightRequest = 200, AutomationId = "vid_OpenVid" };

                // The "R" plus ResourceId ClassId lets PopulateHowToVidGrid find the resource
                // again when it is not passed in.
                if(web.ResourceId > 0)
                    g_HowToVid.ClassId = "R"+web.ResourceId.ToString();

                Grid.SetColumn(g_HowToVid, c_column);
                Grid.SetRow(g_HowToVid, g_Vids.RowDefinitions.Count - 1);

                PopulateHowToVidGrid(g_HowToVid, true, web);

                g_HowToVid.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Command(async () =>
                    {
                        // Ignores the tap while another load or download keeps the spinner
                        // running.
                        if (!ai_Loading.IsRunning)
                        {
                            // Without the download option, a tap plays the video straight away.
                            if (!this.DataManager.Options.ShowDownloadButton)
                            {
                                if (OverlayController != null && !OverlayController.IsOverlayVisible())
                                {
                                    OverlayController.ShowOverlay();
                                    OverlayController.ChangeOverlayText("Loading video...");
                                }

                                r_ClickedResource = web;

                                ai_Loading.IsRunning = true;
                                ai_Loading.IsVisible = true;
                                this.DataManager.RecordActivity(34, "Videos - ResourceId:" + web.ResourceId);

                                // Requests the storage URL for the blob named ResourceId_FileName,
                                // for example resource 12 with "clip.mp4" gives
                                // Filename=12_clip.mp4.
                                var url = await DataManager.api.CallApiAsync<Dictionary<string, string>>("/v1/news/AzureUrl?ContainerName=resources&Filename=" + Convert.ToInt32(web.ResourceId) + "_" + web.FileName, RequestMethod.GET);
                                // The first dictionary value is the URL; an empty dictionary
                                // yields an empty string, which is still passed on to playback.
                                var s_Url = url.Item2.Count > 0 ? url.Item2.First().Value : "";

                                GetAzureStorageUrlVideoCompleted(s_Url);
                            }
                            else
                            {
                                // This local array named Options hides the Options property inside
                                // this else block; here it only supplies the sheet's buttons.
                                string[] Options = { "Download", "Watch" };

                                var action = await Application.Current.MainPage.DisplayActionSheet("What would you like to do?", "Cancel", null, Options);

                                // Dismissing the sheet may return null rather than "Cancel"; that
                                // is handled the same as Cancel.
                                if (action == "Cancel" || action == null)
                                {
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        if (OverlayController != null && OverlayController.IsOverlayVisible())
                                        {
                                            OverlayController.HideOverlay();
                                            OverlayController.ChangeOverlayText("Please Wait...");
                                        }
                                    });
                                    return;
                                }

                                r_ClickedResource = web;

                                ai_Loading.IsRunning = true;
                                ai_Loading.IsVisible = true;

                                // Concatenated without spaces, for example "Videos
                                // -WatchResourceId:12".
                                DataManager.RecordActivity(34, "Videos -" + action + "ResourceId:" + web.ResourceId);

                                if (action == "Watch")
                                {
                                    if (OverlayController != null && !OverlayController.IsOverlayVisible())
                                    {
                                        OverlayController.ShowOverlay();
                                        OverlayController.ChangeOverlayText("Loading video...");
                                    }

                                    // Same URL request and empty-string fallback as in the
                                    // direct-play path.
                                    var url = await DataManager.api.CallApiAsync<Dictionary<string, string>>("/v1/news/AzureUrl?ContainerName=resources&Filename=" + Convert.ToInt32(web.ResourceId) + "_" + web.FileName, RequestMethod.GET);
                                    var s_Url = url.Item2.Count > 0 ? url.Item2.First().Value : "";

                                    GetAzureStorageUrlVideoCompleted(s_Url);
                                }

                                if (action == "Download")
                                {

                                    // The plugin's path callback ignores its argument and reads
                                    // filePath each time it is called, so it uses whichever
                                    // resource is in r_ClickedResource at that moment.
                                    CrossDownloadManager.Current.PathNameForDownloadedFile = File => filePath;

                                    if (OverlayController != null && !OverlayController.IsOverlayVisible())
                                    {
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            OverlayController.ShowOverlay();
                                            OverlayController.ChangeOverlayText("Preparing video for download...");
                                        });
                                    }

                                    // Same URL request as above; the result is handed to the
                                    // permission, overwrite and download chain.
                                    var url = await DataManager.api.CallApiAsync<Dictionary<string, string>>("/v1/news/AzureUrl?ContainerName=resources&Filename=" + Convert.ToInt32(web.ResourceId) + "_" + web.FileName, RequestMethod.GET);
                                    var s_Url = url.Item2.Count > 0 ? url.Item2.First().Value : "";

                                    AzureStorageUrlVideoRetrievedForDownload(s_Url);
                                }
                            }
                        }
                    })
                });

                g_Vids.Children.Add(g_HowToVid);

                // Wraps after the last column, so tiles fill the columns 0, 1, 0, 1, and so on.
                if (c_column == g_Vids.ColumnDefinitions.Count - 1)
                {
                    c_column = 0;
                }
                else
                {
                    c_column++;
                }
            }

            // A final auto-height row holds the paging buttons: Back in column 0 and Next in
            // column 1.
            g_Vids.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });

            // Back appears only after the first page.
            if (i_CurrentPageIndex > 0)
            {
                BackgroundButton btnBack = new BackgroundButton() { BackgroundColor = Options.Transparent, Text = "Back", TextColor = Options.DarkText, FontSize = 14, FontAttributes = FontAttributes.Bold, BorderWidth = 0 };
                btnBack.Clicked += (sender, e) =>
                {
                    i_CurrentPageIndex -= 1;

                    AddHowToVids();
                    // The scroll is animated and runs after the grid has been rebuilt for the new
                    // page.
                    sv_Videos.ScrollToAsync(0, 45, true);                    
                };
                Grid.SetRow(btnBack, g_Vids.RowDefinitions.Count - 1);

                g_Vids.Children.Add(btnBack);
            }
            // Next appears only while items remain beyond the current page.
            if (l_CurrentHowToVids.Count > (i_CurrentPageIndex + 1) * itemsPerPage)
            {
                BackgroundButton btnNext = new BackgroundButton() { BackgroundColor = Options.Transparent, Text = "Next", TextColor = Options.DarkText, FontSize = 14, FontAttributes = FontAttributes.Bold, BorderWidth = 0 };
                btnNext.Clicked += (sender, e) =>
                {
                    i_CurrentPageIndex += 1;

                    AddHowToVids();
                    sv_Videos.ScrollToAsync(0, 45, true);
                };
                Grid.SetRow(btnNext, g_Vids.RowDefinitions.Count - 1);
                Grid.SetColumn(btnNext, 1);

                g_Vids.Children.Add(btnNext);
            }
        }

        /// <summary>
        /// On Android it first makes sure storage permission is granted. If it is denied, the user
        /// is told, the overlay and spinner are cleared and the download stops. Then it checks the
        /// gallery folder for the space-stripped file name and, if the file exists, asks before
        /// overwriting.
        /// </summary>
        private async void CheckFileExistsAndPromt(string url)
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                if (status != PermissionStatus.Granted)
                {
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Storage))
                    {
                        await DisplayAlert("Need Access", "This app requires access to storage in order to download files", "OK");
                    }

                    // The granted status is taken from the result dictionary only when the Storage
                    // key is present; otherwise the earlier status stands.
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
                    //Best practice to always check that the key exists
                    if (results.ContainsKey(Permission.Storage))
                        status = results[Permission.Storage];

                    if (status != PermissionStatus.Granted)
                    {
                        await DisplayAlert("Storage Access Denied", "Operation cannot continue", "OK");
                        OverlayController.HideOverlay();
                        OverlayController.ChangeOverlayText("Please Wait...");
                        ai_Loading.IsRunning = false;
                        ai_Loading.IsVisible = false;
                        return;
                    }
                }
            }

            PCLStorage.ExistenceCheckResult exists = await fileDownloadFolder.CheckExistsAsync(r_ClickedResource.FileName.Replace(" ", string.Empty));

            if (exists == PCLStorage.ExistenceCheckResult.FileExists)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // The accept button is "Cancel" and the cancel button is "Overwrite", so
                    // DisplayAlert returns true for Cancel and false for Overwrite. Therefore
                    // !close means overwrite and go on with the download.
                    bool close = await Application.Current.MainPage.DisplayAlert("File Exists", "A file with the same name already exists, would you like to overwrite it? ", "Cancel", "Overwrite");

                    if (!close)
                    {
                        DownloadRequested(url);
                    }
                    else
                    {
                        if (OverlayController != null && OverlayController.IsOverlayVisible())
                        {
                            OverlayController.HideOverlay();
                            OverlayController.ChangeOverlayText("Please Wait...");
                        }
                        ai_Loading.IsVisible = false;
                        ai_Loading.IsRunning = false;
                    }
                });
            }
            else
            {
                DownloadRequested(url);
            }
        }

        /// <summary>
        /// Creates a new manager for every download. Removing the handler before adding it leaves
        /// it attached exactly once. The file name is space-stripped, as in filePath.
        /// </summary>
        private async void DownloadRequested(string url)
        {
            downloadManager = new DownloadManager();
            downloadManager.DownloadPropertyChangedEvent -= HandleDownloadCallback;
            downloadManager.DownloadPropertyChangedEvent += HandleDownloadCallback;
            downloadManager.IntializeDownload(url, r_ClickedResource.FileName.Replace(" ", string.Empty));
        }

        /// <summary>
        /// On completion it hides the overlay, reports where the file was saved (Downloads on
        /// Android, the gallery elsewhere) and stops the spinner. Otherwise it shows the current
        /// percentage in the overlay.
        /// </summary>
        [Obsolete]
        async void HandleDownloadCallback(object sender, DownloadEventArgs args)
        {
            Device.BeginInvokeOnMainThread(async()=> {
                if (args.Complete)
                {
                    OverlayController.HideOverlay();
                    OverlayController.ChangeOverlayText("Please Wait...");

                    if (Device.RuntimePlatform == Device.Android)
                    {
                        await DisplayAlert("Notice", "The video has successfully been saved to your Downloads!", "Close");
                    }
                    else
                    {
                        await DisplayAlert("Notice", "The video has successfully been saved to your gallery!", "Close");
                    }
                    ai_Loading.IsRunning = false;
                    ai_Loading.IsVisible = false;
                }
                else
                {
                    OverlayController.ChangeOverlayText(args.CurrentPercentage + "%");
                }
            });
            
        }

        /// <summary>
        /// The sender is the IDownloadFile whose property changed. Only the COMPLETED, CANCELED and
        /// FAILED statuses do work, each on the main thread, where it resets the overlay and
        /// spinner. Byte-count changes update the percentage.
        /// </summary>
        async void HandleDownloadCallback(object sender, PropertyChangedEventArgs e)
        {
            var downloadFile = (IDownloadFile)sender;

            switch (e.PropertyName)
            {
                case "Status":
                    switch (((IDownloadFile)sender).Status)
                    {
                        case DownloadFileStatus.INITIALIZED:
                            break;
                        case DownloadFileStatus.PAUSED:
                            break;
                        case DownloadFileStatus.PENDING:
                            break;
                        case DownloadFileStatus.RUNNING:
                            break;
                        case DownloadFileStatus.COMPLETED:
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                OverlayController.HideOverlay();
                                OverlayController.ChangeOverlayText("Please Wait...");

                                if (Device.RuntimePlatform == Device.Android)
                                {
                                    await DisplayAlert("Notice", "The video has successfully been saved to your Downloads!", "Close");
                                }
                                else
                                {
                                    await DisplayAlert("Notice", "The video has successfully been saved to your gallery!", "Close");
                                }
                                ai_Loading.IsRunning = false;
                                ai_Loading.IsVisible = false;
                            });
                            break;
                        case DownloadFileStatus.CANCELED:
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                OverlayController.HideOverlay();
                                OverlayController.ChangeOverlayText("Please Wait...");
                                
                                ai_Loading.IsRunning = false;
                                ai_Loading.IsVisible = false;
                                
                                Application.Current.MainPage.DisplayAlert("Download Canceled", "Operation was cancelled", "OK");
                            });
                            break;
                        case DownloadFileStatus.FAILED:
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                OverlayController.HideOverlay();
                                OverlayController.ChangeOverlayText("Please Wait...");

                                ai_Loading.IsRunning = false;
                                ai_Loading.IsVisible = false;
                                // downloadFile is cast from sender and can hold the plugin's
                                // failure details, which are appended to the message.
                                Application.Current.MainPage.DisplayAlert("Download Failed", "An error has occured, more details below: " + downloadFile?.StatusDetails, "OK");
                            });
                            break;
                        default:
                            break;
                    }
                    break;
                case "TotalBytesWritten":
                case "TotalBytesExpected":
                    var f_expected = ((IDownloadFile)sender).TotalBytesExpected;
                    var f_written = ((IDownloadFile)sender).TotalBytesWritten;
                    // A zero expected size means the total is not known yet, so no percentage is
                    // shown then.
                    if (f_expected > 0)
                    {
                        double percentage = Math.Round((f_written / f_expected) * 100);
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            OverlayController.ChangeOverlayText(percentage + "%");
                        });
                    }
                    break;
            }
        }

        /// <summary>
        /// Starts the permission, overwrite and download chain for the fetched URL. The catch
        /// reports the fault and hides the overlay if it is still shown.
        /// </summary>
        async void AzureStorageUrlVideoRetrievedForDownload(string url)
        {
            try
            {
                CheckFileExistsAndPromt(url);
                
            }
            catch (Exception ex)
            {
                DataManager.GenericFaultHandling(ex);
                Device.BeginInvokeOnMainThread(() => {
                    if (OverlayController != null && OverlayController.IsOverlayVisible())
                    {
                        OverlayController.HideOverlay();
                        OverlayController.ChangeOverlayText("Please Wait...");
                    }
                });
            }
        }

        /// <summary>
        /// On the main thread it stops the spinner, plays the clicked resource with its
        /// Description, the URL and its id, and then hides the overlay.
        /// </summary>
        private void GetAzureStorageUrlVideoCompleted(String s_Url)
        {
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    ai_Loading.IsRunning = false;
                    ai_Loading.IsVisible = false;

                    DataManager.PlayVideo(r_ClickedResource.Description, s_Url, Convert.ToInt32(r_ClickedResource.ResourceId), 0);

                    if (OverlayController != null && OverlayController.IsOverlayVisible())
                    {
                        OverlayController.HideOverlay();
                        OverlayController.ChangeOverlayText("Please Wait...");
                    }
                });
               

            }
            catch (Exception ex)
            {
                DataManager.GenericFaultHandling(ex);
            }
        }

        /// <summary>
        /// Stacks three layers in the tile's single cell, with later children drawn on top: the
        /// thumbnail, the play icon and a white title bar. When Data is null it is looked up by the
        /// "R" ClassId in l_CurrentHowToVids. The tile loop always passes true together with the
        /// resource.
        /// </summary>
        private void PopulateHowToVidGrid(Grid VidGrid, Boolean PopulateImageSources, Resources Data = null)
        {
            if (Data == null && VidGrid.ClassId.StartsWith("R"))
            {
                Data = l_CurrentHowToVids.FirstOrDefault(f => f.ResourceId == int.Parse(VidGrid.ClassId.Substring(1)));
            }

            Image img_Thumbnail = new Image() { Aspect = Aspect.AspectFill, Opacity = 1 };

            // With false, the thumbnail and icon controls are added without sources.
            if (PopulateImageSources)
            {
                img_Thumbnail.Source = Data.ThumbnailUrl;
            }

            VidGrid.Children.Add(img_Thumbnail);

            Image img_PlayIcon = new Image() { Opacity = 0.8, HorizontalOptions=LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, Aspect = Aspect.AspectFit, WidthRequest = 30 };

            if (PopulateImageSources)
            {
                img_PlayIcon.Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.PlayIcon.png");
            }

                // The bottom padding of 20 moves the centred icon up from the tile's centre.
                Frame f_Play = new Frame()
                {
                    Content =
                         img_PlayIcon,
                    Padding = new Thickness(0, 0, 0, 20),
                    BackgroundColor = this.Options.Transparent,
                    HasShadow = false
                };

                VidGrid.Children.Add(f_Play);

            // EndAndExpand places the title bar at the bottom of the tile, over the thumbnail.
            Grid g_Title = new Grid
            {
                Opacity = 1,
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.EndAndExpand
            };

            g_Title.Padding = 4;
            g_Title.Children.Add(new Label() { TextColor = Color.Black, FontSize = this.Options.PrimaryTextSize, Text = Data.Description, HorizontalOptions = LayoutOptions.Start, HeightRequest = 40, Margin = 5, FontFamily = this.Options.TextFamily });
            VidGrid.Children.Add(g_Title);
        }

        /// <summary>
        /// Lists only top-level playlists, those without a Parent_Id. Ones with DisplayOrder come
        /// first, ascending, then the rest by title. Example: B (order 1), A (order 2), then the
        /// unordered "Alpha" and "Zeta".
        /// </summary>
        private void DrawPlaylists()
        {
            List<Playlist> l_TempPlaylists = new List<Playlist>();

            foreach(var p in DataManager.l_Playlists.Where(c=> c.DisplayOrder.HasValue && !c.Parent_Id.HasValue).OrderBy(a=> a.DisplayOrder.Value))
            {
                l_TempPlaylists.Add(p);
            }

            foreach(var p in DataManager.l_Playlists.Where(c => !c.DisplayOrder.HasValue && !c.Parent_Id.HasValue).OrderBy(b => b.Title))
            {
                l_TempPlaylists.Add(p);
            }

            List<PlaylistListViewItem> l_Items = new List<PlaylistListViewItem>();

           
            foreach (Playlist pl in l_TempPlaylists)
            {
                PlaylistListViewItem li = new PlaylistListViewItem()
                {
                    BackgroundColour = Color.White,
                    
                    Title = pl.Title,
                    Id = pl.Id,
                    TextColour = this.Options.DarkText,
                    TextFont = this.Options.TextFamily,
                    TextSize = this.Options.PrimaryTextSize,
                    DividerColour = Options.DarkGrey
                };

                // The icon is the thumbnail of the video whose ResourceId matches
                // ThumbnailResourceId; with no match the row has no icon.
                Resources ThumbnailResource = DataManager.l_VideoItems.FirstOrDefault(f => f.ResourceId == pl.ThumbnailResourceId);

                if (ThumbnailResource != null)
                {
                    li.IconUrl = ThumbnailResource.ThumbnailUrl;
                }
               
                l_Items.Add(li);
            }

            lv_Playlists.ItemsSource = l_Items;
        }

        /// <summary>
        /// Clears the selection so the same row can be tapped again, then hands the tapped item to
        /// LoadPlaylist.
        /// </summary>
        private void PlaylistItemClicked(object sender, ItemTappedEventArgs e)
        {
            var c_Item = e.Item as Playlist;
            ((ListView)sender).SelectedItem = null;

            LoadPlaylist(c_Item);
        }


        /// <summary>
        /// False for a null playlist or a null or empty list; otherwise true when any playlist
        /// names this one as its parent.
        /// </summary>
        private Boolean HasPlaylistGotChildren(Playlist playlist, List<Playlist> playlists)
        {
            if (playlist == null || playlists == null || playlists.Count == 0) { return false; }

            return playlists.Any(p => p.Parent_Id == playlist.Id);
        }

        /// <summary>
        /// A playlist with children opens a VideosPlaylist page listing those children. A leaf
        /// playlist has its items fetched, waiting synchronously on the caller's thread; success
        /// opens VideosPlaylistItems on the main thread and failure shows an alert.
        /// </summary>
        private void LoadPlaylist(Playlist Playlist)
        {
            if (HasPlaylistGotChildren(Playlist, DataManager.l_Playlists))
            {
                Navigation.PushAsync(new VideosPlaylist(this.DataManager, Playlist, DataManager.l_Playlists.Where(p => p.Parent_Id == Playlist.Id).ToList()));
            }
            else
            {
                DataManager.RecordActivity(34, "Videos - Playlist Selected - PlaylistId:" + Playlist.Id);
                var result = Task.Run(async () => await DataManager.api.CallApiAsync<List<GetPlaylistItemsResult>>($"/v1/bookshelf/PlaylistItems?PlaylistId={Playlist.Id}", RequestMethod.GET)).Result;

                if (result.Item1)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Navigation.PushAsync(new VideosPlaylistItems(DataManager, Playlist.Title, result.Item2));
                    });
                }
                else
                {
                    DisplayAlert("Oops", "Something went wrong", "OK");
                }
            }
        }

        /// <summary>
        /// Every keystroke records activity 37 with the current text and redraws the list from page
        /// 0.
        /// </summary>
        private void SearchVids_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.DataManager.RecordActivity(37, "Videos - Search Text Changed - " + e_SearchVids.Text);
            DrawVideosList();
        }

        /// <summary>
        /// Lowercases both sides, so "Intro" matches a description such as "Product introduction".
        /// </summary>
        Boolean MatchesSearchText(Resources w)
        {
            return w.Description.ToLower().Contains(e_SearchVids.Text.ToLower());
        }

        /// <summary>
        /// Hides the overlay only if it is visible, and resets its text to "Please Wait..." for the
        /// next use.
        /// </summary>
        void HideLoadingOverlay()
        {
            if (OverlayController != null && OverlayController.IsOverlayVisible())
            {
                OverlayController.HideOverlay();
                OverlayController.ChangeOverlayText("Please Wait...");
            }
        }
    }
}
