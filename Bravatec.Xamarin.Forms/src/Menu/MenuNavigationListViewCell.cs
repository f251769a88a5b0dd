/*
 * Builds one row of the sidebar menu list: a two-column grid with an SVG icon in a left column of
 * bindable width, and the title label plus a red notification bubble side by side on the right.
 * Every changing value is bound by property name to the row's binding context, such as the
 * MenuSidebarItem properties BackgroundColor, SVGGridWidth, ImgIcon, ShowSVG, Title, ShowText,
 * ShowNotification, NotificationCount and DividerSet. A background box and a dashed-divider canvas
 * each span both columns. The canvas is shown only when DividerSet is true, and it redraws its
 * line on every surface repaint.
 */
using FFImageLoading.Svg.Forms;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace Bravatec.Xamarin.Forms.Menu
{
    public class MenuNavigationListViewCell : ViewCell
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public MenuNavigationListViewCell()
        {
            Grid menuItem = new Grid
            {
                RowDefinitions = {
                    new RowDefinition{Height = new GridLength(1, GridUnitType.Star)}
                },
                ColumnDefinitions = {
                    new ColumnDefinition{Width = new GridLength(60, GridUnitType.Absolute)},
                    new ColumnDefinition{Width = new GridLength(1, GridUnitType.Star)},
                }
            };
            menuItem.SetBinding(Grid.BackgroundColorProperty, new Binding("BackgroundColor"));
            // The binding replaces the fixed 60-unit width set above with SVGGridWidth, whose
            // default on MenuSidebarItem is also 60.
            menuItem.ColumnDefinitions[0].SetBinding(ColumnDefinition.WidthProperty, new Binding("SVGGridWidth"));

            SvgCachedImage svgIcon = new SvgCachedImage
            {
                DownsampleToViewSize = true,
                WidthRequest = 30,
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit,
                Margin = 0
            };
            svgIcon.SetBinding(SvgCachedImage.SourceProperty, new Binding("ImgIcon"));
            svgIcon.SetBinding(SvgCachedImage.IsVisibleProperty, new Binding("ShowSVG"));

            BoxView RowDivider = new BoxView
            {
                BackgroundColor = Color.Transparent,
            };

            // Bound to the same BackgroundColor as the grid, so the full-width box behind both
            // columns matches the row colour.
            RowDivider.SetBinding(BoxView.BackgroundColorProperty, new Binding("BackgroundColor"));

            StackLayout cellWrapper = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 10,
            };
            // Notificationbubble
            Grid notification = new Grid
            {
                Padding = 0,
                Margin = new Thickness(10, 0, 0, 0),
                BackgroundColor = Color.Transparent,
                Children = {
                    new Ellipse
                    {
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions= LayoutOptions.Center,
                        HeightRequest = 32,
                        WidthRequest = 32,
                        Margin = new Thickness(0,0,0,0),
                        Fill = Brush.Red
                    },
                    new Label
                    {
                        Text = "",
                        TextColor = Color.White,
                        BackgroundColor = Color.Transparent,
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center,
                        FontSize = 12
                    }
                }
            };
            // With ShowNotification true and NotificationCount empty, which are the item defaults,
            // the red circle shows with no number in it.
            notification.SetBinding(Grid.IsVisibleProperty, new Binding("ShowNotification"));

            Label titelLabel = new Label();
            titelLabel.Text = "";
            titelLabel.BackgroundColor = Color.Transparent;
            titelLabel.VerticalOptions = LayoutOptions.Center;
            titelLabel.FontSize = 13;
            titelLabel.SetBinding(Label.TextProperty, new Binding("Title"));
            titelLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor"));
            titelLabel.SetBinding(Label.FontSizeProperty, new Binding("FontSize"));
            titelLabel.SetBinding(Label.FontFamilyProperty, new Binding("TextFontFamily"));
            titelLabel.SetBinding(Label.BackgroundColorProperty, new Binding("BackgroundColor"));
            titelLabel.SetBinding(Label.IsVisibleProperty, new Binding("ShowText"));

            // Index 1 is the Label because the Ellipse was added to Children first, so reordering
            // that initializer would break this cast.
            Label notificationLabel = (Label)notification.Children[1];
            notificationLabel.SetBinding(Label.TextProperty, new Binding("NotificationCount"));

            cellWrapper.Children.Add(titelLabel);
            cellWrapper.Children.Add(notification);

            SKCanvasView dividerCanvas = new SKCanvasView();
            dividerCanvas.SetBinding(SKCanvasView.IsVisibleProperty, new Binding("DividerSet"));
            dividerCanvas.PaintSurface += CanvasView_PaintSurface;

            // Children.Add(view, left, right, top, bottom) uses exclusive ends, so 0 to 2 spans
            // both columns of row 0; children added later draw on top, leaving this box at the
            // back and the divider canvas in front.
            menuItem.Children.Add(RowDivider, 0, 2, 0, 1);
            menuItem.Children.Add(cellWrapper, 1, 0);
            menuItem.Children.Add(svgIcon, 0, 0);
            menuItem.Children.Add(dividerCanvas, 0, 2, 0, 1);

            View = menuItem;
        }

        /// <summary>
        /// Draws a horizontal dashed line through the vertical middle of the canvas, for example
        /// from (0, 24) to (300, 24) on a 300 by 48 surface.
        /// </summary>
        private void CanvasView_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            SKImageInfo info = e.Info;
            SKCanvas canvas = e.Surface.Canvas;

            // Clears the surface to transparent so the earlier frame does not stay visible under
            // the new line.
            canvas.Clear();

            // The dash pattern is 5 drawn and 25 skipped, offset by 25; round caps add half the
            // 5-unit stroke to each end, so every dash looks like a short rounded dot.
            SKPaint paint = new SKPaint
            {
                Style = SKPaintStyle.Stroke,
                Color = SKColors.Beige,
                StrokeWidth = 5,
                StrokeCap = SKStrokeCap.Round,
                PathEffect = SKPathEffect.CreateDash(new float[] { 5, 25 }, 25),
            };

            SKPath path = new SKPath();
            path.MoveTo(0, 0.5f * info.Height);
            path.LineTo(info.Width, 0.5f * info.Height);

            canvas.DrawPath(path, paint);
        }
    }
}
