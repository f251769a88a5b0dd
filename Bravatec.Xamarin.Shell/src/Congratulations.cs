/*
 * Ends a quiz round with a summary page that hides the back button. Its one button rebuilds the
 * quiz navigation: every QuizSurveyQuestion, QuizIntroVideo and QuizHome page is removed from the
 * stack, a fresh QuizHome is pushed, and this page is removed last, so the new hub sits above the
 * pages the quiz was opened from plus any page not of those three types.
 */
using System.Linq;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// The end of a quiz round: the points scored over the round's questions, then back to the
    /// quiz hub.
    /// </summary>
    public class Congratulations : MenuContainerPage
    {
        public Congratulations(DataManager dataManager, string total, bool roundComplete, int questionCount, Generic_Configuration yourTeam) : base(false)
        {
            Title = "Congratulations";
            BackgroundColor = dataManager.Options.QuizPrimaryBGColor;
            NavigationPage.SetHasBackButton(this, false);

            var btn_Home = new Button { Text = "Back to the quiz", BackgroundColor = dataManager.Options.QuizPrimaryColor, TextColor = Color.White };
            btn_Home.Clicked += async (sender, e) =>
            {
                // the round's pages are taken off the stack so back does not return into it
                foreach (var page in Navigation.NavigationStack.Where(p => p is QuizSurveyQuestion || p is QuizIntroVideo || p is QuizHome).ToList())
                {
                    // The ToList snapshot is what allows pages to be removed from the stack while
                    // looping over them.
                    Navigation.RemovePage(page);
                }
                await Navigation.PushAsync(new QuizHome(dataManager));
                // Removed only after the push, so this page is no longer the one on screen when it
                // is taken off the stack.
                Navigation.RemovePage(this);
            };

            Content = new StackLayout
            {
                Padding = 20,
                Spacing = 15,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new Label { Text = roundComplete ? "Round complete!" : "Well done!", FontSize = dataManager.Options.LargeTextSize, TextColor = Color.White, HorizontalTextAlignment = TextAlignment.Center },
                    new Label { Text = $"{yourTeam?.Value} scored {total} points over {questionCount} questions", TextColor = Color.White, HorizontalTextAlignment = TextAlignment.Center },
                    btn_Home
                }
            };
        }
    }
}
