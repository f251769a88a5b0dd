/*
 * Builds a quiz team page with a background image, a round team picture and team name at the top,
 * a team leader strip in the middle, and a list of members with their points below. The
 * constructor lays out the grid. For a team leader it also wires editing of the name and the
 * picture; for other members it fetches the leader's name. Each time the page appears, pending
 * entries in l_UpdateListVew are toggled into QuizHome.l_YourTeamMembers, and GetPageData then
 * reloads positions, members and points from the API and rebuilds the list on the main thread.
 * Saving the name and uploading a picture call the API and copy the results back to fields on the
 * parent QuizHome.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using Bravatec.Xamarin.Shell.Controllers;
using Xamarin.Forms;
using Position = Bravatec.Core.Models.Onboarding.ThirdParty.Position;

namespace Bravatec.Xamarin.Shell
{

    /// <summary>
    /// Page for one quiz team; the TeamLeader flag given to the constructor decides which controls
    /// are added and which can be tapped.
    /// </summary>
    public class QuizTeamDetails : MenuContainerPage
    {
        DataManager dm;
        Bravatec.Xamarin.Forms.ImageCircle TeamProfilePicture;
        Grid g_Body;
        /// <summary>
        /// RetainElement makes the list view keep one cell per item instead of recycling cells.
        /// </summary>
        ListView lv_TeamPlayers = new ListView(ListViewCachingStrategy.RetainElement);
        /// <summary>
        /// Collection bound to the list view; it is cleared in OnAppearing and again just before
        /// GetPageData refills it.
        /// </summary>
        ObservableCollection<TeamMembers> l_TeamUsers = new ObservableCollection<TeamMembers> ();
        Entry teamName;
        Label lbl_teamName, lbl_ManageTeam;
        /// <summary>
        /// Created here so the Clicked subscription in the constructor has an instance even when
        /// the page is not built for a team leader and no button is laid out.
        /// </summary>
        Button btn_SaveName = new Button();
        Image img_EditSaveIcon;
        BoxView bv_Underline;
        Options opt;
        ActivityIndicator ai_Loader;
        QuizHome qh_Parent;
        Generic_Configuration gc_YourTeam;
        QuizTeamName q_YourTeam;
        List<Position> l_AllPostions = new List<Position>();
        /// <summary>
        /// Public queue of links; on the next OnAppearing each entry is added to
        /// QuizHome.l_YourTeamMembers if its Link_Id is absent, or removed if present, and the
        /// queue is then cleared.
        /// </summary>
        public List<GenericLink> l_UpdateListVew = new List<GenericLink>();
        List<GenericLeaguePointTable> l_PointsTallys = new List<GenericLeaguePointTable>();
        /// <summary>
        /// Read once when the page is created and used to size the team picture.
        /// </summary>
        double d_ScreenWidth = Application.Current.MainPage.Width;
        public string UserRank = "0";
        public string UserPoints = "0";
        /// <summary>
        /// Pages narrower than 325 units use smaller name fonts in the member rows.
        /// </summary>
        bool smallScreen = Application.Current.MainPage.Width < 325 ? true : false;
        string parentPageTeamURL;
        /// <summary>
        /// Resolved from DependencyService on first use and cached in _overlayController, so later
        /// reads reuse the same instance.
        /// </summary>
        public ILoadingOverlayControl OverlayController => _overlayController ?? (_overlayController = DependencyService.Get<ILoadingOverlayControl>());
        
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Toggle example: if l_YourTeamMembers holds Link_Id 5 and the queue holds 5 and 7,
            // then 5 is removed and 7 is added.
            if(l_UpdateListVew.Count > 0)
            {
                // Unbinding empties the list view until GetPageData binds l_TeamUsers again.
                lv_TeamPlayers.ItemsSource = null;

                foreach (GenericLink gl in l_UpdateListVew)
                {
                    if (!QuizHome.l_YourTeamMembers.Any(c => c.Link_Id == gl.Link_Id))
                    {
                        QuizHome.l_YourTeamMembers.Add(gl);
                    }
                    else
                    {
                        GenericLink remove = QuizHome.l_YourTeamMembers.FirstOrDefault(f => f.Link_Id == gl.Link_Id);
                        if (remove != null)
                        {
                            QuizHome.l_YourTeamMembers.Remove(remove);
                        }
                    }
                }

                l_UpdateListVew.Clear();
            }


            l_TeamUsers.Clear();
            // GetPageData is async void, so OnAppearing returns before the data arrives and the
            // list fills in later.
            GetPageData();

           
        }

        

        /// <summary>
        /// gc_YT carries the team's name in Value and its ids; qh is the parent page whose team
        /// name and picture URL are read and updated here.
        /// </summary>
        public QuizTeamDetails(DataManager dataManager, Generic_Configuration gc_YT, QuizHome qh, bool TeamLeader) : base(false)
        {

            dm = dataManager;
            qh_Parent = qh;
            gc_YourTeam = gc_YT;
            Title = gc_YourTeam?.Value;

            opt = dataManager.Options;


            // The navigation bar is shown only on iOS.
            NavigationPage.SetHasNavigationBar(this, Device.RuntimePlatform == Device.iOS);

            BackgroundColor = Color.White;

            // Kept running but hidden; showing it is just a matter of IsVisible.
            ai_Loader = new ActivityIndicator{
                Color = dm.Options.ActivityIndicatorColor, 
                IsVisible = false,
                IsRunning = true, 
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            // Three rows: a star row for the top section, a fixed 65-unit leader strip, and a star
            // row for the member list.
            g_Body = new Grid
            {
                RowSpacing = 0
            };
            g_Body.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            g_Body.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            g_Body.RowDefinitions.Add(new RowDefinition { Height = new GridLength(65, GridUnitType.Absolute) });
            g_Body.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            
            Image img_bg_img = new Image
            {
                Source = dataManager.Options.QuizBG,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = 0,
                Aspect = Aspect.Fill
            };

            // The background image spans column 0 and all three rows, behind every other child.
            g_Body.Children.Add(img_bg_img, 0, 1, 0, 3);

            Grid TopHalf = new Grid
            {
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,

            };
            // TopHalf rows: two star rows hold the picture, and a fixed 50-unit row holds the team
            // name.
            TopHalf.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            TopHalf.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            TopHalf.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) });

            TopHalf.Children.Add(new BoxView
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            }, 0, 0);

            // The translucent white panel covers the second and third rows only, so the picture
            // placed over rows 0 to 1 overlaps its top edge.
            TopHalf.Children.Add(new BoxView
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Opacity = dm.Options.QuizOpacity

            }, 0, 1, 1, 3);

            /* Top Section */
            Grid profileGrid = new Grid{
                Margin = new Thickness(0, 0, 0, 0)
            };

            // Falls back to a camera image resource when the parent has no team URL. Its size is
            // half the screen width, so a 360-wide screen gives a 180 by 180 circle.
            TeamProfilePicture = new Bravatec.Xamarin.Forms.ImageCircle
            {
                Source = !string.IsNullOrWhiteSpace(qh_Parent.parentPageTeamURL) ? qh_Parent.parentPageTeamURL : ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Camera.png"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFill,
                ClassId = "individual",
                BorderColor = Color.White,
                BorderWidth = 4,
                WidthRequest = d_ScreenWidth / 2,
                HeightRequest = d_ScreenWidth / 2,
                DownsampleToViewSize = true,

            };

            
            profileGrid.Children.Add(TeamProfilePicture);
            TopHalf.Children.Add(profileGrid, 0, 1, 0, 2);
            

            var clickProfileImage = new TapGestureRecognizer();

            // Only a team leader can tap the picture to replace it.
            if (TeamLeader)
            {
                profileGrid.GestureRecognizers.Add(clickProfileImage);
                clickProfileImage.Tapped += ChangeProfilePictureTapEvent;
            }


            var teamNameGrid = new Grid
            {
                Padding = 0,
                HeightRequest = 60,
            };

            teamNameGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // The 70-unit second column holds both the edit icon and the save button, which swap
            // visibility in the same cell.
            if (TeamLeader)
            {
                teamNameGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70, GridUnitType.Absolute) });
            }

            // Starts hidden while lbl_teamName shows the name; the edit tap swaps the two. Input
            // is capped at 26 characters.
            teamName = new Entry
            {
                Text = gc_YourTeam != null ? gc_YourTeam.Value : "",
                TextColor = Color.FromHex("343434"),
                Placeholder = "Enter team name",
                PlaceholderColor = opt.DarkGrey,
                FontSize = 20,
                BackgroundColor = Color.Transparent,
                HeightRequest = 50,
                Keyboard = Keyboard.Text,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                MaxLength = 26,
                IsVisible = false,
                FontFamily = dm.Options.QuizFontFamily
            };


            teamNameGrid.Children.Add(teamName);

            lbl_teamName = new Label
            {
                TextColor = Color.FromHex("343434"),
                Text = gc_YourTeam != null ? gc_YourTeam.Value : "Enter team name",
                FontSize = 20,
                HeightRequest = 40,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.End,
                Margin = new Thickness(4, 0, 0, 0),
                FontFamily = dm.Options.QuizFontFamily,

            };

            teamNameGrid.Children.Add(lbl_teamName);

            var clickEditandEvent = new TapGestureRecognizer();
            if (TeamLeader)
            {
                img_EditSaveIcon = new Image
                {
                    Source = opt.QuizEdit,
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Center,
                    Aspect = Aspect.AspectFit,
                    WidthRequest = 50,
                    HeightRequest = 50,
                    Margin = new Thickness(0, 0, 0, 10)
                };

                teamNameGrid.Children.Add(img_EditSaveIcon, 1, 0);
          
                img_EditSaveIcon.GestureRecognizers.Add(clickEditandEvent);

                btn_SaveName = new Button
                {
                    Text = "SAVE",
                    BackgroundColor = opt.Primary,
                    TextColor = opt.QuizPrimaryColor,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    WidthRequest = 70,
                    HeightRequest = 40,
                    IsVisible = false,
                    CornerRadius = 5,
                };
                teamNameGrid.Children.Add(btn_SaveName, 1, 0);
            }
            // Every page subscribes here, but the button is laid out and shown only for a team
            // leader.
            btn_SaveName.Clicked += SaveTeamName;


            bv_Underline = new BoxView
            {
                BackgroundColor = Color.FromHex("F2F2F2"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                HeightRequest = 2,
            };
            // The underline spans two columns when the edit column exists and one column
            // otherwise.
            teamNameGrid.Children.Add(bv_Underline, 0, TeamLeader ? 2 : 1, 0, 1);

            TopHalf.Children.Add(teamNameGrid, 0, 2);
            // Enters edit mode by hiding the label, underline and edit icon and showing the entry
            // and save button; SaveTeamName switches back.
            clickEditandEvent.Tapped += (sender, e) =>
            {
                var box = (Image)sender;
                lbl_teamName.IsVisible = false;
                teamName.IsVisible = true;
                bv_Underline.IsVisible = false;
                img_EditSaveIcon.IsVisible = false;
                btn_SaveName.IsVisible = true;
            };

            g_Body.Children.Add(TopHalf);




            /* Team Leader*/
            Grid g_TeamLeader = new Grid
            {
                Padding = 0, 
                BackgroundColor = Color.FromHex("FBFBFB"), 
                Opacity= dm.Options.QuizOpacity,
                HeightRequest = 65, 
                ColumnSpacing = 10, 
                Margin = 0
            };
            // A fixed 60-unit column for the manage icon, then a star column for the label.
            g_TeamLeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60, GridUnitType.Absolute) });
            g_TeamLeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // Thin top border line spanning both columns of the strip.
            g_TeamLeader.Children.Add(new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = opt.DarkGrey,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            }, 0, 2, 0, 1);


            if (TeamLeader)
            {
                // The manage icon is added only for a leader; with no column given it goes into
                // column 0.
                g_TeamLeader.Children.Add(new Bravatec.Xamarin.Forms.ImageCircle
                {
                    Source = opt.QuizManageTeam,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Aspect = Aspect.AspectFit,
                    BorderColor = opt.QuizPrimaryColor,
                    BorderWidth = 2,
                    WidthRequest = 40,
                    HeightRequest = 40,
                    DownsampleToViewSize = true
                });
            }


            // For a non-leader this text is a prefix that the leader's name is appended to once
            // fetched.
            lbl_ManageTeam = new Label
            {
                TextColor = opt.QuizPrimaryColor,
                Text = TeamLeader ? "Manage team members" : "Team Leader: ",
                FontSize = 20,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TeamLeader ? TextAlignment.Start : TextAlignment.Center
            };

            // A leader's label sits in column 1 beside the icon; otherwise it spans both columns
            // and is centered.
            g_TeamLeader.Children.Add(lbl_ManageTeam, TeamLeader ? 1 : 0, 2, 0, 1);


          
            g_TeamLeader.Children.Add(new BoxView
            {
                HeightRequest = 1,
                BackgroundColor =  opt.DarkGrey,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End
            }, 0, 2, 0, 1);

            g_Body.Children.Add(g_TeamLeader, 0, 1);

            // The recognizer is attached only for a leader, so the strip can be tapped only on a
            // leader's page.
            var clickHeader = new TapGestureRecognizer();

            if (TeamLeader)
            {
                g_TeamLeader.GestureRecognizers.Add(clickHeader);
            }

            clickHeader.Tapped += (sender, e) =>
            {
                // Opens the team management page and passes this page along with the team
                // configuration.
                Navigation.PushAsync(new QuizTeam(dm, gc_YourTeam, this));
            };

            /** Player BODY **/
            lv_TeamPlayers.SeparatorVisibility =  SeparatorVisibility.None;
            // Fixed 60-unit rows drawn by the ListViewTeamMembers template.
            lv_TeamPlayers.RowHeight = 60;
            lv_TeamPlayers.ItemTemplate = new DataTemplate(typeof(ListViewTeamMembers));
            lv_TeamPlayers.ItemTapped += Lv_TeamPlayers_ItemTapped;

            // Added without a cell position, so the loader sits in row 0 over the top section.
            g_Body.Children.Add(ai_Loader);
            // The member list fills the last grid row.
            g_Body.Children.Add(lv_TeamPlayers, 0, 2);

            Content = g_Body;

            if (!TeamLeader)
            {
                // Waits on the task's Result, so the constructor does not return until the leader
                // lookup completes.
                var (success, l_Leader) = Task.Run(async () =>
                {
                    return await dataManager.api.CallApiAsync<MultiUserExtended>(string.Format($"/v1/quiz/TeamLeader?MultiUserId={gc_YT.Amend_Id}"), RequestMethod.GET);
                }).Result;

                if (success && l_Leader != null)
                {
                    // Appending to the existing text gives, for example, "Team Leader: Sam Lee".
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        lbl_ManageTeam.Text = lbl_ManageTeam.Text + l_Leader.Firstname + " " + l_Leader.Surname;

                    });
                }
            }
        }

         /// <summary>
         /// Validates the name, returns the header to display mode, then saves through the API; a
         /// blank name only shows an alert and leaves edit mode open.
         /// </summary>
         async void SaveTeamName(object sender, object e)
        {

            if (string.IsNullOrWhiteSpace(teamName.Text))
            {
                DisplayAlert("Oops!", "Please add a Team Name", "OK");
                return;
            }


            // The loader is hidden again on every branch below.
            ai_Loader.IsVisible = true;

            lbl_teamName.IsVisible = true;
            teamName.IsVisible = false;

            // The label shows the raw text, while the configuration stores the ConvertUnicode
            // form.
            lbl_teamName.Text = teamName.Text;
            img_EditSaveIcon.IsVisible = true;
            btn_SaveName.IsVisible = false;
            bv_Underline.IsVisible = true;

            // Changed before the request, so the in-memory value holds the new name whatever the
            // API answers.
            gc_YourTeam.Value = teamName.Text.ConvertUnicode();

            // Request body built from the configuration's ids plus the signed-in user's
            // MultiUserId.
            q_YourTeam = new QuizTeamName
            {
                Generic_Configuration_Key_Id = gc_YourTeam.Generic_Configuration_Key_Id,
                Generic_Configuration_Table_Id = gc_YourTeam.Generic_Configuration_Table_Id,
                Id = gc_YourTeam.Id,
                MultiUserId = dm.MultiUser.MultiUserId,
                Name = gc_YourTeam.Value,
                Parent_Id = gc_YourTeam.Parent_Id
            };

            try
            {


                // Counted as saved only when the call reports success and returns a non-null
                // IdObj.
                var (success, idObj) = await dm.api.CallApiAsync<IdObj>("/v1/quiz/TeamName", RequestMethod.PUT, q_YourTeam);

                if (success && idObj != null)
                {

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Copies the new name to the parent page so it can show it without
                        // reloading.
                        qh_Parent.parentPageTeamName = teamName.Text;
                        ai_Loader.IsVisible = false;
                        DisplayAlert("Success", "Saved", "OK");
                    });
                }
                else
                {
                    ai_Loader.IsVisible = false;
                    DisplayAlert("Oops!", "Team name could not be saved", "OK");
                }

            }
            catch (Exception ex)
            {
                ex.ToString();
                ai_Loader.IsVisible = false;
                DisplayAlert("Oops!", "Team name could not be saved", "OK");
            }
        }

        /// <summary>
        /// Runs only when QuizHome.l_YourTeamMembers is non-null and non-empty; otherwise the list
        /// stays empty after OnAppearing cleared it. It fetches PageData for the team Id and turns
        /// each profile into a TeamMembers row.
        /// </summary>
        async void GetPageData()
        {
            if (QuizHome.l_YourTeamMembers != null)
            {
                if (QuizHome.l_YourTeamMembers.Count > 0)
                {


                    await Task.Run(async () =>
                    {

                        try
                        {
                            // The API call is awaited through Result inside a background task, so
                            // the wait happens off the main thread.
                            var (success, pgd) = Task.Run(async () =>
                            {
                                return await dm.api.CallApiAsync<PageData>(string.Format($"/v1/quiz/PageData?TeamId={gc_YourTeam.Id}"), RequestMethod.GET, null);
                            }).Result;

                            if (success && pgd != null)
                            {
                                // Kept in fields so the position and point lookups below can use
                                // them.
                                l_AllPostions = pgd.l_AllPositions;

                                List<MultiUserProfile> l_Users = pgd.l_Team;
                                l_PointsTallys = pgd.l_PointsTallys;
                                List<TeamMembers> rows = new List<TeamMembers>();

                                foreach (MultiUserProfile multiusers in l_Users)
                                {

                                    // A profile whose PositionId matches no position is shown as
                                    // "No Position".
                                    Position position = l_AllPostions.FirstOrDefault(f => f.PositionId == multiusers.PositionId);

                                    // Points are the sum of Value over tallies created by that
                                    // user; tallies of 3 and 5 give "8", and none give "0".
                                    List<GenericLeaguePointTable> points = l_PointsTallys.Where(f => f.Create_Id == multiusers.MultiUserId).ToList();
                                    int i_Points = 0;
                                    if(points != null) {
                                        i_Points = points.Sum(g => g.Value);
                                    }

                                    string name = multiusers.Firstname + " " + multiusers.Surname;
                                    rows.Add(new TeamMembers
                                    {
                                        MultiUserId = multiusers.MultiUserId,
                                        UserPosition = position != null ? position.Description : "No Position",
                                        ProfilePic = !string.IsNullOrWhiteSpace(multiusers.ProfileUrl) ? (ImageSource)multiusers.ProfileUrl : ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.PersonPlaceholder.png"),
                                        FullName = name,
                                        UserPoints = i_Points.ToString(),
                                        TeamMember = true,
                                        StaffList = false,
                                        NameSize = name.Length > 20 ? smallScreen ? 12 : 14 : smallScreen ? 13 : 15,
                                        TitleFont = dm.Options.QuizFontFamilyBold,
                                        NormalFont = dm.Options.QuizFontFamily
                                    }
                                    );
                                }

                                // The rows are built on a background thread, and l_TeamUsers is
                                // refilled and bound to the list view on the main thread.
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    l_TeamUsers.Clear();
                                    foreach (TeamMembers row in rows)
                                    {
                                        l_TeamUsers.Add(row);
                                    }
                                    lv_TeamPlayers.ItemsSource = l_TeamUsers;
                                    // The loader is hidden only here, after the list has been
                                    // bound.
                                    ai_Loader.IsVisible = false;
                                });
                            }
                        }
                        catch (Exception ex)
                        {
                            ex.ToString();
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Clears the selection so the same row can be tapped again, stores the row's rank and
        /// points on the page, then opens that member's profile.
        /// </summary>
        void Lv_TeamPlayers_ItemTapped(object sender, ItemTappedEventArgs e)
        {

            ListView lv = (ListView)sender;
            lv.SelectedItem = null;

            if (e.Item is TeamMembers item)
            {
                this.UserRank = item.RankingOrder;
                this.UserPoints = item.UserPoints;
                Navigation.PushAsync(new UserProfile(dm, item.MultiUserId, false));
            }
        }
        ILoadingOverlayControl _overlayController;
        /// <summary>
        /// Lets a leader replace the team picture: it picks a photo, copies it into memory, asks
        /// the API for an upload record tied to the team, then passes the record Id to
        /// UploadFileApi.
        /// </summary>
        async void ChangeProfilePictureTapEvent(object sender, EventArgs e)
        {
            // Taps are ignored while an upload started by UploadFileApi is still running.
            if(isUploading)
            {
                return;
            }

            var (ct, r_UploadFile) = await MediaController.GetPhotoFromUserAction(dm);
            // Cancelling or failing to pick a photo shows a translated notice and stops.
            if (r_UploadFile == null)
            {
                await DisplayAlert(HelperMethods.GetTranslationText("Notice", dm), HelperMethods.GetTranslationText("Please select a photo", dm), HelperMethods.GetTranslationText("Close", dm));
                return;
            }

            fileUpload = new FileUpload();
            using (MemoryStream ms = new MemoryStream())
            {
                // The bytes are copied out before the picked file is disposed, and every upload is
                // labeled with the jpg extension.
                r_UploadFile.GetStream().CopyTo(ms);

                fileUpload.FileExtention = "jpg";
                fileUpload.BytesToUpload = ms.ToArray().ToList();

                r_UploadFile.Dispose();

                var (success, cf) = Task.Run(async () =>
                {
                    // Creates the upload record with the team Id as parent; the call is waited on
                    // through Result before continuing.
                    return await dm.api.CallApiAsync<IdObj>(string.Format($"/v1/profile/CreateUpload?ParentId={gc_YourTeam.Id}&TableId=17"), RequestMethod.POST).ConfigureAwait(true);
                }).Result;


                // Without a successful response and record, nothing is uploaded and no message is
                // shown.
                if (success && cf != null)
                {
                    UploadFileApi(cf.Id);
                }
            }
        }
        /// <summary>
        /// Set when UploadFileApi starts and cleared on each of its outcomes.
        /// </summary>
        bool isUploading = false;
        /// <summary>
        /// Holds the bytes and extension between ChangeProfilePictureTapEvent and UploadFileApi.
        /// </summary>
        FileUpload fileUpload;
        /// <summary>
        /// Sends the bytes, closes the upload to get the image URI, and on success shows the new
        /// picture and updates the parent. A record Id of 42 uploads the file as "42.jpg"; removing
        /// dots means an extension of ".jpg" gives the same name.
        /// </summary>
        async void UploadFileApi(int ConfigId)
        {

            isUploading = true;
            try
            {
                await dm.api.UploadFile($"/v1/misc/UploadFile?Container=userprofilepics", RequestMethod.POST, fileUpload.BytesToUpload
                 .ToArray(), ConfigId.ToString(), $"{ConfigId}.{fileUpload.FileExtention.Replace(".","")}").ConfigureAwait(true);


                var (success_2, uri) = await dm.api.CallApiAsync<string>($"/v1/profile/EndUpload?Id={ConfigId}", RequestMethod.PUT);

                // Only the returned URI is checked; an empty URI clears the flag without any
                // message.
                if (!string.IsNullOrWhiteSpace(uri))
                {

                    Device.BeginInvokeOnMainThread(() =>
                    {

                        // Both the picture on this page and the parent's stored team URL switch to
                        // the new URI.
                        TeamProfilePicture.Source = uri;
                        qh_Parent.parentPageTeamURL = uri;
                        isUploading = false;

                        ai_Loader.IsVisible = false;
                        // Also hides the shared loading overlay before showing the confirmation.
                        OverlayController.HideOverlay();
                        DisplayAlert("Notice", "Team picture has been updated successfully!", "Close");
                    });
                   
                }
                else
                {
                    isUploading = false;
                }
                   
            }
            catch (Exception ex)
            {
                // Any exception clears the flag so a later tap can start a new upload.
                isUploading = false;
            }

        }
    }
}
