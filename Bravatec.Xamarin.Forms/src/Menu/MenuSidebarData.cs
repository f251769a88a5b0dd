/*
 * Holds the sidebar's data: MenuSidebarItem is the model that each list row binds to, and
 * MenuSidebarData is the configuration that MenuSidebar reads while it builds itself. Every
 * MenuSidebarItem setter calls OnPropertyChanged with its property name, so a bound cell updates
 * as soon as a value is assigned. MenuSidebarData's setters only store values and raise no
 * notifications. MenuSidebar takes ItemsToRender as the list source, SidebarTemplate and RowHeight
 * for the rows, AutoHeight for its height, and the two handler lists for its PreRender and
 * RenderComplete events.
 */
using Bravatec.Core;
using FFImageLoading.Svg.Forms;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Forms.Menu
{
    public class MenuSidebarItem : NotifyChangedProperty
    {
        /// <summary>
        /// A new GUID string is made for each instance, so items have distinct tokens unless one is
        /// assigned.
        /// </summary>
        string _token = Guid.NewGuid().ToString();

        string _title;
        string _textFontFamily;

        /// <summary>
        /// The implicit conversion from a number gives a uniform 25 on all four sides.
        /// </summary>
        Thickness _margin = 25;

        Color _backgroundColor = Color.Transparent;
        Color _textColor = Color.White;
        Color _dividerColor = Color.White;

        /// <summary>
        /// A GridLength built from one number is an absolute length of 2 units.
        /// </summary>
        GridLength _dividerRow = new GridLength(2);

        int _rowSpacing;
        int _fontSize = 13;

        bool _isVisible = true;

        /// <summary>
        /// Starts as an empty list; when the row is tapped, MenuSidebar invokes these handlers in
        /// list order and then hides the menu.
        /// </summary>
        List<EventHandler> _buttonClickEvents = new List<EventHandler>();

        FFImageLoading.Svg.Forms.SvgImageSource _imgIcon;
        
        bool _showNotification = true;
        string _notificationCount = "";
        Color _notificationBackgroundColor = Color.FromRgba(255, 0, 0, 0.7);

        Action<List<NotificationBubble>> _updateSideBarNotification;

        bool _dividerSet = false;
        bool _showText = true;

        bool _showSVG = true;
        GridLength _SVGGridWidth = new GridLength(60);

        /// <summary>
        /// Unique token representing this menu item
        /// </summary>
        public string Token
        {
            get => _token;

            set
            {
                _token = value;
                OnPropertyChanged(nameof(Token));
            }
        }

        /// <summary>
        /// Display name of the item
        /// </summary>
        public string Title
        {
            get => _title;

            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        /// <summary>
        /// Display fontfamily of the title.
        /// Must be added to the IOS/Android project as embedded resource.
        /// </summary>
        public string TextFontFamily
        {
            get => _textFontFamily;

            set
            {
                _textFontFamily = value;
                OnPropertyChanged(nameof(TextFontFamily));
            }
        }

        /// <summary>
        /// Sidebar item margin (used to enable padding margins)
        /// </summary>
        public Thickness Margin
        {
            get => _margin;

            set
            {
                _margin = value;
                OnPropertyChanged(nameof(Margin));
            }
        }

        /// <summary>
        /// Sidebar item background color
        /// </summary>
        public Color BackgroundColor
        {
            get => _backgroundColor;

            set
            {
                _backgroundColor = value;
                OnPropertyChanged(nameof(BackgroundColor));
            }
        }

        /// <summary>
        /// Sidebar item text color
        /// </summary>
        public Color TextColor
        {
            get => _textColor;

            set
            {
                _textColor = value;
                OnPropertyChanged(nameof(TextColor));
            }
        }

        /// <summary>
        /// Read-only, and nothing in this class assigns _dividerColor after it is set, so the value
        /// stays white.
        /// </summary>
        public Color DividerColor => _dividerColor;

        /// <summary>
        /// Sidebar item divider row height
        /// </summary>
        public GridLength DividerRow
        {
            get => _dividerRow;

            set
            {
                _dividerRow = value;
                OnPropertyChanged(nameof(DividerRow));
            }
        }

        /// <summary>
        /// Source image in type of Xamarin's <see cref="ImageSource"/>
        /// </summary>
        public SvgImageSource ImgIcon
        {
            get => _imgIcon;

            set
            {
                _imgIcon = value;
                OnPropertyChanged(nameof(ImgIcon));
            }
        }

        /// <summary>
        /// Space between rows in sidebar
        /// </summary>
        public int RowSpacing
        {
            get => _rowSpacing;

            set
            {
                _rowSpacing = value;
                OnPropertyChanged(nameof(RowSpacing));
            }
        }

        /// <summary>
        /// Sidebar item text font size
        /// </summary>
        public int FontSize
        {
            get => _fontSize;

            set
            {
                _fontSize = value;
                OnPropertyChanged(nameof(FontSize));
            }
        }

        /// <summary>
        /// Flag for enabling/disabling sidebar item (e.g. hiding and showing permission request menu items)
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                _isVisible = value;
                OnPropertyChanged(nameof(IsVisible));
            }
        }

        /// <summary>
        /// Button click event handlers tied to sidebar item
        /// </summary>
        public List<EventHandler> ButtonClickEvents
        {
            get => _buttonClickEvents;

            set
            {
                _buttonClickEvents = value;
                OnPropertyChanged(nameof(ButtonClickEvents));
            }
        }

        /// <summary>
        /// Notification show
        /// </summary>
        public bool ShowNotification
        {
            get => _showNotification;
            set
            {
                _showNotification = value;
                OnPropertyChanged(nameof(ShowNotification));
            }
        }

        /// <summary>
        /// NotificationCount
        /// </summary>
        public string NotificationCount
        {
            get => _notificationCount;
            set
            {
                _notificationCount = value;
                OnPropertyChanged(nameof(NotificationCount));
            }
        }

        public Action<List<NotificationBubble>> UpdateSideBarNotification
        {
            get => _updateSideBarNotification;
            set
            {
                _updateSideBarNotification = value;
                OnPropertyChanged(nameof(UpdateSideBarNotification));
            }
        }

        /// <summary>
        /// Notificationbubble BackgroundColor
        /// </summary>
        public Color NotificationBackgroundColor => _notificationBackgroundColor;

        /// <summary>
        /// Controls whether the default cell's dashed divider canvas is visible, and it also
        /// inverts what ShowText returns.
        /// </summary>
        public bool DividerSet
        {
            get => _dividerSet;
            set
            {
                _dividerSet = value;
                OnPropertyChanged(nameof(DividerSet));
            }
        }

        /// <summary>
        /// Setting DividerSet raises a change only for DividerSet, so a cell bound to ShowText
        /// reads the new result only when ShowText itself is set or the row is bound again.
        /// </summary>
        public bool ShowText 
        {
            // Returns true only when _showText and _dividerSet differ: with the defaults (true,
            // false) the text shows; with DividerSet true and ShowText left true it hides; with
            // DividerSet true and ShowText false it shows.
            get => !(_showText == _dividerSet);
            set
            {
                _showText = value;
                OnPropertyChanged(nameof(ShowText));
            }
        }

        public bool ShowSVG 
        {
            get => _showSVG;
            set
            {
                _showSVG = value;
                OnPropertyChanged(nameof(ShowSVG));
            }
        }

        /// <summary>
        /// Bound to the width of the default cell's icon column; the default of 60 absolute matches
        /// that cell's built-in width.
        /// </summary>
        public GridLength SVGGridWidth 
        {
            get => _SVGGridWidth;
            set
            {
                _SVGGridWidth = value;
                OnPropertyChanged(nameof(SVGGridWidth));
            }
        }
    }

    /// <summary>
    /// Holds the settings for the whole sidebar, which MenuSidebar reads in its constructor; when
    /// Enabled is false, or the data is null, the sidebar gets an empty Grid and none of the other
    /// settings are read.
    /// </summary>
    public class MenuSidebarData : MenuBaseData
    {
        bool _enabled = true;
        /// <summary>
        /// Passed to the ListView as RowHeight, so every row is 48 units tall unless this is
        /// changed.
        /// </summary>
        int _rowHeight = 48;

        string _icon;
        bool _hasSparators;

        /// <summary>
        /// Defaults to the built-in navigation cell; MenuSidebar also falls back to that cell when
        /// this is set to null.
        /// </summary>
        DataTemplate _sidebarTemplate = new DataTemplate(typeof(MenuNavigationListViewCell));

        /// <summary>
        /// When true, MenuSidebar sets its height to the main page height minus 48 on platforms
        /// other than Android; when false, it uses the full main page height.
        /// </summary>
        bool _autoHeight = true;

        List<MenuSidebarItem> _items;
        /// <summary>
        /// MenuSidebar uses this list, not Items, as the ListView's ItemsSource; both start as
        /// null.
        /// </summary>
        List<MenuSidebarItem> _itemsToRender;

        /// <summary>
        /// MenuSidebar subscribes each handler in list order before raising PreRender, which fires
        /// before any layout is built.
        /// </summary>
        List<EventHandler<SidebarEventArgs>> _preRenderEventHandlers;
        /// <summary>
        /// MenuSidebar subscribes these handlers together with the pre-render ones, and raises
        /// RenderComplete after it has assigned its Content.
        /// </summary>
        List<EventHandler<SidebarEventArgs>> _renderCompleteEventHandlers;

        /// <summary>
        /// Enables the sidebar menu
        /// </summary>
        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                _enabled = value;
            }
        }

        /// <summary>
        /// Sets the row height of the sidebar menu items
        /// </summary>
        public int RowHeight
        {
            get
            {
                return _rowHeight;
            }
            set
            {
                _rowHeight = value;
            }
        }

        public string Icon
        {
            get => _icon;

            set =>
                _icon = value;
        }

        public bool HasSeparators
        {
            get => _hasSparators;
            set =>
                _hasSparators = value;
        }

        public DataTemplate SidebarTemplate
        {
            get => _sidebarTemplate;
            set =>
                _sidebarTemplate = value;
        }

        public bool AutoHeight
        {
            get => _autoHeight;
            set =>
                _autoHeight = value;
        }

        public List<MenuSidebarItem> Items
        {
            get => _items;
            set =>
                _items = value;
        }

        public List<MenuSidebarItem> ItemsToRender
        {
            get => _itemsToRender;
            set =>
                _itemsToRender = value;
        }

        public List<EventHandler<SidebarEventArgs>> PreRenderEventHandlers
        {
            get => _preRenderEventHandlers;
            set =>
                _preRenderEventHandlers = value;
        }

        public List<EventHandler<SidebarEventArgs>> RenderCompleteEventHandlers
        {
            get => _renderCompleteEventHandlers;
            set =>
                _renderCompleteEventHandlers = value;
        }
    }
}
