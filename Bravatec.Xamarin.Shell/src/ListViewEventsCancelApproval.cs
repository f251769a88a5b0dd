/*
 * Builds a list row for one pending item. It has a small coloured state dot on the left, a name
 * above a course title in the middle and a day on the right, with a thin divider along the bottom.
 * Every text, colour and font comes from a binding on the row's BindingContext, so the bound item
 * must expose each named property. A context action labelled Cancel runs the item's own CancelItem
 * command.
 */
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class ListViewEventsCancelApproval : ViewCell
    {
        public ListViewEventsCancelApproval()
        {
            // Two equal star rows split the cell height in half. Column 0 is fixed at 55 units for
            // the dot, column 2 sizes to the day text and column 1 takes the rest.
            Grid gridStart = new Grid()
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(55, GridUnitType.Absolute) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }
                }
            };

            // state
            gridStart.SetBinding(VisualElement.BackgroundColorProperty, "GridBackgroundColor");

            // A 10 by 10 button whose only visible content is its bound background colour, so it
            // works as a coloured state dot.
            Button stateImageButton = new Button()
            {
                HeightRequest = 10,
                WidthRequest = 10,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            stateImageButton.SetBinding(VisualElement.BackgroundColorProperty, "StateColor");
            // Spans column 0 and both rows (left 0, right 1, top 0, bottom 2), which centres the
            // dot vertically in the whole cell.
            gridStart.Children.Add(stateImageButton, 0, 1, 0, 2);

            // name
            Label nameLabel = new Label()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                FontSize = 12,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 1
            };
            nameLabel.SetBinding(Label.TextProperty, "PendingName");
            nameLabel.SetBinding(Label.TextColorProperty, "TextColor");
            nameLabel.SetBinding(Label.FontFamilyProperty, "TextFontFamilyBold");
            // The name sits at the bottom of row 0 and the title at the top of row 1, so the two
            // lines meet at the cell's middle; each is cut to one line with an ellipsis.
            gridStart.Children.Add(nameLabel, 1, 0);

            // course name
            Label courseLabel = new Label()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                FontSize = 12,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 1
            };
            courseLabel.SetBinding(Label.TextProperty, "TitleText");
            courseLabel.SetBinding(Label.TextColorProperty, "TextColor");
            courseLabel.SetBinding(Label.FontFamilyProperty, "TextFontFamily");
            gridStart.Children.Add(courseLabel, 1, 1);

            // day
            Label reqLabel = new Label()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = 12,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 8, 0)
            };
            reqLabel.SetBinding(Label.TextProperty, "PendingDay");
            reqLabel.SetBinding(Label.TextColorProperty, "TextColor");
            reqLabel.SetBinding(Label.FontFamilyProperty, "TextFontFamily");
            // Column 2 is Auto, so a longer day string widens this column and narrows column 1;
            // the right margin of 8 keeps the text off the edge.
            gridStart.Children.Add(reqLabel, 2, 3, 0, 2);

            // ----------- Line ----------- \\

            BoxView line = new BoxView()
            {
                HeightRequest = 1,
                BackgroundColor = Color.FromHex("F0F0F0"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End
            };
            // Spans all three columns in row 1 and is pinned to its bottom, which draws a 1-unit
            // divider across the full row width.
            gridStart.Children.Add(line, 0, 3, 1, 2);

            // The grid becomes the cell's content, while the context action below is attached to
            // the cell itself.
            View = gridStart;

            // No CommandParameter is set, so the bound CancelItem command must work out from its
            // own item what to cancel. IsDestructive marks the action as destructive to the
            // platform.
            MenuItem menuItem = new MenuItem()
            {
                ClassId = courseLabel.ClassId,
                Text = "Cancel",
                IsDestructive = true
            };
            menuItem.SetBinding(MenuItem.CommandProperty, "CancelItem");
            ContextActions.Add(menuItem);
        }
    }
}
