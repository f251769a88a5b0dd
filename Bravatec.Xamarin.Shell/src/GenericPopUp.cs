/*
 * Builds a page that either shows a block of HTML text or, when an event is given, lets the user
 * choose an approver or a staff member and submit a booking against that event. The constructor
 * picks the layout from the pending type: 0 offers a picker of site or head-office managers, 1
 * shows the user's own details plus a manager search and the booking details, and 2 searches the
 * user's staff. Background loaders pre-fill the approver, department, location and saved notes,
 * and a polling timer waits for typing to settle before it filters locally or calls the search
 * API. Submit either posts a pending request and messages the approver, or approves, inserts a
 * booking and notifies the staff member. Both success paths drop the event pages from the
 * navigation stack and push a fresh events list.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bravatec.Xamarin.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;

#endregion

namespace Bravatec.Xamarin.Shell;

/// <summary>
/// A pushed page built on the menu container base. All of its state lives in the fields below,
/// which the constructor, the background loaders, the search timer and the button handlers share.
/// </summary>
public class GenericPopUp : Bravatec.Xamarin.Forms.Menu.MenuContainerPage
{
    #region Fields

    /// <summary>
    /// Supplies the theme options, the API client and the signed-in user. Every layout, request and
    /// message in this page reads from it.
    /// </summary>
    private DataManager                                                          DataManager;
    /// <summary>
    /// The event page that opened this pop-up. Null selects the HTML-only layout. Otherwise its
    /// event, site managers, head-office managers and parent page feed the requests and messages.
    /// </summary>
    private EventDetails                                                         ed_Parent;
    /// <summary>
    /// Id and display-name pairs for the picker. They are in the same order as the picker items
    /// after the leading "-- Please Select --" entry, but the selection handler matches them by
    /// name rather than by index.
    /// </summary>
    private List<KeyValuePair<int, string>>                                      l_ManagerIds             = [];
    private Picker                                                               p_LineManager;
    /// <summary>
    /// The manager chosen in the picker or tapped in the list. While nothing is chosen it holds the
    /// default pair, with key 0 and a null name, and the request path only falls back to it when no
    /// person object is set.
    /// </summary>
    private KeyValuePair<int, string>                                            kvp_Manager;
    private BackgroundButton                                                     btn_Submit;
    private BackgroundButton                                                     btn_Cancel;
    /// <summary>
    /// Debounce state for the search box. It holds the last text the timer saw and when that text
    /// last changed, and SearchTimer compares both against the live entry on each tick.
    /// </summary>
    private string                                                               s_SearchTerm             = "";
    private DateTime                                                             dt_SearchTime            = DateTime.Now;
    private ActivityIndicator                                                    ai_Loading;
    private Entry                                                                e_Search;
    private Editor                                                               e_AdditionalNeeds;
    /// <summary>
    /// True while a search-polling timer is ticking, so that further key presses do not start a
    /// second timer.
    /// </summary>
    private bool                                                                 b_SearchTimerRunning;
    /// <summary>
    /// True while a search or the pre-population load is in progress. SearchTimer skips a new query
    /// while this is set.
    /// </summary>
    private bool                                                                 b_SearchQueryRunning;
    private Label                                                                lbl_LineManagerName;
    private Label                                                                lbl_LineManagerRole;
    private ListView                                                             lv_List;
    /// <summary>
    /// For the staff mode this starts as the full descendant list that local searches filter.
    /// DrawListViewUsers later clears it and refills it with the display rows it builds.
    /// </summary>
    private List<MultiUserSummary>                                               l_Users                  = [];
    /// <summary>
    /// Rows built by the local name filter in SearchTimer. They are rebuilt from scratch on each
    /// search that reaches that branch.
    /// </summary>
    private List<MultiUserSummary>                                               l_DrawUsers              = [];
    private int                                                                  i_PendingType;
    private int                                                                  i_LineManagerHierarchyLevels = 3;
    /// <summary>
    /// The person chosen as approver or as the staff member to book, set by pre-population or by a
    /// list tap. When set, it takes precedence over kvp_Manager for both the request id and the
    /// message recipient.
    /// </summary>
    private MultiUserSummary                                                     mus_StaffDescendant;
    private bool                                                                 b_PendingMulti;
    /// <summary>
    /// Bookings that already exist for this event, loaded for the staff mode. A staff member with
    /// any matching row is refused as double booked.
    /// </summary>
    private List<EventBooking>                                                   l_ExistingBookings       = [];
    private Grid                                                                 g_Select;
    private StackLayout                                                          sl_Select;
    /// <summary>
    /// The person whose additional-needs note is saved after a booking is created. It is set just
    /// before the approval call for the chosen staff member.
    /// </summary>
    private MultiUserSummary                                                     currentNoteFor;
    /// <summary>
    /// Stock prompt text shown in the needs editor. Any request builder treats text equal to this
    /// as "no notes".
    /// </summary>
    private const  string                                                        ADDITIONAL_NOTES_GENERIC_TEXT = "Add any additional needs here";
    /// <summary>
    /// Stays true until the needs editor is first focused. After that the focus handler no longer
    /// clears or recolours the text.
    /// </summary>
    private        bool                                                          additionalNeedsEditorContainsStockText = true;
    private        FontLabel                                                     lbl_Location, lbl_Department;
    /// <summary>
    /// Set when the submit path books a staff member directly. SubmitEventCompleted then sends the
    /// notice to that staff member rather than to the picked manager.
    /// </summary>
    private        bool                                                          bookingStaff;
    /// <summary>
    /// Pre-approval position links that apply to this user, narrowed by GetPositionLinks. Their
    /// link ids give the level order used to choose the default approver.
    /// </summary>
    private        List<GenericLink>                                             l_PreApprovalPositions                 = [];
    /// <summary>
    /// Kept as fields so the summary loader can append the division and site spans after the labels
    /// are already on screen.
    /// </summary>
    private        FormattedString                                               fs_Department                          = new();
    private        FormattedString                                               fs_Location                            = new();
    /// <summary>
    /// Candidate approvers whose position matches a pre-approval link. When this list is non-empty,
    /// manager searches in mode 1 filter it instead of calling the search API.
    /// </summary>
    private        List<MultiUserSummary>                                        l_SearchUsersPrePopulate               = [];

    #endregion

    #region Constructor

    /// <summary>
    /// ed_P null gives the HTML-only page and s_Text is only used in that case. Otherwise i_PType
    /// picks the form: 0 is the manager picker, 1 is the request form and 2 is the staff booking
    /// form. Any other value gets only the Submit and Cancel buttons.
    /// </summary>
    public GenericPopUp(DataManager  dataManager, EventDetails ed_P, string s_Title, string s_Text, int i_PType = 0,
                        bool         PendingMulti = false) : base(false)
    {
        DataManager        = dataManager;
        ed_Parent          = ed_P;
        b_PendingMulti     = PendingMulti;
        i_PendingType      = i_PType;
        Title              = s_Title;
        // The page colour, background image and navigation-bar visibility all come from the theme
        // options, so every variant of this page matches the rest of the app.
        BackgroundColor    = DataManager.Options.PageBackground;
        if (DataManager.Options.BackgroundImage != null)
        {
            BackgroundImageSource = DataManager.Options.BackgroundImage;
        }
        NavigationPage.SetHasNavigationBar(this, DataManager.Options.ShowNavBarMenu);
        NavigationPage.SetHasBackButton(this, DataManager.Options.ShowNavbarButtons);
        var sv_Main = new ScrollView
        {
            BackgroundColor = DataManager.Options.PageBackground
        };
        var g_Main = new Grid
        {
            Padding = new Thickness(5, 10)
        };
        // With no event there is nothing to book, so the page only renders s_Text as HTML inside a
        // single auto-height row, and no buttons or handlers are created.
        if (ed_P == null)
        {
            //No parent event - show text only
            g_Main.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(1, GridUnitType.Auto)
            });
            // Android uses the custom web view with a fixed height of 500 and strips
            // target="_blank" from the text. Other platforms use the WK web view and leave the
            // text unchanged.
            if (Device.RuntimePlatform == "Android")
            {
                // One specific branding name also gets a white grid behind the web view. Every
                // other branding keeps the page background.
                if (DataManager.Options.BrandingName == "Loungers")
                {
                    g_Main.BackgroundColor = Color.White;
                }
                var wv = new MyWebView
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions   = LayoutOptions.CenterAndExpand,
                    Source = new HtmlWebViewSource
                    {
                        Html = ("<html><head>"                           +
                                "<style type=\"text/css\">"              +
                                "html, body { background:"               +
                                Color.White.ToString()                   +
                                "; }"                                    +
                                "</style></head>"                        +
                                "<body>" + s_Text.Replace("target=\"_blank\"", "") + "</body></html>")
                    },
                    HeightRequest = 500
                };
                g_Main.Children.Add(wv);
            }
            else
            {
                var wkwv = new CustomWKWebView
                {
                    Source = new HtmlWebViewSource
                    {
                        Html = ("<html><head>"         +
                                "<style type=\"text/css\">" +
                                "html, body { background:" +
                                Color.White.ToString()     +
                                "; }"                      +
                                "</style></head>"          +
                                "<body>" + s_Text          +
                                "</body></html>")
                    }
                };
                g_Main.Children.Add(wkwv);
            }
        }
        else
        {
            // One star row, so that the selection grid with its scroller and its fixed button row
            // fills the page height.
            g_Main.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(1, GridUnitType.Star)
            });
            sl_Select = new StackLayout
            {
                Spacing             = 10,
                VerticalOptions     = LayoutOptions.FillAndExpand
            };
            // Submit starts disabled. Only a valid picker choice, a list tap or a successful
            // pre-population turns it on.
            btn_Submit = new BackgroundButton
            {
                IsEnabled       = false,
                FontFamily      = DataManager.Options.TextFamily,
                FontSize        = DataManager.Options.LargeTextSize,
                FontAttributes  =  FontAttributes.Bold,
                Text            =  "Submit",
                BackgroundColor =  DataManager.Options.MainButtonBackground,
                TextColor       =  DataManager.Options.MainButtonText,
                CornerRadius    =  DataManager.Options.MainButtonBorders,
                AutomationId    = "genPopUp_SubmitBtn"
            };
            btn_Cancel = new BackgroundButton
            {
                FontFamily      = DataManager.Options.TextFamily,
                FontSize        = DataManager.Options.LargeTextSize,
                FontAttributes  = FontAttributes.Bold,
                Text            = "Cancel",
                BackgroundColor = DataManager.Options.MainButtonBackground,
                TextColor       = DataManager.Options.MainButtonText,
                CornerRadius    = DataManager.Options.MainButtonBorders,
                AutomationId    = "genPopUp_CancelBtn"
            };
            // The prompt and label wording depend on the mode. For example, mode 1 gives "Please
            // select your line manager:" with "* Line Manager: ". Modes 1 and 2 end the label with
            // ": ", which the name-filling code relies on when it cuts the text back to the colon
            // plus one character before appending a name.
            var s_Prompt = "Please select your line manager:";
            if (i_PendingType == 2) { s_Prompt = "Please select a member of staff:"; }

            var s_LineManager = "* Line Manager Name:";
            if (i_PendingType == 1) { s_LineManager = "* Line Manager: "; }

            if (i_PendingType == 2) { s_LineManager = "* Staff Member: "; }

            lbl_LineManagerName = new Label
            {
                Text            = s_LineManager,
                TextColor       = dataManager.Options.AlternativeColorTextDarkBG,
                FontFamily      = DataManager.Options.TextFamilyBold,
                FontSize        = DataManager.Options.SecondaryTextSize,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.End
            };
            // Read once at construction. On iOS the picker colour follows the current light or
            // dark theme, and other platforms always use white.
            AppTheme theme = AppInfo.RequestedTheme;
            p_LineManager = new PickerExtended
            {
                BackgroundColor      = (Device.RuntimePlatform == "iOS" ? (theme == AppTheme.Dark ? Color.FromHex("797979") : Color.FromHex("F2F2F3")) : Color.White),
                HeightRequest        = 50,
                FontSize             = 14,
                VerticalOptions      = LayoutOptions.Start,
                TextColor            = DataManager.Options.DarkText,
                AutomationId         = "GenPopUp_LineManagerPicker"
            };
            // Item 0 is the "-- Please Select --" entry. It has no partner in l_ManagerIds, so
            // choosing it leaves kvp_Manager at its default value.
            p_LineManager.Items.Add("-- Please Select --");
            // The handler is attached before any index is set, so the SelectedIndex = 0 assignment
            // below triggers it. That first call matches the "-- Please Select --" entry, which
            // finds no manager, so submit stays disabled.
            p_LineManager.SelectedIndexChanged += P_LineManager_SelectedIndexChanged;
            // Manager-picker mode. Site managers are offered first, and head-office managers only
            // when no site manager other than the current user exists. The user is excluded from
            // both lists.
            if (i_PendingType == 0)
            {
                //dropdown with managers
                sl_Select.Children.Add(new Label
                {
                    Text            = s_Prompt,
                    TextColor       = dataManager.Options.AlternativeColorTextDarkBG,
                    FontSize        = DataManager.Options.SecondaryTextSize,
                    FontFamily      = DataManager.Options.TextFamilyBold,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions   = LayoutOptions.Center
                });
                sl_Select.Children.Add(lbl_LineManagerName);
                // The Count is over managers other than the signed-in user. A list that contains
                // only the user falls through to the head-office list.
                if (ed_P.l_SiteManagers.Count(c => c.MultiUserId != dataManager.MultiUser.MultiUserId) > 0)
                {
                    foreach (var s in ed_P.l_SiteManagers.Where(w => w.MultiUserId != dataManager.MultiUser.MultiUserId))
                    {
                        l_ManagerIds.Add(new KeyValuePair<int, string>(s.MultiUserId, s.Firstname + " " + s.Surname));
                        p_LineManager.Items.Add(s.Firstname + " " + s.Surname);
                    }

                    p_LineManager.SelectedIndex = 0; //Allows me to fire the selected index below
                    sl_Select.Children.Add(p_LineManager);
                }
                else if (ed_P.l_HOManagers.Count(c => c.MultiUserId != dataManager.MultiUser.MultiUserId) > 0)
                {
                    foreach (var t in ed_P.l_HOManagers.Where(w => w.MultiUserId != dataManager.MultiUser.MultiUserId))
                    {
                        l_ManagerIds.Add(new KeyValuePair<int, string>(t.MultiUserId, t.Firstname + " " + t.Surname));
                        p_LineManager.Items.Add(t.Firstname + " " + t.Surname);
                    }

                    p_LineManager.SelectedIndex = 0; //Allows me to fire the selected index below
                    sl_Select.Children.Add(p_LineManager);
                }
                else
                {
                    // Neither list has anyone but the user, so the picker is never added and
                    // submit remains off.
                    btn_Submit.IsEnabled = false;
                    sl_Select.Children.Add(new Label
                    {
                        Text            = "No Manager is available",
                        TextColor       = dataManager.Options.AlternativeColorTextDarkBG,
                        FontSize        = DataManager.Options.SecondaryTextSize,
                        FontFamily      = DataManager.Options.TextFamilyBold,
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center
                    });
                }
            }
            else if (i_PendingType == 1 || i_PendingType == 2)
            {
                if (i_PendingType == 1)
                {
                    // Delegate block. It shows the signed-in user's name, job title, department,
                    // location, email and phone, each as a bold caption span followed by a plain
                    // value span.
                    sl_Select.Children.Add(new FontLabel
                    {
                        Text              = "Delegate Details:",
                        TextColor         = dataManager.Options.AlternativeColorTextDarkBG,
                        FontSize          = DataManager.Options.SecondaryTextSize,
                        FontFamily        = DataManager.Options.TextFamilyBold,
                        HorizontalOptions = LayoutOptions.Start
                    });
                    var fs_Booker = new FormattedString();
                    fs_Booker.Spans.Add(new Span
                    {
                        Text            = "Full Name: ",
                        ForegroundColor = DataManager.Options.AlternativeColorTextDarkBG,
                        FontFamily      = dataManager.Options.TextFamilyBold
                    });
                    fs_Booker.Spans.Add(new Span
                    {
                        Text            = dataManager.MultiUser.Firstname + " " + dataManager.MultiUser.Surname,
                        ForegroundColor = DataManager.Options.AlternativeColorTextDarkBG,
                        FontFamily      = dataManager.Options.TextFamily
                    });
                    sl_Select.Children.Add(new FontLabel
                    {
                        Margin                  = new Thickness(5),
                        FormattedText           = fs_Booker,
                        TextColor               = dataManager.Options.AlternativeColorTextDarkBG,
                        FontFamily              = dataManager.Options.TextFamilyBold,
                        FontSize                = DataManager.Options.PrimaryTextSize,
                        HorizontalTextAlignment = TextAlignment.Start,
                        HorizontalOptions       = LayoutOptions.FillAndExpand
                    });
                    var fs_Position = new FormattedString();
                    fs_Position.Spans.Add(new Span
                    {
                        Text            = "Job Title: ",
                        ForegroundColor = DataManager.Options.AlternativeColorTextDarkBG,
                        FontFamily      = dataManager.Options.TextFamilyBold
                    });
                    fs_Position.Spans.Add(new Span
                    {
                        Text            = dataManager.MultiUser.Position,
                        ForegroundColor = DataManager.Options.AlternativeColorTextDarkBG,
                        FontFamily      = dataManager.Options.TextFamily
                    });
                    sl_Select.Children.Add(new FontLabel
                    {
                        Margin = new Thickness(5),
                        FormattedText  = fs_Position,
                        TextColor = dataManager.Options.AlternativeColorTextDarkBG,
                        FontFamily = dataManager.Options.TextFamilyBold,
                        FontSize = DataManager.Options.PrimaryTextSize,
                        HorizontalTextAlignment = TextAlignment.Start,
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    });
                    // The department label starts with only its caption.
                    // GetMultiUserSummaryAndNotes appends the division, or "--", once the summary
                    // arrives.
                    fs_Department = new FormattedString();
                    fs_Department.Spans.Add(new Span
                    {
                        Text            = "Department/Unit: ",
                        ForegroundColor = DataManager.Options.AlternativeColorTextDarkBG,
                        FontFamily      = dataManager.Options.TextFamilyBold
                    });
                    lbl_Department = new FontLabel
                    {
                        Margin                  = new Thickness(5),
                        FormattedText           = fs_Department,
                        TextColor               = dataManager.Options.AlternativeColorTextDarkBG,
                        FontFamily              = dataManager.Options.TextFamilyBold,
                        FontSize                = DataManager.Options.PrimaryTextSize,
                        HorizontalTextAlignment = TextAlignment.Start,
                        HorizontalOptions       = LayoutOptions.FillAndExpand
                    };
                    sl_Select.Children.Add(lbl_Department);
                    // This writes to the field, not to the local of the same name declared later
                    // in the booking block. The user's site goes in here, and the summary loader
                    // then appends the site name as a further span on the same label.
                    fs_Location.Spans.Add(new Span
                    {
                        Text            = "Work Location: ",
                        ForegroundColor = DataManager.Options.AlternativeColorTextDarkBG,
                        FontFamily      = dataManager.Options.TextFamilyBold
                    });
                    fs_Location.Spans.Add(new Span
                    {
                        Text            = dataManager.MultiUser.Site,
                        ForegroundColor = DataManager.Options.AlternativeColorTextDarkBG,
                        FontFamily      = dataManager.Options.TextFamily
                    });
                    lbl_Location = new FontLabel
                    {
                        Margin                  = new Thickness(5),
                        FormattedText           = fs_Location,
                        TextColor               = dataManager.Options.AlternativeColorTextDarkBG,
                        FontFamily              = dataManager.Options.TextFamilyBold,
                        FontSize                = DataManager.Options.PrimaryTextSize,
                        HorizontalTextAlignment = TextAlignment.Start,
                        HorizontalOptions       = LayoutOptions.FillAndExpand
                    };
                    sl_Select.Children.Add(lbl_Location);
                    var fs_Email = new FormattedString();
                    fs_Email.Spans.Add(new Span
                    {
                        Text            = "Email: ",
                        ForegroundColor = DataManager.Options.AlternativeColorTextDarkBG,
                        FontFamily      = dataManager.Options.TextFamilyBold
                    });
                    fs_Email.Spans.Add(new Span
                    {
                        Text            = dataManager.MultiUser.Email,
                        ForegroundColor = DataManager.Options.AlternativeColorTextDarkBG,
                        FontFamily      = dataManager.Options.TextFamily
                    });
                    sl_Select.Children.Add(new FontLabel
                    {
                        Margin                  = new Thickness(5),
                        FormattedText           = fs_Email,
                        TextColor               = dataManager.Options.AlternativeColorTextDarkBG,
                        FontFamily              = dataManager.Options.TextFamilyBold,
                        FontSize                = DataManager.Options.PrimaryTextSize,
                        HorizontalTextAlignment = TextAlignment.Start,
                        HorizontalOptions       = LayoutOptions.FillAndExpand
                    });
                    var fs_Telephone = new FormattedString();
                    fs_Telephone.Spans.Add(new Span
                    {
                        Text            = "Mobile Number & Direct Landline Number: ",
                        ForegroundColor = DataManager.Options.AlternativeColorTextDarkBG,
                        FontFamily      = dataManager.Options.TextFamilyBold
                    });
                    fs_Telephone.Spans.Add(new Span
                    {
                        Text            = dataManager.MultiUser.Telephone,
                        ForegroundColor = DataManager.Options.AlternativeColorTextDarkBG,
                        FontFamily      = dataManager.Options.TextFamily
                    });
                    sl_Select.Children.Add(new FontLabel
                    {
                        Margin                  = new Thickness(5, 5, 5, 10),
                        FormattedText           = fs_Telephone,
                        TextColor               = dataManager.Options.AlternativeColorTextDarkBG,
                        FontFamily              = dataManager.Options.TextFamilyBold,
                        FontSize                = DataManager.Options.PrimaryTextSize,
                        HorizontalTextAlignment = TextAlignment.Start,
                        HorizontalOptions       = LayoutOptions.FillAndExpand
                    });
                    // A one-pixel grey rule separates the delegate details from the approver
                    // selection below.
                    sl_Select.Children.Add(new BoxView
                    {
                        BackgroundColor   = Color.Gray,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        HeightRequest     = 1,
                        Margin            = new Thickness(0, 5)
                    });
                }
                
                // This prompt uses a fixed size of 18 instead of the themed secondary size used by
                // the picker-mode prompt.
                sl_Select.Children.Add(new Label
                {
                    Text            = s_Prompt,
                    TextColor       = dataManager.Options.AlternativeColorTextDarkBG,
                    FontSize        = 18,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                });
                // The same label instance is used in all modes. Pre-population and list taps
                // rewrite the text after its colon to show the chosen name.
                sl_Select.Children.Add(lbl_LineManagerName);
                var s_LineManagerRole = "Line Manager Role: ";
                // Created for both modes but only added to the page in mode 1. Every piece of code
                // that edits its text first checks for mode 1.
                lbl_LineManagerRole = new Label
                {
                    Margin = new Thickness(10,0,0,0),
                    Text = s_LineManagerRole,
                    TextColor = dataManager.Options.AlternativeColorTextDarkBG,
                    FontSize = DataManager.Options.SecondaryTextSize,
                    FontFamily = dataManager.Options.TextFamilyBold,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalOptions = LayoutOptions.Center
                };
                if (i_PendingType == 1)
                {
                    sl_Select.Children.Add(lbl_LineManagerRole);
                }
                
                
                // The search box's text is read by SearchTimer. The placeholder wording depends on
                // the mode, but both modes use the same debounce path.
                e_Search = new Entry
                {
                    BackgroundColor   = DataManager.Options.SearchBar,
                    TextColor         = DataManager.Options.DarkText,
                    Placeholder       = i_PendingType == 2 ? "Search Staff" : "Search Manager",
                    VerticalOptions   = LayoutOptions.Start,
                    Keyboard          = Keyboard.Create(KeyboardFlags.None),
                    Margin            = new Thickness(0, 10, 0, 0),
                    AutomationId      = "GenPopUp_SearchEntry"
                };
                // Each key press only makes sure one polling timer is running. The timer itself
                // waits until the text stops changing, so fast typing produces a single search.
                e_Search.TextChanged += (sender, e) =>
                {
                    if (!b_SearchTimerRunning)
                    {
                        b_SearchTimerRunning = true;
                        Device.StartTimer(TimeSpan.FromSeconds(0.1), SearchTimer);
                    }
                };
                sl_Select.Children.Add(e_Search);

                // Results stay hidden until a search fills them. Rows use the documents list row
                // template, and tapping a row selects that person.
                lv_List = new ListView(ListViewCachingStrategy.RetainElement)
                {
                    Margin          = new Thickness(0, 5, 0, 0),
                    RowHeight       = 50,
                    BackgroundColor = Color.White,
                    SeparatorVisibility = SeparatorVisibility.None,
                    HeightRequest   = 200,
                    AutomationId    = "GenPopUp_StaffListView"
                };
                lv_List.IsVisible  =  false;
                lv_List.ItemTemplate = new DataTemplate(typeof(DocumentsList.ListViewRow));
                lv_List.ItemTapped += Lv_List_ItemTapped;
                sl_Select.Children.Add(lv_List);
                // Shown during searches and during the mode 1 pre-population load, and hidden by
                // RemoveLoader or when drawing finishes.
                ai_Loading = new ActivityIndicator
                {
                    Color           = dataManager.Options.ActivityIndicatorColor,
                    IsVisible       = false,
                    IsRunning       = false,
                    WidthRequest    = 30,
                    HeightRequest   = 30,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                sl_Select.Children.Add(ai_Loading);
                var lbl_AdditionalNeeds = new Label
                {
                    Text                    = "Additional Needs",
                    TextColor               = dataManager.Options.AlternativeColorTextDarkBG,
                    FontSize                = DataManager.Options.SecondaryTextSize,
                    FontFamily              = dataManager.Options.TextFamilyBold,
                    HorizontalOptions       = LayoutOptions.Start,
                    VerticalOptions         = LayoutOptions.End
                };
                // Starts with the grey stock prompt. Request builders ignore text that still
                // equals the prompt, so an untouched editor sends no notes.
                e_AdditionalNeeds = new Editor
                {
                    BackgroundColor   = DataManager.Options.SearchBar,
                    TextColor         = Color.Gray,
                    VerticalOptions   = LayoutOptions.Start,
                    Keyboard          = Keyboard.Create(KeyboardFlags.None),
                    Margin            = new Thickness(0, 10, 0, 0),
                    HeightRequest     = 150,
                    Text              = ADDITIONAL_NOTES_GENERIC_TEXT,
                    AutomationId      = "GenPopUp_AddNeedsEntry"
                };

                // Focusing the editor hides the result list so it cannot cover the editor. The
                // first focus also removes the stock prompt and switches to the dark text colour.
                e_AdditionalNeeds.Focused += (sender, e) =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        lv_List.IsVisible = false;
                        // Returns early after the first focus. Text loaded by
                        // CallAdditionalNotesforUser differs from the prompt, so it is kept, but
                        // it still turns dark on that first focus.
                        if (!additionalNeedsEditorContainsStockText) return;

                        if (e_AdditionalNeeds.Text == ADDITIONAL_NOTES_GENERIC_TEXT)
                        {
                            e_AdditionalNeeds.Text = "";
                        }
                        e_AdditionalNeeds.TextColor = DataManager.Options.DarkText;
                        additionalNeedsEditorContainsStockText = false;
                    });
                };
                

                sl_Select.Children.Add(lbl_AdditionalNeeds);
                sl_Select.Children.Add(e_AdditionalNeeds);


                //Show booking request details
                if (i_PendingType == 1)
                {
                    sl_Select.Children.Add(new FontLabel
                    {
                        Text                    = "Booking Details:",
                        Margin                  = new Thickness(5, 10, 0, 5),
                        TextColor               = dataManager.Options.AlternativeColorTextDarkBG,
                        FontSize                = DataManager.Options.SecondaryTextSize,
                        FontFamily              = dataManager.Options.TextFamilyBold,
                        HorizontalOptions       = LayoutOptions.Start
                    });
                    var fs_Name = new FormattedString();
                    fs_Name.Spans.Add(new Span
                    {
                        Text            = "Name of " + dataManager.Options.EventLabelText + " you would like to request: ",
                        ForegroundColor = DataManager.Options.AlternativeColorTextDarkBG,
                        FontFamily      = dataManager.Options.TextFamilyBold
                    });
                    fs_Name.Spans.Add(new Span
                    {
                        Text            = HelperMethods.RemoveHtmlCodeFromString(ed_Parent.ev.Type.Name),
                        ForegroundColor = DataManager.Options.AlternativeColorTextDarkBG,
                        FontFamily      = dataManager.Options.TextFamily
                    });
                    sl_Select.Children.Add(new FontLabel
                                           {
                                               Margin                  = new Thickness(5), 
                                               FormattedText           = fs_Name,
                                               TextColor               = dataManager.Options.AlternativeColorTextDarkBG,
                                               FontFamily              = dataManager.Options.TextFamilyBold,
                                               FontSize                = 14,
                                               HorizontalTextAlignment = TextAlignment.Start,
                                               HorizontalOptions       = LayoutOptions.FillAndExpand
                    });
                    var fs_Date = new FormattedString();
                    fs_Date.Spans.Add(new Span
                    {
                        Text            = "Date of " + dataManager.Options.EventLabelText + ": ",
                        ForegroundColor = DataManager.Options.AlternativeColorTextDarkBG,
                        FontFamily      = dataManager.Options.TextFamilyBold
                    });
                    // Only the first entry in Dates is shown. A null or minimum-value start reads
                    // "Not set", and any other start is formatted as two-digit day, two-digit
                    // month and four-digit year separated by slashes.
                    fs_Date.Spans.Add(new Span
                    {
                        Text            = ed_Parent.ev.Dates.FirstOrDefault().Start == null || ed_Parent.ev.Dates.FirstOrDefault().Start == DateTime.MinValue ? "Not set" : ed_Parent.ev.Dates.FirstOrDefault().Start.Value.ToString("dd/MM/yyyy"),
                        ForegroundColor = DataManager.Options.AlternativeColorTextDarkBG,
                        FontFamily      = dataManager.Options.TextFamily
                    });
                    sl_Select.Children.Add(new FontLabel
                    {
                        Margin                  = new Thickness(5), 
                        FormattedText           =  fs_Date,
                        TextColor               =  dataManager.Options.AlternativeColorTextDarkBG,
                        FontFamily              =  dataManager.Options.TextFamilyBold,
                        FontSize                =  14,
                        HorizontalTextAlignment =  TextAlignment.Start,
                        HorizontalOptions       =  LayoutOptions.FillAndExpand
                    });
                    // This local shadows the fs_Location field inside this block only. The field
                    // stays attached to the work-location label for the summary loader.
                    var fs_Location = new FormattedString();
                    fs_Location.Spans.Add(new Span
                    {
                        Text            = "Location of " + dataManager.Options.EventLabelText + ": ",
                        ForegroundColor = DataManager.Options.AlternativeColorTextDarkBG,
                        FontFamily      = dataManager.Options.TextFamilyBold
                    });
                    // Builds one line per address part, skipping blank parts. For example, a venue
                    // whose only filled parts are Town and Postcode gives three lines: venue name,
                    // town, postcode.
                    var s_location = ed_Parent.ev.Venue.Name;
                    if (!string.IsNullOrWhiteSpace(ed_Parent.ev.Venue.Address.Address1))
                    {
                        s_location = s_location + "\n" + ed_Parent.ev.Venue.Address.Address1;
                    }

                    if (!string.IsNullOrWhiteSpace(ed_Parent.ev.Venue.Address.Address2))
                    {
                        s_location = s_location + "\n" + ed_Parent.ev.Venue.Address.Address2;
                    }

                    if (!string.IsNullOrWhiteSpace(ed_Parent.ev.Venue.Address.Town))
                    {
                        s_location = s_location + "\n" + ed_Parent.ev.Venue.Address.Town;
                    }

                    if (!string.IsNullOrWhiteSpace(ed_Parent.ev.Venue.Address.County))
                    {
                        s_location = s_location + "\n" + ed_Parent.ev.Venue.Address.County;
                    }

                    if (!string.IsNullOrWhiteSpace(ed_Parent.ev.Venue.Address.Postcode))
                    {
                        s_location = s_location + "\n" + ed_Parent.ev.Venue.Address.Postcode;
                    }

                    fs_Location.Spans.Add(new Span
                    {
                        Text            = s_location,
                        ForegroundColor = DataManager.Options.AlternativeColorTextDarkBG,
                        FontFamily      = dataManager.Options.TextFamily
                    });
                    sl_Select.Children.Add(new FontLabel
                    {
                        Margin                  = new Thickness(5), 
                        FormattedText           = fs_Location,
                        TextColor               = dataManager.Options.AlternativeColorTextDarkBG,
                        FontSize                = DataManager.Options.PrimaryTextSize,
                        FontFamily              = dataManager.Options.TextFamilyBold,
                        HorizontalTextAlignment = TextAlignment.Start,
                        HorizontalOptions       = LayoutOptions.FillAndExpand
                    });
                }

                // Staff mode loads the user's descendants and the event's existing bookings in the
                // background. Searches run against that list locally.
                if (i_PendingType == 2)
                {
                    GetDescendantsToDraw();
                }
            }

            // Submit and Cancel share a 40-high grid with two equal columns, Submit on the left.
            var g_Buttons = new Grid
            {
                HeightRequest = 40
            };
            g_Buttons.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(1, GridUnitType.Star)
            });
            g_Buttons.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(1, GridUnitType.Star)
            });
            g_Buttons.Children.Add(btn_Submit);
            g_Buttons.Children.Add(btn_Cancel, 1, 0);
            // Both buttons are disabled at once so a second tap cannot send a duplicate request.
            // Each failure path re-enables whichever buttons apply to it.
            btn_Submit.Clicked += (sender, e) =>
            {
                btn_Submit.IsEnabled = false;
                btn_Cancel.IsEnabled = false;
                // Cancelled bookings are counted from the event's "Cancelled" property, or 0 when
                // that property is absent, and are later subtracted from the attendee count.
                var  i_Cancelled = ed_P.ev.Properties.Any(a => a.Name.ToString() == "Cancelled") ? Convert.ToInt32(ed_P.ev.Properties.Where(w => w.Name.ToString() == "Cancelled").FirstOrDefault().Value) : 0;
                // Staff mode books a chosen staff member directly. It checks capacity, then
                // duplicates, then approves and inserts the booking.
                if (i_PendingType == 2)
                {
                    //staff member selector
                    if (ed_P.ev.Properties.Any(max => max.Name.ToString() == "MaxAttendees"))
                    {
                        // Capacity applies only when MaxAttendees is present and above 0. For
                        // example, Attendees 12 with Cancelled 2 against MaxAttendees 10 gives 10
                        // >= 10, so the event counts as fully booked.
                        if (Convert.ToInt32(ed_P.ev.Properties.Where(w => w.Name.ToString() == "MaxAttendees").FirstOrDefault().Value) > 0)
                        {
                            if ((Convert.ToInt32(ed_P.ev.Properties.Where(w => w.Name.ToString() == "Attendees").FirstOrDefault().Value) - i_Cancelled) >= Convert.ToInt32(ed_P.ev.Properties.Where(w => w.Name.ToString() == "MaxAttendees").FirstOrDefault().Value))
                            {
                                //event is fully booked
                                DisplayAlert("Fully Booked", "This course is fully booked", "OK");
                                // Only Cancel comes back on here, so Submit stays disabled for
                                // this event until the page is reopened.
                                btn_Cancel.IsEnabled = true;
                                return;
                            }
                        }
                    }
                    //First: count any bookings which have the staff member selected, if there's none, continue
                    if (l_ExistingBookings != null &&
                        l_ExistingBookings.Count(c => c.MultiUserId == mus_StaffDescendant.MultiUserId) == 0)
                    {
                        // Marks that the notice later goes to the booked staff member rather than
                        // to a manager.
                        bookingStaff = true;
                        if (mus_StaffDescendant != null)
                        {
                            currentNoteFor = mus_StaffDescendant;
                            // Notes are sent only when the editor holds real text. The text is
                            // URI-escaped and appended as an extra query parameter, so an empty or
                            // prompt-only editor adds nothing to the URL.
                            var additionalNotes = string.IsNullOrEmpty(e_AdditionalNeeds.Text) ||
                                                  currentNoteFor == null ||
                                                  e_AdditionalNeeds.Text == ADDITIONAL_NOTES_GENERIC_TEXT
                                                      ? ""
                                                      : "&AdditionalNeeds=" + Uri.EscapeDataString(e_AdditionalNeeds.Text);
                            // Blocks until the approval POST returns. Only a successful result
                            // goes on to insert the booking row, and any failure re-enables both
                            // buttons.
                            var (result, id_Obj) = Task.Run(async () =>
                                                                await DataManager.api
                                                                   .CallApiAsync<IdObj>
                                                                    ($"v1/events/ApproveEventBookingPending?EventCourseId={ed_Parent.ev.Id}&EmployeeMuid={mus_StaffDescendant.MultiUserId}{additionalNotes}",
                                                                     RequestMethod.POST)).Result;
                            if (result)
                            {
                                CreateEventBookingRow();
                            }
                            else
                            {
                                btn_Submit.IsEnabled = true;
                                btn_Cancel.IsEnabled = true;
                                DisplayAlert("Oops", "Something went wrong", "OK");
                            }
                        }
                    }
                    else
                    {
                        // The staff member already has a booking for this event, so nothing is
                        // sent and only Cancel is re-enabled.
                        DisplayAlert("Double Booked",
                                     "This user has already been booked on this course",
                                     "OK");
                        btn_Cancel.IsEnabled = true;
                    }

                    // Ends the staff path so that the manager-request code below never runs in
                    // mode 2.
                    return;
                }

                //manager selector
                var requestAdditionalNotes = string.IsNullOrEmpty(e_AdditionalNeeds?.Text) ||
                                       e_AdditionalNeeds?.Text == ADDITIONAL_NOTES_GENERIC_TEXT
                                           ? ""
                                           : "&AdditionalNeeds=" + Uri.EscapeDataString(e_AdditionalNeeds?.Text);
                // Manager path for modes 0 and 1. The approver id is the pre-filled or tapped
                // person when one is set, else the picker's key. In mode 0 the needs editor is
                // null, so the null-conditional checks produce no notes parameter.
                var (requestResult, id_RequestObj) = Task.Run(async () =>
                                                     await DataManager.api
                                                        .CallApiAsync<IdObj>
                                                         ($"v1/events/EventBookingPending/Employee?EventCourseId={ed_Parent.ev.Id}&ManagerMuid={(mus_StaffDescendant != null ? mus_StaffDescendant.MultiUserId : kvp_Manager.Key)}{requestAdditionalNotes}",
                                                          RequestMethod.POST)).Result;
                // A successful POST hands the returned id to SubmitPendingEventCompleted, which
                // checks the id before sending any message.
                if (requestResult)
                {
                    SubmitPendingEventCompleted(id_RequestObj);
                }
                else
                {
                    btn_Submit.IsEnabled = true;
                    btn_Cancel.IsEnabled = true;
                    DisplayAlert("Oops", "Something went wrong", "OK");
                }
            };
            // Cancel just pops this page and sends nothing.
            btn_Cancel.Clicked += (sender, e) =>
                                  {
                                      Navigation.PopAsync();
                                  };
            // The selection grid has a scrolling star row for the form and a fixed 50-high row for
            // the buttons, so the buttons stay visible while the form scrolls.
            g_Select = new Grid();
            g_Select.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(1, GridUnitType.Star)
            });
            g_Select.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(50, GridUnitType.Absolute)
            });
            var scroller = new ScrollView
            {
                Content = sl_Select
            };
            g_Select.Children.Add(scroller);
            g_Select.Children.Add(g_Buttons, 0, 1);
            g_Main.Children.Add(g_Select);

        }

        // In mode 1 the search is held off and the loader is shown while the default approver is
        // worked out. RemoveLoader clears the flag when that work ends.
        if (lv_List != null && i_PendingType == 1)
        {
            b_SearchQueryRunning = true;
            lv_List.Opacity      = 0.5;
            ai_Loading.IsVisible = true;
            ai_Loading.IsRunning = true;
            LineManagerPositions();
        }

        sv_Main.Content = g_Main;
        Content = sv_Main;

        // Fills in the department, location and saved notes for the signed-in user. This runs
        // alongside the approver pre-population.
        if (i_PendingType == 1) GetMultiUserSummaryAndNotes();
    }

    /// <summary>
    /// Fetches every pre-approval position link on a pool thread and passes them to
    /// GetPositionLinks, which continues the pre-population on that same thread.
    /// </summary>
    private async void LineManagerPositions()
    {
        await Task.Run(async () =>
                  {
                      var (result, l_AllPreApprovalPositions) = Task.Run(async () =>
                                                                             await DataManager.api
                                                                                .CallApiAsync<List<GenericLink>>
                                                                                 ("v1/events/LineManagerPositionLinks",
                                                                                  RequestMethod.GET)).Result;

                      if (result)
                      {
                          GetPositionLinks(l_AllPreApprovalPositions);
                      }
                  });
                  
    }

    /// <summary>
    /// Loads the signed-in user's summary. It appends the division and site name to the delegate
    /// labels on the main thread, then loads the user's latest saved note into the needs editor.
    /// </summary>
    private async void GetMultiUserSummaryAndNotes()
    {
        await Task.Run(async () =>
                  {
                      var (result, ms_Summary) = Task.Run(async () =>
                                                              await DataManager.api
                                                                 .CallApiAsync<MultiUserSummary>
                                                                  ("v1/events/MultiUserSummary", RequestMethod.GET))
                                                     .Result;

                      if (result && ms_Summary != null)
                      {
                          Device.BeginInvokeOnMainThread(() =>
                                                         {
                                                             fs_Department.Spans.Add(new Span
                                                             {
                                                                 Text = !string.IsNullOrWhiteSpace(ms_Summary.Division)
                                                                            ? ms_Summary.Division
                                                                            : "--",
                                                                 ForegroundColor =
                                                                     DataManager.Options.AlternativeColorTextDarkBG,
                                                                 FontFamily = DataManager.Options.TextFamily
                                                             });
                                                             fs_Location.Spans.Add(new Span
                                                             {
                                                                 Text = !string.IsNullOrWhiteSpace(ms_Summary.SiteName)
                                                                            ? ms_Summary.SiteName
                                                                            : "--",
                                                                 ForegroundColor =
                                                                     DataManager.Options.AlternativeColorTextDarkBG,
                                                                 FontFamily = DataManager.Options.TextFamily
                                                             });
                                                             // Assigning the formatted strings again makes the
                                                             // labels redraw with the newly added spans.
                                                             lbl_Location.FormattedText   = fs_Location;
                                                             lbl_Department.FormattedText = fs_Department;
                                                         });

                          // Still on the pool thread here. CallAdditionalNotesforUser marshals its
                          // own editor update to the main thread.
                          CallAdditionalNotesforUser(DataManager.MultiUser.MultiUserId);
                      }
                  });
    }

    /// <summary>
    /// Staff mode data. It loads the descendants that local searches filter and, only if that
    /// succeeds, the existing bookings for this event that the double-booking check reads.
    /// </summary>
    private async void GetDescendantsToDraw()
    {
        await Task.Run(async () =>
                  {
                      var (result, l_Descendants) = Task.Run(async () =>
                                                                 await DataManager.api
                                                                    .CallApiAsync<List<MultiUserSummary>>
                                                                     ("v1/misc/Descendants", RequestMethod.GET))
                                                        .Result;

                      if (result)
                      {
                          //Populate all users with full list of descendants
                          l_Users = l_Descendants;

                          //Collect event booking by coursecode to prevent users being booked multiple times
                          var (bl_Valid, l_Bookings) = Task.Run(async () =>
                                                                    await DataManager.api
                                                                       .CallApiAsync<List<EventBooking>>
                                                                        ($"v1/events/EventBookingByCourse?EventCourseId={ed_Parent.ev.Id}",
                                                                         RequestMethod.GET)).Result;

                          if (bl_Valid)
                          {
                              l_ExistingBookings = l_Bookings;
                          }
                      }
                  });
    }

    #endregion

    #region Methods

    /// <summary>
    /// Builds a new booking for the chosen staff member, with id 0, the current time for both
    /// booking and creation, the signed-in user as creator and attendance confirmed. It then posts
    /// the booking and hands the result to SubmitEventCompleted.
    /// </summary>
    private void CreateEventBookingRow()
    {
        var eb = new EventBooking
        {
            EventBookingId  = 0,
            EventCourseId   = (int)ed_Parent.ev.Id,
            MultiUserId     = mus_StaffDescendant.MultiUserId,
            BookingDate     = DateTime.Now,
            CreateId        = DataManager.MultiUser.MultiUserId,
            CreateDate      = DateTime.Now,
            AttendanceConfirmed = 1
        };

        try
        {
            var (result, createEventBookingResult) = Task.Run(async () =>
                await DataManager.api.CallApiAsync<List<CreateEventBookingResult>>(
                    "v1/events/InsertEventBooking", RequestMethod.POST, eb)).Result;

            if (result && createEventBookingResult != null)
            {
                SubmitEventCompleted(createEventBookingResult);
            }
            else
            {
                // A failed or empty insert re-enables only Cancel, so Submit cannot retry after
                // the approval call has already gone through.
                DisplayAlert("Oops", "Something went wrong", "OK");
                btn_Cancel.IsEnabled = true;
            }
        }
        catch (Exception exception)
        {
            // Any exception from the insert call gets the same alert and the same Cancel-only
            // recovery.
            var error = exception.ToString();
            DisplayAlert("Oops", "Something went wrong", "OK");
            btn_Cancel.IsEnabled = true;
        }
    }

    /// <summary>
    /// Picks the pre-approval links that apply to this user. Each value of configuration key 797
    /// selects the link whose Id text equals it. Without that key every link is used. For example,
    /// links 4, 5 and 6 with one config value "5" keep only link 5.
    /// </summary>
    private void GetPositionLinks(List<GenericLink> l_AllPreApprovalPositions)
    {
        var l_PrePopulatePositionsLinks = new List<GenericLink>();
        // A user with no position id gets no default approver, and the method falls straight
        // through to removing the loader.
        if (DataManager.MultiUser.PositionId != null)
        {
            //Check if Position_Config_Pre_Approval_Position_Ids key is populated
            if (DataManager.MultiUser.GenericConfigMultiLevel.Any(a => a.Generic_Configuration_Key_Id == 797))
            {
                // Several configuration entries with the key can each add links, so the combined
                // list may hold more than one position.
                foreach (var gc in DataManager.MultiUser.GenericConfigMultiLevel.Where(w =>
                                                                                       w.Generic_Configuration_Key_Id ==
                                                                                       797))
                {
                    //yes, get the values, the values are all object ids of the pre-approval positions
                    l_PrePopulatePositionsLinks.AddRange(l_AllPreApprovalPositions.Where(f => f.Id.ToString() == gc.Value));
                }
            }
            else
            {
                l_PrePopulatePositionsLinks = l_AllPreApprovalPositions.ToList();
            }

            //Reduce our selection of pre-pop positions to just those where Object_Id Matches the users... position id
            l_PreApprovalPositions =
                l_PrePopulatePositionsLinks.Where(w => w.Object_Id == DataManager.MultiUser.PositionId).ToList();
            //If this count is 0, go&get the ones that = -1
            if (l_PreApprovalPositions.Count == 0)
            {
                // Links with Object_Id -1 are used only when none match the user's position.
                l_PreApprovalPositions = l_PrePopulatePositionsLinks.Where(w => w.Object_Id == -1).ToList();

            }

            //If there are some for this user, see if the manger is selectible
            if (l_PreApprovalPositions.Count > 0)
            {
                //Get the multi user summary for this users ascendants
                var (result, l_MultiUserPrePopulate) = Task.Run(async () =>
                                                         await DataManager.api
                                                            .CallApiAsync<List<MultiUserSummary>>
                                                             ($"v1/events/MultiUsersByDescendantLevels",
                                                              RequestMethod.GET)).Result;
                                                              
                if (result)
                {
                    GetPrePopulateManagerLinks(l_MultiUserPrePopulate);
                    return;
                }
            }
        }
        //collapse loader, no pre-population on the users line manager.
        RemoveLoader();
    }

    /// <summary>
    /// Clears the busy flag and hides the spinner on the main thread. Opacity is set to 0.5, the
    /// same value it was given when loading began.
    /// </summary>
    private void RemoveLoader()
    {
        Device.BeginInvokeOnMainThread(() =>
                   {
                       //hide activity indicator
                       b_SearchQueryRunning = false;
                       lv_List.Opacity      = 0.5;
                       ai_Loading.IsVisible = false;
                       ai_Loading.IsRunning = false;
                   });
    }

    /// <summary>
    /// Chooses the default approver from the fetched ascendants, filling the name and role labels
    /// and enabling submit. If nobody matches, a fallback applies for certain event types. Every
    /// branch ends in RemoveLoader.
    /// </summary>
    private void GetPrePopulateManagerLinks(List<MultiUserSummary> l_MultiUserPrePopulate)
    {
        //now get that list of users and pick the first one to pre-pop (populate as a search term result so it displays on first run)
        //This could be on any level within the user set
        if (l_MultiUserPrePopulate != null && l_MultiUserPrePopulate.Count > 0)
        {
            //Level order of approvers
            var l_PosIds = l_PreApprovalPositions.Select(s => s.Link_Id).ToList();
            //Add users to a pre-popmulti-user list, hold onto this list an use it in the pending flow
            l_SearchUsersPrePopulate = l_MultiUserPrePopulate.Where(f=> l_PosIds.Contains(f.PositionId)).ToList();
            //Pick the first user found in level order
            for (var i = 0; i < l_PosIds.Count; i++)
            {
                mus_StaffDescendant = l_MultiUserPrePopulate.FirstOrDefault(f => f.PositionId == l_PosIds[i]);
                if (mus_StaffDescendant != null) break;
            }

            if (mus_StaffDescendant != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Cuts the label back to its colon plus the following space, then appends the
                    // name. With "* Line Manager: " the colon is at index 14, so the first 16
                    // characters, the whole caption, are kept.
                    lbl_LineManagerName.Text =
                        lbl_LineManagerName.Text.Substring(0,
                                                           lbl_LineManagerName.Text.IndexOf(":", StringComparison.CurrentCulture) + 2);
                    lbl_LineManagerName.Text = lbl_LineManagerName.Text +
                                               mus_StaffDescendant.Firstname + " " +
                                               mus_StaffDescendant.Surname;
                    if (i_PendingType == 1)
                    {
                        // Appended to the untouched "Line Manager Role: " caption, giving the
                        // position or "N/A" after it.
                        lbl_LineManagerRole.Text += !string.IsNullOrWhiteSpace(mus_StaffDescendant.Position)
                                                        ? mus_StaffDescendant.Position
                                                        : "N/A";
                    }

                    // Long names get a smaller font. For example, a 9-letter first name plus a
                    // 10-letter surname is 19, which is over 18, so the size is 16.
                    lbl_LineManagerName.FontSize =
                        mus_StaffDescendant.Firstname.Length + mus_StaffDescendant.Surname.Length > 18 ? 16 : 18;
                    RemoveLoader();
                    btn_Submit.IsEnabled = true;
                });
                return;
            }

            // Ascendants were found but none hold a listed position. The loader goes and submit
            // stays disabled.
            RemoveLoader();
            return;
        }
        
        // Reached only when no ascendant list was available. It applies only to the two event type
        // ids tested here, and any other type simply removes the loader.
        if (mus_StaffDescendant == null &&
            (ed_Parent.ev.Type.Id == 9709 || ed_Parent.ev.Type.Id == 9710))
        {
            //HR Admin or MHC Coordinator Selection, if no Line Manager is available then a direct line manager selection is required.
            if (DataManager.MultiUser.MultiId == 96528)
            {
                // For the one MultiId tested above, the summary of a fixed user id is fetched and
                // offered as the approver.
                var (result, ms_Summary) = Task.Run(async () =>
                                                        await DataManager.api
                                                           .CallApiAsync<MultiUserSummary>
                                                            ($"v1/events/MultiUserSummary?MuId={1313519}", 
                                                             RequestMethod.GET)).Result;

                if (result)
                {
                    mus_StaffDescendant = ms_Summary;

                    //We have a multi user summary to assign to managed staff - pre-populate and sort "search users" list ready
                    //to populate the listview
                    if (mus_StaffDescendant != null)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            lbl_LineManagerName.Text =
                                lbl_LineManagerName.Text.Substring(0,
                                                                   lbl_LineManagerName.Text.IndexOf(":", 0) + 2);
                            lbl_LineManagerName.Text = lbl_LineManagerName.Text +
                                                       mus_StaffDescendant.Firstname + " " +
                                                       mus_StaffDescendant.Surname;
                            if (i_PendingType == 1)
                            {
                                lbl_LineManagerRole.Text += !string.IsNullOrWhiteSpace(mus_StaffDescendant.Position)
                                                                ? mus_StaffDescendant.Position
                                                                : "N/A";
                            }

                            lbl_LineManagerName.FontSize =
                                mus_StaffDescendant.Firstname.Length + mus_StaffDescendant.Surname.Length > 18 ? 16 : 18;
                            // Adding the fixed approver to the pre-population list makes later
                            // mode 1 searches filter that list, so typing the name finds this
                            // person.
                            l_SearchUsersPrePopulate.Add(mus_StaffDescendant);
                            RemoveLoader();
                            btn_Submit.IsEnabled = true;
                        });
                    }
                    else
                    {
                        RemoveLoader();
                    }
                }
                else
                {
                    RemoveLoader();
                }
            }
            else
            {
                RemoveLoader();
            }
        }
        else
        {
            RemoveLoader();
        }
    }

    /// <summary>
    /// Device timer callback that ticks every 0.1 s while returning true. For example, text that
    /// changes at 0.0 s is recorded on the next tick, and once it has been unchanged for more than
    /// 0.5 s the search runs and the method returns false to stop the timer.
    /// </summary>
    private bool SearchTimer()
    {
        // A change restarts the half-second wait and keeps the timer ticking.
        if (e_Search.Text != s_SearchTerm)
        {
            s_SearchTerm = e_Search.Text;
            dt_SearchTime = DateTime.Now;
            return true;
        }

        if ((DateTime.Now - dt_SearchTime).TotalSeconds > 0.5)
        {
            // Cleared text clears the local result rows and empties the list.
            if (s_SearchTerm == "")
            {
                l_DrawUsers.Clear();
                lv_List.ItemsSource = null;
            }
            else
            {
                // When a query or the pre-population load is still running, this settled term is
                // dropped. The timer still stops, so only the next key press triggers a new
                // search.
                if (!b_SearchQueryRunning)
                {

                    b_SearchQueryRunning = true;
                    lv_List.Opacity      = 0.5;
                    ai_Loading.IsVisible = true;
                    ai_Loading.IsRunning = true;

                    // Mode 1 terms of at least three characters search for an approver. Shorter
                    // mode 1 terms fall into the local-filter branch below, which only clears the
                    // list.
                    if ((i_PendingType == 1) && s_SearchTerm.Length > 2)
                    {
                        if (l_SearchUsersPrePopulate.Count > 0)
                        {
                            // Matches ignore case and spaces on both sides. For example, "ann le"
                            // becomes "annle", which is found inside the full name "Ann Lee" once
                            // it is reduced to "annlee".
                            DrawListViewUsers(l_SearchUsersPrePopulate.Where(w => w.FullName.Replace(" ","").ToLower().Contains(s_SearchTerm.ToLower().Replace(" ","")))
                                                                      .ToList());
                        }
                        else
                        {
                            // Server search for approvers. HasDescendants is 0 when the parent
                            // page is a multi-booking form and 1 otherwise. MultiUserId and
                            // DescendantsMode 3 are sent only when ascendant selection is not
                            // false, and a null interpolates as an empty value.
                            var (result, l_Users) = Task.Run(async () => await
                                                                       DataManager.api
                                                                          .CallApiAsync<List<MultiUserSummary>>
                                                                           ($@"v1/events/SearchMultiUsersDescendants?SearchTerm={Uri.EscapeDataString(e_Search.Text)}&HasDescendants={(ed_Parent.p_parentpage.b_PendingMultiBookingForm == true ? 0 : 1)}&MultiUserId={(ed_Parent.p_parentpage.b_PendingMultiAscendantSelect == false ? (int?)null : DataManager.MultiUser.MultiUserId)}&DescendantsMode={(ed_Parent.p_parentpage.b_PendingMultiAscendantSelect == false ? (int?)null : 3)}",
                                                                            RequestMethod.GET)).Result;

                            // A failed search only clears the busy state and leaves the previous
                            // list contents in place.
                            if (result) DrawListViewUsers(l_Users);
                            else RemoveLoader();
                        }
                    }
                    else
                    {
                        // Local filter for staff mode. It skips the signed-in user, matches the
                        // term case-insensitively in the first name or the surname, and adds each
                        // person only once.
                        l_DrawUsers.Clear();
                        if (s_SearchTerm.Length > 2)
                        {
                            try
                            {
                                foreach (var mus in l_Users.Where(w => (w.MultiUserId != DataManager.MultiUser.MultiUserId) &&
                                                                      (w.Firstname.ToLower()
                                                                        .Contains(s_SearchTerm.ToLower()) ||
                                                                       w.Surname.ToLower()
                                                                        .Contains(s_SearchTerm.ToLower()))))
                                {
                                    var bg_Color = Color.White;
                                    var l_User = new ListViewUser
                                    {
                                        MultiUserId     = mus.MultiUserId,
                                        MultiId         = mus.MultiId,
                                        Title           = mus.Title,
                                        Firstname       = mus.Firstname,
                                        Surname         = mus.Surname,
                                        PositionId      = mus.PositionId,
                                        Position        = mus.Position,
                                        SiteId          = mus.SiteId,
                                        SiteName        = mus.SiteName,
                                        TextColour      = DataManager.Options.DarkText,
                                        BackgroundColour = bg_Color,
                                        SubjectTextColour = DataManager.Options.DarkText
                                    };

                                    //Ensure this user hasn't already been added
                                    if (l_DrawUsers.Count(c => c.MultiUserId == mus.MultiUserId) == 0)
                                    {
                                        l_DrawUsers.Add(l_User);
                                    }
                                }
                            }
                            catch (Exception exception)
                            {
                            }

                            // Rows with an empty first name are left out of the displayed results.
                            lv_List.ItemsSource = l_DrawUsers.Where(w => w.Firstname != "");
                            lv_List.IsVisible   = true;
                        }
                        else
                        {
                            lv_List.ItemsSource = null;
                        }

                        // This branch runs on the timer callback, so the busy state is reset here
                        // directly instead of through RemoveLoader.
                        b_SearchQueryRunning = false;
                        ai_Loading.IsVisible = false;
                        ai_Loading.IsRunning = false;
                    }
                }
            }

            // Lets the next key press start a fresh timer once this one has stopped.
            b_SearchTimerRunning = false;
            return false;
        }

        return true;
    }

    /// <summary>
    /// Replaces l_Users with display rows for the results, excluding the signed-in user and
    /// ordering by surname then first name. For a null list the rows are cleared and the list is
    /// shown with its source unchanged.
    /// </summary>
    private void DrawListViewUsers(List<MultiUserSummary> l)
    {
        Device.BeginInvokeOnMainThread(() =>
                                       {
                                           l_Users.Clear();
                                           if (l != null)
                                           {
                                               foreach (var mus in l.Where(w => w.MultiUserId != DataManager.MultiUser.MultiUserId).OrderBy(o => o.Surname).ThenBy(t => t.Firstname))
                                               {
                                                   var l_User = new ListViewUser
                                                   {
                                                       MultiUserId      = mus.MultiUserId,
                                                       MultiId          = mus.MultiId,
                                                       Title            = mus.Title,
                                                       Firstname        = mus.Firstname,
                                                       Surname          = mus.Surname,
                                                       PositionId       = mus.PositionId,
                                                       Position         = mus.Position,
                                                       SiteId           = mus.SiteId,
                                                       SiteName         = mus.SiteName,
                                                       TextColour       = DataManager.Options.DarkText,
                                                       SubjectTextColour = DataManager.Options.DarkText,
                                                       BackgroundColour = Color.White
                                                   };
                                                   l_Users.Add(l_User);
                                               }

                                               lv_List.ItemsSource = l_Users.Where(w => w.Firstname != "");
                                           }

                                           lv_List.IsVisible    = true;
                                           ai_Loading.IsVisible = false;
                                           ai_Loading.IsRunning = false;
                                           b_SearchQueryRunning = false;
                                       });
    }

    /// <summary>
    /// Sends the approval request message to the chosen approver, clears the event pages off the stack and
    /// opens the events list. A missing or non-positive id re-enables both buttons instead.
    /// </summary>
    private void SubmitPendingEventCompleted(IdObj id)
    {
        // Every later step depends on a positive id, so a null result object and an id of 0 both
        // take the failure path.
        if (id?.Id > 0)
            Device.BeginInvokeOnMainThread(() =>
                                           {
                                               //create subject line
                                               var s_Subject = HelperMethods.RemoveHtmlCodeFromString(
                                                       ed_Parent.ev.Type.Name.ToString().ConvertUnicode())
                                                 + " (ID:" + ed_Parent.ev.Id + ")";

                                               //create the message
                                               var s_Message =
                                                       ed_Parent.ev.Dates.FirstOrDefault().Start == null
                                                           ? "(Date to be Set)"
                                                           : ed_Parent.ev.Dates.FirstOrDefault().Start.Value
                                                                      .ToString("d MMMM yyyy");
                                               // A set start adds " at HH:mm", and a set end adds "
                                               // - HH:mm" after it. A start at the minimum date
                                               // value replaces the whole text with "(Date to be
                                               // Set)".
                                               if (s_Message != "(Date to be Set)")
                                               {
                                                   if (ed_Parent.ev.Dates.FirstOrDefault().Start != null
                                                    && ed_Parent.ev.Dates.FirstOrDefault().Start != DateTime.MinValue)
                                                   {
                                                       s_Message = s_Message + " at " + ed_Parent.ev.Dates
                                                                                                 .FirstOrDefault()
                                                                                                 .Start.Value
                                                                                                 .ToString("HH:mm");
                                                   }

                                                   if (ed_Parent.ev.Dates.FirstOrDefault().End != null
                                                    && ed_Parent.ev.Dates.FirstOrDefault().End != DateTime.MinValue)
                                                   {
                                                       s_Message = s_Message + " - " + ed_Parent.ev.Dates
                                                                                                .FirstOrDefault()
                                                                                                .End.Value.ToString("HH:mm");
                                                   }
                                                   if (ed_Parent.ev.Dates.FirstOrDefault().Start == DateTime.MinValue)
                                                   {
                                                       s_Message = "(Date to be Set)";
                                                   }
                                               }

                                               // The request message names the requester, the event
                                               // with its id, the venue, the date and time text and
                                               // the organiser's first name. Needs text is included
                                               // whenever the editor is not blank.
                                               string s_Body = $"{DataManager.MultiUser.Firstname} {DataManager.MultiUser.Surname} has requested to go on the following {DataManager.Options.EventLabelText}...\r\n" +
                                                        $"                    \r\n{HelperMethods.RemoveHtmlCodeFromString(ed_Parent.ev.Type.Name.ToString().ConvertUnicode())} (EventId: {ed_Parent.ev.Id}\r\n" +
                                                        $"at {ed_Parent.ev.Venue.Name}\r\n" +
                                                        $"on {s_Message}\r\n" +
                                                        $"with {ed_Parent.ev.Organiser.Firstname}.\r\n" +
                                                        $"{(e_AdditionalNeeds != null && !string.IsNullOrWhiteSpace(e_AdditionalNeeds.Text) ? "They've specified the following additional needs: " + e_AdditionalNeeds.Text : "")}\r\n" +
                                                        $"\r\nThis is now available for you to approve/decline.";
                                               //send msg & mail
                                               MultiUser mu_LineManager = null;
                                               //grab the line manager details

                                               var i_ApproverId = mus_StaffDescendant != null ? mus_StaffDescendant.MultiUserId : kvp_Manager.Key;
                                               // The approver's email is looked up in the site
                                               // managers first, then the head-office managers.
                                               // Someone picked through search may be in neither
                                               // list, which leaves Email null.
                                               mu_LineManager = ed_Parent.l_SiteManagers.FirstOrDefault(f => f.MultiUserId == i_ApproverId);
                                               if (mu_LineManager == null) mu_LineManager = ed_Parent.l_HOManagers.FirstOrDefault(f => f.MultiUserId == i_ApproverId);

                                               var mc_Send = new MessageConfiguration
                                                             {
                                                                 Body           = s_Body,
                                                                 Subject        = s_Subject,
                                                                 ToMultiUserId  = i_ApproverId,
                                                                 Email          = mu_LineManager?.Email,
                                                                 EmailAddress   = false
                                                             };
                                               // Blocks until the message and mail call returns.
                                               // Only success moves the user on, and a failure
                                               // alerts but leaves both buttons disabled.
                                               var (result, bool_Result) = Task.Run(async () =>
                                                                              await DataManager.api
                                                                                 .CallApiAsync<bool>
                                                                                  ("v1/events/MessageAndMail",
                                                                                   RequestMethod.POST, mc_Send))
                                                                       .Result;
                                               if (result)
                                               {
                                                   Device.BeginInvokeOnMainThread(async () =>
                                                                                  {
                                                                                      await DisplayAlert("Request sent",
                                                                                                         "Your request has gone to your line manager",
                                                                                                         "OK");
                                                                                      // Removes every event-related page from the stack
                                                                                      // except the top one, then pushes a new events list
                                                                                      // above it.
                                                                                      var l = Application.Current.MainPage
                                                                                          .Navigation.NavigationStack
                                                                                          .ToList();
                                                                                      foreach (var p in l)
                                                                                      {
                                                                                          if (p is Events ||
                                                                                              p is EventDetails ||
                                                                                              p is EventRegister ||
                                                                                              p is DocumentsList ||
                                                                                              p is EventCancel ||
                                                                                              p is EventTrainerDates ||
                                                                                              p is GenericPopUp)
                                                                                          {
                                                                                              if (p != l.Last())
                                                                                              {
                                                                                                  Application.Current.MainPage
                                                                                                     .Navigation
                                                                                                     .RemovePage(p);
                                                                                              }
                                                                                          }
                                                                                      }

                                                                                      await Application.Current.MainPage
                                                                                          .Navigation.PushAsync(
                                                                                               new Events(DataManager));
                                                                                  });
                                               }
                                               else
                                               {
                                                   DisplayAlert("Oops",
                                                                "Message did not send. Please try again",
                                                                "OK");
                                               }
                                           });
        else
            Device.BeginInvokeOnMainThread(() =>
                                           {
                                               //something went wrong!
                                               btn_Submit.IsEnabled = true;
                                               btn_Cancel.IsEnabled = true;
                                               DisplayAlert("Oops",
                                                            "Something went wrong. Please try again",
                                                            "OK");
                                           });
    }

    /// <summary>
    /// Finishes a direct staff booking. It saves the needs note against the first booking id, then
    /// messages the staff member and resets the navigation. An empty or null result re-enables both
    /// buttons.
    /// </summary>
    private void SubmitEventCompleted(List<CreateEventBookingResult> l_BookingId)
    {
        if (l_BookingId != null && l_BookingId.Count > 0)
        {
            // Only real needs text for a known person is saved. The note's result is not checked.
            if (!string.IsNullOrEmpty(e_AdditionalNeeds.Text) &&
                currentNoteFor != null && e_AdditionalNeeds.Text != ADDITIONAL_NOTES_GENERIC_TEXT)
            {
                var (r, i) = Task.Run(async () =>
                                        await DataManager.api
                                                         .CallApiAsync<int>($"v1/events/AdditionalNote?EventBookingId={l_BookingId[0].EventBookingId}&Muid={currentNoteFor.MultiUserId}&Note={Uri.EscapeDataString(e_AdditionalNeeds.Text)}",
                                                                            RequestMethod.POST)).Result;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                // Builds the time text. Start and end give "HH:mm - HH:mm", only an end gives " -
                // HH:mm", and neither gives "tbc".
                var emailTime = ed_Parent.ev.Dates.FirstOrDefault().Start == null
                        || ed_Parent.ev.Dates.FirstOrDefault().Start == DateTime.MinValue
                            ? ""
                            : ed_Parent.ev.Dates.FirstOrDefault().Start.Value.ToString("HH:mm");
                emailTime += ed_Parent.ev.Dates.FirstOrDefault().End == null
                           || ed_Parent.ev.Dates.FirstOrDefault().End == DateTime.MinValue
                            ? ""
                            : " - " + ed_Parent.ev.Dates.FirstOrDefault().End.Value.ToString("HH:mm");
                if (emailTime == "")
                {
                    emailTime = "tbc";
                }
                var s_Trainer = !string.IsNullOrWhiteSpace(
                                                           ed_Parent.ev.Trainer.Name)
                                    ? "Your Trainer will be " +
                                      ed_Parent.ev.Trainer.Name
                                    : "";
                // A null start gives "No date set", and any other start uses day, full month name
                // and year. Unlike the time text, a minimum-value start is formatted rather than
                // replaced.
                var s_Date = ed_Parent.ev.Dates.FirstOrDefault().Start == null ? "No date set" : ed_Parent.ev.Dates.FirstOrDefault().Start.Value.ToString("d MMMM yyyy");
                var s_Subject = DataManager.Options.EventLabelText + " Booking - "
                              + HelperMethods.RemoveHtmlCodeFromString(ed_Parent.ev.Type.Name.ToString()
                                                                                .ConvertUnicode());
                try
                {
                    // Eleven placeholders in order: approver first name and surname, event label,
                    // event name, id, venue, date, time, needs text, organiser, trainer line.
                    var s_Body = string.Format("{0} {1} has approved you to go on the following {2}...\r\n                        {3} (EventId: {4})\r\n                        at {5}\r\n                        on {6}\r\n                        at {7}\r\n                        {8}\r\n                        Organiser: {9}\r\n                        {10}",
                                               DataManager.MultiUser.Firstname,
                                               DataManager.MultiUser.Surname,
                                               DataManager.Options.EventLabelText,
                                               HelperMethods.RemoveHtmlCodeFromString(ed_Parent.ev.Type.Name.ToString().ConvertUnicode()),
                                               ed_Parent.ev.Id,
                                               ed_Parent.ev.Venue.Name,
                                               s_Date,
                                               emailTime,
                                               !string.IsNullOrWhiteSpace(e_AdditionalNeeds.Text) ? "Additional needs: " + e_AdditionalNeeds.Text : "",
                                               ed_Parent.ev.Organiser.Firstname,
                                               s_Trainer);
                    try
                    {
                        var email = "";
                        var email_And_Or_Message = true;
                        // For a manager-directed notice, the email is taken from the picked
                        // manager found in the site or head-office lists, and the email flag is
                        // sent as false.
                        if (!bookingStaff)
                        {
                            //search for the line manager by kvp, to get their email - if they are not an HO manager
                            var mu_LineManager = ed_Parent.l_SiteManagers.FirstOrDefault(f => f.MultiUserId == kvp_Manager.Key);
                            if (mu_LineManager == null) mu_LineManager = ed_Parent.l_HOManagers.FirstOrDefault(f => f.MultiUserId == kvp_Manager.Key);

                            email                  = mu_LineManager.Email;
                            email_And_Or_Message = false;
                        }

                        // The recipient is the booked staff member when booking staff, otherwise
                        // the picked manager's id.
                        var mc_Send = new MessageConfiguration
                                      {
                                          Body          = s_Body,
                                          Subject       = s_Subject,
                                          ToMultiUserId = bookingStaff
                                                              ? mus_StaffDescendant.MultiUserId
                                                              : kvp_Manager.Key,
                                          Email         = email,
                                          EmailAddress  = email_And_Or_Message
                                      };
                        // Blocks until the message and mail call returns. Success shows the
                        // confirmation and resets the navigation the same way as the request path.
                        var (result, bool_Result) = Task.Run(async () =>
                                                        await DataManager.api
                                                                         .CallApiAsync<bool>
                                                                              ("v1/events/MessageAndMail",
                                                                               RequestMethod.POST, mc_Send))
                                                   .Result;
                        if (result)
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                                                           {
                                                               await DisplayAlert("Request sent",
                                                                                  "This booking has been made, and the staff member has been notified",
                                                                                  "OK");
                                                               var l = Application.Current.MainPage.Navigation
                                                                                  .NavigationStack.ToList();
                                                               foreach (var p in l)
                                                               {
                                                                   if (p is Events || p is EventDetails || p is EventRegister || p is DocumentsList || p is EventCancel || p is EventTrainerDates || p is GenericPopUp)
                                                                   {
                                                                       if (p != l.Last())
                                                                       {
                                                                           Application.Current.MainPage.Navigation
                                                                               .RemovePage(p);
                                                                       }
                                                                   }
                                                               }

                                                               await Application.Current.MainPage.Navigation
                                                                                  .PushAsync(new Events(DataManager));
                                                           });
                        }
                        else
                        {
                            DisplayAlert("Oops", "Something went wrong", "OK");
                        }
                    }
                    catch (Exception exception)
                    {
                        // Exceptions while sending are caught and their text kept in a local, so
                        // no alert is shown.
                        var error = exception.ToString();
                    }
                }
                catch (Exception exception)
                {
                    var error = exception.ToString();
                }
            });
        }
        else
        {
            Device.BeginInvokeOnMainThread(() =>
                                           {
                                               //something went wrong!
                                               btn_Submit.IsEnabled = true;
                                               btn_Cancel.IsEnabled = true;
                                               DisplayAlert("Oops",
                                                            "Something went wrong. Please try again",
                                                            "OK");
                                           });
        }
    }

    /// <summary>
    /// Looks up the picked text among the stored pairs. The "-- Please Select --" entry finds
    /// nothing and disables submit, and two managers with the same full name both resolve to the
    /// first one's id.
    /// </summary>
    private void P_LineManager_SelectedIndexChanged(object sender, EventArgs e)
    {
        var s_Manager = p_LineManager.Items[p_LineManager.SelectedIndex];
        kvp_Manager =  l_ManagerIds.FirstOrDefault(f => f.Value == s_Manager);
        if (kvp_Manager.Value != null)
        {
            btn_Submit.IsEnabled = true;
        }
        else
        {
            btn_Submit.IsEnabled = false;
        }
    }

    /// <summary>
    /// A tapped row becomes both the person object and the manager pair. The labels are rewritten,
    /// staff mode loads that person's latest note, and the list is hidden whatever the outcome.
    /// </summary>
    private void Lv_List_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        if (e.Item is MultiUserSummary)
        {
            mus_StaffDescendant = e.Item as MultiUserSummary;
            kvp_Manager = new KeyValuePair<int, string>(mus_StaffDescendant.MultiUserId,
                                                        mus_StaffDescendant.Firstname + " " + mus_StaffDescendant.Surname);
            lbl_LineManagerName.Text =
                    lbl_LineManagerName.Text.Substring(0,
                                                       lbl_LineManagerName.Text.IndexOf(":", StringComparison.CurrentCulture) + 2);
            lbl_LineManagerName.Text = lbl_LineManagerName.Text +
                                   mus_StaffDescendant.Firstname + " " +
                                   mus_StaffDescendant.Surname;
            if (i_PendingType == 1)
            {
                // The role label is cut back to "Line Manager Role: " before the position is
                // added, so repeated taps replace the role instead of appending to it. The colon
                // is at index 17, so 19 characters are kept.
                lbl_LineManagerRole.Text =
                        lbl_LineManagerRole.Text.Substring(0,
                                                           lbl_LineManagerRole.Text.IndexOf(":", StringComparison.CurrentCulture) + 2);
                lbl_LineManagerRole.Text += !string.IsNullOrWhiteSpace(mus_StaffDescendant.Position)
                                                ? mus_StaffDescendant.Position
                                                : "N/A";
            }

            lbl_LineManagerName.FontSize =
                    mus_StaffDescendant.Firstname.Length + mus_StaffDescendant.Surname.Length > 18 ? 16 : 18;
            // Any tapped person is accepted, with no further check before submit is enabled.
            btn_Submit.IsEnabled = true;
            if (i_PendingType == 2)
            {
                CallAdditionalNotesforUser(mus_StaffDescendant.MultiUserId);
            }
        }
        else
        {
            btn_Submit.IsEnabled = false;
        }

        lv_List.IsVisible = false;
    }

    /// <summary>
    /// Blocks on a GET for the person's saved notes. When there is at least one, the last note
    /// replaces the editor text on the main thread. Exceptions are caught without any alert.
    /// </summary>
    private void CallAdditionalNotesforUser(int MuId)
    {
        try
        {
            var (result, l_Notes) = Task.Run(async () =>
                                                 await DataManager.api
                                                    .CallApiAsync<List<GenericNotes>>
                                                     ($"v1/events/CallAdditionalNotesForUser?MuId={MuId}",
                                                      RequestMethod.GET)).Result;

            if (result)
            {
                if (l_Notes.Count > 0)
                {
                    // The text colour is left unchanged here, so a loaded note stays grey until
                    // the editor is first focused.
                    Device.BeginInvokeOnMainThread(() => { e_AdditionalNeeds.Text = l_Notes.LastOrDefault().Note; });
                }
            }
        }
        catch (Exception exception)
        {
            var error = exception.ToString();
        }
    }


    #endregion
}
