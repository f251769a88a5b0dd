/*
 * Shows a framed card listing up to three news items fetched from an API, with a header and a
 * "View All" footer. The constructor shows a spinner and starts GetData, which posts a paged
 * request, keeps the first items in l_News and posts DrawCompanyNewsFrame to the main thread. A
 * failure in the fetch still ends in a draw, using whatever l_News holds. DrawCompanyNewsFrame
 * rebuilds the reused root grid from l_News and formats each item's date through TimeCreated. A
 * tap on an item reaches Tap_NewsItem_Tapped, which reads the item id back from the item grid's
 * ClassId and opens the news page for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FFImageLoading.Forms;
using Bravatec.Core.Models.Api.Campus.List;
using Bravatec.Core.Models.Api.Campus.Request;
using Bravatec.Core.Models.Api.Campus.Widget;
using Bravatec.Xamarin.Forms;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell.Controls.Widgets
{
    public class NewsWidget : CustomFrame
    {
        /// <summary>
        /// Supplies the API client used by GetData and the Options that give colours, fonts, sizes
        /// and the FooterFocus value set before each navigation.
        /// </summary>
        DataManager dataManager;
        /// <summary>
        /// Set to true in the constructor before GetData runs, so the request asks for 5 items; the
        /// size of 4 is used only if this stays false.
        /// </summary>
        Boolean b_TabletView = false;
        ActivityIndicator ai_Loading;
        /// <summary>
        /// One recognizer instance is shared by every item grid, and the Tapped sender is the
        /// tapped grid, which is how the handler tells the items apart.
        /// </summary>
        TapGestureRecognizer tap_NewsItem = new TapGestureRecognizer();
        /// <summary>
        /// Starts empty, so a draw after a failed first fetch gives a card with header and footer
        /// but no item rows. GetData replaces it as a whole, and both the draw and the tap handler
        /// read it.
        /// </summary>
        List<Item> l_News = new List<Item>();
        /// <summary>
        /// Root layout kept for the widget's lifetime; each draw clears and refills it instead of
        /// creating a new grid, so repeated draws don't stack children.
        /// </summary>
        Grid g = new Grid();
        /// <summary>
        /// The widget needs at least one data source with at least one property, and that
        /// property's value becomes the API path segment.
        /// </summary>
        public NewsWidget(DataManager dm, List widget)
        {
            dataManager = dm;
            b_TabletView = true;

            ai_Loading = new ActivityIndicator()
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                IsRunning = true,
                IsVisible = true,
                Color = dm.Options.ActivityIndicatorColor
            };
            // The spinner is the Content until the end of DrawCompanyNewsFrame swaps in g.
            Content = ai_Loading;

            // Subscribed once here rather than on each draw, so redrawing never adds a second
            // handler.
            tap_NewsItem.Tapped += Tap_NewsItem_Tapped;

            try
            {
                // GetData catches its own errors, so this catch only sees failures while building
                // the argument, such as empty lists or a null value; the card is then drawn at
                // once with the empty list.
                GetData(widget.DataSource[0].Properties[0].Value.ToString());
            }
            catch (Exception e)
            {
                // Posted to the main thread like every other draw call, so all layout changes run
                // on the UI thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    DrawCompanyNewsFrame();
                });
            }
        }

        /// <summary>
        /// This is async void, so nothing awaits it and the constructor returns while the spinner
        /// shows. Any failure in the call is caught, and the frame is then drawn with whatever
        /// items are already held.
        /// </summary>
        async void GetData(string ApiCall)
        {
            try
            {
                // Because the constructor sets b_TabletView, this evaluates to 5.
                int i_ItemCount = b_TabletView ? 5 : 4;

                WidgetList r = new WidgetList()
                {
                    Page = 1,
                    PageSize = (short)i_ItemCount,
                    Variables = new System.Collections.Generic.List<Variable>(),
                };
                // Posted to "/v1/" followed by ApiCall. Item2 of the returned tuple holds the
                // parsed list of items.
                var j = await dataManager.api.CallApiAsync<System.Collections.Generic.List<Item>>(String.Concat("/v1/", ApiCall), RequestMethod.Post, r);
                // Up to five items are requested, but only three are kept, one for each row of
                // g_News. If Item2 is null, Take throws and the catch draws with the previous
                // list.
                l_News = j.Item2.Take(3).ToList();

                // The continuation after the await need not run on the UI thread, so the draw is
                // posted to it.
                Device.BeginInvokeOnMainThread(() =>
                    {
                        DrawCompanyNewsFrame();
                    });
            }
            catch (Exception e)
            {
                String s = e.ToString();
                Device.BeginInvokeOnMainThread(() =>
                {
                    DrawCompanyNewsFrame();
                });
            }

        }

        /// <summary>
        /// Builds the whole card from l_News and may run more than once. It ends by stopping the
        /// spinner and setting Content to g.
        /// </summary>
        void DrawCompanyNewsFrame()
        {
            // Controls
            HasShadow = Device.RuntimePlatform == "Android";
            // The frame styling is reapplied on each draw, and the shadow is only enabled on
            // Android.
            BorderColor = dataManager.Options.LightGrey;
            CornerRadius = 3;
            Padding = new Thickness(0, 0);
            IsClippedToBounds = true;

            if (g != null)
            {
                // Clearing the children and both definition collections lets a redraw start from
                // an empty grid instead of adding to the old rows and columns.
                g.Children.Clear();
                g.RowDefinitions.Clear();
                g.ColumnDefinitions.Clear();

                // Three rows: a 50-unit header, a star body for the items and a 50-unit footer.
                g.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(50, GridUnitType.Absolute) });
                g.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                g.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(50, GridUnitType.Absolute) });

                // The outer columns have zero width, so the middle star column gets all the width;
                // a span of 0 to 3 covers all three.
                g.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Absolute) });
                g.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                g.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Absolute) });

                Label CompanyTitleLabel = new Label()
                {
                    Text = "News",
                    TextColor = dataManager.Options.DarkText,
                    FontFamily = dataManager.Options.TextFamilyBold,
                    FontSize = dataManager.Options.LargeTextSize,
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(10, 0),
                };
                // The title goes in the middle column of the header row.
                g.Children.Add(CompanyTitleLabel, 1, 0);

                // Spans columns 0 to 3 of row 0 and is pinned to End, which draws a 1-unit line
                // under the header.
                g.Children.Add(new BoxView() { Color = Color.FromHex("E9E8F1"), HeightRequest = 1, VerticalOptions = LayoutOptions.End }, 0, 3, 0, 1);

                // Company news item holder
                Grid g_News = new Grid()
                {
                    Margin = new Thickness(0, 0),
                };
                g_News.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                g_News.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                // Three equal star rows, one for each item that Take(3) can keep.
                g_News.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) }); // News Items

                int i_GridRow = 0;
                foreach (Item news in l_News)
                {
                    // ClassId holds the item id as text. Tap_NewsItem_Tapped parses it back, so
                    // only a positive integer id opens that item's page.
                    Grid g_SingleNewsItem = new Grid()
                    {
                        ClassId = news.Id.ToString(),
                        IsClippedToBounds = true,
                        Margin = new Thickness(5, 10),
                        BackgroundColor = Color.Transparent,
                        RowSpacing = Device.RuntimePlatform == Device.iOS ? 5 : 0,
                        HeightRequest = 100
                    };
                    // Numbered by row, so the first item gets the suffix 0.
                    g_SingleNewsItem.AutomationId = "Campus News Widget Item " + i_GridRow.ToString();
                    // Items with media get an image column of 70 with the title beside it. Items
                    // without media get a text layout. Both branches read Content[0] as the title
                    // and Content[1] as the date string, and a missing entry leaves that label
                    // empty.
                    if (news.Media.Count > 0)
                    {
                        // With media dev to align image to top left under title and date with whitespace to right of it

                        g_SingleNewsItem.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(70, GridUnitType.Absolute) });
                        g_SingleNewsItem.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                        g_SingleNewsItem.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(80, GridUnitType.Absolute) });

                        // Layout with media: a 70-unit image column, a star title column and an
                        // 80-unit date column, over a 30-unit row and a star row.
                        g_SingleNewsItem.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(30, GridUnitType.Absolute) });
                        g_SingleNewsItem.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });

                        var newsImage = new CachedImage()
                        {
                            DownsampleToViewSize = true,
                            WidthRequest = 70,
                            HeightRequest = 70,
                            DownsampleHeight = 70,
                            DownsampleWidth = 70,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Center,
                            Aspect = Device.RuntimePlatform == Device.iOS ? Aspect.AspectFill : Aspect.AspectFit,
                            Margin = 0
                        };
                        // The image spans column 0 and both rows (left 0, right 1, top 0, bottom
                        // 2).
                        g_SingleNewsItem.Children.Add(newsImage, 0, 1, 0, 2);

                        try
                        {
                            // If the media value is not an absolute URI, the Uri constructor
                            // throws and the catch sets the fallback image; a null Value also ends
                            // in the catch.
                            newsImage.Source = ImageSource.FromUri(new Uri(news.Media[0].Value.ToString()));
                        }
                        catch (Exception)
                        {
                            newsImage.Source = ImageSource.FromUri(new Uri("https://images.example/pathwayicons/321595_image.png"));
                        }

                        // The title spans column 1 over both rows, centred vertically and capped
                        // at two lines.
                        g_SingleNewsItem.Children.Add(new FontLabel()
                        {
                            Text = news.Content.ElementAtOrDefault(0)?.Value.ToString(),
                            HorizontalTextAlignment = TextAlignment.Start,
                            VerticalTextAlignment = TextAlignment.Center,
                            TextColor = dataManager.Options.DarkerGrey,
                            FontFamily = dataManager.Options.TextFamilyBold,
                            FontSize = dataManager.Options.SecondaryTextSize,
                            Margin = new Thickness(5, 0),
                            MaxLines = 2
                        }, 1, 2, 0, 2);
                        // The date sits in the 80-unit column 2 of the top row.
                        g_SingleNewsItem.Children.Add(new FontLabel()
                        {
                            Text = TimeCreated(news.Content.ElementAtOrDefault(1)?.Value.ToString()),
                            HorizontalTextAlignment = TextAlignment.Start,
                            VerticalTextAlignment = TextAlignment.Center,
                            TextColor = dataManager.Options.DarkGrey,
                            FontFamily = dataManager.Options.TextFamilyLight,
                            FontSize = dataManager.Options.SmallTextSize,
                            Margin = new Thickness(5, 0)
                        }, 2, 0);
                    }
                    else
                    {
                        // Without media, just have the text aligned to top left and date to top right

                        g_SingleNewsItem.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
                        // Layout without media: an auto-height top row for the title and date, a
                        // star row below for the body text, and star and 80-unit columns.
                        g_SingleNewsItem.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });

                        g_SingleNewsItem.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                        g_SingleNewsItem.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(80, GridUnitType.Absolute) });

                        // The date goes in the 80-unit column 1 of the top row.
                        g_SingleNewsItem.Children.Add(new FontLabel()
                        {
                            Text = TimeCreated(news.Content.ElementAtOrDefault(1)?.Value.ToString()),
                            HorizontalTextAlignment = TextAlignment.Start,
                            TextColor = dataManager.Options.DarkGrey,
                            FontFamily = dataManager.Options.TextFamilyLight,
                            FontSize = dataManager.Options.SmallTextSize,
                            Margin = new Thickness(5, 5, 5, 0),
                        }, 1, 0);

                        // Added without a position, so the title lands in column 0, row 0, beside
                        // the date.
                        g_SingleNewsItem.Children.Add(new FontLabel()
                        {
                            Text = news.Content.ElementAtOrDefault(0)?.Value.ToString(),
                            HorizontalTextAlignment = TextAlignment.Start,
                            TextColor = dataManager.Options.DarkerGrey,
                            FontFamily = dataManager.Options.TextFamilyBold,
                            FontSize = dataManager.Options.SecondaryTextSize,
                            Margin = new Thickness(10, 0),
                            MaxLines = 2,
                            LineBreakMode = LineBreakMode.TailTruncation
                        });

                        // Get content in a label and wrap it, then truncate lines with MaxLines and HeightRequest
                        Label TextContentLabel = new Label()
                        {
                            FormattedText = "Text Content",
                            HorizontalTextAlignment = TextAlignment.Start,
                            TextColor = dataManager.Options.DarkerGrey,
                            FontFamily = dataManager.Options.TextFamily,
                            FontSize = dataManager.Options.PrimaryTextSize,
                            Margin = new Thickness(10, 5),
                            MaxLines = 3,
                            LineBreakMode = LineBreakMode.TailTruncation,
                            VerticalOptions = LayoutOptions.Fill,
                            HeightRequest = 120
                        };
                        // On iOS the body may use 6 lines instead of 3 within the same 120-unit
                        // height request.
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            TextContentLabel.MaxLines = 6;
                            TextContentLabel.LineBreakMode = LineBreakMode.TailTruncation;
                        }
                        // The body spans both columns of row 1.
                        g_SingleNewsItem.Children.Add(TextContentLabel, 0, 2, 1, 2);
                        g_SingleNewsItem.Children.Add(new FontLabel()
                        {
                            Text = "",
                            HorizontalTextAlignment = TextAlignment.Start,
                            VerticalTextAlignment = TextAlignment.End,
                            TextColor = Color.Black,
                            FontFamily = dataManager.Options.TextFamilyBold,
                            FontSize = 14,
                            Margin = new Thickness(10, 0, 10, 4)
                        }, 0, 0);
                    }

                    // The same recognizer instance is added to every item grid built by this loop.
                    g_SingleNewsItem.GestureRecognizers.Add(tap_NewsItem);

                    // Each item goes into column 0 of the row that matches its index.
                    g_News.Children.Add(g_SingleNewsItem, 0, i_GridRow);

                    // Add HR for all except last element
                    if (i_GridRow < l_News.Count - 1)
                    {
                        // The separator shares the item's cell and is pinned to End, so it draws
                        // under the item. With three items, rows 0 and 1 get one and row 2 does
                        // not; the footer's own top line follows row 2.
                        g_News.Children.Add(new BoxView() { HeightRequest = 1, Color = Color.FromHex("E9E8F1"), VerticalOptions = LayoutOptions.End }, 0, i_GridRow);
                    }

                    // Row index for the next item, also used for its AutomationId and the
                    // separator check.
                    i_GridRow++;
                }

                // Add News items into company frame grid
                g.Children.Add(g_News, 0, 3, 1, 2);

                // Delimiter and "View All" button
                Grid g_ViewAll = new Grid()
                {
                    Margin = new Thickness(0, 0),
                    AutomationId = "Campus News Widget All"
                };
                // Footer columns: a star column for the label and a 40-unit column for the arrow.
                g_ViewAll.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                g_ViewAll.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(40, GridUnitType.Absolute) });

                // The top line spans both columns and is pinned to Start, dividing the items from
                // the footer.
                g_ViewAll.Children.Add(new BoxView() { Color = Color.FromHex("E9E8F1"), HeightRequest = 1, VerticalOptions = LayoutOptions.Start }, 0, 2, 0, 1);
                g_ViewAll.Children.Add(new Label()
                {
                    Text = "View All",
                    FontSize = dataManager.Options.SecondaryTextSize,
                    TextColor = dataManager.Options.DarkText,
                    FontFamily = dataManager.Options.TextFamilyBold,
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(10, 5)
                });
                // A filled box and the arrow both occupy column 1. The arrow is added later, so it
                // draws over the box, rotated 180 degrees.
                g_ViewAll.Children.Add(new BoxView() { Color = Color.FromHex("E9E8F1") }, 1, 0);
                g_ViewAll.Children.Add(new CachedImage()
                {
                    Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.navigation_arrow_black.png"),
                    Rotation = 180,
                    DownsampleToViewSize = true,
                    Margin = 12,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                }, 1, 0);

                // Attach sideways arrow and functionality
                g_ViewAll.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Command(() =>
                    {
                        // FooterFocus is set before the push, as the item tap handler also does.
                        // MainPage must be a NavigationPage, or the cast yields null and the next
                        // line throws.
                        dataManager.Options.FooterFocus = "News";
                        (Application.Current.MainPage as NavigationPage).Navigation.PushAsync(new NewsPage(dataManager));
                    })
                });

                // The footer fills row 2 across all three columns.
                g.Children.Add(g_ViewAll, 0, 3, 2, 3);

                // The spinner is stopped and hidden before g replaces it as the Content.
                ai_Loading.IsRunning = false;
                ai_Loading.IsVisible = false;

                Content = g;
            }
        }

        /// <summary>
        /// Turns a date string into a relative label. The checks run in order (another year, same
        /// day, within seven days, older) and the first match wins.
        /// </summary>
        string TimeCreated(string date)
        {
            // DateTime.TryParse uses the current culture. Text it cannot read gives an empty
            // label.
            DateTime d;
            if (!DateTime.TryParse(date, out d))
                return "";
            string output = "";

            // Checked first, so 31 Dec viewed on 1 Jan gets the day, month and two-digit year
            // format rather than "1 day ago".
            if (d.Date.Year != DateTime.Now.Date.Year)
            {
                // Earlier Year
                // d MMM yy
                return d.ToString("d MMM yy");
            }
            else if (d.Date == DateTime.Now.Date)
            {
                // Same Day
                if (DateTime.Now.Hour == d.Hour)
                {
                    // Same Hour
                    if (DateTime.Now.Minute <= d.AddMinutes(2).Minute)
                    {
                        // Under 2 Minutes ago
                        return HelperMethods.GetTranslationText("Just now", dataManager);
                    }
                    else
                    {
                        // Reached on the same day and hour once the current minute is more than
                        // two past d's minute. For example, d 10:15 with now 10:17 gave "Just now"
                        // (17 ≤ 17), while now 10:30 gives 30 − 15 = 15 here.
                        string TimeTranslation = "";
                        output = (DateTime.Now.Minute - d.Minute).ToString();
                        TimeTranslation = HelperMethods.GetTranslationText("minutes ago", dataManager);
                        // If the translated text contains "~", the number replaces that marker.
                        // Otherwise the English text is built, such as "15 minutes ago". Hours and
                        // days follow the same rule.
                        if (!TimeTranslation.Contains("~"))
                            return output + " minutes ago";
                        else
                            return TimeTranslation.Replace("~", output);
                    }
                }
                else if (DateTime.Now.Hour == d.AddHours(1).Hour)
                {
                    // Under an hour
                    return HelperMethods.GetTranslationText("1 hour ago", dataManager);
                }
                else
                {
                    // Hours ago
                    string TimeTranslation = "";
                    // Reached on the same day when d is neither in the current hour nor in the
                    // previous one. For example, d 07:20 with now 10:05 gives 10 − 7 = 3, while d
                    // 09:50 at 10:05 already returned the one-hour text.
                    output = (DateTime.Now.Hour - d.Hour).ToString();
                    TimeTranslation = HelperMethods.GetTranslationText("hours ago", dataManager);
                    if (!TimeTranslation.Contains("~"))
                        return output + " hours ago";
                    else
                        return TimeTranslation.Replace("~", output);
                }
            }
            else if (DateTime.Now.Date <= d.Date.AddDays(7))
            {
                // Less Than 7 Days ago
                if (DateTime.Now.Date == d.Date.AddDays(1))
                {
                    // Less Than 1 Day
                    return HelperMethods.GetTranslationText("1 day ago", dataManager);
                }
                else
                {
                    // Days ago
                    string TimeTranslation = "";
                    // Reached within seven days but not for exactly yesterday, which returned "1
                    // day ago" earlier. Other years were handled before, so the DayOfYear
                    // difference counts days: day 100 viewed on day 104 gives 4.
                    output = (DateTime.Now.DayOfYear - d.DayOfYear).ToString();
                    TimeTranslation = HelperMethods.GetTranslationText("days ago", dataManager);
                    if (!TimeTranslation.Contains("~"))
                        return output + " days ago";
                    else
                        return TimeTranslation.Replace("~", output);
                }
            }
            else
            {
                // Less Than Year Ago
                // Greater than 7 days
                // d MMM
                System.Globalization.CultureInfo culture;
                // Older dates in the current year show the day and abbreviated month in a culture
                // built from the UI language's two-letter code, such as "12 Mar" in English.
                culture = new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
                return d.ToString("d MMM", culture);
            }
        }

        /// <summary>
        /// Recolours the bar of MainPage, which must be a NavigationPage for the cast to work, then
        /// opens the news page for the tapped item.
        /// </summary>
        void Tap_NewsItem_Tapped(object sender, EventArgs e)
        {
            (Application.Current.MainPage as NavigationPage).BarBackgroundColor = dataManager.Options.NavBarBackground;
            (Application.Current.MainPage as NavigationPage).BarTextColor = dataManager.Options.NavBarText;

            // Open news item page to full item
            dataManager.Options.FooterFocus = "News";
            // This cast holds because tap_NewsItem is only added to the item grids.
            Grid newsItem = (Grid)sender;
            int i_NewsIdToLoad = 0;
            // A ClassId that does not parse leaves the id at 0.
            Int32.TryParse(newsItem.ClassId, out i_NewsIdToLoad);
            // A positive id opens that item. Zero, a negative id or unparsable text opens the full
            // list, as the View All footer does.
            if (i_NewsIdToLoad > 0)
            {
                l_News.FirstOrDefault(f => f.Id.ToString() == i_NewsIdToLoad.ToString());
                dataManager.Options.FooterFocus = "News";
                // Pushed through MainPage's own Navigation, with the parsed id passed to NewsPage.
                Application.Current.MainPage.Navigation.PushAsync(new NewsPage(dataManager, i_NewsIdToLoad));
            }
            else
            {
                dataManager.Options.FooterFocus = "News";
                // The same list page that the View All footer opens.
                Application.Current.MainPage.Navigation.PushAsync(new NewsPage(dataManager));
            }

        }
    }
}
