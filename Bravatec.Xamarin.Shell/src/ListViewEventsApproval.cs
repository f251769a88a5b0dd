
/*
 * Builds a list row cell for pending approvals. It is a two-row grid with a colored status dot on
 * the left, a bold name above a title in the middle, and a day on the right. Every text, color,
 * font and the grid background come from bindings on the row's BindingContext, so the item must
 * expose those property names. Decline and Approve context actions get their commands from the
 * item as well.
 */
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /**********************************************************************

    Event Approval Template
    Used for ListView / ViewCells

    **********************************************************************/
    #region

    public class ListViewEventsApproval : ViewCell
    {
        public ListViewEventsApproval()
        {
            // Columns are a fixed 55-unit gutter for the dot, a star column that takes the
            // leftover width for the two text lines, and an auto column sized to the day label.
            // The two rows split the height equally.
            var grid = new Grid
            {
                RowDefinitions ={
                new RowDefinition { Height = new GridLength (1, GridUnitType.Star) },
                new RowDefinition { Height = new GridLength (1, GridUnitType.Star) }
            },
                ColumnDefinitions ={
                new ColumnDefinition { Width = new GridLength (55) },   // stateSpace
                new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star) }, // Name
                new ColumnDefinition { Width = new GridLength (1, GridUnitType.Auto) }, // Day
            },

            };

            // Binding paths are strings resolved against the item at runtime. A misspelled or
            // absent property gives no compile error and simply leaves the default value.
            grid.SetBinding (VisualElement.BackgroundColorProperty, "GridBackgroundColor");

            // Icons
            var btn_StateDot = new Button { HeightRequest = 10, WidthRequest = 10, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center };
            btn_StateDot.SetBinding(Button.BackgroundColorProperty, "StateColor");

            // Column 0 spanning rows 0 to 2 (end exclusive) centers the dot vertically across the
            // whole cell.
            grid.Children.Add(btn_StateDot, 0, 1, 0, 2);
         

            // Labels
            Label label_Name = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                FontSize = 12,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 1
            };
            label_Name.SetBinding (Label.TextProperty, "PendingName");
            label_Name.SetBinding (Label.TextColorProperty, "TextColor");
            label_Name.SetBinding (Label.FontFamilyProperty, "TextFontFamilyBold");
            // The name sits at the bottom of row 0 and the title at the top of row 1, so the two
            // lines meet in the middle of the cell.
            grid.Children.Add(label_Name, 1, 0);


            Label label_TitleText = new Label
            {

                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                FontSize = 12,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 1
            };
            label_TitleText.SetBinding(Label.TextProperty, "TitleText");
            label_TitleText.SetBinding(Label.TextColorProperty, "TextColor");
            label_TitleText.SetBinding(Label.FontFamilyProperty, "TextFontFamily");
            grid.Children.Add(label_TitleText, 1, 1);

            // Created Day
            Label label_PendingDay = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = 12,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 8, 0)
            };
            label_PendingDay.SetBinding (Label.TextProperty, "PendingDay");
            label_PendingDay.SetBinding(Label.TextColorProperty, "TextColor");
            label_PendingDay.SetBinding(Label.FontFamilyProperty, "TextFontFamily");
            // Spans both rows in column 2, and the right margin of 8 keeps the text off the cell
            // edge.
            grid.Children.Add(label_PendingDay, 2, 3, 0, 2);

                // Bottom Border
                BoxView border = new BoxView
                {
                    HeightRequest = 1,
                    BackgroundColor = Color.FromHex("F0F0F0"),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.End
                };
            // Placed in row 1 across all three columns with End alignment, so it draws as a 1-unit
            // line along the bottom of the cell.
            grid.Children.Add(border, 0, 3, 1, 2);

            View = grid;

            // Marked destructive. Its command comes from the item's DeclineItem property, just as
            // Approve uses ApproveItem.
            var delete = new MenuItem { ClassId = label_TitleText.ClassId, IsDestructive = true, Text =  "Decline" };
            delete.SetBinding (MenuItem.CommandProperty, "DeclineItem");
            ContextActions.Add (delete);

            var approve = new MenuItem { ClassId = label_TitleText.ClassId, IsDestructive = false, Text = "Approve" };
            approve.SetBinding (MenuItem.CommandProperty, "ApproveItem");
            ContextActions.Add (approve);

        }
    }

    #endregion
}
