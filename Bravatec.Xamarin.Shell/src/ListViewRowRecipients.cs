using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// Row template for people, positions, sites and divisions in the pickers: the title and a
    /// description line, bound to the row item's TitleTextFormatted, DescriptionText and colours.
    /// </summary>
    public class ListViewRowRecipients : ViewCell
    {
        public ListViewRowRecipients()
        {
            var lbl_Title = new Label { FontSize = 15, LineBreakMode = LineBreakMode.TailTruncation };
            lbl_Title.SetBinding(Label.FormattedTextProperty, "TitleTextFormatted");
            lbl_Title.SetBinding(Label.TextColorProperty, "TextColour");

            var lbl_Description = new Label { FontSize = 12, LineBreakMode = LineBreakMode.TailTruncation };
            lbl_Description.SetBinding(Label.TextProperty, "DescriptionText");
            lbl_Description.SetBinding(Label.TextColorProperty, "TextColour");

            var sl_Row = new StackLayout { Padding = new Thickness(15, 5), Spacing = 2, VerticalOptions = LayoutOptions.Center, Children = { lbl_Title, lbl_Description } };
            sl_Row.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColour");
            View = sl_Row;
        }
    }
}
