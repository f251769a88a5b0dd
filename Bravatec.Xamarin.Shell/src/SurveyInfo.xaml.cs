/*
 * Shows the intro screen for one survey: its title, an HTML description built from the survey
 * description, event information and section list, and a single action button. The constructor
 * lays out the page, then fetches sections, questions and stored answers on a background thread
 * when the settings manager reports a connection. GetSurveyQuestionCompleted numbers the questions
 * and links their dependencies, then posts DrawSurveyInfo to the main thread, which builds the
 * section items, sets the button text, shows the button and works out which questions can be
 * answered. The button handler then starts, resumes, reviews or submits the survey, and pushes the
 * first question or section intro page.
 */
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Bravatec.Xamarin.Shell
{
	public class SurveyInfo : MenuContainerPage
	{
        ListView lv_List;
        DataManager DataManager;

        ActivityIndicator ai_Loading;

        /// <summary>
        /// Parent survey list page; replaced by a new instance in the constructor when none is
        /// passed.
        /// </summary>
        Surveys s_parent;

        Generic_Survey surveylist;
        
        /// <summary>
        /// DisplayOrder of the question the survey is starting or resuming from, set before the
        /// next page is pushed.
        /// </summary>
        public int i_questionnumber;

        Button btn_Start;

        /// <summary>
        /// Set once an Ask_A_Question survey is opened through "Edit Survey", and never cleared; it
        /// forces the survey to open on its first question and first section.
        /// </summary>
        bool b_ReviewSurvey = false;

        string s_EventInfo;

        string DescriptionText;

        HtmlView htmlView;

		#region Constructor
		public SurveyInfo(DataManager dataManager, Surveys parent, Generic_Survey sl) : base(false) {

            s_parent = parent;
            // Only the first event entry's link description is used, and it is null when the
            // parent or its event list is missing.
            s_EventInfo = s_parent?.l_EventInfo?.FirstOrDefault()?.Link_Description?.ToString();

            surveylist = sl;

            DataManager = dataManager;

            BackgroundColor = Color.White;

            var i_ScreenHeight = Application.Current.MainPage.Height;

            Title = "";

            NavigationPage.SetHasBackButton(this, DataManager.Options.ShowNavbarButtons);
			NavigationPage.SetHasNavigationBar(this, DataManager.Options.ShowNavBarMenu);
            
            if (DataManager.Options.BackgroundImage != null) {
	            BackgroundImageSource = DataManager.Options.BackgroundImage;
            }

            // With no parent, a fresh Surveys instance supplies the description lists, and the
            // title update is posted to the main thread so it runs after the constructor has built
            // htmlView.
            if (s_parent == null) {
	            s_parent = new Surveys(DataManager, false);
	            SetUpSurveyTitle();
            }

            var parentGrid = new Grid();
            parentGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            parentGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

            var scrollview = new ScrollView() {
                Padding = new Thickness(20, 0),
                BackgroundColor = Color.Transparent
            };

            var stackLayout = new Grid();
            stackLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            stackLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            stackLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(52, GridUnitType.Absolute) });
            stackLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            stackLayout.Padding = new Thickness(0, 0);
            stackLayout.Margin = new Thickness(0, 0);
            stackLayout.IsClippedToBounds = true;

			var titleLabel = new FontLabel() {
	            Text = HelperMethods.StripHtmlFromString(surveylist.Title),
	            FontSize = dataManager.Options.LargeTextSize,
	            FontFamily = dataManager.Options.TextFamilyBold,
	            VerticalOptions = LayoutOptions.Center,
	            HorizontalOptions = LayoutOptions.Center,
	            TextColor = dataManager.Options.DarkText,
	            Margin = new Thickness(0, 20, 0, 0),
	            HorizontalTextAlignment = TextAlignment.Center
            };
            
            stackLayout.Children.Add(titleLabel);

            ai_Loading = new ActivityIndicator { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, IsRunning = true, IsVisible = true, Color = dataManager.Options.ActivityIndicatorColor };
            stackLayout.Children.Add(ai_Loading, 0, 1);

			// Height is a share of the main page height: 60% on Android, otherwise 55% above 700
			// units and 50% at or below it. For example, a page 800 high on iOS gives 440.
			htmlView = new HtmlView() {
	            TextColor = Color.Black,
	            FontFamily = DataManager.Options.TextFamily,
	            FontSize = DataManager.Options.SecondaryTextSize,
	            BackgroundColor = Color.White,
	            HorizontalTextAlignment = TextAlignment.Center,
	            VerticalTextAlignment = TextAlignment.Center,
	            FontAttributes = FontAttributes.Bold,
                HeightRequest = Device.RuntimePlatform == "Android"
                    ? Application.Current.MainPage.Height * 0.6
                    : Application.Current.MainPage.Height > 700 ? Application.Current.MainPage.Height * 0.55 : Application.Current.MainPage.Height * 0.5,
	            Margin = new Thickness(20, 5),
	            VerticalOptions = LayoutOptions.Start
            };

            parentGrid.Children.Add(stackLayout);

            scrollview.Content = null;

            var textBack = new BoxView() {
                BackgroundColor = Color.Transparent,
                Opacity = 0.5
            };

            Grid.SetRowSpan(textBack, 3);
            stackLayout.Children.Add(textBack);

            if(s_parent != null)
            {

                    // Looks up the description whose Id equals this survey's SurveyId; when none
                    // is found, "Feedback Survey" is used instead.
                    var description = parent?.l_SurveyDescriptons?.FirstOrDefault(f => f.Id == surveylist.SurveyId);

                    DescriptionText = description != null ? description.Description.ConvertUnicode() : "Feedback Survey";

                    // Event information
                    if (s_parent.l_EventInfo != null && s_parent.l_EventInfo.Count != 0)
                    {
                        DescriptionText += "\n\n" + s_EventInfo.ConvertUnicode();
                    }

                    // At this point SurveySections is still empty, so only the description and
                    // event text are rendered; DrawSurveyInfo calls this again once sections are
                    // known.
                    UpdateHtmlView();
            }

            // The button stays hidden until DrawSurveyInfo has run, so it can't be pressed before
            // questions have their DisplayOrder and the sections to draw exist.
            surveyAction = new Button()
            {

                CornerRadius = 5,
                BorderColor = Color.Transparent,
                BorderWidth = 0,
                Margin = new Thickness(20, 2, 20, 5),
                IsVisible = false,
                TextColor = Color.White,
                BackgroundColor = dataManager.Options.Primary,
                FontFamily = DataManager.Options.TextFamily,
                FontSize = DataManager.Options.SecondaryTextSize,
                HeightRequest = 40,
                Text = "Start",
	            AutomationId = "srveys_SurveyInfo_ActionBtn"
            };

            surveyAction.Clicked += Btn_Start_Clicked;

            // The field now refers to this second indicator, spanning the first two rows; this is
            // the one that ShowLoadFailed and DrawSurveyInfo hide.
            ai_Loading = new ActivityIndicator { Color = DataManager.Options.ActivityIndicatorColor, IsVisible = true, IsRunning = true, WidthRequest = 30, HeightRequest = 30, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center};
            stackLayout.Children.Add(ai_Loading, 0, 1);

            Grid.SetRowSpan(ai_Loading, 2);

             stackLayout.Children.Add(htmlView, 0, 1);

			Content = parentGrid;

			stackLayout.Children.Add(surveyAction, 0, 2);

			parentGrid.RaiseChild(stackLayout);

            settingsManager = DependencyService.Get<ISettingsManager>();
            // The connection check compares against the literal status "no connection"; with no
            // settings manager, the page takes the no-connection path.
            if(settingsManager != null && settingsManager.InternetConnectionStatus() != "no connection")
            {
                // The fetch runs off the UI thread, so GetSurveyQuestionCompleted also runs there
                // and must marshal any UI work back to the main thread.
                Task.Run(async () =>
                {
                  try
                  {

                    // The section, question and answer lists are only assigned when the call
                    // passes. On failure they stay as they were and a notice is shown.
                    var(pass, response) = await Task.Run(async () => await DataManager.api.CallApiAsync<LatestStatus>(string.Format("/v1/survey/SurveyData?AssignId={0}&SurveyId={1}", surveylist.SurveyAssignId, surveylist.SurveyId)));

                    if (pass)
                    {
                        l_SurveySections = response.l_CurrentSections;
                        l_SurveyQuestionToDraw = response.l_CurrentQuestions;
                        l_SurveyAnswers = response.l_CurrentAnswers;
                        GetSurveyQuestionCompleted();
                    }
                    else
                    {
                        ShowLoadFailed();
                    }
                  }
                  catch (Exception)
                  {
                      ShowLoadFailed();
                  }
                });
            }
            else
            {
                // The constructor returns without loading, so the loading indicator keeps running
                // and the button stays hidden.
                DisplayAlert("Warning!", "No internet connection was detected. You cannot proceed", "OK");
                return;
            }
        }
		#endregion

        protected override void OnDisappearing()
        {
            // Clears the double-tap guard so the button works again when the user comes back to
            // this page.
            isNavigating = false;
            base.OnDisappearing();
        }

        private void ShowLoadFailed()
        {
            // UI changes are posted to the main thread because this is called from the background
            // fetch.
            Device.BeginInvokeOnMainThread(() =>
            {
                ai_Loading.IsRunning = false;
                ai_Loading.IsVisible = false;
                DisplayAlert("Notice", "There appears to be an issue with this survey, please try again later.", "Close");
            });
        }

        #region Capture the Description and Survey information
        /// <summary>
        /// Rebuilds the whole HTML text each time: a paragraph with DescriptionText, then a
        /// "Sections" heading and one numbered heading and paragraph per section. With two
        /// sections, the headings read "1. &lt;title&gt;" and "2. &lt;title&gt;".
        /// </summary>
        private void UpdateHtmlView()
        {
            htmlView.Text = "\n\n<p style=\"font-size:14px;font-family:Arial, Helvetica, sans-serif;\">" + DescriptionText
            + "</p>";

            int i = 0;

            if (SurveySections.Any())
            {
                htmlView.Text += $"\n\n<h1 style=\"font-size:20px;font-family:Arial, Helvetica, sans-serif;\">Sections</h1>";
            }

            foreach (var item in SurveySections)
            {
                htmlView.Text += $"\n\n<h2 style=\"font-size:16px;font-family:Arial, Helvetica, sans-serif;\">{++i}. {item.Title}</h2>" +
                $"\n<div><p style=\"font-size:14px;font-family:Arial, Helvetica, sans-serif;\">{item.Description.ConvertUnicode()}</p>";
            }
        }
        #endregion

        #region Set up the title of the survey
        private void SetUpSurveyTitle()
        {
            Device.BeginInvokeOnMainThread(() =>
            {

                var desc = s_parent?.l_SurveyDescriptons?.FirstOrDefault(f => f.Id == surveylist.SurveyId);
                // The text set here is overwritten straight away by UpdateHtmlView, which builds
                // from DescriptionText instead.
                htmlView.Text = desc?.Description;

                UpdateHtmlView();

            });
        }
        #endregion

        #region Event to begin or resume the survey at the last answered question
        private async void Btn_Start_Clicked(object sender, EventArgs e)
        {

            // Guards against a second tap starting another navigation before the first one
            // finishes; OnDisappearing resets it.
            if (isNavigating)
                return;

            isNavigating = true;

            // Review mode only applies to Ask_A_Question surveys whose button DrawSurveyInfo
            // labelled "Edit Survey" because they were already submitted.
            if (surveylist.Display_Type == (int)Statics.SurveyDisplayType.Ask_A_Question)
            {
                if (surveyAction?.Text == "Edit Survey")
                {
                    b_ReviewSurvey = true;
                }
            }

            // The end date check comes before the button-text branches, so an expired survey can't
            // be started, resumed or reviewed.
            if(surveylist.LiveEndDate < DateTime.Now)
            {
                await DisplayAlert("Oops!", "The End Date has passed to be able to complete this survey", "OK");
                return;
            }

            if (surveyAction?.Text == "Survey Complete") {
               await Navigation.PopAsync();
               return;
            }

            if (surveyAction?.Text == "Resume Survey" || surveyAction?.Text == "Resume")
            {
                // DisplayAlert returns true for the accept button, so true means "Go to last
                // answered question" and false restarts from the first question.
                var checkanswered = await DisplayAlert("Resume Survey", "From where would you like to resume?", "Go to last answered question", "Check over previous answers");
                if (checkanswered)
                {

                    if(l_SurveyAnswers != null && l_SurveyAnswers.Count > 0)
                    {
                        // sort the answers by Id - asccending - will be the last question they answered
                        l_SurveyAnswers = l_SurveyAnswers.OrderBy(o => o.Id).ToList();
                    
                        // The answer with the highest Id is taken as the most recent one.
                        var sa_Last = l_SurveyAnswers.Last();

                        var sq = l_SurveyQuestionToDraw.FirstOrDefault(f => f.Id == sa_Last.SurveyQuestionId);
                        // If the last answer refers to a question that is not in the list, sq is
                        // null and the survey starts from the first question.
                        if (sq == null)
                        {
                            StartSurveyFromFirstQuestion();
                            return;
                        }
                        // The cast assumes GetSurveyQuestionCompleted gave this question a
                        // DisplayOrder, which it does for every question in a known section.
                        i_questionnumber = (int)sq.DisplayOrder;

                        // Example: the last answered question has order 4, question 5 depends on
                        // an answer "Yes" that was stored as "No", and question 6 has no
                        // dependency. Question 5 is skipped and the survey resumes at 6.
                        foreach(var s in l_SurveyQuestionToDraw.Where(w => w.DisplayOrder != null).OrderBy(o => o.DisplayOrder.Value))
                        {
                            // A question counts as reachable when it has no dependency, or when
                            // any stored answer to its dependency question equals its dependency
                            // value or one of its alternatives. The first reachable question
                            // ordered after the last answered one is where the survey resumes.
                            if (s.Dependancy_Id == null || l_SurveyAnswers.Count(c => c.SurveyQuestionId == s.Dependancy_Id && (c.Answer == s.Dependancy_Value || s.AlternativeDependancies.Contains(c.Answer))) > 0)
                            {
                                if(s.DisplayOrder > i_questionnumber)
                                {
                                    
                                    // this is the next one unanswered
                                    i_questionnumber = (int)s.DisplayOrder;
                                    // Returning here keeps the submission below from running once
                                    // a next question has been found.
                                    NextUnansweredQuestion(s);

                                    return;
                                }
                            }
                        }

                        // no unanswered question is left, so the survey is submitted
                        try
                        {
                            // Sends a PUT to submit the assignment when every reachable question
                            // after the last answer is done. On a false result or an exception
                            // nothing is shown and the page stays put.
                            var (submitted, _) = await Task.Run(async () => await DataManager.api.CallApiAsync<bool>(string.Format("/v1/survey/SubmitAssign?AssignId={0}", surveylist.SurveyAssignId), RequestMethod.Put));

                            if (submitted)
                            {
                                await DisplayAlert("Notice", "No more survey questions to complete. The survey will now be submitted", "Close");
                                // Pops to the root rather than just this page, because the survey
                                // is finished.
                                await Navigation.PopToRootAsync();
                            }
                        }
                        catch { }
                    }
                    else
                    {
                        StartSurveyFromFirstQuestion();
                    }

                }
                else
                {
                    StartSurveyFromFirstQuestion();
                }
            }
            else if (!b_ReviewSurvey)
            {

                StartSurveyFromFirstQuestion();
            }

            // In review mode neither branch above starts the survey, so this starts it here.
            if (b_ReviewSurvey)
            {
                StartSurveyFromFirstQuestion();
            }

        }
        #endregion

        #region Get the first question in the survey
        private void StartSurveyFromFirstQuestion()
        {

            // Picks the question with the lowest DisplayOrder. With no numbered questions sq is
            // null, and NextUnansweredQuestion then reads its SectionId.
            var sq = l_SurveyQuestionToDraw.Where(w => w.DisplayOrder != null).OrderBy(o => o.DisplayOrder.Value).FirstOrDefault();
            i_questionnumber = 1;

            NextUnansweredQuestion(sq);

        }
        #endregion

        #region Pass to the next unanswered question to start the survey from
        /// <summary>
        /// Finds the question's section among l_SurveySectionsToDraw, which only exists after
        /// DrawSurveyInfo. A survey with one section opens the question page directly; otherwise it
        /// opens the section intro for the first questions of that section. PushAsync is not
        /// awaited.
        /// </summary>
        private void NextUnansweredQuestion(Generic_SurveyQuestion sq)
        {
            var sqSection = l_SurveySectionsToDraw.FirstOrDefault(s => s.Id == sq.SectionId);

            if(sqSection == null)
            {
                DisplayAlert("Notice", "There appears to be an issue with this survey, please try again later.", "Close");
                return;
            }

            if (sqSection != null)
            {

                if (b_ReviewSurvey)
                {
                    // Review mode ignores the passed question and always starts from the
                    // lowest-ordered question and the first drawn section.
                    sq = l_SurveyQuestionToDraw.Where(w => w.DisplayOrder != null).OrderBy(o => o.DisplayOrder.Value).First();
                    sqSection = l_SurveySectionsToDraw.FirstOrDefault();
                }

                // Records the Id of the question the pushed page starts from.
                i_StartingQuestion = sq.Id;

                if (l_SurveySectionsToDraw != null && l_SurveySectionsToDraw.Count == 1)
                {
                    Navigation.PushAsync(new SurveyQuestion(DataManager, this, sq, s_parent, surveylist, sqSection, l_SurveyAnswers));
                }
                else {

                    Navigation.PushAsync(new SurveySectionIntro(DataManager, s_parent, surveylist, sqSection, sq, this, firstSectionQuestions: true));
                }

            }
        }
        #endregion

        #region Ordering the questions within the sections and draw them
        /// <summary>
        /// Runs on the background thread after a successful fetch. Any exception is caught and
        /// dropped, in which case DrawSurveyInfo is not scheduled and the button stays hidden.
        /// </summary>
        private void GetSurveyQuestionCompleted(){

            try
            {

                int showme = 1;

                // Drops questions whose SectionId matches none of the fetched sections, so every
                // remaining question gets a DisplayOrder below.
                l_SurveyQuestionToDraw = l_SurveyQuestionToDraw.Where(t => l_SurveySections.Select(s => s.Id).ToArray().Contains(t.SectionId)).ToList();

                // DisplayOrder runs 1, 2, 3… across sections by section Order, then by
                // QuestionOrder within each. Example: section Order 1 holds questions with
                // QuestionOrder 2 and 1, and section Order 2 holds one question; they get 1, 2 and
                // 3.
                foreach (var ss in l_SurveySections.OrderBy(o => o.Order))
                {

                    foreach (var q in l_SurveyQuestionToDraw.Where(w => w.SectionId == ss.Id).OrderBy(o => o.QuestionOrder))
                    {
                        q.DisplayOrder = showme;
                        showme += 1;
                    }
                }

                // Each entry is (source question Id, (target question Id, required answer text)).
                List<KeyValuePair<int, KeyValuePair<int, string>>> dependancies = new List<KeyValuePair<int, KeyValuePair<int, string>>>();

                l_SurveyQuestionToDraw.ForEach(sq => {

                    if (sq.QuestionParameters.Contains("~"))
                    {

                        // Example: QuestionParameters "YesText:Yes~12;Other" splits into
                        // "YesText:Yes~12" and "Other". Only the first contains "~", giving the
                        // entry (this question's Id, (12, "Yes")). A non-numeric target makes
                        // int.Parse throw, and that entry is skipped.
                        sq.QuestionParameters.Split(';').ForEach(p =>
                        {
                            if (p.Contains("~"))
                            {

                                var para = p.Split('~');
                                try
                                {
                                    dependancies.Add(new KeyValuePair<int, KeyValuePair<int, string>>(sq.Id, new KeyValuePair<int, string>(int.Parse(para[1]), para[0].Replace("YesText:", "").Replace("NoText:", ""))));
                                }
                                catch { }

                            }
                        });
                    }
                });

                // The target question's first dependency sets Dependancy_Id and Dependancy_Value.
                // Later ones only add their value to AlternativeDependancies and keep the first
                // source Id, so matching alternatives is still checked against that first source
                // question.
                dependancies.ForEach(d =>
                {
                    foreach (var s in l_SurveyQuestionToDraw)
                    {
                        if (s.Id == d.Value.Key)
                        {
                            if (s.Dependancy_Id == null)
                            {
                                s.Dependancy_Id = d.Key;
                                s.Dependancy_Value = d.Value.Value;
                            }
                            else
                            {
                                s.AlternativeDependancies.Add(d.Value.Value);
                            }
                        }
                    }
                });

                // DrawSurveyInfo changes controls, so it is posted to the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    DrawSurveyInfo();
                });
            }
            catch(Exception ex)
            {

            }

        }
        #endregion

        #region Capture the Sections of the survey

        /// <summary>
        /// Wraps a section with display properties for list rendering; DescriptionText is always
        /// empty and Spacing is always zero.
        /// </summary>
        public class SectionListItem : Generic_SurveySection {
            
            public string TitleText {
                get { return base.Title; }
            }

            public string DescriptionText {
                get { return ""; }
            }

            public Color TextColour { get; set; }

            public Color BackgroundColour { get; set; }

            public GridLength Spacing {
                get { return new GridLength(0, GridUnitType.Absolute); }
            }

            public Color DividerColour { get; set; }
        }
        #endregion

        #region Generic fields

        internal enum Question_Type
        {
            YesNo, TrueFalse, MCQ_Single, MCQ_Multi, FreeType, DropList, Rating, Scale
        }


        /// <summary>
        /// Sections ordered for the HTML list. UpdateHtmlView reads it, and it stays empty until
        /// DrawSurveyInfo fills it.
        /// </summary>
        List < Generic_SurveySection > SurveySections = new List<Generic_SurveySection > ();
        internal List < Generic_SurveyQuestion > l_AnswerableQuestions = new List < Generic_SurveyQuestion > ();
        internal List < Generic_SurveySection > l_SurveySections = new List < Generic_SurveySection > ();
        /// <summary>
        /// Null until DrawSurveyInfo runs; NextUnansweredQuestion depends on it.
        /// </summary>
        internal List < Generic_SurveySection > l_SurveySectionsToDraw;
        /// <summary>
        /// Assigned only by a successful fetch, then filtered and numbered in
        /// GetSurveyQuestionCompleted.
        /// </summary>
        internal List < Generic_SurveyQuestion > l_SurveyQuestionToDraw;
         internal List < int > l_SkippedQuestionIds = new List < int > ();
         /// <summary>
         /// Stored answers from the fetch; they are re-sorted by Id when resuming.
         /// </summary>
         internal List < Generic_SurveyAnswer > l_SurveyAnswers;
         internal int i_StartingQuestion = 1;

        Button surveyAction;
        ISettingsManager settingsManager;

        bool isNavigating = false;
		#endregion

		#region To render the items into the correct order

		/// <summary>
		/// Runs on the main thread after questions are numbered and linked. It builds the section
		/// items, reveals the button, picks its text from the stored answers and status, and
		/// collects the answerable questions.
		/// </summary>
		private void DrawSurveyInfo(){

            l_SurveySectionsToDraw = new List<Generic_SurveySection>();
            SurveySections = l_SurveySections.OrderBy(o => o.Order).ToList();

            foreach (var ss in l_SurveySections.OrderBy(o => o.Order))
            {

                var sli = new SectionListItem
                {

                    TextColour = DataManager.Options.DarkText,
                    BackgroundColour = Color.White,
                    Id = ss.Id,
                    SurveyId = ss.SurveyId,
                    Title = ss.Title.ConvertUnicode(),
                    Description = ss.Description.ConvertUnicode(),
                    Order = ss.Order
                };
                
                // Only one branding name sets a divider colour; for every other branding
                // DividerColour keeps its default.
                if (DataManager.Options.BrandingName == "Loungers") {
	                sli.DividerColour = DataManager.Options.DarkGrey;
                }

                l_SurveySectionsToDraw.Add(sli);
            }

            ai_Loading.IsRunning = false;
            ai_Loading.IsVisible = false;
            surveyAction.IsVisible = true;


            // The button text only changes when answers exist; otherwise it keeps "Start". A
            // submitted survey becomes "Edit Survey" for Ask_A_Question and "Survey Complete"
            // otherwise. Any other status gets "Resume", because the count is non-zero inside this
            // check.
            if(l_SurveyAnswers != null && l_SurveyAnswers.Count != 0)
            {
                if (surveylist.Status == "Submitted")
                {

                    if (surveylist.Display_Type == (int)Statics.SurveyDisplayType.Ask_A_Question)
                    {
                        surveyAction.Text = "Edit Survey";
                    }
                    else
                    {
                        surveyAction.Text = "Survey Complete";
                    }
                }
                else
                {
                    surveyAction.Text = l_SurveyAnswers.Count == 0 ? "Start" : "Resume";
                }
            }

            // Questions with no dependency value are always answerable.
            l_AnswerableQuestions = l_SurveyQuestionToDraw.Where(w => w.Dependancy_Value == null).ToList();

            foreach(var sq in l_SurveyQuestionToDraw.Where(w => w.Dependancy_Value != null))
            {
                // A dependency value such as "A|B" adds "A" and "B" as alternatives, so an answer
                // of "B" also satisfies it. Empty pieces from "A||B" are dropped.
                foreach(var c in sq.Dependancy_Value.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).ToList())
                {
                    sq.AlternativeDependancies.Add(c);
                }
            }

            // A dependent question is answerable when any stored answer to its Dependancy_Id
            // question matches its value or one of its alternatives.
            foreach(var sq_dep in l_SurveyQuestionToDraw.Where(w => w.Dependancy_Value != null)) {
                // This counts answers whose question id equals the dependency question.
                if (l_SurveyAnswers != null && l_SurveyAnswers.Count(c => c.SurveyQuestionId == sq_dep.Dependancy_Id.Value && (c.Answer == sq_dep.Dependancy_Value || sq_dep.AlternativeDependancies.Contains(c.Answer))) > 0)
                {
                    l_AnswerableQuestions.Add(sq_dep);
                }
            }

            // Redraws the HTML now that SurveySections holds the ordered sections.
            UpdateHtmlView();

            // Keeps only answerable questions whose section is among the fetched sections.
            l_AnswerableQuestions = l_AnswerableQuestions.Where(t => l_SurveySections.Select(s => s.Id).ToArray().Contains(t.SectionId)).ToList();
        }
		#endregion
	}
}
