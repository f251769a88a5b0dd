using System.Linq;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Forms.Menu
{
    /// <summary>
    /// Base of the app's pages. The page's Content sits in BaseContent, a grid that also holds the
    /// page footer of the menu the page was opened from (built again each time the page appears,
    /// so it highlights the current FooterFocus) and any overlay added to it. A page made with a
    /// sidebar offers the signed-in sidebar from its toolbar.
    /// </summary>
    public class MenuContainerPage : SlideOverKit.MenuContainerPage
    {
        // Codes the pages name without qualification. Activity codes are those RecordActivity
        // records elsewhere as literals: 34 a tap, selection or button, 37 search text changed.
        public enum ActivityTypes { Click2 = 34, Section = 34 }
        public enum TrackingActivities { StatsSites = 34, StatsSitesSearch = 37 }
        public enum LogActivityType { Search = 37 }
        public enum ActionType { Other = 34 }
        public static class RecordType { public const int View = 34; }
        /// <summary>Generic configuration keys.</summary>
        public enum PermissionKey { EventsBookingConfirmation = 1 }
        /// <summary>Generic configuration tables (88: pathway items).</summary>
        public enum GenericConfigurationTableType { PathwayItem = 88 }
        public static class Statics
        {
            /// <summary>Survey display types (20: once submitted, it can be reviewed or edited).</summary>
            public enum SurveyDisplayType { Ask_A_Question = 20 }
        }

        readonly Grid baseContent = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
        readonly bool hasSidebar;
        View content;
        View pageFooter;
        ToolbarItem sidebarButton;

        public MenuContainerPage() : this(false)
        {
        }

        public MenuContainerPage(bool hasSidebar)
        {
            this.hasSidebar = hasSidebar;
            baseContent.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            baseContent.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0) });
            base.Content = baseContent;
        }

        /// <summary>The grid the page is drawn in: Content in its first row, the page footer in its second.</summary>
        public Grid BaseContent => baseContent;

        public new View Content
        {
            get => content;
            set
            {
                if (content != null)
                {
                    baseContent.Children.Remove(content);
                }
                content = value;
                if (value != null)
                {
                    baseContent.Children.Add(value, 0, 0);
                }
            }
        }

        /// <summary>
        /// Readies a menu to render the given data for the session: the data and the page know each
        /// other, and the navigation bar takes the app's colour.
        /// </summary>
        public static void SetupPage(Menu menu, Options options, MenuData menuData, DataManager dataManager)
        {
            Menu.DataManager = dataManager;
            menu.MenuData = menuData;
            menuData.MenuInstance = menu;
            if (Application.Current?.MainPage is NavigationPage navigationPage)
            {
                navigationPage.BarBackgroundColor = options.NavBarBackground;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (!(this is Menu))
            {
                ShowPageFooter(Navigation.NavigationStack.OfType<Menu>().LastOrDefault()?.MenuData);
            }
            if (hasSidebar && sidebarButton == null && Menu.DataManager?.Options?.MenuData?.SidebarData?.Enabled == true)
            {
                sidebarButton = new ToolbarItem { Text = "Menu", AutomationId = "MenuSidebar" };
                sidebarButton.Clicked += (sender, e) => ToggleSidebar();
                ToolbarItems.Add(sidebarButton);
            }
        }

        /// <summary>Shows (or hides again) the signed-in sidebar with its visible items.</summary>
        void ToggleSidebar()
        {
            if (SlideMenu != null && SlideMenu.IsShown)
            {
                HideMenu();
                return;
            }
            var sidebarData = Menu.DataManager.Options.MenuData.SidebarData;
            sidebarData.ItemsToRender = sidebarData.Items?.Where(i => i.IsVisible).ToList();
            SlideMenu = new MenuSidebar(this);
            ShowMenu();
        }

        /// <summary>Puts the page footer of the given menu data in the footer row, or clears the row.</summary>
        internal void ShowPageFooter(MenuData menuData)
        {
            if (pageFooter != null)
            {
                baseContent.Children.Remove(pageFooter);
                pageFooter = null;
            }
            if (menuData == null || !menuData.HasPageFooter || menuData.PageFooterContentGenerator == null)
            {
                baseContent.RowDefinitions[1].Height = new GridLength(0);
                return;
            }
            pageFooter = menuData.PageFooterContentGenerator();
            baseContent.RowDefinitions[1].Height = menuData.PageFooterRow?.Height ?? GridLength.Auto;
            baseContent.Children.Add(pageFooter, 0, 1);
        }
    }
}
