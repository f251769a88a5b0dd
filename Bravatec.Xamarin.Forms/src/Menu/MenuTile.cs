using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Forms.Menu
{
    /// <summary>
    /// One tile of a menu: its Content is drawn in the menu grid over Width columns and Height
    /// rows; a button tile runs its ButtonClickEvents when tapped.
    /// </summary>
    public class MenuTile : ContentView
    {
        readonly TapGestureRecognizer tap = new TapGestureRecognizer();
        bool _isButton;
        bool _widerMargin;

        public MenuTile()
        {
            tap.Tapped += (sender, e) =>
            {
                // A copy, so a handler may replace the list while it runs.
                foreach (EventHandler handler in ButtonClickEvents.ToList())
                {
                    handler(this, e);
                }
            };
        }

        /// <summary>The tile's key, e.g. "Courses"; it names the action run on a tap and the notification bubbles counted on it.</summary>
        public string Token { get; set; }

        public bool IsButton
        {
            get => _isButton;
            set
            {
                _isButton = value;
                GestureRecognizers.Remove(tap);
                if (value)
                {
                    GestureRecognizers.Add(tap);
                }
            }
        }

        public List<EventHandler> ButtonClickEvents { get; set; } = new List<EventHandler>();

        /// <summary>Named checks; a "visibility" check returning false hides the tile.</summary>
        public Dictionary<string, BooleanDelegate> Actions { get; set; } = new Dictionary<string, BooleanDelegate>();

        /// <summary>The generic configuration key that switches this tile's page.</summary>
        public int? GenericConfigKey { get; set; }

        /// <summary>When true the menu lets the tile's content scroll inside its cell.</summary>
        public bool CanScroll { get; set; }

        /// <summary>Columns the tile spans.</summary>
        public new int Width { get; set; } = 1;

        /// <summary>Rows the tile spans.</summary>
        public new int Height { get; set; } = 1;

        public bool WiderMargin
        {
            get => _widerMargin;
            set
            {
                _widerMargin = value;
                Margin = value ? new Thickness(10, 5) : new Thickness(0);
            }
        }

        public bool DisplayNotifications { get; set; }
        public View NotificationView { get; set; }
        public Action<List<NotificationBubble>> UpdateNotification { get; set; }

        /// <summary>Whether the menu shows the tile now: visible and not hidden by its "visibility" check.</summary>
        internal bool ShowInMenu => IsVisible && (Actions == null || !Actions.TryGetValue("visibility", out var check) || check == null || check());
    }

    /// <summary>A count of unseen items for the tiles and sidebar items whose token its Description contains.</summary>
    public class NotificationBubble
    {
        public string Description { get; set; }
        public int Counted { get; set; }
    }
}
