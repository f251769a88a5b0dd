/*
 * Builds one survey row for a list: a two-column, two-row grid with the title and start date on
 * top, and a status dot, status text and end date below, plus a divider along the bottom. Each
 * text, colour, font and dot colour comes from a binding path resolved against the cell's
 * BindingContext at runtime. Each item object therefore needs properties with exactly these names,
 * and nothing checks them at compile time. The whole view tree is built once, in the constructor,
 * and handed to View at the end.
 */
using Xamarin.Forms;

namespace Bravatec.Xamarin.Forms
{
    public class SurveysListViewDataTemplate : ViewCell
    {
        /// <summary>
        /// Root layout. It becomes View only after all children are added.
        /// </summary>
        private readonly Grid cellGrid;

        public SurveysListViewDataTemplate()
        {

            cellGrid = new Grid()
            {
                Padding = new Thickness(0, 0),

                RowSpacing = 0,
                ColumnSpacing = 0,
                BackgroundColor = Color.White,
                HeightRequest = 55,
            };

            cellGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // The star column takes the leftover width for the title and status. The Auto column
            // sizes to the wider of the two date labels.
            cellGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            cellGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3, GridUnitType.Star) });
            // With HeightRequest 55 and zero row spacing, the 3:2 star rows split to 33 and 22
            // units, giving the title line the larger share.
            cellGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });
            //First Line Top Left, Short description
            //First Line Top Right, Date Started
            //Second Line Bottom Left, Status
            //Second Line Bottom Right, End Date

            Label shortDescriptionLabel = new Label
            {
                Margin = new Thickness(20, 0, 0, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                FontSize = 16,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            shortDescriptionLabel.SetBinding(Label.TextProperty, "TitleFormatted");
            shortDescriptionLabel.SetBinding(Label.TextColorProperty, "TextColour");                                
            shortDescriptionLabel.SetBinding(Label.FontFamilyProperty, "FontFamily");
            // Once the item supplies HeaderSize, the bound value replaces the fixed FontSize of
            // 16.
            shortDescriptionLabel.SetBinding(Label.FontSizeProperty, "HeaderSize");
            cellGrid.Children.Add(shortDescriptionLabel, 0, 0);

            Label startDateLabel = new Label()
            {
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 14,
                LineBreakMode = LineBreakMode.TailTruncation,
                Margin = new Thickness(0, 0, 8, 0)
            };
            startDateLabel.SetBinding(Label.TextProperty, "StartDateFormatted");
            // The fixed Black colour set above holds only until the TextColour binding supplies a
            // value.
            startDateLabel.SetBinding(Label.TextColorProperty, "TextColour");            
            startDateLabel.SetBinding(Label.FontFamilyProperty, "FontFamily");

            cellGrid.Children.Add(startDateLabel, 1, 0);

            Label endDateLabel = new Label
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Start,
                FontSize = 14,
                LineBreakMode = LineBreakMode.TailTruncation,
                Margin = new Thickness(0, 0, 8, 0),
            };
            endDateLabel.SetBinding(Label.TextProperty, "EndDateFormatted");
            endDateLabel.SetBinding(Label.TextColorProperty, "SecondaryColor");            
            endDateLabel.SetBinding(Label.FontFamilyProperty, "FontFamily");

            cellGrid.Children.Add(endDateLabel, 1, 1);

            BoxView colorbox1 = new BoxView()
            {
                HeightRequest = 10,
                WidthRequest = 10,
                Margin = new Thickness(20, 3, 0, 0),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start,
                CornerRadius = 5,                
            };
            // The 10x10 dot at margin 20,3 and the 8x8 dot at margin 21,4 both have a radius of
            // half their size. The smaller dot sits 1 unit inside the larger, so StatusBorderColor
            // shows as a ring around StatusColor.
            colorbox1.SetBinding(BoxView.ColorProperty, "StatusBorderColor");

            BoxView colorbox2 = new BoxView()
            {
                HeightRequest = 8,
                WidthRequest = 8,
                Margin = new Thickness(21, 4, 0, 0),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start,
                CornerRadius = 4,
            };
            colorbox2.SetBinding(BoxView.ColorProperty, "StatusColor");

            cellGrid.Children.Add(colorbox1, 0, 1);
            // Both dots share cell (0,1), and order matters: the later child draws on top, so the
            // inner dot must be added second.
            cellGrid.Children.Add(colorbox2, 0, 1);

            // A left margin of 40 clears the dots, which end at 20 + 10 = 30.
            Label statusLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(40, 0, 0, 0),
                FontSize = 14,
                LineBreakMode = LineBreakMode.TailTruncation               
            };
            statusLabel.SetBinding(Label.TextProperty, "SurveyStatus");
            statusLabel.SetBinding(Label.TextColorProperty, "SecondaryColor");
            statusLabel.SetBinding(Label.FontFamilyProperty, "FontFamily");

            cellGrid.Children.Add(statusLabel, 0, 1);

            BoxView box = new BoxView() { HeightRequest = 1, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.End };
            box.SetBinding(BoxView.BackgroundColorProperty, "DividerColour");
            // The arguments are left, right, top and bottom, so the divider spans both columns of
            // row 1. End alignment pins its 1-unit height to the bottom edge.
            cellGrid.Children.Add(box, 0, 2, 1, 2);


            View = cellGrid;

        }


    }
}
