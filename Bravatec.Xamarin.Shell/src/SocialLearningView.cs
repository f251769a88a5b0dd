/*
 * Shows one user-uploaded social-learning item and lets the viewer react, rate, comment, report,
 * download a video, or moderate a post that is not yet approved. The constructor shows a spinner
 * and starts GetUserUploadDetails. That call loads the media URL, this user's rating and reaction,
 * the summary counts and the active comments, then has DrawPage build the whole view on the main
 * thread. Approved items get reaction, rating and comment controls, and the comment frames are
 * rebuilt from l_Comments by ClearCommentsAndReAdd after each add, amend or delete. Other items
 * get Approve, Reject and Edit, which post to the server and update the parent SocialLearning
 * page's lists. l_LikeData and s_SummaryData together produce the displayed counts, and
 * userComment carries a chosen comment from the options sheet to the submit handler.
 */
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using Newtonsoft.Json.Linq;
using Plugin.DownloadManager;
using Plugin.DownloadManager.Abstractions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using static PCLStorage.FileSystem;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// The page content is set twice: a loading grid in the constructor, then a scroll view built
    /// by DrawPage once the item details arrive.
    /// </summary>
    public class SocialLearningView : MenuContainerPage
    {
        /// <summary>
        /// Supplies the API client, display options, the signed-in user (MultiUser), activity
        /// logging and fault messages used by every section of the page.
        /// </summary>
        private DataManager DataManager;
        /// <summary>
        /// The list page this view was opened from. Edits, approvals, comments and reactions write
        /// into its lists or set its ChildContextChanged flag, and its SelectedTab decides whether
        /// DrawPage marks the item as viewed.
        /// </summary>
        private SocialLearning sl_ParentPage;
        private SocialWithReadFlag s_social;
        /// <summary>
        /// The item being shown. Its Id and FileType build the details request, and CompleteEdit
        /// overwrites its Title and Description in place before posting the same object back.
        /// </summary>
        private UserUploads u_ItemInfo;

        /// <summary>
        /// Rating from 0 to 5 that decides which star images are filled. 0 leaves all five empty,
        /// and 3 fills stars one to three.
        /// </summary>
        private int i_CurrentRating;
        /// <summary>
        /// Active comments. This list is the source for every comment frame: submit, amend and
        /// delete change it first, and the frames are then rebuilt from it.
        /// </summary>
        private List<UserUploadsComments_Extended> l_Comments;
        /// <summary>
        /// Wraps sl and is used to scroll the comment area into view. It is assigned only at the
        /// end of DrawPage, so handlers that scroll can run only after the page is built.
        /// </summary>
        private ScrollView sv;
        /// <summary>
        /// Holds every row of the page in display order. The comment handlers search its children
        /// to find the submit button's frame and the comment frames.
        /// </summary>
        private StackLayout sl;

        /// <summary>
        /// The five stars are kept as fields so StarRatingClicked can swap their images after a tap
        /// without rebuilding the grid.
        /// </summary>
        private CachedImageExtended img_Star1;
        private CachedImageExtended img_Star2;
        private CachedImageExtended img_Star3;
        private CachedImageExtended img_Star4;
        private CachedImageExtended img_Star5;
        private Grid g_Rating;
        private Entry e_Title;
        private Editor e_Comment;
        private Editor e_Description;
        /// <summary>
        /// Approve, Reject and Edit are created only for unapproved items, and Like, Dislike and
        /// Comment only for approved ones. Whichever set the item does not use stays null.
        /// </summary>
        private Button btn_Comment, btn_Like, btn_Dislike, btn_Approve, btn_Reject, btn_Edit;
        /// <summary>
        /// lbl_Title and e_Title share one grid cell. The label shows the decoded title and the
        /// entry holds the raw title for editing.
        /// </summary>
        private Label lbl_LikeCount, lbl_DislikeCount, lbl_Title;
        /// <summary>
        /// Comment picked from a more-button options sheet. While it is set, the next successful
        /// submit amends this object instead of adding a new comment. The profile, delete and
        /// cancel paths clear it, and the edit path leaves it set for the submit handler.
        /// </summary>
        private UserUploadsComments_Extended userComment;

        /// <summary>
        /// Recognizer for the download grid. It is kept in a field so the permission and overwrite
        /// paths can add it back to the grid.
        /// </summary>
        private TapGestureRecognizer downloadButtonTapped;
        private Label downloadProgressLabel;
        private Image downloadButtonImage;
        /// <summary>
        /// Set when the download grid is tapped. It is cleared only when storage permission is
        /// denied or the user declines to overwrite, so after a download starts further taps are
        /// ignored.
        /// </summary>
        private bool downloadButtonClicked;
        private Grid g_DownloadButtonGrid;

        /// <summary>
        /// One indicator is used twice: first as the page's loading spinner, later placed in the
        /// download grid until the download reports RUNNING.
        /// </summary>
        private ActivityIndicator ai_Loading;

        private IDevice _iDevice;
        /// <summary>
        /// Resolved from DependencyService on the first read and cached in _iDevice for later
        /// reads.
        /// </summary>
        public IDevice IDevice => _iDevice ?? (_iDevice = DependencyService.Get<IDevice>());

        private ISettingsManager _settingsManager;
        /// <summary>
        /// Resolved the same way as IDevice. It is read only by the Approve handler's connectivity
        /// check.
        /// </summary>
        public ISettingsManager SettingsManager => _settingsManager ?? (_settingsManager = DependencyService.Get<ISettingsManager>());

        /// <summary>
        /// Blocks on the async folder lookup each time it is read; every access of filePath or the
        /// download checks repeats the lookup.
        /// </summary>
        private PCLStorage.IFolder fileDownloadFolder => PCLStorage.FileSystem.Current.GetFolderFromPathAsync(IDevice.GetLocalGalleryPath()).Result;

        /// <summary>
        /// Created on the first download request and kept for later ones. OnBackButtonPressed
        /// unsubscribes from its event when the user leaves.
        /// </summary>
        private DownloadManager downloadManager;
        /// <summary>
        /// This user's own reaction as 0/1 flags. Both stay 0 when the server returns no like row.
        /// The button handlers never let Like and Dislike both be 1.
        /// </summary>
        private UserUploadsLikes l_LikeData = new UserUploadsLikes { Like = 0, Dislike = 0 };
        /// <summary>
        /// Zero defaults, kept when the details response does not carry exactly one summary row.
        /// They give "0 likes" and an average of 0.
        /// </summary>
        private GetUserUploadsSummaryResult s_SummaryData = new GetUserUploadsSummaryResult { AverageRating = 0.0, Dislikes = 0, Likes = 0 };
        /// <summary>
        /// Media URL from the details call. It is passed through HelperMethods.GetUrl for the
        /// inline video, the image preview, the full-screen viewer and the download.
        /// </summary>
        private string s_AzureUrl = "";
        /// <summary>
        /// Single recognizer shared by the commenter overlay of every comment. It is wired to
        /// Tap_Tapped once, in the constructor.
        /// </summary>
        private TapGestureRecognizer tap = new TapGestureRecognizer();
        private TapGestureRecognizer tap_Video = new TapGestureRecognizer();

        /// <summary>
        /// Recomputed for each comment in AddComment. Afterwards it holds only the result for the
        /// last comment drawn.
        /// </summary>
        private bool b_AbilityToDeleteComments;
        /// <summary>
        /// Set by Tap_Tapped and cleared by a one-second timer, so only one profile page is pushed
        /// per burst of taps.
        /// </summary>
        private bool b_Tapped;

        /// <summary>
        /// Unhooks the download handler so a running download cannot update controls of a page that
        /// has been left.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // downloadManager is null unless a download was started from this page.
            if (downloadManager != null)
            {
                downloadManager.DownloadPropertyChangedEvent -= HandleDownloadCallback;
            }
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// The download plugin's path callback reads this property, so the folder and title are
        /// evaluated when the plugin asks for the path, not when the download is requested.
        /// </summary>
        private string filePath
        {
            get
            {
                // Joins the gallery folder path with the sanitised file name from
                // GetDownloadFileName.
                return System.IO.Path.Combine(new[] { fileDownloadFolder.Path, GetDownloadFileName() });
            }
        }

        /// <summary>
        /// Spaces are removed and path separators and colons replaced so the title can be used as a
        /// single file name; the extension is always ".mp4" whatever the source type.
        /// </summary>
        private string GetDownloadFileName()
        {
            // Example: a title "My Clip: Part 1" loses its spaces to give "MyClip:Part1", the
            // colon becomes "_", and the result is "MyClip_Part1.mp4".
            var name = u_ItemInfo.Title.Replace(" ", string.Empty)
                .Replace('/', '_')
                .Replace('\\', '_')
                .Replace(':', '_');
            return name + ".mp4";
        }

        /// <summary>
        /// Sets up only the loading state. The real content is built later by DrawPage after the
        /// details call returns.
        /// </summary>
        public SocialLearningView(DataManager dataManager, UserUploads Item, SocialLearning ParentPage) : base(false)
        {
            this.DataManager = dataManager;
            this.sl_ParentPage = ParentPage;

            this.Title = "View Item";
            // Page background and the optional background image both come from Options, as do the
            // colours of every later view.
            this.BackgroundColor = this.DataManager.Options.PageBackground;

            this.u_ItemInfo = Item;

            // Back-button and navigation-bar visibility both come from Options flags.
            NavigationPage.SetHasBackButton(this, this.DataManager.Options.ShowNavbarButtons);
            NavigationPage.SetHasNavigationBar(this, this.DataManager.Options.ShowNavBarMenu);

            // Spinner shown alone, centred in the grid, until DrawPage replaces the content.
            ai_Loading = new ActivityIndicator
            {
                Color = dataManager.Options.ActivityIndicatorColor,
                IsVisible = true,
                IsRunning = true,
                WidthRequest = 30.0,
                HeightRequest = 30.0,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            Grid g = new Grid
            {
                BackgroundColor = this.DataManager.Options.PageBackground,
                Padding = new Thickness(0.0),
                RowSpacing = 0.0,
                ColumnSpacing = 0.0
            };
            g.Children.Add(this.ai_Loading);

            // The background image is set only when Options supplies one, otherwise the colour
            // alone applies.
            if (this.DataManager.Options.BackgroundImage != null)
            {
                this.BackgroundImageSource = this.DataManager.Options.BackgroundImage;
            }

            this.Content = g;

            // Hooked once here. Every commenter overlay created in AddComment reuses this same
            // recognizer.
            tap.Tapped += Tap_Tapped;

            // Started without awaiting because the method is async void. The constructor returns
            // while the request runs, and errors are handled inside.
            this.GetUserUploadDetails();
        }

        /// <summary>
        /// Requests details for the item with its file type lowercased: Id 42 with FileType "MP4"
        /// gives ItemId=42&amp;FileType=mp4. The result tuple holds success first and the payload
        /// second.
        /// </summary>
        private async void GetUserUploadDetails()
        {
            try
            {
                // Awaited, so the rest of the method may resume on a background thread. Only
                // DrawPage is explicitly sent to the main thread.
                var result = await DataManager.api.CallApiAsync<UserUploadDetails>(string.Format("/v1/misc/UserUploadDetails?ItemId={0}&FileType={1}", u_ItemInfo.Id, u_ItemInfo.FileType.ToLower()), RequestMethod.GET);
                bool b_Callsuccess = result.Item1;
                UserUploadDetails apiResult = result.Item2;

                // Needs both a successful call and a non-null payload. Otherwise an alert is shown
                // and the page keeps its spinner.
                if (b_Callsuccess && apiResult != null)
                {
                    // Stored before drawing because every media view and the download use this
                    // URL.
                    s_AzureUrl = apiResult.AzureUrl;

                    // likes, dislikes, ratings and comments
                    if (apiResult.l_Ratings.Any())
                    {
                        // Only the first rating is used; with no ratings i_CurrentRating stays 0
                        // and every star is drawn empty.
                        i_CurrentRating = apiResult.l_Ratings.First().Rating;
                    }
                    // Only the first like row is read, even if several are returned.
                    if (apiResult.l_Likes.Count >= 1)
                    {
                        l_LikeData = apiResult.l_Likes[0];
                    }
                    // The summary is only taken when exactly one row comes back; otherwise the
                    // zeroed defaults set in the field initialiser remain.
                    if (apiResult.l_Summary.Count == 1)
                    {
                        s_SummaryData = apiResult.l_Summary[0];
                        // The summary counts include this user's own reaction, so it is taken out
                        // here and added back from l_LikeData in UpdateLikeCountLabels. Example:
                        // server says 10 likes and this user liked, so 9 is stored and 9 + 1 = 10
                        // is shown; un-liking then shows 9.
                        if (l_LikeData.Like == 1) { s_SummaryData.Likes--; }
                        if (l_LikeData.Dislike == 1) { s_SummaryData.Dislikes--; }
                    }
                    // Inactive comments are dropped here, so they are never drawn nor offered for
                    // edit or delete.
                    l_Comments = apiResult.l_Comment.Where(w => w.Active == true).ToList();

                    // The call may resume off the UI thread, and DrawPage builds views, so it is
                    // marshalled to the main thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DrawPage();
                    });
                }
                else
                {
                    // After this alert the page stays on the loading spinner, because DrawPage is
                    // never reached.
                    this.DisplayAlert("Oops", "Something went wrong", "OK");
                }
            }
            catch (Exception e)
            {
                // Any exception, including a missing list in the response, lands here and the page
                // stays on the loading spinner.
                this.DataManager.APIFaultMessage("Misc/UserUpload");
            }
        }

        /// <summary>
        /// The file type is lowercased before the match, so "MP4" counts as video. Any other type,
        /// such as "pdf", gets no media view but still gets the title, description and the rest of
        /// the page.
        /// </summary>
        private bool IsVideo()
        {
            return new List<string> { "mov", "mp4", "wmv" }.Contains(u_ItemInfo.FileType.ToLower());
        }
        /// <summary>
        /// Same check as IsVideo against the image extensions. Images get a tappable preview
        /// instead of a web view.
        /// </summary>
        private bool IsImage()
        {
            return new List<string> { "png", "jpg", "jpeg", "gif" }.Contains(u_ItemInfo.FileType.ToLower());
        }

        /// <summary>
        /// Builds every row into a new StackLayout in display order: author, title, media,
        /// description, then either the reaction, rating and comment section or the moderator
        /// buttons, and finally Report. It then makes the scroll view the page content and, when
        /// opened from the Pending tab, marks the item viewed. The mark call blocks the thread it
        /// runs on.
        /// </summary>
        private void DrawPage()
        {
            // Replaces any earlier layout. The comment handlers search this instance's children.
            this.sl = new StackLayout
            {
                BackgroundColor = this.DataManager.Options.PageBackground,
                Spacing = 5.0,
                Padding = new Thickness(0.0)
            };

            // user name
            if (!string.IsNullOrWhiteSpace(u_ItemInfo.Author) && !string.IsNullOrWhiteSpace(u_ItemInfo.Category))
            {
                // The author line is built only when both Author and Category are non-blank.
                Grid g = new Grid();

                g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                // Row height is one absolute unit, so the label laid out in it relies on
                // overflowing the row to be seen.
                g.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Absolute) });

                FontLabel fl = new FontLabel
                {
                    Text = "Posted by " + u_ItemInfo.Author,
                    TextColor = this.DataManager.Options.DarkText,
                    FontSize = 15,
                    HorizontalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0, 10),
                    FontFamily = this.DataManager.Options.TextFamily
                };
                g.Children.Add(fl);

                // A transparent frame without shadow keeps the author line flush with the page
                // background.
                sl.Children.Add(new Frame
                {
                    BackgroundColor = this.DataManager.Options.Transparent,
                    HasShadow = false,
                    Padding = new Thickness(0.0),
                    Margin = new Thickness(0.0, 0.0, 0.0, 0.0),
                    Content = g
                });
            }
            
            // title
            this.lbl_Title = new Label
            {
                Text = u_ItemInfo.Title.DecodeEncodedNonAsciiCharacters(),
                TextColor = this.DataManager.Options.DarkText,
                FontSize = this.DataManager.Options.SecondaryTextSize,
                FontFamily = this.DataManager.Options.TextFamilyBold,
                HorizontalOptions = LayoutOptions.Center
            };
            // The entry holds the raw title, not the decoded text the label shows. ToggleEdit
            // copies the entry's text into the label, and CompleteEdit compares it with
            // u_ItemInfo.Title to detect a change.
            this.e_Title = new Entry
            {
                PlaceholderColor = this.DataManager.Options.PlaceholderTextColour,
                BackgroundColor = this.DataManager.Options.SearchBar,
                TextColor = this.DataManager.Options.DarkText,
                Text = u_ItemInfo.Title,
                Placeholder = "Title",
                IsVisible = false,
                FontSize = this.DataManager.Options.PrimaryTextSize,
                FontFamily = this.DataManager.Options.TextFamily
            };
            
            // One star column and one star row, so the label and entry overlay each other exactly.
            Grid g_Title = new Grid();
            g_Title.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            g_Title.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            // The label and entry share the same cell; ToggleEdit shows exactly one of them at a
            // time.
            g_Title.Children.Add(lbl_Title, 0, 0);
            g_Title.Children.Add(e_Title, 0, 0);

            // White frame with 10 units of padding around the title, whichever of the two views is
            // visible.
            this.sl.Children.Add(new Frame
            {
                BackgroundColor = Color.White,
                HasShadow = false,
                Padding = new Thickness(10),
                Content = g_Title
            });

            // Videos play inline in a web view through an HTML video tag that points at the media
            // URL. The fixed 290 by 200 player is centred by left 50% and a negative margin of
            // half its width.
            if (IsVideo())
            {
                // Video
                string s_Html = "<html>"
                    + "<head>"
                    + "<style type=\"text/css\">"
                    + " html,body { margin:0; padding:0; background: #FFFFFF; color: #242424; font-size:13px; font-family: Verdana, Geneva, sans-serif; } "
                    + "</style>"
                    + "</head>"
                    + "<body>"
                    + "<div style=\"width:100%;height:200px;\">"
                    + "<video style=\"position:absolute;width:290px;height:200px;left:50%;margin-left:-145px;\" width=\"290\" height=\"200\" controls autoplay>"
                    + "<source src=\"" + HelperMethods.GetUrl(s_AzureUrl) + "\" type=\"video/mp4\">"
                    + "Your browser does not support the video tag."
                    + "</video>"
                    + "</div>"
                    + "</body>"
                    + "</html>";

                // The web view's size matches the player in the HTML, so the video fills it
                // without scrolling.
                CustomWKWebView wv1 = new CustomWKWebView
                {
                    Source = new HtmlWebViewSource { Html = s_Html },
                    HeightRequest = 200,
                    WidthRequest = 290,
                    HorizontalOptions = LayoutOptions.Center
                };
                sl.Children.Add(wv1);
            }
            else if (IsImage())
            {
                // Preview at 140 units high, with downsampling turned off on the cached image.
                var img = new CachedImageExtended
                {
                    Source = HelperMethods.GetUrl(s_AzureUrl),
                    HeightRequest = 140,
                    DownsampleToViewSize = false,
                };

                // Tapping the preview pushes a new page and then fills it with a web view that
                // shows the image at full width.
                img.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(x =>
                    {
                        GC.Collect();

                        ContentPage cp = new ContentPage
                        {
                            Title = "View Image",
                            BackgroundColor = this.DataManager.Options.PageBackground
                        };
                        CustomWKWebView wv1 = new CustomWKWebView
                        {
                            BackgroundColor = this.DataManager.Options.PageBackground
                        };

                        // The page is pushed before its content is set. The assignment at the end
                        // of this command still applies to the pushed page object.
                        Navigation.PushAsync(cp);
                        string s_Html1 = "<html>"
                            + "<head>"
                            + "<style type=\"text/css\">"
                            + " html,body { margin:0; padding:0; background: #FFFFFF; color: #242424; font-size:13px; font-family: Verdana, Geneva, sans-serif; } "
                            + "</style>"
                            + "</head>"
                            + "<body>"
                            + "<div style=\"width:100%;text-align:center;\">"
                            + "<img style=\"width:100%; transform: rotate(0deg); -webkit-transform: rotate(0deg);\" src=\"" + HelperMethods.GetUrl(s_AzureUrl) + "\" />"
                            + "</div>"
                            + "</body>"
                            + "</html>";
                        string s_Html2 = "<html>"
                            + "<head>"
                            + "<style type=\"text/css\">"
                            + " html,body { margin:0; padding:0; background: #FFFFFF; color: #242424; font-size:13px; font-family: Verdana, Geneva, sans-serif; } "
                            + "</style>"
                            + "</head>"
                            + "<body>"
                            + "<div style=\"width:100%;text-align:center;\">"
                            + "<img style=\"width:100%; transform: rotate(0eg); -webkit-transform: rotate(0deg);\" src=\"" + HelperMethods.GetUrl(s_AzureUrl) + "\" />"
                            + "</div>"
                            + "</body>"
                            + "</html>";
                        // Android uses s_Html1 and every other platform uses s_Html2.
                        if (Device.RuntimePlatform == "Android")
                        {
                            wv1.Source = new HtmlWebViewSource { Html = s_Html1 };
                        }
                        else
                        {
                            wv1.Source = new HtmlWebViewSource { Html = s_Html2 };
                        }

                        cp.Content = wv1;
                    })
                });

                // A long press on the preview offers saving the image to the gallery.
                img.LongPress += Button_OnLongButtonPressed;

                this.sl.Children.Add(img);

                // Local async handler so it can capture img. Only the "Save to gallery" choice
                // goes on, and Cancel or dismissing the sheet returns.
                async void Button_OnLongButtonPressed(object sender, System.EventArgs e)
                {
                    var action = await this.DisplayActionSheet("Options", "Cancel", null, "Save to gallery");
                    if (action != "Save to gallery")
                    {
                        return;
                    }

                    try
                    {
                        // Any exception from the save is caught and shows the failure notice. The
                        // success notice follows only after the call returns.
                        IDevice.SaveImageSourceToDevice(img.Source);
                        await this.DisplayAlert("Notice", "The image has successfully been saved to your gallery!", "Close");
                    }
                    catch
                    {
                        await this.DisplayAlert("Notice", "Unable to save image to gallery.", "Close");
                    }
                }
            }

            // Description
            if (u_ItemInfo.Description != null)
            {
                // A disabled auto-height editor shows the description as read-only text until
                // ToggleEdit enables it. With no description, e_Description stays null and the
                // edit code skips it.
                this.e_Description = new EditorAutoHeight
                {
                    TextColor = this.DataManager.Options.DarkText,
                    Text = u_ItemInfo.Description.DecodeEncodedNonAsciiCharacters(),
                    IsEnabled = false,
                    BackgroundColor = Color.Transparent,
                    FontSize = this.DataManager.Options.PrimaryTextSize,
                    FontFamily = this.DataManager.Options.TextFamily
                };
                // Transparent frame with 5 units of padding, so the read-only description blends
                // into the page.
                sl.Children.Add(new Frame
                {
                    BackgroundColor = this.DataManager.Options.Transparent,
                    HasShadow = false,
                    Padding = new Thickness(5.0),
                    Content = this.e_Description
                });
            }

            // Only approved posts get reactions, rating and comments; anything else, including a
            // null Approved, gets the moderator buttons instead.
            if (u_ItemInfo.Approved.HasValue && u_ItemInfo.Approved.Value == 1)
            {
                // Like & Dislike
                Grid g_LikeDislike = new Grid
                {
                    BackgroundColor = this.DataManager.Options.PageBackground,
                    RowSpacing = 5.0,
                    ColumnSpacing = 15.0,
                    Padding = new Thickness(10.0, 15.0)
                };
                // Two equal columns for Like and Dislike. Row 0 holds the buttons and row 1 the
                // counts.
                g_LikeDislike.ColumnDefinitions.Add(new ColumnDefinition());
                g_LikeDislike.ColumnDefinitions.Add(new ColumnDefinition());
                g_LikeDislike.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                g_LikeDislike.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

                // Separate grid for the download control. It is added to the page only when
                // downloads are shown.
                g_DownloadButtonGrid = new Grid
                {
                    BackgroundColor = this.DataManager.Options.PageBackground,
                    Padding = new Thickness(10.0, 15.0)
                };
                g_DownloadButtonGrid.ColumnDefinitions.Add(new ColumnDefinition());
                g_DownloadButtonGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

                btn_Like = new BackgroundButton
                {
                    Text = "Like",
                    BackgroundColor = this.DataManager.Options.ButtonBackground,
                    TextColor = this.DataManager.Options.ButtonText,
                    FontSize = this.DataManager.Options.PrimaryTextSize,
                    FontFamily = this.DataManager.Options.TextFamily,
                    CornerRadius = 2
                };
                // Initial button state comes from the reaction loaded with the details.
                if (l_LikeData.Like == 1)
                {
                    btn_Like.Text = "Liked";
                    btn_Like.BackgroundColor = this.DataManager.Options.ButtonAlternativeBackground;
                }
                // Toggles the reaction locally, then refreshes the counts and sends the full state
                // to the server. Example: a user who disliked taps Like, so Like becomes 1 and
                // Dislike 0, the like count rises by one and the dislike count falls by one.
                btn_Like.Clicked += (sender, e) =>
                {
                    if (l_LikeData.Like == 1)
                    {
                        this.DataManager.RecordActivity(34, "Social Learning - View Item - Remove Like");
                        l_LikeData.Like = 0;
                        btn_Like.Text = "Like";
                        btn_Like.BackgroundColor = this.DataManager.Options.ButtonBackground;
                    }
                    else
                    {
                        this.DataManager.RecordActivity(34, "Social Learning - View Item - Like");
                        l_LikeData.Like = 1;
                        l_LikeData.Dislike = 0;
                        btn_Like.Text = "Liked";
                        btn_Like.BackgroundColor = this.DataManager.Options.ButtonAlternativeBackground;
                        btn_Dislike.Text = this.DataManager.Options.SocialLearningDislikeButtonText;
                        btn_Dislike.BackgroundColor = this.DataManager.Options.ButtonBackground;
                    }
                    // The labels update before the blocking server call, so the counts change on
                    // screen even if the call later fails.
                    UpdateLikeCountLabels();
                    RecordLikeData();
                };
                // Added with no position, so Like lands in row 0, column 0.
                g_LikeDislike.Children.Add(btn_Like);

                // The download control exists only for videos, and only when Options enables it.
                if (this.DataManager.Options.ShowDownloadButton && IsVideo())
                {
                    // The download plugin asks this delegate for the target path, so every
                    // download from this page is written to filePath regardless of the file it is
                    // given.
                    CrossDownloadManager.Current.PathNameForDownloadedFile = (file => filePath);

                    downloadProgressLabel = new Label()
                    {
                        BackgroundColor = this.DataManager.Options.ButtonBackground,
                        TextColor = Color.Black,
                        FontSize = this.DataManager.Options.SmallTextSize,
                        FontFamily = this.DataManager.Options.TextFamily,
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.Center,
                        WidthRequest = 50,
                        HeightRequest = 40
                    };

                    downloadButtonImage = new Image()
                    {
                        Source = this.DataManager.Options.DownloadIcon,
                        BackgroundColor = this.DataManager.Options.ButtonBackground,
                        WidthRequest = 50,
                        HeightRequest = 30,
                        VerticalOptions = LayoutOptions.Center
                    };

                    // The label sits under the image in the same cell. The image is hidden during
                    // a download so the percentage shows through.
                    g_DownloadButtonGrid.Children.Add(downloadProgressLabel);
                    g_DownloadButtonGrid.Children.Add(downloadButtonImage);

                    downloadButtonTapped = new TapGestureRecognizer
                    {
                        Command = new Command(async obj => {
                            // Guards against a second tap while the animation and checks run;
                            // CheckFileExistsAndPromt resets the flag when the user backs out.
                            if (downloadButtonClicked) return;
                            downloadButtonClicked = true;
                            // The shrink and bounce run for 750 ms each before any permission or
                            // file checks start.
                            await g_DownloadButtonGrid.ScaleTo(0.5, 750, Easing.CubicOut);
                            await g_DownloadButtonGrid.ScaleTo(1.0, 750, Easing.BounceOut);
                            // Not awaited. The permission and overwrite prompts carry on after
                            // this command returns.
                            CheckFileExistsAndPromt(GetDownloadFileName());
                            downloadButtonClicked = true;
                        })
                    };

                    g_DownloadButtonGrid.GestureRecognizers.Add(downloadButtonTapped);
                    sl.Children.Add(g_DownloadButtonGrid);
                }


                // Button text comes from Options, so both the wording and the count label's plural
                // depend on that setting.
                btn_Dislike = new BackgroundButton
                {
                    Text = this.DataManager.Options.SocialLearningDislikeButtonText,
                    BackgroundColor = this.DataManager.Options.ButtonBackground,
                    TextColor = this.DataManager.Options.ButtonText,
                    FontSize = this.DataManager.Options.PrimaryTextSize,
                    FontFamily = this.DataManager.Options.TextFamily,
                    CornerRadius = 2
                };

                // Initial dislike state from the loaded reaction, using the configured active
                // text.
                if (l_LikeData.Dislike == 1)
                {
                    btn_Dislike.Text = this.DataManager.Options.SocialLearningDislikeActiveText;
                    btn_Dislike.BackgroundColor = this.DataManager.Options.ButtonAlternativeBackground;
                }
                // Mirrors the Like handler: turning Dislike on clears Like and resets the Like
                // button, then the counts refresh and the full state is sent.
                btn_Dislike.Clicked += (sender, e) =>
                {
                    if (l_LikeData.Dislike == 1)
                    {
                        this.DataManager.RecordActivity(34, "Social Learning - View Item - Remove " + this.DataManager.Options.SocialLearningDislikeButtonText);
                        l_LikeData.Dislike = 0;
                        btn_Dislike.Text = this.DataManager.Options.SocialLearningDislikeButtonText;
                        btn_Dislike.BackgroundColor = this.DataManager.Options.ButtonBackground;
                    }
                    else
                    {
                        this.DataManager.RecordActivity(34, "Social Learning - View Item - " + this.DataManager.Options.SocialLearningDislikeButtonText);
                        l_LikeData.Dislike = 1;
                        l_LikeData.Like = 0;
                        btn_Dislike.Text = this.DataManager.Options.SocialLearningDislikeActiveText;
                        btn_Dislike.BackgroundColor = this.DataManager.Options.ButtonAlternativeBackground;
                        btn_Like.Text = "Like";
                        btn_Like.BackgroundColor = this.DataManager.Options.ButtonBackground;
                    }
                    UpdateLikeCountLabels();
                    RecordLikeData();
                };

                // Count under the Like button. The text is filled by UpdateLikeCountLabels.
                lbl_LikeCount = new Label
                {
                    FontSize = this.DataManager.Options.PrimaryTextSize,
                    FontFamily = this.DataManager.Options.TextFamily,
                    TextColor = this.DataManager.Options.DarkText,
                    HorizontalOptions = LayoutOptions.Center
                };
                // Tapping the like count opens the list of reactions of type Like for this item.
                var tap_LikeCount = new TapGestureRecognizer();
                tap_LikeCount.Tapped += (sender, e) =>
                {
                    Navigation.PushAsync(new SocialLearningViewInfo(this.DataManager, u_ItemInfo, ReactionType.Like));
                };
                lbl_LikeCount.GestureRecognizers.Add(tap_LikeCount);
                // Placed in row 1, column 0, under the Like button.
                g_LikeDislike.Children.Add(lbl_LikeCount, 0, 1);

                lbl_DislikeCount = new Label
                {
                    FontSize = this.DataManager.Options.PrimaryTextSize,
                    FontFamily = this.DataManager.Options.TextFamily,
                    TextColor = this.DataManager.Options.DarkText,
                    HorizontalOptions = LayoutOptions.Center
                };
                // Tapping the dislike count opens the list of reactions of type Dislike.
                var tap_DislikeCount = new TapGestureRecognizer();
                tap_DislikeCount.Tapped += (sender, e) =>
                {
                    Navigation.PushAsync(new SocialLearningViewInfo(this.DataManager, u_ItemInfo, ReactionType.Dislike));
                };
                lbl_DislikeCount.GestureRecognizers.Add(tap_DislikeCount);

                // When dislikes are hidden the dislike button and count are created but never
                // added; the like controls span both columns instead.
                if (this.DataManager.Options.HideSocialDislike)
                {
                    Grid.SetColumnSpan(btn_Like, 2);
                    Grid.SetColumnSpan(lbl_LikeCount, 2);
                }
                else
                {
                    g_LikeDislike.Children.Add(btn_Dislike, 1, 0);
                    g_LikeDislike.Children.Add(lbl_DislikeCount, 1, 1);
                }

                // Sets the first count text now that both labels exist. lbl_DislikeCount gets text
                // even when it is not on the page.
                UpdateLikeCountLabels();
                sl.Children.Add(g_LikeDislike);

                // Rating
                this.g_Rating = new Grid
                {
                    BackgroundColor = this.DataManager.Options.PageBackground,
                    RowSpacing = 5.0,
                    ColumnSpacing = 15.0,
                    Padding = new Thickness(10.0, 15.0)
                };
                // Seven columns: star-sized columns at both ends centre the stars, and five auto
                // columns from 1 to 5 hold them.
                this.g_Rating.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                this.g_Rating.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                this.g_Rating.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                this.g_Rating.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                this.g_Rating.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                this.g_Rating.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                this.g_Rating.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                // Row 0 holds the stars and row 1 the average rating.
                this.g_Rating.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                this.g_Rating.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

                // The "2" image is used for positions up to the rating and "1" beyond it. Example:
                // a rating of 3 gives "2" for stars one to three and "1" for stars four and five.
                img_Star1 = new CachedImageExtended
                {
                    WidthRequest = 35.0,
                    Aspect = Aspect.AspectFit,
                    Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Star" + (i_CurrentRating >= 1 ? "2" : "1") + ".png")
                };
                img_Star2 = new CachedImageExtended
                {
                    WidthRequest = 35.0,
                    Aspect = Aspect.AspectFit,
                    Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Star" + (i_CurrentRating >= 2 ? "2" : "1") + ".png")
                };
                img_Star3 = new CachedImageExtended
                {
                    WidthRequest = 35.0,
                    Aspect = Aspect.AspectFit,
                    Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Star" + (i_CurrentRating >= 3 ? "2" : "1") + ".png")
                };
                img_Star4 = new CachedImageExtended
                {
                    WidthRequest = 35.0,
                    Aspect = Aspect.AspectFit,
                    Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Star" + (i_CurrentRating >= 4 ? "2" : "1") + ".png")
                };
                img_Star5 = new CachedImageExtended
                {
                    WidthRequest = 35.0,
                    Aspect = Aspect.AspectFit,
                    Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Star" + (i_CurrentRating >= 5 ? "2" : "1") + ".png")
                };
                // Stars go in columns 1 to 5 of row 0, leaving the outer columns empty.
                this.g_Rating.Children.Add(img_Star1, 1, 0);
                this.g_Rating.Children.Add(img_Star2, 2, 0);
                this.g_Rating.Children.Add(img_Star3, 3, 0);
                this.g_Rating.Children.Add(img_Star4, 4, 0);
                this.g_Rating.Children.Add(img_Star5, 5, 0);
                // Each star passes its own position, so the tapped star becomes the new rating.
                img_Star1.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(x =>
                    { StarRatingClicked(1); })
                });
                img_Star2.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(x =>
                    { StarRatingClicked(2); })
                });
                img_Star3.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(x =>
                    { StarRatingClicked(3); })
                });
                img_Star4.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(x =>
                    { StarRatingClicked(4); })
                });
                img_Star5.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(x =>
                    { StarRatingClicked(5); })
                });
                // Shows AverageRating from the summary as ToString prints it. It is not recomputed
                // when this user rates.
                var l = new Label()
                {
                    Text = "Average Rating: " + this.s_SummaryData.AverageRating.ToString(),
                    FontSize = this.DataManager.Options.PrimaryTextSize,
                    FontFamily = this.DataManager.Options.TextFamily,
                    TextColor = this.DataManager.Options.DarkText,
                    HorizontalOptions = LayoutOptions.Center
                };
                // The average spans all seven columns of the second row, under the stars in
                // columns 1 to 5; the star-sized outer columns centre the stars.
                this.g_Rating.Children.Add(l, 0,7, 1,2);
                
                // The rating grid is always built so StarRatingClicked has its views, but it is
                // added to the page only when the option is on.
                if (this.DataManager.Options.ShowStarRatingOnSocialLearning)
                {
                    sl.Children.Add(this.g_Rating);
                }


                // Comment
                var lbl_Comment = new Label
                {
                    Text = "What are your thoughts on this post?",
                    TextColor = this.DataManager.Options.DarkText,
                    FontSize = this.DataManager.Options.SecondaryTextSize,
                    FontFamily = this.DataManager.Options.TextFamily
                };
                // Frames with the page background wrap the prompt, editor and button. The comment
                // handlers rely on the button being a frame's Content.
                sl.Children.Add(new Frame
                {
                    BackgroundColor = this.DataManager.Options.PageBackground,
                    HasShadow = false,
                    Padding = new Thickness(5.0, 0.0),
                    Content = lbl_Comment
                });

                // In the sample app view the editor is disabled, and so is the submit button
                // below.
                this.e_Comment = new EditorAutoHeight
                {
                    IsEnabled = !this.DataManager.Options.SampleAppView,
                    TextColor = this.DataManager.Options.DarkText,
                    BackgroundColor = this.DataManager.Options.EditorBackgroundColor,
                    FontSize = this.DataManager.Options.PrimaryTextSize,
                    FontFamily = this.DataManager.Options.TextFamily
                };
                sl.Children.Add(new Frame
                {
                    BackgroundColor = this.DataManager.Options.PageBackground,
                    HasShadow = false,
                    Padding = new Thickness(5.0, 0.0),
                    Content = this.e_Comment
                });
                
                // Its text also marks the insertion point used by AddComment when AtTop is true.
                this.btn_Comment = new BackgroundButton
                {
                    Text = "Submit Comment",
                    BackgroundColor = this.DataManager.Options.ButtonBackground,
                    TextColor = this.DataManager.Options.ButtonText,
                    FontSize = this.DataManager.Options.PrimaryTextSize,
                    FontFamily = this.DataManager.Options.TextFamily,
                    CornerRadius = 2,
                    IsEnabled = !this.DataManager.Options.SampleAppView
                };

                // Submits a new comment or, when userComment is set, an amendment. Blank text only
                // shows a warning.
                btn_Comment.Clicked += (sender, e) =>
                {
                    if (!string.IsNullOrWhiteSpace(this.e_Comment.Text))
                    {
                        this.DataManager.RecordActivity(34, "Social Learning - View Item - Submit Comment");
                        bool FoundButton = false;
                        Frame fr_Location = null;
                        // Finds the first Frame after the one holding the comment button, which is
                        // the newest comment, to scroll it into view.
                        foreach (View row in this.sl.Children)
                        {
                            if (FoundButton && row is Frame)
                            {
                                fr_Location = (Frame)row;
                                break;
                            }
                            else if (row is Frame && ((Frame)row).Content == this.btn_Comment)
                            {
                                FoundButton = true;
                            }
                        }
                        // The scroll is started without awaiting, before the post is sent.
                        if (fr_Location != null)
                        {
                            this.sv.ScrollToAsync(fr_Location, ScrollToPosition.End, true);
                        }
                        // Disabled before the call, so a second tap cannot send the same comment
                        // twice while the first is pending.
                        this.btn_Comment.IsEnabled = false;
                        try
                        {
                            // Blocks the UI thread until the post returns. l_Id[0] is read below
                            // for a new comment, so a success with an empty list would throw.
                            var result = Task.Run(async () => await DataManager.api.CallApiAsync<List<IdObj>>(string.Format("/v1/misc/UserUploadComment?UploadId={0}&Comment={1}&Active=1", u_ItemInfo.Id, Uri.EscapeDataString(this.e_Comment.Text.ConvertUnicode())), RequestMethod.POST)).Result;
                            bool b_Callsuccess = result.Item1;
                            // The comment text passes through ConvertUnicode and is then
                            // URL-escaped into the query string.
                            List<IdObj> l_Id = result.Item2;

                            // When the call reports failure, nothing further happens here and the
                            // editor keeps its text.
                            if (b_Callsuccess)
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    // A non-null userComment means an edit was chosen from the
                                    // options sheet; the entry is replaced in place rather than
                                    // added.
                                    if (userComment != null)
                                    {
                                        // Removing and re-adding moves the amended object to the
                                        // end of the list. The redraw sorts by Create_Date, so its
                                        // place on screen does not change.
                                        l_Comments.Remove(userComment);
                                        userComment.Comment = this.e_Comment.Text.ConvertUnicode();
                                        userComment.Amend_Date = DateTime.Now;
                                        userComment.Amend_Id = DataManager.MultiUser.MultiUserId;
                                        l_Comments.Add(userComment);
                                    }
                                    else
                                    {
                                        // The new comment gets its Id from the first returned id
                                        // and the current user's name and ids, with both dates set
                                        // to now.
                                        l_Comments.Add(new UserUploadsComments_Extended
                                        {
                                            Comment = this.e_Comment.Text.ConvertUnicode(),
                                            Commenter = this.DataManager.MultiUser.Firstname + " " + this.DataManager.MultiUser.Surname,
                                            Create_Date = DateTime.Now,
                                            Create_Id = DataManager.MultiUser.MultiUserId,
                                            Amend_Id = DataManager.MultiUser.MultiUserId,
                                            Amend_Date = DateTime.Now,
                                            Id = l_Id[0].Id,
                                            UserUploadId = this.u_ItemInfo.Id,
                                            Active = true,
                                            Flagged_Date = null,
                                            Flagged_Id = null
                                        });
                                    }
                                    this.e_Comment.Text = "";
                                    // The button is only re-enabled on success; on failure or
                                    // exception it stays disabled.
                                    this.btn_Comment.IsEnabled = true;
                                    userComment = null;
                                    sl_ParentPage.ChildContextChanged = true;
                                    // Rebuilds the comment frames so the new or amended comment
                                    // appears without reloading the page.
                                    ClearCommentsAndReAdd();
                                });
                            }
                        }
                        catch
                        {
                            this.DataManager.APIFaultMessage("Misc/UserUploadComment");
                        }
                    }
                    else
                    {
                        // Blank or whitespace-only text is rejected before any request is made.
                        base.DisplayAlert("Warning", "Please enter a comment before submitting.", "OK");
                    }
                };
                sl.Children.Add(new Frame
                {
                    BackgroundColor = this.DataManager.Options.PageBackground,
                    HasShadow = false,
                    Padding = new Thickness(5.0, 0.0, 5.0, 5.0),
                    Content = this.btn_Comment
                });
                

                // Newest first; ClearCommentsAndReAdd uses the same ordering so a redraw matches
                // the first draw.
                foreach (UserUploadsComments_Extended uc in this.l_Comments.OrderByDescending(o => o.Create_Date).ToList())
                {
                    // Passes the commenter's user id for profile taps and the comment id for the
                    // options sheet.
                    this.AddComment(uc.Commenter, uc.Create_Date, uc.Comment.DecodeEncodedNonAsciiCharacters(), uc.Create_Id, uc.Id, uc.Amend_Date);
                }
            }
            else
            {
                // Moderator controls for items that are not approved.
                this.btn_Approve = new BackgroundButton
                {
                    Text = "Approve",
                    BackgroundColor = this.DataManager.Options.ButtonBackground,
                    TextColor = this.DataManager.Options.ButtonText,
                    FontSize = this.DataManager.Options.PrimaryTextSize,
                    FontFamily = this.DataManager.Options.TextFamily,
                    CornerRadius = 0
                };
                btn_Approve.Clicked += async (sender, e) =>
                {
                    // Only Approve checks connectivity; Reject and Edit go straight to the call.
                    if (SettingsManager.InternetConnectionStatus() == "no connection")
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            base.DisplayAlert("No internet connection", "You must have an internet connection to use this app", "OK");
                        });
                        return;
                    }

                    // Goes on only if the user confirms with Approve.
                    if (await this.DisplayAlert("Approve Post", "Are you sure you want to approve this post?", "Approve", "Cancel"))
                    {
                        try
                        {
                            // Blocks the handler while the approve post runs.
                            var result = Task.Run(async () => await DataManager.api.CallApiAsync<bool>(string.Format("/v1/misc/ActionUserUpload?ItemId={0}&Action=Approve", u_ItemInfo.Id), RequestMethod.POST)).Result;
                            bool b_Callsuccess = result.Item1;

                            if (b_Callsuccess)
                            {
                                // On success the parent's pending list is redrawn and this page is
                                // popped.
                                this.RemoveItemReDrawPendingItems(u_ItemInfo);
                            }
                            else
                            {
                                await this.DisplayAlert("Oops", "Something went wrong", "OK");
                            }
                        }
                        catch
                        {
                            this.DataManager.APIFaultMessage("Misc/ApproveUserUpload");
                        }
                    }
                };
                this.sl.Children.Add(new Frame
                {
                    BackgroundColor = this.DataManager.Options.PageBackground,
                    HasShadow = false,
                    Padding = new Thickness(5.0, 0.0, 5.0, 5.0),
                    Content = this.btn_Approve
                });

                // Reject button, built the same way as Approve with square corners.
                this.btn_Reject = new BackgroundButton
                {
                    Text = "Reject",
                    BackgroundColor = this.DataManager.Options.ButtonBackground,
                    TextColor = this.DataManager.Options.ButtonText,
                    FontSize = this.DataManager.Options.PrimaryTextSize,
                    FontFamily = this.DataManager.Options.TextFamily,
                    CornerRadius = 0
                };
                // Same flow as Approve: confirm, post the Reject action, then redraw the parent
                // and pop on success.
                btn_Reject.Clicked += async (sender, e) =>
                {
                    if (await this.DisplayAlert("Reject Post", "Are you sure you want to reject this post?", "Reject", "Cancel"))
                    {
                        try
                        {
                            var result = Task.Run(async () => await DataManager.api.CallApiAsync<bool>(string.Format("/v1/misc/ActionUserUpload?ItemId={0}&Action=Reject", u_ItemInfo.Id), RequestMethod.POST)).Result;
                            bool b_Callsuccess = result.Item1;

                            if (b_Callsuccess)
                            {
                                this.RemoveItemReDrawPendingItems(u_ItemInfo);
                            }
                            else
                            {
                                await this.DisplayAlert("Oops", "Something went wrong", "OK");
                            }
                        }
                        catch
                        {
                            this.DataManager.APIFaultMessage("Misc/RejectUserUpload");
                        }
                    }
                };
                this.sl.Children.Add(new Frame
                {
                    BackgroundColor = this.DataManager.Options.PageBackground,
                    HasShadow = false,
                    Padding = new Thickness(5.0, 0.0, 5.0, 5.0),
                    Content = this.btn_Reject
                });

                // The same button both starts and completes an edit, depending on its current
                // text.
                this.btn_Edit = new BackgroundButton
                {
                    Text = "Edit",
                    BackgroundColor = this.DataManager.Options.ButtonBackground,
                    TextColor = this.DataManager.Options.ButtonText,
                    FontSize = this.DataManager.Options.PrimaryTextSize,
                    FontFamily = this.DataManager.Options.TextFamily,
                    CornerRadius = 0
                };
                // The text flips before ToggleEdit or CompleteEdit runs, and ToggleEdit reads it
                // to decide whether Approve and Reject are enabled.
                btn_Edit.Clicked += (sender, e) =>
                {
                    // The button text doubles as the edit state: "Complete edit" means editing is
                    // in progress.
                    this.btn_Edit.Text = this.btn_Edit.Text == "Edit" ? "Complete edit" : "Edit";

                    if (this.btn_Edit.Text == "Complete edit")
                    {
                        this.ToggleEdit(true);
                    }
                    else
                    {
                        this.CompleteEdit();
                    }
                };
                this.sl.Children.Add(new Frame
                {
                    BackgroundColor = this.DataManager.Options.PageBackground,
                    HasShadow = false,
                    Padding = new Thickness(5.0, 0.0, 5.0, 5.0),
                    Content = this.btn_Edit
                });
            }

            // Report is added for both approved and unapproved items, as the last row.
            var btn_Report = new Button
            {
                BackgroundColor = Color.DarkRed,
                TextColor = Color.White,
                Text = "Report",
                Margin = 5
            };

            btn_Report.Clicked += Btn_Report_Clicked;

            sl.Children.Add(btn_Report);

            // The scroll view wraps the whole layout, so long comment lists scroll with the rest
            // of the page.
            this.sv = new ScrollView
            {
                Content = this.sl,
                BackgroundColor = DataManager.Options.PageBackground,
                Padding = new Thickness(0.0)
            };

            // Replaces the loading grid built in the constructor.
            this.Content = sv;

            // Opening an item from the Pending tab marks it as viewed on the server and in the
            // parent list.
            if (sl_ParentPage.SelectedTab == SocialLearning.Tab.Pending)
            {
                try
                {
                    // Blocks the thread running DrawPage until the mark post returns.
                    var result = Task.Run(async () => await DataManager.api.CallApiAsync<bool>(string.Format("/v1/misc/ActionUserUpload?ItemId={0}&Action=Mark", u_ItemInfo.Id), RequestMethod.POST)).Result;
                    bool b_Callsuccess = result.Item1;

                    if (b_Callsuccess)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // Checked again inside the queued action before using the parent's
                            // list.
                            if (sl_ParentPage == null)
                            {
                                return;
                            }
                            // Finds the item by id in the parent's l_Social list and sets Viewed
                            // only if it is not already set.
                            var UpdateItem = sl_ParentPage.l_Social.FirstOrDefault(u => u.Id == this.u_ItemInfo.Id);
                            if (UpdateItem != null)
                            {
                                if (!UpdateItem.Viewed)
                                {
                                    UpdateItem.Viewed = true;
                                }
                            }
                        });
                    }
                    else
                    {
                        // A failed mark only shows an alert; the page stays usable.
                        base.DisplayAlert("Oops", "Something went wrong", "OK");
                    }
                }
                catch
                {
                    this.DataManager.APIFaultMessage("Misc/MarkUserUpload");
                }
            }
        }

        /// <summary>
        /// Queues an action sheet on the application's main page rather than this page, then
        /// reports the item with HelperMethods.ReportContent.
        /// </summary>
        private void Btn_Report_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var action = await Application.Current.MainPage.DisplayActionSheet("Report Post", "Cancel", null, "Report");
                if (action == "Report")
                {
                    // Both outcomes tell the user the post was reported; only the title differs.
                    if (HelperMethods.ReportContent(this.DataManager, u_ItemInfo.Id, 83))
                    {
                        await Application.Current.MainPage.DisplayAlert("Post Reported", "This post was successfully reported", "OK");
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("Reported", "This has been reported", "OK");
                    }
                }
            });
        }

        /// <summary>
        /// Switches the title between label and entry, and enables and greys the description editor
        /// when present. Only the moderator Edit button calls it, so btn_Approve and btn_Reject
        /// exist whenever it runs.
        /// </summary>
        private void ToggleEdit(bool edit)
        {
            // Copies the entry into the label on both entering and leaving edit, so a saved title
            // shows at once.
            this.lbl_Title.Text = this.e_Title.Text;
            this.e_Title.IsVisible = edit;
            this.lbl_Title.IsVisible = !edit;

            if (this.e_Description != null)
            {
                // A grey background marks the description as editable. Leaving edit makes it
                // transparent again.
                this.e_Description.BackgroundColor = edit ? Color.FromHex("eaeaea") : Color.Transparent;
                this.e_Description.IsEnabled = edit;
            }


            // Approve and Reject are disabled while editing so an unsaved edit cannot be approved
            // or rejected.
            if (this.btn_Edit.Text != "Edit")
            {
                this.btn_Approve.IsEnabled = false;
                this.btn_Reject.IsEnabled = false;
            }
            else
            {
                this.btn_Approve.IsEnabled = true;
                this.btn_Reject.IsEnabled = true;
            }
        }
        /// <summary>
        /// Runs when Edit is tapped again. An unchanged title and description only leave edit mode.
        /// A blank title shows an alert and returns without leaving edit mode. Otherwise the item
        /// is updated, swapped into the parent's lists and posted.
        /// </summary>
        private void CompleteEdit()
        {
            // With no description editor this never short-circuits, so saving always proceeds when
            // the title is not blank.
            if (this.e_Title != null && this.u_ItemInfo.Title == this.e_Title.Text
                &&
                this.e_Description != null && this.u_ItemInfo.Description == this.e_Description.Text.DecodeEncodedNonAsciiCharacters())
            {
                this.ToggleEdit(false);
                return;
            }
            else if (string.IsNullOrWhiteSpace(this.e_Title.Text))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.DisplayAlert("Notice", "Posts titles cannot be empty!", "Close");
                });
                return;
            }

            // Leaves edit mode before the values are copied. The label already shows the entry's
            // text.
            this.ToggleEdit(false);
            // The title is trimmed but the description is sent as entered after decoding; a
            // missing editor stores an empty description.
            this.u_ItemInfo.Title = this.e_Title.Text.Trim();
            this.u_ItemInfo.Description = this.e_Description == null ? "" : this.e_Description.Text.DecodeEncodedNonAsciiCharacters();

            // Swaps this item object into the parent's l_SocialLearningItems at the matching
            // entry's position. The same is done for l_PendingItems below, each on the main
            // thread.
            var IndexWithin = sl_ParentPage.l_SocialLearningItems.FirstOrDefault(i => i.Id == this.u_ItemInfo.Id);
            if (IndexWithin != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    sl_ParentPage.l_SocialLearningItems[sl_ParentPage.l_SocialLearningItems.IndexOf(IndexWithin)] = this.u_ItemInfo;
                });
            }

            IndexWithin = sl_ParentPage.l_PendingItems.FirstOrDefault(i => i.Id == this.u_ItemInfo.Id);
            if (IndexWithin != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    sl_ParentPage.l_PendingItems[sl_ParentPage.l_PendingItems.IndexOf(IndexWithin)] = this.u_ItemInfo;
                });
            }

            // Sent after the local lists are updated, so they show the change whether or not the
            // post succeeds.
            this.EditPost();
        }
        /// <summary>
        /// Posts the whole item object as the body. ChildContextChanged is set only on success, and
        /// a failed result without an exception does nothing.
        /// </summary>
        private async void EditPost()
        {
            try
            {
                var result = await DataManager.api.CallApiAsync<int>("/v1/misc/UserUpload", RequestMethod.POST, this.u_ItemInfo);
                bool b_Callsuccess = result.Item1;
                if (b_Callsuccess)
                {
                    sl_ParentPage.ChildContextChanged = true;
                }

            }
            catch (Exception e)
            {
                e.ToString();
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.DataManager.APIFaultMessage("Misc/UserUploadPost");
                });
            }
        }
        /// <summary>
        /// Marks the parent changed before reading the async result as a JObject. Any exception
        /// from reading goes to GenericFaultHandling.
        /// </summary>
        private void EditComplete(IAsyncResult result)
        {
            try
            {
                sl_ParentPage.ChildContextChanged = true;
                var json = DataManager.DataAccess.GetObject<JObject>(result);
            }
            catch (Exception e)
            {
                this.DataManager.GenericFaultHandling(e);
            }
        }

        /// <summary>
        /// Builds one comment frame: the name, the date line and the text in three rows, a
        /// transparent profile overlay, and, when the user may manage the comment, a more button in
        /// a 50-unit second column. Frames are appended unless AtTop is true.
        /// </summary>
        private void AddComment(string Commenter, DateTime CommentDate, string Comment, int i_MuId, int i_UserCommentId, DateTime? dt_AmendDate, bool AtTop = false)
        {
            // The current user may manage a comment they wrote, or every comment on a post whose
            // author name matches their first name plus surname with spaces removed and case
            // ignored.
            if (i_MuId == DataManager.MultiUser.MultiUserId || u_ItemInfo.Author.ToLower().Replace(" ", "") == DataManager.MultiUser.Firstname.ToLower().Replace(" ", "") + DataManager.MultiUser.Surname.ToLower().Replace(" ", ""))
            {
                b_AbilityToDeleteComments = true;
            }
            else
            {
                b_AbilityToDeleteComments = false;
            }
            // White grid with 4 units of padding. Column 0 stretches and holds all three text
            // rows.
            Grid g = new Grid()
            {
                BackgroundColor = Color.White,
                Padding = 4,
                RowSpacing = 4.0,
                ColumnSpacing = 0.0
            };

            g.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            if (b_AbilityToDeleteComments)
            {
                // The second column exists only for users who may manage the comment, so other
                // comments use the full width.
                g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Absolute) });
            }

            // Added without a position, so the commenter's name takes row 0, column 0.
            g.Children.Add(new Label
            {
                Text = Commenter,
                FontSize = this.DataManager.Options.PrimaryTextSize,
                FontFamily = this.DataManager.Options.TextFamily,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = this.DataManager.Options.DarkText,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center
            });

            // Shows the creation time when there is no amend time or it matches; otherwise shows
            // the amend time.
            g.Children.Add(new Label
            {
                Text = dt_AmendDate == null || dt_AmendDate == CommentDate ? CommentDate.ToString("dd/MM/yy HH:mm") : "Last Edited: " + ((DateTime)dt_AmendDate).ToString("dd/MM/yy HH:mm"),
                FontSize = this.DataManager.Options.PrimaryTextSize,
                FontFamily = this.DataManager.Options.TextFamily,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = this.DataManager.Options.DarkText,
                Margin = new Thickness(0, 0, 0, 5)
            }, 0, 1);
            // Row 2 holds the comment text with a 5-unit bottom margin.
            g.Children.Add(new Label
            {
                Text = Comment.DecodeEncodedNonAsciiCharacters(),
                FontSize = this.DataManager.Options.PrimaryTextSize,
                FontFamily = this.DataManager.Options.TextFamily,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = this.DataManager.Options.DarkText,
                Margin = new Thickness(0, 0, 0, 5)
            }, 0, 2);

            // ClassId "Comment" is how ClearCommentsAndReAdd finds these frames later.
            var f_Comment = new Frame()
            {
                ClassId = "Comment",
                Content = g,
                Padding = new Thickness(5.0, 0.0),
                HasShadow = false,
                BackgroundColor = this.DataManager.Options.Transparent
            };

            // Transparent overlay over the comment text; its ClassId holds the commenter's user id
            // so Tap_Tapped can open that profile.
            var b_Comment = new BoxView
            {
                ClassId = i_MuId.ToString(),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill
            };
            // Added without a position, so the overlay sits in row 0, column 0, over the
            // commenter's name.
            g.Children.Add(b_Comment);
            b_Comment.GestureRecognizers.Add(tap);

            if (b_AbilityToDeleteComments)
            {
                Grid g_MoreButton = new Grid
                {
                    Margin = new Thickness(0)
                };

                g_MoreButton.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                g_MoreButton.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                g_MoreButton.VerticalOptions = LayoutOptions.Center;

                // A new recognizer for each comment, unlike the shared tap field, because it
                // drives the options sheet.
                TapGestureRecognizer TapGestureRecognizer = new TapGestureRecognizer();
                TapGestureRecognizer.Tapped += async (sender, e) =>
                {
                    // Resets the submit label on every options tap, before a chosen edit may set
                    // it to "Submit Amend".
                    btn_Comment.Text = "Submit Comment";
                    BoxView firstRow = (BoxView)sender;
                    // First throws if the comment is no longer in l_Comments.
                    userComment = l_Comments.First(f2 => f2.Id.ToString() == firstRow.ClassId);

                    var options = new List<string> { "View Personal Profile", "Edit Post", "Delete Post" };

                    // Cancel or dismissing the sheet falls to the default case, which clears
                    // userComment.
                    var action = await DisplayActionSheet("Options", "Cancel", null, options.ToArray());

                    switch (action)
                    {
                        case "View Personal Profile":
                            // Opens the profile of the comment's creator, then clears the
                            // selection.
                            await Navigation.PushAsync(new UserProfile(this.DataManager, userComment.Create_Id, false));
                            userComment = null;
                            break;
                        // Loads the comment into the editor and leaves userComment set so the next
                        // submit amends it. It then scrolls to the first frame after the submit
                        // button's frame.
                        case "Edit Post":
                            this.e_Comment.Text = userComment.Comment.ConvertUnicode();
                            this.btn_Comment.Text = "Submit Amend";
                            bool FoundButton = false;
                            Frame fr_Location = null;
                            foreach (View row in this.sl.Children)
                            {
                                if (FoundButton && row is Frame)
                                {
                                    fr_Location = (Frame)row;
                                    break;
                                }
                                else if (row is Frame && ((Frame)row).Content == this.btn_Comment)
                                {
                                    FoundButton = true;
                                }
                            }
                            if (fr_Location != null)
                            {
                                await sv.ScrollToAsync(fr_Location, ScrollToPosition.End, true);
                            }
                            break;
                        // Asks for confirmation first, and declining clears the selection.
                        case "Delete Post":
                            if (!await DisplayAlert("Notice", "Are you sure that you want to delete this comment?", "Yes", "Cancel"))
                            {
                                userComment = null;
                                return;
                            }
                            // Flag values are copied into nullable locals for the query. A null
                            // value formats as an empty string.
                            int? i_FlaggedId = null;
                            if (userComment.Flagged_Id.HasValue)
                            {
                                i_FlaggedId = userComment.Flagged_Id.Value;
                            }
                            DateTime? dt_Flagged_Date = null;
                            if (userComment.Flagged_Date.HasValue)
                            {
                                dt_Flagged_Date = userComment.Flagged_Date.Value;
                            }

                            try
                            {
                                // The DELETE request carries the comment id, upload id, escaped
                                // text, Active=0 and the flag values in the query, and blocks
                                // while it runs.
                                var result = Task.Run(async () => await DataManager.api.CallApiAsync<List<IdObj>>(string.Format("/v1/misc/UserUploadComment?Id={0}&UploadId={1}&Comment={2}&Active=0&FlaggedId={3}&Falgged_Date={4}", userComment.Id, userComment.UserUploadId, Uri.EscapeDataString(userComment.Comment), i_FlaggedId, dt_Flagged_Date), RequestMethod.DELETE)).Result;
                                bool b_Callsuccess = result.Item1;
                                List<IdObj> l_Id = result.Item2;

                                if (b_Callsuccess)
                                {
                                    // Deletion counts as done only when the server returns at
                                    // least one id.
                                    if (l_Id.Count > 0)
                                    {
                                        // The comment is removed from the list before the redraw,
                                        // so its frame is not rebuilt.
                                        l_Comments.Remove(userComment);
                                        userComment = null;
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            sl_ParentPage.ChildContextChanged = true;
                                            ClearCommentsAndReAdd();
                                        });
                                    }
                                    else
                                    {
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            DisplayAlert("Oops!", "Something went wrong. Please try again", "OK");
                                        });
                                    }
                                }
                            }
                            catch
                            {
                                this.DataManager.APIFaultMessage("Misc/DeleteComment");
                            }
                            // Cleared after every outcome of a confirmed delete.
                            userComment = null;
                            break;
                        default:
                            userComment = null;
                            break;
                    }

                };

                // The more icon is 30 units wide and drawn under a transparent overlay that
                // receives the tap.
                var f = new CachedImageExtended
                {
                    Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.MoreIcon.png"),
                    HorizontalOptions = LayoutOptions.Center,
                    DownsampleToViewSize = true,
                    VerticalOptions = LayoutOptions.Center,
                    Aspect = Aspect.AspectFill,
                    WidthRequest = 30.0
                };
                g_MoreButton.Children.Add(f, 0, 0);

                // A second overlay on the more button; its ClassId is the comment id, which the
                // options handler uses to find the comment in l_Comments.
                b_Comment = new BoxView
                {
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill,
                    ClassId = i_UserCommentId.ToString()
                };
                b_Comment.GestureRecognizers.Add(TapGestureRecognizer);
                g_MoreButton.Children.Add(b_Comment, 0, 0);

                // Spans column 1 across all three rows, so the more button sits to the right of
                // the whole comment.
                g.Children.Add(g_MoreButton, 1, 2, 0, 3);
            }

            // Inserting at top places the comment directly after the "Submit Comment" frame; if
            // none is found it lands past the end of the scan.
            if (AtTop)
            {
                // Example: if the submit frame is at index 8, the loop breaks with i at 8 and the
                // comment is inserted at index 9.
                int i = 0;
                foreach (View row in this.sl.Children)
                {
                    if (row is Frame && ((Frame)row).Content is Button && ((Button)((Frame)row).Content).Text == "Submit Comment")
                    {
                        break;
                    }
                    i++;
                }
                this.sl.Children.Insert((i + 1), f_Comment);
            }
            else
            {
                this.sl.Children.Add(f_Comment);
            }
        }

        /// <summary>
        /// Removes every comment frame, then rebuilds them from l_Comments, newest Create_Date
        /// first. The frames to remove are copied with ToList so the children are not changed while
        /// being enumerated.
        /// </summary>
        private void ClearCommentsAndReAdd()
        {
            // Comment frames are found by their "Comment" ClassId, so other frames on the page are
            // never removed.
            foreach (View v in this.sl.Children.Where(w => w is Frame && w.ClassId == "Comment").ToList())
            {
                this.sl.Children.Remove(v);
            }
            foreach (UserUploadsComments_Extended uc in this.l_Comments.OrderByDescending(o => o.Create_Date).ToList())
            {
                this.AddComment(uc.Commenter, uc.Create_Date, uc.Comment.DecodeEncodedNonAsciiCharacters(), uc.Create_Id, uc.Id, uc.Amend_Date);
            }
        }

        /// <summary>
        /// Updates the stored rating and the star images at once, logs the tap, then posts the
        /// rating and blocks until it returns. Example: tapping the fourth star fills stars one to
        /// four and leaves the fifth empty.
        /// </summary>
        private void StarRatingClicked(int Rating)
        {
            this.DataManager.RecordActivity(34, "Social Learning - View Item - Rate:" + Rating.ToString());
            this.i_CurrentRating = Rating;
            // Opacity drops to 0.5 and fades back to 1 over 250 ms as tap feedback. The fade is
            // not awaited.
            this.g_Rating.Opacity = 0.5;
            this.g_Rating.FadeTo(1, 250);

            img_Star1.Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Star" + (i_CurrentRating >= 1 ? "2" : "1") + ".png");
            img_Star2.Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Star" + (i_CurrentRating >= 2 ? "2" : "1") + ".png");
            img_Star3.Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Star" + (i_CurrentRating >= 3 ? "2" : "1") + ".png");
            img_Star4.Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Star" + (i_CurrentRating >= 4 ? "2" : "1") + ".png");
            img_Star5.Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Star" + (i_CurrentRating >= 5 ? "2" : "1") + ".png");

            try
            {
                // Fires and waits for the rating call but its result is not checked; the stars
                // already show the new value.
                var result = Task.Run(async () => await DataManager.api.CallApiAsync<bool>(string.Format("/v1/misc/ActionUserUpload?ItemId={0}&Action=Rate?Rating={1}", u_ItemInfo.Id, Rating), RequestMethod.POST)).Result;
            }
            catch
            {
                this.DataManager.APIFaultMessage("Misc/RateUserUpload");
            }
        }

        /// <summary>
        /// Example: Likes 9 with Like 1 gives "10 likes", Likes 0 with Like 1 gives "1 like", and
        /// both 0 gives "0 likes".
        /// </summary>
        private void UpdateLikeCountLabels()
        {
            // Displayed count is the others' total plus this user's 0 or 1, so toggling moves the
            // figure by exactly one without a reload.
            int LikeCount = (this.s_SummaryData.Likes + l_LikeData.Like);
            int DislikeCount = (this.s_SummaryData.Dislikes + l_LikeData.Dislike);

            this.lbl_LikeCount.Text = LikeCount.ToString() + " like" + (LikeCount == 1 ? "" : "s");
            // The plural is formed by appending "s" to the lower-cased configured dislike text, so
            // that text should be a singular word.
            this.lbl_DislikeCount.Text = DislikeCount.ToString() + " " + this.DataManager.Options.SocialLearningDislikeButtonText.ToLower() + (DislikeCount == 1 ? "" : "s");
        }

        /// <summary>
        /// Blocks the calling click handler until the post returns. ChildContextChanged is set only
        /// when the call succeeds.
        /// </summary>
        private void RecordLikeData()
        {
            try
            {
                // Sends the current 0/1 state of both flags, so the server receives the full
                // reaction rather than a toggle.
                var result = Task.Run(async () => await DataManager.api.CallApiAsync<bool>(string.Format("/v1/misc/ActionUserUpload?ItemId={0}&Action=Like?Like={1}&Dislike={2}", u_ItemInfo.Id, l_LikeData.Like, l_LikeData.Dislike), RequestMethod.POST)).Result;
                bool b_Callsuccess = result.Item1;
                if (b_Callsuccess)
                {
                    sl_ParentPage.ChildContextChanged = true;
                }

            }
            catch
            {
                this.DataManager.APIFaultMessage("Misc/LikeUserUpload");
            }
        }

        /// <summary>
        /// Reads the async result as a StringResult. Any exception from reading goes to
        /// GenericFaultHandling.
        /// </summary>
        private void MarkSocialViewedCompleted(IAsyncResult result)
        {
            try
            {
                var json = DataManager.DataAccess.GetObject<StringResult>(result);
            }
            catch (Exception e)
            {
                this.DataManager.GenericFaultHandling(e);
            }
        }
        /// <summary>
        /// Runs after a successful approve or reject, all on the main thread. It flags the parent
        /// as changed, clears its to-draw list, removes the last pending entry with this id,
        /// redraws the pending list and then pops this page.
        /// </summary>
        private void RemoveItemReDrawPendingItems(UserUploads u_Item)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                sl_ParentPage.ChildContextChanged = true;
                sl_ParentPage.l_PendingItemsToDraw.Clear();
                // The pending list is rebuilt after removal, then the page pops itself only if it
                // is still on the stack.
                var item = this.sl_ParentPage.l_PendingItems.LastOrDefault(l => l.Id == u_Item.Id);
                if (item != null)
                {
                    this.sl_ParentPage.l_PendingItems.Remove(item);
                }
                this.sl_ParentPage.DrawPendingList(true);
                if (!Navigation.NavigationStack.Contains(this))
                {
                    return;
                }
                Navigation.PopAsync();
            });
        }

        /// <summary>
        /// Handles taps on the commenter overlays that share the tap field. The sender's ClassId
        /// holds the commenter's user id.
        /// </summary>
        private void Tap_Tapped(object sender, EventArgs e)
        {
            BoxView mu = (BoxView)sender;
            // Ignores repeat taps for one second so a double tap cannot push two profile pages.
            if (!b_Tapped)
            {
                b_Tapped = true;
                int i_Id = 0;
                // A non-numeric or zero ClassId leaves i_Id at 0 and no page is pushed.
                int.TryParse(mu.ClassId, out i_Id);
                if (i_Id > 0)
                {
                    Navigation.PushAsync(new UserProfile(DataManager, i_Id, false));
                }

                // Returning false stops the timer after its single run.
                Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                {
                    b_Tapped = false;
                    return false;
                });
            }
        }

        /// <summary>
        /// Runs after a download tap. On Android it first ensures storage permission, then it
        /// checks the gallery folder for a file of this name and asks before overwriting, and
        /// otherwise downloads straight away. Denial or declining re-adds the tap recognizer and
        /// clears downloadButtonClicked so the control works again.
        /// </summary>
        private async void CheckFileExistsAndPromt(string fileName)
        {
            if (Device.RuntimePlatform == "Android")
            {
                // Storage permission is only requested on Android; other platforms go straight to
                // the existence check.
                if (await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Storage) != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    // The explanation alert appears only when the platform says a rationale should
                    // be shown, and always before the request.
                    if (await Plugin.Permissions.CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Plugin.Permissions.Abstractions.Permission.Storage))
                    {
                        await DisplayAlert("Need Access", "This app requires access to storage in order to download files", "OK");
                    }
                    // The result is read by permission key, and anything other than Granted stops
                    // the download.
                    var storage = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Storage);
                    if (storage[Plugin.Permissions.Abstractions.Permission.Storage] != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        await DisplayAlert("Storage Access Denied", "Operation cannot continue", "OK");
                        g_DownloadButtonGrid.GestureRecognizers.Add(downloadButtonTapped);
                        downloadButtonClicked = false;
                        return;
                    }
                }
            }

            // Reading fileDownloadFolder here repeats the blocking folder lookup.
            if (await fileDownloadFolder.CheckExistsAsync(fileName) == PCLStorage.ExistenceCheckResult.FileExists)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                   // The buttons are ordered Cancel then Overwrite, so a false result means
                   // Overwrite was chosen and the download starts.
                   if (!await Application.Current.MainPage.DisplayAlert("File Exists", "A file with the same name already exists, would you like to overwrite it? ", "Cancel", "Overwrite"))
                    {
                        DownloadRequested();
                    }
                    else
                    {
                        g_DownloadButtonGrid.GestureRecognizers.Add(downloadButtonTapped);
                        downloadButtonClicked = false;
                    }
                });
            }
            else
            {
                DownloadRequested();
            }
        }

        /// <summary>
        /// Logs the download, swaps the icon for the spinner, then starts the download for the
        /// media URL under the sanitised name. The path callback set in DrawPage decides where the
        /// file is written.
        /// </summary>
        private async void DownloadRequested()
        {
            this.DataManager.RecordActivity(34, "Social Learning - View Item - Download");

            // The UI change is queued to the main thread, and the download starts without waiting
            // for it.
            Device.BeginInvokeOnMainThread(() => {
                downloadButtonImage.IsVisible = false;
                g_DownloadButtonGrid.Children.Add(ai_Loading);
                ai_Loading.IsVisible = true;
                ai_Loading.IsRunning = true;
            });


            // The manager is reused across downloads from this page.
            if (downloadManager == null)
            {
                downloadManager = new DownloadManager();
            }
            // Removing before adding keeps exactly one subscription when the download is started
            // again on the same manager.
            downloadManager.DownloadPropertyChangedEvent -= HandleDownloadCallback;
            downloadManager.DownloadPropertyChangedEvent += HandleDownloadCallback;

            // The file name passed here matches the one the existence check used, so the overwrite
            // prompt and the written file agree.
            downloadManager.IntializeDownload(HelperMethods.GetUrl(s_AzureUrl), GetDownloadFileName());

        }
        /// <summary>
        /// Overload for DownloadEventArgs. On completion it shows a platform-specific notice, waits
        /// for it to close, then shows the finished icon. Every call writes CurrentPercentage to
        /// the label.
        /// </summary>
        async void HandleDownloadCallback(object sender, DownloadEventArgs args)
        {
            if (args.Complete)
            {
                if (Device.RuntimePlatform == "Android")
                {
                    await DisplayAlert("Notice", "The video has successfully been saved to your Downloads!", "Close");
                }
                else
                {
                    await DisplayAlert("Notice", "The video has successfully been saved to your gallery!", "Close");
                }

                // Sets FinishedDownloadIcon, which the check below compares against to decide
                // whether the icon stays visible.
                downloadButtonImage.Source = this.DataManager.Options.FinishedDownloadIcon;
                downloadButtonImage.IsVisible = true;
                downloadButtonImage.IsEnabled = true;
                downloadProgressLabel.IsVisible = false;
            }

            // Until the finished icon is set, the icon stays hidden so the percentage label
            // underneath is visible.
            if (downloadButtonImage.Source != this.DataManager.Options.FinishedDownloadIcon)
            {
                downloadButtonImage.IsVisible = false;
            }
            downloadProgressLabel.Text = args.CurrentPercentage.ToString() + "%";
        }

        /// <summary>
        /// Overload for property changes on an IDownloadFile. Status changes remove the spinner on
        /// RUNNING and report COMPLETED, FAILED or CANCELED, and byte-count changes refresh the
        /// percentage. All UI work is queued to the main thread.
        /// </summary>
        async void HandleDownloadCallback(object sender, PropertyChangedEventArgs e)
        {
            // The cast throws if the sender is not an IDownloadFile.
            IDownloadFile file = (IDownloadFile)sender;
            switch (e.PropertyName)
            {
                case ("Status"):
                    // The spinner leaves the download grid once data starts flowing, so the
                    // percentage label becomes visible.
                    if (((IDownloadFile)sender).Status == DownloadFileStatus.RUNNING)
                    {
                        Device.BeginInvokeOnMainThread(() => {
                            g_DownloadButtonGrid.Children.Remove(ai_Loading);
                            ai_Loading.IsVisible = false;
                            ai_Loading.IsRunning = false;
                        });
                    }
                    // Completion shows a platform-specific notice, then replaces the icon with the
                    // finished icon and hides the percentage.
                    if (((IDownloadFile)sender).Status == DownloadFileStatus.COMPLETED)
                    {
                        if (Device.RuntimePlatform == "Android")
                        {
                            Device.BeginInvokeOnMainThread(() => {
                                DisplayAlert("Notice", "The video has successfully been saved to your Downloads!", "Close");
                            });
                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(() => {
                                DisplayAlert("Notice", "The video has successfully been saved to your gallery!", "Close");
                            });
                        }
                        
                        Device.BeginInvokeOnMainThread(() => {
                            downloadButtonImage.Source = this.DataManager.Options.FinishedDownloadIcon;
                            downloadButtonImage.IsVisible = true;
                            downloadButtonImage.IsEnabled = true;
                            downloadProgressLabel.IsVisible = false;
                        });
                    }
                    if (((IDownloadFile)sender).Status == DownloadFileStatus.FAILED)
                    {
                        // When file is null the expression yields null, and the alert ends after
                        // the fixed text.
                        Device.BeginInvokeOnMainThread(() => { Application.Current.MainPage.DisplayAlert("Download Failed", "An error has occured, more details below: " + file?.StatusDetails, "OK"); });
                    }
                    if (((IDownloadFile)sender).Status == DownloadFileStatus.CANCELED)
                    {
                        Device.BeginInvokeOnMainThread(() => { Application.Current.MainPage.DisplayAlert("Download Canceled", "Operation was cancelled", "OK"); });
                    }

                    break;
            }

            // Either byte property triggers a refresh. The values are copied into floats so the
            // division below is not integer division.
            if (e.PropertyName == "TotalBytesWritten" || e.PropertyName == "TotalBytesExpected")
            {
                float TotalBytesExpected = ((IDownloadFile)sender).TotalBytesExpected;
                float TotalBytesWritten = ((IDownloadFile)sender).TotalBytesWritten;

                // Skips the percentage while the total size is unknown, avoiding division by zero.
                // Example: 3,500,000 of 7,000,000 bytes shows "50%".
                if (TotalBytesExpected > 0)
                {
                    // The result is rounded to a whole number. Example: 1,234 of 10,000 bytes is
                    // 12.34 and shows "12%".
                    var percentage = Math.Round((TotalBytesWritten / TotalBytesExpected * 100));
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        downloadProgressLabel.Text = percentage.ToString() + "%";
                    });
                }
            }
        }
    }
}
