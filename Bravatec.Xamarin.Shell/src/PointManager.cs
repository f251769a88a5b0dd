/*
 * Lists the prizes that can be bought with miles, cheapest first, under a line showing the user's
 * current miles. Prizes passed to the constructor are used as given. When none are passed, they
 * are fetched on the first appearance and kept for later ones.
 */
using System.Collections.Generic;
using System.Linq;
using Bravatec.Xamarin.Forms.Menu;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// The miles administrator's view of the prizes on offer (v1/points/Prizes) with their cost;
    /// the prize menu passes the prizes it already loaded.
    /// </summary>
    public class PointManager : MenuContainerPage
    {
        readonly DataManager DataManager;
        readonly ListView lv_Prizes = new ListView();
        /// <summary>
        /// Stays null until prizes are given or loaded. Once set, it is reused, so later
        /// appearances make no API call.
        /// </summary>
        List<Prizes> l_Prizes;

        public PointManager(DataManager dataManager, Options options, PointsHub hub, List<Prizes> prizes = null) : base(false)
        {
            DataManager = dataManager;
            l_Prizes = prizes;
            Title = "Manage Miles";
            BackgroundColor = options.PageBackground;
            lv_Prizes.ItemTemplate = new DataTemplate(() =>
            {
                var cell = new TextCell();
                cell.SetBinding(TextCell.TextProperty, "Name");
                // For example, a Cost of 250 shows as "250 miles".
                cell.SetBinding(TextCell.DetailProperty, "Cost", stringFormat: "{0} miles");
                return cell;
            });
            // The miles total is read from PointsHub once, when the page is built, and is not
            // refreshed afterwards.
            Content = new StackLayout
            {
                Children =
                {
                    new Label { Text = $"Your miles: {PointsHub.i_TotalPoints}", Margin = new Thickness(15, 10), TextColor = options.DarkText },
                    lv_Prizes
                }
            };
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (l_Prizes == null)
            {
                var (ok, prizes) = await DataManager.api.CallApiAsync<List<Prizes>>("v1/points/Prizes");
                // On failure the fault message is shown and l_Prizes stays null, so the next
                // appearance tries again.
                if (!ok)
                {
                    DataManager.APIFaultMessage("Points/Prizes");
                    return;
                }
                l_Prizes = prizes;
            }
            // The list is sorted by cost on each appearance; l_Prizes itself keeps its original
            // order.
            lv_Prizes.ItemsSource = l_Prizes.OrderBy(p => p.Cost).ToList();
        }
    }
}
