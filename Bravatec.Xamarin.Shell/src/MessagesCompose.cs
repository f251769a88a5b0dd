using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Controls;
using Bravatec.Xamarin.Forms.Menu;
using Bravatec.Xamarin.Shell.Controllers;
using Bravatec.Xamarin.Shell.Controls.Legacy;
using FFImageLoading.Svg.Forms;
using Plugin.Media.Abstractions;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// Messages compose.
    /// </summary>
    public class MessagesCompose : MenuContainerPage
    {
        /// <summary>
        /// The data manager object
        /// </summary>
        private readonly DataManager DataManager;

        /// <summary>
        /// Scroller for the assigned
        /// </summary>
        private readonly ScrollView sv_RecipientsScroller;
        /// <summary>
        /// The sl recipients.
        /// </summary>
        private readonly StackLayout sl_Recipients;

        /// <summary>
        /// The sv body.
        /// </summary>
        private readonly ScrollView sv_Body = new ScrollView();


        /// <summary>
        /// The l recipients.
        /// </summary>
        private readonly List<Recipient> l_Recipients = new List<Recipient>();

        /// <summary>
        /// filesUploads objects
        /// </summary>
        private List<FileUpload> fileUploads = new List<FileUpload>();

        /// <summary>
        /// The bt attach picture.
        /// </summary>
        private readonly BackgroundButton btn_AttachDocuments;

        /// <summary>
        /// The bt send.
        /// </summary>
        private readonly BackgroundButton btn_Send;

        /// <summary>
        /// The tap more.
        /// </summary>
        private TapGestureRecognizer tap_More = new TapGestureRecognizer();

        /// <summary>
        /// The e subject.
        /// </summary>
        private readonly Entry e_Subject;

        /// <summary>
        /// The e body.
        /// </summary>
        private readonly Editor e_Body;



        /// <summary>
        /// The m parent messages page.
        /// </summary>
        private readonly DrawMessages m_ParentMessagesPage;

        /// <summary>
        /// The parent view onject.
        /// </summary>
        private readonly GetMultiUserMessagesResult m_MessageInfo;


        private readonly ISettingsManager ism;

        /// <summary>
        /// The recipient dictionary.
        /// </summary>
        private Dictionary<int, string> recipientDictionary = new Dictionary<int, string>();

        /// <summary>
        /// The message pane type.
        /// </summary>
        private readonly MessageType _messageType;

        /// <summary>
        /// A panel reference for where to attach any images to.
        /// </summary>
        private readonly StackLayout _attachedImages;

        /// <summary>
        /// The activity indicator recipient.
        /// </summary>
        private ActivityIndicator ai_Recipient;

        /// <summary>
        /// Flag representing if we are currently in the process of uploading any message attachments
        /// </summary>
        private bool isUploading;

        /// <summary>
        /// Contains the encoded message.
        /// </summary>
        private string _messageBodyContent;

        /// <summary>
        /// The current file being uploaded.
        /// </summary>
        private FileUpload _currentFileUpload;

        /// <summary>
        /// The id of the sent message, used for its attachments
        /// </summary>
        private int? _messageId;

        /// <summary>
        /// Gets or sets the imageScroller
        /// </summary>
        private ScrollView imageScroller;

        /// <summary>
        /// The overlay controller
        /// </summary>
        private ILoadingOverlayControl _overlayController;

        /// <summary>
        /// Gets the overlay controller.
        /// </summary>
        /// <value>The overlay controller.</value>
        public ILoadingOverlayControl OverlayController
        {
            get { return _overlayController ?? (_overlayController = DependencyService.Get<ILoadingOverlayControl>()); }
        }

        /// <summary>
        /// The e search.
        /// </summary>
        private AutoCompletePickerAmended e_Search;

        /// <summary>
        /// The s recipient search.
        /// </summary>
        private string s_RecipientSearch;

        /// <summary>
        /// The bool request place.
        /// </summary>
        private bool b_RequestPlace;

        /// <summary>
        /// The event organiser.
        /// </summary>
        private int EventOrganiser;

        /// <summary>
        /// Initializes a new instance of the <see cref="Bravatec.Xamarin.Shell.MessagesCompose"/> class.
        /// </summary>
        /// <param name="dataManager">Data manager.</param>
        /// <param name="MessageInfo">Message info.</param>
        /// <param name="messageType">Message type.</param>
        /// <param name="Subject">Subject.</param>
        /// <param name="Recipients">Recipients.</param>
        /// <param name="ParentMessagesPage">Parent messages page.</param>
        /// <param name="Body">Body.</param>
        /// <param name="RequestAPlace">If set to <c>true</c> request a place.</param>
        public MessagesCompose(DataManager dataManager, GetMultiUserMessagesResult MessageInfo, MessageType messageType = MessageType.New, string Subject = null, List<Recipient> Recipients = null, DrawMessages ParentMessagesPage = null, string Body = null,
                               bool RequestAPlace = false) : base(false)
        {
            DataManager = dataManager;

            BackgroundColor = DataManager.Options.PageBackground;

            NavigationPage.SetHasBackButton(this, DataManager.Options.ShowNavbarButtons);
            NavigationPage.SetHasNavigationBar(this, DataManager.Options.ShowNavBarMenu);

            ai_Recipient = new ActivityIndicator
            {
                Color = dataManager.Options.ActivityIndicatorColor,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                IsRunning = false,
                IsVisible = false
            };

            b_RequestPlace = RequestAPlace;
            _messageType = messageType;
            m_ParentMessagesPage = ParentMessagesPage;
            Title = HelperMethods.GetTranslationText("New Message", this.DataManager);
            m_MessageInfo = MessageInfo;

            DataManager.NetworkManager.NetworkStatusChange += HandleNetworkStatusChange;

            ism = DependencyService.Get<ISettingsManager>();

            if (Recipients != null)
            {
                // The first supplied recipient is taken as the event organiser. A list that is
                // non-null but empty would throw here.
                EventOrganiser = Recipients.First().Id;
            }

            var mainGrid = new Grid
            {
                BackgroundColor = DataManager.Options.PageBackground,
                RowSpacing = 0
            };


            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            // Rows 3 and 4 trade star sizing. A new message gives the editor the remaining space,
            // while a reply or forward gives it to the quoted message view.
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, _messageType == MessageType.New ? GridUnitType.Star : GridUnitType.Auto) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, _messageType == MessageType.New ? GridUnitType.Auto : GridUnitType.Star) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            #region recipient picker

            e_Search = new AutoCompletePickerAmended(DataManager.Options, false, null, "To...")
            {
                IsEnabled = true,
                IsVisible = true,
                BackgroundColor = Color.White,
                AutomationId = "msg_ToEntry"
            };

            e_Search.TextChanged += E_Search_TextChanged;
            e_Search.ItemSelected += E_Search_ItemSelected;

            mainGrid.Children.Add(e_Search);
            mainGrid.Children.Add(ai_Recipient);

            var btn_Frame = new Frame
            {
                // Add an automation id to help with unit tests
                ClassId = "Recipients",
                AutomationId = "msg_Recipients",
                HeightRequest = 40,
                WidthRequest = 40,
                CornerRadius = 5,
                IsClippedToBounds = true,
                VerticalOptions = LayoutOptions.Start,
                BackgroundColor = dataManager.Options.Primary,
                Padding = 0,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 20, 10, 15),
                HasShadow = false,
                Content = new SvgCachedImage
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill,
                    DownsampleToViewSize = true,
                    HeightRequest = 30,
                    Margin = 5,
                    Source = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.icon_person_white.svg")
                }
            };

            mainGrid.Children.Add(btn_Frame);

            btn_Frame.GestureRecognizers.Add(tap_More);

            bool RecipientPickerClicked = false;

            // Tap to attach recipient
            tap_More.Tapped += async (sender, e) =>
            {
                // This flag stops a double tap from pushing two picker pages while the first push
                // is still awaited.
                if (RecipientPickerClicked) return;
                RecipientPickerClicked = true;

                var fr = (Frame)sender;

                await Navigation.PushAsync(new RecipientPicker(this.DataManager, this, l_Recipients));
                await fr.ScaleTo(0.8, 200);
                await Task.Delay(200);         // Delay a little before bouncing back to normal size
                await fr.ScaleTo(1, 200);
                RecipientPickerClicked = false;
            };

            #endregion

            sv_RecipientsScroller = new ScrollView
            {
                IsVisible = false,
                Orientation = ScrollOrientation.Horizontal,
                Padding = 0,
                Margin = new Thickness(10, 0, 10, 10),
                // Horizontally scrollable
                Content = sl_Recipients = new StackLayout()
                {
                    IsVisible = true,
                    HeightRequest = 25,
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(0, 2),
                    Spacing = 2
                }
            };

            mainGrid.Children.Add(sv_RecipientsScroller, 0, 1);

            var subject_Frame = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                Children =
                {
                    new BoxView
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        HeightRequest = 1,
                        BackgroundColor = Color.LightGray,
                        VerticalOptions = LayoutOptions.Start
                    }
                }
            };

            e_Subject = new BorderlessEntry
            {
                BackgroundColor = Color.White,
                TextColor = this.DataManager.Options.DarkText,
                Placeholder = HelperMethods.GetTranslationText("Subject", this.DataManager),
                Margin = new Thickness(10, 20),
                VerticalOptions = LayoutOptions.FillAndExpand,
                PlaceholderColor = Color.Gray,
                AutomationId = "msg_Subject"
            };

            if (!string.IsNullOrWhiteSpace(Subject))
            {
                e_Subject.Text = Subject;
            }

            subject_Frame.Children.Add(e_Subject);

            subject_Frame.Children.Add(new BoxView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 1,
                BackgroundColor = Color.LightGray,
                VerticalOptions = LayoutOptions.End
            });

            // Add the subject frame to the main grid.
            mainGrid.Children.Add(subject_Frame, 0, 2);

            var messageEditorGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
            };

            if (_messageType != MessageType.New)
            {
                e_Body = new ExpandableEditor();
                e_Body.TextColor = this.DataManager.Options.DarkText;
                e_Body.BackgroundColor = Color.White;
                e_Body.Placeholder = "Your message";
                e_Body.PlaceholderColor = Color.Gray;
                e_Body.Margin = 5;
                e_Body.AutomationId = "msg_Body";
            }
            else
            {
                e_Body = new ExpandableEditor();
                e_Body.TextColor = this.DataManager.Options.DarkText;
                e_Body.BackgroundColor = Color.White;
                e_Body.Placeholder = "Your message";
                e_Body.PlaceholderColor = Color.Gray;
                e_Body.Margin = 5;
                e_Body.AutomationId = "msg_Body";
            }

            // Focusing in on the body text will automatically scroll the page to the top
            e_Body.Focused += (s, e) =>
            {
                sv_Body.ScrollToAsync(0, 0, true);
            };

            e_Body.Unfocused += (s, e) =>
            {
            };

            if (!string.IsNullOrWhiteSpace(Body) && _messageType == MessageType.New)
            {
                e_Body.Text = Body;
            }

            messageEditorGrid.Children.Add(e_Body);

            mainGrid.Children.Add(messageEditorGrid, 0, 3);

            // Only non-new messages with MessageInfo get the quoted view. This relies on
            // m_ParentMessagesPage being non-null in that case.
            if (_messageType != MessageType.New && MessageInfo != null)
            {
                e_Body.MinimumWidthRequest = 100;

                // If we're dealing with an Android device, we can't use a CustomWKWebView thus we will use use a standard Webview
                if (Device.RuntimePlatform == "Android")
                {
                    var wv_body = new MyWebView
                    {
                        Source = new HtmlWebViewSource
                        {
                            Html = m_ParentMessagesPage.BuildMessage(m_MessageInfo, false).Replace("target=\"_blank\"", "")
                        },
                        DisableGestures = true,
                        WidthRequest = 5000,
                        OpenLinksInNewTab = true
                    };

                    // Add to the main grid
                    mainGrid.Children.Add(wv_body, 0, 4);
                }
                else
                {
                    // iOS handles things differently and requires to use a custom keyboard free webview
                    var wv_body = new CustomWKWebView
                    {
                        Source = new HtmlWebViewSource
                        {
                            Html = m_ParentMessagesPage.BuildMessage(m_MessageInfo)
                        }
                    };

                    // Add to the main grid
                    mainGrid.Children.Add(wv_body, 0, 4);
                }
            }

            var sub_Grid = new Grid
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10, 0, 10, 5)
            };

            sub_Grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            sub_Grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            btn_AttachDocuments = new BackgroundButton
            {
                Text = HelperMethods.GetTranslationText("Attachments", this.DataManager),
                BackgroundColor = this.DataManager.Options.ButtonBackground,
                TextColor = this.DataManager.Options.ButtonText,
                FontSize = dataManager.Options.PrimaryTextSize,
                CornerRadius = this.DataManager.Options.MainButtonBorders,
                IsEnabled = !dataManager.Options.SampleAppView,
                AutomationId = "msg_AddAttachment"
            };

            // Add the tap handeler await btn_AttachDocuments.

            btn_AttachDocuments.Clicked += async (sender, e) =>
            {
                if (isUploading) return;
                // The Task is not awaited, so an exception from the file picker is not observed by
                // this handler.
                UploadEvidenceV2();
            };

            _attachedImages = new StackLayout
            {
                // Image section should be hidden until we add an image
                IsVisible = false,
                Margin = new Thickness(0, 5, 0, 0),
                Orientation = StackOrientation.Horizontal,
            };

            imageScroller = new ScrollView()
            {
                Content = _attachedImages,
                Orientation = ScrollOrientation.Horizontal,
            };

            mainGrid.Children.Add(imageScroller, 0, 5);
            btn_Send = new BackgroundButton
            {
                Text = HelperMethods.GetTranslationText("Send", this.DataManager),
                BackgroundColor = this.DataManager.Options.ButtonBackground,
                TextColor = this.DataManager.Options.ButtonText,
                FontSize = dataManager.Options.PrimaryTextSize,
                CornerRadius = this.DataManager.Options.MainButtonBorders,
                IsEnabled = !dataManager.Options.SampleAppView,
                AutomationId = "msg_Send"
            };

            btn_Send.Clicked += btn_Send_Clicked; // new send method

            if (b_RequestPlace)
            {
                var cb_Confirm = new Checkbox
                {
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 35,
                    HeightRequest = 35,
                    Margin = new Thickness(10, 5, 0, 0)
                };

                cb_Confirm.OnCheckChanged += (sender, e2) =>
                {
                    // For place requests, Send stays disabled until the confirmation box is
                    // ticked, and unticking it disables Send again.
                    btn_Send.IsEnabled = cb_Confirm.IsChecked;
                };

                var parentStack = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children =
                    {
                        new Grid
                        {
                            ColumnDefinitions = { new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Auto) }, new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star) } },
                            Children =
                            {
                                cb_Confirm,
                                {
                                    new FontLabel
                                    {
                                        HorizontalOptions = LayoutOptions.Start,
                                        VerticalOptions = LayoutOptions.CenterAndExpand,
                                        VerticalTextAlignment = TextAlignment.Center,
                                        Text = "Please check this box to confirm your line manager has authorised you to attend this event",
                                        FontFamily = dataManager.Options.TextFamilyLight,
                                        FontSize = dataManager.Options.SmallTextSize,
                                        TextColor = dataManager.Options.AlternativeColorTextDarkBG
                                    }, 1, 0
                                }
                            }
                        },
                        btn_Send
                    }
                };

                btn_Send.IsEnabled = false;

                // The confirmation stack spans both columns and replaces the Attachments button,
                // so place requests cannot add attachments.
                sub_Grid.Children.Add(parentStack, 0, 2, 0, 1);

                // Update the row height
                mainGrid.RowDefinitions.Add(new RowDefinition { Height = 110 });
            }
            else
            {
                sub_Grid.Children.Add(btn_AttachDocuments);
                sub_Grid.Children.Add(btn_Send, 1, 0);

                // Update the row height
                mainGrid.RowDefinitions.Add(new RowDefinition { Height = 50 });
            }

            mainGrid.Children.Add(sub_Grid, 0, 6);

            if (Recipients != null)
            {
                foreach (var r in Recipients)
                {
                    AddRecipient(r);
                }
            }

            // Draw in the background image
            if (dataManager.Options.PageBackgroundImageSource != null)
            {
                var bg = new Grid();
                bg.Children.Add(new Image
                {
                    Source = dataManager.Options.PageBackgroundImageSource,
                    Aspect = Aspect.AspectFill
                }
                               );

                mainGrid.BackgroundColor = Color.Transparent;

                bg.Children.Add(mainGrid);

                sv_Body.Content = bg;
            }
            else
            {
                sv_Body.Content = mainGrid;
            }

            Content = sv_Body;

            if (m_ParentMessagesPage != null)
            {
                // Clearing the parent's flag allows the parent page to open a compose page again.
                m_ParentMessagesPage.b_Clicked = false;
            }
        }

        /// <summary>
        /// Es the search item selected.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">The e parameter.</param>
        private void E_Search_ItemSelected(object sender, AutoCompleteItemSelectedEventArgs e)
        {
            RecipientChanged(e.Id, e.Text);
        }

        /// <summary>
        /// Es the search text changed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">The e parameter.</param>
        private void E_Search_TextChanged(object sender, AutoCompleteTextChangedEventArgs e)
        {
            // More than two characters are needed
            if (e.NewTextValue.Length > 2)
            {
                // Debounce the text input... only get recipients if the query has not been updated as quickly as the search can operate.
                s_RecipientSearch = e.NewTextValue;

                GetValidRecipients(e.NewTextValue);
            }
            else
            {
                // Don't bother showing the recipient picker, if the input value is invalid
                e_Search.ItemSource = null;
            }
        }

        /// <summary>
        /// Gets the valid recipients.
        /// </summary>
        /// <returns>The valid recipients.</returns>
        /// <param name="query">Query.</param>
        private void GetValidRecipients(string query)
        {
            // The search runs only if the query is still the latest typed text. Because this call
            // is synchronous, the check is always true when it comes from E_Search_TextChanged.
            if (query == s_RecipientSearch)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    ChangeActivityLoader(true);
                });

                try
                {
                    // And now make the call

                    var recipients = Task.Run(async () =>
                                                    await DataManager.api.CallApiAsync<List<MultiUserSummary>>(
                                                        "/v1/misc/Search/MultiUsers?SearchTerm=" + query + "&MultiId=" + DataManager.MultiUser.MultiId, RequestMethod.GET, null, null, false)
                                             ).Result;

                    bool success = recipients.Item1;

                    if (success)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                            {
                                ChangeActivityLoader(false);

                                recipientDictionary = new Dictionary<int, string>();

                                // Only show the first 6 valid results.
                                foreach (var r in recipients.Item2.Take(6))
                                {
                                    r.SiteName = HelperMethods.StripUniCodeFromString(r.SiteName);

                                    recipientDictionary.Add(r.MultiUserId, r.Firstname + " " + r.Surname + (!string.IsNullOrWhiteSpace(r.SiteName) ? " - (" + r.SiteName + ")" : ""));
                                }

                                // The "No match found" placeholder uses the key -1. Choosing it
                                // reaches RecipientChanged like any other item.
                                if (recipients.Item2.Count == 0 && !ai_Recipient.IsRunning)
                                    recipientDictionary.Add(-1, "No match found");

                                // Update the autocomplete view with the valid recipient options.
                                e_Search.ItemSource = recipientDictionary;
                            }
                        );
                    }
                }
                catch (Exception ex)
                {
                    // An exception here leaves the activity loader running, because the loader is
                    // only switched off on the success path.
                    DataManager.APIFaultMessage("Misc/Search");
                }
            }
        }

        /// <summary>
        /// Changes the activity loader.
        /// </summary>
        /// <param name="On">If set to <c>true</c> on.</param>
        private void ChangeActivityLoader(bool On)
        {
            ai_Recipient.IsRunning = On;
            ai_Recipient.IsVisible = On;
        }

        /// <summary>
        /// Recipients the changed.
        /// </summary>
        /// <param name="id">Identifier.</param>
        /// <param name="text">Text.</param>
        private void RecipientChanged(int id, string text)
        {
            AddRecipient(new Recipient { Id = id, Description = text, Type = "User" });

            // The handler is detached while the box is cleared, so setting the text to "" does not
            // trigger another search.
            e_Search.TextChanged -= E_Search_TextChanged;

            e_Search.Text = "";

            e_Search.TextChanged += E_Search_TextChanged;
        }

        /// <summary>
        /// Uploads the evidence.
        /// </summary>
        /// <returns>The evidence.</returns>
        private async Task UploadEvidenceV2()
        {
            FileUpload attachment = await MediaController.GetFileUserActionAsync(DataManager, new[] { "Photos", "Files" });

            if (fileUploads == null)
            {
                fileUploads = new List<FileUpload>();
            }

            if (attachment != null)
            {
                // This seems redundant but is just to spoof backwards compatibility
                fileUploads.Add(attachment);

                // Insert the image into the scroller
                AddImagetoScroller(attachment, true);
            }
        }

        /// <summary>
        /// Inserts the documents v2.
        /// </summary>
        /// <returns>The documents v2.</returns>
        private async Task InsertDocumentsV2()
        {
            string failed = "";
            foreach (var doc in fileUploads)
            {
                var newDoc = new Documents
                {
                    MultiUserId = DataManager.MultiUser.MultiUserId,
                    FileName = doc.FileName,
                    FileExtension = doc.FileExtention,
                    ItemId = _messageId.GetValueOrDefault(),
                    DocumentType = "Attachment",
                    CreateId = DataManager.MultiUser.MultiUserId
                };

                // Each upload is awaited before the next starts, so the files go up one at a time, in
                // the order they were added.
                var uploaded = await MediaController.UploadFileDocApi(DataManager, doc, "documents", newDoc);
                if (uploaded == null)
                {
                    failed += doc.FileName + "\n";
                }

                // Clear up memory
                doc.BytesToUpload = null;
            }

            // The message itself has been sent; a file that did not upload is reported instead of success.
            if (failed != "")
            {
                await DisplayAlert(HelperMethods.GetTranslationText("Upload Failed", DataManager), failed.TrimEnd(), "OK");
                return;
            }

            // CompleteMessageSend is called with no result here, so it goes straight to the
            // success path and does not come back into this method.
            CompleteMessageSend();
        }

        private void AttachImageSelection(MediaFile mediaFile)
        {
            if (mediaFile == null) return;

            if (fileUploads == null)
            {
                fileUploads = new List<FileUpload>();
            }

            using (MemoryStream m = new MemoryStream())
            {
                mediaFile.GetStream().CopyTo(m);

                var fileUpload = new FileUpload
                {
                    FileExtention = mediaFile.Path.FileExtention("jpg"),
                    BytesToUpload = m.ToArray().ToList(),
                    CurrentChunk = 0,
                    FileName = mediaFile.Path.GetFilenameFromPath()
                };

                fileUploads.Add(fileUpload);

                isUploading = false;

                AddImagetoScroller(fileUpload, true);
                mediaFile.Dispose();
            }
        }

        /// <summary>
        /// Add an image to containing scroll render.
        /// </summary>
        /// <param name="upload">Upload.</param>
        private void AddImagetoScroller(FileUpload upload, bool isImage)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Create a grid to hold the content of this view
                var imageContainer = new Grid
                {
                    Padding = 5
                };

                // Just the one row definition
                imageContainer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                imageContainer.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });

                var img_Attachment = new CachedImageExtended
                {
                    Source = isImage ? ImageSource.FromStream(() => new MemoryStream(upload.BytesToUpload.ToArray())) : ImageSource.FromResource(FileImage(upload.FileExtention)),
                    DownsampleToViewSize = true,
                    HeightRequest = 80,
                    WidthRequest = 80,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Aspect = Aspect.AspectFill
                };

                var bv_RemoveHistory = new BoxView { BackgroundColor = Color.Transparent };

                var btn_RemoveForm = new Grid
                {
                    Margin = 5,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Start,
                    HeightRequest = 20,
                    WidthRequest = 20,
                    RowDefinitions =
                    {
                            new RowDefinition() {Height = new GridLength(1, GridUnitType.Star)}
                    },
                    ColumnDefinitions =
                    {
                            new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star)}
                    }
                };

                var img_Remove = new CachedImageExtended
                {
                    Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Cross.png"),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    AutomationId = "msg_Remove"
                };

                var bv_RemoveHit = new BoxView
                {
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    AutomationId = "msg_Remove"
                };

                // Add tap to remove
                var tap = new TapGestureRecognizer();
                tap.Tapped += (sender, e) =>
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // Check to see if this actually exists
                        if (_attachedImages == null || !_attachedImages.Children.Contains(imageContainer) || !fileUploads.Contains(upload) || isUploading) return;

                        if (!await DisplayAlert(HelperMethods.GetTranslationText("Notice", DataManager), HelperMethods.GetTranslationText("Are you sure you want to remove this attachment", DataManager) + "?", HelperMethods.GetTranslationText("Yes", DataManager), HelperMethods.GetTranslationText("Cancel", DataManager)))
                            return;

                        // Remove the rendered image view
                        _attachedImages.Children.Remove(imageContainer);

                        // Remove the object from the fileUpload collection.
                        fileUploads.Remove(upload);
                    });
                };

                img_Remove.GestureRecognizers.Add(tap);
                bv_RemoveHit.GestureRecognizers.Add(tap);

                // Add the delete btn to the ontop grid.
                btn_RemoveForm.Children.Add(img_Remove, 0, 0);
                btn_RemoveForm.Children.Add(bv_RemoveHit, 0, 0);

                // Add the image content and delete button to the parent grid.
                imageContainer.Children.Add(img_Attachment, 0, 0);

                // Guesture Handeler to the transparent boxview overlay
                imageContainer.Children.Add(bv_RemoveHistory, 0, 0);

                // Add the delet button to the same gird cell
                imageContainer.Children.Add(btn_RemoveForm, 0, 0);

                // Add the imae container to the attached container and expand the container
                _attachedImages.Children.Add(imageContainer);

                // Set the visibility of the container based on the amount of children within
                _attachedImages.IsVisible = true;
            });
        }

        /// <summary>
        /// Completes the message send.
        /// </summary>
        /// <param name="result">Result.</param>
        private void CompleteMessageSend(IAsyncResult result = null)
        {
            // A non-null result belongs to the IAsyncResult-style send path. That path both
            // finishes the call and starts any uploads that still have bytes, returning early so
            // that success is reported after the uploads.
            if (result != null)
            {
                // Complete the send method
                DataManager.DataAccess.GetObject<Newtonsoft.Json.Linq.JObject>(result);

                // Handle any image upoads
                if (fileUploads.Any(f => f.BytesToUpload != null && f.BytesToUpload.Count > 0))
                {
                    InsertDocumentsV2();

                    return;
                }
            }

            // Reset various features of the message page
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (OverlayController != null && OverlayController.IsOverlayVisible())
                    OverlayController.HideOverlay();

                if (m_ParentMessagesPage != null)
                    m_ParentMessagesPage.ReloadMessages();


                await DisplayAlert(HelperMethods.GetTranslationText("Success", DataManager),
                                   HelperMethods.GetTranslationText("Message sent", DataManager),
                                   "OK");

                // The page pops only after the user has dismissed the success alert.
                await Navigation.PopAsync();
            }
           );
        }

        /// <summary>
        /// Clears the recipients.
        /// </summary>
        internal void ClearRecipients()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                l_Recipients.Clear();
                sl_Recipients.Children.Clear();
                sv_RecipientsScroller.IsVisible = false;
            });
        }

        /// <summary>
        /// Tries to add a new Recipient to this message
        /// </summary>
        /// <param name="RecipientInfo">Recipient info.</param>
        internal void AddRecipient(Recipient RecipientInfo)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // The sender's own id is refused here, so a recipient list passed in that includes
                // the sender simply drops that entry.
                if (RecipientInfo.Id == DataManager.MultiUser.MultiUserId)
                {
                    DisplayAlert(HelperMethods.GetTranslationText("Notice", DataManager),
                                 HelperMethods.GetTranslationText("You cannot send a message to yourself, therefore you've been removed from this message recipient list", DataManager),
                                 HelperMethods.GetTranslationText("Close", DataManager));
                    return;
                }
                else if (l_Recipients.Any(c => c.Id == RecipientInfo.Id))
                {
                    DisplayAlert(HelperMethods.GetTranslationText("Notice", DataManager),
                                 HelperMethods.GetTranslationText("This recipient is already in the list", DataManager),
                                 HelperMethods.GetTranslationText("Close", DataManager));
                    return;
                }

                // Add the recipient to the recipient list
                l_Recipients.Add(RecipientInfo);

                var recipientPill = new Grid
                {
                    Padding = 0,
                    ColumnSpacing = 0,
                    ClassId = RecipientInfo.Type + "-" + RecipientInfo.Id,
                    HeightRequest = 30,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
                        new ColumnDefinition { Width = new GridLength(25, GridUnitType.Absolute) }
                    },
                    Children =
                    {
                        new BoxView { BackgroundColor = Color.White },
                        { new BoxView{ BackgroundColor = Color.White }, 1, 0 }
                    }
                };

                var tv_RecipientName = new Label
                {
                    Text = RecipientInfo.Description,
                    FontSize = 12,
                    TextColor = this.DataManager.Options.DarkText,
                    VerticalOptions = LayoutOptions.Center
                };

                var bv_RemoveBtnHit = new BoxView
                {
                    BackgroundColor = this.DataManager.Options.Transparent,
                    AutomationId = "msg_RemoveRecipient",
                    ClassId = RecipientInfo.Type + "-" + RecipientInfo.Id
                };

                // Create the pill
                recipientPill.Children.Add(new Frame
                {
                    Content = tv_RecipientName,
                    Padding = new Thickness(3, 0),
                    BackgroundColor = this.DataManager.Options.Transparent,
                    HasShadow = false
                });

                recipientPill.Children.Add(new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Text = "X",
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 12,
                    TextColor = this.DataManager.Options.Primary
                }, 1, 0);

                // Add the boxview onto the grid
                recipientPill.Children.Add(bv_RemoveBtnHit, 1, 0);

                // Attach a remove recipient conmand to the grey container box
                bv_RemoveBtnHit.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Command((sender) =>
                    {
                        var parentAttrib = bv_RemoveBtnHit.ClassId;

                        // Get the recipient type
                        var type = parentAttrib.Substring(0, parentAttrib.IndexOf("-", StringComparison.Ordinal));

                        // Contains the Recipient ID
                        var id = int.Parse(parentAttrib.Substring(type.Length + 1));

                        // Finally remove the recipient from the message
                        RemoveRecipient(new Recipient { Id = id, Type = type });
                    })
                });

                // Add the card backing onto the recipient list
                sl_Recipients.Children.Add(recipientPill);

                // Lastly turn on the visibility of the recipient list
                sv_RecipientsScroller.IsVisible = true;
            });
        }

        /// <summary>
        /// Removes the recipient.
        /// </summary>
        /// <param name="RecipientInfo">Recipient info.</param>
        internal void RemoveRecipient(Recipient RecipientInfo)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Recipients are matched on both Id and Type, because different types can share
                // the same id.
                var foundRecipient = l_Recipients.FirstOrDefault(f => f.Id == RecipientInfo.Id && f.Type == RecipientInfo.Type);

                if (foundRecipient != null)
                {
                    l_Recipients.Remove(foundRecipient);
                }

                var ctl = sl_Recipients.Children.Cast<Grid>().FirstOrDefault(f => f.ClassId == RecipientInfo.Type + "-" + RecipientInfo.Id);

                if (ctl != null)
                {
                    sl_Recipients.Children.Remove(ctl);
                }

                // Hide the parent object if we've run out of children
                sv_RecipientsScroller.IsVisible = sl_Recipients.Children.Count != 0 && sv_RecipientsScroller.IsVisible;
            });
        }

        /// <summary>
        /// Btns the send clicked.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">The e parameter.</param>
        private void btn_Send_Clicked(object sender, EventArgs e)
        {
            // Anti spam
            btn_Send.IsEnabled = false;

            // Any failed check re-enables Send before returning, because Send is disabled at the
            // top of this handler and would otherwise stay disabled.
            if (ism.InternetConnectionStatus() == "no connection")
            {
                btn_Send.IsEnabled = true;

                // Error message
                Device.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert(HelperMethods.GetTranslationText("Oops", DataManager),
                                 HelperMethods.GetTranslationText("You must have an internet connection to Send messages", DataManager),
                                 "OK");
                });

                return;
            }
            else if (l_Recipients.Count == 0)
            {
                // With no recipients the picker is pushed and the alert is shown over it. Send is
                // re-enabled so the user can try again after choosing recipients.
                btn_Send.IsEnabled = true;

                // Error message
                Navigation.PushAsync(new RecipientPicker(DataManager, this, l_Recipients));

                DisplayAlert(HelperMethods.GetTranslationText("No Recipient", DataManager),
                            HelperMethods.GetTranslationText("Please select one or more recipients", DataManager),
                            "OK");

                return;
            }
            else if (string.IsNullOrWhiteSpace(e_Subject.Text))
            {
                btn_Send.IsEnabled = true;

                // Error message
                DisplayAlert(HelperMethods.GetTranslationText("No Subject", DataManager),
                             HelperMethods.GetTranslationText("Please enter subject", DataManager),
                             "OK");

                return;
            }
            else if (string.IsNullOrWhiteSpace(e_Body.Text) && _messageType != MessageType.Event)
            {
                btn_Send.IsEnabled = true;

                DisplayAlert(HelperMethods.GetTranslationText("No Message", DataManager),
                             HelperMethods.GetTranslationText("Please enter a message", DataManager),
                             "OK");

                return;
            }

            // Fix for potential nulll error
            e_Body.Text = e_Body.Text ?? "";

            Device.BeginInvokeOnMainThread(() =>
            {
                if (OverlayController != null && !OverlayController.IsOverlayVisible())
                {
                    OverlayController.ChangeOverlayText(HelperMethods.GetTranslationText("Sending message. Please wait", DataManager) + "...");
                    OverlayController.ShowOverlay();
                }
            });

            // The body is HTML-encoded first and only then has its newlines turned into breaks, so
            // the inserted tags are not themselves escaped. For example, "a<b\nc" becomes
            // "<p>a&lt;b</br>c</p>".
            DataManager.RecordActivity(EventHub.ButtonClickId, "Compose Message - Send Button");

            // Encode the message contents
            _messageBodyContent = "<p>" + EncodeHtml(e_Body.Text).Replace("\n", "</br>") + "</p>";

            // SendMessageAdvanced blocks on the API call, so the overlay queued above may not draw
            // until the send has finished.
            SendMessageAdvanced();
        }

        /// <summary>
        /// Encodes plain text for inclusion in HTML content.
        /// </summary>
        /// <returns>The encoded text.</returns>
        /// <param name="text">Plain text.</param>
        private static string EncodeHtml(string text)
        {
            // The ampersand has to be replaced first. If it came later, the entities added for the
            // other characters would be escaped a second time, for example "&lt;" would become
            // "&amp;lt;".
            return text.Replace("&", "&amp;")
                       .Replace("<", "&lt;")
                       .Replace(">", "&gt;")
                       .Replace("\"", "&quot;")
                       .Replace("'", "&#39;");
        }

        /// <summary>
        /// Sends the message to the selected recipients.
        /// </summary>
        private void SendMessageAdvanced()
        {
            // Recipients are split by Type into comma-separated id lists. A type with no entries
            // gets "", never null. For example, Users 12 and 40 with a Site 3 give ToMultiUserIds
            // "12,40" and ToSiteIds "3".
            MessageContent content = new MessageContent
            {
                MultiuserId = DataManager.MultiUser.MultiUserId,
                Title = e_Subject.Text,
                Body = _messageBodyContent,
                ToMultiUserIds = !l_Recipients.Any(a => a.Type == "User" && a.Id != DataManager.MultiUser.MultiUserId) ? "" :
                         string.Join(",", l_Recipients.Where(w => w.Type == "User" && w.Id != DataManager.MultiUser.MultiUserId).Select(s => s.Id.ToString())) ?? "",
                ToPositionIds = !l_Recipients.Any(a => a.Type == "Position" && a.Id != DataManager.MultiUser.MultiUserId) ? "" :
                        string.Join(",", l_Recipients.Where(w => w.Type == "Position" && w.Id != DataManager.MultiUser.MultiUserId).Select(s => s.Id.ToString())) ?? "",
                ToSiteIds = !l_Recipients.Any(a => a.Type == "Site" && a.Id != DataManager.MultiUser.MultiUserId) ? "" :
                        string.Join(",", l_Recipients.Where(w => w.Type == "Site" && w.Id != DataManager.MultiUser.MultiUserId).Select(s => s.Id.ToString())) ?? "",
                ToDivisionIds = !l_Recipients.Any(a => a.Type == "Division" && a.Id != DataManager.MultiUser.MultiUserId) ? "" :
                        string.Join(",", l_Recipients.Where(w => w.Type == "Division" && w.Id != DataManager.MultiUser.MultiUserId).Select(s => s.Id.ToString())) ?? "",
                ToRoleIds = !l_Recipients.Any(a => a.Type == "Role" && a.Id != DataManager.MultiUser.MultiUserId) ? "" :
                        string.Join(",", l_Recipients.Where(w => w.Type == "Role" && w.Id != DataManager.MultiUser.MultiUserId).Select(s => s.Id.ToString())) ?? "",
                SendToAllDescendants = (byte)(l_Recipients.Any(a => a.Type == "MyStaff") ? 1 : 0)
            };

            try
            {
                // Task.Run(...).Result blocks the calling thread until the send completes. An API
                // failure that throws is wrapped and ends up in the catch below.
                var result = Task.Run(async () =>
                                        await DataManager.api.CallApiAsync<List<SendMessageAdvancedResult>>(
                                            "/v1/messages/Send", RequestMethod.POST, content, null, false)
                                     ).Result;

                bool success = result.Item1;

                // When the call returns without success, nothing is shown, but Send is re-enabled
                // and the overlay is hidden.
                if (success)
                {
                    // results all good so show message
                    SendMessageAdvancedCompleted(result.Item2);
                }
                else
                {
                    ResetSendState();
                }
            }
            catch (Exception ex)
            {
                DataManager.APIFaultMessage("Messages/Send");
                ResetSendState();
            }
        }

        /// <summary>
        /// Re-enables Send and hides the loading overlay.
        /// </summary>
        private void ResetSendState()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                btn_Send.IsEnabled = true;

                if (OverlayController != null && OverlayController.IsOverlayVisible())
                    OverlayController.HideOverlay();
            });
        }

        /// <summary>
        /// Sends the message completed.
        /// </summary>
        /// <param name="l">L.</param>
        private void SendMessageAdvancedCompleted(List<SendMessageAdvancedResult> l)
        {
            try
            {
                int i_TotalRecipients = 0;

                // The recipient total is read only when exactly one result row comes back. With no
                // rows or several rows, the total stays 0 and the error alert is shown.
                if (l.Count == 1)
                {
                    i_TotalRecipients = l[0].TotalRecipients;
                }

                // Update the UI thread
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Only a send that reached at least one recipient records the message id and
                    // goes on to upload attachments.
                    if (i_TotalRecipients > 0)
                    {
                        // reset the message view to refresh the message.
                        if (m_ParentMessagesPage != null)
                        {
                            m_ParentMessagesPage.ReloadMessages();
                            m_ParentMessagesPage.LoadMessages();
                            m_ParentMessagesPage.PendingMessageId = l[0].MessageId;
                            m_ParentMessagesPage.PendingHTMLContent = _messageBodyContent;
                        }

                        // Add the messageid id to this message send so 
                        _messageId = l[0].MessageId;

                        // Now handle any extra images
                        if (fileUploads != null && fileUploads.Any())
                        {
                            // InsertDocumentsV2 is awaited here, so the main thread is not blocked
                            // while each file uploads.
                            await InsertDocumentsV2();
                        }
                        else
                        {
                            CompleteMessageSend();
                        }
                    }
                    else
                    {
                        btn_Send.IsEnabled = true;

                        await DisplayAlert(HelperMethods.GetTranslationText("Notice", DataManager),
                                           HelperMethods.GetTranslationText("Error Sending Message", DataManager),
                                           "OK");
                    }

                    // Removed any loading overlay object
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (OverlayController != null && OverlayController.IsOverlayVisible())
                            OverlayController.HideOverlay();
                    });
                });
            }
            catch (Exception e)
            {
                DataManager.GenericFaultHandling(e);

                Device.BeginInvokeOnMainThread(() =>
                {
                    if (OverlayController != null && OverlayController.IsOverlayVisible())
                        OverlayController.HideOverlay();
                });
            }
        }

        /// <summary>
        /// Handles the network status change.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="args">Arguments.</param>
        private void HandleNetworkStatusChange(object sender, NetworkStatusChangeEventArgs args)
        {
            // Only a change to "no connection" hides the overlay. Any other status is ignored.
            if (args == null || args.NewStatus != "no connection") return;

            if (OverlayController != null && OverlayController.IsOverlayVisible())
                OverlayController.HideOverlay();
        }

        /// <summary>
        /// Gets the resource name of the icon for a file extension.
        /// </summary>
        /// <returns>The icon resource name.</returns>
        /// <param name="extension">File extension.</param>
        private string FileImage(string extension)
        {
            string image = null;

            // Extensions are matched exactly and case-sensitively. Anything not listed, including
            // "jpg", gets the folder icon.
            switch (extension)
            {
                case "url":
                    image = "Bravatec.Xamarin.Shell.Images.BookUrl.png";
                    break;
                case "pdf":
                case "pdf prompt":
                case "pdf readonly":
                    image = "Bravatec.Xamarin.Shell.Images.BookPDF.png";
                    break;
                case "bmp":
                case "png":
                case "image":
                case "jpeg":
                    image = "Bravatec.Xamarin.Shell.Images.BookImage.png";
                    break;
                case "csv":
                case "xls":
                case "xlsx":
                    image = "Bravatec.Xamarin.Shell.Images.BookXLS.png";
                    break;
                case "doc":
                case "docx":
                    image = "Bravatec.Xamarin.Shell.Images.BookDoc.png";
                    break;
                case "ppt":
                case "pptx":
                    image = "Bravatec.Xamarin.Shell.Images.BookPPT.png";
                    break;
                case "wav":
                case "mp3":
                    image = "Bravatec.Xamarin.Shell.Images.BookAudio.png";
                    break;
                case "mov":
                case "mp4":
                    image = "Bravatec.Xamarin.Shell.Images.BookVideo.png";
                    break;
                default:
                    image = "Bravatec.Xamarin.Shell.Images.BookFolder.png";
                    break;
            }

            return image;
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="Bravatec.Xamarin.Shell.MessagesCompose"/> class.
        /// </summary>
        ~MessagesCompose()
        {
            // The network handler is detached only when the finalizer runs. While the
            // NetworkManager event still holds this handler, it keeps the page reachable, so in
            // practice it may stay subscribed.
            DataManager.NetworkManager.NetworkStatusChange -= HandleNetworkStatusChange;
        }
    }
}
