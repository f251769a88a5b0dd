/*
 * Shows a read-only summary of one survey assignment: each question with its recorded answer. The
 * constructor builds a grid with the survey title in a header row and, below it, a scrolling stack
 * with a loading indicator laid over it. It then fetches sections, questions and answers from the
 * API on a background task. GetSurveyAnswersCompleted numbers the questions across sections, then
 * switches to the main thread to add a question label, an answer label and a divider for each
 * question before hiding the indicator. If the API call fails, nothing is added and the indicator
 * keeps spinning.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
namespace Bravatec.Xamarin.Shell
{
    public class SurveySummary : Bravatec.Xamarin.Forms.Menu.MenuContainerPage
    {
        DataManager DataManager;
        Bravatec.Xamarin.Forms.Generic_Survey SurveyAssign;
        System.Collections.Generic.List<Bravatec.Xamarin.Forms.Generic_SurveyQuestion> l_Questions = new System.Collections.Generic.List<Bravatec.Xamarin.Forms.Generic_SurveyQuestion>();
        System.Collections.Generic.List<Bravatec.Xamarin.Forms.Generic_SurveySection> l_Sections = new System.Collections.Generic.List<Bravatec.Xamarin.Forms.Generic_SurveySection>();
        global::Xamarin.Forms.StackLayout sl_Summary;
        global::Xamarin.Forms.ActivityIndicator ai_Loader;

        public SurveySummary(DataManager dataManager, Bravatec.Xamarin.Forms.Generic_Survey sa_SurveyAssign)
          : base(false)
        {
            DataManager = dataManager;
            SurveyAssign = sa_SurveyAssign;

            Title = "Summary";
            global::Xamarin.Forms.NavigationPage.SetHasBackButton(this, true);
            // Whether the navigation bar shows depends on the ShowNavBarMenu option.
            global::Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, this.DataManager.Options.ShowNavBarMenu);

            if (this.DataManager.Options.BackgroundImage != null)
                this.BackgroundImageSource = this.DataManager.Options.BackgroundImage;

            this.ai_Loader = new global::Xamarin.Forms.ActivityIndicator()
            {
                HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Center,
                VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center,
                IsRunning = true,
                IsVisible = true,
                Color = dataManager.Options.ActivityIndicatorColor
            };

            // Row 0 (auto) holds the title header and row 1 (star) holds the scrolling summary
            // with the loader stacked over it in the same cell.
            var grid = new global::Xamarin.Forms.Grid()
            {
                Padding = 10,
                BackgroundColor = global::Xamarin.Forms.Color.White
            };

            grid.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition() { Height = new global::Xamarin.Forms.GridLength(1, global::Xamarin.Forms.GridUnitType.Auto) });
            grid.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition() { Height = new global::Xamarin.Forms.GridLength(1, global::Xamarin.Forms.GridUnitType.Star) });

            var headergrid = new global::Xamarin.Forms.Grid()
            {
                Padding = 0,
                Margin = 0,
                BackgroundColor = dataManager.Options.SearchBackground
            };



            headergrid.Children.Add(new global::Xamarin.Forms.Label
            {
                Text = sa_SurveyAssign.Title,
                TextColor = this.DataManager.Options.DarkText,
                FontSize = this.DataManager.Options.LargeTextSize,
                Margin = 0,
                FontFamily = this.DataManager.Options.TextFamilyBold,
                VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center,
                HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Center
            });


            grid.Children.Add(headergrid);

            var scrollView = new global::Xamarin.Forms.ScrollView();

            sl_Summary = new global::Xamarin.Forms.StackLayout();

            scrollView.Content = sl_Summary;

            // The scroll view and the loader share row 1. The loader is added afterwards, so it
            // draws on top until it is hidden.
            grid.Children.Add(scrollView, 0, 1);


            grid.Children.Add(ai_Loader, 0, 1);

            this.Content = grid;


            // This task is not awaited, so the page shows its layout and spinner at once while the
            // data loads.
            Task.Run(async () =>
            {
                (bool success, LatestStatus ls) = Task.Run(async () => await this.DataManager.api.CallApiAsync<LatestStatus>($"/v1/survey/SurveyData?AssignId={this.SurveyAssign.SurveyAssignId}&SurveyId={this.SurveyAssign.SurveyId}", Bravatec.Xamarin.Forms.RequestMethod.GET)).Result;

                // On failure nothing further happens, which leaves the loader visible and the
                // summary empty.
                if (success)
                {
                    // These replace the empty lists created with the fields, so the rendering step
                    // reads the fetched data.
                    this.l_Sections = ls.l_CurrentSections;
                    this.l_Questions = ls.l_CurrentQuestions;

                    // This runs on the worker thread. The method called here marshals its UI work
                    // to the main thread itself.
                    this.GetSurveyAnswersCompleted(ls.l_CurrentAnswers);
                }
            });
        }

        private void GetSurveyAnswersCompleted(System.Collections.Generic.List<Bravatec.Xamarin.Forms.Generic_SurveyAnswer> l_Answers)
        {
            // Numbering runs across all sections. For example, a section with Order 1 and two
            // questions gives them 1 and 2, and the first question of the section with Order 2
            // gets 3.
            int x = 1;
            foreach (var ss in this.l_Sections.OrderBy(o => o.Order))
            {
                // Questions whose SectionId matches no section are skipped here and keep whatever
                // DisplayOrder they arrived with.
                foreach (var q in this.l_Questions.Where(w => w.SectionId == ss.Id).OrderBy(o => o.QuestionOrder))
                {
                    q.DisplayOrder = x;
                    x++;
                }
            }

            // Labels and the loader must be changed on the main thread, because this method is
            // reached from a background task.
            global::Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                foreach (var question in this.l_Questions.OrderBy(o => o.DisplayOrder))
                {
                    // Questions with no matching section are left out of the summary, in line with
                    // the numbering loop above.
                    if (this.l_Sections.Where(t => t.Id == question.SectionId).Count() > 0)
                    {
                        this.sl_Summary.Children.Add(new global::Xamarin.Forms.Label()
                        {
                            Text = "Q" + question.DisplayOrder + ": " + question.QuestionDescription,
                            TextColor = this.DataManager.Options.DarkText,
                            FontSize = this.DataManager.Options.SecondaryTextSize,
                            Margin = 5,
                            FontFamily = this.DataManager.Options.TextFamily
                        });

                        // If a question has several answers, the last one in list order is shown.
                        // With no answer, the label reads "Ans: " followed by nothing.
                        var ans = l_Answers.LastOrDefault(l => l.SurveyQuestionId == question.Id);

                        this.sl_Summary.Children.Add(new global::Xamarin.Forms.Label
                        {
                            Text = "Ans: " + (ans?.Answer ?? ""),
                            Margin = new global::Xamarin.Forms.Thickness() { Bottom = 15, Left = 5, Right = 5, Top = 5 },
                            TextColor = this.DataManager.Options.DarkText,
                            FontSize = this.DataManager.Options.SecondaryTextSize,
                            FontFamily = this.DataManager.Options.TextFamily
                        });

                        this.sl_Summary.Children.Add(new global::Xamarin.Forms.BoxView
                        {
                            HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand,
                            HeightRequest = 1,
                            BackgroundColor = this.DataManager.Options.LightGrey
                        });
                    }
                }
                // The loader is hidden only after every row has been added, in the same
                // main-thread call.
                this.ai_Loader.IsVisible = false;
                this.ai_Loader.IsRunning = false;
            });
        }
    }
}
