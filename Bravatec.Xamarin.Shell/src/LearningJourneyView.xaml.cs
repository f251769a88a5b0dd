/*
 * Shows one user's learning journey as a page. The constructor shows a navigation bar with a back
 * button only on iOS, takes the title from the journey's configuration name and sets a
 * LearningJourneySection built from the same arguments as the content.
 */
using Bravatec.Xamarin.Shell.Classes;
using Bravatec.Xamarin.Shell.Controls.Widgets;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class LearningJourneyView : ContentPage
    {
        DataManager dataManager;

        StackLayout sl_JourneysModal;

        private Api api = new Api();

        public LearningJourneyView(DataManager dm, Bravatec.Core.Models.Api.LearningJourney.UserJourney userJourney, Bravatec.Xamarin.Forms.Classes.ConfigurationExtended ce)
        {
            dataManager = dm;

            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetHasBackButton(this, Device.RuntimePlatform == Device.iOS);

            Title = userJourney.Configuration.Name;

            BackgroundColor = Color.LightGray;

            Content = new LearningJourneySection(dm, userJourney, ce);
        }
    }
}
