/*
 * Lets the user pick message recipients from users, positions, sites, divisions, roles or one
 * staff entry, using category tabs over a searchable list with removable chips. The constructor
 * builds the layout, shows the loading overlay and starts GetUsers, which fetches users and on
 * success hands over to FilterUsersAndGetSite to load sites, divisions and roles and draw the
 * first list. SwitchTab sets m_SelectedMode and fetches a category on its first visit; DrawList
 * rebuilds rows from cached lists and the search text, colouring those in l_SelectedRecipients.
 * AddRecipient and RemoveRecipient keep that list and the chips in step, and Confirm copies the
 * selection into a MessagesCompose parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Bravatec.Xamarin.Forms;
using Division = Bravatec.Core.Models.Onboarding.ThirdParty.Division;
using Position = Bravatec.Core.Models.Onboarding.ThirdParty.Position;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// A page whose constructor does all layout and handler wiring. The selection lives in
    /// l_SelectedRecipients and reaches the parent only through Btn_Confirm_Clicked, so leaving the
    /// page any other way leaves the parent's recipients untouched.
    /// </summary>
    public class RecipientPicker : Bravatec.Xamarin.Forms.Menu.MenuContainerPage
    {
        /// <summary>
        /// The six categories a tab can show. m_SelectedMode holds one of them and selects the
        /// branch that both SwitchTab and DrawList run. Users is the first member, so a new picker
        /// starts in Users mode without any assignment.
        /// </summary>
        private enum Mode
        {
            Users,
            Positions,
            Sites,
            Divisions,
            Roles,
            MyStaff
        }

        /// <summary>
        /// Shared data manager passed in by the caller; it supplies theme options, translations,
        /// the API client and the signed-in MultiUser. Sites are cached on it as l_Sites rather
        /// than on this page, so a later picker built with the same manager finds them already
        /// loaded.
        /// </summary>
        private DataManager DataManager;
        /// <summary>
        /// Page that opened the picker, and its runtime type changes behaviour: under UserProfile
        /// or PointProfile a user tap navigates instead of selecting, under UserProfile a position
        /// tap lists that position's users, and Confirm acts only when it is a MessagesCompose.
        /// </summary>
        private ContentPage p_ParentPage;

        /// <summary>
        /// Users currently offered in the Users tab. It starts null, which DrawList shows as the
        /// search prompt, is pointed at l_AllUsers by FilterUsersAndGetSite, and SearchUsers
        /// replaces it with the matching subset.
        /// </summary>
        private List<MultiUser> l_Users;
        /// <summary>
        /// All users the picker knows about after GetUsers and the filtering in
        /// FilterUsersAndGetSite. SearchUsers always filters from this list, so narrowing one
        /// search never loses users for the next.
        /// </summary>
        private List<MultiUser> l_AllUsers;

        /// <summary>
        /// Positions from the API with the excluded descriptions removed; null until the Positions
        /// tab is first opened, and SwitchTab treats non-null as already loaded.
        /// </summary>
        private List<Position> l_Positions;
        /// <summary>
        /// Copy of the usersOnly argument. The positions request sends its negation as
        /// DescendantsBased, so a users-only picker asks for DescendantsBased=False.
        /// </summary>
        private bool UserOnly;

        /// <summary>
        /// Divisions loaded either during start-up by FilterUsersAndGetSite or on the first visit
        /// to the Divisions tab; null means neither request has succeeded yet.
        /// </summary>
        private List<Division> l_Divisions;

        /// <summary>
        /// Roles, loaded and cached the same way as l_Divisions.
        /// </summary>
        private List<Roles> l_Roles;

        /// <summary>
        /// Rows shown after a position is tapped under a UserProfile parent: usersViaPosition holds
        /// the raw API result and UpdateUsersList turns it into positionUsers, which then becomes
        /// the list source.
        /// </summary>
        private List<ListViewItemUser> positionUsers;
        private List<MultiUserSummary> usersViaPosition;

        /// <summary>
        /// Tab buttons. Each grid's first child is its caption, and SwitchTab reads and recolours
        /// Children[0] as a Label, so that caption must stay the first child. ClassId carries the
        /// tab name.
        /// </summary>
        private Grid g_UsersBtn;
        private Grid g_PositionsBtn;
        private Grid g_SitesBtn;
        private Grid g_DivisionsBtn;
        private Grid g_RolesBtn;
        private Grid g_MyStaffBtn;
        /// <summary>
        /// Search box. DrawList and SearchUsers read its text on every redraw instead of keeping a
        /// copy.
        /// </summary>
        private Entry e_Search;
        /// <summary>
        /// Horizontal strip of chips for the chosen recipients: sl_SelectedRecipients holds one
        /// Grid per entry of l_SelectedRecipients, and the scroller is hidden while the strip is
        /// empty.
        /// </summary>
        private ScrollView sv_SelectedRecipientsScroller;
        private StackLayout sl_SelectedRecipients;
        private Button btn_Confirm;
        private Button btn_ClearSearch;
        /// <summary>
        /// Rows for the active tab. ItemsSource is replaced with a new list on each DrawList, and
        /// lbl_NoData sits over the same area for the prompt and no-results messages.
        /// </summary>
        private ListView lv_List;
        private Label lbl_NoData;

        /// <summary>
        /// Active tab. Tab switches set it before any drawing, and DrawList chooses which list to
        /// render from it.
        /// </summary>
        private Mode m_SelectedMode;
        /// <summary>
        /// Spinner over the list. Besides showing progress, SwitchTab ignores every tab tap while
        /// IsRunning is true, so it also acts as a busy flag during a category load.
        /// </summary>
        private ActivityIndicator ai_Loading;

        /// <summary>
        /// Value from the caller, passed unchanged to the PointProfile constructor when a user is
        /// tapped under a PointProfile parent.
        /// </summary>
        private object ph_Home;

        /// <summary>
        /// Chosen recipients. An entry is identified by its Type text plus Id, and the same pair
        /// forms the ClassId of its chip; for example Type Site with Id 12 gives Site-12.
        /// </summary>
        private List<Recipient> l_SelectedRecipients = new List<Recipient>();

        /// <summary>
        /// Backing field for OverlayController, filled on first read.
        /// </summary>
        private ILoadingOverlayControl _overlayController;

        /// <summary>
        /// Decides whether the first users request is tied to the current user; set from
        /// configuration in the constructor and read by GetUsers when it builds its query.
        /// </summary>
        private bool DescendantsOnly;

        /// <summary>
        /// Resolves the loading overlay service through DependencyService on first read and keeps
        /// it. While the lookup yields null it is retried on each read, which is why the
        /// constructor checks for null before using it.
        /// </summary>
        public ILoadingOverlayControl OverlayController
        {

            get
            {
                if(_overlayController == null)
                {
                    _overlayController = DependencyService.Get<ILoadingOverlayControl>();
                }

                return _overlayController;
            }
        }


        /// <summary>
        /// Builds the page in code, row by row, and wires every handler. GetUsers is an async void
        /// call started part-way through, so the user list and the extra tabs arrive after the
        /// constructor has returned. Existing recipients are replayed through AddRecipient so they
        /// show as chips and highlighted rows. usersOnly relabels the first two tabs and keeps
        /// Sites, Divisions, Roles and My Staff off the bar; ph is only forwarded to PointProfile.
        /// </summary>
        public RecipientPicker(DataManager dataManager, ContentPage ParentPage, List<Recipient> ExistingRecipients, bool usersOnly = false, object ph = null) : base(false)
        {
            DataManager = dataManager;
            p_ParentPage = ParentPage;
            ph_Home = ph;

            UserOnly = usersOnly;

            // create a new list if the existing one provided is null
            if (ExistingRecipients is null)
            {
                ExistingRecipients = new List<Recipient>();
            }

            Title = HelperMethods.GetTranslationText("Select Recipients", DataManager);
            BackgroundColor = DataManager.Options.PageBackground;

            #region Nav Bar Settings

            NavigationPage.SetHasBackButton(this, DataManager.Options.ShowNavbarButtons);
            NavigationPage.SetHasNavigationBar(this, DataManager.Options.ShowNavBarMenu);

            #endregion

            // True when the current user's multi-level generic configuration has an entry with key
            // 548 whose value is anything other than the text 0; GetUsers then adds the user's
            // MultiUserId to the users request.
            DescendantsOnly = DataManager.MultiUser.GenericConfigMultiLevel.Any(a => a.Generic_Configuration_Key_Id == 548 && a.Value != "0");
            // Seven-row layout: category tabs, search box, two star rows shared by the list with
            // the no-data label and clear button laid on top, a separator, the recipient chips and
            // the Confirm button. The list, spinner, label and clear button overlap, which is why
            // DrawList switches their visibility together.
            Grid l_Content = new Grid
            {
                Padding = new Thickness(0),
                RowSpacing = 0,
                ColumnSpacing = 0
            };

            // top categories
            l_Content.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(50, GridUnitType.Absolute) });
            // search input - otherwise we have weird graphical issues with the scrollbar along the edge of listview overlapping the entry box
            l_Content.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            // no search results found text box
            l_Content.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            // clear search button
            l_Content.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            // separator line
            l_Content.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            // selected recipients row
            l_Content.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            // confirm button
            l_Content.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });


            #region Categories

            // Horizontal scroller so the tab bar can hold more tabs than fit across the screen.
            ScrollView sv_Categories = new ScrollView
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = ScrollOrientation.Horizontal,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Default
            };


            StackLayout sl_Categories = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(15, 5 ,5 ,5),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
                Spacing = 8,
                BackgroundColor = Color.Transparent
            };

            // categories are only added once the total counts have been updated

            // Users
            g_UsersBtn = new Grid { ClassId = "Users", BackgroundColor = Color.Transparent};
            // The Users caption starts in the highlight colour because m_SelectedMode starts as
            // Users. With usersOnly the first two captions read By Users and By Position instead
            // of the plain category names.
            g_UsersBtn.Children.Add(new Label{Text = HelperMethods.GetTranslationText(usersOnly ? "By Users" : "Users", DataManager), TextColor = DataManager.Options.Primary == DataManager.Options.AltPrimary ? DataManager.Options.Primary : DataManager.Options.AltPrimary, FontFamily = dataManager.Options.TextFamilyBold, FontSize = dataManager.Options.LargeTextSize, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center, MaxLines = 1 });

            // Positions
            g_PositionsBtn = new Grid { ClassId = "Positions", BackgroundColor = Color.Transparent};
            g_PositionsBtn.Children.Add(new Label{Text = HelperMethods.GetTranslationText(usersOnly ? "By Position" : "Positions", DataManager), TextColor = DataManager.Options.Secondary, FontFamily = dataManager.Options.TextFamilyBold, FontSize = dataManager.Options.LargeTextSize, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center, MaxLines = 1 });

            // Sites
            g_SitesBtn = new Grid { IsVisible = false, ClassId = "Sites", BackgroundColor = Color.Transparent};
            g_SitesBtn.Children.Add(new Label{ Text = HelperMethods.GetTranslationText("Sites", DataManager), TextColor = DataManager.Options.Secondary, FontFamily = dataManager.Options.TextFamilyBold, FontSize = dataManager.Options.LargeTextSize, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center, MaxLines = 1 });

            // Divisions
            g_DivisionsBtn = new Grid { IsVisible = false, ClassId = "Divisions", BackgroundColor = Color.Transparent};
            g_DivisionsBtn.Children.Add(new Label{Text = HelperMethods.GetTranslationText("Divisions", DataManager), TextColor = DataManager.Options.Secondary, FontFamily = dataManager.Options.TextFamilyBold, FontSize = dataManager.Options.LargeTextSize, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center, MaxLines = 1 });

            // Roles
            g_RolesBtn = new Grid { IsVisible = false, ClassId = "Roles", BackgroundColor = Color.Transparent};
            g_RolesBtn.Children.Add(new Label{Text = HelperMethods.GetTranslationText("Roles", DataManager), TextColor = DataManager.Options.Secondary, FontFamily = dataManager.Options.TextFamilyBold, FontSize = dataManager.Options.LargeTextSize, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center, MaxLines = 1 });

            // My Staff
            g_MyStaffBtn = new Grid { ClassId = "My Staff", BackgroundColor = Color.Transparent };
            // The My Staff caption text comes from options and is translated like the fixed
            // captions.
            g_MyStaffBtn.Children.Add(new FontLabel { Text = HelperMethods.GetTranslationText(dataManager.Options.RecipientMyStaffLabel, dataManager), TextColor = DataManager.Options.Secondary, FontFamily = dataManager.Options.TextFamilyBold, FontSize = dataManager.Options.LargeTextSize, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center, MaxLines = 1 });

            #region page content loading indicator
            // The overlay covers the page until the first list is drawn: DrawList hides it after
            // every redraw, and the failure handlers in the loading chain hide it too. An overlay
            // that is already showing is left as it is.
            if(OverlayController != null)
            {
                if (!OverlayController.IsOverlayVisible())
                {
                    OverlayController.ShowOverlay();
                    // The overlay text is a fixed English string, unlike the translated captions
                    // elsewhere on the page.
                    OverlayController.ChangeOverlayText("Please wait...");
                }
            }
            #endregion

            // Runs until its first await and then returns here, so the rest of the constructor
            // finishes before any users arrive.
            GetUsers();

            // Assign events

            // Users button clicked (also loads initial userlist)
            g_UsersBtn.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    SwitchTab(Mode.Users);
                })
            });

            // Positions button clicked
            g_PositionsBtn.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    SwitchTab(Mode.Positions);
                })
            });

            // Sites button clicked
            g_SitesBtn.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    SwitchTab(Mode.Sites);
                })
            });

            // Divisions button clicked
            g_DivisionsBtn.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    SwitchTab(Mode.Divisions);
                })
            });

            // Roles button clicked
            g_RolesBtn.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    SwitchTab(Mode.Roles);
                })
            });

            // MyStaff button clicked
            g_MyStaffBtn.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    SwitchTab(Mode.MyStaff);
                })
            });

            // add users button to the stack
            sl_Categories.Children.Add(g_UsersBtn);

            // The Users tab is always added. The other five are added only when the picker is not
            // users-only and HasDescendants is set and true; a null HasDescendants counts as
            // false.
            if (!usersOnly)
            {
                if (DataManager.MultiUser.HasDescendants.HasValue)
                {
                    if (DataManager.MultiUser.HasDescendants.Value)
                    {
                        // add positions button to the stack
                        sl_Categories.Children.Add(g_PositionsBtn);
                        // add sites button to the stack
                        sl_Categories.Children.Add(g_SitesBtn);
                        // add divisions button to the stack
                        sl_Categories.Children.Add(g_DivisionsBtn);
                        // add roles button to the stack
                        sl_Categories.Children.Add(g_RolesBtn);
                        // add my staff button to the stack
                        sl_Categories.Children.Add(g_MyStaffBtn);
                    }
                }
            }

            // if we are from user profile and positions tab is specified to be shown then always show it in the picker
            if ((DataManager.Options.EnableRecipientPositionTabUserProfile && p_ParentPage != null && p_ParentPage.GetType() == typeof(UserProfile)) || (p_ParentPage != null && p_ParentPage.GetType() == typeof(PointProfile)))
            {
                // This lets the Positions tab appear even in a users-only picker opened from a
                // user profile with the option on, or from any point profile.
                sl_Categories.Children.Add(g_PositionsBtn);
            }

            sv_Categories.Content = sl_Categories;
            l_Content.Children.Add(sv_Categories);

            #endregion

            #region Search

            //search row

            e_Search = new Entry()
            {
                Text = "",
                BackgroundColor = Color.White,
                TextColor = DataManager.Options.DarkText,
                HeightRequest = 40,
                PlaceholderColor = DataManager.Options.PlaceholderTextColour,
                Placeholder = HelperMethods.GetTranslationText("Search", DataManager),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Keyboard = Keyboard.Create(KeyboardFlags.None),
                AutomationId = "recippicker_Search"
            };

            // Each change of text logs the new text and redraws the current tab. For Users,
            // DrawList applies the term to l_Users itself, so typing does not go through
            // SearchUsers; for example ann s matches Ann Smith through the joined name ann smith.
            e_Search.TextChanged += (sender, e) =>
            {
                DataManager.RecordActivity((int)LogActivityType.Search, "Recipients - Search Text Changed - " + e_Search.Text);
                DrawList();
            };


            Frame fr_Search = new Frame
            {
                HasShadow = false,
                BackgroundColor = Color.Transparent,
                Padding = new Thickness(10, 0, 10, 0),
                Content = e_Search,
                HeightRequest = 60,
                Margin = new Thickness(0, 0, 0, 0)
            };

            // Grid.Children.Add(view, left, right, top, bottom) takes exclusive right and bottom
            // edges, so the search frame fills column 0 of row 1 only.
            l_Content.Children.Add(fr_Search, 0, 1, 1, 2);

            #endregion

            #region ListView

            // RetainElement ties each cell to its item, and because DrawList assigns a new list
            // every time, each redraw builds new cells for all rows.
            lv_List = new ListView(ListViewCachingStrategy.RetainElement)
            {
                RowHeight = 50,
                BackgroundColor = Color.Transparent,
                SeparatorVisibility = SeparatorVisibility.None,
                AutomationId = "recippicker_UserList",
                VerticalScrollBarVisibility = ScrollBarVisibility.Always

            };
            global::Xamarin.Forms.AutomationProperties.SetIsInAccessibleTree(this.lv_List, false);

            // One row template serves every tab; Lv_List_ItemTapped tells the categories apart by
            // the tapped item's type.
            lv_List.ItemTemplate = new DataTemplate(typeof(ListViewRowRecipients));
            lv_List.ItemTapped += Lv_List_ItemTapped;

            // Spans rows 2 and 3, the two star-sized rows, so it takes the space left over after
            // the fixed-height rows.
            l_Content.Children.Add(lv_List, 0, 1, 2, 4);

            #endregion

            #region Loading Indicator

            // Placed over the same cells as the list so it appears where the rows would be while
            // ItemsSource is null.
            ai_Loading = new ActivityIndicator
            {
                Color = DataManager.Options.ActivityIndicatorColor,
                IsVisible = false,
                IsRunning = false,
                WidthRequest = 30,
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            l_Content.Children.Add(ai_Loading, 0, 1, 2, 4);

            #endregion

            #region Search Results Text

            // The initial text matches the Users tab state before any list exists; DrawList
            // rewrites it for each state.
            lbl_NoData = new Label
            {
                Text = HelperMethods.GetTranslationText("Use the search bar above to find users", DataManager),
                FontSize = dataManager.Options.PrimaryTextSize,
                TextColor = DataManager.Options.AlternativeTextOnDarkBackground,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End
            };

            // Row 2 is the upper half of the list area, and VerticalOptions End puts the message
            // at the bottom of that half, just above the clear button.
            l_Content.Children.Add(lbl_NoData, 0, 2);
            #endregion

            #region Clear Search Button

            // Shown by DrawList together with the no-data messages, and hidden again when rows are
            // present.
            btn_ClearSearch = new BackgroundButton
            {
                IsVisible = false,
                Text = HelperMethods.GetTranslationText("Clear Search", DataManager),
                BackgroundColor = DataManager.Options.PageBackground,
                TextColor = DataManager.Options.ButtonBackground,
                FontSize = dataManager.Options.PrimaryTextSize,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start
            };

            // Hides itself and empties the search. Setting Text fires TextChanged, which already
            // redraws; in Users mode SearchUsers then resets l_Users to the whole l_AllUsers list
            // and draws again.
            btn_ClearSearch.Clicked += (sender, e) =>
            {
                btn_ClearSearch.IsVisible = false;
                e_Search.Text = "";
                if (m_SelectedMode == Mode.Users) { SearchUsers(); }
            };

            l_Content.Children.Add(btn_ClearSearch, 0, 3);

            #endregion

            // One-unit separator in row 4 between the list area and the chips.
            l_Content.Children.Add(new BoxView() {HeightRequest = 1, BackgroundColor = DataManager.Options.LightGrey}, 0, 4);

            #region Selected Recipients

            // Chip container; each chip is a Grid made by AddRecipient and found again by ClassId
            // in RemoveRecipient.
            sl_SelectedRecipients = new StackLayout()
            {
                HeightRequest = 25,
                Padding = new Thickness(2),
                Orientation = StackOrientation.Horizontal,
                Spacing = 2
            };


            // Hidden until AddRecipient adds the first chip; RemoveRecipient hides it again when
            // the last chip goes.
            sv_SelectedRecipientsScroller = new ScrollView()
            {
                IsVisible = false,
                HeightRequest =30,
                Content = sl_SelectedRecipients,
                Padding = new Thickness(0),
                Orientation = ScrollOrientation.Horizontal
            };


            l_Content.Children.Add(sv_SelectedRecipientsScroller, 0, 5);

            // existing recipients
            foreach (Recipient rec in ExistingRecipients)
            {
                // Existing recipients are replayed here, after the chip strip exists, because
                // AddRecipient writes to both l_SelectedRecipients and the strip. The caller's
                // list itself is only read, not changed.
                AddRecipient(rec);
            }

            #endregion

            #region Confirm Button

            btn_Confirm = new BackgroundButton
            {
                BackgroundColor = DataManager.Options.ButtonBackground,
                FontFamily = DataManager.Options.TextFamily,
                FontSize = dataManager.Options.SecondaryTextSize,
                TextColor = DataManager.Options.ButtonText,
                Text = HelperMethods.GetTranslationText("Confirm", DataManager),
                CornerRadius = DataManager.Options.MainButtonBorders,
                AutomationId = "recippicker_ConfirmBtn"
            };

            // The only path that hands the selection back to the parent page.
            btn_Confirm.Clicked += Btn_Confirm_Clicked;

            l_Content.Children.Add(new Frame { Padding = 8, Content = btn_Confirm, HasShadow = false }, 0, 6);

            #endregion

            // With a background image, the image and the content share a single-cell grid, the
            // image added first so it sits underneath.
            if (DataManager.Options.PageBackgroundImageSource != null)
            {
                Grid gContent = new Grid();
                gContent.Children.Add(new Image { Source = dataManager.Options.PageBackgroundImageSource, Aspect = Aspect.AspectFill });
                gContent.Children.Add(l_Content);

                Content = gContent;
            }
            else
            {
                Content = l_Content;
            }
        }

        /// <summary>
        /// Loads users for the Users tab and starts the rest of the loading chain. The query sends
        /// DescendantsBased as the text of the bool and adds MultiUserId only when DescendantsOnly
        /// is set: with DescendantsOnly true and MultiUserId 42 the request is
        /// /v1/misc/Users?DescendantsBased=True&amp;MultiUserId=42. Item1 of each result is read as
        /// the success flag and Item2 as the list.
        /// </summary>
        private async void GetUsers()
        {
            string url = "";
            url = $"DescendantsBased={DescendantsOnly}";
            if (DescendantsOnly) { url += $"&MultiUserId={DataManager.MultiUser.MultiUserId}"; }
            try
            {
                var res = await DataManager.api.CallApiAsync<List<MultiUser>>("/v1/misc/Users?" + url, RequestMethod.GET);
                if (res.Item1)
                {
                    // From here DescendantsOnly is true, so the branch below is taken whenever the
                    // current user appears in the returned list.
                    DescendantsOnly = true;
                    l_AllUsers = res.Item2;
                    // Looks for the signed-in user's own row, matched on both MultiUserId and
                    // MultiId.
                    var gradeAChildMan = l_AllUsers.FirstOrDefault(f => f.MultiUserId == DataManager.MultiUser.MultiUserId && f.MultiId == DataManager.MultiUser.MultiId);

                    if (DescendantsOnly && gradeAChildMan != null)
                    {
                        try
                        {
                            // Requests descendants of that user and appends them. Entries already
                            // in l_AllUsers can come back again; FilterUsersAndGetSite later keeps
                            // only the first row per MultiUserId.
                            var descendantsRes = await DataManager.api.CallApiAsync<List<MultiUser>>($"/v1/misc/Users?DescendantsBased=true&MultiUserId={gradeAChildMan.MultiUserId}", RequestMethod.GET);
                            if (descendantsRes.Item1)
                            {
                                var ns = descendantsRes.Item2;
                                l_AllUsers.AddRange(ns);
                            }
                            // Filtering and the sites, divisions and roles chain run whether or
                            // not this second request succeeded; only an exception skips them.
                            FilterUsersAndGetSite();
                        }
                        catch
                        {
                            OverlayController.HideOverlay();
                            DataManager.APIFaultMessage("Misc/UsersDescendantsBased");
                        }
                    }
                    else
                    {
                        // Without the user's own row in the result, the first list is filtered as
                        // it stands.
                        FilterUsersAndGetSite();
                    }
                

             }

            }
            catch
            {
                // The overlay is hidden here because DrawList, which normally hides it, does not
                // run on this path.
                OverlayController.HideOverlay();
                DataManager.APIFaultMessage("Misc/Users");
            }
        }

        /// <summary>
        /// Makes a tab active: it records the mode, logs the section, gives the chosen caption the
        /// highlight colour and the other five Secondary, then either redraws from data already
        /// held or fetches it. The fetches wait on Task.Run(...).Result, so the calling thread is
        /// held until the response arrives. Nothing happens while ai_Loading is running.
        /// </summary>
        private void SwitchTab(Mode TabToSwitchTo)
        {
            if (!ai_Loading.IsRunning)
            {
                switch (TabToSwitchTo)
                {
                    case Mode.Users:
                        if (((Label)g_UsersBtn.Children[0]).TextColor != DataManager.Options.Primary || ((Label)g_UsersBtn.Children[0]).TextColor != DataManager.Options.AltPrimary)
                        {
                            m_SelectedMode = Mode.Users;
                            DataManager.RecordActivity((int)ActivityTypes.Section, "Recipient Picker - Users Tab");

                            ((Label) g_UsersBtn.Children[0]).TextColor = DataManager.Options.Primary == DataManager.Options.AltPrimary ? DataManager.Options.Primary : DataManager.Options.AltPrimary;
                            ((Label)g_PositionsBtn.Children[0]).TextColor = DataManager.Options.Secondary;
                            ((Label)g_SitesBtn.Children[0]).TextColor = DataManager.Options.Secondary;
                            ((Label)g_DivisionsBtn.Children[0]).TextColor = DataManager.Options.Secondary;
                            ((Label)g_RolesBtn.Children[0]).TextColor = DataManager.Options.Secondary;
                            ((Label)g_MyStaffBtn.Children[0]).TextColor = DataManager.Options.Secondary;

                            SearchUsers();
                        }
                        break;

                    case Mode.Positions:
                        if (((Label)g_PositionsBtn.Children[0]).TextColor != DataManager.Options.Primary || ((Label)g_UsersBtn.Children[0]).TextColor != DataManager.Options.AltPrimary)
                        {
                            m_SelectedMode = Mode.Positions;
                            DataManager.RecordActivity((int)ActivityTypes.Section, "Recipient Picker - Positions Tab");

                            ((Label)g_UsersBtn.Children[0]).TextColor = DataManager.Options.Secondary;
                            ((Label) g_PositionsBtn.Children[0]).TextColor = DataManager.Options.Primary == DataManager.Options.AltPrimary ? DataManager.Options.Primary : DataManager.Options.AltPrimary;
                            ((Label)g_SitesBtn.Children[0]).TextColor = DataManager.Options.Secondary;
                            ((Label)g_DivisionsBtn.Children[0]).TextColor = DataManager.Options.Secondary;
                            ((Label)g_RolesBtn.Children[0]).TextColor = DataManager.Options.Secondary;
                            ((Label)g_MyStaffBtn.Children[0]).TextColor = DataManager.Options.Secondary;

                            // already loaded, draw from memory
                            if (l_Positions != null)
                            {
                                DrawList();
                                return;
                            }

                            // Load positions
                            lv_List.ItemsSource = null;
                            ai_Loading.IsRunning = true;
                            ai_Loading.IsVisible = true;
                            lbl_NoData.IsVisible = false;
                            btn_ClearSearch.IsVisible = false;

                            try
                            {
                                // .Result blocks the calling thread until the API returns. A
                                // failure arrives here as an AggregateException and is caught by
                                // the bare catch. In that case, and when Item1 is false, the
                                // finally block stops the spinner so tabs can be switched again.
                                var res =  System.Threading.Tasks.Task.Run(async () => { return await DataManager.api.CallApiAsync<List<Position>>($"/v1/misc/Positions?DescendantsBased={!UserOnly}", RequestMethod.GET); }).Result;
                                if (res.Item1)
                                {
                                    // Cached on the page so later visits to the tab draw from
                                    // memory without a request.
                                    l_Positions = res.Item2;


                                    // Positions whose Description equals one of these six names,
                                    // compared exactly and case-sensitively, are taken out of the
                                    // picker.
                                    List<Position> ListOfPositionsToBeRemoved = l_Positions.Where(p => p.Description == "Virtual Accounts" || p.Description == "Virtual Manager" || p.Description == "Virtual Deputy Manager" || p.Description == "Unknown" || p.Description == "Top of Hierarchy" || p.Description == "Account Manager").ToList();

                                    if (ListOfPositionsToBeRemoved != null)
                                    {
                                        // Loops over a copy made by ToList, because removing from
                                        // l_Positions while enumerating it directly would throw;
                                        // Contains finds the same instances that Where selected.
                                        foreach (Position p in l_Positions.ToList<Position>())
                                        {
                                            if (ListOfPositionsToBeRemoved.Contains<Position>(p))
                                                l_Positions.Remove(p);
                                        }
                                    }



                                    ai_Loading.IsRunning = false;
                                    ai_Loading.IsVisible = false;
                                    DrawList();
                                }

                            }
                            catch
                            {
                                DataManager.APIFaultMessage("Misc/Positions");
                            }
                            finally
                            {
                                ai_Loading.IsRunning = false;
                                ai_Loading.IsVisible = false;
                            }
                        }
                        break;

                    case Mode.Sites:
                        if (((Label)g_SitesBtn.Children[0]).TextColor != DataManager.Options.Primary || ((Label)g_UsersBtn.Children[0]).TextColor != DataManager.Options.AltPrimary)
                        {
                            m_SelectedMode = Mode.Sites;
                            DataManager.RecordActivity((int)ActivityTypes.Section, "Recipient Picker - Sites Tab");

                            ((Label)g_UsersBtn.Children[0]).TextColor = DataManager.Options.Secondary;
                            ((Label)g_PositionsBtn.Children[0]).TextColor = DataManager.Options.Secondary;
                            ((Label) g_SitesBtn.Children[0]).TextColor = DataManager.Options.Primary == DataManager.Options.AltPrimary ? DataManager.Options.Primary : DataManager.Options.AltPrimary;
                            ((Label)g_DivisionsBtn.Children[0]).TextColor = DataManager.Options.Secondary;
                            ((Label)g_RolesBtn.Children[0]).TextColor = DataManager.Options.Secondary;
                            ((Label)g_MyStaffBtn.Children[0]).TextColor = DataManager.Options.Secondary;

                            // Sites are cached on DataManager; a non-empty list counts as loaded,
                            // while an empty one sends the request again on each visit.
                            if (DataManager.l_Sites.Count > 0)
                            {
                                DrawList();
                                return;
                            }

                            lv_List.ItemsSource = null;
                            ai_Loading.IsRunning = true;
                            ai_Loading.IsVisible = true;
                            lbl_NoData.IsVisible = false;
                            btn_ClearSearch.IsVisible = false;

                            try
                            {
                                // Same blocking fetch as Positions; the result replaces
                                // DataManager.l_Sites for every later picker that uses this
                                // manager.
                                var res = System.Threading.Tasks.Task.Run(async () => { return await DataManager.api.CallApiAsync<List<Site_View>>("/v1/misc/Sites", RequestMethod.GET); }).Result;
                                if (res.Item1)
                                {
                                    DataManager.l_Sites = res.Item2;

                                    ai_Loading.IsRunning = false;
                                    ai_Loading.IsVisible = false;
                                    DrawList();
                                }

                            }
                            catch
                            {
                                DataManager.APIFaultMessage("Misc/Sites");
                            }
                        }
                        break;

                    case Mode.Divisions:
                        if (((Label)g_DivisionsBtn.Children[0]).TextColor != DataManager.Options.Primary || ((Label)g_UsersBtn.Children[0]).TextColor != DataManager.Options.AltPrimary)
                        {
                            m_SelectedMode = Mode.Divisions;
                            DataManager.RecordActivity((int)ActivityTypes.Section, "Recipient Picker - Divisions Tab");

                            ((Label)g_UsersBtn.Children[0]).TextColor = DataManager.Options.Secondary;
                            ((Label)g_PositionsBtn.Children[0]).TextColor = DataManager.Options.Secondary;
                            ((Label)g_SitesBtn.Children[0]).TextColor = DataManager.Options.Secondary;
                            ((Label) g_DivisionsBtn.Children[0]).TextColor = DataManager.Options.Primary == DataManager.Options.AltPrimary ? DataManager.Options.Primary : DataManager.Options.AltPrimary;
                            ((Label)g_RolesBtn.Children[0]).TextColor = DataManager.Options.Secondary;
                            ((Label)g_MyStaffBtn.Children[0]).TextColor = DataManager.Options.Secondary;

                            // Usually already filled by FilterUsersAndGetSite at start-up, in
                            // which case the tab draws at once without a request.
                            if (l_Divisions != null)
                            {
                                DrawList();
                                return;
                            }

                            lv_List.ItemsSource = null;
                            ai_Loading.IsRunning = true;
                            ai_Loading.IsVisible = true;
                            lbl_NoData.IsVisible = false;
                            btn_ClearSearch.IsVisible = false;

                            try
                            {
                                var res = System.Threading.Tasks.Task.Run(async () => { return await DataManager.api.CallApiAsync<List<Division>>($"/v1/misc/Divisions?DescendantsBased=true", RequestMethod.GET); }).Result;
                                if (res.Item1)
                                {


                                    l_Divisions = res.Item2;

                                    ai_Loading.IsRunning = false;
                                    ai_Loading.IsVisible = false;
                                    DrawList();
                                }

                            }
                            catch
                            {
                                DataManager.APIFaultMessage("Misc/Divisions");
                            }
                        }
                        break;

                    case Mode.Roles:
                        if (((Label)g_RolesBtn.Children[0]).TextColor != DataManager.Options.Primary || ((Label)g_UsersBtn.Children[0]).TextColor != DataManager.Options.AltPrimary)
                        {
                            m_SelectedMode = Mode.Roles;
                            DataManager.RecordActivity((int)ActivityTypes.Section, "Recipient Picker - Roles Tab");

                            ((Label)g_UsersBtn.Children[0]).TextColor = DataManager.Options.Secondary;
                            ((Label)g_PositionsBtn.Children[0]).TextColor = DataManager.Options.Secondary;
                            ((Label)g_SitesBtn.Children[0]).TextColor = DataManager.Options.Secondary;
                            ((Label)g_DivisionsBtn.Children[0]).TextColor = DataManager.Options.Secondary;
                            ((Label) g_RolesBtn.Children[0]).TextColor = DataManager.Options.Primary == DataManager.Options.AltPrimary ? DataManager.Options.Primary : DataManager.Options.AltPrimary;
                            ((Label)g_MyStaffBtn.Children[0]).TextColor = DataManager.Options.Secondary;

                            // Cached by the start-up chain like divisions, so a request is sent
                            // here only when that load left l_Roles null.
                            if (l_Roles != null)
                            {
                                DrawList();
                                return;
                            }

                            lv_List.ItemsSource = null;
                            ai_Loading.IsRunning = true;
                            ai_Loading.IsVisible = true;
                            lbl_NoData.IsVisible = false;
                            btn_ClearSearch.IsVisible = false;

                            try
                            {
                                var res = System.Threading.Tasks.Task.Run(async () => { return await DataManager.api.CallApiAsync<List<Roles>>("/v1/misc/Roles", RequestMethod.GET); }).Result;
                                if (res.Item1)
                                {
                                    l_Roles = res.Item2;

                                    // Stopping the spinner and redrawing are posted to the main
                                    // thread, the same way the start-up chain finishes its roles
                                    // load.
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        ai_Loading.IsRunning = false;
                                        ai_Loading.IsVisible = false;

                                        DrawList();
                                    });
                                }
                            }
                            catch
                            {
                                DataManager.APIFaultMessage("Misc/Roles");
                            }
                        }
                        break;
                    case Mode.MyStaff:
                        if (((Label)g_MyStaffBtn.Children[0]).TextColor != DataManager.Options.Primary || ((Label)g_UsersBtn.Children[0]).TextColor != DataManager.Options.AltPrimary)
                        {
                            m_SelectedMode = Mode.MyStaff;
                            DataManager.RecordActivity((int)ActivityTypes.Section, "Recipient Picker - My Staff Tab");

                            ((Label)g_UsersBtn.Children[0]).TextColor = DataManager.Options.Secondary;
                            ((Label)g_PositionsBtn.Children[0]).TextColor = DataManager.Options.Secondary;
                            ((Label)g_SitesBtn.Children[0]).TextColor = DataManager.Options.Secondary;
                            ((Label)g_DivisionsBtn.Children[0]).TextColor = DataManager.Options.Secondary;
                            ((Label)g_RolesBtn.Children[0]).TextColor = DataManager.Options.Secondary;
                            ((Label) g_MyStaffBtn.Children[0]).TextColor = DataManager.Options.Primary == DataManager.Options.AltPrimary ? DataManager.Options.Primary : DataManager.Options.AltPrimary;

                            // My Staff has no data to load, so the tab just draws its single row.
                            DrawList();
                        }
                        break;
                    default:
                        break;
                }
            }
        }


        /// <summary>
        /// Handles a row tap by testing the tapped item's type in turn, users first, then
        /// positions, sites, divisions, roles and My Staff; the first match does the work. Apart
        /// from navigation and the position lookup, each branch toggles one Recipient: add when no
        /// entry with the same Type and Id exists, otherwise remove, then redraw so the row's
        /// colour follows.
        /// </summary>
        private void Lv_List_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;

            if (e.Item is MultiUserSummary)
            {
                // Under a UserProfile parent the current profile is popped and a new one for the
                // tapped user pushed; under PointProfile the same happens with a PointProfile
                // built from the tapped summary. Neither navigation call is awaited, and neither
                // changes the selection.
                MultiUserSummary mus = e.Item as MultiUserSummary;

                // if we are already in the user profile
                if (p_ParentPage is UserProfile)
                {
                    // remove user profile from stack
                    Navigation.PopAsync();
                    // load new user profile
                    Navigation.PushAsync(new UserProfile(DataManager, mus.MultiUserId));
                }
                else if (p_ParentPage is PointProfile)
                {
                    // remove point profile from stack
                    Navigation.PopAsync();
                    // load new point profile
                    Navigation.PushAsync(new PointProfile(DataManager, DataManager.Options, ph_Home, mus));
                }
                else
                {
                    // Toggle for a user. Example: tapping MultiUserId 7 with no User 7 selected
                    // adds User-7 described as first name, space, surname; tapping the same row
                    // again finds that entry and removes it.
                    if (l_SelectedRecipients.Count(c => c.Type == "User" && c.Id == mus.MultiUserId) == 0)
                    {
                        AddRecipient(new Recipient() { Id = mus.MultiUserId, Type = "User", Description = $"{mus.Firstname} {mus.Surname}" });
                        DataManager.RecordActivity((int)ActivityTypes.Section, "Recipient Picker - Add User - " + mus.MultiUserId.ToString());
                    }
                    else
                    {
                        RemoveRecipient(new Recipient() { Id = mus.MultiUserId, Type = "User" });
                        DataManager.RecordActivity((int)ActivityTypes.Section, "Recipient Picker - Remove User - " + mus.MultiUserId.ToString());
                    }

                    // refresh list
                    DrawList();
                }
                return;
            }

            if (e.Item is Position)
            {
                // Under a UserProfile parent, a position tap does not select anything: it fetches
                // that position's users with DescendantsBased=false, holding the thread until the
                // reply, and replaces the list with them through UpdateUsersList.
                Position p = e.Item as Position;

                // check if we're in UserProfile to assign a user to a position
                if (p_ParentPage is UserProfile)
                {
                    try
                    {
                        var res = System.Threading.Tasks.Task.Run(async () => { return await DataManager.api.CallApiAsync<List<MultiUserSummary>>($"/v1/misc/Users?DescendantsBased=false&PositionId={p.PositionId}", RequestMethod.GET); }).Result;
                        if (res.Item1)
                        {
                            usersViaPosition = res.Item2;

                            UpdateUsersList();
                        }

                    }
                    catch
                    {
                        DataManager.APIFaultMessage("Misc/Users");
                    }


                }
                else
                {
                    if (l_SelectedRecipients.Count(c => c.Type == "Position" && c.Id == p.PositionId) == 0)
                    {
                        // The Position: prefix tells position chips apart from user chips in the
                        // strip.
                        AddRecipient(new Recipient() { Id = (int)p.PositionId, Type = "Position", Description = "Position: " + p.Description });
                        DataManager.RecordActivity((int)ActivityTypes.Section, "Recipient Picker - Add Position - " + p.PositionId.ToString());
                    }
                    else
                    {
                        RemoveRecipient(new Recipient() { Id = (int)p.PositionId, Type = "Position" });
                        DataManager.RecordActivity((int)ActivityTypes.Section, "Recipient Picker - Remove Position - " + p.PositionId.ToString());
                    }

                    // refresh list
                    DrawList();
                }

                return;
            }

            if (e.Item is Site_View)
            {
                Site_View s = e.Item as Site_View;

                // SiteId is read through .Value when logging and cast to int when added or
                // removed, so a tapped site needs an id for this branch to complete.
                if (l_SelectedRecipients.Count(c => c.Type == "Site" && c.Id == s.SiteId) == 0)
                {
                    AddRecipient(new Recipient() { Id = (int)s.SiteId, Type = "Site", Description = "Site: " + s.SiteName });
                    DataManager.RecordActivity((int)ActivityTypes.Section, "Recipient Picker - Add Site - " + s.SiteId.Value.ToString());
                }
                else
                {
                    RemoveRecipient(new Recipient() { Id = (int)s.SiteId, Type = "Site" });
                    DataManager.RecordActivity((int)ActivityTypes.Section, "Recipient Picker - Remove Site - " + s.SiteId.Value.ToString());
                }

                // refresh list
                DrawList();
                return;
            }

            if (e.Item is Division)
            {
                Division d = e.Item as Division;

                if (l_SelectedRecipients.Count(c => c.Type == "Division" && c.Id == d.DivisionId) == 0)
                {
                    AddRecipient(new Recipient() { Id = (int)d.DivisionId, Type = "Division", Description = "Division: " + d.Description });
                    DataManager.RecordActivity((int)ActivityTypes.Section, "Recipient Picker - Add Division - " + d.DivisionId.ToString());
                }
                else
                {
                    RemoveRecipient(new Recipient() { Id = (int)d.DivisionId, Type = "Division" });
                    DataManager.RecordActivity((int)ActivityTypes.Section, "Recipient Picker - Remove Division - " + d.DivisionId.ToString());
                }

                // refresh list
                DrawList();
                return;
            }

            if (e.Item is Roles)
            {
                Roles r = e.Item as Roles;

                if (l_SelectedRecipients.Count(c => c.Type == "Role" && c.Id == r.RoleId) == 0)
                {
                    AddRecipient(new Recipient() { Id = r.RoleId, Type = "Role", Description = "Role: " + r.Description });
                    DataManager.RecordActivity((int)ActivityTypes.Section, "Recipient Picker - Add Role - " + r.RoleId.ToString());
                }
                else
                {
                    RemoveRecipient(new Recipient() { Id = r.RoleId, Type = "Role" });
                    DataManager.RecordActivity((int)ActivityTypes.Section, "Recipient Picker - Remove Role - " + r.RoleId.ToString());
                }

                // refresh list
                DrawList();
                return;
            }

            if (e.Item is ListViewItemMyStaff)
            {
                // My Staff is a single recipient with Id 0, so the toggle checks only for a
                // MyStaff entry with that id.
                if (l_SelectedRecipients.Count(c => c.Type == "MyStaff" && c.Id == 0) == 0)
                {
                    AddRecipient(new Recipient() { Id = 0, Type = "MyStaff", Description = DataManager.Options.RecipientMyStaffDescription });
                    DataManager.RecordActivity((int)ActivityTypes.Section, "Recipient Picker - Add All Staff");
                }
                else
                {
                    RemoveRecipient(new Recipient() { Id = 0, Type = "MyStaff" });
                    DataManager.RecordActivity((int)ActivityTypes.Section, "Recipient Picker - Remove All Staff");
                }

                DrawList();
            }

        }

        /// <summary>
        /// Rebuilds l_Users from l_AllUsers for the current search text, case-insensitively,
        /// matching first name, surname or the two joined by a space; blank or whitespace text
        /// restores the whole list. Example: smi keeps Ann Smith through the surname, and ann sm
        /// keeps her only through the joined form. The text is not trimmed here, unlike in
        /// DrawList.
        /// </summary>
        private void SearchUsers()
        {
            lv_List.ItemsSource = null;

            l_Users = !String.IsNullOrWhiteSpace(e_Search.Text) ? l_AllUsers.Where(t => t.Firstname.ToLower().Contains(e_Search.Text.ToLower()) || t.Surname.ToLower().Contains(e_Search.Text.ToLower()) || (t.Firstname.ToLower() + " " + t.Surname.ToLower()).Contains(e_Search.Text.ToLower())).ToList() : l_AllUsers;

            DrawList();
        }

        /// <summary>
        /// Turns usersViaPosition into rows sorted by surname then first name, keeping only users
        /// whose VirtualUser is null or 0, and posts the new source to the main thread. Rows built
        /// here carry no selection colour, unlike those from DrawList.
        /// </summary>
        private void UpdateUsersList()
        {
            positionUsers = new List<ListViewItemUser>();

            // sort by names
            foreach (var mus in usersViaPosition.OrderBy<MultiUserSummary, string>(delegate (MultiUserSummary o) { return o.Surname; }).ThenBy<MultiUserSummary, string>(delegate (MultiUserSummary t) { return t.Firstname; }))
            {
                if ((!mus.VirtualUser.HasValue) || (mus.VirtualUser.HasValue && mus.VirtualUser == 0))
                {
                    ListViewItemUser l = new ListViewItemUser()
                    {
                        MultiUserId = mus.MultiUserId,
                        MultiId = mus.MultiId,
                        Title = mus.Title,
                        Firstname = mus.Firstname,
                        Surname = mus.Surname,
                        TextColour = DataManager.Options.DarkText,
                        VirtualUser = mus.VirtualUser,
                        TitleTextFontFamily = DataManager.Options.TextFamily,
                        TitleTextFontSize = DataManager.Options.PrimaryTextSize
                    };
                    positionUsers.Add(l);
                }
            }
            Device.BeginInvokeOnMainThread(() => { lv_List.ItemsSource = positionUsers; });
        }

        /// <summary>
        /// Renders the active tab from lists already in memory. Each category branch lowercases and
        /// trims the search text, keeps rows whose name or description contains it, sorts them, and
        /// gives rows already in l_SelectedRecipients the Primary background instead of white. The
        /// no-data label and clear button appear for an empty source and again when the search
        /// filters every row out. The overlay is hidden after the switch, which is what removes the
        /// start-up overlay.
        /// </summary>
        private void DrawList()
        {
            switch (m_SelectedMode)
            {
                case Mode.Users:
                    // if no search has been performed
                    if (l_Users == null)
                    {
                        lbl_NoData.Text = HelperMethods.GetTranslationText("Use the search bar above to find users", DataManager);
                        lbl_NoData.IsVisible = true;
                        btn_ClearSearch.IsVisible = true;
                    }
                    // if search returned no results
                    else if (l_Users.Count == 0)
                    {
                        lbl_NoData.Text = HelperMethods.GetTranslationText("No results", DataManager);
                        btn_ClearSearch.IsVisible = true;
                        lbl_NoData.IsVisible = true;
                    }
                    else //populate list view 
                    {
                        lbl_NoData.IsVisible = false;
                        btn_ClearSearch.IsVisible = false;


                        List<ListViewItemUser> rowItems = new List<ListViewItemUser>();

                        // Example: a search of Ann with surrounding spaces becomes ann before it
                        // is compared below.
                        string s_SearchTerm = !String.IsNullOrWhiteSpace(e_Search.Text) ? e_Search.Text.ToLower().Trim() : "";

                        try
                        {
                            // Here the term is matched against first name and surname joined with
                            // a space, for example "ann smith", and the rows are sorted by surname
                            // then first name.
                            foreach (MultiUser mus in l_Users.Where(w => (w.Firstname.ToLower() + " " + w.Surname.ToLower()).Contains(s_SearchTerm)).OrderBy<MultiUser, string>(delegate (MultiUser o) { return o.Surname; }).ThenBy<MultiUser, string>(delegate (MultiUser t) { return t.Firstname; }))
                            {
                                Color clr = Color.White;
                                // A user row is highlighted when l_SelectedRecipients holds a User
                                // entry with the same MultiUserId; the list is scanned once per
                                // row.
                                if (l_SelectedRecipients.Count(c => c.Type == "User" && c.Id == mus.MultiUserId) > 0)
                                {
                                    clr = DataManager.Options.Primary;
                                }

                                ListViewItemUser l = new ListViewItemUser()
                                {
                                    MultiUserId = mus.MultiUserId,
                                    MultiId = mus.MultiId,
                                    Title = mus.Title,
                                    Firstname = mus.Firstname,
                                    Surname = mus.Surname,
                                    TextColour = DataManager.Options.DarkText,
                                    BackgroundColour = clr,
                                    dm = DataManager,
                                    TitleTextFontFamily = DataManager.Options.TextFamily,
                                    TitleTextFontSize = DataManager.Options.PrimaryTextSize
                                };

                                rowItems.Add(l);
                            }

                            // Rows whose Firstname is exactly empty are left out. Where is lazy,
                            // so the list view evaluates it when it reads the source.
                            lv_List.ItemsSource = rowItems.Where(w => w.Firstname != "");
                        }
                        catch (Exception ex)
                        {
                            ex.ToString();
                        }

                    }

                    break;
                // A missing positions list and an empty one are treated alike: No results, an
                // empty list and the clear button.
                case Mode.Positions:

                    // if search returned no results
                    if (l_Positions == null || l_Positions.Count == 0)
                    {
                        lbl_NoData.Text = HelperMethods.GetTranslationText("No results", DataManager);
                        lv_List.ItemsSource = null;
                        lbl_NoData.IsVisible = true;
                        btn_ClearSearch.IsVisible = true;
                    }
                    else //populate list view 
                    {
                        lbl_NoData.IsVisible = false;
                        btn_ClearSearch.IsVisible = false;

                        List<ListViewItemPosition> rowItems = new List<ListViewItemPosition>();

                        string s_SearchTerm = !String.IsNullOrWhiteSpace(e_Search.Text) ? e_Search.Text.ToLower().Trim() : "";

                        // Positions are matched on Description only and listed in Description
                        // order.
                        foreach (Position p in l_Positions.Where(w => w.Description.ToLower().Contains(s_SearchTerm)).OrderBy<Position, string>(o=> o.Description))
                        {
                            Color clr = Color.White;

                            if (l_SelectedRecipients.Count(c => c.Type == "Position" && c.Id == p.PositionId) > 0)
                            {
                                clr = DataManager.Options.Primary;
                            }

                            ListViewItemPosition l = new ListViewItemPosition()
                            {
                                PositionId = p.PositionId,
                                Description = p.Description,
                                TextColour = DataManager.Options.DarkText,
                                BackgroundColour = clr,
                                TitleTextFontFamily = DataManager.Options.TextFamily,
                                TitleTextFontSize = DataManager.Options.PrimaryTextSize
                            };

                            rowItems.Add(l);
                        }

                        // The emptiness check after filtering tells a search that removed every
                        // position apart from having no positions at all.
                        lv_List.ItemsSource = rowItems;

                        // if search returned no results
                        if (rowItems.Count == 0)
                        {
                            lbl_NoData.Text = HelperMethods.GetTranslationText("No results", DataManager);
                            btn_ClearSearch.IsVisible = true;
                            lbl_NoData.IsVisible = true;
                        }
                        else
                        {
                            lbl_NoData.IsVisible = false;
                            btn_ClearSearch.IsVisible = false;
                        }
                    }

                    break;

                case Mode.Sites:

                    // if search returned no results
                    if (DataManager.l_Sites.Count == 0)
                    {
                        lbl_NoData.Text = HelperMethods.GetTranslationText("No results", DataManager);
                        lv_List.ItemsSource = null;
                        lbl_NoData.IsVisible = true;
                        btn_ClearSearch.IsVisible = true;
                    }
                    else //populate list view 
                    {
                        lbl_NoData.IsVisible = false;
                        btn_ClearSearch.IsVisible = false;

                        List<ListViewItemSite> rowItems = new List<ListViewItemSite>();

                        string s_SearchTerm = !String.IsNullOrWhiteSpace(e_Search.Text) ? e_Search.Text.ToLower().Trim() : "";

                        // Sites match on SiteName, are listed in SiteName order, and carry their
                        // identity, division and region fields into the row.
                        foreach (Site_View s in DataManager.l_Sites.Where(w => w.SiteName.ToLower().Contains(s_SearchTerm)).OrderBy<Site_View, string>(o => o.SiteName))
                        {
                            Color clr = Color.White;

                            if (l_SelectedRecipients.Count(c => c.Type == "Site" && c.Id == s.SiteId) > 0)
                            {
                                clr = DataManager.Options.Primary;
                            }

                            ListViewItemSite l = new ListViewItemSite()
                            {
                                MultiId = s.MultiId,
                                SiteId = s.SiteId,
                                SiteName = s.SiteName,
                                SiteMultiUserId = s.SiteMultiUserId,
                                ExternalReference = s.ExternalReference,
                                DivisionId = s.DivisionId,
                                Division = s.Division,
                                Region = s.Region,
                                TextColour = DataManager.Options.DarkText,
                                BackgroundColour = clr,
                                TitleTextFontFamily = DataManager.Options.TextFamily,
                                TitleTextFontSize = DataManager.Options.PrimaryTextSize
                            };

                            rowItems.Add(l);
                        }

                        lv_List.ItemsSource = rowItems;

                        // if search returned no results
                        if (rowItems.Count == 0)
                        {
                            lbl_NoData.Text = HelperMethods.GetTranslationText("No results", DataManager);
                            btn_ClearSearch.IsVisible = true;
                            lbl_NoData.IsVisible = true;
                        }
                        else
                        {
                            lbl_NoData.IsVisible = false;
                            btn_ClearSearch.IsVisible = false;
                        }
                    }

                    break;

                case Mode.Divisions:

                    // if search returned no results
                    if (l_Divisions.Count == 0)
                    {
                        lbl_NoData.Text = HelperMethods.GetTranslationText("No results", DataManager);
                        lv_List.ItemsSource = null;
                        lbl_NoData.IsVisible = true;
                        btn_ClearSearch.IsVisible = true;
                    }
                    else //populate list view 
                    {
                        lbl_NoData.IsVisible = false;
                        btn_ClearSearch.IsVisible = false;

                        List<ListViewItemDivision> rowItems = new List<ListViewItemDivision>();

                        string s_SearchTerm = !String.IsNullOrWhiteSpace(e_Search.Text) ? e_Search.Text.ToLower().Trim() : "";

                        // Divisions match on Description and are listed in Description order, the
                        // same as positions.
                        foreach (Division d in l_Divisions.Where(w=>w.Description.ToLower().Contains(s_SearchTerm)).OrderBy<Division, string>(delegate (Division o) { return o.Description; }))
                        {
                            Color clr = Color.White;

                            if (l_SelectedRecipients.Count(c => c.Type == "Division" && c.Id == d.DivisionId) > 0)
                            {
                                clr = DataManager.Options.Primary;
                            }

                            ListViewItemDivision l = new ListViewItemDivision()
                            {
                                DivisionId = d.DivisionId,
                                MultiId = d.MultiId,
                                Description = d.Description,
                                TextColour = DataManager.Options.DarkText,
                                BackgroundColour = clr,
                                TitleTextFontFamily = DataManager.Options.TextFamily,
                                TitleTextFontSize = DataManager.Options.PrimaryTextSize
                            };

                            rowItems.Add(l);
                        }

                        lv_List.ItemsSource = rowItems;

                        // if search returned no results
                        if (rowItems.Count == 0)
                        {
                            lbl_NoData.Text = HelperMethods.GetTranslationText("No results", DataManager);
                            btn_ClearSearch.IsVisible = true;
                            lbl_NoData.IsVisible = true;
                        }
                        else
                        {
                            lbl_NoData.IsVisible = false;
                            btn_ClearSearch.IsVisible = false;
                        }
                    }

                    break;

                case Mode.Roles:

                    // if search returned no results
                    if (l_Roles.Count == 0)
                    {
                        lbl_NoData.Text = HelperMethods.GetTranslationText("No results", DataManager);
                        lv_List.ItemsSource = null;
                        lbl_NoData.IsVisible = true;
                        btn_ClearSearch.IsVisible = true;
                    }
                    else //populate list view 
                    {
                        lbl_NoData.IsVisible = false;
                        btn_ClearSearch.IsVisible = false;

                        List<ListViewItemRole> rowItems = new List<ListViewItemRole>();

                        string s_SearchTerm = !String.IsNullOrWhiteSpace(e_Search.Text) ? e_Search.Text.ToLower().Trim() : "";

                        foreach (Roles r in l_Roles.Where(w => w.Description.ToLower().Contains(s_SearchTerm)).OrderBy<Roles, string>(delegate (Roles o) { return o.Description; }))
                        {
                            Color clr = Color.White;

                            if (l_SelectedRecipients.Count(c => c.Type == "Role" && c.Id == r.RoleId) > 0)
                            {
                                clr = DataManager.Options.Primary;
                            }

                            // Role rows also carry the role's own Colour alongside the selection
                            // background.
                            ListViewItemRole l = new ListViewItemRole()
                            {
                                RoleId = r.RoleId,
                                Description = r.Description,
                                MultiId = r.MultiId,
                                Colour = r.Colour,
                                TextColour = DataManager.Options.DarkText,
                                BackgroundColour = clr,
                                TitleTextFontFamily = DataManager.Options.TextFamily,
                                TitleTextFontSize = DataManager.Options.PrimaryTextSize
                            };

                            rowItems.Add(l);
                        }

                        lv_List.ItemsSource = rowItems;

                        // if search returned no results
                        if (rowItems.Count == 0)
                        {
                            lbl_NoData.Text = HelperMethods.GetTranslationText("No results", DataManager);
                            btn_ClearSearch.IsVisible = true;
                            lbl_NoData.IsVisible = true;
                        }
                        else
                        {
                            lbl_NoData.IsVisible = false;
                            btn_ClearSearch.IsVisible = false;
                        }
                    }

                    break;

                // My Staff always shows exactly one row whatever the search text, highlighted when
                // the MyStaff entry with Id 0 is selected; its title is the translated label in
                // lower case.
                case Mode.MyStaff:
                    lbl_NoData.IsVisible = false;
                    btn_ClearSearch.IsVisible = false;

                    List<ListViewItemMyStaff> rowItemsMyStaff = new List<ListViewItemMyStaff>();

                    // if my staff selected
                    Color clrStaff = Color.White;

                    if (l_SelectedRecipients.Count(c => c.Type == "MyStaff" && c.Id == 0) > 0)
                    {
                        clrStaff = DataManager.Options.Primary;
                    }

                    ListViewItemMyStaff rowItemMyStaff = new ListViewItemMyStaff()
                    {
                        TextColour = DataManager.Options.DarkText,
                        BackgroundColour = clrStaff,
                        TitleMyStaff = HelperMethods.GetTranslationText(DataManager.Options.RecipientMyStaffLabel, DataManager).ToLower(),
                        TitleTextFontFamily = DataManager.Options.TextFamily,
                        TitleTextFontSize = DataManager.Options.PrimaryTextSize

                    };

                    rowItemsMyStaff.Add(rowItemMyStaff);

                    lv_List.ItemsSource = rowItemsMyStaff;

                    break;
                default:
                    break;
            }
            // Runs for every mode and every redraw, including those caused by typing and by taps.
            OverlayController.HideOverlay();
        }

        /// <summary>
        /// Appends the recipient and adds its chip without checking for duplicates; the tap
        /// handlers test l_SelectedRecipients first. The chip is a two-column grid, the description
        /// in an auto-width column and a 25-unit column holding an X, both on white. A transparent
        /// BoxView laid over the X is the tap target and carries the same Type-Id ClassId as the
        /// chip.
        /// </summary>
        private void AddRecipient(Recipient RecipientInfo)
        {
            l_SelectedRecipients.Add(RecipientInfo);

            Grid g_AddRecip = new Grid
            {
                Padding = new Thickness(0),
                ColumnSpacing = 0,
                ClassId = RecipientInfo.Type + "-" + RecipientInfo.Id.ToString()
            };

            g_AddRecip.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });
            g_AddRecip.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(25, GridUnitType.Absolute) });
            g_AddRecip.Children.Add(new BoxView { BackgroundColor = Color.White });
            g_AddRecip.Children.Add(new BoxView { BackgroundColor = Color.White }, 1, 0);
            // The recipient description, in small Secondary text, sits in column 0 and sets that
            // column's width.
            g_AddRecip.Children.Add(new Frame { Content = new Label { Text = RecipientInfo.Description, FontSize = 12, TextColor = DataManager.Options.Secondary, VerticalOptions = LayoutOptions.Center }, Padding = new Thickness(3, 0), BackgroundColor = DataManager.Options.Transparent, HasShadow = false });

            g_AddRecip.Children.Add(new Label
            {
                Text = "X",
                FontAttributes = FontAttributes.Bold,
                FontSize = 12,
                TextColor = DataManager.Options.Primary,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            }, 1, 0);

            BoxView bv_RemoveBtnHit = new BoxView { ClassId = RecipientInfo.Type + "-" + RecipientInfo.Id.ToString(), BackgroundColor = DataManager.Options.Transparent };
            g_AddRecip.Children.Add(bv_RemoveBtnHit, 1, 0);
            bv_RemoveBtnHit.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command((sender) =>
                {
                    // Recovers Type and Id from the ClassId: the type is everything before the
                    // first hyphen and the id is parsed from the rest. Example: Position-15 gives
                    // Position and 15, and Site--3 gives Site and -3. A Type containing a hyphen
                    // would split at the wrong place, so recipient types must not contain one.
                    string s = bv_RemoveBtnHit.ClassId;
                    string type = s.Substring(0, s.IndexOf("-", StringComparison.Ordinal));
                    int id = int.Parse(s.Substring(type.Length + 1));

                    RemoveRecipient(new Recipient() { Id = id, Type = type });

                    // Redraws so the matching row loses its highlight in the active tab.
                    DrawList();
                })
            });


            sl_SelectedRecipients.Children.Add(g_AddRecip);
            sv_SelectedRecipientsScroller.IsVisible = true;
        }

        /// <summary>
        /// Removes the first entry with the same Type and Id, then the first chip whose ClassId is
        /// Type-Id; neither lookup uses Description, so callers pass only Type and Id. If the same
        /// pair was added twice, one call removes one entry and one chip. Cast&lt;Grid&gt; expects
        /// every child of the strip to be a Grid, which holds because AddRecipient is the only code
        /// that adds to it.
        /// </summary>
        private void RemoveRecipient(Recipient RecipientInfo)
        {
            Recipient _rec = l_SelectedRecipients.FirstOrDefault(f => f.Id == RecipientInfo.Id && f.Type == RecipientInfo.Type);

            if (_rec != null)
            {
                l_SelectedRecipients.Remove(_rec);
            }

            Grid grd = sl_SelectedRecipients.Children.Cast<Grid>().FirstOrDefault(f => f.ClassId == RecipientInfo.Type + "-" + RecipientInfo.Id.ToString());

            // remove from hbox
            if (grd != null)
            {
                sl_SelectedRecipients.Children.Remove(grd);
            }

            // if there are no more recipients then hide the row
            if (sl_SelectedRecipients.Children.Count == 0)
            {
                sv_SelectedRecipientsScroller.IsVisible = false;
            }

        }

        /// <summary>
        /// Acts only when the parent is MessagesCompose; for any other parent the tap does nothing.
        /// The parent's recipients are cleared and refilled before the emptiness check, so
        /// confirming an empty selection also empties the parent's list and then shows the No
        /// Recipients Picked alert instead of closing.
        /// </summary>
        private void Btn_Confirm_Clicked(object sender, EventArgs e)
        {
            // clear the parent page's recipients list
            if (p_ParentPage is MessagesCompose)
            {
                ((MessagesCompose)p_ParentPage).ClearRecipients();

                // add selected recipients to the parent page's list
                foreach (Recipient r in l_SelectedRecipients)
                {
                    ((MessagesCompose)p_ParentPage).AddRecipient(r);
                }

                // check if we have picked anybody in the recipients box... if not show a warning
                if (l_SelectedRecipients != null && l_SelectedRecipients.Any())
                {
                    Navigation.PopAsync();
                }
                else
                {
                    DisplayAlert(HelperMethods.GetTranslationText("Notice", DataManager), HelperMethods.GetTranslationText("No Recipients Picked", DataManager), "OK");
                }
            }

        }
        /// <summary>
        /// Narrows l_AllUsers and shows it unfiltered in the Users tab. Sites, divisions and roles
        /// then load in that order, each revealing its tab only when non-empty. A sites failure
        /// skips divisions and roles, and a divisions failure skips roles. The final redraw happens
        /// after roles have loaded, or when the sites or roles result is unsuccessful.
        /// </summary>
        private void FilterUsersAndGetSite()
        {
            // Filter out the current user
            l_AllUsers = l_AllUsers.Where(w => w.MultiUserId != DataManager.MultiUser.MultiUserId && w.Active == 1).ToList();

            // Together with the line above, this leaves only users other than the signed-in one
            // whose Active equals 1 and whose PositionId is not 346.
            l_AllUsers = l_AllUsers.Where(t => t.PositionId != 346).ToList();

            // Filter out duplicates

            l_AllUsers = l_AllUsers
                .GroupBy(w => w.MultiUserId)
                .Select(x => x.First())
                .ToList();

            // After the grouping above, the first row per MultiUserId survives, so a user returned
            // by both the main and the descendants request appears once. l_Users then refers to
            // the same list as l_AllUsers, so the Users tab shows everyone until a search narrows
            // it.
            l_Users = l_AllUsers;

            // Load sites
            try
            {
                // The three loads are nested and each waits on Task.Run(...).Result, so this
                // method holds its thread until sites, divisions and roles have all replied.
                var res = System.Threading.Tasks.Task.Run(async () => { return await DataManager.api.CallApiAsync<List<Site_View>>("/v1/misc/Sites", RequestMethod.GET); }).Result;
                if (res.Item1)
                {
                    // Stored on DataManager, which is also where the Sites tab looks, so that tab
                    // usually draws without sending its own request.
                    DataManager.l_Sites = res.Item2;

                    if (DataManager.l_Sites.Count > 0)
                    {
                        g_SitesBtn.IsVisible = true;
                    }

                    try
                    {
                        // Divisions are requested only after sites succeed. An unsuccessful
                        // divisions result leaves l_Divisions as it was but still goes on to
                        // roles.
                        var divisionsRes = System.Threading.Tasks.Task.Run(async () => { return await DataManager.api.CallApiAsync<List<Division>>("/v1/misc/Divisions?DescendantsBased=true", RequestMethod.GET); }).Result;
                        if (divisionsRes.Item1)
                        {
                            l_Divisions = divisionsRes.Item2;

                            if (l_Divisions.Count > 0)
                            {
                                g_DivisionsBtn.IsVisible = true;
                            }
                        }

                        try
                        {
                            var rolesRes = System.Threading.Tasks.Task.Run(async () => { return await DataManager.api.CallApiAsync<List<Roles>>("/v1/misc/Roles", RequestMethod.GET); }).Result;
                            if (rolesRes.Item1)
                            {
                                l_Roles = rolesRes.Item2;

                                // Tab visibility, the spinner and the first redraw are posted to
                                // the main thread together, so the Roles tab appears in the same
                                // pass as the list.
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    if (l_Roles.Count > 0)
                                    {
                                        g_RolesBtn.IsVisible = true;
                                    }

                                    ai_Loading.IsRunning = false;
                                    ai_Loading.IsVisible = false;

                                    DrawList();
                                });
                            }
                            else
                            {
                                // DrawList still runs here, which draws the Users tab and hides
                                // the start-up overlay.
                                Device.BeginInvokeOnMainThread(DrawList);
                            }

                        }
                        catch
                        {
                            // A failure at any of the three levels hides the overlay and reports
                            // that endpoint through APIFaultMessage, and no redraw follows.
                            OverlayController.HideOverlay();
                            DataManager.APIFaultMessage("Misc/Roles");
                        }
                    }
                    catch
                    {
                        OverlayController.HideOverlay();
                        DataManager.APIFaultMessage("Misc/Divisions");
                    }

                }
                else
                {
                    Device.BeginInvokeOnMainThread(DrawList);
                }

            }
            catch
            {
                OverlayController.HideOverlay();
                DataManager.APIFaultMessage("Misc/Sites");
            }

        }
    }
}
