using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Controls;
using Bravatec.Xamarin.Forms.Menu;
using Bravatec.Xamarin.Shell.Classes.Interfaces;
using Bravatec.Xamarin.Shell.Controllers;
using ExifLib;
using PCLStorage;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// Page whose whole form state lives in instance fields; everything visible is built in the
    /// constructor rather than in OnAppearing.
    /// </summary>
    public class NewsCreateItem : MenuContainerPage
    {
        /// <summary>
        /// Shared data manager handed in by the caller; it supplies options, translations and the
        /// api client, and the constructor overwrites its DataAccess property with a new instance.
        /// </summary>
        DataManager DataManager;

        /// <summary>
        /// Feed control that PublishComplete refreshes when it is not null.
        /// </summary>
        Controls.DrawNews np_ParentNewsPage;
        /// <summary>
        /// Page whose Pop is called by PublishComplete after this page has been popped.
        /// </summary>
        NewsCreate nc_ParentNewsCreatePage;
        /// <summary>
        /// Horizontal strip inside sv_RecipientsScroller; its first child is the count label, and
        /// RemoveRecipient looks among its Grid children for recipient chips.
        /// </summary>
        StackLayout sl_Recipients;
        ScrollView sv;
        Label lbl_Recipeints;
        ScrollView sv_RecipientsScroller;
        Button btn_SelectRecipients;
        Button btn_Publish;
        Button btn_SelectImage;
        Button btn_SelectVideo;
        Button btn_RemoveMedia;
        Editor e_Title;
        Editor e_Caption;
        Editor e_Content;
        /// <summary>
        /// The caption editor used for every news type: for Text news its lines become the HTML
        /// body, for the others it becomes the caption, and typing '@' in it opens the tag picker.
        /// </summary>
        Editor editorCaption;
        /// <summary>
        /// Colleague search box, hidden until an '@' appears at the caption's edit index; its text
        /// drives SearchUsersForTags and its selection inserts a tag into the caption.
        /// </summary>
        AutoCompletePickerAmended acp_toTagUsers;
        /// <summary>
        /// Latest search text longer than two characters; SearchUsersForTags calls the api only
        /// when its query equals this value.
        /// </summary>
        string s_TagSearch;
        /// <summary>
        /// Status text under the media button; it is created only inside the Image, GIF and Video
        /// branches of the constructor, so a Text page has none.
        /// </summary>
        Label lbl_MediaStatus;
        Label lbl_noResults;
        /// <summary>
        /// Written into the data-tagid attribute of the spans built by populateTags.
        /// </summary>
        int tagid = 1;

        /// <summary>
        /// Reset to zero when a media upload starts.
        /// </summary>
        int i_CurrentChunkNo = 0;
        /// <summary>
        /// Byte count of the file to upload, captured just before UploadFileApi runs; above
        /// 10,000,000 the user is told a strong connection is recommended.
        /// </summary>
        int i_TotalBytesToUpload = 0;
        /// <summary>
        /// Id returned by the create call; it is passed to UploadFile, prefixes the uploaded file
        /// name and is written back into the view model before EndNewsUpload.
        /// </summary>
        int i_NewsId = 0;
        /// <summary>
        /// Recipient count from the create call; zero selects the "news feed" success message and
        /// any other value the "selected recipients" one.
        /// </summary>
        int i_TotalRecipients = 0;
        /// <summary>
        /// Flipped by Tap_Disable_Tapped; publish sends AllowComments as 1 when this is false and 0
        /// when it is true.
        /// </summary>
        bool isDisableComments = false;
        /// <summary>
        /// Created anew each time a media file is picked; its FileName forms the uploaded file name
        /// and the content sent with EndNewsUpload.
        /// </summary>
        FileUpload fileUpload;

        /// <summary>
        /// News type passed to the constructor; it decides which media section is built, which
        /// checks FormIsValid runs and how the body is formatted, and "GIF" is sent to the api as
        /// "Image".
        /// </summary>
        string s_NewsType = "";

        /// <summary>
        /// Chosen recipients; the same list object is handed to CustomSelectionPicker,
        /// AddRecipients may replace it, and an empty list at publish sends GlobalNews as 1.
        /// </summary>
        List<Recipient> l_Recipients = new List<Recipient>();
        /// <summary>
        /// Filter list passed to and returned from the recipient picker alongside l_Recipients.
        /// </summary>
        List<Recipient> l_Filters = new List<Recipient>();
        /// <summary>
        /// Span markup built by populateTags, keyed by colleague id; the first entry for an id is
        /// kept and later ones are ignored.
        /// </summary>
        Dictionary<int, string> tagsDictionary = new Dictionary<int, string>();
        /// <summary>
        /// Every search result is appended here and the list is not cleared in this class, so an id
        /// may appear more than once; lookups take the first match by id.
        /// </summary>
        List<commentUsers> l_SelectableUsers = new List<commentUsers>();
        /// <summary>
        /// Colleagues picked from the tag search; publish builds api tags only when this holds at
        /// least one entry.
        /// </summary>
        List<commentUsers> l_SelectedUsers = new List<commentUsers>();

        /// <summary>
        /// Whole media file held in memory; the remove-attachment handlers empty it, and an empty
        /// list fails FormIsValid for Image, GIF and Video.
        /// </summary>
        List<byte> l_BytesToUpload = new List<byte>();
        /// <summary>
        /// Extension appended to the uploaded name: "gif", "mp4", or the picked image's extension
        /// with "jpg" as fallback.
        /// </summary>
        string s_UploadFileExtension = "text";
        /// <summary>
        /// 46080 bytes is 15360 groups of three, which encode to exactly 61440 Base64 characters.
        /// </summary>
        int i_UploadChunkSize = 46080; /* This amount of bytes can be appropriately divided by 3, 6, 12, 24, and 48 to give a Base64 string without any trailing padding. Base64 strings with "=" in the middle are not acceptable within a URL */

        /// <summary>
        /// One recognizer shared by the three audience rows; the handler tells them apart by the
        /// sender's ClassId.
        /// </summary>
        TapGestureRecognizer tap_Selection = new TapGestureRecognizer();
        /// <summary>
        /// Recognizer for the disable-comments row, kept apart from the audience rows so toggling
        /// comments does not change the audience.
        /// </summary>
        TapGestureRecognizer tap_Disable = new TapGestureRecognizer();
        List<MultiUser> l_SiteUsers = new List<MultiUser>();
        /// <summary>
        /// Site audience row, added to the page only when posting to everyone is not forced by
        /// configuration.
        /// </summary>
        Grid g_SiteEveryone;
        /// <summary>
        /// Holder for the tag picker; its height is 40 when collapsed and grows to 300 on Android
        /// or 150 elsewhere when search results arrive.
        /// </summary>
        Grid g_PeoplePicker;

        /// <summary>
        /// Starts from site configuration and then follows the audience choice; when true,
        /// FormIsValid lets publish go ahead with no recipients.
        /// </summary>
        bool FixPostToEveryone = false;
        /// <summary>
        /// True only after the site row is tapped; publish sends it as NotJustDescendants.
        /// </summary>
        bool SendToEveryoneAtSite = false;

        ISettingsManager settingsManager;

        /// <summary>
        /// Tags placed in the caption, each with its text and start and end indices; after
        /// reordering the list runs in caption order, and getFullContentWithTag pairs it index by
        /// index with the tags sent to the api.
        /// </summary>
        List<NewsCreateItem.taggedUser> l_actualTags = new List<NewsCreateItem.taggedUser>();
        /// <summary>
        /// Display strings for the latest successful search, keyed by colleague id and bound to the
        /// picker as its item source.
        /// </summary>
        Dictionary<int, string> toTagDictionary = new Dictionary<int, string>();

        /// <summary>
        /// Caption index of the latest edit, computed by EditorCaption_TextChanged and read by the
        /// tag handlers; it is zero when the text length did not change.
        /// </summary>
        int position = 0;
        IDevice _iDevice;
        /// <summary>
        /// Device service resolved through DependencyService on first use and cached in _iDevice
        /// for later calls.
        /// </summary>
        public IDevice IDevice
        {
            get { return _iDevice ?? (_iDevice = DependencyService.Get<IDevice>()); }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// Building order matters: btn_RemoveMedia is created before the media switch because every
        /// media branch attaches its own remove handler to it, and lbl_MediaStatus exists only
        /// after a media branch has run.
        /// </summary>
        public NewsCreateItem(DataManager dataManager, Controls.DrawNews ParentNewsPage, NewsCreate ParentNewsCreatePage, String NewsType)
            : base(false)
        {
            DataManager = dataManager;

            np_ParentNewsPage = ParentNewsPage;
            nc_ParentNewsCreatePage = ParentNewsCreatePage;
            // Replaces the data access object on the shared manager each time this page is built.
            DataManager.DataAccess = new DataAccess();
            s_NewsType = NewsType;
            settingsManager = DependencyService.Get<ISettingsManager>();
            // True when at least one configuration entry has key id 659 and value "1"; that
            // pre-selects Everyone and leaves the other audience rows and their tap handler off
            // the page.
            FixPostToEveryone = DataManager.MultiUser.GenericConfigMultiLevel.Count(c => c.Generic_Configuration_Key_Id == 659 && c.Value == "1") > 0;

            /* Begin preparing the view */
            if (DataManager.Options.BackgroundImage != null)
            {
                this.BackgroundImageSource = DataManager.Options.BackgroundImage;
            }
            // For NewsType "Video" the lookup key is "New Video Item"; its translation is then
            // passed through the translator once more to form the page title.
            string s_Title = HelperMethods.GetTranslationText("New " + NewsType + " Item", DataManager);
            Title = HelperMethods.GetTranslationText(s_Title, DataManager);
            BackgroundColor = DataManager.Options.PageBackground;
            NavigationPage.SetHasBackButton(this, DataManager.Options.ShowNavbarButtons);
            NavigationPage.SetHasNavigationBar(this, DataManager.Options.ShowNavBarMenu);

            // Vertical stack that receives every control in the order shown on screen.
            StackLayout sl_Primary = new StackLayout() 
            { 
                Padding = 15,
                Orientation = StackOrientation.Vertical,
                Spacing = 5
            };

            /* Begin recipient selection */
            sl_Recipients = new StackLayout()
            {
                HeightRequest = 25,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(0, 2),
                Spacing = 2
            };

            // Shows "n Recipients Selected" after AddRecipients; it stays first in sl_Recipients
            // and is not a Grid, so RemoveRecipient does not remove it.
            lbl_Recipeints = new Label()
            {
                Text = "",
                TextColor = dataManager.Options.AlternativeColorTextDarkBG,
                FontSize = dataManager.Options.SecondaryTextSize,
                FontFamily = DataManager.Options.TextFamily,
                Margin = new Thickness(5, 0, 0, 0)
            };

            // Hidden until Custom is chosen or recipients come back from the picker.
            sv_RecipientsScroller = new ScrollView()
            {
                IsVisible = false,
                HeightRequest = 30,
                Orientation = ScrollOrientation.Horizontal,
                Padding = 0,
                Content = sl_Recipients
            };

            sl_Primary.Children.Add(sv_RecipientsScroller);

            sl_Primary.Children.Add(new Label()
            {
                Text = HelperMethods.GetTranslationText("Post to", DataManager) + "...",
                TextColor = dataManager.Options.AlternativeColorTextDarkBG,
                FontSize = dataManager.Options.LargeTextSize,
                FontFamily = DataManager.Options.TextFamilyBold,
                Margin = new Thickness(5, 0, 0, 0)
            });
            sl_Recipients.Children.Add(lbl_Recipeints);

            /* The Everyone checkbox option is always displayed */
            Grid grid_Everyone = new Grid()
            {
                ClassId = "Everyone",
                AutomationId = "nws_Selection_Everyone"
            };
            // Column 0 is a fixed 40 units for the radio image and column 1 takes the rest for the
            // label, which is placed at column 1, row 0.
            grid_Everyone.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(40, GridUnitType.Absolute) });
            grid_Everyone.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            // The image carries the same ClassId as its row, which is how Tap_Selection_Tapped
            // decides which radio to mark selected.
            Image everyoneCheckbox = new Image()
            {
                ClassId = "Everyone",
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 25,
                HeightRequest = 25,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 0),
                Source = FixPostToEveryone ? 
                                 ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.radioSel.png")
                                 : ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.radio.png"),
            };
            // Same recognizer as the other audience rows, so a tap anywhere on the row selects it.
            grid_Everyone.GestureRecognizers.Add(tap_Selection);
            grid_Everyone.Children.Add(everyoneCheckbox);
            grid_Everyone.Children.Add(new Label()
            {
                Text = HelperMethods.GetTranslationText("Everyone", DataManager),
                TextColor = dataManager.Options.AlternativeColorTextDarkBG,
                FontSize = dataManager.Options.SecondaryTextSize,
                FontFamily = DataManager.Options.TextFamily,
                Margin = new Thickness(5, 5, 0, 0)
            }, 1, 0);

            /* The Everyone at your site option */
            g_SiteEveryone = new Grid()
            {
                ClassId = "Site",
                AutomationId = "nws_Selection_Site",
            };
            g_SiteEveryone.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(40, GridUnitType.Absolute) });
            g_SiteEveryone.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            // Starts unselected whatever the configuration says.
            Image siteEveryoneCheckbox = new Image()
            {
                ClassId = "Site",
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 25,
                HeightRequest = 25,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 0),
                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.radio.png")
            };
            g_SiteEveryone.GestureRecognizers.Add(tap_Selection);
            g_SiteEveryone.Children.Add(siteEveryoneCheckbox);
            g_SiteEveryone.Children.Add(new Label()
            {
                Text = HelperMethods.GetTranslationText("Everyone at your site", DataManager),
                TextColor = dataManager.Options.AlternativeColorTextDarkBG,
                FontSize = dataManager.Options.SecondaryTextSize,
                FontFamily = DataManager.Options.TextFamily,
                Margin = new Thickness(5, 5, 0, 0)
            }, 1, 0);

            /* The Custom Selection option */
            Grid grid_Custom = new Grid()
            {
                ClassId = "Custom",
                AutomationId = "nws_Selection_Custom"
            };
            grid_Custom.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(40, GridUnitType.Absolute) });
            grid_Custom.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            Image customCheckbox = new Image()
            {
                ClassId = "Custom",
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 25,
                HeightRequest = 25,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 0),
                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.radio.png")
            };
            grid_Custom.GestureRecognizers.Add(tap_Selection);
            grid_Custom.Children.Add(customCheckbox);
            grid_Custom.Children.Add(new Label()
            {
                Text = HelperMethods.GetTranslationText("Custom selection", DataManager),
                TextColor = dataManager.Options.AlternativeColorTextDarkBG,
                FontSize = dataManager.Options.SecondaryTextSize,
                FontFamily = DataManager.Options.TextFamily,
                Margin = new Thickness(5, 5, 0, 0)
            }, 1, 0);
            
            sl_Primary.Children.Add(grid_Everyone);
            // When posting to everyone is forced, only the Everyone row is shown, already marked,
            // and no tap handler is attached, so the audience cannot change.
            if(!FixPostToEveryone) 
            {
                sl_Primary.Children.Add(g_SiteEveryone);
                sl_Primary.Children.Add(grid_Custom);
                tap_Selection.Tapped += Tap_Selection_Tapped;
            }
            
            // Visible only while Custom is the chosen audience.
            btn_SelectRecipients = new BackgroundButton()
            {
                Text = HelperMethods.GetTranslationText("Select Recipients", DataManager),
                FontFamily = DataManager.Options.TextFamily,
                BackgroundColor = this.DataManager.Options.ButtonBackground,
                TextColor = this.DataManager.Options.ButtonText,
                FontSize = this.DataManager.Options.PrimaryTextSize,
                CornerRadius = this.DataManager.Options.MainButtonBorders,
                FontAttributes = FontAttributes.Bold,
                IsVisible = false,
                Margin = new Thickness(0, 5, 0, 0),
                AutomationId = "nws_Recipients"
            };
            btn_SelectRecipients.Clicked += delegate(object sender, EventArgs e)
            {
                // The page's own recipient and filter lists are passed, not copies, so the picker
                // works on the same collections.
                Navigation.PushAsync(new CustomSelectionPicker(DataManager, this, l_Recipients, l_Filters, false));
            };
            sl_Primary.Children.Add(btn_SelectRecipients);

            sl_Primary.Children.Add(new BoxView() { HeightRequest = 5, BackgroundColor = DataManager.Options.Transparent });
            sl_Primary.Children.Add(new Label()
            {
                Text = HelperMethods.GetTranslationText("Headline", DataManager),
                FontSize = DataManager.Options.LargeTextSize,
                TextColor = dataManager.Options.AlternativeColorTextDarkBG,
                FontFamily = dataManager.Options.TextFamilyBold,
            });

            e_Title = new Editor()
            {
                AutomationId = "nws_HeadlineEditor",
                PlaceholderColor = this.DataManager.Options.PlaceholderTextColour,
                BackgroundColor = Color.White,
                TextColor = DataManager.Options.DarkText,
                Placeholder = HelperMethods.GetTranslationText("Headline", DataManager)
            };
            e_Title.TextChanged += delegate(object sender, TextChangedEventArgs e)
            {
                // A typed or pasted line break is removed, so "a\nb" becomes "ab"; the handler
                // then runs again on the changed text and finds nothing left to strip.
                e_Title.Text = e_Title.Text.Replace("\n", "");
            };
            sl_Primary.Children.Add(e_Title);
            sl_Primary.Children.Add(new BoxView() { HeightRequest = 5, BackgroundColor = DataManager.Options.Transparent });

            // One remove button for all media types, hidden and disabled until a file is picked;
            // each media branch below attaches its own Clicked handler.
            btn_RemoveMedia = new BackgroundButton()
            {
                AutomationId = "nws_RemoveMedia",
                IsVisible = false,
                IsEnabled = false,
                Text = HelperMethods.GetTranslationText("Remove attachment", DataManager),
                BackgroundColor = this.DataManager.Options.ButtonBackground,
                TextColor = this.DataManager.Options.ButtonText,
                FontSize = this.DataManager.Options.PrimaryTextSize,
                CornerRadius = this.DataManager.Options.MainButtonBorders,
            };

            sl_Primary.Children.Add(btn_RemoveMedia);

            // Hidden until an '@' is typed at the caption's edit index.
            acp_toTagUsers = new AutoCompletePickerAmended(DataManager.Options, true, null, "tag your colleagues")
            {
                IsVisible = false,
            };
            acp_toTagUsers.TextChanged += Acp_toTagUsers_TextChanged;
            acp_toTagUsers.ItemSelected += Acp_toTagUsers_ItemSelected;

            /* Begin Post Media section */
            switch (s_NewsType)
            {
                case "Image":
                    // Image flow: pick a photo, detect GIFs, correct rotation from EXIF for other
                    // formats, then keep the bytes for upload.
                    btn_SelectImage = new BackgroundButton()
                    {
                        AutomationId = "nws_SelectImage",
                        Text = HelperMethods.GetTranslationText("Select Image", DataManager),
                        BackgroundColor = this.DataManager.Options.ButtonBackground,
                        TextColor = this.DataManager.Options.ButtonText,
                        FontSize = this.DataManager.Options.PrimaryTextSize,
                        CornerRadius = this.DataManager.Options.MainButtonBorders,
                    };
                    btn_SelectImage.Clicked += async delegate(object sender, EventArgs e)
                    {
                        // A null media file means nothing was picked; the user is alerted and no
                        // state changes.
                        var (contentType, mediaFile) = await MediaController.GetPhotoFromUserAction(DataManager);
                        {
                            if (mediaFile == null)
                            {
                                await DisplayAlert(HelperMethods.GetTranslationText("Notice", DataManager), HelperMethods.GetTranslationText("Please select a photo", DataManager), HelperMethods.GetTranslationText("Close", DataManager));
                                return;
                            }
                            else
                            {
                                fileUpload = new FileUpload();
                                string realFileName = "";
                                bool imageIsGIF = false;
                                // The full file is read into memory before any format or
                                // orientation check.
                                byte[] imageBytes = DependencyService.Get<IFileStorage>().ReadAllBytes(mediaFile.Path);
                                byte[] rotatedImage = imageBytes;

                                string gifFile = "";
                                if (Device.RuntimePlatform == Device.Android)
                                {
                                    // On Android the text after the last '.' of the value
                                    // FileExtention returns is upper-cased and compared with
                                    // "GIF", so "gif" and "Gif" both match.
                                    realFileName = mediaFile.Path.FileExtention();
                                    string imageExtension = realFileName.Substring(realFileName.LastIndexOf(".", StringComparison.Ordinal) + 1);
                                    imageIsGIF = imageExtension.ToUpper() == "GIF";
                                    if (imageIsGIF)
                                    {
                                        // Declining returns before anything is stored, leaving any
                                        // earlier selection untouched.
                                        var confirmGIF = await DisplayAlert("Warning", "Are you sure you want to convert a GIF into a still image?", "Yes", "No");
                                        if (!confirmGIF)
                                        {
                                            return;
                                        }
                                    }
                                }
                                else
                                {
                                    // With no album path the platform branch is skipped and the
                                    // file is treated as a still image.
                                    if (mediaFile.AlbumPath != null)
                                    {
                                        // The type is read from after "ext="; for a value
                                        // "GIF?id=ABC&ext=GIF" the extension is "GIF" and gifFile
                                        // becomes "ABC", which is later passed to
                                        // GetAssetsLibrary.
                                        realFileName = mediaFile.AlbumPath.FileExtention();
                                        string imageExtension = realFileName.Substring(realFileName.IndexOf("ext=", StringComparison.Ordinal) + 4);
                                        imageIsGIF = imageExtension.ToUpper() == "GIF";
                                        if (imageIsGIF)
                                        {
                                            gifFile = realFileName.Replace("GIF?id=", "").Replace("&ext=GIF", "");
                                        }
                                    }
                                }
                                if (!imageIsGIF)
                                {
                                    // EXIF data is read only for non-GIFs. A file whose EXIF
                                    // cannot be read is left as it is.
                                    ExifOrientation orientation = default(ExifOrientation);
                                    try
                                    {
                                        // A read failure keeps default(ExifOrientation), which
                                        // falls to the default branch below.
                                        orientation = ExifReader.ReadJpeg(new MemoryStream(imageBytes)).Orientation;
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    // Every branch, the default included, passes the bytes through
                                    // RotateFromBytes, so a non-GIF image uses the manipulator's
                                    // output unless that comes back empty.
                                    switch (orientation)
                                    {
                                        case ExifOrientation.RightTop: //Rotate 90 degrees clockwise
                                            rotatedImage = DependencyService.Get<IImageManipulator>().RotateFromBytes(imageBytes, 90);
                                            break;
                                        case ExifOrientation.BottomRight: // Rotate 180 degrees
                                            rotatedImage = DependencyService.Get<IImageManipulator>().RotateFromBytes(imageBytes, 180);
                                            break;
                                        case ExifOrientation.LeftBottom: // Rotate 270 degrees clockwise
                                            rotatedImage = DependencyService.Get<IImageManipulator>().RotateFromBytes(imageBytes, 270);
                                            break;
                                        default: // leave it alone, it is fine as is
                                            rotatedImage = DependencyService.Get<IImageManipulator>().RotateFromBytes(imageBytes, 0);
                                            break;
                                    }
                                }

                                // An empty result from the manipulator falls back to the bytes as
                                // read.
                                if (rotatedImage.Length == 0)
                                {
                                    rotatedImage = imageBytes;
                                }
                                MemoryStream ms = new MemoryStream(imageIsGIF ? imageBytes : rotatedImage);
                                // GIFs keep their original bytes and the "gif" extension; other
                                // images use the rotated bytes and the picked file's extension,
                                // with "jpg" as fallback.
                                s_UploadFileExtension = imageIsGIF ? "gif" : mediaFile.Path.FileExtention("jpg");
                                if (imageIsGIF && Device.RuntimePlatform == Device.iOS)
                                {
                                    // On iOS a GIF's bytes come from the asset library by id
                                    // rather than from the file read above.
                                    l_BytesToUpload = IDevice.GetAssetsLibrary(gifFile).ToList();
                                }
                                else
                                {
                                    l_BytesToUpload = ms.ToArray().ToList();
                                }

                                // Logged as a fixed activity id with a text label.
                                DataManager.RecordActivity(34, "News Add - Image Selected");
                                // Swaps the select button for the remove button and shows the
                                // status line, so only one file is held at a time.
                                lbl_MediaStatus.Text = HelperMethods.GetTranslationText("Image Selected", DataManager);
                                lbl_MediaStatus.IsVisible = true;
                                btn_SelectImage.IsVisible = false;
                                btn_SelectImage.IsEnabled = false;
                                btn_RemoveMedia.IsVisible = true;
                                btn_RemoveMedia.IsEnabled = true;
                                // Disposed only after the bytes have been copied out.
                                mediaFile.Dispose();
                            }
                        }
                    };
                    // Confirming clears the bytes, which makes FormIsValid reject the form again
                    // until a new image is chosen, and brings back the select button.
                    btn_RemoveMedia.Clicked += async delegate(object sender, EventArgs e)
                    {
                        var confirmRemove = await DisplayAlert(
                            HelperMethods.GetTranslationText("Notice", DataManager),
                            HelperMethods.GetTranslationText("Are you sure you want to remove this attachment", DataManager),
                            HelperMethods.GetTranslationText("Yes", DataManager),
                            HelperMethods.GetTranslationText("Cancel", DataManager));
                        if (confirmRemove)
                        {
                            l_BytesToUpload = new List<byte>();
                            btn_SelectImage.IsVisible = true;
                            btn_SelectImage.IsEnabled = true;
                            btn_RemoveMedia.IsVisible = false;
                            btn_RemoveMedia.IsEnabled = false;
                            lbl_MediaStatus.IsVisible = false;
                            lbl_MediaStatus.IsEnabled = false;
                        }
                    };
                    sl_Primary.Children.Add(btn_SelectImage);
                    lbl_MediaStatus = new Label() { IsVisible = false, TextColor = dataManager.Options.AlternativeColorTextDarkBG, FontSize = dataManager.Options.PrimaryTextSize, HorizontalOptions = LayoutOptions.Center, FontFamily = dataManager.Options.TextFamily };
                    sl_Primary.Children.Add(lbl_MediaStatus);
                    break;
                case "GIF":

                    btn_SelectImage = new BackgroundButton()
                    {
                        AutomationId = "nws_SelectGif",
                        Text = HelperMethods.GetTranslationText("Select GIF", DataManager),
                        BackgroundColor = this.DataManager.Options.ButtonBackground,
                        TextColor = this.DataManager.Options.ButtonText,
                        FontSize = this.DataManager.Options.PrimaryTextSize,
                        FontAttributes = FontAttributes.Bold,
                        CornerRadius = this.DataManager.Options.MainButtonBorders,
                    };
                    // Runs on the main thread: checks storage permission, asks for it if missing,
                    // checks again, then lets the user pick a GIF.
                    btn_SelectImage.Clicked += delegate(object sender, EventArgs e)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                            byte[] bytesToUpload = new byte[] { };
                            if (status != PermissionStatus.Granted)
                            {
                                // The rationale alert is shown only when the permission plugin
                                // reports that one is due; the request follows either way.
                                if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Storage))
                                {
                                    await DisplayAlert("Notice", "This app requires access to your storage. Please allow this permission in your settings.", "OK");
                                }

                                await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);

                                status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                            }

                            if (status != PermissionStatus.Granted)
                            {
                                // "OK" opens the app's settings page and "Back" just returns; in
                                // both cases nothing is selected.
                                var uploadGifAnwyay = await DisplayAlert("Required Permission Not Approved", "In order to upload a document, you must first grant us the neccessary permissions", "OK", "Back");
                                if (uploadGifAnwyay)
                                {
                                    CrossPermissions.Current.OpenAppSettings();
                                }
                            }
                            else
                            {
                                if (Device.RuntimePlatform == Device.Android)
                                {
                                    // UploadGIFAndroid returns the chosen file's bytes, or an
                                    // empty array when nothing is picked or reading fails.
                                    bytesToUpload = await UploadGIFAndroid();
                                }

                                fileUpload = new FileUpload();
                                // An empty array leaves the earlier selection, labels and buttons
                                // as they were.
                                if (bytesToUpload.Length > 0)
                                {
                                    Device.BeginInvokeOnMainThread(delegate()
                                    {
                                        s_UploadFileExtension = "gif";
                                        l_BytesToUpload = bytesToUpload.ToList();

                                        DataManager.RecordActivity(34, "News Add - Image Selected");
                                        lbl_MediaStatus.Text = HelperMethods.GetTranslationText("GIF Selected", DataManager);
                                        lbl_MediaStatus.IsVisible = true;
                                        btn_SelectImage.IsVisible = false;
                                        btn_SelectImage.IsEnabled = false;
                                        btn_RemoveMedia.IsVisible = true;
                                        btn_RemoveMedia.IsEnabled = true;
                                    });
                                }
                            }
                        });
                    };
                    // Same confirm-and-clear step as for images, restoring the GIF select button.
                    btn_RemoveMedia.Clicked += async delegate(object sender, EventArgs e)
                    {
                        var confirmRemove = await DisplayAlert(
                            HelperMethods.GetTranslationText("Notice", DataManager),
                            HelperMethods.GetTranslationText("Are you sure you want to remove this attachment", DataManager),
                            HelperMethods.GetTranslationText("Yes", DataManager),
                            HelperMethods.GetTranslationText("Cancel", DataManager));

                        if (confirmRemove)
                        {
                            l_BytesToUpload = new List<byte>();
                            btn_SelectImage.IsVisible = true;
                            btn_SelectImage.IsEnabled = true;
                            btn_RemoveMedia.IsVisible = false;
                            btn_RemoveMedia.IsEnabled = false;
                            lbl_MediaStatus.IsVisible = false;
                            lbl_MediaStatus.IsEnabled = false;
                        }
                    };
                    sl_Primary.Children.Add(btn_SelectImage);
                    lbl_MediaStatus = new Label() { IsVisible = false, TextColor = dataManager.Options.AlternativeColorTextDarkBG, FontSize = dataManager.Options.PrimaryTextSize, HorizontalOptions = LayoutOptions.Center, FontFamily = dataManager.Options.TextFamily };
                    sl_Primary.Children.Add(lbl_MediaStatus);
                    break;
                case "Video":
                    btn_SelectVideo = new BackgroundButton()
                    {
                        AutomationId = "nws_SelectVideo",
                        Text = HelperMethods.GetTranslationText("Select Video", DataManager),
                        BackgroundColor = this.DataManager.Options.ButtonBackground,
                        TextColor = this.DataManager.Options.ButtonText,
                        FontSize = this.DataManager.Options.PrimaryTextSize,
                        FontAttributes = FontAttributes.Bold,
                        BorderRadius = this.DataManager.Options.MainButtonBorders,
                    };
                    // Video flow: the whole stream is copied into memory and always labelled
                    // "mp4".
                    btn_SelectVideo.Clicked += async delegate(object sender, EventArgs e)
                    {
                        var (contentType, mediaFile) = await MediaController.GetVideoFromUserAction(DataManager);
                        // Backing out of the picker returns silently, with no alert.
                        if (mediaFile == null)
                            return;

                        fileUpload = new FileUpload();
                        using (MemoryStream ms = new MemoryStream())
                        {
                            mediaFile.GetStream().CopyTo(ms);
                            s_UploadFileExtension = "mp4";
                            // For a moment the full video sits in memory twice, in the stream and
                            // in the list.
                            l_BytesToUpload = ms.ToArray().ToList();

                            DataManager.RecordActivity(34, "News Add - Video Selected");
                            lbl_MediaStatus.Text = HelperMethods.GetTranslationText("Video Selected", DataManager);
                            lbl_MediaStatus.IsVisible = true;
                            btn_SelectVideo.IsVisible = false;
                            btn_SelectVideo.IsEnabled = false;
                            btn_RemoveMedia.IsVisible = true;
                            btn_RemoveMedia.IsEnabled = true;
                            mediaFile.Dispose();
                        }
                    };
                    // Same confirm-and-clear step, with a question mark appended to the message
                    // and the video button restored.
                    btn_RemoveMedia.Clicked += async delegate(object sender, EventArgs e)
                    {
                        var confirmRemove = await DisplayAlert(
                            HelperMethods.GetTranslationText("Notice", DataManager),
                            HelperMethods.GetTranslationText("Are you sure you want to remove this attachment", DataManager) + "?",
                            HelperMethods.GetTranslationText("Yes", DataManager),
                            HelperMethods.GetTranslationText("Cancel", DataManager));

                        if (confirmRemove)
                        {
                            l_BytesToUpload = new List<byte>();
                            btn_SelectVideo.IsVisible = true;
                            btn_SelectVideo.IsEnabled = true;
                            btn_RemoveMedia.IsVisible = false;
                            btn_RemoveMedia.IsEnabled = false;
                            lbl_MediaStatus.IsVisible = false;
                            lbl_MediaStatus.IsEnabled = false;
                        }
                    };
                    sl_Primary.Children.Add(btn_SelectVideo);
                    lbl_MediaStatus = new Label() { IsVisible = false, TextColor = dataManager.Options.AlternativeColorTextDarkBG, FontSize = dataManager.Options.PrimaryTextSize, HorizontalOptions = LayoutOptions.Center, FontFamily = dataManager.Options.TextFamily };
                    sl_Primary.Children.Add(lbl_MediaStatus);
                    break;
            }
            /* End Post Media section */
            sl_Primary.Children.Add(new BoxView() { HeightRequest = 5, BackgroundColor = DataManager.Options.Transparent });
            sl_Primary.Children.Add(new Label()
            {
                Text = HelperMethods.GetTranslationText("Caption", DataManager),
                FontSize = DataManager.Options.LargeTextSize,
                TextColor = dataManager.Options.AlternativeColorTextDarkBG,
                FontFamily = dataManager.Options.TextFamilyBold,
            });
            // Holds at most 999 characters and serves every news type.
            editorCaption = new Editor()
            {
                PlaceholderColor = this.DataManager.Options.PlaceholderTextColour,
                HeightRequest = 80,
                TextColor = DataManager.Options.DarkText,
                BackgroundColor = Color.White,
                MaxLength = 999,
                Placeholder = HelperMethods.GetTranslationText("Caption", DataManager),
                AutomationId = "nws_CaptionEditor"
            };
            sl_Primary.Children.Add(new Label()
            {
                Text = "(Use the @ symbol to tag your colleagues)",
                TextColor = dataManager.Options.AlternativeColorTextDarkBG,
                FontSize = dataManager.Options.PrimaryTextSize,
                FontFamily = dataManager.Options.TextFamilyLight,
            });
            sl_Primary.Children.Add(editorCaption);
            // Shows "No results found." when a search leaves nothing to offer while the picker is
            // visible.
            lbl_noResults = new Label() { IsVisible = false, FontFamily = DataManager.Options.TextFamily, FontSize = DataManager.Options.PrimaryTextSize, TextColor = DataManager.Options.PlaceholderTextColour };
            sl_Primary.Children.Add(lbl_noResults);
            // Collapsed to 40 units until search results come back.
            g_PeoplePicker = new Grid() { HeightRequest = 40, BackgroundColor = DataManager.Options.Transparent };
            /* Begin tag stuff */
            g_PeoplePicker.Children.Add(acp_toTagUsers);
            sl_Primary.Children.Add(g_PeoplePicker);

            editorCaption.Focused += delegate (object sender, FocusEventArgs e)
            {
                // Clears the editor only when its text equals the translated word "Caption", the
                // same text publish treats as an empty caption.
                if (editorCaption.Text == HelperMethods.GetTranslationText("Caption", DataManager))
                {
                    editorCaption.Text = "";
                }
            };

            // Tracks the edit index, keeps tag positions in step and opens the tag picker when '@'
            // is typed.
            editorCaption.TextChanged += EditorCaption_TextChanged;
            sl_Primary.Children.Add(new BoxView() { HeightRequest = 5, BackgroundColor = DataManager.Options.Transparent });

            Grid grid_Disable = new Grid()
            {
                ClassId = "Disable",
                AutomationId = "nws_Disable",
            };
            grid_Disable.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(40, GridUnitType.Absolute) });
            grid_Disable.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            // Comments start enabled, so the radio starts unselected.
            isDisableComments = false;
            Image disableCheckbox = new Image()
            {
                ClassId = "Disable",
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 25,
                HeightRequest = 25,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 0),
                Source = isDisableComments ? ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.radioSel.png")
                                                    : ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.radio.png")
            };
            grid_Disable.GestureRecognizers.Add(tap_Disable);
            // Toggles isDisableComments and redraws this row's radio.
            tap_Disable.Tapped += Tap_Disable_Tapped;
            grid_Disable.Children.Add(disableCheckbox);
            grid_Disable.Children.Add(new Label()
            {
                Text = HelperMethods.GetTranslationText("Disable Comments", DataManager),
                TextColor = dataManager.Options.AlternativeColorTextDarkBG,
                FontSize = dataManager.Options.SecondaryTextSize,
                FontFamily = DataManager.Options.TextFamily,
                Margin = new Thickness(5, 5, 0, 0)
            }, 1, 0);
            sl_Primary.Children.Add(grid_Disable);
            sl_Primary.Children.Add(new BoxView() { HeightRequest = 5, BackgroundColor = DataManager.Options.Transparent });

            btn_Publish = new BackgroundButton()
            {
                AutomationId = "nws_Publish",
                Text = HelperMethods.GetTranslationText("Publish", DataManager),
                BackgroundColor = this.DataManager.Options.ButtonBackground,
                TextColor = this.DataManager.Options.ButtonText,
                FontSize = this.DataManager.Options.PrimaryTextSize,
                CornerRadius = this.DataManager.Options.MainButtonBorders,
            };
            // Publish path: validate, lock the form, build tags and body, create the item, then
            // either finish at once for Text or upload the file and close the upload.
            btn_Publish.Clicked += async delegate(object sender, EventArgs e)
            {
                DataManager.RecordActivity(EventHub.ButtonClickId, "News - Create Item - Publish Button");
                // FormIsValid has already shown its alert and may have opened the recipient
                // picker, so only the form is unlocked here.
                if (!FormIsValid(true))
                {
                    ToggleForm(true);
                    return;
                }

                btn_RemoveMedia.IsEnabled = false;

                // Locks every input so nothing changes while the request and any upload run.
                ToggleForm(false);

                string s_NewsContent = "";
                string caption = "";
                int active = 0;

                // Tags follow l_actualTags order, so two tags get Tag_Id 1 and 2, each with Name
                // equal to the "@" text in the caption; the object, table and type ids are fixed
                // values.
                List<Core.Models.Api.News.News_Tag> c_Tags = new List<Core.Models.Api.News.News_Tag>();
                if (l_SelectedUsers.Count > 0)
                {
                    int count = 1;
                    foreach (taggedUser user in l_actualTags)
                    {
                        Core.Models.Api.News.News_Tag t = new Core.Models.Api.News.News_Tag()
                        {
                            Object_Id = -1,
                            Object_Table_Id = 19,
                            Target_Id = user.multiuserId,
                            Target_Type_Id = 2,
                            Tag_Id = count,
                            Active = true,
                            Name = user.tagText
                        };
                        c_Tags.Add(t);
                        count++;
                    }
                }
               
                // Text news is the only type sent with Active set to 1.
                if (s_NewsType == "Text")
                {
                    active = 1;
                    string lastEntered = "";
                    // Each line becomes its own encoded paragraph, so "Hi\n@A B" becomes
                    // "<p>Hi</br></p><p>@A B</br></p>" before the tag text is swapped for a span.
                    foreach (var c in editorCaption.Text.Split(new String[] { "\n" }, StringSplitOptions.None))
                    {
                        lastEntered = "<p>" + System.Net.WebUtility.HtmlEncode(c) + "</br></p>";
                        s_NewsContent += lastEntered;
                    }
                    s_NewsContent = getFullContentWithTag(s_NewsContent, c_Tags);
                }
                else
                {
                    // When e_Caption is null the caption comes from editorCaption, and is empty
                    // when that text is blank or equals the translated word "Caption".
                    caption = e_Caption != null ? (!string.IsNullOrWhiteSpace(e_Caption.Text) ? e_Caption.Text : "") : string.IsNullOrWhiteSpace(editorCaption?.Text) || editorCaption?.Text == HelperMethods.GetTranslationText("Caption", DataManager) ? "" : editorCaption.Text;
                    // The caption is HTML-encoded first, and getFullContentWithTag then looks for
                    // the encoded tag text inside it.
                    caption = getFullContentWithTag(System.Net.WebUtility.HtmlEncode(caption), c_Tags);
                }

                // Model for the create call; for media types NewsContent is still empty here and
                // is filled with the file name before EndNewsUpload.
                NewsViewWithRecipients nv = new NewsViewWithRecipients()
                {
                    NewsTitle = e_Title.Text,
                    MultiId = DataManager.MultiUser.MultiId,
                    CreateId = DataManager.MultiUser.MultiUserId,
                    NewsType = s_NewsType == "GIF" ? "Image" : s_NewsType,
                    NewsContent = s_NewsContent,
                    Caption = caption,
                    Active = active,
                    AllowComments = (!isDisableComments ? 1 : 0),
                    GlobalNews = (!l_Recipients.Any() ? 1 : 0),
                    NewsId = 0
                };

                string query = "?";
                // With one MyStaff recipient of id 0 and the site flag off, this yields
                // "?SendToAllDescendants=1&NotJustDescendants=0" once the Replace drops the
                // ampersand after "?".
                query += "&SendToAllDescendants=" + (l_Recipients.Count(c => c.Type == "MyStaff" && c.Id == 0)) + "&NotJustDescendants=" + (SendToEveryoneAtSite ? 1 : 0);
                query = query.Replace("?&", "?");
                // Only each recipient's Id and Type are sent.
                nv.l_Recipients = l_Recipients.Select<Recipient, NewsRecipients>(t => {
                    return new NewsRecipients()
                    {
                        Id = t.Id,
                        Type = t.Type
                    };
                }).ToList();
                nv.Tags = c_Tags;
                (bool Success, CreateNewsResult result) = await Task.Run(async () => await DataManager.api.CallApiAsync<CreateNewsResult>("/v1/news/Create" + query, RequestMethod.Post, nv, null, false));
                // The create call returns the new id and the recipient count, which the upload and
                // the success message depend on.
                if (Success)
                {
                    i_NewsId = result.NewsId;
                    i_TotalRecipients = result.TotalRecipients;
                    /* No file uploads as news is text, we are done here! */
                    if (s_NewsType == "Text")
                    {
                        PublishComplete();
                        return;
                    }
                    else
                    {
                        // The device is kept awake during the upload; PublishComplete turns sleep
                        // mode back on.
                        Device.BeginInvokeOnMainThread(() =>
                       {
                           DependencyService.Get<ISettingsManager>().SetSleepMode(false);
                           i_CurrentChunkNo = 0;
                           // Captured here for the size warning in UploadFileApi.
                           i_TotalBytesToUpload = l_BytesToUpload.Count;
                           lbl_MediaStatus.Text = HelperMethods.GetTranslationText("Uploading", DataManager);
                           UploadFileApi(nv);
                       });
                    }
                }
                else
                {
                    // A failed create unlocks the form so the user can try again.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ToggleForm(true);
                        DisplayAlert(HelperMethods.GetTranslationText("Error", DataManager), "News item failed to publish", "OK");
                    });
                }
            };

            sl_Primary.Children.Add(btn_Publish);
            // With a page background image, the image and the form share one grid cell so the form
            // draws on top of it.
            if (dataManager.Options.PageBackgroundImageSource != null)
            {
                Grid g_mainGrid = new Grid();
                g_mainGrid.Children.Add(new Image()
                {
                    Source = DataManager.Options.PageBackgroundImageSource,
                    Aspect = Aspect.AspectFill,
                });
                g_mainGrid.Children.Add(sl_Primary);
                // Made transparent so the background image shows through.
                sl_Primary.BackgroundColor = Color.Transparent;

                sv = new ScrollView()
                {
                    Content = g_mainGrid,
                    Padding = 0
                };
            }
            else
            {
                sv = new ScrollView()
                {
                    Content = sl_Primary,
                    Padding = 0
                };
            }

            // Kept in sv so SearchUsersForTags can scroll the tag picker into view.
            Content = sv;
        }

        private void Acp_toTagUsers_ItemSelected(object sender, AutoCompleteItemSelectedEventArgs e)
        {
            // Any exception, such as an id missing from l_SelectableUsers, ends the handler
            // silently at the point where it was thrown.
            try
            {
                lbl_noResults.IsVisible = false;
                populateTags(l_SelectableUsers.Where(w => w.multiuserId == e.Id).FirstOrDefault());

                string text = "";
                text = l_SelectableUsers.Where(w => w.multiuserId == e.Id).FirstOrDefault().fullName;

                string tagText = text;
                tagText = tagText.Insert(0, "@");
                // The leading '@' is added to the inserted text only when the caption has none at
                // the edit index.
                if (editorCaption.Text.Length == 0 || editorCaption.Text.ToString()[position] != '@')
                {
                    text = text.Insert(0, "@");
                }
                l_actualTags.Add(new taggedUser()
                {
                    order = l_actualTags.Count,
                    multiuserId = e.Id,
                    tagText = tagText,
                    s_pos = position,
                    e_pos = position + tagText.Length - 1,
                });
                string newText = "";
                if (editorCaption.Text.ToString()[position] == '@') // means that the tag was selected at the initial indexed position, so the text will get added wrongly
                {
                    if (position > 0 && editorCaption.Text.ToString()[position - 1] == '@') // means the user typed the tag all in one go
                    {
                        newText = editorCaption.Text.Insert(position, text);
                    }
                    else //means that the user just typed the '@' and waited to "see" if a search would return
                    {
                        newText = editorCaption.Text.Insert(position + 1, text);
                    }
                }
                else // meaning that someone previously added text and the added the tag in the middle
                {
                    newText = editorCaption.Text.Insert(position, text);
                }
                // Setting Text raises EditorCaption_TextChanged, which rebuilds tag positions from
                // the new text before the shift below runs.
                editorCaption.Text = newText;
                // Shifts existing tags that start where the new one was inserted.
                orderActualTags(true);

                l_SelectedUsers.Add(l_SelectableUsers.Where(w => w.multiuserId == e.Id).FirstOrDefault());
                // Resets and hides the picker, collapses its holder and returns focus to the
                // caption.
                acp_toTagUsers.Clear();
                acp_toTagUsers.Text = "";
                acp_toTagUsers.EntryPlaceHolder = "search for your colleagues";
                acp_toTagUsers.Unfocus();
                acp_toTagUsers.IsVisible = false;
                Device.BeginInvokeOnMainThread(() =>
                {
                    g_PeoplePicker.HeightRequest = 40;
                });
                lbl_noResults.IsVisible = false;
                editorCaption.Focus();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A single space hides the picker; three or more characters start a search, so "Ann"
        /// searches while "An" clears the item list.
        /// </summary>
        private void Acp_toTagUsers_TextChanged(object sender, AutoCompleteTextChangedEventArgs e)
        {
            if(e.NewTextValue == " ")
            {
                acp_toTagUsers.IsVisible = false;
                lbl_noResults.IsVisible = false;
                acp_toTagUsers.EntryPlaceHolder = "search for your colleagues";
            }
            if (e.NewTextValue.Length > 2)
            {
                s_TagSearch = e.NewTextValue;
                SearchUsersForTags(e.NewTextValue);
                acp_toTagUsers.Unfocus(); 
            }
            else 
            {
                acp_toTagUsers.ItemSource = null;
            }
        }

        /// <summary>
        /// Detaches itself first so the edits removeTag makes to the caption do not re-enter this
        /// handler; it is attached again at the end.
        /// </summary>
        private void EditorCaption_TextChanged(object sender, TextChangedEventArgs e)
        {
            editorCaption.TextChanged -= EditorCaption_TextChanged;
            position = 0; //this is used to find the deleted character by iterating over the two params
            // Insertion: position becomes the index of the first new character. For "abc" changed
            // to "abXc", 'a' and 'b' match and 'c' differs from 'X', so position is 2.
            if (e.OldTextValue != null && e.OldTextValue.Length < e.NewTextValue.Length)
            {
                var chars = e.OldTextValue.ToString();
                for (int c = 0; c < chars.Length; c++)
                {
                    char letter = chars[c];
                    if (e.NewTextValue.Length > 0 && letter == e.NewTextValue.ToString()[position])
                    {
                        position++;
                    }
                    else 
                    {
                        break;
                    }
                }
            }
            // Deletion: the common prefix is counted and then reduced by one. For "abXc" changed
            // to "abc" the prefix is 2 and position ends at 1; deleting the last character of
            // "abc" also gives 2 and then 1.
            if (e.OldTextValue != null && e.OldTextValue.Length > e.NewTextValue.Length)
            {
                var chars = e.NewTextValue.ToString();
                for (int c = 0; c < chars.Length; c++)
                {
                    char letter = chars[c];
                    if (e.OldTextValue.Length > 0 && letter == e.OldTextValue.ToString()[position])
                    {
                        position++;
                    }
                    else
                    {
                        break;
                    }
                }
                position--;
            }

            // Reorder: will reorder original list without removing tags
            if (l_actualTags.Count > 0)
            {
                orderActualTags(false);
            }
            // When user wants to write in the middle of a tag
            if (e.OldTextValue!=null && e.OldTextValue.Length < e.NewTextValue.Length && l_actualTags.Count > 0 && l_actualTags.Any(w => position >= w.s_pos && position < w.e_pos))
            {
                removeTag(e.OldTextValue, e.NewTextValue, true);
            }
            /* End reordering and tag deletion stuff*/
            // In this case means the user mannually removed some text from editorCaption
            try
            {
                // Deleting into a tag removes the rest of that tag; deleting an '@' hides the
                // picker and puts focus back on the caption.
                if (e.OldTextValue != null && e.OldTextValue.Length > e.NewTextValue.Length)
                {
                    removeTag(e.OldTextValue.ToString(), e.NewTextValue.ToString(), false);

                    if (lastDeletedChar(e.OldTextValue.ToString(), e.NewTextValue.ToString())=='@')
                    {
                        acp_toTagUsers.IsVisible = false;
                        lbl_noResults.IsVisible = false;
                        editorCaption.Focus();
                        acp_toTagUsers.Unfocus();
                    }
                }
                // manage display of search box
                if (editorCaption.Text.Length >= 1 && editorCaption.Text.ToString()[position] == '@')
                {
                    acp_toTagUsers.IsVisible = true;
                    editorCaption.Unfocus();
                    acp_toTagUsers.Focus();
                }                
            }
            catch (Exception)
            {
            }

            editorCaption.TextChanged += EditorCaption_TextChanged;
        }

        /* Disable comments Tapped event */
        void Tap_Disable_Tapped(object sender, EventArgs e)
        {
            Grid g = (Grid)sender;
            StackLayout g_Primary = (StackLayout)g.Parent;
            // Flips the flag; the loop below then draws the radio to match.
            if (isDisableComments)
            {
                isDisableComments = false;
            }
            else
            {
                isDisableComments = true;
            }
            // Only rows whose AutomationId contains "Disable" are visited, which on this page is
            // the one disable-comments row.
            foreach (Grid g_disable in g_Primary.Children.Where(w => w is Grid && w.AutomationId != null && w.AutomationId.Contains("Disable")))
            {
                foreach (Image img in g_disable.Children.Where(w => w is Image))
                {
                    if (img.ClassId == g.ClassId)
                    {
                        img.Source = isDisableComments ? ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.radioSel.png")
                                                        : ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.radio.png");
                    }
                    else
                    {
                        img.Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.radio.png");
                    }
                }
            }
        }

        /// <summary>
        /// Lists GIFs from external storage and returns the bytes of the one picked. The folder is
        /// the first listed path minus its last segment, so "/a/b/x.gif" gives "/a/b/"; only paths
        /// whose text after the last '.' is exactly "gif" are offered, shown relative to that
        /// folder.
        /// </summary>
        async Task<byte[]> UploadGIFAndroid()
        {
            try
            {
                List<string> externalImages = settingsManager.GetExternalStorage().ToList();
                List<string> displayImages = new List<string>();
                string FolderPath = "";

                if (externalImages.Count > 0)
                {
                    String[] values = externalImages.First().Split('/');
                    FolderPath = (externalImages.First()).Replace(values.Last(), "");
                }
                else
                {
                    // With nothing listed this folder is used, and the empty list then leads to
                    // the "no GIFs" alert.
                    FolderPath = "/storage/emulated/0/Download/";
                }

                foreach (var image in externalImages)
                {
                    var extension = image.Substring(image.LastIndexOf(".") + 1);
                    if (extension == "gif")
                        displayImages.Add(image.Replace(FolderPath, ""));
                }

                if (displayImages.Count > 0)
                {
                    // The picked name is resolved within FolderPath through PCLStorage, and the
                    // bytes come from settingsManager.SaveFiles.
                    string selectedItem = await DisplayActionSheet("Pick an Item", "Back", null, displayImages.ToArray());
                    if (selectedItem != null)
                    {
                        IFolder folder = await PCLStorage.FileSystem.Current.GetFolderFromPathAsync(
                            FolderPath, CancellationToken.None);
                        try
                        {
                            IFile file = await folder.GetFileAsync(selectedItem, CancellationToken.None);
                            return settingsManager.SaveFiles(file.Name);
                        }
                        catch (Exception exx)
                        {
                            // A lookup failure falls through to the empty array below.
                            exx.ToString();
                        }
                    }
                    return new byte[] { };
                }
                else
                {
                    await DisplayAlert("Alert", "There are no GIFs in your downloads storage to upload","OK");
                    return new byte[] { };
                }
            }
            catch
            {
                // Any other failure shows a notice on the main thread and returns an empty array.
                Device.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("Oops", "Device doesn't support uploading gifs at this time", "OK");
                });
            }
            return new byte[] { };
        }

        /// <summary>
        /// Picks a photo and returns its bytes from the asset library, using the id left after
        /// stripping "GIF?id=" and "&amp;ext=GIF" from the album path; returns an empty array after
        /// an alert when nothing is picked.
        /// </summary>
        async Task<byte[]> UploadGIFIOS()
        {
            PCLStorage.IFolder LocalStorage = PCLStorage.FileSystem.Current.LocalStorage;
            var (contentType, mediaFile) = await MediaController.GetPhotoFromUserAction(DataManager);
            {
                if (mediaFile == null)
                {
                    await DisplayAlert(HelperMethods.GetTranslationText("Notice", DataManager), HelperMethods.GetTranslationText("Please select a photo", DataManager), HelperMethods.GetTranslationText("Close", DataManager));
                    return new byte[] { };
                }
                else
                {
                    fileUpload = new FileUpload();
                    string realFileName = "";
                    string gifFile = "";

                    if (Device.RuntimePlatform == Device.Android)
                    {
                        realFileName = mediaFile.Path.FileExtention();
                    }
                    else
                    {
                        realFileName = mediaFile.AlbumPath.FileExtention();
                        gifFile = realFileName.Replace("GIF?id=", "").Replace("&ext=GIF", "");
                    }
                    return IDevice.GetAssetsLibrary(gifFile);
                }
            }
        }
        /* Selection Tapped Event */
        void Tap_Selection_Tapped(object sender, EventArgs e)
        {
            // Marks the tapped row's radio and clears the others, then sets the audience flags and
            // recipients for the choice.
            Grid g = (Grid)sender;
            StackLayout g_Primary = (StackLayout)g.Parent;
            // Visits every row whose AutomationId contains "Selection", which covers the Everyone,
            // site and custom rows.
            foreach (Grid g_selections in g_Primary.Children.Where(w => w is Grid && w.AutomationId != null && w.AutomationId.Contains("Selection")))
            {
                foreach (Image img in g_selections.Children.Where(w => w is Image))
                {
                    if (img.ClassId == g.ClassId)
                    {
                        img.Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.radioSel.png");
                    }
                    else
                    {
                        img.Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.radio.png");
                    }
                }
            }

            // Any earlier recipients are dropped before the new choice is applied.
            l_Recipients.Clear();
            switch (g.ClassId)
            {
                case "Everyone":
                    btn_SelectRecipients.IsVisible = false;
                    FixPostToEveryone = true;
                    SendToEveryoneAtSite = false;
                    sv_RecipientsScroller.IsVisible = false;
                    break;
                case "Site":
                    {
                        btn_SelectRecipients.IsVisible = false;
                        FixPostToEveryone = false;
                        SendToEveryoneAtSite = true;
                        // The site audience is one recipient of type "Site" using the user's site
                        // id, or 0 when the user has none.
                        l_Recipients.Add(new Recipient()
                        {
                            Type = "Site",
                            Id = DataManager.MultiUser.SiteId.HasValue ? DataManager.MultiUser.SiteId.Value : 0
                        });
                        sv_RecipientsScroller.IsVisible = false;
                    }
                    break;
                // Custom starts empty, so publish opens the picker until recipients are added.
                case "Custom":
                    btn_SelectRecipients.IsVisible = true;
                    FixPostToEveryone = false;
                    SendToEveryoneAtSite = false;
                    sv_RecipientsScroller.IsVisible = true;
                    l_Recipients.Clear();
                    l_Filters.Clear();
                    lbl_Recipeints.Text = "";
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Media buttons exist only for their news type, so each is checked for null; btn_Publish,
        /// btn_SelectRecipients and e_Title are created for every type.
        /// </summary>
        void ToggleForm(bool Enabled)
        {
            btn_Publish.IsEnabled = Enabled;
            btn_SelectRecipients.IsEnabled = Enabled;
            if (btn_RemoveMedia != null)
            {
                btn_RemoveMedia.IsEnabled = Enabled;
            }
            if (btn_SelectImage != null)
            {
                btn_SelectImage.IsEnabled = Enabled;
            }
            if (btn_SelectVideo != null)
            {
                btn_SelectVideo.IsEnabled = Enabled;
            }
            e_Title.IsEnabled = Enabled;
            if (e_Caption != null)
            {
                e_Caption.IsEnabled = Enabled;
            }
            else 
            {
                // editorCaption gets the toggle when e_Caption is null.
                editorCaption.IsEnabled = Enabled;
            }
            if (e_Content != null)
            {
                e_Content.IsEnabled = Enabled;
            }
        }

        /// <summary>
        /// Uploads the whole file in one request named newsId + "_" + FileName + "." + extension,
        /// so news 42 with a jpg gives "42_" followed by the name and ".jpg", then tells the api
        /// the upload has ended.
        /// </summary>
        async void UploadFileApi(Bravatec.Xamarin.Forms.News_View nv)
        {
            // Files over 10,000,000 bytes get a connection warning, and the upload goes on after
            // it is dismissed.
            if (i_TotalBytesToUpload > 10000000)
            {
                await Application.Current.MainPage.DisplayAlert(HelperMethods.GetTranslationText("Notice", DataManager), "It is recommended to have a strong internet connection for uploading this file", HelperMethods.GetTranslationText("OK", DataManager));
            }
            try
            {
                await DataManager.api.UploadFile("/v1/misc/UploadFile?Container=newsmedia", RequestMethod.Post, l_BytesToUpload.ToArray(), i_NewsId.ToString(), i_NewsId + "_" + fileUpload.FileName + "." + s_UploadFileExtension, null, false);
                nv.NewsId = i_NewsId;
                // The file name and extension are sent as the item's content in the closing call.
                nv.NewsContent = fileUpload.FileName + "." + s_UploadFileExtension;
                (bool success, string content) = await DataManager.api.CallApiAsync<string>("/v1/news/EndNewsUpload", RequestMethod.Put, nv, null, false);
                // A non-blank response counts as success; a blank one or any exception shows an
                // error and pops the page.
                if (!string.IsNullOrWhiteSpace(content))
                {
                    PublishComplete();
                    return;
                }
                else
                {
                    await DisplayAlert(HelperMethods.GetTranslationText("Error", DataManager), "Error uploading file", "OK");
                    Navigation.PopAsync();
                }
            }
            catch (Exception)
            {
                await DisplayAlert(HelperMethods.GetTranslationText("Error", DataManager), "Error uploading file", "OK");
                Navigation.PopAsync();
            }
        }

        void PublishComplete()
        {
            // Runs on the main thread: refreshes the feed, picks the message from the recipient
            // count, adds a processing note for videos, pops this page and then calls Pop on the
            // parent create page.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    if (np_ParentNewsPage != null)
                    {
                        np_ParentNewsPage.RefreshNews();
                    }
                    string s_SuccessMessage = "";
                    if (i_TotalRecipients == 0)
                    {
                        s_SuccessMessage = HelperMethods.GetTranslationText("News published to the news feed", DataManager);
                    }
                    else
                    {
                        s_SuccessMessage = HelperMethods.GetTranslationText("News published to selected recipients", DataManager);
                    }
                    if (s_NewsType == "Video")
                    {
                        s_SuccessMessage += "\n\n" + HelperMethods.GetTranslationText("Your video will be available once it is processed; this may take a few minutes", DataManager);
                    }
                    await DisplayAlert(HelperMethods.GetTranslationText("News Published", DataManager), s_SuccessMessage, "OK");
                    await Navigation.PopAsync();
                    nc_ParentNewsCreatePage.Pop();
                }
                catch (Exception)
                {

                }
                // Sits after the try block, so sleep mode is turned back on even when a step above
                // throws.
                DependencyService.Get<ISettingsManager>().SetSleepMode(true);
            });
          }

        /// <summary>
        /// Checks run in order and stop at the first failure: audience, headline, then content for
        /// the news type; an unknown type passes once the first two hold.
        /// </summary>
        bool FormIsValid(bool ShowMessages)
        {
            if (l_Recipients.Count == 0 && !FixPostToEveryone)
            {
                // With no recipients and everyone not forced, the recipient picker opens along
                // with the alert.
                Navigation.PushAsync(new CustomSelectionPicker(DataManager, this, l_Recipients, l_Filters, false));
                DisplayAlert(HelperMethods.GetTranslationText("No Recipient", DataManager), HelperMethods.GetTranslationText("Please select one or more recipients", DataManager), "OK");
                return false;
            }
            if (string.IsNullOrWhiteSpace(e_Title.Text))
            {
                DisplayAlert(HelperMethods.GetTranslationText("No Headline", DataManager), HelperMethods.GetTranslationText("Please enter a headline", DataManager), "OK");
                return false;
            }
            switch (s_NewsType)
            {
                case "Text":
                    if (string.IsNullOrWhiteSpace(editorCaption.Text))
                    {
                        DisplayAlert(HelperMethods.GetTranslationText("No Content", DataManager), HelperMethods.GetTranslationText("Please enter some content", DataManager), "OK");
                        return false;
                    }
                    break;
                case "Image":
                    if (l_BytesToUpload.Count == 0)
                    {
                        DisplayAlert(HelperMethods.GetTranslationText("No Image Selected", DataManager), HelperMethods.GetTranslationText("Please select an image", DataManager), "OK");
                        return false;
                    }
                    break;
                case "Video":
                    if (l_BytesToUpload.Count == 0)
                    {
                        DisplayAlert(HelperMethods.GetTranslationText("No Video Selected", DataManager), HelperMethods.GetTranslationText("Please select a video", DataManager), "OK");
                        return false;
                    }
                    break;
                case "GIF":
                    if (l_BytesToUpload.Count == 0)
                    {
                        DisplayAlert(HelperMethods.GetTranslationText("No GIF Selected", DataManager), HelperMethods.GetTranslationText("Please select a GIF", DataManager), "OK");
                        return false;
                    }
                    break;
                default:
                    break;
            }
            return true;
        }

        /// <summary>
        /// Empties the recipients and the count label and makes the strip visible.
        /// </summary>
        internal void ClearRecipients()
        {
            l_Recipients.Clear();
            sv_RecipientsScroller.IsVisible = true;
            lbl_Recipeints.Text = "";
        }

        /// <summary>
        /// Adopts the given lists themselves, not copies; three recipients read "3 Recipients
        /// Selected", and none leaves the label blank.
        /// </summary>
        internal void AddRecipients(List<Recipient> l_SelectedRecipients, List<Recipient> l_SelectedFilters)
        {
            l_Recipients = l_SelectedRecipients;
            l_Filters = l_SelectedFilters;
            lbl_Recipeints.Text = l_SelectedRecipients.Count > 0 ? l_SelectedRecipients.Count.ToString() + " Recipients Selected" : "";
            sv_RecipientsScroller.IsVisible = true;
        }

        /// <summary>
        /// Recipient chips are matched by ClassId "Type-Id". Non-Grid children of the strip, such
        /// as the label added in the constructor, are skipped.
        /// </summary>
        internal void RemoveRecipient(Recipient RecipientInfo)
        {
            // Matches on both Id and Type; a recipient of type "MyStaff" with id 0 is looked for
            // as a chip with ClassId "MyStaff-0".
            Recipient RemoveRecipient = l_Recipients.FirstOrDefault(f => f.Id == RecipientInfo.Id && f.Type == RecipientInfo.Type);
            if (RemoveRecipient != null)
                l_Recipients.Remove(RemoveRecipient);
            Grid RemoveRecipientGrid = sl_Recipients.Children.OfType<Grid>().FirstOrDefault(f => f.ClassId == RecipientInfo.Type + "-" + RecipientInfo.Id.ToString());
            if (RemoveRecipientGrid != null)
                sl_Recipients.Children.Remove(RemoveRecipientGrid);
            if (sl_Recipients.Children.Count == 0)
            {
                sv_RecipientsScroller.IsVisible = false;
            }
        }

        /// <summary>
        /// Returns the first character of oldText that differs from newText at the same index. For
        /// "ab@c" and "abc" it returns '@'; for "abc" and "ab" it returns 'c'; when no index
        /// differs it returns a space.
        /// </summary>
        private char lastDeletedChar(string oldText, string newText)
        {
            char x = ' ';
            for (int i = 0; i < oldText.Length; i++)
            {
                if (newText.Length > i && oldText[i] == newText[i])
                {
                    continue;
                }
                else
                {
                    x = oldText[i];
                    break;
                };
            }
            return x;
        }

        #region Tags Functionality

        /// <summary>
        /// Builds a span carrying the colleague id and tagid around the encoded "@" name, stored
        /// once per colleague.
        /// </summary>
        void populateTags(commentUsers user)
        {
            string key = "<span data-muid=\"" + user.multiuserId.ToString() + "\" data-tagid=\"" + tagid.ToString() + "\" class=\"newsNewsTagCtr newsTagTextColour\">@" + System.Net.WebUtility.HtmlEncode(user.fullName) + "</span>";
            if (!tagsDictionary.ContainsKey(user.multiuserId))
            {
                tagsDictionary.Add(user.multiuserId,key);
            }
        }

        /// <summary>
        /// Runs only when query equals s_TagSearch; the api call runs on a worker thread, and the
        /// first six results feed both l_SelectableUsers and the picker.
        /// </summary>
        async void SearchUsersForTags(string query)
        {
            lbl_noResults.IsVisible = false;
            lbl_noResults.Text = "";

            // if the user has not typed anything in the time that it took to get results
            if (query == s_TagSearch)
            {
                try
                {
                    (bool success, List<MultiUserSummary> results) = await Task.Run(async () =>
                       await this.DataManager.api.CallApiAsync<List<MultiUserSummary>>(string.Format("/v1/misc/Search/MultiUsers?SearchTerm={0}&MultiId={1}", query, DataManager.MultiUser.MultiId), RequestMethod.Get, null, null, false));
                    if (success)
                    {
                        toTagDictionary = new Dictionary<int, string>();
                        foreach (MultiUserSummary user in results.Take(6))
                        {
                            l_SelectableUsers.Add(
                             new commentUsers()
                             {
                                 multiuserId = user.MultiUserId,
                                 fullName = user.FullName
                             });

                            // Name, position and site are joined with " - ", skipping blank parts,
                            // so a result with position "Role" and no site shows "Name - Role".
                            string value = user.FullName + ((user.Position != "" && user.Position != null) ? " - " + user.Position : "")
                                                    + ((user.SiteName != "" && user.SiteName != null) ? " - " + user.SiteName : "");
                            toTagDictionary.Add(user.MultiUserId, value);
                        } 
                    }
                    // An empty dictionary shows "No results found.", visible only while the picker
                    // is open.
                    if (toTagDictionary.Count == 0)
                    {
                        lbl_noResults.Text = "No results found.";
                        if (acp_toTagUsers.IsVisible)
                        {
                            lbl_noResults.IsVisible = true;
                            g_PeoplePicker.HeightRequest = 40;
                        }
                    }
                    Device.BeginInvokeOnMainThread(delegate ()
                    {
                        acp_toTagUsers.ItemSource = toTagDictionary;
                        if (toTagDictionary.Count > 0)
                        {
                            // The holder grows so the result list has room.
                            g_PeoplePicker.HeightRequest = Device.RuntimePlatform == Device.Android ? 300 : 150;
                        }
                    });
                    // After a 500 ms pause the scroll view centres the picker.
                    await Task.Delay(500);
                    Device.BeginInvokeOnMainThread(async delegate ()
                    {
                        await sv.ScrollToAsync(acp_toTagUsers, ScrollToPosition.Center, false);
                    });
                }
                catch (Exception)
                {
                    // Any failure reports an api fault for the search.
                    DataManager.APIFaultMessage("Misc/Search", null);
                }
            }
        }

        private string getFullContentWithTag(string content, List<Core.Models.Api.News.News_Tag> tags)
        {
            List<string> contentFixings = new List<string>();
            for (int tagsCount = 0; tagsCount < l_actualTags.Count; tagsCount++)
            {
                string tagName = System.Net.WebUtility.HtmlEncode(l_actualTags[tagsCount].tagText);
                string htmlTag = "<span data-muid=\"" + tags[tagsCount].Target_Id.ToString() + "\" data-tagid=\"" + tags[tagsCount].Tag_Id.ToString() + "\" class=\"newsNewTagCtr newsTagTextColour\">" + System.Net.WebUtility.HtmlEncode(tags[tagsCount].Name) + "</span>";
                int i = content.IndexOf(tagName);
                content = content.Remove(i, tagName.Length);
                content = content.Insert(i, htmlTag);
                contentFixings.Add(content.Substring(0, i + htmlTag.Length));
                content = content.Remove(0, i + htmlTag.Length);
            }
            string finalHtml = "";
            foreach (string finalBit in contentFixings)
            {
                finalHtml += finalBit;
            }
            finalHtml += content;
            return finalHtml;
        }

        /// <summary>
        /// Keeps each tag's start and end indices in step with the caption. With justAdded, tags
        /// that start where the newest tag was inserted, and every tag after the first such one,
        /// move right by the new tag's length; otherwise positions are rebuilt from the text. An
        /// exception leaves the list as it was at that point.
        /// </summary>
        public void orderActualTags(bool justAdded)
        {
            try 
            {
                string oldContent = editorCaption.Text; // l_actualtags contain old values

                List<tagPos> o_TagPos = new List<tagPos>();
                int foundTagsLength = 0; //this is accumulated to substract from index in the oldText 
                if (justAdded)
                {
                    taggedUser lastAdded = l_actualTags.Last();
                    bool readjust = false;
                    for (int i = 0; i < l_actualTags.Count - 1; i++)
                    {
                        if (readjust)
                        {
                            l_actualTags[i].s_pos = l_actualTags[i].s_pos + lastAdded.tagText.Length;
                            l_actualTags[i].e_pos = l_actualTags[i].e_pos + lastAdded.tagText.Length;
                        }
                        
                        if (lastAdded.s_pos == l_actualTags[i].s_pos)
                        {
                            l_actualTags[i].s_pos = l_actualTags[i].s_pos+lastAdded.tagText.Length;
                            l_actualTags[i].e_pos = l_actualTags[i].e_pos+ lastAdded.tagText.Length;
                            readjust = true;
                        }
                        
                    }
                }
                else
                {
                    // Sorted by start index and numbered from 1 before positions are rebuilt.
                    if (l_actualTags.Count > 1)
                    {
                        l_actualTags = l_actualTags.OrderBy(o => o.s_pos).ToList(); // this is here, because if multiple users at the same time are added it can bring problems
                        for (int j = 0; j < l_actualTags.Count; j++)
                        {
                            l_actualTags[j].order = j + 1;
                        }
                    }
                    // Each tag still in the text is found by its first occurrence in the part not
                    // yet scanned. For "x @A y @B", "@A" is at 2; cutting "x @A" leaves " y @B",
                    // where "@B" is at 3, plus the 4 characters cut, so 7.
                    foreach (taggedUser tag in l_actualTags)
                    {
                        if (editorCaption.Text.Contains(tag.tagText))
                        {
                            int index = oldContent.IndexOf(tag.tagText); // might wanna handle cases of duplication here
                            o_TagPos.Add(new tagPos()
                            {
                                pos = index + foundTagsLength,
                                tagText = tag.tagText,
                            });
                            oldContent = oldContent.Remove(0, index + tag.tagText.Length);
                            foundTagsLength = foundTagsLength + index + tag.tagText.Length;
                        }
                    }
                    // Positions go to tags by list index, with the end one past the last
                    // character: 2 to 4 and 7 to 9 in the example above.
                    for (int z = 0; z < o_TagPos.Count; z++)
                    {
                        l_actualTags[z].s_pos = o_TagPos[z].pos;
                        l_actualTags[z].e_pos = o_TagPos[z].pos + o_TagPos[z].tagText.Length;
                    }
                }

                // Final sort by start index and renumbering from 1.
                if (l_actualTags.Count > 1)
                {
                    l_actualTags = l_actualTags.OrderBy(o => o.s_pos).ToList();
                    for (int t = 0; t < l_actualTags.Count; t++)
                    {
                        l_actualTags[t].order = t + 1;
                    }
                }
                
            }
            catch(Exception)
            {

            }
        }

        private void removeTag(string oldText, string newText, bool midText)
        {
            // When user wants to backspace on a tag
            if (l_actualTags != null || l_actualTags.Count >= 1)
            {
                int cursor = position;
                int toRemove = -1;
                string possibleTag = newText.Substring(position);
                // look where tags are starting in the newText
                List<tagPos> c_TagPos = new List<tagPos>();
                // Each tag's range is taken from its first occurrence in oldText.
                foreach(taggedUser tgsr in l_actualTags)
                {
                    if (oldText.Contains(tgsr.tagText))
                    {
                        int index = oldText.IndexOf(tgsr.tagText);
                        c_TagPos.Add(new tagPos()
                        {
                            pos = index,
                            tagText = tgsr.tagText,
                        });
                    }
                }
                if (c_TagPos.Count >= 1)
                {
                    for (int j = 0; j < c_TagPos.Count; j++)
                    {
                        int s_pos = c_TagPos[j].pos;
                        int e_pos = c_TagPos[j].pos + c_TagPos[j].tagText.Length;
                        if (cursor >= s_pos && cursor < e_pos)
                        {
                            toRemove = j;
                            // These assignments happen while EditorCaption_TextChanged is
                            // detached, so they do not trigger it again.
                            editorCaption.Text = oldText;
                            if (oldText.Length - newText.Length > 1)
                            {
                                editorCaption.Text = oldText.Remove(s_pos, c_TagPos[j].tagText.Length-1);
                            }
                            if (!midText)
                            {
                                editorCaption.Text = oldText.Remove(s_pos, c_TagPos[j].tagText.Length);
                            }
                            else
                            {
                                editorCaption.Text = oldText.Remove(s_pos, Math.Min(c_TagPos[j].tagText.Length + 1, oldText.Length - s_pos));
                            }
                        }
                    }
                }
                // Remove it from l_actualTags
                if (toRemove != -1)
                {
                    // The removed tag leaves the list and the rest are renumbered from 1.
                    l_actualTags.Remove(l_actualTags[toRemove]);
                    if (l_actualTags.Count > 0)
                    {
                        for (int y = 0; y < l_actualTags.Count; y++)
                        {
                            l_actualTags[y].order = y + 1;
                        }
                    }
                }
            }
        }

        
        /// <summary>
        /// Colleague id and full name taken from a search result.
        /// </summary>
        class commentUsers
        {
            public int multiuserId;
            public string fullName;
        }

        /// <summary>
        /// A tag in the caption: "@" plus the name, the colleague id, its order (numbered from 1
        /// after reordering), and its start and end indices in the caption.
        /// </summary>
        class taggedUser
        {
            public string tagText;
            public int multiuserId;
            public int order;
            public int s_pos;
            public int e_pos;
        }
        /// <summary>
        /// Scratch pair of a tag's text and the index where it was found.
        /// </summary>
        class tagPos
        {
            public int pos;
            public string tagText;
        }

        #endregion
    }
}
