/*
 * Keeps tab views in a dictionary keyed by title and shows one at a time in a body ContentView
 * under a horizontally scrolling strip of buttons. AddTab stores the view and adds a button whose
 * command calls SelectTab with the same title. SelectTab swaps the body content, makes the panel
 * visible and bolds the button whose text matches.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell.Controls
{
    /// <summary>
    /// A strip of tab buttons over one content area: tapping a tab shows its view.
    /// </summary>
    public class TabView : ContentView
    {
        readonly StackLayout sl_Strip = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
        readonly ContentView cv_Body = new ContentView { VerticalOptions = LayoutOptions.FillAndExpand };
        readonly Dictionary<string, View> d_Tabs = new Dictionary<string, View>();

        public TabView()
        {
            Content = new StackLayout
            {
                Spacing = 0,
                Children = { new ScrollView { Orientation = ScrollOrientation.Horizontal, Content = sl_Strip }, cv_Body }
            };
        }

        public void ClearTabs()
        {
            sl_Strip.Children.Clear();
            d_Tabs.Clear();
            cv_Body.Content = null;
        }

        public void AddTab(string title, View view, bool selected)
        {
            // A repeated title replaces the stored view but still adds another button; every
            // button with that title then selects the newer view.
            d_Tabs[title] = view;
            sl_Strip.Children.Add(new Button { Text = title, Command = new Command(() => SelectTab(title)) });
            // An empty body means nothing is selected yet, so the first tab added is shown even
            // when selected is false.
            if (selected || cv_Body.Content == null)
            {
                SelectTab(title);
            }
        }

        public void SelectTab(string title)
        {
            // An unknown title is ignored and the current tab stays shown.
            if (!d_Tabs.TryGetValue(title, out var view))
            {
                return;
            }

            cv_Body.Content = view;
            // A panel is built hidden (in its scroller) until its tab is shown.
            (view is ScrollView scroller && scroller.Content != null ? scroller.Content : view).IsVisible = true;
            foreach (var button in sl_Strip.Children.OfType<Button>())
            {
                // Buttons are matched by their text, so a tab's title is both its label and its
                // key.
                button.FontAttributes = button.Text == title ? FontAttributes.Bold : FontAttributes.None;
            }
        }
    }
}
