/*
 * Defines a bindable row item and the list cell that shows it. OtherData carries a display name, a
 * navigation page and URI, a confirmation flag and three colours. OtherDataListViewTemplate binds
 * a single-line label, the row background and a bottom divider to those properties by name.
 */
using System;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class OtherData
    {
        /// <summary>
        /// Defaults to an empty name, and ConfirmNavigation below defaults to true.
        /// </summary>
        private string _displayName = "";
        public string DisplayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                _displayName = value;
            }
        }

        public Page NavigatePage { get; set; }
        public Uri NavigateUri { get; set; }

        private bool _confirmNavigation = true;
        public bool ConfirmNavigation
        {
            get
            {
                return _confirmNavigation;
            }
            set
            {
                _confirmNavigation = value;
            }
        }
        public Color TextColour { get; set; }
        public Color BackgroundColour { get; set; }
        public Color DividerColour { get; set; }
    }
    /// <summary>
    /// The bindings name OtherData properties as strings, so renaming one of those properties
    /// breaks the cell without a compile error.
    /// </summary>
    public class OtherDataListViewTemplate : ViewCell
    {
        public OtherDataListViewTemplate()
        {
            StackLayout masterLayout = new StackLayout { Orientation = StackOrientation.Horizontal };

            

            // Long names are cut with an ellipsis on one line; the fixed black holds only until
            // the TextColour binding supplies a colour.
            var DisplayName = new Label { TextColor = Color.Black, HorizontalOptions = LayoutOptions.FillAndExpand, FontSize = 13, LineBreakMode = LineBreakMode.TailTruncation};
            DisplayName.SetBinding(Label.TextProperty, "DisplayName");
            DisplayName.SetBinding(Label.TextColorProperty, "TextColour");

            // The grid has 20 units of padding on the left and right, and its single star row
            // fills the cell height.
            Grid grid_Feedback = new Grid
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                RowSpacing = 0,
                Padding = new Thickness(20, 0),
                RowDefinitions = { new RowDefinition { Height = new GridLength(1, GridUnitType.Star) } },
            };
            grid_Feedback.Children.Add(DisplayName);

            var box = new BoxView { WidthRequest = 10, BackgroundColor = Color.Transparent };

            StackLayout horizontalLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { box, grid_Feedback }
            };
            
            // This layout carries the bound row background and holds a 10-unit transparent spacer
            // before the label grid.
            horizontalLayout.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColour");
            var grid = new Grid();
            // Both layouts go into cell 0,0 of the outer grid, so they overlap.
            grid.Children.Add(horizontalLayout, 0, 0);
            grid.Children.Add(grid_Feedback, 0, 0);

            // A one-unit line, coloured by DividerColour, sits at the bottom of the same cell
            // because of VerticalOptions.End; Children.Add with no position also puts it in cell
            // 0,0.
            var boxView = new BoxView { HeightRequest = 1, VerticalOptions = LayoutOptions.End };
            boxView.SetBinding(VisualElement.BackgroundColorProperty, "DividerColour");
            grid.Children.Add(boxView);

            View = grid;
        }
    }
}
