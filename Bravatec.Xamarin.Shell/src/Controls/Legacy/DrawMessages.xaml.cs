/*
 * Builds a messages screen as a Grid with a search entry and compose icon, Inbox and Sent tab
 * labels, and two overlapping lists with a loading spinner and an empty-state label. It also has
 * Delete Selected and Create new buttons. Messages come from the API page by page into per-tab
 * caches, or into a separate search cache while searching. Each completion handler passes control
 * to DrawLoadedMessages on the main thread, which turns the results into rows and splits them
 * between the two lists by whether the current user created them. The active tab is tracked both
 * by the tab labels' text colour and by InboxMessages, and many methods read that colour, so
 * SwitchTab must keep the two in step. Scrolling to the last row loads the next page, typing
 * triggers a delayed server search, and rows can be archived one at a time or as a checked
 * selection.
 */
using Bravatec.Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell.Controls.Legacy
{
    /// <summary>
    /// Grid-based messages screen that is itself the root grid (g_Main) and pushes compose and view
    /// pages through its own Navigation property.
    /// </summary>
    public class DrawMessages : Grid
    {
        /// <summary>
        /// Tap behaviour mode; only Open is acted on, in MessageClicked.
        /// </summary>
        private enum SelectionType
        {
            Select,
            Open
        }
        /// <summary>
        /// Tabs accepted by SwitchTab.
        /// </summary>
        private enum Tab
        {
            Inbox,
            Sent
        }
        /// <summary>
        /// Shared app services: options for colours and sizes, the API client, activity logging,
        /// fault handlers, and the signed-in MultiUser whose id decides whether a row goes to the
        /// inbox or the sent list.
        /// </summary>
        private DataManager DataManager;
        private SelectionType CurrentSelectionType = SelectionType.Open;
        /// <summary>
        /// Raw inbox results gathered page after page; GetMessagesCompleted appends, ReloadMessages
        /// clears, and archiving removes entries by MessageId.
        /// </summary>
        internal List<GetMultiUserMessagesResult> l_InboxMessages = new List<GetMultiUserMessagesResult>();
        /// <summary>
        /// Sent-box counterpart of the inbox cache, which may also hold a locally inserted pending
        /// placeholder at index 0.
        /// </summary>
        internal List<GetMultiUserMessagesResult> l_SentMessages = new List<GetMultiUserMessagesResult>();
        /// <summary>
        /// Results of the latest search, replaced as a whole on each search completion.
        /// </summary>
        internal List<GetMultiUserMessagesResult> l_SearchMessages = new List<GetMultiUserMessagesResult>();
        /// <summary>
        /// Next page numbers sent to the paged endpoint; they start at 1, are raised by the
        /// ItemAppearing handlers and are reset by ResetCalls.
        /// </summary>
        int i_CurrentInboxPage = 1, i_CurrentSentBoxPage = 1;
        /// <summary>
        /// Rows checked through their OnCheck command; while the list is non-empty the Delete
        /// Selected button is shown.
        /// </summary>
        internal List<MessageListViewItem> MessagesToArchive = new List<MessageListViewItem>();
        TapGestureRecognizer tap_Edit = new TapGestureRecognizer();
        /// <summary>
        /// True while the inbox tab is active; DrawLoadedMessages uses it to pick which cache to
        /// render and whether rows show the creator or the recipients.
        /// </summary>
        internal bool InboxMessages = true;   
        private Entry e_Search;
        private Button btn_Compose;
        private Button btn_DeleteSelected;
        internal ListView lv_Inbox;
        internal ListView lv_Sent;
        private ActivityIndicator ai_Loading;
        private Label lbl_NoMessages;
        private Label lbl_Inbox;
        private Label lbl_Sent;
        private StackLayout sl_InboxSent;
        private Grid g_Main;
        /// <summary>
        /// Message to open automatically once a load returns it; it is zeroed after the first
        /// lookup, found or not, so later loads do not reopen it.
        /// </summary>
        int i_MessageIdToLoad;
        /// <summary>
        /// Text captured on the last TextChanged, compared with the entry text when the delayed
        /// search timer fires.
        /// </summary>
        private string s_SearchText = "";
        private bool GarbageCollected;
        /// <summary>
        /// Set when a page comes back empty, which stops the scroll handlers from asking for more
        /// until ResetCalls.
        /// </summary>
        private bool NoMoreInboxToLoad, NoMoreSentBoxToLoad;
        /// <summary>
        /// Display rows merged from all loads, with duplicates by MessageId skipped; both list
        /// views are rebuilt from this collection on every draw.
        /// </summary>
        ObservableCollection<MessageListViewItem> l_MessageItems = new ObservableCollection<MessageListViewItem>();
        /// <summary>
        /// Id of a message queued for sending but not yet returned by the API;
        /// GetSentMessagesCompleted shows it once as a placeholder row and then clears it together
        /// with PendingHTMLContent.
        /// </summary>
        public int PendingMessageId;
        public string PendingHTMLContent = "";

        /// <summary>
        /// Builds the whole layout, then starts the first load; if MessageIdToLoad is above zero,
        /// that message is opened automatically when it first shows up in a loaded set.
        /// </summary>
        public DrawMessages(DataManager dataManager, int MessageIdToLoad = 0)
        {
            DataManager = dataManager;
            BackgroundColor = this.DataManager.Options.PageBackground;
            BackgroundColor = dataManager.Options.PageBackground;           
            // Replaces the DataAccess on the shared DataManager with a new instance, so every
            // holder of that DataManager sees the new one.
            this.DataManager.DataAccess = new DataAccess();
            i_MessageIdToLoad = MessageIdToLoad;            

            // The control is its own main grid; g_Main is only an alias for this.
            g_Main = this;
            // Full Frame
            Grid g_FullFrame = new Grid { RowSpacing = 0, ColumnSpacing = 0, BackgroundColor = this.DataManager.Options.PageBackground,  IsVisible = true};
            g_FullFrame.BackgroundColor = Color.Transparent;
            // Rows are: 0 search and compose icon, 1 tab strip, 2 lists with loader and empty
            // label stacked, 3 action buttons; only row 2 takes the remaining height.
            g_FullFrame.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_FullFrame.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_FullFrame.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            g_FullFrame.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            // Search Bar + Create New Message Button
            e_Search = new CustomEntry { Text = "", BackgroundColor = Color.White, TextColor = this.DataManager.Options.DarkText, HeightRequest = 40, PlaceholderColor = this.DataManager.Options.PlaceholderTextColour, IsEnabled = false, Placeholder = HelperMethods.GetTranslationText("Search", this.DataManager), VerticalOptions = LayoutOptions.CenterAndExpand, Keyboard = Keyboard.Create(KeyboardFlags.None), FontSize = 15, AutomationId = "msg_SearchEntry" };
            // Search starts disabled and is enabled by DrawLoadedMessages after the first render;
            // this handler is removed for a moment by clearText while it empties the box.
            e_Search.TextChanged += E_Search_TextChanged;
            // The right margin of 55 leaves room in the same row-0 cell for the 40-wide compose
            // icon frame and its right margin of 10.
            Frame f_SearchBox = new Frame { HasShadow = false, BackgroundColor = Color.Transparent, Padding = new Thickness(10, 0), Content = e_Search, HeightRequest = 60, Margin = new Thickness(0,0,55,0) };
            g_FullFrame.Children.Add(f_SearchBox);

            // Create New Message Button
            Frame f_NewScan = new Frame { AutomationId = "msg_Compose", ClassId = "Compose", HeightRequest = 40, WidthRequest = 40, IsClippedToBounds = true, BackgroundColor = dataManager.Options.Primary, Padding = 0, HorizontalOptions = LayoutOptions.End, Margin = new Thickness(0, 15, 10, 15), HasShadow = false };
            // Add Plus sign
            Grid grd_Plus = new Grid { Padding = 0, Margin = 0, BackgroundColor = Color.Transparent };
            // Transparent filler under the icon so the icon grid keeps a height of 30.
            BoxView BoxView_Border_Plus = new BoxView { BackgroundColor = this.DataManager.Options.Transparent, HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Fill, HeightRequest = 30 };
            grd_Plus.Children.Add(BoxView_Border_Plus);
            CachedImageExtended image_Plus = new CachedImageExtended { Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.EditIcon.png"), HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Fill, DownsampleToViewSize = true, HeightRequest = 30, Margin = 0, AutomationId = "msg_Edit" };
            grd_Plus.Children.Add(image_Plus);
            f_NewScan.Content = grd_Plus;
            g_FullFrame.Children.Add(f_NewScan);

            
            image_Plus.GestureRecognizers.Add(tap_Edit);
            // The handler is async, so the compose page push is awaited before the scale feedback
            // plays.
            tap_Edit.Tapped += async delegate
            {
                // image_Plus sits in grd_Plus, which is the content of f_NewScan, so two Parent
                // steps reach that frame; its ClassId is Compose, so compose opens unless the
                // ClassId has been changed to Delete.
                Frame fr = (Frame)(image_Plus.Parent.Parent);
                if (fr.ClassId != "Delete")
                {
                    await Navigation.PushAsync(new MessagesCompose(this.DataManager, null, MessageType.New, null, null, this, null, false));
                }
                // Tap feedback: the frame shrinks to 80% over 200 ms, holds for 200 ms, then grows
                // back over 200 ms.
                await fr.ScaleTo(0.8, 200);
                await Task.Delay(200);
                await fr.ScaleTo(1, 200);
            };

            // Add the tab menu            
            sl_InboxSent = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 15, BackgroundColor = this.DataManager.Options.PageBackground };
            sl_InboxSent.BackgroundColor = Color.Transparent;
            var sv = new ScrollView { Padding = new Thickness(15, 5, 10, 15), Content = sl_InboxSent, BackgroundColor = this.DataManager.Options.PageBackground, Orientation = ScrollOrientation.Horizontal };
            sv.BackgroundColor = Color.Transparent;
            // The tab strip scrolls sideways in row 1.
            g_FullFrame.Children.Add(sv, 0, 1);
            // The active-tab colour is AltPrimary when it differs from Primary and Primary
            // otherwise; Inbox starts active and Sent starts in Secondary.
            lbl_Inbox = new FontLabel
            {
                Text = HelperMethods.GetTranslationText("Inbox", this.DataManager),
                TextColor = this.DataManager.Options.Primary == this.DataManager.Options.AltPrimary ? this.DataManager.Options.Primary : this.DataManager.Options.AltPrimary,
                FontSize = dataManager.Options.LargeTextSize,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                FontFamily = dataManager.Options.TextFamilyBold,
                AutomationId = "msg_Inbox"
            };
            sl_InboxSent.Children.Add(lbl_Inbox);
            // Tab taps are ignored while the loader spins, so the tab cannot change during a load.
            lbl_Inbox.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (!ai_Loading.IsRunning)
                    {
                        SwitchTab(Tab.Inbox);
                    }
                })
            });;

            lbl_Sent = new FontLabel
            {
                Text = HelperMethods.GetTranslationText("Sent", this.DataManager),
                TextColor = this.DataManager.Options.Secondary,
                FontSize = dataManager.Options.LargeTextSize,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                FontFamily = dataManager.Options.TextFamilyBold,
                AutomationId = "msg_Sentbox"
            };
            sl_InboxSent.Children.Add(lbl_Sent);
            // Same loader guard as the Inbox label.
            lbl_Sent.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (!ai_Loading.IsRunning)
                    {
                        SwitchTab(Tab.Sent);
                    }
                })
            });

            // Hidden until at least one row is checked.
            btn_DeleteSelected = new Bravatec.Xamarin.Forms.BackgroundButton { IsVisible = false, BackgroundColor = Color.FromHex("b04040"), TextColor = Color.White, FontSize = this.DataManager.Options.PrimaryTextSize, Text = HelperMethods.GetTranslationText("Delete Selected", this.DataManager), FontAttributes = FontAttributes.Bold, CornerRadius = this.DataManager.Options.MainButtonBorders, AutomationId = "msg_Delete" };
            btn_DeleteSelected.Clicked += delegate
            {
                // Picks the active tab's list by comparing the Inbox label colour with the active
                // colour.
                ArchiveSelection(lbl_Inbox.TextColor == (this.DataManager.Options.Primary == this.DataManager.Options.AltPrimary ? this.DataManager.Options.Primary : this.DataManager.Options.AltPrimary) ? lv_Inbox : lv_Sent);
            };

            btn_Compose = new Bravatec.Xamarin.Forms.BackgroundButton { BackgroundColor = this.DataManager.Options.ButtonBackground, TextColor = this.DataManager.Options.ButtonText, FontSize = this.DataManager.Options.PrimaryTextSize, Text = HelperMethods.GetTranslationText("Create new", this.DataManager), CornerRadius = this.DataManager.Options.MainButtonBorders, AutomationId="msg_ComposeBtn" };
            // Captured flag that drops repeated Create new taps until half a second after the
            // compose page push finishes.
            bool ComposeClicked = false;
            btn_Compose.Clicked += async delegate
            {
                if (!ComposeClicked)
                {
                    ComposeClicked = true;
                    // Activity code 34 is shared by the compose, tab and message-selection logs;
                    // search changes use 37.
                    DataManager.RecordActivity(34, "Messages - Compose Message Button");
                    await Navigation.PushAsync(new MessagesCompose(this.DataManager, null, MessageType.New, null, null, this, null, false));
                    await Task.Delay(500);
                    ComposeClicked = false;
                }
            };
            // The delete button sits above the compose button; the panel fills row 3 of the frame.
            Grid grd_CreateNewMessages = new Grid { RowSpacing = 0, BackgroundColor = this.DataManager.Options.SearchBackground };
            grd_CreateNewMessages.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            grd_CreateNewMessages.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            grd_CreateNewMessages.Children.Add(btn_DeleteSelected);
            grd_CreateNewMessages.Children.Add(btn_Compose, 0, 1);

            var f_CreateNewMessage = new Frame { HasShadow = false, BackgroundColor = Color.Transparent, Padding = 3, Content = grd_CreateNewMessages };
            g_FullFrame.Children.Add(f_CreateNewMessage, 0, 3);
            // Inbox List
            lv_Inbox = new ListView(ListViewCachingStrategy.RetainElement)
            {
                IsVisible = true,
                RowHeight = 70,
                SeparatorVisibility = SeparatorVisibility.None,
                SeparatorColor = Color.Transparent,
                BackgroundColor = this.DataManager.Options.PageBackground,
                AutomationId = "msg_InboxList"
            };
            AutomationProperties.SetIsInAccessibleTree(lv_Inbox, false);
            lv_Inbox.BackgroundColor = Color.Transparent;
            // RetainElement keeps each row cell with its item, and every row is built from
            // ListViewRowMultiSelect.
            lv_Inbox.ItemTemplate = new DataTemplate(typeof(Bravatec.Xamarin.Forms.ListViewRowMultiSelect));
            // Reaching the last inbox row triggers the next page load.
            lv_Inbox.ItemAppearing += Lv_Inbox_ItemAppearing;
            // Both lists, the loader and the empty label share row 2, and their visibility decides
            // which one shows.
            g_FullFrame.Children.Add(lv_Inbox, 0, 2);
            // Sent list
            lv_Sent = new ListView(ListViewCachingStrategy.RetainElement)
            {
                IsVisible = false,
                RowHeight = 70,
                SeparatorVisibility = SeparatorVisibility.None,
                SeparatorColor = Color.Transparent,
                BackgroundColor = this.DataManager.Options.PageBackground,
                AutomationId = "msg_SentList"
            };
                AutomationProperties.SetIsInAccessibleTree(lv_Sent, false);
                lv_Sent.BackgroundColor = Color.Transparent;
            // Only the sent list hooks ItemTapped into MessageClicked; rows in both lists also
            // carry an OpenMessageTap command set in DrawLoadedMessages.
            lv_Sent.ItemTapped += MessageClicked;
            lv_Sent.ItemTemplate = new DataTemplate(typeof(Bravatec.Xamarin.Forms.ListViewRowMultiSelect));
            lv_Sent.ItemAppearing += Lv_Sent_ItemAppearing;
            g_FullFrame.Children.Add(lv_Sent, 0, 2);
            // The loader starts visible and running. Its IsVisible doubles as the busy flag
            // checked by the scroll handlers, and DrawLoadedMessages turns it off.
            ai_Loading = new ActivityIndicator { Color = this.DataManager.Options.ActivityIndicatorColor, IsVisible = true, IsRunning = true, WidthRequest = 15, HeightRequest = 15, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            g_FullFrame.Children.Add(ai_Loading, 0, 2);
            lbl_NoMessages = new Label { IsVisible = false, Text = HelperMethods.GetTranslationText("No messages", this.DataManager), FontSize = dataManager.Options.SecondaryTextSize, FontFamily = dataManager.Options.TextFamily, TextColor = this.DataManager.Options.AlternativeTextOnDarkBackground, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            g_FullFrame.Children.Add(lbl_NoMessages, 0, 2);
            


            // The optional background image is added first so that it lies beneath the full frame.
            if (dataManager.Options.PageBackgroundImageSource != null)
            {
                // main grid containds image
                g_Main.Children.Add(new Image { Source = dataManager.Options.PageBackgroundImageSource, Aspect = Aspect.AspectFill });
            }

            // main grid contains fulll frame
            g_Main.Children.Add(g_FullFrame);
            // Called last because it reads lbl_Inbox, e_Search and the lists, which must already
            // exist.
            ReloadMessages();
        }
        bool b_Searching;
        private void SwitchSelectMode()
        {
        }
        /// <summary>
        /// Delayed search: each change records the text and starts a one-shot timer. A second
        /// later, a search runs if s_SearchText still equals the entry text and no search is in
        /// flight; empty text instead restores the cached pages.
        /// </summary>
        private void E_Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                s_SearchText = e_Search.Text;

                DataManager.RecordActivity(37, "Messages - Search Text Changed - " + e_Search.Text);

                // A single character neither searches nor reverts; lengths of 0 and of 2 or more
                // go on to the timer.
                if (new int[] { 1 }.Contains(e_Search.Text.Length))
                {
                    return;
                }
                // The loader is shown at once, which also blocks tab taps while the timer waits.
                ai_Loading.IsVisible = true;
                ai_Loading.IsRunning = true;
                // Returning false makes each timer fire only once, and b_Searching keeps a second
                // search from starting while one is under way.
                Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                  {
                      if (s_SearchText == e_Search.Text && !b_Searching)
                      {
                          if (!string.IsNullOrWhiteSpace(e_Search.Text))
                          {// Search - start to show all messages for search, based on search kwywords
                              b_Searching = true;
                              // Page counters and end flags are reset so normal paging starts over
                              // after the search is cleared.
                              ResetCalls();
                              ai_Loading.IsRunning = true;
                              ai_Loading.IsVisible = true;
                              // The second argument is true when the Inbox label shows AltPrimary,
                              // so the search targets the box of the active tab.
                              SearchMessages(e_Search.Text, lbl_Inbox.TextColor == this.DataManager.Options.AltPrimary);
                          }
                          else
                          {// Revert "searching" to normal loaded messages
                              // With empty text, rows are cleared and redrawn from the cached
                              // pages of the active tab.
                              l_MessageItems.Clear();
                              DrawLoadedMessages(false);
                          }
                      }
                      return false;
                  });
            }
            catch { }
        }
        /// <summary>
        /// Returns both boxes to page 1 and allows paging again.
        /// </summary>
        private void ResetCalls()
        {
            NoMoreInboxToLoad = false;
            NoMoreSentBoxToLoad = false;
            i_CurrentInboxPage = 1;
            i_CurrentSentBoxPage = 1;
        }
        /// <summary>
        /// Full refresh: drops all cached rows, clears the search text without firing a search, and
        /// fetches page 1 of whichever tab is active.
        /// </summary>
        internal void ReloadMessages()
        {
            try
            {
                ResetCalls();
                // Replaces the row collection; the lists keep their current sources until
                // DrawLoadedMessages assigns new ones.
                l_MessageItems = new ObservableCollection<MessageListViewItem>();
                l_InboxMessages.Clear();
                l_SentMessages.Clear();
                clearText();
                // The active tab is judged by the Inbox label colour.
                if (lbl_Inbox.TextColor == (this.DataManager.Options.Primary == this.DataManager.Options.AltPrimary ? this.DataManager.Options.Primary : this.DataManager.Options.AltPrimary))
                {
                    LoadMessages();
                }
                else
                {
                    // The sent list is emptied so that no stale rows show before the load
                    // completes.
                    lv_Sent.ItemsSource = null;
                    LoadSentMessages();
                }
                GC.Collect();
            }
            catch { }
        }
        /// <summary>
        /// Runs a server search over one box. On success GetSearchMessagesCompleted draws the
        /// results; on an unsuccessful response the search flag and loader are reset.
        /// </summary>
        public async void SearchMessages(string SearchTerm, bool Inbox)
        {
            try
            {
                // SearchTerm is URI-escaped, with null turned into empty, and Inbox is written as
                // True or False.
                var c = await DataManager.api.CallApiAsync<List<GetMultiUserMessagesResult>>($"/v1/messages/all?Inbox={Inbox}&SearchTerm={Uri.EscapeDataString(SearchTerm ?? "")}", RequestMethod.GET, null, null, false);
                bool l_bSearchWasSuccess = c.Result;
                List<GetMultiUserMessagesResult> l_SearchResult = c.Response;
                if (l_bSearchWasSuccess)
                {
                    GetSearchMessagesCompleted(l_SearchResult);
                }
                else
                {
                    b_Searching = false;
                    ai_Loading.IsRunning = false;
                    ai_Loading.IsVisible = false;
                }
            }
            catch
            {
                DataManager.APIFaultMessage("Messages/All", null);
            }
        } 
        /// <summary>
        /// Fetches the current inbox page, with MessagesPageLimit as the page size and
        /// i_CurrentInboxPage as the page number; an unsuccessful result is dropped without
        /// touching the loader.
        /// </summary>
        public async void LoadMessages()
        {
            try
            {
                var c = await DataManager.api.CallApiAsync<List<GetMultiUserMessagesResult>>($"/v1/messages/Paged?Inbox=true&PageSize={this.DataManager.Options.MessagesPageLimit}&CurrentPage={i_CurrentInboxPage}", RequestMethod.GET, null, null, false);
                bool l_bGetMessagesWasSuccess = c.Result;
                List<GetMultiUserMessagesResult> l_Messages = c.Response;
                if (l_bGetMessagesWasSuccess)
                {
                    GetMessagesCompleted(l_Messages);
                }
            }
            catch
            {
                DataManager.APIFaultMessage("Messages/Inbox", null);
            }
        }
        /// <summary>
        /// Sent-box counterpart of LoadMessages, using i_CurrentSentBoxPage.
        /// </summary>
        public async void LoadSentMessages()
        {
            try
            {
                var c = await DataManager.api.CallApiAsync<List<GetMultiUserMessagesResult>>($"/v1/messages/Paged?Inbox=false&PageSize={this.DataManager.Options.MessagesPageLimit}&CurrentPage={i_CurrentSentBoxPage}", RequestMethod.GET, null, null, false);
                bool l_bGetSentMessagesWasSuccess = c.Result;
                List<GetMultiUserMessagesResult> l_SentboxMessages = c.Response;
                if (l_bGetSentMessagesWasSuccess)
                {
                    GetSentMessagesCompleted(l_SentboxMessages);
                }
            }
            catch
            {
                DataManager.APIFaultMessage("Messages/Sentbox", null);
            }
        }
        /// <summary>
        /// Endless scroll for the sent list: when its last row appears, with no search text, no
        /// load running and more pages possible, the next page is requested.
        /// </summary>
        private void Lv_Sent_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            try
            {
                var item = e.Item as MessageListViewItem;
                // ItemsSource is cast to a sequence of rows; a null source or an empty one throws
                // here, and the catch ends the handler.
                var lastItem = ((System.Collections.Generic.IEnumerable<MessageListViewItem>)lv_Sent.ItemsSource).Cast<MessageListViewItem>().Last();
                if (e_Search.Text.Length == 0 & item == lastItem && !ai_Loading.IsVisible && !NoMoreSentBoxToLoad)
                {
                    ai_Loading.IsVisible = true;
                    ai_Loading.IsRunning = true;
                    // The counter is raised before the call so that LoadSentMessages asks for the
                    // next page; for example, page 1 becomes 2.
                    i_CurrentSentBoxPage++;
                    LoadSentMessages();
                }
            }
            catch (Exception ex) { ex.ToString(); }
        }
        /// <summary>
        /// Inbox counterpart of Lv_Sent_ItemAppearing, using i_CurrentInboxPage and
        /// NoMoreInboxToLoad.
        /// </summary>
        private void Lv_Inbox_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            try
            {
                var item = e.Item as MessageListViewItem;
                var lastItem = ((System.Collections.Generic.IEnumerable<MessageListViewItem>)lv_Inbox.ItemsSource).Cast<MessageListViewItem>().Last();
                if (e_Search.Text.Length == 0 & item == lastItem && !ai_Loading.IsVisible && !NoMoreInboxToLoad)
                {
                    ai_Loading.IsVisible = true;
                    ai_Loading.IsRunning = true;
                    i_CurrentInboxPage++;
                    LoadMessages();

                }

            }
            catch (Exception ex) { ex.ToString(); }
        }
        /// <summary>
        /// Empties the search box without starting a search by unhooking the handler during the
        /// change; rows are cleared only when there was text.
        /// </summary>
        private void clearText()
        {
            if (e_Search.Text.Length > 0)
            {
                e_Search.TextChanged -= E_Search_TextChanged;
                e_Search.Text = "";
                l_MessageItems.Clear();
                e_Search.TextChanged += E_Search_TextChanged;
            }
        }
        /// <summary>
        /// Acts only if the target tab is not already active, judged by its label colour. It
        /// recolours both labels, swaps list visibility and clears the search, then fetches when
        /// that box has no cached results or redraws from the cache.
        /// </summary>
        private void SwitchTab(Tab TabToSwitchTo)
        {
            try
            {
                // Set before any check so that DrawLoadedMessages renders the newly chosen tab.
                InboxMessages = TabToSwitchTo == Tab.Inbox;
                switch (TabToSwitchTo)
                {
                    case Tab.Inbox:
                        if (lbl_Inbox.TextColor != (this.DataManager.Options.Primary == this.DataManager.Options.AltPrimary ? this.DataManager.Options.Primary : this.DataManager.Options.AltPrimary))
                        {
                            this.DataManager.RecordActivity(34, "Messages - Inbox Tab");
                            lbl_Inbox.TextColor = this.DataManager.Options.Primary == this.DataManager.Options.AltPrimary ? this.DataManager.Options.Primary : this.DataManager.Options.AltPrimary;
                            lbl_Sent.TextColor = this.DataManager.Options.Secondary;
                            lv_Inbox.IsVisible = true;
                            lv_Sent.IsVisible = false;
                            clearText();
                            // Nothing is cached for this tab yet, so a fetch is made; otherwise
                            // the tab is redrawn from its cache without a request.
                            if (l_InboxMessages == null || l_InboxMessages.Count == 0)
                            {
                                ai_Loading.IsVisible = true;
                                ai_Loading.IsRunning = true;
                                LoadMessages();

                            }
                            else
                            {
                                DrawLoadedMessages(false);
                            }
                        }
                        break;
                    case Tab.Sent:
                        // Sent mirrors the Inbox branch, clearing the search before logging.
                        if (lbl_Sent.TextColor != (this.DataManager.Options.Primary == this.DataManager.Options.AltPrimary ? this.DataManager.Options.Primary : this.DataManager.Options.AltPrimary))
                        {
                            clearText();
                            this.DataManager.RecordActivity(34, "Messages - Sent Tab");
                            lbl_Sent.TextColor = this.DataManager.Options.Primary == this.DataManager.Options.AltPrimary ? this.DataManager.Options.Primary : this.DataManager.Options.AltPrimary;
                            lbl_Inbox.TextColor = this.DataManager.Options.Secondary;
                            lv_Sent.IsVisible = true;
                            lv_Inbox.IsVisible = false;
                            if (l_SentMessages == null || l_SentMessages.Count == 0)
                            {
                                ai_Loading.IsVisible = true;
                                ai_Loading.IsRunning = true;
                                LoadSentMessages();
                            }
                            else
                            {
                                DrawLoadedMessages(false);
                            }
                        }
                        break;
                }
            }
            catch (Exception ex) { ex.ToString(); }
        }       
        /// <summary>
        /// Stores the search results and draws them as the only rows; then, if an automatic open is
        /// pending, looks for that id among the results.
        /// </summary>
        private void GetSearchMessagesCompleted(List<GetMultiUserMessagesResult> l)
        {
            try
            {
                // Copied with ToList, so the cache does not share the list passed in.
                l_SearchMessages = l.ToList();
                NoMoreSentBoxToLoad =  l.Count == 0;
                // Drawing and navigation are posted to the main thread because the UI is changed
                // from the API completion.
                Device.BeginInvokeOnMainThread(() =>
                {
                    b_Searching = false;
                    DrawLoadedMessages(true);
                    if (i_MessageIdToLoad > 0)
                    {
                        var message = l_SearchMessages.FirstOrDefault(f => f.MessageId == i_MessageIdToLoad);
                        i_MessageIdToLoad = 0;
                        if (message != null)
                        {
                            // Row built from the raw result for the view page, with the creator as
                            // SenderText.
                            var mlvi = new MessageListViewItem(this.DataManager.Options) { MessageId = message.MessageId, MessageTitle = message.MessageTitle, HtmlContent = message.HtmlContent, CreateId = message.CreateId, CreateDate = message.CreateDate, Creator = message.Creator, HasRead = message.HasRead, Recipients = message.Recipients, SenderText = message.Creator };
                            Navigation.PushAsync(new MessagesView(this.DataManager, this, mlvi));
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                Device.BeginInvokeOnMainThread(() => { this.DataManager.GenericFaultHandling(ex); });
            }
        }
        /// <summary>
        /// Appends a fetched inbox page, marks the inbox as exhausted when the page is empty,
        /// redraws, and opens the pending MessageIdToLoad if it is in the cache.
        /// </summary>
        private void GetMessagesCompleted(List<GetMultiUserMessagesResult> l)
        {
            try
            {
                l_InboxMessages.AddRange(l);
                NoMoreInboxToLoad = l.Count == 0;
                Device.BeginInvokeOnMainThread(() =>
                {
                    DrawLoadedMessages(false);
                    if (i_MessageIdToLoad > 0)
                    {
                        var message = l_InboxMessages.FirstOrDefault(f => f.MessageId == i_MessageIdToLoad);
                        i_MessageIdToLoad = 0;
                        if (message != null)
                        {
                            var mlvi = new MessageListViewItem(this.DataManager.Options) { MessageId =  message.MessageId, MessageTitle = message.MessageTitle, HtmlContent = message.HtmlContent, CreateId = message.CreateId, CreateDate = message.CreateDate, Creator = message.Creator, HasRead = message.HasRead, Recipients = message.Recipients, SenderText = message.Creator };
                            Navigation.PushAsync(new MessagesView(this.DataManager, this, mlvi));
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                Device.BeginInvokeOnMainThread(() => { this.DataManager.GenericFaultHandling(ex); });
            }
        }
        /// <summary>
        /// Appends a sent page and, if PendingMessageId is set and not yet among the results,
        /// inserts a placeholder at the top built from the current user and PendingHTMLContent.
        /// </summary>
        private void GetSentMessagesCompleted(List<GetMultiUserMessagesResult> l_SB)
        {
            try
            {               
                l_SentMessages.AddRange(l_SB);
                NoMoreSentBoxToLoad = l_SB.Count == 0;
                if (PendingMessageId > 0)
                {
                    // The placeholder is added only while its id is absent, and the pending fields
                    // are then cleared so it is not inserted again.
                    if (l_SentMessages.Count(c=>c.MessageId == PendingMessageId) == 0)
                    {
                        // The title is the translated Pending Message text; both open handlers
                        // compare titles with it and refuse to open the placeholder.
                        l_SentMessages.Insert(0, new GetMultiUserMessagesResult { MessageId = PendingMessageId, Active = 1, Creator = DataManager.MultiUser.Firstname + " " + DataManager.MultiUser.Surname, CreateDate = DateTime.Now, MessageTitle = HelperMethods.GetTranslationText("Pending Message", this.DataManager), Recipients = "Ready To Send", HtmlContent = PendingHTMLContent, CreateId = DataManager.MultiUser.MultiUserId });
                        PendingMessageId = 0;
                        PendingHTMLContent = "";
                    }
                }
                Device.BeginInvokeOnMainThread(() =>
                {
                    DrawLoadedMessages(false);
                    if (i_MessageIdToLoad > 0)
                    {
                        var message = l_SentMessages.FirstOrDefault(f => f.MessageId == i_MessageIdToLoad);
                        i_MessageIdToLoad = 0;
                        if (message != null)
                        {
                            // In the sent box, SenderText shows the recipients rather than the
                            // creator.
                            var mlvi = new MessageListViewItem(this.DataManager.Options) { MessageId = message.MessageId, MessageTitle = message.MessageTitle, HtmlContent = message.HtmlContent, CreateId = message.CreateId, CreateDate = message.CreateDate, Creator = message.Creator, HasRead = message.HasRead, Recipients = message.Recipients, SenderText = message.Recipients };
                            Navigation.PushAsync(new MessagesView(this.DataManager, this, mlvi));
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                Device.BeginInvokeOnMainThread(() => { this.DataManager.GenericFaultHandling(ex); });
            }
        }
        /// <summary>
        /// Turns the active result set into display rows. Search mode clears existing rows first,
        /// while normal mode adds to l_MessageItems and skips ids already present, so a redraw
        /// after each page keeps one row per message. Both lists are then rebuilt from all rows:
        /// the inbox gets rows created by others, and the sent list gets rows created by the
        /// current user.
        /// </summary>
        internal void DrawLoadedMessages(bool Search)
        {
            try
            {
                List<GetMultiUserMessagesResult> l_CurrentSet = new List<GetMultiUserMessagesResult>();
                if (Search)
                {
                    // Copies are iterated, so changes to a cache during the loop do not disturb
                    // enumeration.
                    l_CurrentSet = l_SearchMessages.ToList();
                    l_MessageItems.Clear();
                }
                else if(InboxMessages)
                {
                    l_CurrentSet = l_InboxMessages.ToList();
                }
                else
                {
                    l_CurrentSet = l_SentMessages.ToList();
                }
                foreach (GetMultiUserMessagesResult m in l_CurrentSet)
                {
                    // Results with a blank title or blank content are skipped entirely.
                    if (!string.IsNullOrWhiteSpace(m.MessageTitle) && !string.IsNullOrWhiteSpace(m.HtmlContent))
                    {
                        // Title and content are decoded for display, while TitleText keeps the raw
                        // title for alerts.
                        MessageListViewItem mlvi = new MessageListViewItem(this.DataManager.Options) { MessageId = m.MessageId, MessageTitle = m.MessageTitle.DecodeEncodedNonAsciiCharacters(), HtmlContent = m.HtmlContent.DecodeEncodedNonAsciiCharacters(), CreateId = m.CreateId, CreateDate = m.CreateDate, Creator = m.Creator, HasRead = m.HasRead, Recipients = m.Recipients, TitleText = m.MessageTitle};
                        // Each row's commands capture that row, so checking, archiving and opening
                        // act on the right item.
                        mlvi.OnCheck = new Command(() => { ItemCheckBoxChanged(mlvi); });
                        // The list is chosen when the command runs, from the value of
                        // InboxMessages at that moment.
                        mlvi.ArchiveItem = new Command(() => { ArchiveMessage(mlvi, InboxMessages? lv_Inbox : lv_Sent); });
                        mlvi.OpenMessageTap = new Command(() =>
                        {
                            // b_Clicked blocks a second open; in this file it is cleared only on
                            // the pending-placeholder path, and it is internal, so other code can
                            // reset it.
                            if (!b_Clicked)
                            {
                                b_Clicked = true;
                                DataManager.RecordActivity(34, "Messages - Selected MessageId:" + m.MessageId);
                                if (m.MessageTitle == HelperMethods.GetTranslationText("Pending Message", this.DataManager))
                                {
                                    b_Clicked = false;
                                    return;
                                }
                                Navigation.PushAsync(new MessagesView(this.DataManager, this, mlvi));
                            }
                        });
                        string s_Recipients = "";
                        // Several comma-separated recipients are shortened to the first one's
                        // initial, the text after its first space and a count. For example, "Ab
                        // Cd,Ef Gh,Ij Kl" becomes "A Cd + 2 others", and two recipients give "+ 1
                        // other". When the first entry has no space, IndexOf gives -1 and the
                        // whole entry follows the initial.
                        if (m.Recipients != null && m.Recipients.Contains(","))
                        {
                            var others = m.Recipients.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                            s_Recipients += others[0].Substring(0, 1) + " ";
                            s_Recipients += others[0].Substring(others[0].IndexOf(" ") + 1);
                            var otherCount = others.Count - 1;
                            s_Recipients += " + " + otherCount.ToString() + " " + (otherCount == 1 ? HelperMethods.GetTranslationText("other", this.DataManager) : HelperMethods.GetTranslationText("others", this.DataManager));
                        }
                        else
                        {
                            s_Recipients = m.Recipients;
                        }
                        // The inbox shows who wrote the message, and the sent list shows who
                        // received it.
                        mlvi.SenderText = InboxMessages ? m.Creator : s_Recipients;
                        // The date text has two lines: Today or the two-digit day with the short
                        // month name, then the 24-hour time.
                        string s_Date = (DateTime.Now.Date == m.CreateDate.Date ? "Today" : m.CreateDate.ToString("dd MMM")) + "\n";
                        s_Date += m.CreateDate.ToString("HH:mm");
                        mlvi.DateTimeText = s_Date;
                        // A row whose MessageId is already present is not added again.
                        if (l_MessageItems.Count(c => c.MessageId == mlvi.MessageId) == 0)
                        {
                            l_MessageItems.Add(mlvi);
                        }
                    }
                }
                // Rows are split by creator, so a message the user sent that comes back in inbox
                // results still lands in the sent list.
                lv_Inbox.ItemsSource = new ObservableCollection<MessageListViewItem>(l_MessageItems.Where(w => w.CreateId != this.DataManager.MultiUser.MultiUserId));
                lv_Sent.ItemsSource = new ObservableCollection<MessageListViewItem>(l_MessageItems.Where(w => w.CreateId == this.DataManager.MultiUser.MultiUserId));
                // After the rows are set, the empty label is updated, the loader stopped and
                // search enabled.
                SetNoMessagesLabelVisibility(InboxMessages);
                ai_Loading.IsRunning = false;
                ai_Loading.IsVisible = false;
                e_Search.IsEnabled = true;
            }
            catch (Exception ex) { ex.ToString(); }
        }
        /// <summary>
        /// Toggles the row's membership in MessagesToArchive and shows Delete Selected while any
        /// row is checked.
        /// </summary>
        private void ItemCheckBoxChanged(MessageListViewItem message)
        {
            if (MessagesToArchive.Contains(message))
            {
                MessagesToArchive.Remove(message);
            }
            else
            {
                MessagesToArchive.Add(message);
            }
            btn_DeleteSelected.IsVisible = MessagesToArchive.Count > 0;
        }
        /// <summary>
        /// Archives one message on the server. When both the call and its boolean response succeed,
        /// it tells the user and removes the row from the list, the selection, the row collection
        /// and both caches.
        /// </summary>
        private async void ArchiveMessage(MessageListViewItem message, ListView messageList)
        {
            try
            {
                var c = await DataManager.api.CallApiAsync<bool>($"/v1/messages/archive?MessageId={message.MessageId}&MultiUserId={this.DataManager.MultiUser.MultiUserId}", RequestMethod.DELETE, null, null, false);
                bool l_bArchiveWasSuccess = c.Result && c.Response;
                if (l_bArchiveWasSuccess)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Application.Current.MainPage.DisplayAlert(HelperMethods.GetTranslationText("Notice", this.DataManager), message.TitleText + " " + HelperMethods.GetTranslationText("message has been deleted", this.DataManager), HelperMethods.GetTranslationText("Close", this.DataManager));
                        try
                        {
                            ((ObservableCollection<MessageListViewItem>)messageList.ItemsSource).Remove(message);
                        }
                        catch
                        {
                            // If the source cannot be treated as an ObservableCollection, both
                            // lists are reassigned as filtered sequences without that id.
                            List<int> archivedMessages = new List<int> { message.MessageId };
                            lv_Sent.ItemsSource = ((System.Collections.Generic.IEnumerable<MessageListViewItem>)lv_Sent.ItemsSource).Cast<MessageListViewItem>().Where(m => !archivedMessages.Contains(m.MessageId));
                            lv_Inbox.ItemsSource = ((System.Collections.Generic.IEnumerable<MessageListViewItem>)lv_Inbox.ItemsSource).Cast<MessageListViewItem>().Where(m => !archivedMessages.Contains(m.MessageId));
                        }
                        // Caches are purged by id so that a later redraw from the cache does not
                        // bring the row back.
                        MessagesToArchive.Remove(message);
                        l_MessageItems.Remove(message);
                        l_InboxMessages.RemoveAll(w => w.MessageId == message.MessageId);
                        l_SentMessages.RemoveAll(w => w.MessageId == message.MessageId);

                    });
                    
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Application.Current.MainPage.DisplayAlert(HelperMethods.GetTranslationText("Oops", this.DataManager) + "...", HelperMethods.GetTranslationText("Could not delete message", this.DataManager) + ": " + message.TitleText + "\n" + HelperMethods.GetTranslationText("Please try again later", this.DataManager), HelperMethods.GetTranslationText("Close", this.DataManager));
                    });
                }
            }
            catch
            {
                DataManager.APIFaultMessage("Messages/Archive", null);
            }
        }
        /// <summary>
        /// Asks for confirmation, then archives every checked row in one DELETE call. On success it
        /// removes the rows from the given list, the row collection and the caches, clears the
        /// selection, hides the delete button and pops a page when NavigateBack is set.
        /// </summary>
        internal void ArchiveSelection(ListView messageList, bool NavigateBack = false)
        {
            
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await Application.Current.MainPage.DisplayAlert(HelperMethods.GetTranslationText("Notice", this.DataManager), MessagesToArchive.Count.ToString() + " " + HelperMethods.GetTranslationText("message(s) selected", this.DataManager) + ". " + HelperMethods.GetTranslationText("Are you sure that you want to delete", this.DataManager) + "?", HelperMethods.GetTranslationText("Yes", this.DataManager), HelperMethods.GetTranslationText("No", this.DataManager)))
                {
                    string s_MessageIdList = "";
                    foreach (MessageListViewItem m in MessagesToArchive)
                    {
                        // Each id becomes a repeated MessageIdList query parameter; ids 5 and 9
                        // give &MessageIdList=5&MessageIdList=9 after the MultiUserId.
                        s_MessageIdList += "&MessageIdList=" + m.MessageId.ToString();
                    }
                    try // Communicate with API
                    {
                        var c = await DataManager.api.CallApiAsync<bool>($"/v1/messages/archivemessages?MultiUserId={this.DataManager.MultiUser.MultiUserId}{s_MessageIdList}", RequestMethod.DELETE, null, null, false);
                        bool l_bArchiveWasSuccess = c.Result;
                        bool l_bArchivingReturnedSuccess = c.Response;
                        // Success needs both a completed call and a true response body.
                        if (l_bArchiveWasSuccess && l_bArchivingReturnedSuccess)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                // The count is read before the selection is cleared further down.
                                Application.Current.MainPage.DisplayAlert(HelperMethods.GetTranslationText("Notice", this.DataManager), MessagesToArchive.Count.ToString() + " " + HelperMethods.GetTranslationText("message(s) deleted", this.DataManager), HelperMethods.GetTranslationText("Close", this.DataManager));
                                // Ids are copied first so that the caches can be filtered by id
                                // after the rows are removed.
                                List<int> archivedMessages = MessagesToArchive.Select(s => s.MessageId).ToList();
                                foreach (MessageListViewItem m in MessagesToArchive)
                                {
                                   ((ObservableCollection<MessageListViewItem>)messageList.ItemsSource).Remove(m);
                                   l_MessageItems.Remove(m);
                                }
                                l_InboxMessages.RemoveAll(w => archivedMessages.Contains(w.MessageId));
                                l_SentMessages.RemoveAll(w => archivedMessages.Contains(w.MessageId));
                                MessagesToArchive.Clear();
                                btn_DeleteSelected.IsVisible = false;
                                if (NavigateBack)
                                {
                                    Navigation.PopAsync();
                                }
                            });
                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Application.Current.MainPage.DisplayAlert(HelperMethods.GetTranslationText("Oops", this.DataManager) + "...", HelperMethods.GetTranslationText("Something went wrong. Please try again later", this.DataManager), HelperMethods.GetTranslationText("Close", this.DataManager));
                            });
                        }
                    }
                    catch
                    {
                        DataManager.APIFaultMessage("Messages/Archives", null);
                    }
                }
            });
        }
        /// <summary>
        /// Shows the empty label only when the chosen tab's list has no rows and that tab's label
        /// is in the active colour; otherwise it hides the label.
        /// </summary>
        private void SetNoMessagesLabelVisibility(bool Inbox)
        {
            if (Inbox)
            {
                // The inbox source is read without a null check here, while the sent branch checks
                // for null first.
                if (((System.Collections.Generic.IEnumerable<MessageListViewItem>)lv_Inbox.ItemsSource).Cast<MessageListViewItem>().ToList().Count == 0)
                {
                    if (lbl_Inbox.TextColor == (this.DataManager.Options.Primary == this.DataManager.Options.AltPrimary ? this.DataManager.Options.Primary : this.DataManager.Options.AltPrimary))
                    {
                        lbl_NoMessages.IsVisible = true;
                        return;
                    }
                }
                lbl_NoMessages.IsVisible = false;
            }
            else
            {
                if (lv_Sent.ItemsSource != null)
                {
                    if (((System.Collections.Generic.IEnumerable<MessageListViewItem>)lv_Sent.ItemsSource).Cast<MessageListViewItem>().ToList().Count == 0)
                    {
                        if (lbl_Sent.TextColor == (this.DataManager.Options.Primary == this.DataManager.Options.AltPrimary ? this.DataManager.Options.Primary : this.DataManager.Options.AltPrimary))
                        {
                            lbl_NoMessages.IsVisible = true;
                            return;
                        }
                    }
                }
                lbl_NoMessages.IsVisible = false;
            }            
        }       
        internal bool b_Clicked = false;
        /// <summary>
        /// Tap handler for the sent list. In Open mode, with no open under way, it clears the
        /// selection highlight, refuses the pending placeholder and pushes a view with a copy of
        /// the tapped row.
        /// </summary>
        private void MessageClicked(object sender, ItemTappedEventArgs e)
        {
            if (CurrentSelectionType == SelectionType.Open)
            {
                if (!b_Clicked)
                {
                    b_Clicked = true;
                    var a = e.Item as MessageListViewItem;
                    ((ListView)sender).SelectedItem = null;
                    DataManager.RecordActivity(34, "Messages - Selected MessageId:" + a.MessageId);
                    if (a.MessageTitle == HelperMethods.GetTranslationText("Pending Message", this.DataManager))
                    {
                        b_Clicked = false;
                        return;
                    }
                    // The copy carries no SenderText, TitleText or DateTimeText.
                    MessageListViewItem b = new MessageListViewItem(this.DataManager.Options) { MessageId = a.MessageId, MessageTitle = a.MessageTitle, HtmlContent = a.HtmlContent, CreateId = a.CreateId, CreateDate = a.CreateDate, Creator = a.Creator, HasRead = a.HasRead, Recipients = a.Recipients };
                    Navigation.PushAsync(new MessagesView(this.DataManager, this, b));
                }
            }
        }
        /// <summary>
        /// Wraps a message in a full HTML page for display; a null message gives a page with a
        /// translated error line.
        /// </summary>
        public string BuildMessage(GetMultiUserMessagesResult messageInfo, bool AllowScroll = false)
        {
            if (messageInfo == null)
            {
                return "<html><body>" + HelperMethods.GetTranslationText("Could not build message body", this.DataManager) + "</body></html>";
            }
            // The page always scrolls on Android and elsewhere only when AllowScroll is true. The
            // title is decoded and then HTML-encoded, while the body is inserted as decoded HTML.
            // The CSS draws a divider after each Reply_Level_ block except the last, and puts the
            // translated, upper-cased FROM label before the sender of every reply level except 0.
            return "<html><head><style type=\"text/css\">body,html{overflow:" + (Device.RuntimePlatform == "Android" ? "scroll" : (AllowScroll ? "scroll" : "hidden")) + ";background:#FFF;color:#242424;font-size:13px;font-family:Verdana,Geneva,sans-serif}.dividerLine,[class^=Reply_Level_]:not(:last-child):after{width:100%;height:1px;background:#CCC;margin:15px 0px;display:block}[class^=Reply_Level_]:not(:last-child):after{content:' '}[class^=Reply_Level_]:not(.Reply_Level_0) .Reply_From:before{content:'"+ WebUtility.HtmlEncode(HelperMethods.GetTranslationText("FROM", this.DataManager).ToUpper()) + ": '}.Reply_From{font-weight:700}</style></head><body><div style=\"font-size:13px;padding-top:10px;padding-bottom:10px;\"><strong>" + WebUtility.HtmlEncode(messageInfo.MessageTitle?.DecodeEncodedNonAsciiCharacters()) + "</strong></div><div class=\"dividerLine\"></div>" + messageInfo.HtmlContent?.DecodeEncodedNonAsciiCharacters() + "</body></html>";
        }
    }
}
