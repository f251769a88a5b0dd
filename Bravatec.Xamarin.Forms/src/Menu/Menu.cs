using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Forms.Menu
{
    /// <summary>
    /// A menu page drawn from a MenuData: the signed-in home page (built from the options'
    /// MenuData) or a sub-menu such as a pathway folder. It raises the data's PreRender handlers
    /// as it is created, renders then if RenderOnCreation is set (otherwise a handler calls
    /// CreateMenuLayout), raises the RenderComplete handlers after each render and the Appear
    /// handlers each time it appears.
    /// </summary>
    public class Menu : MenuContainerPage
    {
        /// <summary>The signed-in session of the menus.</summary>
        public static DataManager DataManager { get; internal set; }

        /// <summary>The home menu: the last menu built from the options' own MenuData.</summary>
        public static Menu Instance { get; private set; }

        /// <summary>The menu that appeared last.</summary>
        public static Menu MostRecentMenu { get; private set; }

        public MenuData MenuData { get; set; }

        public Options Options => DataManager?.Options;

        /// <summary>
        /// The rendered tile area: the tile header, the tiles (a grid with ClassId "Tiles") and the
        /// tile footer (a grid with ClassId "Footer").
        /// </summary>
        public Grid tileGridInner { get; private set; }

        public Menu(MenuData menuData, DataManager dataManager) : base(true)
        {
            DataManager = dataManager;
            MenuData = menuData;
            menuData.MenuInstance = this;
            if (menuData == dataManager.Options?.MenuData)
            {
                Instance = this;
            }
            Content = new Grid();

            Raise(menuData.PreRenderEventHandlers);
            if (menuData.RenderOnCreation)
            {
                CreateMenuLayout();
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            HandleAppearing();
        }

        /// <summary>Makes this the most recent menu and runs the data's Appear handlers.</summary>
        public void HandleAppearing()
        {
            MostRecentMenu = this;
            Raise(MenuData.AppearEventHandlers);
        }

        /// <summary>Draws the page from MenuData, replacing what was drawn before.</summary>
        public void CreateMenuLayout()
        {
            var md = MenuData;
            Title = md.Title;
            NavigationPage.SetHasNavigationBar(this, md.HasNavigationBar);
            BackgroundColor = md.BackgroundColor;
            BackgroundImageSource = md.BackgroundImage;

            var tiles = new Grid { ClassId = "Tiles", RowSpacing = md.RowSpacing, ColumnSpacing = md.ColumnSpacing, Margin = md.Margin, Padding = md.Padding };
            foreach (var column in md.Columns)
            {
                tiles.ColumnDefinitions.Add(new ColumnDefinition { Width = column.Width });
            }

            // Tiles fill the rows left to right; a tile that does not fit in what is left of a row
            // starts the next one.
            int columns = Math.Max(1, tiles.ColumnDefinitions.Count);
            int col = 0, row = 0, rows = 0;
            foreach (var tile in md.Tiles.Where(t => t.ShowInMenu))
            {
                int width = Math.Min(Math.Max(1, tile.Width), columns);
                if (col + width > columns)
                {
                    col = 0;
                    row++;
                }
                View cell = tile.CanScroll ? new ScrollView { Content = Detach(tile) } : Detach(tile);
                tiles.Children.Add(cell, col, col + width, row, row + Math.Max(1, tile.Height));
                rows = Math.Max(rows, row + Math.Max(1, tile.Height));
                col += width;
            }
            for (int i = 0; i < rows; i++)
            {
                tiles.RowDefinitions.Add(new RowDefinition { Height = i < md.Rows.Count ? md.Rows[i].Height : md.RowTemplate?.Height ?? GridLength.Auto });
            }

            tileGridInner = new Grid { RowSpacing = 0 };
            if (md.HasHeader && !md.FixedHeader)
            {
                AddRow(tileGridInner, md.Header, md.HeaderRow);
            }
            if (md.HasTileHeader)
            {
                AddRow(tileGridInner, md.TileHeader, md.TileHeaderRow);
            }
            AddRow(tileGridInner, tiles, null);
            if (md.HasTileFooter && md.Footer != null)
            {
                AddRow(tileGridInner, new Grid { ClassId = "Footer", Children = { Detach(md.Footer) } }, md.TileFooterRow);
            }
            if (md.HasFooter && !md.FixedFooter)
            {
                AddRow(tileGridInner, md.Footer, md.FooterRow);
            }

            var root = new Grid { RowSpacing = 0 };
            if (md.HasHeader && md.FixedHeader)
            {
                AddRow(root, md.Header, md.HeaderRow);
            }
            AddRow(root, md.CanScroll ? new ScrollView { Content = tileGridInner } : tileGridInner, new RowDefinition { Height = GridLength.Star });
            if (md.HasFooter && md.FixedFooter)
            {
                AddRow(root, md.Footer, md.FooterRow);
            }
            Content = root;

            ShowPageFooter(md.ShowPageFooterOnMenu ? md : null);
            Raise(md.RenderCompleteEventHandlers);
        }

        void Raise(List<EventHandler<MenuEventArgs>> handlers)
        {
            if (handlers == null)
            {
                return;
            }
            var args = new MenuEventArgs { Menu = this, DataManager = DataManager };
            // A copy, so a handler may add handlers while they run.
            foreach (var handler in handlers.ToList())
            {
                handler(this, args);
            }
        }

        static void AddRow(Grid grid, View view, RowDefinition height)
        {
            if (view == null)
            {
                return;
            }
            grid.RowDefinitions.Add(new RowDefinition { Height = height?.Height ?? GridLength.Auto });
            grid.Children.Add(Detach(view), 0, grid.RowDefinitions.Count - 1);
        }

        /// <summary>Takes a view out of the layout it was drawn in by an earlier render.</summary>
        static View Detach(View view)
        {
            switch (view.Parent)
            {
                case Layout<View> layout:
                    layout.Children.Remove(view);
                    break;
                case ContentView contentView:
                    contentView.Content = null;
                    break;
                case ScrollView scrollView:
                    scrollView.Content = null;
                    break;
            }
            return view;
        }
    }
}
