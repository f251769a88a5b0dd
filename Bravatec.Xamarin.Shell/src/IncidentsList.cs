/*
 * Lists a site's incidents, fetched from the API each time the page appears and shown newest
 * first, with a label in place of rows when none come back. The constructor builds the list, its
 * row template, the tap handler and the optional "New" toolbar item, and OnAppearing fills the
 * list. Tapping a row and pressing "New" both open IncidentAddEdit for the same site; only the tap
 * passes an incident, the one that was tapped.
 */
using System.Collections.Generic;
using System.Linq;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// The incidents recorded at a site (/v1/misc/Incidents); tapping one opens it, and "New" opens
    /// an empty form when adding is allowed.
    /// </summary>
    public class IncidentsList : MenuContainerPage
    {
        readonly DataManager DataManager;
        readonly Site_View s_Site;
        readonly ListView lv_Incidents;
        readonly Label lbl_NoItems;

        public IncidentsList(DataManager dataManager, Site_View site, bool allowAdd = true) : base(false)
        {
            DataManager = dataManager;
            s_Site = site;
            // A site with no name gets the title "Incidents".
            Title = site.SiteName ?? "Incidents";
            BackgroundColor = dataManager.Options.PageBackground;

            lv_Incidents = new ListView { HasUnevenRows = true };
            lv_Incidents.ItemTemplate = new DataTemplate(() =>
            {
                var cell = new TextCell();
                cell.SetBinding(TextCell.TextProperty, "TitleText");
                cell.SetBinding(TextCell.DetailProperty, "IncidentDateText");
                return cell;
            });
            lv_Incidents.ItemTapped += (sender, e) =>
            {
                // Clearing the selection keeps the tapped row from staying highlighted after
                // returning from the form.
                lv_Incidents.SelectedItem = null;
                Navigation.PushAsync(new IncidentAddEdit(DataManager, s_Site, (Incidents)e.Item));
            };
            lbl_NoItems = new Label { Text = "No incidents recorded", IsVisible = false, HorizontalTextAlignment = TextAlignment.Center, Margin = 20 };

            if (allowAdd)
            {
                ToolbarItems.Add(new ToolbarItem("New", null, () => Navigation.PushAsync(new IncidentAddEdit(DataManager, s_Site))));
            }

            Content = new StackLayout { Children = { lbl_NoItems, lv_Incidents } };
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The request is filtered by the site's id. If the call fails, a fault message is
            // shown and the list keeps whatever rows it already had.
            var (success, incidents) = await DataManager.api.CallApiAsync<List<ListViewItemIncident>>($"/v1/misc/Incidents?SiteId={s_Site.SiteId}");
            if (!success)
            {
                DataManager.APIFaultMessage("Misc/Incidents");
                return;
            }

            // Fills the two properties the row template binds to. A missing date shows as an empty
            // detail line, and other dates show as day/month/year.
            foreach (var incident in incidents)
            {
                incident.TitleText = incident.TypeOfIncident;
                incident.IncidentDateText = incident.IncidentDate?.ToString("dd/MM/yyyy") ?? "";
            }
            // Sorting descending on a nullable date puts incidents without a date after all dated
            // ones.
            lv_Incidents.ItemsSource = incidents.OrderByDescending(o => o.IncidentDate).ToList();
            // This is checked on the unsorted list, which has the same count.
            lbl_NoItems.IsVisible = incidents.Count == 0;
        }
    }
}
