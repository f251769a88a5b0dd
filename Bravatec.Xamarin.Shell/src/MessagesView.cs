/*
 * Shows one message on its own page. The constructor marks the message read, swaps a document
 * download link in its HTML for a fetched URL, renders the HTML in a platform web view, and builds
 * a header with the sender's initials, the recipients, the time and a row of tappable icon frames.
 * Every icon frame shares one tap recognizer, whose handler picks reply, forward, archive or a
 * report menu from the frame's ClassId. A one-shot timer then loads the recipient list, which may
 * add a Reply All button, and the attachments, which GetNextDocument resolves one at a time into a
 * strip below the message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using FFImageLoading.Svg.Forms;
using FFImageLoading.Forms;
using Bravatec.Xamarin.Shell.Controls.Legacy;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;

namespace Bravatec.Xamarin.Shell
{
    public class MessagesView : MenuContainerPage
    {
        #region Variables
        /// <summary>
        /// Supplies the options, the API client, the signed-in user and the fault reporting used
        /// throughout the page.
        /// </summary>
        DataManager DataManager;

        /// <summary>
        /// Looked up through DependencyService on first use and cached, so the lookup happens at
        /// most once per page.
        /// </summary>
        public IDevice IDevice { get => _IDevice ?? (_IDevice = DependencyService.Get<IDevice>()); }
        private IDevice _IDevice;

        /// <summary>
        /// The list page that opened this view. It renders the message HTML, reloads after a read
        /// and performs archiving.
        /// </summary>
        DrawMessages m_ParentPage;
        GetMultiUserMessagesResult m_Message;
        private Button btn_Reply;
        private Button forwardButton;
        private WebView wv_Message;
        List<MessageAssign> l_ReplyAllRecipients = new List<MessageAssign>();
        private Grid _mainGrid;
        /// <summary>
        /// A list-item copy of the message, built in the constructor. The Archive action hands it
        /// to the parent page's archive queue.
        /// </summary>
        private MessageListViewItem mlvi_Current;
        private Grid _messageButtonsGrid;
        /// <summary>
        /// Attachments for the message. A blank AzureUrl means that document has not been resolved
        /// yet.
        /// </summary>
        private List<Documents> _documents;
        private bool _unsupportedFileTypes;
        /// <summary>
        /// Stays null until the first attachment is shown; DisplayAttachment creates it then.
        /// </summary>
        private StackLayout _images;
        /// <summary>
        /// Row 0 holds the web view. A 150-unit row 1 is added under it for attachments when the
        /// first one arrives.
        /// </summary>
        private Grid _MainMessage;
        /// <summary>
        /// One recognizer shared by all header icon frames; the handler tells them apart by the
        /// sender's ClassId.
        /// </summary>
        TapGestureRecognizer tap_Action = new TapGestureRecognizer();
        #endregion

        #region Constructors
        /// <summary>
        /// Builds the whole page. It waits on the read and document-URL API calls before any layout
        /// is built, so those requests run before the page has content.
        /// </summary>
        public MessagesView(DataManager dataManager, DrawMessages ParentPage, GetMultiUserMessagesResult MessageInfo) : base(false)
        {

            DataManager = dataManager;
            m_ParentPage = ParentPage;
            m_Message = MessageInfo;
            Title = HelperMethods.GetTranslationText("View Message", DataManager);

            // Copies the message fields into a list item, so the Archive action can queue it the
            // same way as a row selected in the list.
            this.mlvi_Current = new MessageListViewItem(dataManager.Options) { Active = MessageInfo.Active, CreateDate = MessageInfo.CreateDate, CreateId = MessageInfo.CreateId,
                Creator = MessageInfo.Creator, HtmlContent = MessageInfo.HtmlContent, MessageId = MessageInfo.MessageId, MessageLink = MessageInfo.MessageLink,
                MessageTitle = MessageInfo.MessageTitle, MultiId = MessageInfo.MultiId, Recipients = MessageInfo.Recipients, TitleText = MessageInfo.MessageTitle };

            BackgroundColor = DataManager.Options.PageBackground;
            if (DataManager.Options.MenuBackgroundImage != null)
            {
                BackgroundImageSource = DataManager.Options.BackgroundImage;
            }

            // A HasRead of zero counts as unread. The Read call goes to the API, and its result is
            // awaited synchronously through Task.Run(...).Result.
            if (m_Message.HasRead == 0)
            {
                try
                {
                    var Result = Task.Run(async () => await DataManager.api.CallApiAsync<bool>($"/v1/messages/Read?MultiuserId={DataManager.MultiUser.MultiUserId}&MessageId={m_Message.MessageId}", RequestMethod.Post)).Result;
                    // Item1 is the success flag of the call. Only a successful call reloads the
                    // parent list so the message shows as read.
                    if (Result.Item1)
                    {
                        MarkMessageReadCompleted(); 
                    }
                }
                catch
                {
                    // An exception from .Result, such as a failed request, ends up here and is
                    // reported by endpoint name instead of being thrown out of the constructor.
                    DataManager.APIFaultMessage("Messages/Read");
                }
            }            

            // A document link is recognised only when both the GetFile action and the documents
            // type are present in the content.
            if (m_Message.HtmlContent.Contains("Actions=GetFile&Name=") && m_Message.HtmlContent.Contains("&Type=documents"))
            {
                // The file name is cut from the unescaped text. Adding 21 skips the length of
                // "Actions=GetFile&Name=", so "...Actions=GetFile&Name=report.pdf&Type=documents"
                // yields "report.pdf" after the cut at "&Type=".
                var s_Filename = Uri.UnescapeDataString(m_Message.HtmlContent);
                s_Filename = s_Filename.Substring(s_Filename.IndexOf("Actions", StringComparison.OrdinalIgnoreCase) + 21);
                s_Filename = s_Filename.Substring(0, s_Filename.IndexOf("&Type="));

                var Result = Task.Run(async () => await DataManager.api.CallApiAsync<dynamic>("/v1/misc/AzureDocumentUrl?Filename=" + s_Filename)).Result;
                if (Result.Item1)
                {
                    // The response is read as a JSON object, and the value of its first property
                    // is taken as the replacement URL. If the object has no properties, s stays an
                    // empty string and the link is replaced with that.
                    Newtonsoft.Json.Linq.JObject json = Newtonsoft.Json.Linq.JObject.Parse(Result.Item2.ToString());
                    string s = "";
                    foreach (Newtonsoft.Json.Linq.JProperty j in json.Properties())
                    {
                        try
                        {
                            s = j.Value.ToString();
                            break;
                        }
                        catch (Exception ex)
                        {

                        }
                    }
                    // The link to replace starts at the last "http" before the document action in
                    // the content. The raw HtmlContent is searched here, not the unescaped copy, so
                    // the cut must match what Replace sees.
                    var linkStart = m_Message.HtmlContent.LastIndexOf("http", m_Message.HtmlContent.IndexOf("Actions=GetFile&Name="), StringComparison.OrdinalIgnoreCase);
                    // LastIndexOf returns -1 when no "http" precedes the action; the content is
                    // then left unchanged.
                    if (linkStart >= 0)
                    {
                        var link = m_Message.HtmlContent.Substring(linkStart);
                        // Adding 15, the length of "&Type=documents", keeps that marker inside the
                        // cut, so the whole link, marker included, is replaced by the fetched URL.
                        link = link.Substring(0, link.IndexOf("&Type=documents", StringComparison.OrdinalIgnoreCase)+ 15);
                        m_Message.HtmlContent = m_Message.HtmlContent.Replace(link, s);
                    }
                }
            }


            // The navigation bar follows the options setting; the back button is shown only on
            // iOS.
            NavigationPage.SetHasNavigationBar(this, DataManager.Options.ShowNavBarMenu);
            NavigationPage.SetHasBackButton(this, Device.RuntimePlatform == Device.iOS);
            // Main grid layout: row 0 holds the header, row 1 the message. Later rows are appended
            // for the Reply button, Reply All and attachment extras.
            _mainGrid = new Grid() { Padding = 0, ColumnSpacing = 0, RowSpacing = 0, BackgroundColor = DataManager.Options.PageBackground };
            _MainMessage = new Grid();
            _MainMessage.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });


            //Recipients validity check, sometimes a single recipient will be added to the recipients list,
            //but this is not always visible to web users so fix it here
            if (m_Message != null && m_Message.Recipients != null && m_Message.Creator != null && m_Message.Recipients.Contains(",") == false && m_Message.Recipients == m_Message.Creator)
            {
                m_Message.Recipients = DataManager.MultiUser.Firstname + " " + DataManager.MultiUser.Surname;
            }

            // Android gets a custom web view with target="_blank" stripped from the links and a
            // height equal to the main page. Other platforms get a different custom web view
            // inside a ScrollView. BuildMessage receives false on Android and true elsewhere.
            if (Device.RuntimePlatform == "Android")
            {
                wv_Message = new MyWebView
                {
                    Source = new HtmlWebViewSource
                    {
                        Html = m_ParentPage.BuildMessage(m_Message, false).Replace("target=\"_blank\"", "")
                    },
                    DisableGestures = true,
                    WidthRequest = 5000,
                    OpenLinksInNewTab = true,
                    HeightRequest = Application.Current.MainPage.Height
                };
                _MainMessage.Children.Add(wv_Message);
            }
            else
            {

                this.wv_Message = new CustomWKWebView
                {
                    Source = new HtmlWebViewSource
                    {
                        Html = m_ParentPage.BuildMessage(m_Message, true)
                    },
                };

                var s = new ScrollView
                {
                    Content = wv_Message
                };
                _MainMessage.Children.Add(s);
            }

            // The auto row is added first, so the header (added without a position) lands in row
            // 0, and the star row makes the message row 1 and fill the remaining height.
            _mainGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            _mainGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            _mainGrid.Children.Add(_MainMessage, 0, _mainGrid.RowDefinitions.Count() - 1);

            // The header has three columns: 50 units for the initials circle, the rest for sender
            // details and 160 units for the action icons.
            var headerGrid = new Grid() { BackgroundColor = Color.White, VerticalOptions = LayoutOptions.Center};
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Absolute) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(160, GridUnitType.Absolute) });

            // True when the signed-in user wrote the message. It hides both reply controls, and
            // CallAllRecipients makes the same check before fetching reply-all recipients.
            var myMessage = MessageInfo.CreateId == DataManager.MultiUser.MultiUserId;

            // Initials come from the first character of the creator, plus the first letter of the
            // second space-separated word if there is one. "First Last" gives "FL", a single word
            // "Name" gives "N", and a three-word "A B C" gives "AB".
            var s_init = "";
            if (!string.IsNullOrWhiteSpace(MessageInfo.Creator))
            {
                s_init = MessageInfo.Creator.Substring(0, 1);
                if (MessageInfo.Creator.Contains(" "))
                {
                    var splt = MessageInfo.Creator.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                    try
                    {
                        if (splt.Count > 1)
                        {
                            s_init += splt[1].Substring(0, 1);
                        }
                    }
                    catch { }
                }
            }

            // The initials are shown on a 40x40 button with a corner radius of 20, which draws it
            // as a circle in the primary colour.
            var lbl_CreatorTitle = new Button()
            {
                Text = s_init,
                WidthRequest = 40,
                HeightRequest = 40,
                CornerRadius = 20,
                FontSize = dataManager.Options.SmallTextSize,
                TextColor = Color.White,
                BackgroundColor = dataManager.Options.Primary,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            headerGrid.Children.Add(lbl_CreatorTitle);

            //Profile Info
            var generalInfoStack = new StackLayout { Spacing = 2, VerticalOptions = LayoutOptions.Center };
            generalInfoStack.Children.Add(new FontLabel()
            {
                Text = MessageInfo.Creator,
                TextColor = DataManager.Options.DarkText,
                FontSize = dataManager.Options.SecondaryTextSize,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                FontFamily = dataManager.Options.TextFamilyBold,
                LineBreakMode = LineBreakMode.TailTruncation,
            });

            var StringTo = "";
            // A null Recipients string gives an empty list. Empty entries from repeated commas are
            // dropped before counting.
            var multiUserList = MessageInfo.Recipients != null ? MessageInfo.Recipients.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList() : new List<string>();
            var count = 3;
            // More than three names are shortened. "A,B,C,D,E" builds "A, B, C, ", the cut at the
            // last comma gives "A, B, C", and the result is "A, B, C + 2 others". Exactly one
            // extra name reads "+ 1 other".
            if (multiUserList.Count > count)
            {
                var otherNo = (multiUserList.Count - count);
                for (var i = 0; i < count; i++)
                {
                    StringTo += multiUserList[i] + ", ";
                }
                StringTo = StringTo.Substring(0, StringTo.LastIndexOf(",", StringComparison.Ordinal));
                StringTo += " + " + otherNo + (otherNo == 1 ? " other" : " others");
            }
            else
            {
                // Three or fewer names show the raw Recipients string, so a null value prints as
                // "To: " with nothing after it.
                StringTo = MessageInfo.Recipients;
            }

            generalInfoStack.Children.Add(new FontLabel()
            {
                Text = "To: " + StringTo,
                TextColor = DataManager.Options.DarkText,
                FontSize = dataManager.Options.SmallTextSize,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                FontFamily = dataManager.Options.TextFamilyLight,
                MaxLines = 2
            });

            // The default shows day, short month name and 24-hour time. A message created on the
            // device's current local date shows "Today" with the time only.
            var createdString =
                $"{MessageInfo.CreateDate:dd MMM HH:mm}";
            if (MessageInfo.CreateDate.Date == DateTime.Now.Date)
            {
                createdString = $"Today {MessageInfo.CreateDate:HH:mm}";
            }

            generalInfoStack.Children.Add(new FontLabel
            {
                Text = createdString,
                TextColor = DataManager.Options.DarkGrey,
                FontSize = dataManager.Options.SmallTextSize,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                FontFamily = dataManager.Options.TextFamilyLight,
            });
            headerGrid.Children.Add(generalInfoStack, 1, 0);

            // Holds the icon frames side by side, right-aligned in the header's third column.
            var selectionGrid = new StackLayout();
            selectionGrid.Margin = new Thickness(10, 15);
            selectionGrid.HorizontalOptions = LayoutOptions.End;
            selectionGrid.Orientation = StackOrientation.Horizontal;

            // Each icon frame's ClassId is the key the shared tap handler switches on, so renaming
            // one requires the matching case to change too.
            var ForwardFrame = new Frame
            {
                AutomationId = "msg_Forward",
                ClassId = "Forward",
                HeightRequest = 40,
                WidthRequest = 40,
                IsClippedToBounds = true,
                BackgroundColor = dataManager.Options.Primary,
                Padding = 0,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0),
                HasShadow = false
            };

            var forwardGrid = new Grid { Padding = 0, Margin = 0 };
            forwardGrid.Children.Add(new SvgCachedImage
            {
                Source = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.icon_forward.svg"),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                DownsampleToViewSize = true,
                HeightRequest = 30,
                Margin = 0
            });
            // A transparent BoxView is layered in the same grid cell on top of the icon, covering
            // the frame's area.
            forwardGrid.Children.Add(new BoxView
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                HeightRequest = 30
            });
            ForwardFrame.Content = forwardGrid;
            selectionGrid.Children.Add(ForwardFrame);
            ForwardFrame.GestureRecognizers.Add(tap_Action);

            // The Reply icon is skipped for the user's own messages, so those show only Forward,
            // Archive and More.
            if (!myMessage)
            {
                var ReplyFrame = new Frame
                {
                    AutomationId = "msg_Reply",
                    ClassId = "Reply",
                    HeightRequest = 40,
                    WidthRequest = 40,
                    IsClippedToBounds = true,
                    BackgroundColor = dataManager.Options.Primary,
                    Padding = 0,
                    HorizontalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0),
                    HasShadow = false
                };


                var replyGrid = new Grid { Padding = 0, Margin = 0 };
                replyGrid.Children.Add(new SvgCachedImage
                {
                    Source = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.icon_reply.svg"),
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill,
                    DownsampleToViewSize = true,
                    HeightRequest = 30,
                    Margin = 0
                });
                replyGrid.Children.Add(new BoxView
                {
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill,
                    HeightRequest = 30
                });
                ReplyFrame.Content = replyGrid;
                selectionGrid.Children.Add(ReplyFrame);
                ReplyFrame.GestureRecognizers.Add(tap_Action);
            }

            var ArchiveFrame = new Frame
            {
                AutomationId = "msg_Archive",
                ClassId = "Archive",
                HasShadow = false,
                HeightRequest = 40,
                WidthRequest = 40,
                IsClippedToBounds = true,
                BackgroundColor = dataManager.Options.Primary,
                Padding = 0,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0),
            };

            var archiveGrid = new Grid { Padding = 0, Margin = 0 };
            archiveGrid.Children.Add(new SvgCachedImage
            {
                Source = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.icon_archive.svg"),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                DownsampleToViewSize = true,
                HeightRequest = 30,
                Margin = 0
            });
            archiveGrid.Children.Add(new BoxView
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                HeightRequest = 30
            });
            ArchiveFrame.Content = archiveGrid;
            selectionGrid.Children.Add(ArchiveFrame);
            ArchiveFrame.GestureRecognizers.Add(tap_Action);

            var MoreFrame = new Frame
            {
                AutomationId = "msg_More",
                ClassId = "More",
                HasShadow = false,
                HeightRequest = 40,
                WidthRequest = 40,
                IsClippedToBounds = true,
                BackgroundColor = dataManager.Options.Primary,
                Padding = 0,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0)
            };

            var ParentLegacyGrid = new Grid { Padding = 0, Margin = 0 };
            ParentLegacyGrid.Children.Add(new CachedImage
            {
                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.MoreIconWhite.png"),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                DownsampleToViewSize = true,
                HeightRequest = 30,
                Margin = 2
            });
            ParentLegacyGrid.Children.Add(new BoxView
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                HeightRequest = 30
            });
            MoreFrame.Content = ParentLegacyGrid;
            selectionGrid.Children.Add(MoreFrame);
            MoreFrame.GestureRecognizers.Add(tap_Action);
            // The sender is cast to Frame; any other sender would make view null and the switch
            // would throw.
            tap_Action.Tapped += async (sender, e) =>
            {
                var view = (sender as Frame);

                string s = "";
                switch (view.ClassId)
                {
                    case "Reply":
                        MultiUserSummary m = new MultiUserSummary() { MultiUserId = m_Message.CreateId, Firstname = m_Message.Creator, Surname = "" };
                        // Every "RE: " and "FW: " in the title is removed before one "RE: " prefix
                        // is added, so "FW: RE: Budget" becomes "RE: Budget". The subject then
                        // goes through DecodeEncodedNonAsciiCharacters.
                        s = "RE: " + m_Message.MessageTitle.Replace("RE: ", "").Replace("FW: ", "");
                        DataManager.RecordActivity(EventHub.ButtonClickId, "View Message - Reply Button");
                        // Replying addresses only the creator, built as a User recipient from
                        // CreateId and the creator's display name.
                        await Navigation.PushAsync(new MessagesCompose(DataManager, MessageInfo, MessageType.Reply, StringExtentions.DecodeEncodedNonAsciiCharacters(s), new List<Recipient>() { new Recipient() { Id = m.MultiUserId, Type = "User", Description = m.Firstname + " " + m.Surname } }, m_ParentPage, null, false));
                        break;
                    case "Archive":
                        // The parent's archive queue is cleared first, so only this message is
                        // archived, and it goes through the inbox or the sent list depending on
                        // which one the parent page is showing.
                        m_ParentPage.MessagesToArchive.Clear();
                        m_ParentPage.MessagesToArchive.Add(mlvi_Current);
                        m_ParentPage.ArchiveSelection(m_ParentPage.InboxMessages ? m_ParentPage.lv_Inbox : m_ParentPage.lv_Sent, true);
                        break;
                    case "More":
                        // The report menu opens through a main-thread dispatch, as
                        // HandleMoreTapped shows dialogs.
                        Device.BeginInvokeOnMainThread(HandleMoreTapped);
                        break;
                    case "Forward":
                        s = "FW: " + m_Message.MessageTitle.Replace("RE: ", "").Replace("FW: ", "");
                        DataManager.RecordActivity(EventHub.ButtonClickId, "View Message - Reply Button");
                        // Forwarding passes null recipients, so the compose page starts with none.
                        await Navigation.PushAsync(new MessagesCompose(DataManager, MessageInfo, MessageType.Forward, StringExtentions.DecodeEncodedNonAsciiCharacters(s), null, m_ParentPage, null, false));
                        break;
                }

                // A press animation shrinks the frame to 80%, holds for 200 ms and restores it.
                // For Reply and Forward it runs only after the navigation push has completed.
                await view.ScaleTo(0.8, 200);
                await Task.Delay(200);
                await view.ScaleTo(1, 200);
            };


            headerGrid.Children.Add(selectionGrid, 2, 0);
            // Added without a position, so the header sits in row 0. The divider below also goes
            // to row 0 and is pinned to its bottom edge by VerticalOptions.End.
            _mainGrid.Children.Add(headerGrid);
            _mainGrid.Children.Add(new BoxView()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 1,
                BackgroundColor = Color.LightGray,
                VerticalOptions = LayoutOptions.End
            });

            // The full-width Reply button appears only for messages from others and goes into a
            // newly appended auto row.
            if (!myMessage)
            {
                btn_Reply = new BackgroundButton()
                {
                    Text = HelperMethods.GetTranslationText("Reply", DataManager),
                    Margin = new Thickness(5),
                    BackgroundColor = DataManager.Options.ButtonBackground,
                    TextColor = DataManager.Options.ButtonText,
                    FontAttributes = FontAttributes.Bold,
                    CornerRadius = DataManager.Options.MainButtonBorders,
                    AutomationId = "msg_ReplyBtn"
                };
                // A translated label longer than 8 characters gets the smaller text size so it
                // fits the button.
                btn_Reply.FontSize = btn_Reply.Text.Length > 8 ? dataManager.Options.SmallTextSize : dataManager.Options.PrimaryTextSize;

                btn_Reply.Clicked += ReplyToMessage;

                if (dataManager.Options.SampleAppView)
                {
                    btn_Reply.IsEnabled = false;
                    if (forwardButton != null)
                        forwardButton.IsEnabled = false;
                }

                _mainGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
                // Count-1 is the row just added, row 2 in a fresh page.
                _mainGrid.Children.Add(btn_Reply, 0, _mainGrid.RowDefinitions.Count() - 1);
            }

            // When a page background image is set, the main grid is made transparent and stacked
            // over the image in a wrapper grid so the image shows through.
            if (dataManager.Options.PageBackgroundImageSource != null)
            {
                var backgroundGrid = new Grid();
                backgroundGrid.Children.Add(new Image() { Source = dataManager.Options.PageBackgroundImageSource, Aspect = Aspect.AspectFill });
                _mainGrid.BackgroundColor = Color.Transparent;
                backgroundGrid.Children.Add(_mainGrid);
                Content = backgroundGrid;
            }
            else
            {
                Content = _mainGrid;
            }

            // Returning false makes the timer fire only once, after 0.1 s. That starts the
            // recipient and attachment requests after the constructor has returned and the content
            // is set.
            Device.StartTimer(TimeSpan.FromSeconds(0.1), () =>
            {
                CallAllRecipients();
                LoadDocuments();
                return false;
            });
        }
        #endregion

        #region Methods

        /// <summary>
        /// Does the same as the Reply icon: the subject gets a single "RE: " prefix and the message
        /// creator is the only recipient.
        /// </summary>
        void ReplyToMessage(object sender, EventArgs e)
        {
            var UserInfo = new MultiUserSummary() { MultiUserId = m_Message.CreateId, Firstname = m_Message.Creator, Surname = "" };
            var s = "RE: " + m_Message.MessageTitle.Replace("RE: ", "").Replace("FW: ", "");
            DataManager.RecordActivity(EventHub.ButtonClickId, "View Message - Reply Button");
            Navigation.PushAsync(new MessagesCompose(DataManager, m_Message, MessageType.Reply, StringExtentions.DecodeEncodedNonAsciiCharacters(s),
                new List<Recipient>() { new Recipient() { Id = UserInfo.MultiUserId, Type = "User", Description = $"{UserInfo.Firstname} {UserInfo.Surname}" } }, m_ParentPage, null, false));
        }

        /// <summary>
        /// Selecting Cancel or dismissing the sheet returns text that matches no case, so nothing
        /// happens.
        /// </summary>
        async void HandleMoreTapped()
        {
            var result = await DisplayActionSheet("More Options", "Cancel", null, new string[] { "Report Message", "Report User"});

            switch (result)
            {
                case "Report Message":
                    // ReportContent's return value only picks the wording. On true the page shows
                    // a success alert; otherwise the main page shows a generic "reported" alert.
                    // Messages are reported by MessageId and users by CreateId.
                    if (HelperMethods.ReportContent(DataManager, m_Message.MessageId, 96))
                        await DisplayAlert("Message Reported", "This message was successfully reported", "OK");
                    else
                        await Application.Current.MainPage.DisplayAlert("Reported", "This has been reported", "OK");
                    break;
                case "Report User":
                    if (HelperMethods.ReportContent(DataManager, m_Message.CreateId, 2))
                        await DisplayAlert("Message Reported", "This user was successfully reported", "OK");
                    else
                        await Application.Current.MainPage.DisplayAlert("Reported", "This has been reported", "OK");
                    break;
                default:
                    break;
            }
            
        }

        /// <summary>
        /// Skipped for the user's own messages. Otherwise it fetches everyone assigned to the
        /// message for a possible Reply All button.
        /// </summary>
        async void CallAllRecipients()
        {
            if (m_Message.CreateId != DataManager.MultiUser.MultiUserId)
            {
                try
                {
                    var result = await DataManager.api.CallApiAsync<List<MessageAssign>>($"/v1/messages/MessageAssign?MessageId={m_Message.MessageId}");
                    // Item1 is the success flag. A failed call adds nothing, and an exception is
                    // reported under the MessageAssign endpoint name.
                    if (result.Item1)
                    {
                        ReplyAllRecipientsCompleted(result.Item2);
                    }
                }
                catch
                {
                    DataManager.APIFaultMessage("Messages/MessageAssign");
                }
            }
        }

        /// <summary>
        /// Reloads the parent list so its read state refreshes. A null parent is skipped and
        /// exceptions go to the generic handler.
        /// </summary>
        private void MarkMessageReadCompleted()
        {
            try
            {
                if (m_ParentPage != null)
                    m_ParentPage.ReloadMessages();
            }
            catch (Exception ex)
            {
                DataManager.GenericFaultHandling(ex);
            }
        }

        /// <summary>
        /// The parameter shadows the field of the same name, so the filtered list used by the Reply
        /// All button is this local one.
        /// </summary>
        private void ReplyAllRecipientsCompleted(List<MessageAssign> l_ReplyAllRecipients)
        {
            try
            {
                // Removes the signed-in user by id, so "Reply All" never includes the sender
                // themselves.
                l_ReplyAllRecipients = l_ReplyAllRecipients.Where(w => w.MultiUserId != DataManager.MultiUser.MultiUserId).ToList(); //Remove myself

                // The button is added only when at least two others remain. With self, A and B
                // assigned, A and B remain and the button shows. With self and A, only A remains,
                // and the plain Reply already covers that.
                if (l_ReplyAllRecipients.Count > 1)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // The row and the button are added on the main thread because this runs
                        // after an awaited API call. The row is appended to whatever rows exist by
                        // then.
                        _mainGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
                        var btn_ReplyAll = new BackgroundButton()
                        {
                            Text = HelperMethods.GetTranslationText("Reply All", DataManager),
                            Margin = new Thickness(5, 0, 5, 5),
                            BackgroundColor = DataManager.Options.ButtonBackground,
                            TextColor = DataManager.Options.ButtonText,
                            FontAttributes = FontAttributes.Bold,
                            CornerRadius = DataManager.Options.MainButtonBorders,
                            AutomationId = "msg_ReplyAllBtn"
                        };
                        // Labels longer than 10 characters get the smaller font.
                        btn_ReplyAll.FontSize = btn_ReplyAll.Text.Length > 10 ? DataManager.Options.SmallTextSize : DataManager.Options.PrimaryTextSize;
                        _mainGrid.Children.Add(btn_ReplyAll, 0, _mainGrid.RowDefinitions.Count() - 1);

                        btn_ReplyAll.Clicked += (sender, e) =>
                        {
                            List<Recipient> Recipients = new List<Recipient>();

                            // Up to 100 recipients are turned into User entries for a reply. A
                            // larger list shows a warning and opens no compose page.
                            if (l_ReplyAllRecipients.Count <= 100)
                            {
                                foreach (MessageAssign m in l_ReplyAllRecipients)
                                {
                                    Recipients.Add(new Recipient() { Id = m.MultiUserId, Type = "User", Description = m.FirstName + " " + m.Surname });
                                }
                                var s = "RE: " + m_Message.MessageTitle.Replace("RE: ", "").Replace("FW: ", "");
                                DataManager.RecordActivity(EventHub.ButtonClickId, "View Message - Reply All Button");
                                Navigation.PushAsync(new MessagesCompose(DataManager, m_Message, MessageType.Reply, StringExtentions.DecodeEncodedNonAsciiCharacters(s), Recipients, m_ParentPage, null, false));
                            }
                            else
                                DisplayAlert(HelperMethods.GetTranslationText("Warning", DataManager), "Too many recipients to reply to.", HelperMethods.GetTranslationText("Close", DataManager));
                        };
                    });
                }
            }
            catch (Exception ex)
            {
                DataManager.GenericFaultHandling(ex); ;
            }
        }

        /// <summary>
        /// Loads the message's attachments from the Attachment container, keyed by the creator's id
        /// and the message id. The parent's b_Clicked flag is reset to false before the request.
        /// </summary>
        private async void LoadDocuments()
        {
            try
            {
                m_ParentPage.b_Clicked = false;
                var result = await DataManager.api.CallApiAsync<List<Documents>>($"/v1/misc/Documents?MultiUserId={m_Message.CreateId}&Container=Attachment&ItemId={m_Message.MessageId}");
                if (result.Item1)
                {
                    GetDocumentsCompleted(result.Item2);
                }
            }
            catch(Exception ex)
            {
                DataManager.APIFaultMessage("Misc/Documents");
            }
        }

        /// <summary>
        /// Stores the list and starts resolving URLs. A null or empty list ends loading with no
        /// attachment strip.
        /// </summary>
        private void GetDocumentsCompleted(List<Documents> result)
        {
            try
            {
                _documents = result;

                if (_documents == null || _documents.Count == 0)
                {
                    return;
                }

                GetNextDocument();
            }
            catch (Exception ex)
            {
                DataManager.GenericFaultHandling(ex);
            }
        }

        /// <summary>
        /// Resolves one document per call and then calls itself. Each call gives one document a
        /// non-blank AzureUrl, either a real URL or "NULL", so n documents take n requests and a
        /// final call that stops at the null check below.
        /// </summary>
        private async void GetNextDocument()
        {
            var document = _documents.FirstOrDefault(d => string.IsNullOrWhiteSpace(d.AzureUrl));

            if (document == null) return;

            try
            {
                // The file is requested by its stored name, the document id, an underscore and the
                // file name, so document 42 named "a.pdf" is requested as "42_a.pdf".
                var result = await DataManager.api.CallApiAsync<Dictionary<string, string>>("/v1/news/AzureUrl?ContainerName=documents&Filename=" + document.DocumentId.ToString() + "_" + document.FileName);

                // An empty or null dictionary marks the document and moves on to the next one.
                if (result.Item2 != null && result.Item2.Count > 0)
                {
                    // Only the first value in the returned dictionary is used as the URL.
                    var azureUrl = result.Item2.First().Value;
                    // The index is found with the same blank-URL test, which points to the
                    // document selected above as long as the list has not changed since.
                    var documentIndex = _documents.IndexOf(_documents.FirstOrDefault(d => string.IsNullOrWhiteSpace(d.AzureUrl)));

                    if (azureUrl == null || string.IsNullOrWhiteSpace(azureUrl))
                    {
                        // The "NULL" marker makes the document non-blank so it is never fetched
                        // again. Loading then continues with the next document.
                        _documents[documentIndex].AzureUrl = "NULL";
                        GetNextDocument();
                    }
                    else
                    {
                        _documents[documentIndex].AzureUrl = azureUrl;

                        // The tile is built on the main thread, while the next document request
                        // starts straight away.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            DisplayAttachment(_documents[documentIndex].FileName.GetFileType(), _documents[documentIndex]);
                        });

                        GetNextDocument();
                    }

                }
                else
                {
                    document.AzureUrl = "NULL";
                    GetNextDocument();
                }
            }
            catch (Exception ex)
            {
                // An exception ends the chain here, and any documents still blank stay unresolved.
                DataManager.GenericFaultHandling(ex);
            }
        }

        /// <summary>
        /// Adds one attachment tile to the strip under the message. The strip is created on the
        /// first call.
        /// </summary>
        private void DisplayAttachment(FileType type, Documents document)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (_images == null)
                {
                    // The first attachment also appends a main-grid row, which holds
                    // _messageButtonsGrid when that grid exists and the message is from someone
                    // else.
                    _mainGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });

                    // The strip scrolls sideways inside a 150-unit second row of the message grid,
                    // below the web view.
                    _images = new StackLayout { Orientation = StackOrientation.Horizontal, Margin = 5, HeightRequest = 150 };
                    _MainMessage.RowDefinitions.Add(new RowDefinition { Height = new GridLength(150) });
                    _MainMessage.Children.Add(new ScrollView { Content = _images, Orientation = ScrollOrientation.Horizontal, HeightRequest = 150 }, 0, 1);

                    if (m_Message.CreateId != DataManager.MultiUser.MultiUserId && _messageButtonsGrid != null)
                    {
                        _mainGrid.Children.Add(_messageButtonsGrid, 0, _mainGrid.RowDefinitions.Count() - 1);
                    }
                }


                // Image files load a 90x90 preview straight from their URL. Other types show a
                // 120x120 icon from FileImage.
                var image = new CachedImageExtended
                {
                    HeightRequest = type == FileType.Image ? 90 : 120,
                    WidthRequest = type == FileType.Image ? 90 : 120,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    DownsampleToViewSize = true,
                    Aspect = Aspect.AspectFit,
                    Source = type == FileType.Image ? new Uri(document.AzureUrl) : ImageSource.FromResource(FileImage(type))
                };

                var tap = new TapGestureRecognizer();
                // A tap opens the document in its own page.
                tap.Tapped += (sender, e) =>
                { Navigation.PushAsync(new ViewDocument(DataManager, document)); };
                image.LongPress += (s, e) =>
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        var result = await DisplayActionSheet(HelperMethods.GetTranslationText("Options", DataManager), HelperMethods.GetTranslationText("Cancel", DataManager), null,
                            new string[] { HelperMethods.GetTranslationText("Save to gallery", DataManager) });

                        // The action sheet returns the chosen button text, so the check compares
                        // against the same translated string. Cancel or dismissal returns early.
                        if (result != HelperMethods.GetTranslationText("Save to gallery", DataManager)) { return; }

                        try
                        {
                            // The device service saves from the document URL. Any exception it
                            // throws leads to the failure alert rather than the success one.
                            IDevice.SaveImageSourceToDevice(document.AzureUrl);
                            await DisplayAlert(HelperMethods.GetTranslationText("Notice", DataManager), $"{HelperMethods.GetTranslationText("The image has successfully been saved to your gallery", DataManager)}!", HelperMethods.GetTranslationText("Close", DataManager));
                        }
                        catch
                        {
                            await DisplayAlert(HelperMethods.GetTranslationText("Notice", DataManager), HelperMethods.GetTranslationText("Unable to save image to gallery", DataManager), HelperMethods.GetTranslationText("Close", DataManager));
                        }
                    });
                };
                image.GestureRecognizers.Add(tap);
                _images.Children.Add(image);
            });
        }

        /// <summary>
        /// Maps a file type to the resource name of its icon. Image shares the document icon, and
        /// types not listed fall back to the folder icon.
        /// </summary>
        private string FileImage(FileType file)
        {
            string s = null;
            switch (file)
            {
                case FileType.Url:
                    s = "Bravatec.Xamarin.Shell.Images.BookUrl.png";
                    break;
                case FileType.Pdf:
                    s = "Bravatec.Xamarin.Shell.Images.BookPDF.png";
                    break;
                case FileType.Excel:
                    s = "Bravatec.Xamarin.Shell.Images.BookXLS.png";
                    break;
                case FileType.Image:
                case FileType.Docs:
                    s = "Bravatec.Xamarin.Shell.Images.BookDoc.png";
                    break;
                case FileType.Video:
                    s = "Bravatec.Xamarin.Shell.Images.BookVideo.png";
                    break;
                default:
                    s = "Bravatec.Xamarin.Shell.Images.BookFolder.png";
                    break;
            }
            return s;
        }
        #endregion
    }
}
