/*
 * Builds a team-picker page that lists the site's staff with their quiz point totals and lets the
 * user tick team members, filter by name and confirm. Loading runs off the UI thread as one chain:
 * GetTeamLeaders, then GetMultiUsersAtSite, which builds the rows in DrawListView, then
 * GetProfilePictures, which patches the row pictures. Confirming first deletes links for members
 * no longer ticked, then adds new members one at a time through CreateGenericLink. Each change is
 * recorded in the parent page's l_UpdateListVew before the page closes. l_TeamStaff is the shared
 * state: the list shows its row objects, so switch changes land there and are read back on
 * confirm.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class QuizTeam : MenuContainerPage
    {
        DataManager dataManager;      
        Grid mainGrid;
        /// <summary>
        /// RetainElement keeps one cell per item instead of recycling cells.
        /// </summary>
        ListView lv_Staff = new ListView(ListViewCachingStrategy.RetainElement);
        ActivityIndicator ai_Loader;
        Generic_Configuration g_Team;
        QuizTeamDetails parent;
        Entry e_Search;
        Label lbl_NoResults;
        Button btn_Confirm,btn_Clear;

        List<PointsTotal> l_UserPoints = new List<PointsTotal>();
        /// <summary>
        /// Every row DrawListView builds. The rows shown in lv_Staff are these same objects, so
        /// TeamMember values set through the rows are what HandleTeamMemberSwitch and the confirm
        /// step read.
        /// </summary>
        List<TeamMembers> l_TeamStaff = new List<TeamMembers>();
        /// <summary>
        /// Queue of ticked users not yet linked. CreateGenericLink works on index 0 and removes
        /// each entry once its link is created.
        /// </summary>
        List<TeamMembers> l_TempList = new List<TeamMembers>();
        /// <summary>
        /// Team links across all teams, used to tell whether a user already belongs to some team.
        /// </summary>
        List<GenericLink> l_AllPartOfATeam = new List<GenericLink>();
        List<GenericLeaguePointTable> l_PointsTallys = new List<GenericLeaguePointTable>();
        List<MultiUserSummaryProfile> l_Summary = new List<MultiUserSummaryProfile>();
        List<Generic_Configuration> l_TeamLeaders = new List<Generic_Configuration>();
        /// <summary>
        /// Snapshot of l_TeamStaff taken on each filter, so the search runs over a copy.
        /// </summary>
        List<TeamMembers> l_FilterMembers = new List<TeamMembers>();

        /// <summary>
        /// Read once, when the page object is created, from the main page's current width.
        /// </summary>
        bool smallScreen = (Application.Current.MainPage.Width < 325);//For people with iPhone 5 or older

        /// <summary>
        /// g_UserGroup is the team that new members join, since its Id goes into AddTeamMember.
        /// p_QTD receives every link added or removed.
        /// </summary>
        public QuizTeam(DataManager dataManager, Generic_Configuration g_UserGroup, QuizTeamDetails p_QTD) : base(false)
        {
            this.dataManager = dataManager;
            ai_Loader = new ActivityIndicator() {Color = dataManager.Options.ActivityIndicatorColor, IsVisible = true, IsRunning = true, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            parent = p_QTD;

            Title = "Choose Team";
            g_Team = g_UserGroup;
            // The navigation bar is shown only on iOS.
            NavigationPage.SetHasNavigationBar(this, Device.RuntimePlatform == "iOS");
            BackgroundColor = dataManager.Options.QuizPrimaryBGColor;

            mainGrid = new Grid()
            {
                BackgroundColor = dataManager.Options.PageBackground,
                ColumnSpacing = 0,
                RowSpacing = 0,
            };
            // Three rows: a 60-unit search bar, the list filling the rest, and a 60-unit strip for
            // the confirm button.
            mainGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(60, GridUnitType.Absolute) });
            mainGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            mainGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(60, GridUnitType.Absolute) });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // The search box keeps a right margin of 50, so the 40-wide clear button aligned to
            // the end of the same cell sits beside the text. The box starts disabled, and
            // DrawListView enables it once rows exist.
            var searchGrid = new Grid
            {
                Padding = 0,
                Margin = 0,
                Children =
                {
                    (e_Search = new Entry {

                    PlaceholderColor = dataManager.Options.BookshelfSearchPlaceholderTextColour,
                    Placeholder = "Search",
                    BackgroundColor = Color.White,
                    TextColor = dataManager.Options.BookshelfSearchTextColour,
                    VerticalOptions = LayoutOptions.Start,
                    Keyboard = Keyboard.Create(KeyboardFlags.None),
                    FontSize = 16,
                    HeightRequest = 45,
                    Margin = new Thickness(5, 5, 50, 5),
                    IsEnabled = false,


                    }),
                    (btn_Clear = new Button {

                    HeightRequest = 40,
                    WidthRequest = 40,
                    Text = "X",
                    TextColor = dataManager.Options.DarkGrey,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center,
                    CornerRadius = 5,
                    BackgroundColor = Color.White,
                    BorderColor = dataManager.Options.DarkGrey,
                    BorderWidth = 1,
                    Margin = new Thickness(0, 0, 5, 5),
                    
                    }),
                }
            };
           
            e_Search.TextChanged += SearchFieldTextChanged;
            mainGrid.Children.Add(searchGrid);
            btn_Clear.Clicked += ClearSearchFieldClicked;
 
            // The list, the "No Results" label and the loader all share row 1 and overlay each
            // other, so their visibility decides which one shows.
            mainGrid.Children.Add(lv_Staff, 0, 1);
            lv_Staff.SeparatorVisibility = SeparatorVisibility.None;
            lv_Staff.RowHeight = 60;
            lv_Staff.ItemTemplate = new DataTemplate(typeof(ListViewTeamMembers));
            // Clearing the selection stops rows staying highlighted. Setting it to null raises
            // ItemSelected again, which just sets null once more.
            lv_Staff.ItemSelected += (sender, e) =>
            {
                ((ListView)sender).SelectedItem = null;
            };

            lbl_NoResults = new Label { TextColor = Color.FromHex("343434"), Text = "No Results", FontSize = 22, HeightRequest = 40, VerticalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Center, IsVisible = false };
            mainGrid.Children.Add(lbl_NoResults, 0, 1);

            mainGrid.Children.Add(ai_Loader, 0, 1);



            // Starts disabled, and this page only ever disables it. Each row gets a reference to
            // it through ConfirmSelection.
            btn_Confirm = new Button
            {
                BackgroundColor = dataManager.Options.QuizSecondaryColor,
                TextColor = dataManager.Options.QuizButtonText,
                Text = "CONFIRM SELECTION",
                CornerRadius = 5,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(25, 10, 25, 0),
                IsEnabled = false,
            };
            mainGrid.Children.Add(btn_Confirm, 0, 2);
            btn_Confirm.Clicked += ConfirmSelectionClicked;

            Content = mainGrid;

            // Called without await (async void), so the constructor returns and the page shows the
            // loader while data loads.
            GetTeamLeaders();

        }

        /// <summary>
        /// Rebuilds the list from the full staff set on every keystroke, then darkens the clear
        /// button while there is text.
        /// </summary>
        void SearchFieldTextChanged(object sender, TextChangedEventArgs e)
        {
            lv_Staff.ItemsSource = null;

            FilterListView(e_Search.Text);

            Color clr_temp = String.IsNullOrEmpty(e_Search.Text) ? dataManager.Options.DarkGrey : dataManager.Options.DarkerGrey;
            btn_Clear.TextColor = clr_temp;
            btn_Clear.BorderColor = clr_temp;
        }

        void ClearSearchFieldClicked(object sender, EventArgs e)
        {
            // When the box had text, setting it to an empty string also raises TextChanged, so
            // SearchFieldTextChanged filters the list as well as this handler.
            e_Search.Text = "";
            lv_Staff.ItemsSource = null;

            FilterListView(e_Search.Text);

            btn_Clear.TextColor = dataManager.Options.DarkGrey;
            btn_Clear.BorderColor = dataManager.Options.DarkGrey;
        }

        /// <summary>
        /// Compares the current team links in QuizHome.l_YourTeamMembers with the ticked rows. Each
        /// link that has no ticked row with its Link_Id is deleted, and this includes users
        /// DrawListView skipped and so never showed.
        /// </summary>
        void RemoveUncheckedUsers()
        {
            foreach (GenericLink gl in QuizHome.l_YourTeamMembers)
            {
                if (!l_TeamStaff.Any(c => c.MultiUserId == gl.Link_Id && c.TeamMember == true))
                {
                    //If they are not in the SELECTED team members list, then they have been removed
                    try
                    {
                        // Blocks until the DELETE returns. Only the success flag Item1 is used,
                        // and the link is deleted by its own link Id, not by the user id.
                        bool blnSuccess = Task.Run(async () =>
                        {
                            return await dataManager.api.CallApiAsync<bool>("/v1/quiz/teammembers?Id=" + gl.Id, RequestMethod.DELETE);
                        }).Result.Item1;
                        if (blnSuccess)
                        {
                            // A copy of the deleted link goes to the parent so it can update its
                            // own list.
                            parent.l_UpdateListVew.Add(new GenericLink() { Object_Id = gl.Object_Id, Id = gl.Id, Object_Generic_Configuration_Table_Id = gl.Object_Generic_Configuration_Table_Id, Generic_Configuration_Key_Id = gl.Generic_Configuration_Key_Id, Link_Id = gl.Link_Id, Link_Generic_Configuration_Table_Id = gl.Link_Generic_Configuration_Table_Id });
                        }
                    }
                    catch (Exception)
                    {
                        // A failure is reported for this link only, and the loop goes on with the
                        // next one.
                        dataManager.APIFaultMessage("Quiz/TeamMembers");
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread. Removals happen first, then additions, and the success message
        /// appears only once the add queue is empty.
        /// </summary>
        void ConfirmSelectionClicked(object sender, EventArgs e)
        {
            btn_Confirm.IsEnabled = false;
            ai_Loader.IsVisible = true;

            RemoveUncheckedUsers();

            // Only ticked users without an existing link are queued, and AddRange appends to
            // whatever l_TempList still holds. Example: ticked A, B and C, where B is already
            // linked, gives a queue of A, C.
            var l_TS = l_TeamStaff.Where(w => w.TeamMember == true).ToList();
            //Remove any multiusers that already exist
            l_TempList.AddRange(l_TS.Where(w => !QuizHome.l_YourTeamMembers.Any(c => c.Link_Id == w.MultiUserId)));

            // With nothing to add, the page still reports success and closes, even when only
            // removals happened.
            if (l_TempList.Any())
            {
                CreateGenericLink(l_TempList[0]);
            }
            else
            {
                //No changes made, so just take the user back to the Team main page, and display a success message
                Device.BeginInvokeOnMainThread(async () =>
                {
                    ai_Loader.IsVisible = false;
                    await DisplayAlert("Success", "Your team has been updated", "OK");
                    await Navigation.PopAsync();
                });

            }
        }

        async void GetTeamLeaders()
        {
            try
            {
                // The whole load chain runs inside Task.Run, so the .Result waits in it block a
                // pool thread rather than the caller.
                await Task.Run(async () =>
                {
                    var response = Task.Run(async () =>
                    {
                        return await dataManager.api.CallApiAsync<List<Generic_Configuration>>("/v1/quiz/TeamLeaders");
                    }).Result;
                
                    if (response.Item1)
                    {
                        l_TeamLeaders = response.Item2;
                    }

                    // Called even when the leaders call fails, so the staff list still loads.
                    GetMultiUsersAtSite();
                });

            }
            catch
            {
                dataManager.APIFaultMessage("Quiz/TeamLeaders");
            }
        }
        /// <summary>
        /// One call returns three lists: user summaries, point entries and team links across all
        /// teams, and DrawListView needs all three.
        /// </summary>
        void GetMultiUsersAtSite()
        {
            try
            {
                var response = Task.Run(async () =>
                {
                    return await dataManager.api.CallApiAsync<TeamMemberPoints>("/v1/quiz/TeamMemberPoints");
                }).Result;
               
                if (response.Item1)
                {
                    l_Summary = response.Item2.l_Summary;
                    l_PointsTallys = response.Item2.l_PointsTallys;
                    l_AllPartOfATeam = response.Item2.l_TeamLinks;

                    DrawListView();
                }
                // Runs whether or not the points call succeeded. After a failure l_TeamStaff is
                // empty, so the request carries no rows.
                GetProfilePictures();

            }
            catch
            {
                dataManager.APIFaultMessage("Quiz/TeamMemberPoints");
            }
           
        }


        /// <summary>
        /// Appends one row per listed user to l_TeamStaff without clearing it first, then shows the
        /// rows on the main thread and enables search.
        /// </summary>
        void DrawListView()
        {
            // Leaves out the signed-in user, users with first name "Virtual" and those with
            // PositionId 346, and sorts the rest by first name.
            foreach (MultiUserSummaryProfile mus in l_Summary.Where(w => w.MultiUserId != dataManager.MultiUser.MultiUserId && w.Firstname != "Virtual" && w.PositionId != 346).OrderBy(o => o.Firstname))
            {
                // A user's total is the sum of Value over every point entry whose Create_Id is
                // that user. With no entries the sum is 0.
                List<GenericLeaguePointTable> l_GLPT = l_PointsTallys.Where(f => f.Create_Id == mus.MultiUserId).ToList();
                int i_TotalPoints = 0;
                if (l_GLPT != null)
                {
                    i_TotalPoints = l_GLPT.Sum(g => g.Value);
                }
                
                string fullName = mus.Firstname + " " + mus.Surname;

                // Someone outside your team but linked in any team is labelled "Member of another
                // team", and StaffListEnabled is false for exactly these users. Everyone else
                // shows their position, or "No Position" when it is blank. NameSize: names over 20
                // characters get 14 (12 on a small screen) and shorter ones get 15 (13). For
                // example, a 24-character name on a 320-wide screen gets 12.
                l_TeamStaff.Add(new TeamMembers()
                {
                    MultiUserId = mus.MultiUserId,
                    UserPosition = (!QuizHome.l_YourTeamMembers.Any(c => c.Link_Id == mus.MultiUserId)) //Not in current users group
                    && (l_AllPartOfATeam.Any(c => c.Link_Id == mus.MultiUserId)) //In some team somewhere
                    ? "Member of another team" : (String.IsNullOrWhiteSpace(mus.Position)) ? "No Position" : mus.Position,
                    ProfilePic = (!String.IsNullOrWhiteSpace(mus.ProfileUrl)) ? mus.ProfileUrl : ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.PersonPlaceholder.png"),
                    FullName = fullName,
                    UserPoints = i_TotalPoints.ToString(),
                    TeamMember = QuizHome.l_YourTeamMembers.Any(c => c.Link_Id == mus.MultiUserId),
                    StaffList = true,
                    StaffListEnabled = (QuizHome.l_YourTeamMembers.Any(c => c.Link_Id == mus.MultiUserId)) || (!l_AllPartOfATeam.Any(c => c.Link_Id == mus.MultiUserId)),
                    SwitchTeamMemberFunc = HandleTeamMemberSwitch,
                    ConfirmSelection = btn_Confirm,
                    NameSize = (fullName.Length > 20 ? smallScreen? 12 : 14 : (smallScreen ? 13 : 15)),
                    TitleFont = dataManager.Options.QuizFontFamilyBold,
                    NormalFont = dataManager.Options.QuizFontFamily,
                });
            }


            // Rows are built on the loading thread, so the list update is posted to the main
            // thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                // The list receives a new List holding the same row objects, so later additions to
                // l_TeamStaff appear only after ItemsSource is set again.
                lv_Staff.ItemsSource = (new System.Collections.ObjectModel.ObservableCollection<TeamMembers>(l_TeamStaff)).ToList();
                ai_Loader.IsVisible = false;
                e_Search.IsEnabled = true;
            });
        }

        /// <summary>
        /// Passed to every row as SwitchTeamMemberFunc. It counts ticked rows and returns true
        /// while there are at most 6: 6 ticked gives true, 7 gives false.
        /// </summary>
        public bool HandleTeamMemberSwitch()
        {
            
            int i_Teamsize = l_TeamStaff.Count(c => c.TeamMember == true);
            return i_Teamsize <= 6;
        }

        /// <summary>
        /// Shows the rows whose FullName contains SearchTerm, ignoring case. An empty term shows
        /// every row.
        /// </summary>
        void FilterListView(string SearchTerm = "")
        {
            l_FilterMembers = l_TeamStaff.ToList();

            lv_Staff.ItemsSource = null;

            Device.BeginInvokeOnMainThread(() =>
            {
                // The label shows when no name matches. An empty term matches any name, so it then
                // shows only when there are no rows at all.
                lbl_NoResults.IsVisible = !l_FilterMembers.Any(c =>  c.FullName.ToLower().Contains(SearchTerm.ToLower()));
                if (SearchTerm.Length > 0)
                {
                    lv_Staff.ItemsSource = (new System.Collections.ObjectModel.ObservableCollection<TeamMembers>(l_FilterMembers.Where(w => w.FullName.ToLower().Contains(SearchTerm.ToLower())))).ToList();
                }
                else
                {
                    lv_Staff.ItemsSource = (new System.Collections.ObjectModel.ObservableCollection<TeamMembers>(l_FilterMembers)).ToList();
                }

            });
        }

        /// <summary>
        /// Sends the current rows with the request and applies the pictures that come back. A
        /// failure only raises the fault message, so rows keep their ProfileUrl or placeholder.
        /// </summary>
        void GetProfilePictures()
        {
            try
            {
                var response = Task.Run(async () =>
                {
                    return await dataManager.api.CallApiAsync<List<TeamMembers>>("/v1/quiz/ProfilePictures?TableId=2", RequestMethod.GET, l_TeamStaff);
                }).Result;
                if (response.Item1)
                {
                    AssignProfilePics(response.Item2);
                }
            }
            catch (Exception)
            {
                dataManager.APIFaultMessage("Quiz/ProfilePictures");
            }
        }


        void CreateGenericLink(TeamMembers tm)
        {
            try
            {
                var response = Task.Run(async () =>
                {
                    // Team and user ids travel in the query string. A successful call returns the
                    // created link ids, and only the first is kept.
                    return await dataManager.api.CallApiAsync<List<IdObj>>("/v1/quiz/AddTeamMember?TeamId=" + g_Team.Id + "&MultiUserId=" + tm.MultiUserId, RequestMethod.POST);
                }).Result;
               
                // When the call reports failure, nothing further runs: no alert and no more adds,
                // and the queue keeps its entries.
                if (response.Item1)
                {
                    // An empty reply stops the chain with an alert. The current user and the rest
                    // stay in l_TempList, and the loader stays visible.
                    if (response.Item2 == null || !response.Item2.Any())
                    {
                        //Couldn't resolve the link
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            DisplayAlert("Oops", "Something went wrong. Please try again", "OK");
                        });

                        return;
                    }
                

                    // Records the new link with the team as the object and the user as the link,
                    // using the same fields RemoveUncheckedUsers copies for deleted links.
                    parent.l_UpdateListVew.Add(new GenericLink
                    {
                        Object_Id = g_Team.Id,
                        Id = response.Item2[0].Id,
                        Object_Generic_Configuration_Table_Id = 17,
                        Generic_Configuration_Key_Id = (int)Bravatec.Core.Enums.Sql.ConfigurationKey.QuizTeamMembers,
                        Link_Id = tm.MultiUserId,
                        Link_Generic_Configuration_Table_Id = 2
                    });

                    // The head is removed only after it is recorded, and a recursive call handles
                    // the next entry, so users are added strictly in queue order. Example: for
                    // queue A, C, A is posted and removed, then C, and the empty queue then
                    // triggers the success alert and navigation back.
                    l_TempList.RemoveAt(0);
                    if (l_TempList.Count > 0)
                    {
                        CreateGenericLink(l_TempList[0]);
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            ai_Loader.IsVisible = false;
                            await DisplayAlert("Success", "Your team has been updated", "OK");
                            await Navigation.PopAsync();
                        });

                    }
                }
            }
            catch (Exception)
            {
                dataManager.APIFaultMessage("Quiz/AddTeamMember");
            }
          

        }
        /// <summary>
        /// Called only after a successful ProfilePictures call, with the rows that call returned.
        /// </summary>
        void AssignProfilePics(List<TeamMembers> l_ProfileIds)
        {
            try
            {
                // Pictures are matched to rows by MultiUserId within l_TeamStaff. Matching
                // stops at the first returned id that has no row there.
                foreach (TeamMembers kvdo in l_ProfileIds)
                {
                    TeamMembers tm = l_TeamStaff.FirstOrDefault(f => f.MultiUserId == kvdo.MultiUserId);
                    if (tm == null) { return; }

                    // Replaces the ProfileUrl or placeholder image that DrawListView set on the
                    // shared row object.
                    tm.ProfilePic = kvdo.ProfilePic;
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
