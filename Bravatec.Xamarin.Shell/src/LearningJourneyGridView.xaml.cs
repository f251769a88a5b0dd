/*
 * Wraps a LearningJourneyGrid in its own page. The constructor stores the data manager, shows a
 * navigation bar with a back button only on iOS, titles the page from the configuration's Name and
 * passes the same arguments on to the grid.
 */
using Bravatec.Core.Models.Api.LearningJourney;
using Bravatec.Xamarin.Forms.Classes;
using Bravatec.Xamarin.Shell.Classes;
using Bravatec.Xamarin.Shell.Controls.Widgets;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class LearningJourneyGridView : ContentPage
    {
        DataManager dataManager;

        StackLayout sl_JourneysModal;

        private Api api = new Api();

        public LearningJourneyGridView(DataManager dm, int JourneyId, ConfigurationExtended ce = null, Configuration _config = null)
        {
            dataManager = dm;

            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetHasBackButton(this, Device.RuntimePlatform == Device.iOS);

            // Callers must supply _config, because its Name becomes the title.
            Title = _config.Name;

            BackgroundColor = Color.LightGray;

            Content = new LearningJourneyGrid(dm, JourneyId, ce, _config);
        }
    }
}
