/*
 * Runs a multi-step picker that chooses who an appraisal form is assigned to: team members (mode
 * 1), then a manager (mode 2), then optionally a line manager (mode 3). Each step is a new
 * instance of the same page, pushed with the choices made so far. Typed text drives a delayed
 * search whose results fill a platform-specific picker, and each pick becomes a removable chip
 * whose ClassId stores the user id. The final step edits managers on an existing assignment,
 * starts the user's own appraisal, or creates a team allocation and fires a POST to an address
 * built from the reply, then returns to the appraisals page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using Bravatec.Core.Models.Api.Appraisal;
using Bravatec.Core.Models.Sql.Tables;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Shell.Classes;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Controls = Bravatec.Xamarin.Forms.Controls;
using Menu = Bravatec.Xamarin.Forms.Menu;
using Xamarin.Forms.Xaml;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// Selection state lives in the fl_Users chips rather than in a list field, so every step that
    /// needs ids reads them back from the chips' ClassId values.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class AppraisalSelection : ContentPage
    {
        /// <summary>
        /// Supplies the fonts, colours and sizes used throughout the layout, and the current user's
        /// MultiUserId that keeps the user out of their own search results.
        /// </summary>
        private DataManager dataManager;

        /// <summary>
        /// Only one of the two pickers is placed on screen, chosen by Device.RuntimePlatform; both
        /// share the same handlers, and GetUsers fills the ItemSource of whichever one matches the
        /// platform.
        /// </summary>
        private Forms.Controls.AutoCompletePickerAmended acp_RecipientPicker_ios;
        private Forms.Controls.AutoCompletePicker acp_RecipientPicker_android;
        /// <summary>
        /// Ids chosen on an earlier step and passed in; in modes 2 and 3 they are removed from
        /// search results and become the team sent with a new allocation, while mode 1 builds its
        /// list from the chips instead.
        /// </summary>
        private List<long> Employee_Ids;
        /// <summary>
        /// Manager chosen in mode 2 and handed to the mode 3 page that mode 2 pushes; when not null
        /// it is filtered out of search results, and mode 3 casts it to long, which throws into the
        /// click handler's catch if it is null.
        /// </summary>
        private long? Manager_Id;
        private long Appraisal_Id;
        /// <summary>
        /// 1 selects team members (many chips), 2 a manager and 3 a line manager (one chip each);
        /// it is also sent to the search API as TypeId and picks the label texts.
        /// </summary>
        private int Mode_Id;
        private bool LineManagerNeeded;
        private readonly Appraisal_Config_Visibility _appr;
        /// <summary>
        /// When true, the team allocation lets StartTeamAppraisal replace the picked team with
        /// every unassigned user the server returns.
        /// </summary>
        private bool Select_AllTeamMembers;
        /// <summary>
        /// Chooses the personal assignment path over the team allocation, and hides the signed-in
        /// user from the search list.
        /// </summary>
        private bool My_Appraisal;
        /// <summary>
        /// A value above zero means an assignment already exists, so the final step edits its
        /// managers through ChangeManagers instead of creating anything.
        /// </summary>
        private int AssignId;
        /// <summary>
        /// Kept as a field so OnAppearing can re-enable it; the click handler disables it while
        /// working.
        /// </summary>
        private Button btn_NextAction;
        private Label lbl_NonSelectedLabel;

        /// <summary>
        /// Clicking Next in mode 1, or in mode 2 with a line manager needed, pushes the next step
        /// and leaves this button disabled; re-enabling it here makes it usable again when the user
        /// comes back to this page.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (btn_NextAction != null) btn_NextAction.IsEnabled = true;
        }

        /// <summary>
        /// Latest search text of three or more characters; a delayed search only runs if its query
        /// still equals this value, so older keystrokes are dropped.
        /// </summary>
        private string s_SearchTerm = "";
        private Api api = new Api(null, null);

        /// <summary>
        /// Replaced by a configured layout in the constructor; its children are the chips built by
        /// DrawUser and are the only record of who is selected.
        /// </summary>
        private FlexLayout fl_Users = new FlexLayout();
        private string AppraisalsTerm_Singular = "";

        /// <summary>
        /// Only used for the background POST to the allocation trigger address in the click
        /// handler.
        /// </summary>
        private readonly HttpClient client = new HttpClient { };

        /// <summary>
        /// Builds the page once: row 0 holds the title, row 1 the search picker layered over a busy
        /// indicator and an empty-state label, row 2 the list of chosen users, and row 3 the Cancel
        /// and Next buttons side by side.
        /// </summary>
        public AppraisalSelection(DataManager dm, List<long> EmployeeIds, long? ManagerId, Appraisal_Config_Visibility appr, int Mode, string AppraisalsTermSingular, bool SelectAllTeamMembers, bool MyAppraisal, string ButtonText, int Assign_Id, bool HasLineManager)
        {
            dataManager = dm;
            Employee_Ids = EmployeeIds;
            Manager_Id = ManagerId == null ? null : ManagerId;
            Appraisal_Id = appr.AppraisalId;
            Mode_Id = Mode;
            LineManagerNeeded = HasLineManager;
            _appr = appr;
            AppraisalsTerm_Singular = AppraisalsTermSingular;
            Select_AllTeamMembers = SelectAllTeamMembers;
            My_Appraisal = MyAppraisal;
            AssignId = Assign_Id;

            NavigationPage.SetHasNavigationBar(this, true);
            // Only iOS shows a back button in the navigation bar; on other platforms the Cancel
            // button pops the page.
            NavigationPage.SetHasBackButton(this, Device.RuntimePlatform == Device.iOS);
            BackgroundColor = Color.White;

            // Two equal star columns give Cancel and Next half of the bottom row each, while the
            // other rows span both columns; the bottom row is 65 units high on iOS and 60
            // elsewhere.
            Grid grd_Wrapper = new Grid { ColumnSpacing = 0 };
            grd_Wrapper.RowDefinitions.Add(new RowDefinition
            { Height = new GridLength(1, GridUnitType.Auto) });
            grd_Wrapper.RowDefinitions.Add(new RowDefinition
            { Height = new GridLength(1, GridUnitType.Star) });
            grd_Wrapper.RowDefinitions.Add(new RowDefinition
            { Height = new GridLength(1, GridUnitType.Auto) });
            grd_Wrapper.RowDefinitions.Add(new RowDefinition
            { Height = new GridLength(Device.RuntimePlatform == Device.iOS ? 65 : 60, GridUnitType.Absolute) });

            grd_Wrapper.ColumnDefinitions.Add(new ColumnDefinition
            { Width = new GridLength(1, GridUnitType.Star) });
            grd_Wrapper.ColumnDefinitions.Add(new ColumnDefinition
            { Width = new GridLength(1, GridUnitType.Star) });

            Label lbl_Title = new Label { Text = "", FontSize = dataManager.Options.LargeTextSize, FontFamily = dm.Options.TextFamilyBold, Margin = new Thickness(20, 15), TextColor = Color.FromHex("3F3D56") };
            grd_Wrapper.Children.Add(lbl_Title, 0, 2, 0, 1);

            Grid grd_Recipients = new Grid
            {
                Padding = new Thickness(5, 10),
                BackgroundColor = Color.FromHex("F9F9FA"),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            // iOS uses the amended picker type set up through its constructor, while other
            // platforms use the plain picker set up through properties; both show the same
            // placeholder text.
            acp_RecipientPicker_ios = new Forms.Controls.AutoCompletePickerAmended(dm.Options, true, null, "Start typing a name");
            acp_RecipientPicker_ios.TextChanged += Acp_RecipientPicker_TextChanged;
            acp_RecipientPicker_ios.ItemSelected += Acp_RecipientPicker_ItemSelected;

            acp_RecipientPicker_android = new Forms.Controls.AutoCompletePicker
            {
                EntryPlaceHolder = "Start typing a name",
                AutomationId = "acc_AppraisalSelectionName",
                VerticalOptions = LayoutOptions.Start
            };
            acp_RecipientPicker_android.TextChanged += Acp_RecipientPicker_TextChanged;
            acp_RecipientPicker_android.ItemSelected += Acp_RecipientPicker_ItemSelected;

            ai_Recipient = new ActivityIndicator { Color = dataManager.Options.ActivityIndicatorColor, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, IsVisible = false, IsRunning = false };

            if (Device.RuntimePlatform == Device.iOS)
            {
                grd_Recipients.Children.Add(acp_RecipientPicker_ios);
            }
            else
            {
                grd_Recipients.Children.Add(acp_RecipientPicker_android);
            }

            // The busy indicator, the empty-state label and the picker grid all occupy row 1
            // across both columns; the picker grid is added last, so it is layered above the other
            // two.
            grd_Wrapper.Children.Add(ai_Recipient, 0, 2, 1, 2);

            //No searched users added
            lbl_NonSelectedLabel = new Label { Text = "", FontSize = dataManager.Options.SecondaryTextSize, FontFamily = dm.Options.TextFamily, Margin = new Thickness(5), TextColor = Color.FromHex("3F3D56"), VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center };
            grd_Wrapper.Children.Add(lbl_NonSelectedLabel, 0, 2, 1, 2);


            grd_Wrapper.Children.Add(grd_Recipients, 0, 2, 1, 2);

            StackLayout stk_List = new StackLayout
            {
                Padding = new Thickness(5, 10),
                MinimumHeightRequest = 80,
                BackgroundColor = Color.FromHex("F9F9FA"),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };


            Label lbl_PersonTitle = new Label
            {
                FontFamily = dataManager.Options.TextFamily,
                FontSize = dataManager.Options.SecondaryTextSize,
                Margin = new Thickness(10),
                TextColor = dataManager.Options.DarkText
            };

            // Mode picks the title prefix and both label texts; a mode other than 1, 2 or 3 leaves
            // them empty, so the title shows only the form's title.
            switch (Mode)
            {
                case 1:
                    lbl_Title.Text = "Select Team Member(s) - ";
                    lbl_PersonTitle.Text = "Selected Team Member(s):";
                    lbl_NonSelectedLabel.Text = "You haven't selected any team members yet";
                    break;
                case 2:
                    lbl_Title.Text = "Select Manager - ";
                    lbl_PersonTitle.Text = "Selected Manager:";
                    lbl_NonSelectedLabel.Text = "You haven't selected a Manager yet";
                    break;
                case 3:
                    lbl_Title.Text = "Select Line Manager - ";
                    lbl_PersonTitle.Text = "Selected Line Manager:";
                    lbl_NonSelectedLabel.Text = "You haven't selected a Line Manager yet";
                    break;
            }

            lbl_Title.Text += appr.Title;

            stk_List.Children.Add(lbl_PersonTitle);

            // Chips stack top to bottom and wrap into a new column when the height runs out, all
            // aligned to the start.
            fl_Users = new FlexLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                Direction = FlexDirection.Column,
                Wrap = FlexWrap.Wrap,
                JustifyContent = FlexJustify.Start,
                AlignItems = FlexAlignItems.Start,
                AlignContent = FlexAlignContent.Start
            };

            stk_List.Children.Add(fl_Users);

            grd_Wrapper.Children.Add(stk_List, 0, 2, 2, 3);

            //Buttons
            Button btn_Cancel = new Button
            {
                BackgroundColor = dm.Options.LightGrey,
                HeightRequest = 50,
                BorderColor = dm.Options.LightGrey,
                FontFamily = dm.Options.TextFamily,
                BorderWidth = 0,
                CornerRadius = 5,
                Text = "Cancel",
                TextColor = dm.Options.DarkerGrey,
                Margin = new Thickness(5, 5, 5, Device.RuntimePlatform == Device.iOS ? 15 : 5),
                FontSize = dm.Options.SecondaryTextSize
            };

            grd_Wrapper.Children.Add(btn_Cancel, 0, 1, 3, 4);

            // Cancel only leaves this step; choices made on earlier steps stay on their own pages
            // lower in the stack.
            btn_Cancel.Clicked += delegate
            {
                Navigation.PopAsync();
            };

            btn_NextAction = new Button
            {
                BackgroundColor = dm.Options.ButtonBackground,
                HeightRequest = 50,
                BorderColor = dm.Options.ButtonBackground,
                FontFamily = dm.Options.TextFamily,
                BorderWidth = 0,
                CornerRadius = 5,
                TextColor = dm.Options.ButtonText,
                Margin = new Thickness(5, 5, 5, Device.RuntimePlatform == Device.iOS ? 10 : 5),
                FontSize = dm.Options.SecondaryTextSize
            };

            // Caller-supplied label: mode 1 passes Next to mode 2 when a line manager is still to
            // come, otherwise Start followed by the singular term.
            btn_NextAction.Text = ButtonText;

            grd_Wrapper.Children.Add(btn_NextAction, 1, 2, 3, 4);

            btn_NextAction.Clicked += Btn_NextAction_Clicked;

            Content = grd_Wrapper;
        }

        private bool SelectedRecipient;
        private ActivityIndicator ai_Recipient;

        /// <summary>
        /// Adds the picked result as a chip and refuses a user already shown; in modes 2 and 3 a
        /// new pick replaces the old one, so those steps hold at most one chip.
        /// </summary>
        private async void Acp_RecipientPicker_ItemSelected(object sender, Forms.Controls.AutoCompleteItemSelectedEventArgs e)
        {
            SelectedRecipient = true;
            string recName = e.Text;

            // Result text is built in GetUsers as the name, then an optional ' - (position)' and '
            // - (site)'; cutting at the first '- (' keeps only the name, e.g. 'First Last - (Role)
            // - (Site)' becomes 'First Last ' with its trailing space.
            if (recName.Contains("- ("))
            {
                recName = recName.Substring(0, recName.IndexOf("- ("));
            }

            // Every child is a Grid from DrawUser, so the cast holds; matching on ClassId, which
            // stores the id, is what detects a duplicate.
            foreach (Grid grd in fl_Users.Children.Cast<Grid>())
            {
                if (grd.ClassId == e.Id.ToString())
                {
                    if (Mode_Id == 1)
                    {
                        SelectedRecipient = false;
                    }
                    await DisplayAlert("Oops", "User already selected", "OK");
                    return;
                }
            }

            if (Mode_Id == 2 || Mode_Id == 3)
            {
                fl_Users.Children.Clear();
            }

            fl_Users.Children.Add(DrawUser(recName, e.Id));

            btn_NextAction.IsEnabled = true;

            // The empty-state label shares row 1 with the picker, so it is hidden once a chip
            // exists and shown again by RemoveUser_Tapped when the last one goes.
            lbl_NonSelectedLabel.IsVisible = false;

            Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
            {
                if (Mode_Id == 1)
                {
                    SelectedRecipient = false;
                }
                return false;
            });


        }

        /// <summary>
        /// Builds a rounded chip: a 40-unit row with the name in an auto-width column and an X in a
        /// 25-unit column, over one background box; the grid's ClassId carries the id read by the
        /// duplicate check and the Next handler.
        /// </summary>
        private Grid DrawUser(string Text, int Muid)
        {
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += RemoveUser_Tapped;

            Grid grd_Wrapper = new Grid { Margin = new Thickness(5, 5), ClassId = Muid.ToString() };

            grd_Wrapper.RowDefinitions.Add(new RowDefinition
            { Height = new GridLength(40, GridUnitType.Absolute) });

            grd_Wrapper.ColumnDefinitions.Add(new ColumnDefinition
            { Width = new GridLength(1, GridUnitType.Auto) });
            grd_Wrapper.ColumnDefinitions.Add(new ColumnDefinition
            { Width = new GridLength(25, GridUnitType.Absolute) });

            BoxView bx_TaskFocus = new BoxView { Color = Color.FromHex("20083F"), CornerRadius = 20, AutomationId = "Appraisal_Assign_User" };
            grd_Wrapper.Children.Add(bx_TaskFocus, 0, 2, 0, 1);

            grd_Wrapper.Children.Add(new Label { Text = Text, MaxLines = 1, FontFamily = dataManager.Options.TextFamily, FontSize = dataManager.Options.SecondaryTextSize, TextColor = Color.White, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, Margin = new Thickness(15, 0), ClassId = Muid.ToString(), LineBreakMode = LineBreakMode.TailTruncation }, 0, 0);
            grd_Wrapper.Children.Add(new Label { Text = "X", MaxLines = 1, FontFamily = dataManager.Options.TextFamily, FontSize = dataManager.Options.SecondaryTextSize, TextColor = Color.White, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Start, Margin = new Thickness(0, 0) }, 1, 0);

            // The tap recognizer sits on the whole chip, so tapping the name removes it just as
            // tapping the X does.
            grd_Wrapper.GestureRecognizers.Add(tapGestureRecognizer);
            return grd_Wrapper;
        }

        /// <summary>
        /// Sender is the chip grid because the recognizer is attached to it; Next stays enabled
        /// after the last chip goes, but its own empty check stops it from going on.
        /// </summary>
        protected void RemoveUser_Tapped(object sender, EventArgs e)
        {
            Grid grd_Wrapper = sender as Grid;
            fl_Users.Children.Remove(grd_Wrapper);

            SelectedRecipient = false;

            if (fl_Users.Children.Count == 0)
            {
                lbl_NonSelectedLabel.IsVisible = true;
            }
        }

        /// <summary>
        /// Checks for at least one chip, disables the button, then acts by mode; paths that
        /// navigate away leave it disabled, failure paths re-enable it, and any exception reaches
        /// the final catch, which also re-enables it.
        /// </summary>
        private async void Btn_NextAction_Clicked(object sender, System.EventArgs e)
        {
            Button btn = (Button)sender;

            if (fl_Users.Children.Count == 0)
            {
                await DisplayAlert("Warning", "Search for users in order to assign the appraisal", "OK");
                return;
            }

            btn.IsEnabled = false;
            try
            {
                AppraisalRequest req = new AppraisalRequest { Id = (int)Appraisal_Id };

                string Text = "";

                switch (Mode_Id)
                {
                    case 1:
                        List<long> Empids = new List<long>();

                        // Chip ClassIds parse back into the chosen employee ids in the order they
                        // were added, and travel to the mode 2 page as its Employee_Ids.
                        Empids = fl_Users.Children.Select(s => long.Parse(((Grid)s).ClassId)).ToList();

                        Text = LineManagerNeeded ? "Next" : "Start " + AppraisalsTerm_Singular;

                        // Manager is passed as null because none is chosen yet; the other settings
                        // move forward unchanged so a later step can submit them.
                        await Application.Current.MainPage.Navigation.PushAsync(new AppraisalSelection(dataManager, Empids, null, _appr, 2, AppraisalsTerm_Singular, Select_AllTeamMembers, My_Appraisal, Text, AssignId, LineManagerNeeded));
                        break;
                    case 2:
                        long SelectedManagerId = 0;

                        // Mode 2 holds at most one chip, so the first id is the manager; the empty
                        // check above guarantees there is one.
                        SelectedManagerId = fl_Users.Children.Select(s => Int64.Parse(((Grid)s).ClassId)).FirstOrDefault();

                        // With a line manager still to choose, the manager id goes forward as
                        // Manager_Id of the mode 3 page and nothing is sent yet.
                        if (LineManagerNeeded)
                        {
                            Text = "Start " + AppraisalsTerm_Singular;

                            await Application.Current.MainPage.Navigation.PushAsync(new AppraisalSelection(dataManager, Employee_Ids, SelectedManagerId, _appr, 3, AppraisalsTerm_Singular, Select_AllTeamMembers, My_Appraisal, Text, AssignId, LineManagerNeeded));
                            break;
                        }

                        req.Managers = new List<SelectionConfig> {new SelectionConfig
                            {
                                Id = SelectedManagerId
                            }
                        };

                        // Personal path: edit an existing assignment's manager when AssignId is
                        // set, otherwise start a new one through StartMyAppraisal, whose empty
                        // return means failure.
                        if (My_Appraisal)
                        {
                            if (AssignId > 0)
                            {
                                // Only the manager is passed, so ChangeManagers leaves the stored
                                // line manager as it was.
                                bool change = ChangeManagers((int)_appr.AppraisalId, AssignId, (int)SelectedManagerId);
                                if (change)
                                {
                                    await DisplayAlert("Manager Changed", "The Manager has been updated.", "OK");
                                    NavigateBackToAppraisalHomeScreen();
                                    break;
                                }
                                else
                                {
                                    await DisplayAlert("Error", "We've been unable to change the Manager", "OK");
                                    btn.IsEnabled = true;
                                    break;
                                }
                            }

                            string status = StartMyAppraisal(req);
                            if (status.Length > 0)
                            {
                                // Status is lowercased before comparing, so 'Awaiting Employee'
                                // and 'awaiting employee' both pick the scheduling message; any
                                // other non-empty status picks the message saying the manager was
                                // notified.
                                string msg = status.ToLower() != "awaiting employee" && status.ToLower() != "awaiting both" ? "We've assigned your " + _appr.Title + " form. This form starts with your Manager so we've notified them." : "Updated assigns list may take a moment to update whilst the assignments are scheduled.";
                                await DisplayAlert("Success", msg, "OK");
                                NavigateBackToAppraisalHomeScreen();
                                break;
                            }
                            else
                            {
                                await DisplayAlert("Error", "Something went wrong", "OK");
                                btn.IsEnabled = true;
                            }
                        }
                        else
                        {
                            if (AssignId > 0)
                            {
                                bool change = ChangeManagers((int)_appr.AppraisalId, AssignId, (int)SelectedManagerId);
                                if (change)
                                {
                                    await DisplayAlert("Manager Changed", "The Manager has been updated.", "OK");
                                    NavigateBackToAppraisalHomeScreen();
                                    break;
                                } else
                                {
                                    await DisplayAlert("Error", "We've been unable to change the Manager", "OK");
                                    btn.IsEnabled = true;
                                    break;
                                }
                            }

                            // Team path: the ids from mode 1 form the team, which
                            // StartTeamAppraisal may swap for all unassigned users when
                            // AllUnassigned is set.
                            req.AllUnassigned = Select_AllTeamMembers;
                            req.Team = new List<SelectionConfig>();
                            Employee_Ids.ForEach(em => { req.Team.Add(new SelectionConfig { Id = em }); });
                            // The result is a trigger address on success, empty when nothing was
                            // allocated, or an exception message, hence the permissions check
                            // before treating it as an address; a message that is not an absolute
                            // URI makes the Uri constructor throw into the outer catch.
                            string Url = StartTeamAppraisal(req);
                            if (Url.Length > 0)
                            {
                                if (Url.ToLower().Contains("user does not have permissions"))
                                {
                                    await DisplayAlert("Error", "You do not have permission to assign appraisals", "OK");
                                    btn.IsEnabled = true;
                                    break;
                                }

                                Uri myuri = new Uri(Url);

                                var requestHTTP = new HttpRequestMessage { RequestUri = myuri };
                                requestHTTP.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                                requestHTTP.Method = HttpMethod.Post;

                                // The trigger POST runs on a background task that is not awaited,
                                // so the success alert and navigation follow at once whatever the
                                // POST returns.
                                System.Threading.Tasks.Task.Run(async () =>
                                {
                                    var resp = await client.SendAsync(requestHTTP);
                                    var status = resp.StatusCode;
                                });

                                // Singular or plural comes from the ids picked in mode 1, e.g. 1
                                // gives 'Team Member' and 3 give 'Team Members', even when the
                                // team was replaced by all unassigned users.
                                string oTeam = Employee_Ids.Count > 1 ? "Team Members" : "Team Member";

                                await DisplayAlert("Appraisal assigned", "We've scheduled the assignment of the " + _appr.Title + " form to your selected " + oTeam + ". Once assigned the selected " + oTeam + " and/or Manager will be notified.", "OK");
                                NavigateBackToAppraisalHomeScreen();
                                break;

                            }
                            else
                            {
                                await DisplayAlert("Error", "Something went wrong", "OK");
                                btn.IsEnabled = true;
                            }
                        }
                        break;
                    case 3:

                        // Mode 3 sends the manager carried over from mode 2; if Manager_Id is null
                        // the cast throws and the catch shows the generic error.
                        req.Managers = new List<SelectionConfig>
                        {
                            new SelectionConfig
                            {
                                Id = (long)Manager_Id
                            }
                        };

                        // The single chip gives the line manager, narrowed to int to fit the
                        // request's LineManagerId.
                        long? LineManagerId = fl_Users.Children.Select(s => Int64.Parse(((Grid)s).ClassId)).FirstOrDefault();

                        req.LineManagerId = (int)LineManagerId;

                        if (My_Appraisal)
                        {
                            if (AssignId > 0)
                            {
                                // Both ids are passed, so ChangeManagers overwrites the manager
                                // and the line manager on the existing assignment.
                                bool change = ChangeManagers((int)_appr.AppraisalId, AssignId, (int?)Manager_Id, req.LineManagerId);
                                if (change)
                                {
                                    await DisplayAlert("Manager Changed", "The Manager has been updated.", "OK");
                                    NavigateBackToAppraisalHomeScreen();
                                    break;
                                }
                                else
                                {
                                    await DisplayAlert("Error", "We've been unable to change the Manager", "OK");
                                    btn.IsEnabled = true;
                                    break;
                                }
                            }

                            string status = StartMyAppraisal(req);
                            if (status.Length > 0)
                            {
                                string msg = status != "awaiting employee" && status != "awaiting both" ? "We've assigned your " + _appr.Title + " form. This form starts with your Manager so we've notified them." : "Updated assigns list may take a moment to update whilst the assignments are scheduled.";
                                await DisplayAlert("Success", msg, "OK");
                                NavigateBackToAppraisalHomeScreen();
                                break;
                            }
                            else
                            {
                                await DisplayAlert("Error", "Something went wrong", "OK");
                                btn.IsEnabled = true;
                            }
                        }
                        else
                        {
                            if (AssignId > 0)
                            {
                                bool change = ChangeManagers((int)_appr.AppraisalId, AssignId, (int?)Manager_Id, req.LineManagerId);
                                if (change)
                                {
                                    await DisplayAlert("Manager Changed", "The Manager has been updated.", "OK");
                                    NavigateBackToAppraisalHomeScreen();
                                    break;
                                }
                                else
                                {
                                    await DisplayAlert("Error", "We've been unable to change the Manager", "OK");
                                    btn.IsEnabled = true;
                                    break;
                                }
                            }

                            // Same team allocation as in mode 2, now with LineManagerId set, which
                            // StartTeamAppraisal sends as the sign-off manager.
                            req.AllUnassigned = Select_AllTeamMembers;
                            req.Team = new List<SelectionConfig>();
                            Employee_Ids.ForEach(em => { req.Team.Add(new SelectionConfig { Id = em }); });
                            string Url = StartTeamAppraisal(req);
                            if (Url.Length > 0)
                            {
                                if (Url.ToLower().Contains("user does not have permissions"))
                                {
                                    await DisplayAlert("Error", "You do not have permission to assign appraisals", "OK");
                                    btn.IsEnabled = true;
                                    break;
                                }

                                Uri myuri = new Uri(Url);

                                var requestHTTP = new HttpRequestMessage { RequestUri = myuri };
                                requestHTTP.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                                requestHTTP.Method = HttpMethod.Post;

                                System.Threading.Tasks.Task.Run(async () =>
                                {
                                    var resp = await client.SendAsync(requestHTTP);
                                    var status = resp.StatusCode;
                                });

                                string oTeam = Employee_Ids.Count > 1 ? "Team Members" : "Team Member";

                                await DisplayAlert("Appraisal assigned", "We've scheduled the assignment of the " + _appr.Title + " form to your selected " + oTeam + ". Once assigned the selected " + oTeam + " and/or Manager will be notified.", "OK");
                                NavigateBackToAppraisalHomeScreen();
                                break;

                            }
                            else
                            {
                                await DisplayAlert("Error", "Something went wrong", "OK");
                                btn.IsEnabled = true;
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception from parsing, casting, the blocking API helpers or navigation ends
                // here and makes the button usable again.
                btn.IsEnabled = true;
                await DisplayAlert("Oops", "Something went wrong", "OK");
            }


        }

        /// <summary>
        /// Trims the navigation stack down to the last Menu page and pushes a fresh appraisals page
        /// on top; any exception while doing so falls back to popping to the root. Callers do not
        /// await it, so their following break runs while this is still under way.
        /// </summary>
        private async void NavigateBackToAppraisalHomeScreen()
        {
            try
            {
                // When no Menu page is in the stack, Page is null and every page, the root
                // included, is offered for removal.
                Forms.Menu.Menu Page = (Forms.Menu.Menu)Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault(t => t is Forms.Menu.Menu);

                // Reverse copies the stack before the loop, so removing pages while iterating does
                // not disturb the walk from the top page down.
                Application.Current.MainPage.Navigation.NavigationStack.Reverse().ForEach(f =>
                {
                    if (f != Page) Application.Current.MainPage.Navigation.RemovePage(f);
                });

                await this.Navigation.PushAsync(new AppraisalsPage(dataManager));
            }
            catch
            {
                await this.Navigation.PopToRootAsync();
            }
        }

        /// <summary>
        /// Only text longer than two characters searches, e.g. 'ab' does nothing while 'abc'
        /// records the term and schedules a search; shorter text leaves the current results as they
        /// are.
        /// </summary>
        private void Acp_RecipientPicker_TextChanged(object sender, Forms.Controls.AutoCompleteTextChangedEventArgs e)
        {
            if (e.NewTextValue.Length > 2)
            {
                s_SearchTerm = e.NewTextValue;
                GetUsers(e.NewTextValue);
            }
        }

        /// <summary>
        /// Debounces the search: each call waits 200 ms and then searches only if its query is
        /// still the newest term, otherwise it clears the results. For example, 'abc' at 0 ms and
        /// 'abcd' at 100 ms give a clear at 200 ms and a single search for 'abcd' at 300 ms.
        /// </summary>
        private async void GetUsers(string query)
        {
            Device.StartTimer(TimeSpan.FromMilliseconds(200), () =>
            {
                // The timer callback runs its work on the main thread because it changes the
                // indicator and the picker, and returning false below makes the timer fire only
                // once.
                Device.BeginInvokeOnMainThread(async () =>
                {
                try
                {
                    if (query == s_SearchTerm)
                    {
                        ai_Recipient.IsRunning = true;
                        ai_Recipient.IsVisible = true;

                        // The search is awaited without blocking the main thread. Any
                        // failure, including a null result, lands in the catch below.
                        var result = await api.CallApiAsync<List<Core.Models.Api.Admin.SearchResultEmployee>>($"/v2/appraisals/Start/Search/{Appraisal_Id}?TypeId={Mode_Id}&searchTerm={s_SearchTerm}");


                        // Item1 flags success and Item2 holds the matching employees.
                        bool success = result.Item1;
                        List<Core.Models.Api.Admin.SearchResultEmployee> recipients = result.Item2;

                        if (success)
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                ai_Recipient.IsRunning = false;
                                ai_Recipient.IsVisible = false;

                                Dictionary<int, string> dict_Recipients = new Dictionary<int, string>();

                                // Filters drop the signed-in user on the personal path, the
                                // manager already chosen, and, in modes 2 and 3, the team members
                                // being appraised.
                                if (My_Appraisal) recipients = recipients.Where(w => w.Id != dataManager.MultiUser.MultiUserId).ToList();
                                if (Manager_Id != null) recipients = recipients.Where(w => w.Id != Manager_Id).ToList();
                                if (Mode_Id == 2 || Mode_Id == 3) recipients = recipients.Where(w => !Employee_Ids.Contains(w.Id)).ToList();

                                // Keeps the first entry per Id, because the dictionary below is
                                // keyed by Id and Add would throw on a repeated key.
                                recipients = recipients.GroupBy(g => g.Id).Select(s => s.First()).ToList();

                                // Only the first five results are shown, each labelled as the name
                                // plus an optional ' - (position)' and ' - (site)', the form that
                                // ItemSelected cuts back to the name.
                                foreach (var rec in recipients.Take(5))
                                {
                                    dict_Recipients.Add(rec.Id, rec.Firstname + " " + rec.Surname + (!string.IsNullOrWhiteSpace(rec.Position) ? " - (" + rec.Position + ")" : "") + (!string.IsNullOrWhiteSpace(rec.SiteName) ? " - (" + rec.SiteName + ")" : ""));
                                }

                                // An empty filtered list shows a single 'No match found' entry
                                // under key -1; the indicator was just stopped, so this check
                                // passes whenever the list is empty.
                                if (recipients.Count == 0 && ai_Recipient.IsRunning == false)
                                {
                                    dict_Recipients.Add(-1, "No match found");
                                }

                                if (Device.RuntimePlatform == Device.iOS)
                                {
                                    acp_RecipientPicker_ios.ItemSource = dict_Recipients;
                                }
                                else
                                {
                                    acp_RecipientPicker_android.ItemSource = dict_Recipients;
                                }
                            });

                        }
                    }
                    else
                    {
                        // A stale query clears the picker's items instead of searching.
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            acp_RecipientPicker_ios.ItemSource = null;
                        }
                        else
                        {
                            acp_RecipientPicker_android.ItemSource = null;
                        }
                    }
                }
                catch
                {
                    // Any failure stops the indicator and shows an alert that is not awaited.
                    ai_Recipient.IsRunning = false;
                    ai_Recipient.IsVisible = false;

                    DisplayAlert("Oops", "Unable to retrieve users", "OK");
                }
                });

                return false;
            });
        }

        /// <summary>
        /// Assigns the appraisal to the signed-in user with the first listed manager and, when set,
        /// the line manager as sign-off manager. It blocks on the API call and returns the new
        /// assignment's status, or an empty string on any failure, which callers treat as an error.
        /// </summary>
        private string StartMyAppraisal(AppraisalRequest request)
        {
            try
            {
                Allocation_Request Areq = new Allocation_Request { managerUsers = new long[] { request.Managers[0].Id } };
                if (request.LineManagerId.HasValue)
                {
                    Areq.signOffManagerUsers = new long[] { (long)request.LineManagerId };
                }

                // Task.Run with .Result waits synchronously, so the calling handler's thread is
                // held until the server replies.
                var resparray = System.Threading.Tasks.Task.Run(async () => await api.CallApiAsync<AppraisalAssign>($"/v2/appraisals/assign/{request.Id}", RequestMethod.POST, Areq)).Result;
                bool complete = resparray.Item1;
                var Appr = resparray.Item2;

                if (complete && Appr != null) return Appr.AppraisalStatus;
                return "";
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// Creates the team allocation and returns a trigger address built from the server's reply.
        /// It returns an empty string when the managers or the team are missing or no value comes
        /// back, and the exception's message on failure, which the caller inspects for a
        /// permissions phrase.
        /// </summary>
        private string StartTeamAppraisal(AppraisalRequest request)
        {
            try
            {
                // With AllUnassigned the picked team is swapped for every unassigned user the
                // configuration call returns, each with TypeId 1; if none come back, the picked
                // team stays.
                if (request.AllUnassigned)
                {
                    var resparray = System.Threading.Tasks.Task.Run(async () => await api.CallApiAsync<Core.Models.Api.Appraisal.AssignedConfiguration>($"/v2/appraisals/configuration/unassigned/all/{request.Id}/{request.UnassignedCount}")).Result;
                    var unassigned = resparray.Item2;

                    if (unassigned != null && unassigned.ConfigItem.Any())
                    {
                        List<int> userIds = unassigned.ConfigItem.Select(s => s.MultiUserId).ToList();

                        request.Team = new List<SelectionConfig>();
                        userIds.ForEach(s =>
                        {
                            request.Team.Add(new SelectionConfig { Id = s, TypeId = 1 });
                        });
                    }
                }

                // Both a manager and at least one team member are needed; otherwise nothing is
                // posted and the caller shows an error.
                if (request.Managers != null && request.Managers.Any() && request.Team != null && request.Team.Any())
                {
                    // allowDuplicates is sent as true with every allocation made here.
                    Allocation_Request ar = new Allocation_Request { managerUsers = request.Managers.Select(s => s.Id).ToArray(), staffUsers = request.Team.Select(s => s.Id).ToArray(), allowDuplicates = true };

                    if (request.LineManagerId.HasValue)
                    {
                        ar.signOffManagerUsers = new long[] { (long)request.LineManagerId };
                    }

                    var restValue = System.Threading.Tasks.Task.Run(async () => await api.CallApiAsync<Newtonsoft.Json.Linq.JValue>($"/v2/appraisals/{request.Id}/allocation", RequestMethod.POST, ar)).Result;

                    if (restValue.Item2 != null)
                    {
                        var val = restValue.Item2;

                        // The returned value's text becomes the last path segment of the trigger
                        // address that the caller then posts to.
                        return "https://webhooks.example/api/allocation/trigger/" + val.Value.ToString();
                    }
                    return "";
                }

                return "";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// This reads the assignment, overwrites only the ids that are passed in, and sends it back
        /// with PUT. It returns true only when an allocation is found and the PUT succeeds.
        /// </summary>
        private bool ChangeManagers(int Id, int AssignId, int? NewManagerMuid = null, int? NewLineManagerMuid = null)
        {
            try
            {
                var resparray = System.Threading.Tasks.Task.Run(async () => await api.CallApiAsync<Resultset>($"/v2/appraisals/{Id}/allocation/{AssignId}")).Result;
                var result = resparray.Item2;

                if (result != null && result.Items != null && result.Items.Any())
                {
                    List<Core.Models.Api.Appraisal.Allocation> allocations = new List<Core.Models.Api.Appraisal.Allocation>();

                    // Only the first item is changed; a failed cast or any API exception ends in
                    // the catch and returns false.
                    var allo = (Core.Models.Api.Appraisal.Allocation)result.Items.FirstOrDefault();

                    if (allo != null)
                    {

                        // Mode 2 passes only a manager, so the line manager is kept; mode 3 passes
                        // both.
                        if (NewManagerMuid != null) allo.ManagerId = NewManagerMuid == null ? default : (long?)NewManagerMuid;
                        if (NewLineManagerMuid != null) allo.LineManagerId = NewLineManagerMuid == null ? default : (long?)NewLineManagerMuid;

                        allocations.Add(allo);
                        // The PUT endpoint takes a list, so the single allocation is wrapped in
                        // one.
                        var resppost = System.Threading.Tasks.Task.Run(async () => await api.CallApiAsync<Resultset>($"/v2/appraisals/{Id}/allocation", RequestMethod.PUT, allocations)).Result;

                        return resppost.Item1;
                    }

                    else return false;
                }
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
