/*
 * Shows one survey section's title and HTML description on a scrolling page, with a button that
 * moves on to the given question and then takes this intro out of the navigation stack.
 */
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// Introduces a survey section with its title and description before its first question.
    /// </summary>
    public class SurveySectionIntro : MenuContainerPage
    {
        public SurveySectionIntro(DataManager dataManager, Surveys surveys, Generic_Survey survey, Generic_SurveySection section, Generic_SurveyQuestion question, SurveyInfo parent, bool firstSectionQuestions) : base(false)
        {
            Title = survey.Title;
            BackgroundColor = dataManager.Options.PageBackground;

            // The flag only changes the label: Start when it is true, Continue otherwise; the
            // click does the same thing in both cases.
            var btn_Start = new Button { Text = firstSectionQuestions ? "Start" : "Continue", BackgroundColor = dataManager.Options.ButtonBackground, TextColor = dataManager.Options.ButtonText };
            btn_Start.Clicked += async (sender, e) =>
            {
                // The question page gets the parent SurveyInfo's l_SurveyAnswers, so answers
                // collect in the parent's list. The intro is removed afterwards, so going back
                // from the question does not return to it.
                await Navigation.PushAsync(new SurveyQuestion(dataManager, parent, question, surveys, survey, section, parent.l_SurveyAnswers));
                Navigation.RemovePage(this);
            };

            Content = new ScrollView
            {
                Content = new StackLayout
                {
                    Padding = 20,
                    Spacing = 15,
                    Children =
                    {
                        new Label { Text = section.Title, FontSize = dataManager.Options.LargeTextSize, TextColor = dataManager.Options.DarkText },
                        new Label { Text = section.Description, TextType = TextType.Html, TextColor = dataManager.Options.DarkText },
                        btn_Start
                    }
                }
            };
        }
    }
}
