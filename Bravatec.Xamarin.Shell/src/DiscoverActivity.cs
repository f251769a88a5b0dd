/*
 * Builds a page that shows a single Discover widget in a vertical scroll view. The constructor
 * fills in a fixed widget configuration: an API data source whose properties name a relative
 * endpoint, a feed filter and two options, the last of which carries the discoverID argument. It
 * also lists an MVC and a Mobile platform descriptor. It then creates the widget control from that
 * configuration, places it in a grid, wraps the grid in a ScrollView and makes that the page
 * content.
 */
using Bravatec.Core.Models.Api.Campus;
using Bravatec.Core.Models.Api.Campus.Widget.Platform;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// Hierarchy
    /// -- ScrollView                              - Overall View
    /// --- Grid                                    - Menu items
    /// </summary>
    public class DiscoverActivity : Bravatec.Xamarin.Forms.Menu.MenuContainerPage
    {
        /// <summary>
        /// Creates the physical elements we need with what ever preset size(s)
        /// </summary>
        public DiscoverActivity(DataManager dm, int discoverID) : base(false)
        {
            Grid dgGrid = new Grid();
            // The Id -99999 also appears as the campus.feed filter value and as the string
            // argument passed to the widget below, so a change to one should be matched in the
            // others.
            Bravatec.Core.Models.Api.Campus.Widget.Discover discoverConfig = new Core.Models.Api.Campus.Widget.Discover
            {
                Id = -99999,
                Name = "For You",
                Colspan = 12,
                Rowspan = 12,
                Widget_Id = 8,
                DataSource = new System.Collections.Generic.List<DataSource>
                {
                    new DataSource
                    {
                      // The highlight option, the last property here, takes the discoverID given
                      // to the constructor; the others are fixed strings.
                      Type = "api",
                      Properties = new System.Collections.Generic.List<DataSource.Property> {
                         new DataSource.Property
                         {
                              Type = "relativeurl",
                              Ref = "endpoint",
                              Value = "campus/widget/discover"
                         },
                         new DataSource.Property
                         {
                             Type = "filter",
                             Ref = "campus.feed",
                             Value = "-99999"
                         },
                        new DataSource.Property
                         {
                             Type = "option",
                             Ref = "showavailablefeeds",
                             Value = "true"
                         },
                        new DataSource.Property
                         {
                             Type = "option",
                             Ref = "highlight",
                             Value = discoverID
                         }
                      }
                    }
                },
                Platforms = new System.Collections.Generic.List<Core.Interfaces.Api.Campus.IWidgetPlatformConfigurationObject>
                {
                    new Mvc { Name = "MVC", Action = "Discover", Controller="CampusWidgetController", Partial="_Widget_Discover"},
                    new Mobile {Assembly="Bravatec.Xamarin.Shell", Class="Discover", Namespace = "Bravatec.Xamarin.Shell.Controls.Widgets" }
                }
            };
            // The widget receives the grid it is then added to, together with dm, the
            // configuration, the same -99999 value as a string and discoverID.
            Bravatec.Xamarin.Shell.Controls.Widgets.Discover discoverWidget = new Controls.Widgets.Discover(dm, dgGrid, discoverConfig, "-99999", discoverID);
            dgGrid.Children.Add(discoverWidget);

            // The background comes from dm.Options.PageBackground, so the page takes its colour
            // from the DataManager options.
            ScrollView sv = new ScrollView { Orientation = ScrollOrientation.Vertical, BackgroundColor = dm.Options.PageBackground };
            sv.Content = dgGrid;

            // This is set only after the widget, grid and ScrollView are all assembled, so the
            // page gets the finished tree.
            base.Content = sv;
        }

    }
}
