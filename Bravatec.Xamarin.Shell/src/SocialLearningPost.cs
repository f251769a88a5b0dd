/*
 * Builds a form page where a user enters a title, description, category and tags, can attach one
 * image or one video, and posts the result through the app's API. The constructor lays out every
 * control in display order and wires the handlers. The category list is fetched asynchronously
 * into the picker. Picking media fills l_BytesToUpload, s_UploadFileExtension and fileUpload; the
 * clear icon resets them and the post button reads them. Posting validates the form and locks the
 * controls. UploadFileApi then creates the record, uploads any file under the returned id,
 * finalizes it and returns to the parent page, or restores the form on failure.
 */
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using Bravatec.Xamarin.Shell.Controllers;
using ExifLib;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class SocialLearningPost : MenuContainerPage
    {
        DataManager DataManager;

        /// <summary>
        /// Category names from the API, sorted. Picker item i maps to l_Categories[i - 1] because
        /// picker index 0 holds the placeholder entry.
        /// </summary>
        List<string> l_Categories = new List<string>();
        /// <summary>
        /// Bytes of the selected image or video. An empty list means a text-only post, which
        /// FormIsValid accepts only when a description is present.
        /// </summary>
        List<byte> l_BytesToUpload = new List<byte>();
        /// <summary>
        /// The value "text" marks that no media is attached. It is sent as the record's FileType,
        /// and in UploadFileApi it lets a post succeed without an end-of-upload response.
        /// </summary>
        string s_UploadFileExtension = "text";

        /// <summary>
        /// Parent page whose context flag and pending draw list are updated after a successful
        /// post.
        /// </summary>
        SocialLearning p_ParentPage;

        Entry e_Title;
        Entry e_Tags;
        Editor e_Description;
        Button btn_Upload;
        Button btn_Select_Image;
        Button btn_Select_Video;
        Label lbl_Status;
        StackLayout sl_Status;
        PickerExtended p_Category;
        /// <summary>
        /// Shared by all instances. When it equals 2 at the end of a successful post, the
        /// completion message gains a note about video processing and the value is reset to 0.
        /// </summary>
        public static int SelectedItem = 0;
        /// <summary>
        /// Null whenever no media is attached. UploadFileApi uploads a file and calls EndUserUpload
        /// only when this is set.
        /// </summary>
        FileUpload fileUpload;

        /// <summary>
        /// Resolved from the DependencyService on first use and cached in _overlayController for
        /// later calls.
        /// </summary>
        public ILoadingOverlayControl OverlayController => _overlayController ?? (_overlayController = DependencyService.Get<ILoadingOverlayControl>());
        private ILoadingOverlayControl _overlayController;

        int i_CurrentChunkNo = 0;
        int i_TotalBytesToUpload = 0;
        int i_UploadId = 0;
        int i_UploadChunkSize = 45 * 1024;

        /// <summary>
        /// Reads every colour, font and size from DataManager.Options. The category fetch starts
        /// only after the picker exists, because it adds items to that picker.
        /// </summary>
        public SocialLearningPost(DataManager dataManager, SocialLearning ParentPage) : base(false)
        {
            DataManager = dataManager;
            p_ParentPage = ParentPage;

            Title = "Post Item";
            BackgroundColor = DataManager.Options.PageBackground;
            NavigationPage.SetHasBackButton(this, DataManager.Options.ShowNavbarButtons);
            NavigationPage.SetHasNavigationBar(this, DataManager.Options.ShowNavBarMenu);
            if (DataManager.Options.BackgroundImage != null)
            {
                this.BackgroundImageSource = DataManager.Options.BackgroundImage;
            }

            // MainLayout uses a spacing of 1, so transparent boxes of this height are added to
            // separate the sections.
            double SectionSpacing = 12;
            StackLayout MainLayout = new StackLayout { Padding = 10, Spacing = 1 };

            MainLayout.Children.Add(new Label
            {
                Text = "Post your own 'Social Learning' item.",
                TextColor = DataManager.Options.AlternativeColorTextDarkBG,
                FontSize = dataManager.Options.SecondaryTextSize,
                FontFamily = dataManager.Options.TextFamily
            });

            MainLayout.Children.Add(new BoxView { BackgroundColor = Color.Transparent, HeightRequest = SectionSpacing });

            // The red asterisk marks a field that FormIsValid requires before anything is sent.
            MainLayout.Children.Add(new Label
            {
                FormattedText = new FormattedString { Spans = { new Span { Text = "* ", ForegroundColor = Color.Red }, new Span { Text = "Title..." } } },
                TextColor = DataManager.Options.AlternativeColorTextDarkBG,
                FontSize = dataManager.Options.PrimaryTextSize,
                FontFamily = dataManager.Options.TextFamily
            });

            e_Title = new Entry()
            {
                PlaceholderColor = DataManager.Options.PlaceholderTextColour,
                BackgroundColor = DataManager.Options.SearchBar,
                TextColor = DataManager.Options.DarkText,
                Placeholder = "Title",
                MaxLength = 499,
                FontSize = dataManager.Options.PrimaryTextSize,
                FontFamily = dataManager.Options.TextFamily,
                AutomationId = "scl_New_TitleEntry"
            };
            MainLayout.Children.Add(e_Title);

            MainLayout.Children.Add(new BoxView { BackgroundColor = Color.Transparent, HeightRequest = SectionSpacing });

            MainLayout.Children.Add(new Label
            {
                Text = "Description...",
                TextColor = DataManager.Options.AlternativeColorTextDarkBG,
                FontSize = dataManager.Options.PrimaryTextSize,
                FontFamily = dataManager.Options.TextFamily
            });

            // The editor's MaxLength and the counter label share this limit so they always agree.
            int MaxCount = 999;
            e_Description = new Editor()
            {
                HeightRequest = 75,
                TextColor = DataManager.Options.DarkText,
                BackgroundColor = DataManager.Options.EditorBackgroundColor,
                MaxLength = MaxCount,
                FontSize = dataManager.Options.PrimaryTextSize,
                FontFamily = dataManager.Options.TextFamily,
                AutomationId = "scl_New_DescEntry"
            };

            Label lbl_CountLeft = new Label
            {
                Text = MaxCount + " characters left",
                TextColor = DataManager.Options.AlternativeColorTextDarkBG,
                FontSize = dataManager.Options.SmallTextSize,
                HorizontalOptions = LayoutOptions.End,
                FontFamily = dataManager.Options.TextFamilyLight
            };
            // Recomputes the remaining count on each change. For example, 12 characters typed
            // gives 999 - 12 = 987 characters left.
            e_Description.TextChanged += (object sender, TextChangedEventArgs e) =>
            {
                int i = MaxCount - e_Description.Text.Length;
                lbl_CountLeft.Text = i + " characters left";
            };
            MainLayout.Children.Add(e_Description);
            MainLayout.Children.Add(lbl_CountLeft);

            MainLayout.Children.Add(new BoxView { BackgroundColor = Color.Transparent, HeightRequest = SectionSpacing });

            MainLayout.Children.Add(new Label
            {
                FormattedText = new FormattedString { Spans = { new Span { Text = "* ", ForegroundColor = Color.Red }, new Span { Text = "Category..." } } },
                TextColor = DataManager.Options.AlternativeColorTextDarkBG,
                FontSize = dataManager.Options.PrimaryTextSize,
                FontFamily = dataManager.Options.TextFamily
            });

            // The background depends on the platform and, on iOS, on whether the requested theme
            // is dark or light. Other platforms get one fixed colour.
            p_Category = new PickerExtended()
            {
                Title = "Category",
                BackgroundColor = Device.RuntimePlatform == "iOS" ? AppInfo.RequestedTheme == AppTheme.Dark ? Color.FromHex("686868") : Color.White : Color.FromHex("F2F2F2"),
                FontSize = 14,
                PlaceholderTextColor = DataManager.Options.PlaceholderTextColour,
                TextColor = Color.Black,
                AutomationId = "scl_New_CatPicker"
            };
            MainLayout.Children.Add(p_Category);
            // Called without awaiting, so the picker starts empty and fills in when the API
            // answers.
            GetUserUploadCategories();

            MainLayout.Children.Add(new BoxView { BackgroundColor = Color.Transparent, HeightRequest = SectionSpacing });

            MainLayout.Children.Add(new Label
            {
                Text = "Tags (keywords, separated by commas e.g. 'bar,beer,serve')...",
                TextColor = DataManager.Options.AlternativeColorTextDarkBG,
                FontSize = dataManager.Options.PrimaryTextSize,
                FontFamily = dataManager.Options.TextFamily
            });

            // Tags are sent as one comma-separated string; nothing on this page splits or trims
            // them.
            e_Tags = new CustomEntry()
            {
                PlaceholderColor = DataManager.Options.PlaceholderTextColour,
                BackgroundColor = DataManager.Options.SearchBar,
                TextColor = DataManager.Options.DarkText,
                Placeholder = "Tags",
                Keyboard = Keyboard.Create(KeyboardFlags.None),
                MaxLength = 499,
                FontSize = dataManager.Options.PrimaryTextSize,
                FontFamily = dataManager.Options.TextFamily,
                AutomationId = "scl_New_TagsEntry"
            };
            MainLayout.Children.Add(e_Tags);

            MainLayout.Children.Add(new BoxView { BackgroundColor = Color.Transparent, HeightRequest = SectionSpacing });

            MainLayout.Children.Add(new BoxView { BackgroundColor = Color.Transparent, HeightRequest = SectionSpacing });

            // Two equal star columns give the image and video buttons the same width.
            Grid GridMediaControls = new Grid { Padding = 0, ColumnSpacing = 5 };
            GridMediaControls.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            GridMediaControls.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            btn_Select_Image = new BackgroundButton()
            {
                Text = "Select Image",
                BackgroundColor = DataManager.Options.ButtonBackground,
                TextColor = DataManager.Options.ButtonText,
                FontSize = DataManager.Options.PrimaryTextSize,
                FontAttributes = FontAttributes.Bold,
                FontFamily = DataManager.Options.TextFamily,
                CornerRadius = DataManager.Options.MainButtonBorders,
                AutomationId = "scl_New_SelectImgBtn"
            };
            btn_Select_Image.Clicked += async (object sender, EventArgs e) =>
            {
                // Item2 of the returned tuple is the picked file. If it is null, an alert is shown
                // and any earlier selection stays as it was.
                var File = await MediaController.GetPhotoFromUserAction(dataManager);
                if (File.Item2 == null)
                {
                    await DisplayAlert("Notice", "Please select a photo", "Close");
                    return;
                };
                fileUpload = new FileUpload();

                // Reads the whole file into memory from its path through the platform file storage
                // service.
                var bytes = DependencyService.Get<Shell.Classes.Interfaces.IFileStorage>().ReadAllBytes(File.Item2.Path);
                byte[] b;

                // If EXIF reading throws, for example on a file without JPEG EXIF data, the
                // orientation keeps its default value and the default branch applies.
                ExifOrientation orientation = default(ExifOrientation);
                try
                {
                    orientation = ExifReader.ReadJpeg(new System.IO.MemoryStream(bytes)).Orientation;
                }
                catch (Exception)
                {
                }
                // Maps the EXIF orientation to the angle passed to the image manipulator:
                // LeftBottom gives 270, BottomRight gives 180, RightTop gives 90, and TopLeft or
                // any other value gives 0.
                switch (orientation)
                {
                    case ExifOrientation.TopLeft:
                        b = DependencyService.Get<Shell.Classes.Interfaces.IImageManipulator>().RotateFromBytes(bytes, 0);
                        break;
                    case ExifOrientation.LeftBottom:
                        b = DependencyService.Get<Shell.Classes.Interfaces.IImageManipulator>().RotateFromBytes(bytes, 270);
                        break;
                    case ExifOrientation.BottomRight:
                        b = DependencyService.Get<Shell.Classes.Interfaces.IImageManipulator>().RotateFromBytes(bytes, 180);
                        break;
                    case ExifOrientation.RightTop:
                        b = DependencyService.Get<Shell.Classes.Interfaces.IImageManipulator>().RotateFromBytes(bytes, 90);
                        break;
                    default:
                        b = DependencyService.Get<Shell.Classes.Interfaces.IImageManipulator>().RotateFromBytes(bytes, 0);
                        break;
                }
                // An empty result from the manipulator falls back to the original file bytes, so
                // the image is still attached without rotation.
                if (b.Length == 0)
                {
                    b = bytes;
                }

                using (System.IO.MemoryStream ms = new System.IO.MemoryStream(b))
                {
                    // The picked path's extension becomes the FileType stored on the post record
                    // when Post Item is pressed.
                    s_UploadFileExtension = File.Item2.Path.FileExtention("jpg");
                    // fileUpload receives this same list instance. Clearing l_BytesToUpload
                    // therefore also empties fileUpload.BytesToUpload, although the clear icon
                    // drops fileUpload anyway.
                    l_BytesToUpload = ms.ToArray().ToList<byte>();
                    fileUpload = new FileUpload
                    {
                        BytesToUpload = l_BytesToUpload,
                        FileName = "MobileUpload",
                        FileExtention = File.Item2.Path.FileExtention("mp4")
                    };
                    this.DataManager.RecordActivity(34, "News Add - Image Selected");
                    lbl_Status.Text = "Image Selected";
                    sl_Status.IsVisible = true;
                    btn_Upload.IsVisible = true;
                    // The picked file is disposed once its bytes have been copied; everything
                    // after this reads l_BytesToUpload.
                    File.Item2.Dispose();
                };

                // The using block always sets this label, so reaching here disables both pickers.
                // Only one media item can be attached until the clear icon re-enables them.
                if (lbl_Status.Text == "Image Selected")
                {
                    btn_Select_Video.IsEnabled = false;
                    btn_Select_Image.IsEnabled = false;
                }
                else
                {
                    btn_Select_Video.IsEnabled = true;
                    btn_Select_Image.IsEnabled = true;
                }
            };


            btn_Select_Video = new BackgroundButton()
            {
                Text = "Select Video",
                BackgroundColor = DataManager.Options.ButtonBackground,
                TextColor = DataManager.Options.ButtonText,
                FontSize = DataManager.Options.PrimaryTextSize,
                FontAttributes = FontAttributes.Bold,
                FontFamily = DataManager.Options.TextFamily,
                CornerRadius = DataManager.Options.MainButtonBorders,
                AutomationId = "scl_New_SelectVidBtn"
            };
            btn_Select_Video.Clicked += async (object sender, EventArgs e) =>
            {
                // Follows the same flow as the image handler but skips EXIF rotation: the file
                // stream is copied whole into memory.
                var File = await MediaController.GetVideoFromUserAction(dataManager);
                if (File.Item2 == null)
                {
                    await DisplayAlert("Notice", "Please select a video", "Close");
                    return;
                };
                fileUpload = new FileUpload();
                using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                {
                    File.Item2.GetStream().CopyTo(ms);
                    // The record's FileType is fixed to mp4 for every video, while the uploaded
                    // file name takes the path's own extension.
                    s_UploadFileExtension = "mp4";
                    l_BytesToUpload = ms.ToArray().ToList<byte>();
                    fileUpload = new FileUpload
                    {
                        BytesToUpload = l_BytesToUpload,
                        FileName = "MobileUpload",
                        FileExtention = File.Item2.Path.FileExtention("mp4")
                    };
                    this.DataManager.RecordActivity(34, "News Add - Video Selected");
                    lbl_Status.Text = "Video Selected";
                    sl_Status.IsVisible = true;
                    btn_Upload.IsVisible = true;
                    File.Item2.Dispose();
                };

                // The label was just set inside the using block, so both pickers end up disabled
                // here.
                if (lbl_Status.Text == "Video Selected")
                {
                    btn_Select_Video.IsEnabled = false;
                    btn_Select_Image.IsEnabled = false;
                }
                else
                {
                    btn_Select_Video.IsEnabled = true;
                    btn_Select_Image.IsEnabled = true;
                }
            };
            Grid.SetColumn(btn_Select_Image, 0);
            Grid.SetColumnSpan(btn_Select_Image, 1);
            Grid.SetColumn(btn_Select_Video, 1);
            Grid.SetColumnSpan(btn_Select_Video, 1);
            GridMediaControls.Children.Add(btn_Select_Image);
            GridMediaControls.Children.Add(btn_Select_Video);

            MainLayout.Children.Add(GridMediaControls);
            MainLayout.Children.Add(new BoxView { BackgroundColor = Color.Transparent, HeightRequest = SectionSpacing });

            // Hidden until media is chosen. It then shows the status text next to a cross icon
            // that removes the selection.
            sl_Status = new StackLayout { IsVisible = false, Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.CenterAndExpand, Spacing = 5 };
            var ImageEarthLogo = new Image
            {
                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.CrossGrey.png"),
                WidthRequest = 20,
                HeightRequest = 20,
                AutomationId = "scl_New_ClearSearch"
            };
            // Tapping the cross undoes a media selection. It hides the status row, re-enables both
            // pickers, empties the bytes, restores the "text" marker and drops fileUpload, so the
            // next post is text-only.
            var GestureImageEarthLogo = new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    sl_Status.IsVisible = false;
                    btn_Select_Image.IsEnabled = true;
                    btn_Select_Video.IsEnabled = true;
                    l_BytesToUpload.Clear();
                    s_UploadFileExtension = "text";
                    fileUpload = null;
                })
            };
            ImageEarthLogo.GestureRecognizers.Add(GestureImageEarthLogo);
            lbl_Status = new Label { TextColor = DataManager.Options.DarkText, FontSize = dataManager.Options.PrimaryTextSize, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, FontFamily = dataManager.Options.TextFamily };
            sl_Status.Children.Add(lbl_Status);
            sl_Status.Children.Add(ImageEarthLogo);
            MainLayout.Children.Add(sl_Status);
            MainLayout.Children.Add(new BoxView { BackgroundColor = Color.Transparent, HeightRequest = SectionSpacing });

            // Disabled from the start in sample app view, so no post can be sent from there.
            btn_Upload = new BackgroundButton
            {
                IsEnabled = !dataManager.Options.SampleAppView,
                Text = "Post Item",
                IsVisible = true,
                BackgroundColor = DataManager.Options.ButtonBackground,
                TextColor = DataManager.Options.ButtonText,
                FontSize = dataManager.Options.PrimaryTextSize,
                FontFamily = dataManager.Options.TextFamily,
                CornerRadius = DataManager.Options.MainButtonBorders,
                AutomationId = "scl_New_PostItemBtn"
            };
            btn_Upload.Clicked += (object sender, EventArgs e) =>
            {
                // Nothing is locked or sent unless the title, the category, and the
                // media-or-description checks all pass.
                if (FormIsValid(true))
                {
                    // Sleep mode is switched off for the length of the upload and switched back on
                    // when the post completes or the server does not accept it.
                    DependencyService.Get<ISettingsManager>().SetSleepMode(false);
                    this.DataManager.RecordActivity(34, "Social Learning - Post Item - Begin Upload");

                    // Inputs stay locked for the whole upload. ShowUploadFailed unlocks them
                    // again, while success pops the page instead.
                    btn_Select_Image.IsEnabled = false;
                    btn_Select_Video.IsEnabled = false;
                    OverlayController.ShowOverlay();
                    OverlayController.ChangeOverlayText("Uploading Post");
                    btn_Upload.IsEnabled = false;
                    e_Title.IsEnabled = false;
                    e_Description.IsEnabled = false;

                    // Records the byte count of the selected media, which is 0 for a text-only
                    // post.
                    i_TotalBytesToUpload = l_BytesToUpload.Count;

                    // Category subtracts 1 from the picker index to skip the placeholder, so
                    // picker index 3 gives l_Categories[2]; FormIsValid ensures the index is at
                    // least 1. FileType has its dots removed, so ".jpg" becomes "jpg".
                    UploadFileApi(new UserUploads
                    {
                        MultiUserId = dataManager.MultiUser.MultiUserId,
                        Title = e_Title.Text,
                        Category = l_Categories[p_Category.SelectedIndex - 1],
                        Tags = !string.IsNullOrWhiteSpace(e_Tags.Text) ? e_Tags.Text : "",
                        FileType = s_UploadFileExtension.Replace(".", ""),
                        Description = !string.IsNullOrWhiteSpace(e_Description.Text) ? e_Description.Text : "",
                        UploadEndDate = DateTime.Now
                    });
                }
            };
            MainLayout.Children.Add(btn_Upload);

            // With a page background image, the layout sits over an aspect-filled image inside a
            // grid, with no ScrollView. Otherwise the layout is wrapped in a ScrollView.
            if (dataManager.Options.PageBackgroundImageSource != null)
            {
                var grid = new Grid();
                grid.Children.Add(new Image
                {
                    Source = dataManager.Options.PageBackgroundImageSource,
                    Aspect = Aspect.AspectFill,
                });
                grid.Children.Add(MainLayout);
                Content = grid;
            }
            else
            {
                Content =
                new ScrollView
                {
                    Content = MainLayout
                };
            }
        }

        /// <summary>
        /// Fills the picker with a placeholder at index 0 followed by the sorted names. For
        /// example, "Bar" and "Admin" become placeholder, Admin, Bar. On failure only an alert is
        /// shown and the picker stays empty, so FormIsValid can never pass its category check.
        /// </summary>
        async void GetUserUploadCategories()
        {
            var ApiCall = await DataManager.api.CallApiAsync<List<string>>("/v1/misc/UserUploadCategories");
            bool success = ApiCall.Item1;
            var response = ApiCall.Item2;
            if (success)
            {
                l_Categories = response.OrderBy(o => o).ToList<string>();
                p_Category.Items.Add("-- Please Select --");
                foreach (var item in l_Categories)
                {
                    p_Category.Items.Add(item);
                }
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("Error", "Something went wrong", "OK");
                });
            }
        }

        /// <summary>
        /// Checks in order and stops at the first failure with an alert. The title must be
        /// non-blank, and a real category must be chosen: index 0 is the placeholder and -1 means
        /// nothing is selected. Finally there must be either attached media or a non-blank
        /// description.
        /// </summary>
        private bool FormIsValid(bool ShowMessages)
        {
            if (string.IsNullOrWhiteSpace(e_Title.Text)){
                DisplayAlert("Please enter a title", "", "OK");
                return false;
            }

            if (p_Category.SelectedIndex < 1)
            {
                DisplayAlert("Please select a category", "", "OK");
                return false;
            }

            // A post may carry media, a description, or both, but not neither.
            if (l_BytesToUpload == null || l_BytesToUpload.Count == 0)
            {
                if (string.IsNullOrWhiteSpace(e_Description.Text))
                {
                    DisplayAlert("Please attach a media item or write a description", "", "OK");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Restores the form on the main thread after the server rejects the post. It hides the
        /// overlay, unlocks the fields, turns sleep mode back on and shows a generic error.
        /// </summary>
        private void ShowUploadFailed()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                OverlayController.HideOverlay();
                btn_Upload.IsEnabled = true;
                e_Title.IsEnabled = true;
                e_Description.IsEnabled = true;
                // A visible status row means media is still attached, so the pickers stay disabled
                // to keep one media item per post.
                btn_Select_Image.IsEnabled = !sl_Status.IsVisible;
                btn_Select_Video.IsEnabled = !sl_Status.IsVisible;
                DependencyService.Get<ISettingsManager>().SetSleepMode(true);
                DisplayAlert("Error", "Something went wrong", "OK");
            });
        }
        
        /// <summary>
        /// Runs the post as up to three calls. First it POSTs the record to get its id. Then it
        /// uploads the bytes into the social container under the name "{id}.{ext}". Finally it PUTs
        /// EndUserUpload with the id and type. Without media only the first call is made.
        /// </summary>
        async void UploadFileApi(UserUploads userUploads)
        {
            string sr = "";
            int UploadsId = 0;

            try
            {
                var ApiCallUpload = await DataManager.api.CallApiAsync<int>("/v1/misc/UserUpload", RequestMethod.POST, userUploads);
                UploadsId = ApiCallUpload.Item2;
                // An id of 0 or less stops the flow, restores the form and shows an error
                // message.
                if (UploadsId > 0)
                {
                    if (fileUpload != null)
                    {
                        // For id 57 and extension ".mp4", the file is sent as "57.mp4", with the
                        // id string also passed alongside the bytes.
                        await DataManager.api.UploadFile(string.Format("/v1/misc/UploadFile?Container=social"), RequestMethod.POST, fileUpload.BytesToUpload.ToArray(), UploadsId.ToString(), string.Format("{0}.{1}", UploadsId, fileUpload.FileExtention.Replace(".", "")));
                        var ApiCallEndUserUpload = await DataManager.api.CallApiAsync<string>(string.Format("/v1/misc/EndUserUpload?Id={0}&FileType={1}", UploadsId, fileUpload.FileExtention.Replace(".", "")), RequestMethod.PUT);
                        sr = ApiCallEndUserUpload.Item2;
                    }

                    // The post counts as successful when EndUserUpload returned a non-blank
                    // string. A text-only post also succeeds, because no file calls run and sr
                    // stays empty.
                    if (!string.IsNullOrWhiteSpace(sr) || s_UploadFileExtension == "text")
                    {
                        // The completion steps touch the overlay, the parent page and navigation,
                        // so they are queued onto the main thread.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            try
                            {
                                OverlayController.HideOverlay();
                                // Marks the parent page's context as changed and clears its
                                // pending draw list before this page is popped.
                                p_ParentPage.ChildContextChanged = true;
                                p_ParentPage.l_PendingItemsToDraw.Clear();
                                Navigation.PopAsync();
                            }
                            catch (Exception)
                            {
                                // If a step above throws, the overlay is still hidden; the sleep
                                // mode reset and the alert below run in either case.
                                OverlayController.HideOverlay();
                            }
                            DependencyService.Get<ISettingsManager>().SetSleepMode(true);
                            string s = "Your post has been submitted for approval.";
                            // Any multi-level configuration entry with key id 222 and value "1"
                            // changes the message from approval pending to plain submission.
                            if(this.DataManager.MultiUser.GenericConfigMultiLevel.Count(c => c.Generic_Configuration_Key_Id == 222 && c.Value == "1") > 0)
                            {
                                s = "Your post has been submitted.";
                            }
                            // For example, SelectedItem 2 appends the processing note and resets
                            // the value to 0, so the next post does not repeat the note.
                            if(SelectedItem == 2)
                            {
                                s += "\n\nYour video will be available once it is processed; this may take a few minutes.";
                                SelectedItem = 0;
                            }
                            DisplayAlert("Upload Complete", s, "OK");
                        });
                    }
                    else
                    {
                        ShowUploadFailed();
                    }
                }
                else
                {
                    ShowUploadFailed();
                }
            }
            catch (Exception e)
            {
                // Any exception from the calls hides the overlay, leaves the page and shows the
                // exception message under a translated "Error" title.
                Device.BeginInvokeOnMainThread(() =>
                {
                    OverlayController.HideOverlay();
                    Navigation.PopAsync();
                    DisplayAlert(HelperMethods.GetTranslationText("Error", this.DataManager), e.Message, "OK");
                });
            }
        }
    }
}
