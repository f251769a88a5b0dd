/*
 * Builds a Xamarin.Forms page that walks the user through four steps: divisions, then sites, then
 * positions, then individual users, with each choice narrowing what the next step offers. The
 * constructor fetches a post restriction, builds the layout and calls GetDivisions. GetDivisions
 * chains through GetSites, GetPositions and GetUsers to fill cached lists, and the chain ends in
 * DrawList, which renders the rows for the current Mode. Row taps update shared state and redraw:
 * l_SelectedRecipients for users, and three filter lists plus SelectAll flags for the other types.
 * Next and Back move between steps through SwitchTab, with Back clearing everything after the step
 * it returns to. Next on the users step hands recipients and filters to a NewsCreateItem parent
 * and pops the page.
 */
namespace Bravatec.Xamarin.Shell
{
    using Bravatec.Xamarin.Forms;
    using Bravatec.Xamarin.Forms.Menu;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Division = Bravatec.Core.Models.Onboarding.ThirdParty.Division;
    using Position = Bravatec.Core.Models.Onboarding.ThirdParty.Position;
    using global::Xamarin.Forms;

    /// <summary>
    /// Selection state lives in instance fields that the loaders, the tap handler, DrawList and the
    /// navigation handlers all read and write, so the order in which those run decides what is
    /// drawn and what is handed back.
    /// </summary>
    public class CustomSelectionPicker : MenuContainerPage
    {
        // Constructor stuff
        private DataManager DataManager;
        /// <summary>
        /// The page that opened the picker; Back on the first step and ConfirmSelection cast it to
        /// NewsCreateItem to clear or receive recipients.
        /// </summary>
        private ContentPage p_ParentPage;

        // Primary tabs buttons
        private Label lbl_UsersBtn;
        /// <summary>
        /// The tab labels also record which tab is active: SwitchTab treats the label whose
        /// TextColor equals Options.AltPrimary as the current tab and does not reload it.
        /// </summary>
        private Label lbl_PositionsBtn;
        private Label lbl_SitesBtn;
        private Label lbl_DivisionsBtn;


        // Send Button and body
        private Grid g_NavigationBtns;

        // Selected recipients box
        private ScrollView sv_SelectedRecipientsScroller;
        /// <summary>
        /// Horizontal strip inside sv_SelectedRecipientsScroller; its only child is lbl_Recipeints,
        /// which shows the count of chosen recipients.
        /// </summary>
        private StackLayout sl_SelectedRecipients;

        // Navigation Buttons
        private Button btn_Next;
        /// <summary>
        /// Added to the left column of g_NavigationBtns, with btn_Next in the right column.
        /// </summary>
        private Button btn_Back;

        // Content
        private ListView lv_List;
        /// <summary>
        /// The loaders hide this label before fetching, and of the DrawList branches only the
        /// divisions one can make it visible again.
        /// </summary>
        private Label lbl_NoData;
        /// <summary>
        /// Shows the count followed by the translated "Recipients Selected", or an empty string
        /// when nothing is chosen. The constructor, the user tap path and Back keep it in step with
        /// l_SelectedRecipients.
        /// </summary>
        private Label lbl_Recipeints;
        /// <summary>
        /// Also acts as a busy flag: SwitchTab ignores every tab change while IsRunning is true.
        /// </summary>
        private ActivityIndicator ai_Loading;

        // Currently selected tab
        private Mode m_SelectedMode = Mode.Divisions;

        // Selected recipient info
        private List<Recipient> l_SelectedRecipients = new List<Recipient>();
        /// <summary>
        /// Filters chosen on the division, site and position steps, stored as Recipient objects
        /// with Type "Division", "Site" or "Position". An empty list with a false SelectAll flag
        /// means nothing is chosen on that step. When the flag is true, the flag alone stands for
        /// every item and the list is not expanded.
        /// </summary>
        private List<Recipient> l_FilteredDivisions = new List<Recipient>();
        private List<Recipient> l_FilteredSites = new List<Recipient>();
        private List<Recipient> l_FilteredPositions = new List<Recipient>();

        // Filterring info and backing lists for info
        private List<MultiUser> l_Users = null;
        /// <summary>
        /// Cached API results. Each loader fetches only when its cache is null or empty, so once
        /// filled they are reused for every later tab switch on this page instance.
        /// </summary>
        private List<Position> l_Positions = null;
        private bool UserOnly = false;
        private List<Division> l_Divisions = null;
        private List<Site_View> l_Sites = null;
        private List<ListViewItemUser> positionUsers = null;
        private List<MultiUser> usersViaPosition = null;
        /// <summary>
        /// Users that passed the filters on the last users-step draw. The Select All user tap
        /// iterates this list, so it only ever adds users that were drawn.
        /// </summary>
        private List<MultiUser> l_UsersToDraw = new List<MultiUser>();

        /// <summary>
        /// Result of /v1/misc/RestrictPosts, or null if the call failed or returned nothing. Its
        /// Link_Id decides the DescendantsBased query value for the division and user fetches.
        /// </summary>
        private GenericLink PostRestriction = null;
        /// <summary>
        /// When a flag is true, every item of that type counts as chosen without being listed:
        /// DrawList highlights every row, and the filtering code skips that type's test. The
        /// constructor presets the first three flags from the existing selection.
        /// </summary>
        private bool SelectAllDivisions;
        private bool SelectAllSites;
        private bool SelectAllPositions;
        private bool SelectAllUsers;


        /// <summary>
        /// l_ExistingRecipients and l_ExistingFilters are dereferenced here, so neither may be
        /// null. The restriction call runs synchronously before any layout is built, and the load
        /// chain starts only after the content and initial state are in place.
        /// </summary>
        public CustomSelectionPicker(DataManager dataManager, ContentPage ParentPage, List<Recipient> l_ExistingRecipients, List<Recipient> l_ExistingFilters, bool usersOnly = false) : base(false)
        {
            this.DataManager = dataManager;
            this.p_ParentPage = ParentPage;


            this.Title = HelperMethods.GetTranslationText("Select Recipients", this.DataManager);

            // Formatting
            if (this.DataManager.Options.BackgroundImage != null)
            {
                this.BackgroundImageSource = this.DataManager.Options.BackgroundImage;
            }
            this.BackgroundColor = this.DataManager.Options.PageBackground;
            NavigationPage.SetHasBackButton(this, this.DataManager.Options.ShowNavbarButtons);
            NavigationPage.SetHasNavigationBar(this, this.DataManager.Options.ShowNavBarMenu);

            // Try and get the post restriction
            this.GetPostRestriction();

            // Build the body
            var g_Body = new Grid() { Padding = 0, RowSpacing = 0, ColumnSpacing = 0, BackgroundColor = Color.Transparent };

            // Divide into rows - top = tab buttons, middle = recipient list, bottom = navigation buttons
            g_Body.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            // Seven rows: row 0 holds the tab strip; rows 2 and 3 share the list, spinner and
            // no-data label; row 5 holds the recipient count strip; row 6 holds the Next and Back
            // buttons. Rows 1 and 4 are Auto and receive no children, so they collapse to nothing.
            g_Body.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_Body.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            g_Body.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            g_Body.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_Body.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_Body.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            // Define switch buttons
            var sl_ButtonsHolder = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(15, 0, 0, 0),
                Spacing = 10,
                HeightRequest = 45,
                BackgroundColor = Color.Transparent
            };

            this.lbl_UsersBtn = new Label() { ClassId = "Users", Text = HelperMethods.GetTranslationText("People", this.DataManager), TextColor = this.DataManager.Options.Secondary, FontSize = dataManager.Options.LargeTextSize, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, FontFamily = dataManager.Options.TextFamilyBold };
            this.lbl_PositionsBtn = new Label() { ClassId = "Positions", Text = HelperMethods.GetTranslationText("Positions", this.DataManager), TextColor = this.DataManager.Options.Secondary, FontSize = dataManager.Options.LargeTextSize, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, FontFamily = dataManager.Options.TextFamilyBold };
            this.lbl_SitesBtn = new Label() { ClassId = "Sites", Text = HelperMethods.GetTranslationText("Sites", this.DataManager), TextColor = this.DataManager.Options.Secondary, FontSize = dataManager.Options.LargeTextSize, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, FontFamily = dataManager.Options.TextFamilyBold };
            // Every tab label starts in the Secondary colour except Divisions, which starts in
            // AltPrimary to match the initial Mode.Divisions, so SwitchTab sees the divisions tab
            // as already active.
            this.lbl_DivisionsBtn = new Label() { Text = HelperMethods.GetTranslationText("Divisions", this.DataManager), TextColor = this.DataManager.Options.AltPrimary, FontSize = dataManager.Options.LargeTextSize, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, FontFamily = dataManager.Options.TextFamilyBold };

            // Added in the same order that Next walks through the steps, Divisions first.
            sl_ButtonsHolder.Children.Add(this.lbl_DivisionsBtn);
            sl_ButtonsHolder.Children.Add(this.lbl_SitesBtn);
            sl_ButtonsHolder.Children.Add(this.lbl_PositionsBtn);
            sl_ButtonsHolder.Children.Add(this.lbl_UsersBtn);

            // The strip scrolls horizontally when the four labels are wider than the page.
            var sv_ScrollView = new ScrollView { Orientation = ScrollOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, Content = sl_ButtonsHolder };
            // Added without coordinates, so it lands in row 0, column 0.
            g_Body.Children.Add(sv_ScrollView);

            // Customise Various things
            // List view for recipient search
            this.lv_List = new ListView(ListViewCachingStrategy.RetainElement)
            {
                BackgroundColor = this.DataManager.Options.PageBackground,
                RowHeight = 50,
                SeparatorVisibility = SeparatorVisibility.None,
                AutomationId = "custompicker_ListView"
            };

            AutomationProperties.SetIsInAccessibleTree(this.lv_List, false);

            // Each row is a ListViewRowRecipients built from one of the ListViewItem objects that
            // DrawList supplies.
            this.lv_List.ItemTemplate = new DataTemplate(typeof(ListViewRowRecipients));
            // One handler serves all four steps and tells the item kinds apart by type.
            this.lv_List.ItemTapped += Lv_List_ItemTapped;

            this.lv_List.Footer = new StackLayout() { BackgroundColor = Color.Transparent, HeightRequest = 0 };
            // The arguments are left, right, top, bottom with exclusive ends: column 0 up to 1 and
            // rows 2 up to 4, so the list spans rows 2 and 3.
            g_Body.Children.Add(this.lv_List, 0, 1, 2, 4);


            // Loading indicator
            this.ai_Loading = new ActivityIndicator()
            {
                Color = this.DataManager.Options.ActivityIndicatorColor,
                IsVisible = false,
                IsRunning = false,
                WidthRequest = 30,
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            // Occupies the same cells as the list and is added after it, so it draws on top while
            // data loads.
            g_Body.Children.Add(this.ai_Loading, 0, 1, 2, 4);


            // No data label
            this.lbl_NoData = new Label()
            {
                Text = HelperMethods.GetTranslationText("No Results", this.DataManager),
                FontSize = 14,
                TextColor = this.DataManager.Options.DarkText,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End
            };
            // Placed only in row 2, the upper part of the list area; End alignment puts the text
            // at the bottom of that row.
            g_Body.Children.Add(this.lbl_NoData, 0, 2);

            // Recipient Scroll view
            this.sl_SelectedRecipients = new StackLayout()
            {
                HeightRequest = 25,
                Padding = 2,
                Orientation = StackOrientation.Horizontal,
                Spacing = 2,
            };


            // Starts visible. The user tap path hides it when no recipients remain, and
            // AddRecipient shows it again.
            this.sv_SelectedRecipientsScroller = new ScrollView()
            {
                IsVisible = true,
                HeightRequest = 30,
                Content = this.sl_SelectedRecipients,
                Padding = 0,
                Orientation = ScrollOrientation.Horizontal,
            };

            // Label to hold recipients
            this.lbl_Recipeints = new Label()
            {
                Text = "",
                TextColor = (dataManager.Options.PageBackgroundImageSource != null) ? dataManager.Options.AlternativeTextOnDarkBackground : dataManager.Options.DarkText,
                FontSize = dataManager.Options.LargeTextSize,
                FontFamily = this.DataManager.Options.TextFamily,
                Margin = new Thickness(5, 0, 0, 0)
            };

            // The count label is the strip's only child.
            this.sl_SelectedRecipients.Children.Add(this.lbl_Recipeints);
            // Row 5, directly below the list.
            g_Body.Children.Add(this.sv_SelectedRecipientsScroller, 0, 5);

            // Set the previous listings
            l_SelectedRecipients = l_ExistingRecipients;
            // Existing filters are split by Type into new lists, so filter edits here do not touch
            // l_ExistingFilters, and any filter with another Type is dropped.
            // l_SelectedRecipients, assigned just above, is the caller's own list object, so
            // adding and clearing users changes that list directly.
            l_FilteredDivisions = l_ExistingFilters.Where(t => t.Type == "Division").ToList();
            l_FilteredSites = l_ExistingFilters.Where(t => t.Type == "Site").ToList();
            l_FilteredPositions = l_ExistingFilters.Where(t => t.Type == "Position").ToList();

            // ============================= Buttons
            // Navigation - Body, buttons and labels
            this.g_NavigationBtns = new Grid() { ColumnSpacing = 0, RowSpacing = 0, BackgroundColor = this.DataManager.Options.PageBackground };

            // 1 rows - top = Button Buttons
            this.g_NavigationBtns.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            // 2 columns for two side by side buttons
            this.g_NavigationBtns.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) });
            // Two equal star columns: Back on the left, Next on the right.
            this.g_NavigationBtns.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) });

            // The BackgroundButton is stored in a Button field, so it must derive from Button.
            this.btn_Next = new BackgroundButton()
            {
                FontFamily = this.DataManager.Options.TextFamily,
                Text = HelperMethods.GetTranslationText("Next", this.DataManager),
                BackgroundColor = this.DataManager.Options.ButtonBackground,
                TextColor = this.DataManager.Options.ButtonText,
                FontSize = dataManager.Options.SecondaryTextSize,
                CornerRadius = this.DataManager.Options.MainButtonBorders,
                Margin = new Thickness(5, 5, 2.5, 5),
                AutomationId = "custompicker_next",
            };

            this.btn_Back = new BackgroundButton()
            {
                FontFamily = this.DataManager.Options.TextFamily,
                Text = HelperMethods.GetTranslationText("Back", this.DataManager),
                BackgroundColor = this.DataManager.Options.ButtonBackground,
                TextColor = this.DataManager.Options.ButtonText,
                FontSize = dataManager.Options.SecondaryTextSize,
                CornerRadius = this.DataManager.Options.MainButtonBorders,
                Margin = new Thickness(5, 5, 2.5, 5),
                AutomationId = "custompicker_back",
            };

            this.btn_Next.Clicked += Btn_Next_Clicked;
            this.btn_Back.Clicked += Btn_Back_Clicked;

            this.g_NavigationBtns.Children.Add(this.btn_Next, 1, 0);
            this.g_NavigationBtns.Children.Add(this.btn_Back, 0, 0);

            // This Auto row follows the Star row that holds both buttons and receives no children.
            this.g_NavigationBtns.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            // Row 6, the bottom of the body grid.
            g_Body.Children.Add(g_NavigationBtns, 0, 6);

            // With a page background image, the body sits in a one-cell grid above an AspectFill
            // image. Children added later draw above earlier ones, so g_Body goes in second.
            if (dataManager.Options.PageBackgroundImageSource != null)
            {
                Grid g = new Grid();
                g.Children.Add(new Image
                {
                    Source = dataManager.Options.PageBackgroundImageSource,
                    Aspect = Aspect.AspectFill
                });
                g.Children.Add(g_Body);
                this.Content = g;
            }
            else
                this.Content = g_Body;


            // Preselect recipients and filters
            this.SelectAllDivisions = l_SelectedRecipients.Count > 0 && l_FilteredDivisions.Count == 0;
            // Example: reopening with 3 existing recipients and filters holding only Division 7
            // gives SelectAllDivisions false, SelectAllSites true and SelectAllPositions true.
            // With no existing recipients, all three flags start false whatever the filters hold.
            this.SelectAllSites = l_SelectedRecipients.Count > 0 && l_FilteredSites.Count == 0;
            this.SelectAllPositions = l_SelectedRecipients.Count > 0 && l_FilteredPositions.Count == 0;

            // Next starts enabled only if the divisions step already has a choice; in the example
            // above, the one filtered division enables it.
            this.btn_Next.IsEnabled = l_FilteredDivisions.Count > 0 || SelectAllDivisions;
            // The same text the user tap path builds, so the count is right before any tap.
            this.lbl_Recipeints.Text = (l_SelectedRecipients.Count > 0) ? l_SelectedRecipients.Count.ToString() + " " + HelperMethods.GetTranslationText("Recipients Selected", this.DataManager) : "";

            // ============================= Get the Data
            GetDivisions();
        }


        /// <summary>
        /// Synchronously fetches the restriction used in the division and user query strings. If
        /// the call fails, PostRestriction stays null, and PostRestriction?.Link_Id == 13884 then
        /// compares null with a number, which is false, so those queries carry
        /// DescendantsBased=False.
        /// </summary>
        private void GetPostRestriction()
        {
            try
            {
                // Task.Run(...).Result runs the async call on a pool thread and blocks here until
                // it completes. A thrown exception comes back wrapped in an AggregateException,
                // which the bare catch below also handles.
                var r = Task.Run(async () => { return await this.DataManager.api.CallApiAsync<GenericLink>($"/v1/misc/RestrictPosts", RequestMethod.GET); }).Result;

                // Result is the call's success flag; a successful call with a null Response still
                // leaves PostRestriction null.
                if (r.Result && r.Response != null)
                {
                    this.PostRestriction = r.Response;
                }
            }
            catch
            {
                // The fault is reported through DataManager and the page carries on without a
                // restriction.
                this.DataManager.APIFaultMessage("Misc/RestrictPosts");
            }
        }


        /// <summary>
        /// Moves to a tab by recolouring the labels, recording the activity and calling that tab's
        /// loader, whose chain ends in DrawList. m_SelectedMode is set before the loader so that
        /// DrawList draws the new tab. Nothing happens while the spinner is running, or when the
        /// target label already has the AltPrimary colour.
        /// </summary>
        private void SwitchTab(Mode TabToSwitchTo)
        {
            if(!ai_Loading.IsRunning)
            {
                switch (TabToSwitchTo)
                {
                    case Mode.Users:
                        if (lbl_UsersBtn.TextColor != this.DataManager.Options.AltPrimary)
                        {
                            this.m_SelectedMode = Mode.Users;
                            // Every RecordActivity call in this class uses the code 34, with a
                            // text describing the action.
                            this.DataManager.RecordActivity(34, "Recipient Picker - Users Tab");
                            this.lbl_UsersBtn.TextColor = this.DataManager.Options.AltPrimary;
                            this.lbl_PositionsBtn.TextColor = this.DataManager.Options.Secondary;
                            this.lbl_SitesBtn.TextColor = this.DataManager.Options.Secondary;
                            this.lbl_DivisionsBtn.TextColor = this.DataManager.Options.Secondary;
                            // The user cache is normally already filled by the initial chain, in
                            // which case GetUsers goes straight to DrawList.
                            this.GetUsers();
                        }
                        break;
                    case Mode.Positions:
                        if (lbl_PositionsBtn.TextColor != this.DataManager.Options.AltPrimary)
                        {
                            this.m_SelectedMode = Mode.Positions;
                            this.DataManager.RecordActivity(34, "Recipient Picker - Positions Tab");
                            this.lbl_UsersBtn.TextColor = this.DataManager.Options.Secondary;
                            this.lbl_PositionsBtn.TextColor = this.DataManager.Options.AltPrimary;
                            this.lbl_SitesBtn.TextColor = this.DataManager.Options.Secondary;
                            this.lbl_DivisionsBtn.TextColor = this.DataManager.Options.Secondary;
                            // GetPositions continues into GetUsers before drawing, because every
                            // link of the chain ends by calling the next one.
                            this.GetPositions();
                        }
                        break;
                    case Mode.Sites:
                        if (lbl_SitesBtn.TextColor != this.DataManager.Options.AltPrimary)
                        {
                            this.m_SelectedMode = Mode.Sites;
                            this.DataManager.RecordActivity(34, "Recipient Picker - Sites Tab");
                            this.lbl_UsersBtn.TextColor = this.DataManager.Options.Secondary;
                            this.lbl_PositionsBtn.TextColor = this.DataManager.Options.Secondary;
                            this.lbl_SitesBtn.TextColor = this.DataManager.Options.AltPrimary;
                            this.lbl_DivisionsBtn.TextColor = this.DataManager.Options.Secondary;
                            // GetSites continues through GetPositions and GetUsers; each link uses
                            // its cache, so only empty caches cause network calls.
                            this.GetSites();
                        }
                        break;
                    case Mode.Divisions:
                    // Any value not matched above falls back to the divisions tab.
                    default:
                        if (lbl_DivisionsBtn.TextColor != this.DataManager.Options.AltPrimary)
                        {
                            this.m_SelectedMode = Mode.Divisions;
                            this.DataManager.RecordActivity(34, "Recipient Picker - Divisions Tab");
                            this.lbl_UsersBtn.TextColor = this.DataManager.Options.Secondary;
                            this.lbl_PositionsBtn.TextColor = this.DataManager.Options.Secondary;
                            this.lbl_SitesBtn.TextColor = this.DataManager.Options.Secondary;
                            this.lbl_DivisionsBtn.TextColor = this.DataManager.Options.AltPrimary;
                            this.GetDivisions();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// First link of the load chain: divisions, then sites, positions and users, then DrawList.
        /// Each link calls the next whether it fetched data or used its cache, so every entry into
        /// the chain ends by drawing the current Mode. After a successful fetch, the next link is
        /// queued with BeginInvokeOnMainThread and runs after the current call returns; with a
        /// filled cache it is called directly.
        /// </summary>
        private void GetDivisions()
        {
            // Clearing ItemsSource first leaves an empty list behind the spinner while data loads.
            lv_List.ItemsSource = null;
            ai_Loading.IsRunning = true;
            ai_Loading.IsVisible = true;
            lbl_NoData.IsVisible = false;

            // An empty response counts as not loaded, so it is fetched again the next time this
            // link runs.
            if (l_Divisions == null || l_Divisions.Count == 0)
            {
                try
                {
                    // The interpolated bool becomes True or False in the query; only a restriction
                    // whose Link_Id is 13884 makes it True.
                    var r = Task.Run(async () => { return await this.DataManager.api.CallApiAsync<List<Division>>($"/v1/misc/Divisions?DescendantsBased={PostRestriction?.Link_Id == 13884}", RequestMethod.GET); }).Result;

                    // On failure or an exception the chain stops here. The spinner is stopped,
                    // and the later lists and the drawing are not reached.
                    if (r.Result)
                    {
                        l_Divisions = r.Response;

                        // The spinner reset and the next link touch UI controls, so they are
                        // posted to the main thread.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            ai_Loading.IsRunning = false;
                            ai_Loading.IsVisible = false;
                            this.GetSites();
                        });
                    }
                    else
                    {
                        ai_Loading.IsRunning = false;
                        ai_Loading.IsVisible = false;
                    }
                }
                catch
                {
                    this.DataManager.APIFaultMessage("Misc/Divisions");
                    ai_Loading.IsRunning = false;
                    ai_Loading.IsVisible = false;
                }
            }
            else
            {
                // Carry on loading the other lists
                ai_Loading.IsRunning = false;
                ai_Loading.IsVisible = false;
                this.GetSites();
            }
        }

        /// <summary>
        /// Unlike the other loaders, this one clears the list and shows the spinner only when it
        /// has to fetch; with a filled cache it goes straight on to GetPositions.
        /// </summary>
        private void GetSites()
        {
            if (l_Sites == null || l_Sites.Count == 0)
            {
                lv_List.ItemsSource = null;
                ai_Loading.IsRunning = true;
                ai_Loading.IsVisible = true;
                lbl_NoData.IsVisible = false;

                try
                {
                    // Sites are fetched without a DescendantsBased parameter, so PostRestriction
                    // does not affect them.
                    var r = Task.Run(async () => { return await this.DataManager.api.CallApiAsync<List<Site_View>>($"/v1/misc/Sites", RequestMethod.GET); }).Result;

                    if (r.Result)
                    {
                        l_Sites = r.Response;

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            ai_Loading.IsRunning = false;
                            ai_Loading.IsVisible = false;
                            this.GetPositions();
                        });
                    }
                    else
                    {
                        ai_Loading.IsRunning = false;
                        ai_Loading.IsVisible = false;
                    }
                }
                catch
                {
                    // On failure, the chain stops at sites, so positions, users and the redraw do
                    // not run.
                    this.DataManager.APIFaultMessage("Misc/Sites");
                    ai_Loading.IsRunning = false;
                    ai_Loading.IsVisible = false;
                }
            }
            else
            {
                // Carry on loading the other lists
                ai_Loading.IsRunning = false;
                ai_Loading.IsVisible = false;
                this.GetPositions();
            }
        }

        /// <summary>
        /// Loads positions, then continues to GetUsers.
        /// </summary>
        private void GetPositions()
        {
            // These steps run even when the cache is used; in that case the spinner is stopped
            // again straight after.
            lv_List.ItemsSource = null;
            ai_Loading.IsRunning = true;
            ai_Loading.IsVisible = true;
            lbl_NoData.IsVisible = false;

            if (l_Positions == null || l_Positions.Count == 0)
            {
                try
                {
                    // Positions always use DescendantsBased=false, unlike divisions and users.
                    var r = Task.Run(async () => { return await this.DataManager.api.CallApiAsync<List<Position>>("/v1/misc/Positions?DescendantsBased=false", RequestMethod.GET); }).Result;

                    if (r.Result)
                    {
                        this.l_Positions = r.Response;
                        // Entries with PositionId 346 are removed from the cache, so they never
                        // appear on the positions step.
                        this.l_Positions = this.l_Positions.Where(t => t.PositionId != 346).ToList();

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            ai_Loading.IsRunning = false;
                            ai_Loading.IsVisible = false;
                            this.GetUsers();
                        });
                    }
                    else
                    {
                        ai_Loading.IsRunning = false;
                        ai_Loading.IsVisible = false;
                    }
                }
                catch
                {
                    this.DataManager.APIFaultMessage("Misc/Positions");
                    ai_Loading.IsRunning = false;
                    ai_Loading.IsVisible = false;
                }
            }
            else
            {
                // Carry on loading the other lists
                ai_Loading.IsRunning = false;
                ai_Loading.IsVisible = false;
                this.GetUsers();
            }
        }

        /// <summary>
        /// Last loader: whether it fetches or uses the cache, it ends the chain with DrawList.
        /// </summary>
        private void GetUsers()
        {
            lv_List.ItemsSource = null;
            ai_Loading.IsRunning = true;
            ai_Loading.IsVisible = true;
            lbl_NoData.IsVisible = false;

            if (l_Users == null || l_Users.Count == 0)
            {
                try
                {
                    // Users follow the same DescendantsBased rule as divisions.
                    var r = Task.Run(async () => { return await this.DataManager.api.CallApiAsync<List<MultiUser>>($"/v1/misc/Users?DescendantsBased={PostRestriction?.Link_Id == 13884}", RequestMethod.GET); }).Result;

                    if (r.Result)
                    {
                        this.l_Users = r.Response;
                        // Keeps the first entry for each MultiUserId. Example: entries with
                        // MultiUserId 12, 12 and 40 become two entries, the first 12 and the 40.
                        this.l_Users = this.l_Users.GroupBy(w => w.MultiUserId).Select(t => t.First()).ToList();

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            ai_Loading.IsRunning = false;
                            ai_Loading.IsVisible = false;
                            // DrawList renders whichever Mode is current, which need not be the
                            // users step.
                            this.DrawList();
                        });
                    }
                    else
                    {
                        ai_Loading.IsRunning = false;
                        ai_Loading.IsVisible = false;
                    }
                }
                catch
                {
                    this.DataManager.APIFaultMessage("Misc/Users");
                    ai_Loading.IsRunning = false;
                    ai_Loading.IsVisible = false;
                }
            }
            else
            {
                // Carry on loading the other lists
                ai_Loading.IsRunning = false;
                ai_Loading.IsVisible = false;
                this.DrawList();
            }
        }

        /// <summary>
        /// The rows are ListViewItem types, which derive from MultiUser, Position, Site_View and
        /// Division, so the is checks below match them. An Id of -1 marks a Select All row. Each
        /// branch updates its selection, recomputes Next and redraws; row colours come only from
        /// DrawList, so the redraw is what shows the change.
        /// </summary>
        private void Lv_List_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;

            if (e.Item is MultiUser)
            {
                MultiUser mus = e.Item as MultiUser;

                if (mus.MultiUserId == -1)
                {
                    // Toggles the user select-all flag. Turning it off clears l_SelectedRecipients
                    // entirely, including recipients that were passed in and never drawn here.
                    this.SelectAllUsers = !this.SelectAllUsers;

                    if (!this.SelectAllUsers)
                    {
                        l_SelectedRecipients.Clear();
                    }

                    else
                    {
                        // Turning it on adds every user from the last draw who is not already
                        // chosen, so users outside the current division, site and position filters
                        // are never added. The Type and Id check below stops duplicates.
                        foreach (MultiUser mu in l_UsersToDraw.Where(w => w.PositionId != 346))
                        {
                            if (l_SelectedRecipients.Count(c => c.Type == "User" && c.Id == mu.MultiUserId) == 0)
                            {
                                this.AddRecipient(new Recipient() { Id = mu.MultiUserId, Type = "User", Description = mu.Firstname + " " + mu.Surname });
                                this.DataManager.RecordActivity(34, "Recipient Picker - Add User - " + mu.MultiUserId.ToString());
                            }
                        }
                    }
                }

                else
                {
                    // A single tap toggles that user in or out and always drops the select-all
                    // flag, even when the user was covered only by that flag.
                    if (l_SelectedRecipients.Count(c => c.Type == "User" && c.Id == mus.MultiUserId) == 0)
                    {
                        this.SelectAllUsers = false;
                        this.AddRecipient(new Recipient() { Id = mus.MultiUserId, Type = "User", Description = mus.Firstname + " " + mus.Surname });
                        this.DataManager.RecordActivity(34, "Recipient Picker - Add User - " + mus.MultiUserId.ToString());
                    }

                    else
                    {
                        this.SelectAllUsers = false;
                        // Only Id and Type are set, because RemoveRecipient matches on those two.
                        this.RemoveRecipient(new Recipient() { Id = mus.MultiUserId, Type = "User" });
                        this.DataManager.RecordActivity(34, "Recipient Picker - Remove User - " + mus.MultiUserId.ToString());
                    }
                }

                // These three lines recompute the label, the strip and Next from the list,
                // overriding what AddRecipient or RemoveRecipient set. Example: removing the last
                // user gives a count of 0, an empty label, a hidden strip, and Next disabled
                // unless select-all is on.
                this.lbl_Recipeints.Text = (l_SelectedRecipients.Count > 0) ? l_SelectedRecipients.Count.ToString() + " " + HelperMethods.GetTranslationText("Recipients Selected", this.DataManager) : "";
                this.sv_SelectedRecipientsScroller.IsVisible = l_SelectedRecipients.Count > 0;
                this.btn_Next.IsEnabled = (l_SelectedRecipients.Count > 0 || this.SelectAllUsers);

                this.DrawList();
            }

            if (e.Item is Position)
            {
                Position pos = e.Item as Position;

                // The position Select All row only toggles the flag: turning it on leaves
                // l_FilteredPositions as it is, and turning it off empties the list.
                if (pos.PositionId == -1)
                {
                    this.SelectAllPositions = !this.SelectAllPositions;

                    if (!this.SelectAllPositions)
                        l_FilteredPositions.Clear();
                }

                else
                {
                    this.SelectAllPositions = false;

                    // The position is stored as a Recipient with Type "Position", and the tap
                    // toggles it by matching both Id and Type.
                    Recipient RecipientInfo = new Recipient() { Id = (int)pos.PositionId, Type = "Position", Description = "Position: " + pos.Description };

                    Recipient RecipientToRemove = l_FilteredPositions.FirstOrDefault(f => f.Id == RecipientInfo.Id && f.Type == RecipientInfo.Type);

                    if (RecipientToRemove != null)
                        l_FilteredPositions.Remove(RecipientToRemove);

                    else
                        l_FilteredPositions.Add(RecipientInfo);
                }

                // Example: with one position filtered and the flag off, tapping that position
                // removes it, the count drops to 0 and Next is disabled.
                this.btn_Next.IsEnabled = (l_FilteredPositions.Count > 0 || this.SelectAllPositions);

                this.DrawList();
            }

            if (e.Item is Site_View)
            {
                Site_View site = e.Item as Site_View;

                // Same toggle rules as positions. The Head Office row has SiteId 0, so tapping it
                // adds or removes a site filter with Id 0.
                if (site.SiteId == -1)
                {
                    this.SelectAllSites = !this.SelectAllSites;

                    if (!this.SelectAllSites)
                        l_FilteredSites.Clear();
                }

                else
                {
                    this.SelectAllSites = false;

                    Recipient RecipientInfo = new Recipient() { Id = site.SiteId.Value, Type = "Site", Description = "Site: " + site.SiteName };

                    Recipient RecipientToRemove = l_FilteredSites.FirstOrDefault(f => f.Id == RecipientInfo.Id && f.Type == RecipientInfo.Type);

                    if (RecipientToRemove != null)
                        l_FilteredSites.Remove(RecipientToRemove);

                    else
                        l_FilteredSites.Add(RecipientInfo);
                }

                this.btn_Next.IsEnabled = (l_FilteredSites.Count > 0 || this.SelectAllSites);

                this.DrawList();
            }

            // Divisions follow the same rules. Changes here alter which sites, positions and users
            // the later steps offer, because DrawList derives those from l_FilteredDivisions.
            if (e.Item is Division)
            {
                Division div = e.Item as Division;

                if (div.DivisionId == -1)
                {
                    this.SelectAllDivisions = !this.SelectAllDivisions;

                    if (!this.SelectAllDivisions)
                        l_FilteredDivisions.Clear();
                }

                else
                {
                    this.SelectAllDivisions = false;

                    Recipient RecipientInfo = new Recipient() { Id = (int)div.DivisionId, Type = "Division", Description = "Division: " + div.Description };

                    Recipient RecipientToRemove = l_FilteredDivisions.FirstOrDefault(f => f.Id == RecipientInfo.Id && f.Type == RecipientInfo.Type);

                    if (RecipientToRemove != null)
                        l_FilteredDivisions.Remove(RecipientToRemove);

                    else
                        l_FilteredDivisions.Add(RecipientInfo);
                }

                // Next needs a chosen division or the select-all flag before it moves on to sites.
                this.btn_Next.IsEnabled = (l_FilteredDivisions.Count > 0 || this.SelectAllDivisions);

                this.DrawList();

            }
        }

        /// <summary>
        /// Builds the rows for m_SelectedMode from the cached lists and the current choices. Each
        /// list starts with a Select All row whose Id is -1. A row's BackgroundColour is
        /// HighlightBackground when the item is chosen and white otherwise. Sites, positions and
        /// users are narrowed through the users cache: an item is offered only when it matches, or
        /// is held by a user who matches, the earlier filters.
        /// </summary>
        private void DrawList()
        {
            List<Site_View> filteredSites = new List<Site_View>();
            List<MultiUser> l_SiteUsers = new List<MultiUser>();
            List<Position> filteredPositions = new List<Position>();


            // Reset on every draw and assigned only in the users branch, so after any other tab is
            // drawn it is empty and the user select-all tap adds nobody from it.
            l_UsersToDraw = new List<MultiUser>();
            Color nextColour = Color.White;

            switch (m_SelectedMode)
            {
                case Mode.Users:
                    // With all three flags set, the whole user cache is drawn; the list object
                    // itself is used, not a copy.
                    if (SelectAllDivisions == true && SelectAllSites == true && SelectAllPositions == true)
                    {
                        this.l_UsersToDraw = this.l_Users;
                    }
                    else
                    {
                        // Otherwise a user must match on position, site and division, and each
                        // test passes automatically when its flag is set. Example: positions {5}
                        // filtered, SelectAllSites true, divisions {2} filtered: a user with
                        // PositionId 5, SiteId 9 and DivisionId 2 is kept, while the same user
                        // with DivisionId 3 is not. A null PositionId never equals a filtered Id.
                        l_UsersToDraw = l_Users.Where(t =>
                        {
                            if (SelectAllPositions == true || l_FilteredPositions.Any(w => w.Id == t.PositionId))
                            {
                                if (SelectAllSites == true || l_FilteredSites.Any(w => w.Id == t.SiteId))
                                {
                                    return SelectAllDivisions == true || l_FilteredDivisions.Any(w => w.Id == t.DivisionId);
                                }
                                return false;
                            }
                            return false;
                        }).ToList();
                    }

                    this.lbl_NoData.IsVisible = false;


                    // Users
                    List<ListViewItemUser> users = new List<ListViewItemUser>();

                    // The Select All row is highlighted when the user select-all flag is on.
                    nextColour = (SelectAllUsers == true) ? this.DataManager.Options.HighlightBackground : Color.White;
                    ListViewItemUser all = new ListViewItemUser()
                    {
                        MultiUserId = -1,
                        Firstname = HelperMethods.GetTranslationText("Select All", this.DataManager),
                        TextColour = this.DataManager.Options.DarkText,
                        BackgroundColour = nextColour,
                        TitleTextFontFamily = this.DataManager.Options.TextFamily,
                        TitleTextFontSize = this.DataManager.Options.SecondaryTextSize
                    };
                    users.Add(all);

                    if (l_UsersToDraw != null && l_UsersToDraw.Count > 0)
                    {
                        foreach (MultiUser mus in l_UsersToDraw.OrderBy(o => o.Surname).ThenBy(t => t.Firstname))
                        {
                            nextColour = Color.White;

                            // A user is highlighted when a Recipient with Type "User" and that Id
                            // is chosen, or when select-all is on.
                            if (l_SelectedRecipients.Count(c => c.Type == "User" && c.Id == mus.MultiUserId) > 0 || SelectAllUsers == true)
                            {
                                nextColour = this.DataManager.Options.HighlightBackground;
                            }

                            // Users holding position 346 are kept out of the drawn rows, but they
                            // still remain in l_UsersToDraw, and "select all" skips them too.
                            if (mus.PositionId != 346)
                            {
                                // A null PositionId or SiteId becomes 0 through GetValueOrDefault,
                                // and a null Title becomes an empty string.
                                ListViewItemUser ret = new ListViewItemUser()
                                {
                                    MultiUserId = mus.MultiUserId,
                                    MultiId = mus.MultiId,
                                    Title = mus.Title ?? "",
                                    Firstname = mus.Firstname,
                                    Surname = mus.Surname,
                                    PositionId = mus.PositionId.GetValueOrDefault(),
                                    SiteId = mus.SiteId.GetValueOrDefault(),
                                    TextColour = this.DataManager.Options.DarkText,
                                    BackgroundColour = nextColour,
                                    TitleTextFontFamily = this.DataManager.Options.TextFamily,
                                    TitleTextFontSize = this.DataManager.Options.SecondaryTextSize
                                };
                                users.Add(ret);
                            }
                        }
                    }

                    // Rows whose Firstname is "" are dropped. The Select All row, recognised by
                    // its translated text, sorts first because OrderByDescending puts true before
                    // false, and the rest sort by first name. LINQ sorting is stable, so users
                    // sharing a first name keep the surname order from the loop. The query is
                    // assigned unevaluated and runs when the list enumerates it.
                    this.lv_List.ItemsSource = users.Where(w => w.Firstname != "").OrderByDescending(t => t.Firstname == HelperMethods.GetTranslationText("Select All", this.DataManager)).ThenBy(o => o.Firstname);
                    break;

                case Mode.Positions:
                    // A position is offered when some user matching the division and site choices
                    // holds it. With both flags set, every cached position is offered. With only
                    // divisions on select-all, the users are those at a filtered site; with only
                    // sites on select-all, those in a filtered division; with neither, those
                    // matching both filters.
                    if (this.SelectAllDivisions == true && this.SelectAllSites == true)
                    {
                        filteredPositions = this.l_Positions;
                    }
                    else if (this.SelectAllDivisions == true)
                    {
                        l_SiteUsers = l_Users.Where(t => l_FilteredSites.Any(w => w.Id == t.SiteId)).ToList();
                        // Example: filtered sites {9}, and the users at site 9 hold positions 5
                        // and 7, so only positions 5 and 7 are listed.
                        filteredPositions = l_Positions.Where(t => l_SiteUsers.Any(w => w.PositionId == t.PositionId)).Distinct().ToList();
                    }
                    else if (this.SelectAllSites == true)
                    {
                        l_SiteUsers = l_Users.Where(t => l_FilteredDivisions.Any(w => w.Id == t.DivisionId)).ToList();
                        filteredPositions = l_Positions.Where(t => l_SiteUsers.Any(w => w.PositionId == t.PositionId)).Distinct().ToList();
                    }
                    else
                    {
                        l_SiteUsers = l_Users.Where(t => l_FilteredSites.Any(w => w.Id == t.SiteId) && l_FilteredDivisions.Any(w => w.Id == t.DivisionId)).ToList();
                        filteredPositions = l_Positions.Where(t => l_SiteUsers.Any(w => w.PositionId == t.PositionId)).Distinct().ToList();
                    }

                    this.lbl_NoData.IsVisible = false;

                    // Positions
                    List<ListViewItemPosition> ps = new List<ListViewItemPosition>();

                    // The Select All row is highlighted when the position select-all flag is on.
                    nextColour = (SelectAllPositions == true) ? this.DataManager.Options.HighlightBackground : Color.White;
                    ListViewItemPosition all2 = new ListViewItemPosition()
                    {
                        PositionId = -1,
                        Description = HelperMethods.GetTranslationText("Select All", this.DataManager),
                        TextColour = this.DataManager.Options.DarkText,
                        BackgroundColour = nextColour,
                        TitleTextFontFamily = this.DataManager.Options.TextFamily,
                        TitleTextFontSize = this.DataManager.Options.SecondaryTextSize
                    };
                    ps.Add(all2);

                    if (filteredPositions.Count > 0)
                    {
                        foreach (Position p in filteredPositions.OrderBy(o => o.Description))
                        {
                            nextColour = Color.White;

                            // A position is highlighted if it is in l_SelectedRecipients or
                            // l_FilteredPositions with Type "Position", or if the flag is on; the
                            // tap handler writes only the filter list.
                            if (l_SelectedRecipients.Count(c => c.Type == "Position" && c.Id == p.PositionId) > 0 || l_FilteredPositions.Count(c => c.Type == "Position" && c.Id == p.PositionId) > 0 || SelectAllPositions == true)
                                nextColour = this.DataManager.Options.HighlightBackground;

                            ListViewItemPosition ret = new ListViewItemPosition()
                            {
                                PositionId = p.PositionId,
                                Description = p.Description,
                                TextColour = this.DataManager.Options.DarkText,
                                BackgroundColour = nextColour,
                                TitleTextFontFamily = this.DataManager.Options.TextFamily,
                                TitleTextFontSize = this.DataManager.Options.SecondaryTextSize
                            };
                            ps.Add(ret);
                        }
                    }
                    this.lv_List.ItemsSource = ps;
                    break;
                case Mode.Sites:
                    // Sites depend only on divisions: with select-all every cached site is
                    // offered, otherwise only sites where some user in a filtered division is
                    // based.
                    if (this.SelectAllDivisions == true)
                    {
                        filteredSites = this.l_Sites;
                    }
                    else
                    {
                        l_SiteUsers = l_Users.Where(t => l_FilteredDivisions.Any(w => w.Id == t.DivisionId)).ToList();

                        filteredSites = l_Sites.Where(t => l_SiteUsers.Any(w => w.SiteId == t.SiteId)).ToList();
                    }

                    this.lbl_NoData.IsVisible = false;

                    // Sites
                    List<ListViewItemSite> ss = new List<ListViewItemSite>();

                    nextColour = (SelectAllSites == true) ? this.DataManager.Options.HighlightBackground : Color.White;
                    // The Select All and Head Office rows take MultiId from the current user in
                    // DataManager rather than from a site.
                    ListViewItemSite all3 = new ListViewItemSite()
                    {
                        MultiId = this.DataManager.MultiUser.MultiId,
                        SiteId = -1,
                        SiteName = HelperMethods.GetTranslationText("Select All", this.DataManager),
                        TextColour = this.DataManager.Options.DarkText,
                        BackgroundColour = nextColour,
                        TitleTextFontFamily = this.DataManager.Options.TextFamily,
                        TitleTextFontSize = this.DataManager.Options.SecondaryTextSize
                    };
                    ss.Add(all3);

                    nextColour = Color.White;

                    // Head Office, with SiteId 0, is added after Select All whether or not any
                    // user or cached site refers to it, and is highlighted by the same rules as
                    // any other site.
                    if (l_SelectedRecipients.Count(c => c.Type == "Site" && c.Id == 0) > 0 || l_FilteredSites.Count(c => c.Type == "Site" && c.Id == 0) > 0 || SelectAllSites == true)
                    {
                        nextColour = this.DataManager.Options.HighlightBackground;
                    }

                    ListViewItemSite ho = new ListViewItemSite()
                    {
                        MultiId = this.DataManager.MultiUser.MultiId,
                        SiteId = 0,
                        SiteName = HelperMethods.GetTranslationText("Head Office", this.DataManager),
                        TextColour = this.DataManager.Options.DarkText,
                        BackgroundColour = nextColour,
                        TitleTextFontFamily = this.DataManager.Options.TextFamily,
                        TitleTextFontSize = this.DataManager.Options.SecondaryTextSize
                    };
                    ss.Add(ho);

                    if(filteredSites.Count > 0)
                    {
                        foreach (var site in filteredSites.OrderBy(o => o.SiteName))
                        {
                            nextColour = Color.White;
                            if(l_SelectedRecipients.Count(c => c.Type == "Site" && c.Id == site.SiteId) > 0 || l_FilteredSites.Count(c => c.Type == "Site" && c.Id == site.SiteId) > 0 || SelectAllSites == true)
                            {
                                nextColour = this.DataManager.Options.HighlightBackground;
                            }

                            // The site's fields are copied onto the row, so the tap handler reads
                            // the same SiteId and SiteName that were drawn.
                            ListViewItemSite ret = new ListViewItemSite()
                            {
                                MultiId = site.MultiId,
                                SiteId = site.SiteId,
                                SiteName = site.SiteName,
                                SiteMultiUserId = site.SiteMultiUserId,
                                ExternalReference = site.ExternalReference,
                                DivisionId = site.DivisionId,
                                Division = site.Division,
                                Region = site.Region,
                                TextColour = this.DataManager.Options.DarkText,
                                BackgroundColour = nextColour,
                                TitleTextFontFamily = this.DataManager.Options.TextFamily,
                                TitleTextFontSize = this.DataManager.Options.SecondaryTextSize
                            };
                            ss.Add(ret);
                        }
                    }
                    this.lv_List.ItemsSource = ss;
                    break;

                case Mode.Divisions:
                default:
                    // Divisions are not narrowed by anything; every cached division is listed.
                    this.lbl_NoData.IsVisible = false;

                    // Divisions
                    List<ListViewItemDivision> ds = new List<ListViewItemDivision>();

                    nextColour = (SelectAllDivisions == true) ? this.DataManager.Options.HighlightBackground : Color.White;
                    ListViewItemDivision all4 = new ListViewItemDivision()
                    {
                        DivisionId = -1,
                        Description = HelperMethods.GetTranslationText("Select All", this.DataManager),
                        TextColour = this.DataManager.Options.DarkText,
                        BackgroundColour = nextColour,
                        TitleTextFontFamily = this.DataManager.Options.TextFamily,
                        TitleTextFontSize = this.DataManager.Options.SecondaryTextSize
                    };
                    ds.Add(all4);

                    if (l_Divisions.Count > 0)
                    {
                        foreach (Division div in l_Divisions.OrderBy(o => o.Description))
                        {
                            nextColour = Color.White;

                            // A division is highlighted if it is chosen in either list with Type
                            // "Division", or if the flag is on.
                            if (l_SelectedRecipients.Count(c => c.Type == "Division" && c.Id == div.DivisionId) > 0 || l_FilteredDivisions.Count(c => c.Type == "Division" && c.Id == div.DivisionId) > 0 || SelectAllDivisions == true)
                            {
                                nextColour = this.DataManager.Options.HighlightBackground;
                            }

                            ListViewItemDivision ret = new ListViewItemDivision()
                            {
                                DivisionId = div.DivisionId,
                                MultiId = div.MultiId,
                                Description = div.Description,
                                TextColour = this.DataManager.Options.DarkText,
                                BackgroundColour = nextColour,
                                TitleTextFontFamily = this.DataManager.Options.TextFamily,
                                TitleTextFontSize = this.DataManager.Options.SecondaryTextSize
                            };
                            ds.Add(ret);
                        }
                    }

                    this.lv_List.ItemsSource = ds;

                    if(ds.Count == 0)
                    {
                        this.lbl_NoData.Text = HelperMethods.GetTranslationText("No results", this.DataManager);
                        this.lbl_NoData.IsVisible = true;
                    }
                    else this.lbl_NoData.IsVisible = false;
                    break;
            }
            
        }

        /// <summary>
        /// Appends without a duplicate check; callers check Type and Id first. It also enables Next
        /// and shows the count strip.
        /// </summary>
        private void AddRecipient(Recipient RecipientInfo)
        {
            l_SelectedRecipients.Add(RecipientInfo);

            this.btn_Next.IsEnabled = true;
            this.sv_SelectedRecipientsScroller.IsVisible = true;
        }

        /// <summary>
        /// Removes the first entry matching Id and Type, and ignores a missing entry. Next is
        /// disabled when the list becomes empty or the user select-all flag is on; the tap handler
        /// recomputes Next straight afterwards.
        /// </summary>
        private void RemoveRecipient(Recipient RecipientInfo)
        {
            Recipient RecipientToRemove = l_SelectedRecipients.FirstOrDefault(f => f.Id == RecipientInfo.Id && f.Type == RecipientInfo.Type);

            if (RecipientToRemove != null)
            {
                l_SelectedRecipients.Remove(RecipientToRemove);
            }

            if (l_SelectedRecipients.Count == 0 || SelectAllUsers == true)
            {
                this.btn_Next.IsEnabled = false;
            }
        }

        /// <summary>
        /// Advances one step: SwitchTab draws the new tab, then Next is set from that tab's own
        /// selection, so arriving at a step with nothing chosen leaves Next disabled. On the users
        /// step, Next finishes instead of advancing.
        /// </summary>
        private void Btn_Next_Clicked(object sender, EventArgs e)
        {
            switch (m_SelectedMode)
            {
                case Mode.Divisions:
                    this.SwitchTab(Mode.Sites);
                    this.btn_Next.IsEnabled = l_FilteredSites.Count > 0 || SelectAllSites;
                    break;
                case Mode.Sites:
                    this.SwitchTab(Mode.Positions);
                    this.btn_Next.IsEnabled = l_FilteredPositions.Count > 0 || SelectAllPositions;
                    break;
                case Mode.Positions:
                    this.SwitchTab(Mode.Users);
                    // On the users step, Next depends on chosen users rather than on filters.
                    this.btn_Next.IsEnabled = l_SelectedRecipients.Count > 0 || SelectAllUsers;
                    break;
                case Mode.Users:
                    this.ConfirmSelection();
                    break;
            }
        }

        /// <summary>
        /// Steps back one tab and clears the choices of the step being left and of every later
        /// step, because those were derived from the earlier filters; the choice on the tab
        /// returned to is kept. Example: Back from positions clears the position filters and chosen
        /// users but keeps the site and division filters.
        /// </summary>
        private void Btn_Back_Clicked(object sender, EventArgs e)
        {
            switch (m_SelectedMode)
            {
                case Mode.Divisions:
                    // On the first step, Back leaves the page, and when no user is chosen it first
                    // tells the parent, through an as cast to NewsCreateItem, to clear its
                    // recipients.
                    if(l_SelectedRecipients.Count == 0)
                        (p_ParentPage as NewsCreateItem).ClearRecipients();
                    // PopAsync is not awaited, so the handler returns before the page is removed.
                    Navigation.PopAsync();
                    break;
                case Mode.Sites:
                    this.SwitchTab(Mode.Divisions);
                    this.btn_Next.IsEnabled = l_FilteredDivisions.Count > 0 || SelectAllDivisions;

                    l_FilteredSites.Clear();
                    l_FilteredPositions.Clear();
                    // l_SelectedRecipients is the caller's list, so clearing it here also empties
                    // the list the parent passed in.
                    l_SelectedRecipients.Clear();
                    SelectAllSites = false;
                    SelectAllPositions = false;
                    SelectAllUsers = false;
                    lbl_Recipeints.Text = "";
                    break;
                case Mode.Positions:
                    this.SwitchTab(Mode.Sites);
                    this.btn_Next.IsEnabled = l_FilteredSites.Count > 0 || SelectAllSites;

                    l_FilteredPositions.Clear();
                    l_SelectedRecipients.Clear();
                    SelectAllPositions = false;
                    SelectAllUsers = false;
                    lbl_Recipeints.Text = "";
                    break;
                case Mode.Users:
                    this.SwitchTab(Mode.Positions);
                    this.btn_Next.IsEnabled = l_FilteredPositions.Count > 0 || SelectAllPositions;

                    l_SelectedRecipients.Clear();
                    SelectAllUsers = false;
                    lbl_Recipeints.Text = "";
                    break;
            }
        }

        /// <summary>
        /// Hands the chosen users and all filters to the parent and closes the page. Filters are
        /// joined in the order divisions, sites, positions. The select-all flags are not passed, so
        /// a step left on select-all contributes no filter entries. If the parent is not a
        /// NewsCreateItem, nothing happens and the page stays open.
        /// </summary>
        private void ConfirmSelection()
        {
            // Pass back list of recipients - trasferred to pad page by DM - so don't need to store it here
            if (p_ParentPage is NewsCreateItem)
            {
                List<Recipient> filters = l_FilteredDivisions.Concat(l_FilteredSites).Concat(l_FilteredPositions).ToList();
                (p_ParentPage as NewsCreateItem).AddRecipients(l_SelectedRecipients, filters);

                Navigation.PopAsync();
            }
        }
        /// <summary>
        /// Row model for the users step: a MultiUser with display fields that DrawList fills in.
        /// TitleText joins the first name and surname with a space.
        /// </summary>
        public class ListViewItemUser : MultiUser
        {
            public ListViewItemUser()
            {
            }

            public string TitleText { get => this.Firstname + " " + this.Surname; }
            /// <summary>
            /// Returning a string as a FormattedString uses the implicit conversion in
            /// Xamarin.Forms, which gives a single span.
            /// </summary>
            public FormattedString TitleTextFormatted { get => this.Firstname + " " + this.Surname; }
            public string DescriptionText { get => ""; }
            public Color TextColour { get; set; }
            public Color BackgroundColour { get; set; }
            /// <summary>
            /// Spacing is always a zero-width absolute GridLength.
            /// </summary>
            public GridLength Spacing { get => new GridLength(0, GridUnitType.Absolute); }

            public string TitleTextFontFamily { get; set; }
            public double TitleTextFontSize { get; set; }
        }

        /// <summary>
        /// Row model for the positions step; its Select All row uses PositionId -1.
        /// </summary>
        public class ListViewItemPosition : Position
        {
            public ListViewItemPosition()
            {
            }

            public string TitleText { get => this.Description; }
            public FormattedString TitleTextFormatted { get => this.Description; }
            public string DescriptionText { get => ""; }
            public Color TextColour { get; set; }
            public Color BackgroundColour { get; set; }
            public GridLength Spacing { get => new GridLength(0, GridUnitType.Absolute); }

            public string TitleTextFontFamily { get; set; }
            public double TitleTextFontSize { get; set; }
        }

        /// <summary>
        /// Row model for the sites step; its Select All row uses SiteId -1 and its Head Office row
        /// uses SiteId 0.
        /// </summary>
        public class ListViewItemSite : Site_View
        {
            public ListViewItemSite()
            {
            }

            public string TitleText { get => this.SiteName; }
            public FormattedString TitleTextFormatted { get => this.SiteName; }
            public string DescriptionText { get => ""; }
            public Color TextColour { get; set; }
            public Color BackgroundColour { get; set; }
            public GridLength Spacing { get => new GridLength(0, GridUnitType.Absolute); }

            public string TitleTextFontFamily { get; set; }
            public double TitleTextFontSize { get; set; }
        }


        /// <summary>
        /// Row model for the divisions step; its Select All row uses DivisionId -1.
        /// </summary>
        public class ListViewItemDivision : Division
        {
            public ListViewItemDivision()
            {
            }

            public string TitleText { get => this.Description; }
            public FormattedString TitleTextFormatted { get => this.Description; }
            public string DescriptionText { get => ""; }
            public Color TextColour { get; set; }
            public Color BackgroundColour { get; set; }
            public GridLength Spacing { get => new GridLength(0, GridUnitType.Absolute); }

            public string TitleTextFontFamily { get; set; }
            public double TitleTextFontSize { get; set; }
        }

        /// <summary>
        /// Steps of the picker. The enum lists them as Users, Positions, Sites, Divisions, while
        /// Next moves from Divisions to Sites to Positions to Users. The field default is
        /// Divisions, and the switches in SwitchTab and DrawList send any other value there.
        /// </summary>
        private enum Mode
        {
            Users,
            Positions,
            Sites,
            Divisions
        }
    }
}
