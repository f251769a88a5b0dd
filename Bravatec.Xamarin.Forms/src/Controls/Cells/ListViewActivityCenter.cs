/*
 * Defines the item an activity row binds to and the ViewCell that draws it. The cell stacks a day
 * label over an activity grid, each shown by its own flag, ShowDate or ShowDefault, so one
 * template serves both header rows and activity rows. Inside the grid, two icon views, an
 * SvgCachedImage and a CachedImage, share the first cell, and ShowDefaultSVG and ShowDefaultCached
 * choose which one is visible.
 */
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using System;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Forms
{
    /// <summary>
    /// A row of the activity list: either a day header (ShowDate) or one activity (ShowDefault)
    /// with its icon, an SVG or a plain image.
    /// </summary>
    public class ActivityListItem : ActivityView
    {
        public DataManager dataM { get; set; }
        public bool ShowDate { get; set; }
        public bool ShowDefault { get; set; }
        public Thickness DayDateMargin { get; set; }
        public string FontFamily { get; set; }
        public string FontFamilyTitle { get; set; }
        /// <summary>
        /// Default size of the title label, which the cell binds by the exact name "fontSize".
        /// </summary>
        public double fontSize { get; set; } = 14;
        public string TitleText { get; set; }
        public Color TitleTextColor { get; set; } = Color.Black;
        /// <summary>
        /// imgIcon feeds the SVG view and imgCachedIcon the plain image view; each is seen only
        /// when its matching ShowDefault flag is true.
        /// </summary>
        public ImageSource imgIcon { get; set; }
        public bool ShowDefaultSVG { get; set; }
        public ImageSource imgCachedIcon { get; set; }
        public bool ShowDefaultCached { get; set; }
    }

    /// <summary>Row template for ActivityListItem rows.</summary>
    public class ListViewActivityCenter : ViewCell
    {
        public ListViewActivityCenter()
        {
            var day = new Label { FontSize = 16, TextColor = Color.Black };
            // Shows the full day name, the day without a leading zero, the full month name and the
            // four-digit year.
            day.SetBinding(Label.TextProperty, new Binding("UTC_Create_Date", stringFormat: "{0:dddd d MMMM yyyy}"));
            day.SetBinding(Label.FontFamilyProperty, "FontFamily");
            day.SetBinding(View.MarginProperty, "DayDateMargin");
            day.SetBinding(VisualElement.IsVisibleProperty, "ShowDate");

            // Both icon views are added without a position, so they land in cell 0,0 and overlap;
            // the visible one is picked by which of their flags is true.
            var svgIcon = new SvgCachedImage { WidthRequest = 40, HeightRequest = 40, VerticalOptions = LayoutOptions.Center };
            svgIcon.SetBinding(Image.SourceProperty, "imgIcon");
            svgIcon.SetBinding(VisualElement.IsVisibleProperty, "ShowDefaultSVG");

            var icon = new CachedImage { WidthRequest = 40, HeightRequest = 40, VerticalOptions = LayoutOptions.Center };
            icon.SetBinding(Image.SourceProperty, "imgCachedIcon");
            icon.SetBinding(VisualElement.IsVisibleProperty, "ShowDefaultCached");

            var title = new Label { VerticalOptions = LayoutOptions.Center, LineBreakMode = LineBreakMode.WordWrap };
            title.SetBinding(Label.TextProperty, "TitleText");
            title.SetBinding(Label.TextColorProperty, "TitleTextColor");
            title.SetBinding(Label.FontFamilyProperty, "FontFamilyTitle");
            title.SetBinding(Label.FontSizeProperty, "fontSize");

            // The fixed 50-unit first column holds the 40-unit icon, and the title takes the
            // remaining width and word-wraps.
            var activity = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(50) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                },
                Children = { svgIcon, icon, { title, 1, 0 } }
            };
            // Hidden on header rows, so that only the day label shows.
            activity.SetBinding(VisualElement.IsVisibleProperty, "ShowDefault");

            View = new StackLayout { Padding = new Thickness(15, 5), Children = { day, activity } };
        }
    }
}
