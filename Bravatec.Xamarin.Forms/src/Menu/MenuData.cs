using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Forms.Menu
{
    /// <summary>
    /// What a Menu page shows and how: its tiles laid out in a grid of Columns and Rows, an
    /// optional header and footer (fixed or scrolling with the tiles), a header and footer inside
    /// the tile area, the page footer, the sidebar, and the handlers the menu raises before it
    /// renders, after it renders and each time it appears.
    /// </summary>
    public class MenuData : MenuBaseData
    {
        /// <summary>Generic configuration tables; Menu_Button is the activity code of a menu tile tap (34).</summary>
        public enum ConfigTable { PathwayFolder = 3, Pathway = 4, Menu_Button = 34 }
        /// <summary>Generic configuration keys.</summary>
        public enum ApplicationKeysV2 { BrandHideNotMembers = 2 }

        public string Title { get; set; }
        public bool HasNavigationBar { get; set; } = true;
        public Color BackgroundColor { get; set; } = Color.Default;
        public ImageSource BackgroundImage { get; set; }
        public Thickness Margin { get; set; }
        public Thickness Padding { get; set; }

        /// <summary>When true the tile area scrolls between the fixed header and footer.</summary>
        public bool CanScroll { get; set; } = true;

        public ColumnDefinitionCollection Columns { get; set; } = new ColumnDefinitionCollection();
        public RowDefinitionCollection Rows { get; set; } = new RowDefinitionCollection();

        /// <summary>Height of every tile row beyond those given in Rows.</summary>
        public RowDefinition RowTemplate { get; set; }

        public List<MenuTile> Tiles { get; set; } = new List<MenuTile>();

        /// <summary>Fixed: the header (footer) stays in place while the tiles scroll.</summary>
        public bool FixedHeader { get; set; }
        public bool FixedFooter { get; set; }

        /// <summary>A view above the tiles, inside the tile area.</summary>
        public bool HasTileHeader { get; set; }
        public View TileHeader { get; set; }
        public RowDefinition TileHeaderRow { get; set; }

        /// <summary>Shows Footer below the tiles, inside the tile area, rather than as the page's footer.</summary>
        public bool HasTileFooter { get; set; }
        public RowDefinition TileFooterRow { get; set; }

        /// <summary>
        /// The footer at the bottom of the pages opened from this menu, built by the generator each
        /// time it is shown; ShowPageFooterOnMenu shows it on the menu itself too.
        /// </summary>
        public bool HasPageFooter { get; set; }
        public bool ShowPageFooterOnMenu { get; set; }
        public RowDefinition PageFooterRow { get; set; }
        public Delegate<View> PageFooterContentGenerator { get; set; }

        /// <summary>Renders the menu as it is created; otherwise a handler (e.g. a PreRender one) calls CreateMenuLayout.</summary>
        public bool RenderOnCreation { get; set; }

        public List<EventHandler<MenuEventArgs>> PreRenderEventHandlers { get; set; }
        public List<EventHandler<MenuEventArgs>> RenderCompleteEventHandlers { get; set; }
        public List<EventHandler<MenuEventArgs>> AppearEventHandlers { get; set; } = new List<EventHandler<MenuEventArgs>>();

        public MenuSidebarData SidebarData { get; set; }

        /// <summary>Named app actions, e.g. "launch" which restarts the app after a logout.</summary>
        public Dictionary<string, Action> Actions { get; set; }

        /// <summary>The menu page this data was last shown on.</summary>
        public Page MenuInstance { get; internal set; }
    }

    /// <summary>Raised by a Menu to its MenuData's handlers.</summary>
    public class MenuEventArgs : EventArgs
    {
        public Menu Menu { get; set; }
        public DataManager DataManager { get; set; }
    }

    /// <summary>Raised by the sidebar to its MenuSidebarData's handlers.</summary>
    public class SidebarEventArgs : EventArgs
    {
        public MenuContainerPage CurrentPage { get; set; }
        public DataManager DataManager { get; set; }
        public Options Options { get; set; }
    }
}
