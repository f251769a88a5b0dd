/*
 * Offers a survey with its formatted title and HTML description and gives two choices: go on to
 * the survey's info page, or leave it for now.
 */
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// Offers the engagement survey the menu received on opening: take it now or later.
    /// </summary>
    public class SplashSurvey : MenuContainerPage
    {
        public SplashSurvey(DataManager dataManager, Generic_Survey survey) : base(false)
        {
            Title = survey.TitleFormatted;
            BackgroundColor = dataManager.Options.PageBackground;

            var btn_Take = new Button { Text = "Take the survey", BackgroundColor = dataManager.Options.ButtonBackground, TextColor = dataManager.Options.ButtonText };
            btn_Take.Clicked += async (sender, e) =>
            {
                // This page is removed only after the push has finished, so it is no longer on top
                // when it is taken out, and going back from the survey info page skips the offer.
                await Navigation.PushAsync(new SurveyInfo(dataManager, new Surveys(dataManager, false), survey));
                Navigation.RemovePage(this);
            };
            var btn_Later = new Button { Text = "Not now" };
            // Returns to whichever page pushed this one and does nothing else with the survey.
            btn_Later.Clicked += (sender, e) => Navigation.PopAsync();

            Content = new StackLayout
            {
                Padding = 20,
                Spacing = 15,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new Label { Text = survey.TitleFormatted, FontSize = dataManager.Options.LargeTextSize, TextColor = dataManager.Options.DarkText, HorizontalTextAlignment = TextAlignment.Center },
                    new Label { Text = survey.Description, TextType = TextType.Html, TextColor = dataManager.Options.DarkText },
                    btn_Take,
                    btn_Later
                }
            };
        }
    }
}
