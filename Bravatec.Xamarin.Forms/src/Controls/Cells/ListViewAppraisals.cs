/*
 * Builds an appraisal row as a two-column grid, with a 6-unit orange BoxView on the left, shown
 * only when OrangeHintOn is true, and a stack of the title and three grey detail lines on the
 * right. A divider runs under both columns. Every text, colour and font is bound by property name
 * from the row's BindingContext, and one context action takes its text and its command from the
 * item.
 */
using Xamarin.Forms;

namespace Bravatec.Xamarin.Forms
{
    /// <summary>
    /// Row template for an appraisal: an orange strip when it needs attention, its title, assign
    /// date, manager and status; the context action (archive or restore) runs ArchiveItem.
    /// </summary>
    public class ListViewAppraisals : ViewCell
    {
        public ListViewAppraisals()
        {
            var hint = new BoxView { WidthRequest = 6, Color = Color.Orange };
            hint.SetBinding(VisualElement.IsVisibleProperty, "OrangeHintOn");

            var title = new Label { LineBreakMode = LineBreakMode.TailTruncation };
            title.SetBinding(Label.TextProperty, "TitleText");
            title.SetBinding(Label.TextColorProperty, "DarkTextColour");
            title.SetBinding(Label.FontSizeProperty, "TitleFontSize");
            title.SetBinding(Label.FontFamilyProperty, "SecondaryFont");

            var details = new StackLayout { Spacing = 2, Children = { title } };
            // Adds the three detail lines in this order; all of them share one grey colour and one
            // font size.
            foreach (var path in new[] { "AssignDateText", "ManagerText", "StatusText" })
            {
                var line = new Label();
                line.SetBinding(Label.TextProperty, path);
                line.SetBinding(Label.TextColorProperty, "GreyTextColour");
                line.SetBinding(Label.FontSizeProperty, "NormalFontSize");
                details.Children.Add(line);
            }

            // Placed at left 0, right 2, top 0, bottom 1, so it spans both columns and is
            // bottom-aligned under the strip and the text.
            var divider = new BoxView { HeightRequest = 1, VerticalOptions = LayoutOptions.End };
            divider.SetBinding(BoxView.ColorProperty, "GreyDividerColour");

            var row = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(6) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                },
                Children = { hint, { details, 1, 0 }, { divider, 0, 2, 0, 1 } }
            };
            // Padding goes on the details stack only, so the strip stays flush with the row's left
            // edge.
            details.Padding = new Thickness(10, 5);
            row.SetBinding(VisualElement.BackgroundColorProperty, "GridBackgroundColour");
            row.SetBinding(Element.ClassIdProperty, "AppraisalAssignClassId");
            View = row;

            // IsDestructive gives the action the platform's destructive style, for example red on
            // iOS. Choosing it runs the item's ArchiveItem command with no parameter bound.
            var archive = new MenuItem { IsDestructive = true };
            archive.SetBinding(MenuItem.TextProperty, "ArchiveRestore");
            archive.SetBinding(MenuItem.CommandProperty, "ArchiveItem");
            ContextActions.Add(archive);
        }
    }
}
