using SlideOverKit;
using System;
using System.Linq;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Forms.Menu
{
    /// <summary>
    /// Slide-over panel holding the optional header, custom view, item list and footer, stacked in
    /// grid rows.
    /// </summary>
    public class MenuSidebar : SlideMenuView
    {
        // MenuData
        ListView menuListView;
        MenuContainerPage menu;
        Grid menuNavigation;
        Grid menuNavigationContainer;

        MenuSidebarData sidebarData;

        public event EventHandler<SidebarEventArgs> PreRender;
        public event EventHandler<SidebarEventArgs> RenderComplete;

        /// <summary>
        /// Builds new args on each read, so every raise shares the current page and options state.
        /// </summary>
        SidebarEventArgs SidebarEventArgs => new SidebarEventArgs { CurrentPage = menu, DataManager = Menu.DataManager, Options = Menu.DataManager.Options };

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="menu"></param>
        public MenuSidebar(MenuContainerPage menu)
        {
            this.menu = menu;

            this.sidebarData = Menu.DataManager.Options.MenuData.SidebarData;

            // A disabled or missing sidebar still needs some Content; an empty grid is given
            // before returning.
            if (this.sidebarData == null || !this.sidebarData.Enabled)
            {
                // Required to avoid crash
                Content = new Grid();
                return;
            }

            RegisterEventHandlers();

            OnPreRender(SidebarEventArgs);

            MenuOrientations = MenuOrientation.BottomToTop;
            BackgroundColor = Menu.DataManager.Options.SidebarBG;
            BackgroundViewColor = Color.Transparent;

            // Width is the page width divided by 1.15, about 87%; -1 means the page is not yet
            // measured, so 385 is used then.
            WidthRequest = Application.Current.MainPage.Width != -1 ? Application.Current.MainPage.Width / 1.15 : 385;

            // This cast throws if the main page is not a NavigationPage, even though the value is
            // not used.
            NavigationPage navigation = (NavigationPage)Application.Current.MainPage;

            if (sidebarData.AutoHeight)
            {
                HeightRequest = Application.Current.MainPage.Height - (Device.RuntimePlatform == "Android" ? 0 : 48);
            }
            else
            {
                HeightRequest = Application.Current.MainPage.Height;
            }

            Frame wrapper = new Frame
            {
                Padding = 0,
                HasShadow = true,
                BackgroundColor = Menu.DataManager.Options.SidebarBG,
                CornerRadius = 0,
            };

            menuNavigation = new Grid
            {
                BackgroundColor = Menu.DataManager.Options.SidebarBG,
                RowSpacing = sidebarData.RowSpacing,
                ColumnSpacing = sidebarData.ColumnSpacing
            };

            menuNavigationContainer = new Grid
            {
                Margin = new Thickness(15, 0, 15, Device.RuntimePlatform == "iOS" ? 50 : 50),
                BackgroundColor = Color.Transparent
            };

            // Order matters: the header adds its row first, then the items row, then the footer,
            // so row indexes run header, items, footer.
            CreateHeader(menuNavigation);

            CreateSidebarItems();

            CreateFooter(menuNavigation);

            // The items container goes in row 1 behind a header, else row 0; it relies on
            // HasHeader, so HasHeader with no Header or HeaderRow puts it in the footer's row.
            menuNavigation.Children.Add(menuNavigationContainer, 0, this.sidebarData.HasHeader ? 1 : 0);

            wrapper.Content = menuNavigation;

            // Add the layout to the view.
            this.Content = wrapper;

            OnRender(SidebarEventArgs);
        }

        private void RegisterEventHandlers()
        {
            if (this.sidebarData == null)
            {
                return;
            }

            if (this.sidebarData.PreRenderEventHandlers != null)
            {
                foreach (var preRenderEventHandler in this.sidebarData.PreRenderEventHandlers)
                {
                    this.PreRender += preRenderEventHandler;
                }
            }

            if (this.sidebarData.RenderCompleteEventHandlers != null)
            {
                foreach (var renderCompleteEventHandler in this.sidebarData.RenderCompleteEventHandlers)
                {
                    this.RenderComplete += renderCompleteEventHandler;
                }
            }
        }

        /// <summary>
        /// Inserts the header into the sidebar menu, if header is defined in MenuSidebarData
        /// </summary>
        /// <param name="sidebar">Current sidebar</param>
        private void CreateHeader(Grid sidebar)
        {
            // All three are needed; skipping here adds no row, so later rows stay aligned.
            if (!this.sidebarData.HasHeader || this.sidebarData.Header == null || this.sidebarData.HeaderRow == null)
            {
                return;
            }

            // Add new row to sidebar to house header
            sidebar.RowDefinitions.Add(this.sidebarData.HeaderRow);

            // Add header to sidebar
            sidebar.Children.Add(this.sidebarData.Header, 0, sidebar.RowDefinitions.Count - 1);

            // With no column definitions the grid has one implicit column and no span is needed.
            if (sidebar.ColumnDefinitions.Count == 0)
            {
                return;
            }

            // Column span header if necessary
            Grid.SetColumnSpan(this.sidebarData.Header, sidebar.ColumnDefinitions.Count);
        }

        /// <summary>
        /// Inserts the sidebar items into the sidebar menu, if any are defined in the MenuSidebarData
        /// </summary>
        private void CreateSidebarItems()
        {
            // The star row takes the height left after the header and footer rows.
            this.menuNavigation.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            this.menuNavigationContainer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            if (this.sidebarData.View != null)
            {
                // The custom view takes the first container row; the list gets a row of its own below.
                this.menuNavigationContainer.Children.Add(this.sidebarData.View, 0, this.menuNavigationContainer.RowDefinitions.Count - 1);
                this.menuNavigationContainer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            }

            this.menuListView = new ListView
            {
                ItemTemplate = this.sidebarData.SidebarTemplate ?? new DataTemplate(typeof(MenuNavigationListViewCell)),
                ItemsSource = this.sidebarData.ItemsToRender,
                BackgroundColor = Menu.DataManager.Options.SidebarBG,
                SeparatorVisibility = SeparatorVisibility.None,
                RowHeight = this.sidebarData.RowHeight
            };

            this.menuListView.ItemTapped += HandleListViewItemTap;

            this.menuNavigationContainer.Children.Add(this.menuListView, 0, this.menuNavigationContainer.RowDefinitions.Count - 1);
        }

        /// <summary>
        /// Inserts the footer into the sidebar menu, if footer is defined in MenuSidebarData
        /// </summary>
        /// <param name="sidebar">Current sidebar</param>
        private void CreateFooter(Grid sidebar)
        {
            if (!this.sidebarData.HasFooter || this.sidebarData.Footer == null || this.sidebarData.FooterRow == null)
            {
                return;
            }

            // Add new row to sidebar to house footer
            sidebar.RowDefinitions.Add(this.sidebarData.FooterRow);

            // Add footer to sidebar
            sidebar.Children.Add(this.sidebarData.Footer, 0, sidebar.RowDefinitions.Count - 1);

            if (sidebar.ColumnDefinitions.Count == 0)
            {
                return;
            }

            // Column span footer if necessary
            Grid.SetColumnSpan(this.sidebarData.Footer, sidebar.ColumnDefinitions.Count);
        }


        /// <summary>
        /// Event handler for handling when a sidebar item is tapped
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e" cref="ItemTappedEventArgs"></param>
        private void HandleListViewItemTap(object sender, ItemTappedEventArgs e)
        {
            if (!(e.Item is MenuSidebarItem))
            {
                return;
            }

            MenuSidebarItem item = (MenuSidebarItem)e.Item;

            // Deselect item
            this.menuListView.SelectedItem = null;

            // Execute all event handlers for this sidebar item
            foreach (EventHandler itemEventHandlers in item.ButtonClickEvents)
            {
                // Handlers run in list order before the menu closes; one that throws stops the
                // rest and leaves the menu open.
                itemEventHandlers.Invoke(sender, e);
            }

            this.menu.HideMenu();
        }

        /// <summary>
        /// Virtual method for invoking the OnPreRender event
        /// </summary>
        /// <param name="args"></param>
        protected virtual void OnPreRender(SidebarEventArgs args)
        {
            this.PreRender?.Invoke(this, args);
        }

        /// <summary>
        /// Virtual method for invoking the OnRender event
        /// </summary>
        /// <param name="args"></param>
        protected virtual void OnRender(SidebarEventArgs args)
        {
            this.RenderComplete?.Invoke(this, args);
        }
    }
}
