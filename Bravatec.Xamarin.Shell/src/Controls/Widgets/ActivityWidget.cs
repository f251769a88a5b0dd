/*
 * Shows a framed card with a loading spinner, fetches up to four activity items from a campus API
 * and then replaces the spinner with a list card. The constructor starts the fetch in a
 * fire-and-forget async method. That method stores the result in a field and queues the draw on
 * the main thread. Drawing rebuilds a shared grid from scratch: a header row, one row per item
 * with image, title and start time, and a "View All" row. Tapping any item or View All sets the
 * footer focus and pushes the activity center page. Fetch and draw errors are swallowed, which
 * leaves the spinner showing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell.Controls.Widgets
{
    public class ActivityWidget : Bravatec.Xamarin.Forms.CustomFrame
    {
        /// <summary>
        /// Supplies both the styling options and the API client used below.
        /// </summary>
        DataManager dataManager;
        /// <summary>
        /// Replaced wholesale by the API result and read by DrawActivityFrame to build one row per
        /// item.
        /// </summary>
        List<Bravatec.Core.Models.Api.Campus.List.Item> l_MenuActivities = new List<Bravatec.Core.Models.Api.Campus.List.Item>();
        ActivityIndicator ai_Loading;
        /// <summary>
        /// Created once and cleared at the start of each draw, so a repeated draw rebuilds the grid
        /// rather than appending to it.
        /// </summary>
        Grid g = new Grid();

        public ActivityWidget(DataManager dm, Bravatec.Core.Models.Api.Campus.Widget.List widget)
        {
            dataManager = dm;

            ai_Loading = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                IsRunning = true,
                IsVisible = true,
                Color = dm.Options.ActivityIndicatorColor,
            };

            // The spinner stays as the content until the draw swaps in the grid.
            this.Content = ai_Loading;

            // The endpoint name comes from the first property of the first data source. An empty
            // DataSource or Properties list throws here in the constructor, outside the fetch's
            // try/catch.
            GetData(widget.DataSource[0].Properties[0].Value.ToString());
        }

        /// <summary>
        /// Runs as async void, so the caller never awaits it and the catch is the only error
        /// handling. A failed call or a null result leaves the spinner running with no message.
        /// </summary>
        async void GetData(string ApiCall)
        {
            try
            {
                // A page size of 4 matches the four fixed rows of the item grid in
                // DrawActivityFrame.
                int pageSize = 4;
                var request = new Bravatec.Core.Models.Api.Campus.Request.WidgetList
                {
                    Page = 1,
                    PageSize = (short)pageSize,
                    Variables = new List<Bravatec.Core.Models.Api.Campus.Request.Variable>()
                };

                // The path is "/v1/" plus the endpoint name, sent as a POST with the page request
                // as its body. Only the second tuple element, the item list, is kept.
                var result = await dataManager.api.CallApiAsync<List<Bravatec.Core.Models.Api.Campus.List.Item>>("/v1/" + ApiCall, Bravatec.Xamarin.Forms.RequestMethod.POST, request);
                l_MenuActivities = result.Item2;
                // Layout changes must run on the main thread. The inner catch swallows draw errors
                // such as a bad media URL, so the card stays on the spinner.
                Device.BeginInvokeOnMainThread(() => { try { DrawActivityFrame(); } catch (Exception) { } });

            }
            catch (Exception)
            {

            }
        }

        void DrawActivityFrame()
        {
            // Only Android gets a shadow; every other platform gets a flat frame with a light grey
            // border.
            if (Device.RuntimePlatform == "Android")
                HasShadow = true;
            else
                HasShadow = false;

            BorderColor = dataManager.Options.LightGrey;
            CornerRadius = 3;
            Padding = new Thickness(0, 0);
            IsClippedToBounds = true;

            if (g != null)
            {
                // Clearing children and definitions first keeps a second draw from stacking
                // duplicate rows and columns.
                g.Children.Clear();
                g.RowDefinitions.Clear();
                g.ColumnDefinitions.Clear();

                g.RowDefinitions.Add(new RowDefinition{ Height = new GridLength(50, GridUnitType.Absolute) });//Header
                g.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });//List
                g.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) });//View All

                // The outer columns have zero width, so column 1 holds the content and spans from
                // 0 to 3 reach edge to edge. The rows are a 50-unit header, a star list area and a
                // 50-unit footer.
                g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Absolute) });
                g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Absolute) });

                //Header setup
                g.Children.Add(new Label
                {
                    Text = "Activity",
                    TextColor = dataManager.Options.DarkText,
                    FontFamily = dataManager.Options.TextFamilyBold,
                    FontSize = dataManager.Options.LargeTextSize,
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(10, 0)
                }, 1, 0);


                //Line setup
                g.Children.Add(new BoxView
                {
                    HeightRequest = 1,
                    Color = Color.FromHex("E9E8F1"),
                    VerticalOptions = LayoutOptions.End
                }, 0, 3, 0, 1);


                //Activity setup
                Grid events = new Grid
                {
                    Margin = new Thickness(0, 0),
                    RowSpacing = 0
                };
                // Four equal star rows split the list area. With fewer items, the unused rows stay
                // empty and each tile still gets a quarter of the height.
                events.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                events.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                events.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                events.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                // x is the row index of the current item and also decides whether a separator
                // follows it.
                int x = 0;
                foreach (var menuItem in l_MenuActivities)
                {
                    var tileGrid = new Grid
                    {
                        Margin = 0
                    };
                    // Each tile has a 70-unit image column beside a text column. The text rows
                    // split 2:1, with the title above the start time, and the image spans both
                    // rows.
                    tileGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70, GridUnitType.Absolute) });
                    tileGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });


                    tileGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });
                    tileGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                    var img = new SvgCachedImage
                    {
                        VerticalOptions = LayoutOptions.Center,
                        Margin = new Thickness(10, 10),
                        DownsampleToViewSize = true
                    };
                    // Only the first media entry is used. A URL ending in ".svg" goes to the SVG
                    // loader and anything else to the plain image loader. Empty Media, or a value
                    // that is not an absolute URI, throws here, and the exception is caught
                    // around the main-thread draw call, so the card is never drawn.
                    if (menuItem.Media.First().Value.ToString().ToLower().EndsWith(".svg"))
                        img.Source = SvgImageSource.FromUri(new Uri(menuItem.Media.First().Value.ToString()), 0, 0, true);
                    else
                        img.Source = ImageSource.FromUri(new Uri(menuItem.Media.First().Value.ToString()));

                    tileGrid.Children.Add(img, 0, 1, 0, 2);

                    // The title is the first content entry, and long titles are cut off after two
                    // lines.
                    tileGrid.Children.Add(new Label
                    {
                        Text = menuItem.Content[0].Value.ToString(),
                        FontSize = dataManager.Options.PrimaryTextSize,
                        FontFamily = dataManager.Options.TextFamilyBold,
                        VerticalTextAlignment = TextAlignment.Center,
                        TextColor = dataManager.Options.DarkText,
                        MaxLines = 2,
                        LineBreakMode = LineBreakMode.TailTruncation,
                        Margin = new Thickness(5, 0)
                    }, 1, 0);

                    DateTime startDateTime = DateTime.Now;

                    // The third content entry holds the start time. On a parse failure, TryParse
                    // sets the value to DateTime.MinValue rather than keeping the DateTime.Now set
                    // above, so an unreadable time shows as the minimum date.
                    DateTime.TryParse(menuItem.Content[2].Value.ToString(), out startDateTime);

                    // Shown as a two-digit day, month and year with 24-hour time. In a custom
                    // format, '/' prints the current culture's date separator.
                    tileGrid.Children.Add(new Label
                    {
                        Text = startDateTime.ToString("dd/MM/yy HH:mm"),
                        FontSize =dataManager.Options.SmallTextSize,
                        FontFamily = dataManager.Options.TextFamily,
                        VerticalTextAlignment = TextAlignment.Start,
                        TextColor = dataManager.Options.DarkText,
                        Margin = new Thickness(5,0)
                    }, 1, 1);

                    events.Children.Add(tileGrid, 0, x);

                    // Every tile opens the same page, and no item data is passed along.
                    tileGrid.GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(() =>
                        {
                            // FooterFocus is set before the push. The cast requires MainPage to be
                            // a NavigationPage; otherwise the null result throws inside the
                            // command.
                            dataManager.Options.FooterFocus = "Activity";
                            (Application.Current.MainPage as NavigationPage).Navigation.PushAsync(new ActivityCenter(dataManager));
                        }),
                    });

                    // The separator goes in the same cell as the tile and sits at its bottom edge,
                    // and it is skipped after the last item. With 4 items, rows 0, 1 and 2 get
                    // lines.
                    if (x < l_MenuActivities.Count - 1)
                    {
                        events.Children.Add(new BoxView
                        {
                            HeightRequest = 1,
                            Color = Color.FromHex("E9E8F1"),
                            VerticalOptions = LayoutOptions.End
                        }, 0, x);
                    }
                    x++;
                }
                // The item grid fills row 1 across all three columns.
                g.Children.Add(events, 0, 3, 1, 2);
                //Events setup end
                //View all start
                var viewAll = new Grid
                {
                    Margin = new Thickness(0, 0),
                    AutomationId = "Campus Activity Widget All"
                };
                // The View All row has a star column for the label and a 40-unit column for the
                // arrow, with a top border across both.
                viewAll.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                viewAll.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Absolute) });

                viewAll.Children.Add(new BoxView
                {
                    HeightRequest = 1,
                    Color = Color.FromHex("E9E8F1"),
                    VerticalOptions = LayoutOptions.Start
                }, 0, 2, 0, 1);
                viewAll.Children.Add(new Label
                {
                    Text = "View All",
                    FontSize = dataManager.Options.SecondaryTextSize,
                    TextColor = dataManager.Options.DarkText,
                    FontFamily = dataManager.Options.TextFamilyBold,
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(10, 5)
                });
                //Seperator
                viewAll.Children.Add(new BoxView
                {
                    Color = Color.FromHex("E9E8F1")
                }, 1, 0);

                // The arrow shares column 1 with the grey filler BoxView and is drawn above it
                // because it is added later. The 180-degree rotation flips the image to point the
                // other way.
                viewAll.Children.Add(new FFImageLoading.Forms.CachedImage
                {
                    Rotation = 180,
                    Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.navigation_arrow_black.png"),
                    DownsampleToViewSize = true,
                    Margin = 12,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                }, 1, 0);

                // Has the same target as the item taps.
                viewAll.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() =>
                    {
                        dataManager.Options.FooterFocus = "Activity";
                        (Application.Current.MainPage as NavigationPage).Navigation.PushAsync(new ActivityCenter(dataManager));
                    }),
                });

                g.Children.Add(viewAll, 0, 3, 2, 3);
                //View all end

                ai_Loading.IsRunning = false;
                // The spinner is stopped before the grid replaces it as the content, which ends
                // the loading state.
                ai_Loading.IsVisible = false;

                Content = g;
            }
        }
    }
}
