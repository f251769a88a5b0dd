/*
 * Shows a searchable, filterable list of the surveys assigned to the current user and sends a tap
 * to the matching survey page. The constructor builds the layout, starts a background fetch of
 * survey descriptions and statuses, and applies the first filter. When the statuses arrive,
 * GetSurveysCompleted prunes them and redraws on the main thread. DrawSurveys is the one place
 * that turns l_CurrentSurveys, the search text and activeFilter into SurveyListItem rows, and both
 * the search box and the filter labels call it. Taps go through Lv_List_ItemTapped, guarded by
 * SurveyClicked, which OnAppearing clears when the page is shown again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bravatec.Xamarin.Forms.Menu;
using Bravatec.Xamarin.Forms;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
	/// <summary>
	/// The class to define the Surveys hub page
	/// </summary>
	public class Surveys : MenuContainerPage
	{
		#region Private members

		//Create all BRAVATEC objects
		Entry e_Search;
        /// <summary>
        /// Items bound here are SurveyListItem instances built by DrawSurveys. The tap handler
        /// reads them back as Generic_Survey, which works because SurveyListItem derives from it.
        /// </summary>
        ListView lv_List;
		DataManager DataManager;
        ActivityIndicator ai_Loading;
        Label lbl_NoSurveys;
        StackLayout sl_FilterStates;
        /// <summary>
        /// Holds the survey statuses from the API after GetSurveysCompleted removes excluded IDs
        /// and display types. Every redraw filters from this list.
        /// </summary>
        internal List<Generic_Survey> l_CurrentSurveys = new List<Generic_Survey>();
        internal List<SurveyDescriptions> l_SurveyDescriptons = new List<SurveyDescriptions>();
        /// <summary>
        /// Holds the links fetched for the tapped survey assignment, set just before SurveyInfo is
        /// pushed with this page.
        /// </summary>
        public List<GenericLink> l_EventInfo;
        /// <summary>
        /// Holds the ClassId of the highlighted filter label, or null when the same label was
        /// tapped twice. Null and "view all" both show every survey.
        /// </summary>
        string activeFilter;
        /// <summary>
        /// Rebuilt from scratch on each DrawSurveys call and assigned as the list's ItemsSource.
        /// </summary>
        internal List<Generic_Survey> l_SurveysToDraw;
        private List<Generic_SurveyQuestion> l_ReviewQuestions = new List<Generic_SurveyQuestion>();
        private List<Generic_SurveySection> l_ReviewSections = new List<Generic_SurveySection>();
        Generic_Survey Review_sl;
        List<string> nonActiveFilters = new List<string>();
        List<Generic_Survey> l_SurvyesFilterd;
        /// <summary>
        /// Set on the first tap so that further taps are ignored. It is cleared in OnAppearing, on
        /// Cancel, and after a successful Edit fetch.
        /// </summary>
        bool SurveyClicked;

		#endregion

		/// <summary>
		/// Implementation of on appearing function
		/// </summary>
		protected override void OnAppearing()
        {
            base.OnAppearing();
            // Re-arms list taps when the user comes back to this page from a survey page.
            SurveyClicked = false;
        }

		/// <summary>
		/// The enum for the different question types
		/// </summary>
		internal enum Question_Type
		{
			YesNo,
			TrueFalse,
			MCQ_Single,
			MCQ_Multi,
			FreeType,
			DropList,
			Rating,
			Scale
		};

		/// <summary>
		/// The constructor function
		/// </summary>
		/// <param name="dataManager">The data manager object to be passed through the page</param>
		public Surveys(DataManager dataManager, bool StartNewSurvey = false) : base(false)
		{            
			DataManager = dataManager;

            // Uses a configured title under the "Surveys" key when PageTitles has one, otherwise
            // the literal text.
            Title = DataManager.Options.PageTitles != null && DataManager.Options.PageTitles.Keys.Contains("Surveys") ? DataManager.Options.PageTitles["Surveys"] : "Surveys";
            BackgroundColor = DataManager.Options.PageBackground;
            NavigationPage.SetHasBackButton(this, DataManager.Options.ShowNavbarButtons);
            NavigationPage.SetHasNavigationBar(this, DataManager.Options.ShowNavBarMenu);

            if (DataManager.Options.BackgroundImage != null)
                BackgroundImageSource = DataManager.Options.BackgroundImage;

			Grid g_Surveys = new Grid()
			{
				Padding = 0,
                RowSpacing =0
			};

			//add row definitions for the surveys page.
			g_Surveys.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
			// Row 0 sizes to the search frame, row 1 is a fixed 45-unit strip for the filter
			// labels, and row 2 takes the remaining height for the list.
			g_Surveys.RowDefinitions.Add(new RowDefinition { Height = new GridLength(45) });
            g_Surveys.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });


            // Starts disabled. DrawSurveys enables it, which already happens during construction
            // through the first filter call.
            e_Search = new Entry
            {
                HeightRequest = 45,
                BackgroundColor = DataManager.Options.SearchBar,
                TextColor = DataManager.Options.DarkText,
                PlaceholderColor = DataManager.Options.PlaceholderTextColour,
                IsEnabled = false,
                Placeholder = HelperMethods.GetTranslationText("Search", DataManager),
                VerticalOptions = LayoutOptions.Center,
                Keyboard = Keyboard.Create(KeyboardFlags.None),
                AutomationId = "srvys_SearchEntry",
                FontFamily = DataManager.Options.TextFamily
            };
            // Every keystroke logs the current text and redraws, so filtering is live rather than
            // on submit.
            e_Search.TextChanged += (sender, e) =>
            {
                DataManager.RecordActivity((int)DataManager.Activity.EventSearchedOn, string.Format("Events - Search Text Changed - {0}", e_Search.Text));
                DrawSurveys();
            };

            Frame f_Search = new Frame
            {
                HasShadow = false,
                BackgroundColor = DataManager.Options.PageBackground,
                Padding = new Thickness(10, 5),
                Content = e_Search,
            };

            g_Surveys.Children.Add(f_Search, 0, 0);

            ScrollView scr_Filters = new ScrollView { Orientation = ScrollOrientation.Horizontal };

            // Filter states
            sl_FilterStates = new StackLayout
            {
                Spacing = 5,
                BackgroundColor = Color.Transparent,
                Orientation = StackOrientation.Horizontal,

                Margin = new Thickness(20, 0, 0, 0),
            };

            scr_Filters.Content = sl_FilterStates;

            // Starts in the active colour because the constructor later makes "view all" the
            // active filter. When Primary and AltPrimary differ, AltPrimary is used.
            Label lbl_All = new FontLabel
            {
                Text = "View all",
                ClassId = "view all",
                TextColor = DataManager.Options.Primary == DataManager.Options.AltPrimary? DataManager.Options.Primary : DataManager.Options.AltPrimary,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = dataManager.Options.LargeTextSize,
                Margin = new Thickness(5),
                FontFamily = dataManager.Options.TextFamilyBold,
                AutomationId = "srvys_ViewAllBtn"
            };
            // Each label passes a string that equals its own ClassId. The highlight loop in
            // OnFilterButtonClick only finds the active label if the two match.
            TapGestureRecognizer tgr_View = new TapGestureRecognizer { Command = new Command(() => OnFilterButtonClick("view all")) };
            lbl_All.GestureRecognizers.Add(tgr_View);

            Label lbl_NotStarted = new FontLabel
            {
                Text = "Not started",
                ClassId = "not started",
                TextColor = DataManager.Options.Secondary,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = dataManager.Options.LargeTextSize,
                Margin = new Thickness(5),
                FontFamily = dataManager.Options.TextFamilyBold,
                AutomationId = "srvys_NotStartedBtn"
            };
            TapGestureRecognizer tgrnot = new TapGestureRecognizer { Command = new Command(() => OnFilterButtonClick("not started")) };
            lbl_NotStarted.GestureRecognizers.Add(tgrnot);

            Label lbl_PartComplete = new FontLabel
            {
                Text = "Part complete",
                ClassId = "part complete",
                TextColor = DataManager.Options.Secondary,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = dataManager.Options.LargeTextSize,
                Margin = new Thickness(5),
                FontFamily = dataManager.Options.TextFamilyBold,
                AutomationId = "srvys_PartCompleteBtn"
            };
            TapGestureRecognizer tgrpart = new TapGestureRecognizer { Command = new Command(() => OnFilterButtonClick("part complete")) };
            lbl_PartComplete.GestureRecognizers.Add(tgrpart);

            sl_FilterStates.Children.Add(lbl_All);
            sl_FilterStates.Children.Add(lbl_NotStarted);
            sl_FilterStates.Children.Add(lbl_PartComplete);         
            

            g_Surveys.Children.Add(scr_Filters, 0, 1);

			lv_List = new ListView(ListViewCachingStrategy.RetainElement)
			{
                BackgroundColor = Color.Transparent,
				SeparatorVisibility = SeparatorVisibility.None,
				RowHeight = 60,
                AutomationId = "srvys_SurveysLV"
            };

            AutomationProperties.SetIsInAccessibleTree(lv_List, false);

            // With RetainElement, each row's template is kept for its item. The template binds to
            // the SurveyListItem properties.
            lv_List.ItemTemplate = new DataTemplate(typeof(SurveysListViewDataTemplate));

			lv_List.ItemTapped += Lv_List_ItemTapped;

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

            lbl_NoSurveys = new Label
            {
                Text = "No Surveys",
                IsVisible = false,
                FontSize = 16,
                TextColor = DataManager.Options.AlternativeTextOnDarkBackground,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 80, 0, 0),
                FontFamily = DataManager.Options.TextFamily
            };

            // The list, the empty-state label and the loading indicator share row 2 and overlap.
            // Later children draw over earlier ones.
            g_Surveys.Children.Add(lv_List, 0, 2);
            g_Surveys.Children.Add(lbl_NoSurveys, 0, 2);
            g_Surveys.Children.Add(ai_Loading, 0, 2);

			//attempt to get descriptions
			try
			{
				// The fetch is started without awaiting it. The constructor finishes and the page
				// shows the loading indicator while the requests run on a pool thread.
				Task.Run(async () =>
				{
				   (bool success, List<SurveyDescriptions> _l_SurveyDescription) =  await DataManager.api.CallApiAsync<List<SurveyDescriptions>>(
						String.Format("/v1/survey/AllSurveys"), RequestMethod.GET).ConfigureAwait(false);
                    // A failed description call keeps the existing empty list and still goes on to
                    // request statuses.
                    if (success)
                        l_SurveyDescriptons = _l_SurveyDescription;
                    (bool surveysSuccess, List<Generic_Survey> _l_Generic_Surveys) = await DataManager.api.CallApiAsync<List<Generic_Survey>>(
                        String.Format("/v1/survey/SurveyStatus"), RequestMethod.GET).ConfigureAwait(false);
                    // If the status call fails, GetSurveysCompleted never runs. The loading
                    // indicator then stays visible and the list stays as drawn at construction.
                    if (surveysSuccess)
                    {
                        l_CurrentSurveys = _l_Generic_Surveys;
                        GetSurveysCompleted();
                    }                
                });

			}catch(Exception i)
			{
				i.ToString();
			}
            // The indicator is made visible before the first draw below. This keeps DrawSurveys'
            // default case from showing "No Surveys" while data is still loading.
            ai_Loading.IsRunning = true;
            ai_Loading.IsVisible = true;

            //Draw Background
            if (dataManager.Options.PageBackgroundImageSource != null)
            {
                // The background image is added first so the survey grid, now transparent, is
                // layered over it.
                Grid pageGrid = new Grid();
                pageGrid.Children.Add(new Image { Source = dataManager.Options.PageBackgroundImageSource, Aspect = Aspect.AspectFill });
                pageGrid.Children.Add(g_Surveys);
                g_Surveys.BackgroundColor = Color.Transparent;
                Content = pageGrid;
            }
            else
            {
                Content = g_Surveys;
            }

            // activeFilter is still null here, so this call sets it to "view all", highlights that
            // label and draws the still-empty list.
            OnFilterButtonClick("view all");

            if (StartNewSurvey)
            {
                // Adds a fourth row, 50 units high, below the list to hold the button.
                g_Surveys.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
                Button surveyBtn = new Button
                {
                    FontFamily = DataManager.Options.TextFamily,
                    FontSize = DataManager.Options.LargeTextSize,
                    Text = "Start new survey"
                };
                surveyBtn.BackgroundColor = DataManager.Options.ButtonBackground;
                surveyBtn.TextColor = DataManager.Options.ButtonText;
                surveyBtn.FontAttributes = FontAttributes.Bold;
                surveyBtn.CornerRadius = DataManager.Options.MainButtonBorders;
                surveyBtn.AutomationId = "srvys_NewSurveyBtn";
                g_Surveys.Children.Add(surveyBtn, 0, 3);
                surveyBtn.Clicked += async (sender, e) =>
                {
                    // Disabled on the first click so that repeated clicks do not request several
                    // assignments.
                    surveyBtn.IsEnabled = false;
                    // This is the fallback survey ID, kept only if no current survey has a
                    // different ID. For example, with surveys 4769 and 120 in the list, the first
                    // survey that is not 4769, here 120, is used instead.
                    int i_FakeSurvey = 4769;

                    if (l_CurrentSurveys.Where(c => c.SurveyId != 4769).Count() > 0)
                    {
                        i_FakeSurvey = l_CurrentSurveys.Where(f => f.SurveyId != 4769).FirstOrDefault().SurveyId;
                    }

                    (bool success, IdObj id) = await Task.Run(async () => await DataManager.api.CallApiAsync<IdObj>(
                            String.Format($"/v1/survey/NewAssign?MultiUserId={DataManager.MultiUser.MultiUserId}&SurveyId={i_FakeSurvey}"), RequestMethod.POST).ConfigureAwait(false));
                    // id?.Id > 0 is false when id is null, so only a positive assignment ID goes
                    // on.
                    if (success && id != null && id?.Id > 0)
                    {
                        // Builds a local survey record for the new assignment, live from now for
                        // one year, instead of reloading the list from the API.
                        Generic_Survey sl = new Generic_Survey { SurveyAssignId = id.Id, Title = "Feedback Survey", LiveStartDate = DateTime.Now, LiveEndDate = DateTime.Now.AddYears(1), Active = true, SurveyId = i_FakeSurvey };

                        // Navigation is posted to the main thread because the API call may
                        // complete on another thread.
                        Device.BeginInvokeOnMainThread(() =>{
                            Navigation.PushAsync(new SurveyInfo(DataManager, this, sl));
                        });  
                    }
                };           
            }
        }
       
		/// <summary>
		/// Implementation of the function that happens when survey finish retrieving
		/// </summary>
		void GetSurveysCompleted()
		{
			try
			{
                // Surveys with these IDs are dropped before anything is drawn.
                List<int> l_Eradicate = new List<int> { 951, 3263, 3416, 3417 };
                l_CurrentSurveys = l_CurrentSurveys.Where(w => !l_Eradicate.Contains(w.SurveyId)).ToList();
                // Surveys of display type 21 or 22 are also removed from the list.
                l_CurrentSurveys = l_CurrentSurveys.Where(w => w.Display_Type != 21 && w.Display_Type != 22).ToList();
                // Runs on the main thread because this method is called from the background fetch
                // task and changes UI elements.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // This draw runs while the loading indicator is still visible, so the default
                    // filter case keeps "No Surveys" hidden. The count check below shows it
                    // afterwards if no surveys remain.
                    DrawSurveys();
                    //hide loading indicator
                    ai_Loading.IsRunning = false;
                    ai_Loading.IsVisible = false;

                    if (l_CurrentSurveys.Count == 0)
                    {
                        lbl_NoSurveys.IsVisible = true;
                    }
                });
			}
			catch (Exception f)
			{
				// Any exception from the pruning is passed to the shared fault handler instead of
				// propagating to the fetch task.
				DataManager.GenericFaultHandling(f);
			}
		}


        void OnFilterButtonClick(string filter)
        {
            // Tapping the active filter again turns it off. For example, with "not started"
            // active, tapping it sets null, so the list shows all surveys and no label is
            // highlighted. Tapping "part complete" instead switches straight to that filter.
            activeFilter = filter == activeFilter ? null : filter;
            DrawSurveys();

            // Update button stylings to indicate active/non active
            foreach (var button in sl_FilterStates.Children)
            {
                if (button != null)
                {
                    // Only the label whose ClassId equals activeFilter gets the active colour.
                    // When activeFilter is null, none match and all labels go back to Secondary.
                    if (button.ClassId == activeFilter)
                    {
                        if (button is Label l)
                        {
                            l.TextColor = DataManager.Options.Primary == DataManager.Options.AltPrimary ? DataManager.Options.Primary : DataManager.Options.AltPrimary;
                        }
                        button.BackgroundColor = Color.Transparent;
                    }
                    else
                    {
                        if (button is Label l1)
                        {
                            l1.TextColor = DataManager.Options.Secondary;
                        }

                        button.BackgroundColor = Color.Transparent;
                    }
                }
            }
        }

        void DrawSurveys()
        {
            e_Search.IsEnabled = true;
            lbl_NoSurveys.IsVisible = false;

            // A null entry text is treated as empty. An empty string is contained in every title,
            // so no search text matches all surveys.
            string s_Search = "";

            if (e_Search.Text != null)
            {
                s_Search = e_Search.Text;
            }

            l_SurveysToDraw = new List<Generic_Survey>();
            // Titles are matched without regard to case by lowering both sides. For example, "fee"
            // matches "Feedback Survey".
            List<Generic_Survey> l_SurvyesFilterd = l_CurrentSurveys.Where(w => w.Title.ToLower().Contains(s_Search.ToLower())).OrderBy(o => o.Title).ToList();

            // A null filter maps to the empty string and lands in the default case.
            switch (activeFilter ?? "")
            {
                case "not started":
                    // Status strings are compared exactly and with case, against the API's "Not
                    // Started" form.
                    l_SurvyesFilterd = l_SurvyesFilterd.Where(w => w.Status == "Not Started").OrderBy(o => o.Title).Where(w => w.Title.ToLower().Contains(s_Search.ToLower())).ToList();
                    if (l_SurvyesFilterd.Count == 0)
                        lbl_NoSurveys.IsVisible = true;
                    break;
                case "part complete":
                    l_SurvyesFilterd = l_SurvyesFilterd.Where(w => w.Status == "Part Complete").OrderBy(o => o.Title).Where(w => w.Title.ToLower().Contains(s_Search.ToLower())).ToList();
                    if (l_SurvyesFilterd.Count == 0)
                        lbl_NoSurveys.IsVisible = true;
                    break;
                case "complete":
                    // This filter counts "Submitted" surveys as complete as well.
                    l_SurvyesFilterd = l_SurvyesFilterd.Where(w => w.Status == "Complete" || w.Status == "Submitted").OrderBy(o => o.Title).Where(w => w.Title.ToLower().Contains(s_Search.ToLower())).ToList();
                    if (l_SurvyesFilterd.Count == 0)
                        lbl_NoSurveys.IsVisible = true;
                    break;
                default:
                    // The default case starts again from l_CurrentSurveys and applies only the
                    // search text, so every status is shown.
                    l_SurvyesFilterd = l_CurrentSurveys.OrderBy(o => o.Title).Where(w => w.Title.ToLower().Contains(s_Search.ToLower())).ToList();
                    // Unlike the other cases, this one holds back the empty-state label while
                    // loading is in progress.
                    if (l_SurvyesFilterd.Count == 0 && ai_Loading.IsVisible == false)
                        lbl_NoSurveys.IsVisible = true;
                    break;
            }

            foreach (Generic_Survey a in l_SurvyesFilterd)
            {
                // Copies the survey's fields into a row item, together with display colours and
                // fonts from the options, so the row template can bind to them.
                var sl = new SurveyListItem
                {
                    dm = DataManager,
                    TextColour = DataManager.Options.DarkText,
                    BackgroundColour = Color.White,
                    SurveyId = a.SurveyId,
                    Title = a.Title,
                    LiveStartDate = a.LiveStartDate,
                    LiveEndDate = a.LiveEndDate,
                    CreateDate = a.CreateDate,
                    SurveyAssignId = a.SurveyAssignId,
                    Status = a.Status,
                    Active = a.Active,
                    Percentage_Complete = a.Percentage_Complete,
                    Display_Type = a.Display_Type,
                    DividerColour = DataManager.Options.PageBackground,
                    SecondaryColor = DataManager.Options.DarkGrey,
                    FontFamily = DataManager.Options.TextFamily,
                    HeaderSize = DataManager.Options.SecondaryTextSize
                };
                l_SurveysToDraw.Add(sl);
            }
            lv_List.ItemsSource = l_SurveysToDraw;
        }

        /// <summary>
        /// Navigate to the surveys info page.
        /// </summary>
        async void Lv_List_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            //set label as tapped variable
            Generic_Survey sl = e.Item as Generic_Survey;
            //remove the selected item

            lv_List.SelectedItem = null;

            // Stops a second tap from starting another navigation before this one has finished.
            if (SurveyClicked)
                return;

            SurveyClicked = true;

            // Complete surveys, and submitted ones of any type except Ask_A_Question, open in
            // SurveySummary. The flag stays set until the page reappears.
            if (sl.Status == "Complete" || (sl.Status == "Submitted" && sl.Display_Type != (int)Statics.SurveyDisplayType.Ask_A_Question))
            {
                await Navigation.PushAsync(new SurveySummary(DataManager, sl));
                return;
            }

            // Submitted Ask_A_Question surveys let the user choose between reviewing and editing.
            if (sl.Display_Type == (int)Statics.SurveyDisplayType.Ask_A_Question && sl.Status == "Submitted")
            {
                var action = await DisplayActionSheet(sl.Title, "Cancel", null, "Review", "Edit");
                // A result that matches no case skips the switch and goes on to SurveyInfo below.
                switch (action)
                {
                    case "Review":
                        await Navigation.PushAsync(new SurveySummary(DataManager, sl));
                        return;
                    case "Edit":
                        // Edit loads the latest sections and questions for this assignment, then
                        // breaks out of the switch and goes on to SurveyInfo below.
                        Review_sl = sl;
                        (bool Reviewsuccess, LatestStatus responseObject) = await Task.Run(async () => await DataManager.api.CallApiAsync<LatestStatus>(
                               $"/v1/survey/SurveyData?AssignId={Review_sl.SurveyAssignId}&SurveyId={sl.SurveyId}").ConfigureAwait(false));
                        // If the fetch fails, the previous review lists are kept and the flag
                        // stays set while navigation continues.
                        if (Reviewsuccess)
                        {
                            l_ReviewSections = responseObject.l_CurrentSections;
                            l_ReviewQuestions = responseObject.l_CurrentQuestions;

                            foreach (var ss in l_ReviewQuestions.OrderBy(o => o.DisplayOrder))
                            {
                                var m_Full_Ans = responseObject.l_CurrentAnswers.LastOrDefault(l => l.SurveyQuestionId == ss.Id);
                            }
                            SurveyClicked = false;
                        }
                        break;
                    // Cancel re-arms taps and returns without navigating.
                    case "Cancel":
                        SurveyClicked = false;
                        return;
                }
            }
            (bool _success, List<GenericLink> _l_EventInfo) = await DataManager.api.CallApiAsync<List<GenericLink>>(
                 string.Format("/v1/misc/GenericLink?keyId=854&objectTableId=80&objectIds={0}", sl.SurveyAssignId));
            // The links are stored on the page whether or not the call succeeded, right before the
            // page is passed to SurveyInfo.
            l_EventInfo = _l_EventInfo;

            await Navigation.PushAsync(new SurveyInfo(DataManager, this, sl));
        }

        /// <summary>
        /// The class to define a survey item in the list.
        /// </summary>
        public class SurveyListItem : Generic_Survey
		{
			//public data objects
			public DataManager dm;
			/// <summary>
			/// These are read-only views onto Generic_Survey fields for the row template.
			/// DescriptionText is always empty.
			/// </summary>
			public string TitleText { get => Title; }
			public string DescriptionText { get => ""; }
            public string SurveyStatus {get => Status;}
			/// <summary>
			/// White by default, green for Complete or Submitted, and orange for Part Complete. Any
			/// other status, such as Not Started, stays white.
			/// </summary>
			public Color StatusColor
			{
				get
				{
					Color c = Color.White;

					switch (Status)
					{
						case "Complete":
                        case "Submitted":
							c = Color.Green;
							break;

						case "Part Complete":
							c = Color.Orange;
							break;
					}

					return c;
				}
			}
			/// <summary>
			/// When the status colour is white, the border uses a fixed grey instead; otherwise it
			/// matches the status colour.
			/// </summary>
			public Color StatusBorderColor { get => ((StatusColor == Color.White) ? Color.FromHex("4D4D4D") : StatusColor ); }
			public Color TextColour { get; set; }
			public Color BackgroundColour { get; set; }

			/// <summary>
			/// Always a GridLength of zero.
			/// </summary>
			public GridLength Spacing
			{
				get
				{
					return new GridLength(0);
				}
			}
			public Color DividerColour { get; set; }
			public Color SecondaryColor { get; set; }
			public string FontFamily { get; set; }
			public double HeaderSize { get; set; }
		}
	}
}
