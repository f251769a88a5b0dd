using System;
using System.Text.RegularExpressions;
using System.Linq;
using System.Net;
using Bravatec.Xamarin.Forms;
using Xamarin.Forms;
using System.Collections.Generic;
using HtmlAgilityPack;
using Bravatec.Xamarin.Forms.Classes.Interfaces;
using System.Threading.Tasks;
using Bravatec.Xamarin.Shell.Controls;
using Resources = Bravatec.Core.Models.Sql.Tables.Resources;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// HelperMethods
    /// </summary>
    public class HelperMethods : Bravatec.Xamarin.Forms.HelperMethods
    {
        /// <summary>
        /// Gets the data manager.
        /// </summary>
        /// <returns>DataManager.</returns>
        public static DataManager GetDataManager()
        {
            // The cast sits inside the try so that a Menu.DataManager of another type gives null
            // instead of an InvalidCastException. Callers must therefore handle a null result.
            try
            {
                return (DataManager)Bravatec.Xamarin.Forms.Menu.Menu.DataManager;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Strips the HTML from string.
        /// </summary>
        /// <param name="HtmlString">The HTML string.</param>
        /// <returns>System.String.</returns>
        public static string StripHtmlFromString(string HtmlString)
        {
            // Null and empty input both return "", so callers never receive null from this method.
            if (string.IsNullOrEmpty(HtmlString))
            {
                return "";
            }

            // The lazy pattern removes each tag only up to its first '>', e.g. "<b>Hi</b>" becomes
            // "Hi". Without RegexOptions.Singleline '.' does not match a newline, so a tag that
            // spans lines is left in the text.
            return Regex.Replace(HtmlString, @"<.*?>", "");
        }

        /// <summary>
        /// Strips the unicode from string.
        /// </summary>
        /// <param name="UniCodeString">The unicode string.</param>
        /// <returns>System.String.</returns>
        public static string StripUniCodeFromString(string UniCodeString)
        {
            if (string.IsNullOrEmpty(UniCodeString))
            {
                return "";
            }

            return Regex.Replace(UniCodeString, @"\\u[0-9A-Fa-f]{4}", "");
        }

        /// <summary>
        /// Gets the translation text.
        /// </summary>
        /// <param name="Input">The input.</param>
        /// <param name="dataManager">The data manager.</param>
        /// <returns>System.String.</returns>
        public static string GetTranslationText(string Input, DataManager dataManager)
        {
            // ToLower runs before any check, so Input must not be null even when no translation
            // will apply.
            var s_termKey = Input.ToLower();
            // Translation applies only when a multi-user is present and its MultiId equals this
            // one value. A missing data manager, a missing user or any other account gets Input
            // back unchanged.
            if (dataManager == null || dataManager.MultiUser == null || dataManager.MultiUser.MultiId != 120246)
            {
                return Input;
            }

            // The lookup uses the lower-cased key, so TranslateTerms keys must be stored in lower
            // case. The mapped value is returned as stored, e.g. "Course" looks up "course" and
            // returns whatever that entry holds.
            if (dataManager.Options.TranslateTerms == null || !dataManager.Options.TranslateTerms.Keys.Contains(s_termKey))
            {
                return Input;
            }
            else
            {
                return dataManager.Options.TranslateTerms[s_termKey];
            }
        }

        /// <summary>
        /// Shows the news item.
        /// </summary>
        /// <param name="placeholderData">The placeholder data.</param>
        /// <param name="n">The n.</param>
        public static void OpenNewsItem(DataManager placeholderData, NewsWithReadFlag n)
        {
            // A fresh page is built on each call. The main-thread callbacks queued in the Audio
            // branches set its content, and those callbacks are queued before the push at the end
            // of the method.
            var cp = new ContentPage();
            // The back button and navigation bar appear only on iOS. On other platforms the page
            // has neither.
            NavigationPage.SetHasBackButton(cp, Device.RuntimePlatform == Device.iOS);
            NavigationPage.SetHasNavigationBar(cp, Device.RuntimePlatform == Device.iOS);

            // The button is created for every type but is added to a layout only by the Audio
            // branches and by the Text/Image/RSS block. Its text chooses what the click handlers
            // do: "Go To Article" (RSS only) opens n.Url, and any other text opens NewsPage for
            // this NewsId.
            var showNewsFeed = new Button
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 50,
                BackgroundColor = placeholderData.Options.Primary,
                TextColor = Color.White,
                FontSize = placeholderData.Options.PrimaryTextSize,
                Margin = new Thickness(5,5,5,10),
                Text = n.NewsType == "RSS"?"Go To Article":"Show News Feed",
                FontFamily = placeholderData.Options.TextFamily,
                AutomationId = "GoToNewsBtn"
            };

            // Holds the HTML document built for Android audio, and later for the Text, Image and
            // RSS bodies.
            var s_Html = "";

            // Only Video and Audio build content inside this switch. Image, RSS and Text are
            // handled by the block after it. Any other NewsType still pushes the page, with no
            // content.
            switch (n.NewsType)
            {
                case "Video":
                    // NewsContent is used directly as the URL the WebView loads, through the
                    // implicit string-to-source conversion.
                    var webView = new WebView
                    {
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Source = n.NewsContent
                    };

                    cp.Title = n.NewsTitle;
                    cp.Content = webView;
                    break;

                case "Image":
                    break;
                case "RSS":
                    break;
                case "Audio":
                    // The iOS path also needs an api client. On iOS without one, or on a platform
                    // other than iOS and Android, the Audio page gets no content.
                    if ((Device.RuntimePlatform == Device.iOS) && (placeholderData.api != null))
                    {
                            // The key has the form single;multi;newsmedia;newsId and uses "0" for
                            // a missing user. For example SingleId 5, MultiUserId 7 and NewsId 42
                            // give "5;7;newsmedia;42", which is appended to the query string as
                            // is.
                            var key = string.Format("{0};{1};newsmedia;{2}",
                               placeholderData.SingleUser != null ? placeholderData.SingleUser.SingleId.ToString() : "0",
                               placeholderData.MultiUser != null ? placeholderData.MultiUser.MultiUserId.ToString() : "0",
                               n.NewsId
                               );

                            try
                            {
                            // Task.Run runs the POST off the caller's context and .Result waits
                            // for it. A successful Response is a token that is appended to the
                            // media handler URL.
                            var result = Task.Run(async () => await placeholderData.api.CallApiAsync<string>("/v1/misc/SSO?ClientGuid=App to AzureMedia Handler&Key=" + key, RequestMethod.Post)).Result;                            
                            // A failed call or an empty token returns from the whole method, so no
                            // page is pushed. An exception is swallowed by the catch instead, and
                            // control continues to the final push, which shows the page without
                            // content.
                            if (result.Result == true && result.Response != null && result.Response != "")
                            {   
                                var LinkUrl = "https://media.example/handlers/AzureMedia.ashx?SSO=" + result.Response;
                                // The layout is built in a main-thread callback and only then
                                // assigned to the page.
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    var grid = new Grid
                                    {
                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                        VerticalOptions = LayoutOptions.FillAndExpand
                                    };
                                    // Row 0 is star-sized so the player fills the remaining
                                    // height. Row 1 auto-sizes to fit the button.
                                    grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                                    grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });


                                    var webView1 = new WebView
                                    {
                                        VerticalOptions = LayoutOptions.FillAndExpand,
                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                        Source = LinkUrl
                                    };

                                    grid.Children.Add(webView1);

                                    // The button is left out for one specific multi-user account.
                                    // When MultiUser is null, the null-conditional comparison is
                                    // true and the button shows.
                                    if (placeholderData.MultiUser?.MultiUserId != 2090299)
                                    {
                                        grid.Children.Add(showNewsFeed, 0, 1);
                                        showNewsFeed.Clicked += async (sender, e2) =>
                                        {
                                            if (showNewsFeed.Text == "Go To Article")
                                            {
                                                var npage = new ContentPage
                                                {
                                                    Title = "Industry News",
                                                    Content = new WebView
                                                    {
                                                        Source = new Uri(n.Url, UriKind.Absolute)
                                                    }
                                                };
                                                Application.Current.MainPage.Navigation.PushAsync(npage);
                                            }
                                            else
                                            {
                                                Application.Current.MainPage.Navigation.PushAsync(new NewsPage(placeholderData, 0, n.NewsId));
                                            }

                                            // PushAsync is not awaited, so the button is disabled
                                            // right after navigation starts and re-enabled 500 ms
                                            // later. This damps repeated taps opening several
                                            // pages.
                                            showNewsFeed.IsEnabled = false;
                                            await Task.Delay(500);
                                            showNewsFeed.IsEnabled = true;
                                        };
                                    }

                                    cp.Title = n.NewsTitle;
                                    cp.Content = grid;
                                });

                            }
                            else
                            {
                                return;
                            }

                        }
                        catch (Exception ex)
                        {

                        }
                    }
                    else if(Device.RuntimePlatform == Device.Android)
                    {
                        // On Android the audio page is plain HTML: a header with title, author and
                        // date, then a divider. Title and author are first decoded from their
                        // encoded non-ASCII form and then HTML-encoded, so markup in them shows as
                        // text.
                        s_Html = "<html><head><style type=\"text/css\"> html,body { background: #FFFFFF; color: #242424; font-size:13px; font-family: Verdana, Geneva, sans-serif; } .dividerLine { width:97%; height:1px; background:#CCCCCC; margin: 10px 5px; } </style></head><body>" +
                        "<div style=\"font-size:18px;\"><strong>" + WebUtility.HtmlEncode(n.NewsTitle.DecodeEncodedNonAsciiCharacters()) + "</strong></div>" +
                        "<div><span>Author: </span><span><strong>" + WebUtility.HtmlEncode(n.Author.DecodeEncodedNonAsciiCharacters()) + "</strong></span></div>" +
                        "<div style=\"font-size:12px;margin:4px 0;\">" + n.CreateDate.ToString("dd MMMM yyyy HH:mm") + "</div>" +
                        "<div class=\"dividerLine\"></div>";


                        // NewsContent is the audio source URL. It is HTML-encoded because it sits
                        // inside an attribute value.
                        s_Html = s_Html + "<audio style=\"width: 100 %; max - height:80px; margin: 5px; \" controls=\"\"><source src=\"" + WebUtility.HtmlEncode(n.NewsContent) + "\"/></audio>";

                        // The caption goes into the page as raw HTML after a second divider,
                        // without encoding.
                        if (!string.IsNullOrWhiteSpace(n.Caption))
                        {
                            s_Html = s_Html + "<div class=\"dividerLine\"></div>";
                            s_Html = s_Html + "<div>" + n.Caption + "</div>";
                        }

                        s_Html = s_Html + "</body></html>";
                        // The try/catch means a failure while building the layout leaves the page
                        // without content. The page is still pushed afterwards.
                        Device.BeginInvokeOnMainThread(() =>                        
                        {
                            try
                            {
                                var grid = new Grid
                                {
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    VerticalOptions = LayoutOptions.FillAndExpand
                                };
                                // The same layout as the iOS branch: a star row for the web view
                                // and an auto row for the optional button.
                                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                                var webView1 = new WebView
                                {
                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    Source = new HtmlWebViewSource { Html = s_Html },
                                    HeightRequest = 5000,
                                    WidthRequest = 5000
                                };

                                // Title is set inside the callback together with the content, so
                                // both land on the page before the queued push runs.
                                cp.Title = n.NewsTitle;
                                grid.Children.Add(webView1);

                                if (placeholderData.MultiUser?.MultiUserId != 2090299)
                                {
                                    grid.Children.Add(showNewsFeed, 0, 1);
                                    // Same behaviour as the iOS handler: navigate, then disable
                                    // the button for 500 ms.
                                    showNewsFeed.Clicked += async (sender, e2) =>
                                    {
                                        if (showNewsFeed.Text == "Go To Article")
                                        {
                                            var npage = new ContentPage
                                            {
                                                Title = "Industry News",
                                                Content = new WebView
                                                {
                                                    Source = new Uri(n.Url, UriKind.Absolute)
                                                }
                                            };
                                            Application.Current.MainPage.Navigation.PushAsync(npage);
                                        }
                                        else
                                        {
                                            Application.Current.MainPage.Navigation.PushAsync(new NewsPage(placeholderData, 0, n.NewsId));
                                        }

                                        showNewsFeed.IsEnabled = false;
                                        await Task.Delay(500);
                                        showNewsFeed.IsEnabled = true;
                                    };
                                }

                                cp.Content = grid;
                            }
                            catch (Exception)
                            {

                            }
                        });

                    }

                    break;

                case "Text":
                    break;
            }

            // Text, Image and RSS share one layout: a header row with initials, title, author and
            // date; a web view body; an optional likes row; and the news button.
            if (n.NewsType == "Text" || n.NewsType == "Image" || n.NewsType == "RSS")
            {

                var likesStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HeightRequest = 50,
                    Margin = new Thickness(15,5,15,5)
                };


                // Embedded resource names: they must match the manifest resource names compiled
                // into this assembly, or the images will not load.
                var imgS_NotLiked = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.like_false.png");
                var imgS_Liked = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.like_true.png");

                // HasLiked is treated as a flag: 0 means not liked and any other value shows
                // "Liked".
                var lbl_Liked = new Label
                {
                    Text = n.HasLiked == 0 ? " Like " : " Liked ",
                    TextColor = Color.DarkGray,
                    FontSize = 16,
                    Margin = new Thickness(0, 15)
                };

                var img_like = new Image
                {
                    Source = n.HasLiked == 0 ? imgS_NotLiked : imgS_Liked,
                    Aspect = Aspect.AspectFit,
                    Margin = new Thickness(0, 5),
                    WidthRequest = 30
                };

                // A null NoOfLikes is shown as " 0". A value is shown with a leading space to
                // separate it from the icon.
                var lbl_Likes = new Label
                {
                    Text = n.NoOfLikes != null ? " " + n.NoOfLikes.ToString() : " 0",
                    TextColor = Color.DarkGray,
                    FontSize = 16,
                    Margin = new Thickness(0, 15)
                };

                // The tap recognizer is attached only to the heart image, so tapping the labels
                // does nothing.
                var tap = new TapGestureRecognizer();

                img_like.GestureRecognizers.Add(tap);

                // Optimistic toggle: the state and labels change before the API call, and they
                // roll back if the call returns false. For example, with 4 likes and not liked,
                // the label shows 5 and "Liked"; if the POST fails, it shows 4 and "Like" again.
                // Unliking sends DELETE to the same endpoint.
                tap.Tapped += async (sender, e) =>
                {
                    if (n == null)
                    {
                        return;
                    }

                    // The nullable count is captured before the change so that a rollback restores
                    // it exactly, including null, which is shown as "0".
                    var prevLikes = n.NoOfLikes;
                    if (n.HasLiked == 0)
                    {
                        n.HasLiked = 1;
                        // A null count is treated as 0, so the first like gives 1.
                        n.NoOfLikes = n.NoOfLikes == null ? 1 : n.NoOfLikes + 1;
                        lbl_Liked.Text = n.HasLiked == 0 ? " Like " : " Liked ";
                        lbl_Likes.Text = n.NoOfLikes.ToString();
                        img_like.Source = imgS_Liked;
                        var result = await placeholderData.api.CallApiAsync<bool>(string.Format("/v1/news/Like?NewsId={0}&MultiUserId={1}", n.NewsId, placeholderData.MultiUser.MultiUserId), RequestMethod.Post);
                        if (!result.Result)
                        {
                            n.HasLiked = 0;
                            n.NoOfLikes = prevLikes;
                            lbl_Liked.Text = " Like ";
                            lbl_Likes.Text = n.NoOfLikes != null ? n.NoOfLikes.ToString() : "0";
                            img_like.Source = imgS_NotLiked;
                        }
                    }
                    else
                    {
                        n.HasLiked = 0;
                        // A null count becomes 0 on unlike instead of going negative. A stored
                        // count is decremented, e.g. 5 becomes 4.
                        n.NoOfLikes = n.NoOfLikes == null ? 0 : n.NoOfLikes - 1;
                        lbl_Liked.Text = n.HasLiked == 0 ? " Like " : " Liked ";
                        img_like.Source = imgS_NotLiked;
                        lbl_Likes.Text = n.NoOfLikes.ToString();
                        var result = await placeholderData.api.CallApiAsync<bool>(string.Format("/v1/news/Like?NewsId={0}&MultiUserId={1}", n.NewsId, placeholderData.MultiUser.MultiUserId), RequestMethod.Delete);
                        if (!result.Result)
                        {
                            n.HasLiked = 1;
                            n.NoOfLikes = prevLikes;
                            lbl_Liked.Text = " Liked ";
                            lbl_Likes.Text = n.NoOfLikes != null ? n.NoOfLikes.ToString() : "0";
                            img_like.Source = imgS_Liked;
                        }

                    }
                };

                likesStack.Children.Add(lbl_Liked);
                likesStack.Children.Add(img_like);
                likesStack.Children.Add(lbl_Likes);

                // Four rows: auto-sized header, star-sized body, auto-sized likes row and
                // auto-sized button row. The children placed at indices 1 to 3 depend on this
                // order.
                var grid1 = new Grid
                {
                    BackgroundColor = Color.White
                };

                grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

                // The initials come from the first letter of the first two space-separated words
                // of Author. For example "Alpha Beta Gamma" gives "AB", a single word "Alpha"
                // gives "A", and whitespace only gives "". Author must not be null.
                var initials = n.Author.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                var author_initial = initials.Length > 0 ? initials[0].Substring(0, 1) : "";
                if (initials.Length > 1)
                {
                    author_initial = author_initial + initials[1].Substring(0, 1);
                }

                // Width and height 44 with CornerRadius 22 (half the size) draw a round badge.
                var btn_Author_Initials = new Button
                {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start,
                    HeightRequest = 44,
                    WidthRequest = 44,
                    CornerRadius = 22,
                    BorderColor = Color.Transparent,
                    BorderWidth = 0,
                    BackgroundColor = Color.FromHex("C9005C"),
                    TextColor = Color.White,
                    FontSize = 11,
                    Margin = new Thickness(5, 10, 5, 5),
                    Text = author_initial
                };

                // With no row given, the badge lands in row 0. The text stack shares that row and
                // uses a left margin of 60 to clear the 5 + 44 + 5 = 54 units the badge occupies.
                grid1.Children.Add(btn_Author_Initials);




                var stack = new StackLayout
                {
                    Margin = new Thickness(60, 5, 0, 0),
                    Spacing = 3,
                    BackgroundColor = Color.White
                };

                grid1.Children.Add(stack);

                // RSS title and author are shown as received. Other types are decoded from the
                // encoded non-ASCII form they are stored in.
                stack.Children.Add(new Label
                {
                    TextColor = Color.Gray,
                    HorizontalOptions = LayoutOptions.Start,
                    FontSize = placeholderData.Options.SecondaryTextSize,
                    Text = n.NewsType == "RSS" ? n.NewsTitle : n.NewsTitle.DecodeEncodedNonAsciiCharacters(),
                    FontFamily = placeholderData.Options.TextFamily
                });

                stack.Children.Add(new Label
                {
                    TextColor = Color.Gray,
                    HorizontalOptions = LayoutOptions.Start,
                    FontSize = placeholderData.Options.PrimaryTextSize,
                    Text = n.NewsType == "RSS" ? n.Author : n.Author.DecodeEncodedNonAsciiCharacters(),
                    FontFamily = placeholderData.Options.TextFamilyLight
                });

                stack.Children.Add(new Label
                {
                    TextColor = Color.Gray,
                    HorizontalOptions = LayoutOptions.Start,
                    FontSize = placeholderData.Options.PrimaryTextSize,
                    Text = n.CreateDate.ToString("dd MMMM yyyy HH:mm"),
                    FontFamily = placeholderData.Options.TextFamilyLight,
                    Margin = new Thickness(0, 0, 0, 10)
                });

                // The BoxView also sits in row 0 and is aligned to the bottom, so it draws a
                // one-unit divider under the header.
                grid1.Children.Add(new BoxView
                {
                    BackgroundColor = placeholderData.Options.DarkGrey,
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.End,
                    Margin = 2
                });

                // s_Html is restarted here. Only the switch's Audio branch used the previous
                // value, and that branch never reaches this block.
                s_Html = "<html><head><style type=\"text/css\"> html,body { background: #FFFFFF; color: #242424; font-size:13px; font-family: Verdana, Geneva, sans-serif; } .dividerLine { width:97%; height:1px; background:#CCCCCC; margin: 10px 5px; } </style></head><body>";

                if (n.NewsType == "Text")
                {
                    // Text content is raw HTML. Its non-ASCII characters are encoded here, and the
                    // whole document is decoded again when it is given to the web view.
                    s_Html = s_Html + n.NewsContent.EncodeNonAsciiCharacters();
                }
                else if (n.NewsType == "Image")
                {
                    // The image source is resolved through GetUrl and attribute-encoded, then
                    // stretched to the full width.
                    s_Html = s_Html + "<img src=\"" + WebUtility.HtmlEncode(Bravatec.Xamarin.Forms.HelperMethods.GetUrl(n.NewsContent)) + "\" style=\"width:100%;\" />";
                }
                else if (n.NewsType == "RSS")
                {
                    // Curly opening quotes become apostrophes and closing quotes become straight
                    // double quotes. Only the first of ImageUrls is appended, and the list must
                    // not be null.
                    s_Html = s_Html + n.NewsContent.Replace("“", "'").Replace("”", "\"");
                    if (n.ImageUrls.Count > 0)
                    {
                        s_Html = s_Html + "<div style=\"margin-top:20px\"></div>";
                        s_Html = s_Html + "<img src=\"" + WebUtility.HtmlEncode(n.ImageUrls[0]) + "\" style=\"width:100%;\" />";
                    }
                }

                if (!string.IsNullOrWhiteSpace(n.Caption))
                {
                    s_Html = s_Html + "<div class=\"dividerLine\"></div>";
                    // Each non-empty caption line starting with "http" becomes a link whose
                    // visible text is the URL itself. Any other line is inserted as raw HTML in
                    // its own div, and blank lines are dropped.
                    var captionLines = n.Caption.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var item in captionLines)
                    {
                        if (item.StartsWith("http"))
                        {
                            s_Html = s_Html + "<a href=\"" + WebUtility.HtmlEncode(item) + "\">" + WebUtility.HtmlEncode(item) + "</a>";
                        }
                        else
                        {
                            s_Html = s_Html + "<div style=\"margin-bottom:10px\">" + item + "</div>";
                        }
                    }
                }

                s_Html = s_Html + "</body></html>";

                // iOS uses CustomWKWebView. Other platforms use MyWebView with OpenLinksInNewTab,
                // after every target="_blank" is stripped from the HTML.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    var wvEdit = new CustomWKWebView
                    {
                        Source = new HtmlWebViewSource { Html = s_Html.DecodeEncodedNonAsciiCharacters() },
                        HeightRequest = 5000,
                        WidthRequest = 5000,
                        BackgroundColor = Color.Black
                    };
                    grid1.Children.Add(wvEdit,0,1);
                }
                else
                {
                    var webView1 = new MyWebView
                    {
                        Source = new HtmlWebViewSource { Html = s_Html.DecodeEncodedNonAsciiCharacters().Replace("target=\"_blank\"","") },
                        HeightRequest = 5000,
                        WidthRequest = 5000,
                        BackgroundColor = Color.Black,
                        OpenLinksInNewTab = true
                    };

                    grid1.Children.Add(webView1,0,1);
                }

                cp.Title = n.NewsTitle;


                // The likes and button rows show for every account except one, but RSS items
                // always show them.
                if (placeholderData.MultiUser?.MultiUserId != 2090299 || n.NewsType == "RSS")
                {
                    // The likes row is skipped for RSS, because only RSS items get the "Go To
                    // Article" text.
                    if (showNewsFeed.Text != "Go To Article")
                    {
                        grid1.Children.Add(likesStack, 0, 2);
                    }
                    grid1.Children.Add(showNewsFeed, 0, 3);
                    // This handler disables the button before navigating. The StartTimer callback
                    // returns false, so it runs once and re-enables the button after two seconds.
                    showNewsFeed.Clicked += (sender, e2) =>
                    {
                        showNewsFeed.IsEnabled = false;

                        if (showNewsFeed.Text == "Go To Article")
                        {
                            var npage = new ContentPage
                            {
                                Title = "Industry News",
                                Content = new WebView
                                {
                                    Source = new Uri(n.Url, UriKind.Absolute)
                                }
                            };
                            Application.Current.MainPage.Navigation.PushAsync(npage);
                        }
                        else
                        {
                            Application.Current.MainPage.Navigation.PushAsync(new NewsPage(placeholderData, 0, n.NewsId));
                        }
                        Device.StartTimer(new TimeSpan(0, 0, 2), () =>
                        {
                            showNewsFeed.IsEnabled = true;
                            return false;
                        });
                    };
                }

                cp.Content = grid1;
            }

            // The push is queued on the main thread behind any content callbacks queued earlier in
            // this method, so it runs after them.
            Device.BeginInvokeOnMainThread(() =>
            {
                Application.Current.MainPage.Navigation.PushAsync(cp);
            });
        }

        /// <summary>
        /// Generates Xamarin.Forms.FormattedString object from input HTML string.
        /// </summary>
        /// <param name="dataManager">The Data Manager object.</param>
        /// <param name="FontSize">The amount to set the font size to in RAW mode.</param>
        /// <param name="Content">The Html string to convert to a Xamarin.Forms.FormattedString object.</param>
        /// <param name="TextColorHex">The default color to apply to non styled text. Must be in Hex format withour leading hash. E.g. '000000'.</param>
        /// <returns></returns>
        public static global::Xamarin.Forms.FormattedString HtmltoFormattedString(DataManager dataManager, double FontSize, string Content, string TextColorHex = "000000", object ParentPage = null)
        {
            var formattedString = new global::Xamarin.Forms.FormattedString();

            // "&nbsp;" is replaced before "&nbsp" so that no stray semicolon is left, e.g.
            // "a&nbsp;b" becomes "a b".
            Content = Content.Replace("&nbsp;", " ").Replace("&nbsp", " ");

            HtmlDocument htmlDoc = new HtmlDocument();
            // The ordinal prefix test also passes for any tag starting with "<p", so such content
            // is not wrapped. Content must not be null.
            if (!Content.StartsWith("<p", StringComparison.Ordinal))
            {
                Content = "<p>" + Content + "</p>";
            }
            // Content is decoded from its encoded non-ASCII form before parsing, so the spans hold
            // the real characters.
            htmlDoc.LoadHtml(Content.DecodeEncodedNonAsciiCharacters());

            var text = "";

            var prevXPath = "";

            // The nodes gathered below the document root are walked in order, and each yields one
            // or more spans appended to formattedString.
            var TextNode = htmlDoc.DocumentNode.ChildNodes.Elements().ToList();
            for (var i = 0; i < TextNode.Count(); i++)
            {
                // sameLocation is true when this node and the previous one have the same parent
                // XPath. Siblings are then joined without a newline, e.g. /p[1]/strong[1] after
                // /p[1]/#text[1] both have the parent /p[1].
                var sameLocation = false;
                var fontWeight = FontAttributes.None;
                if (!string.IsNullOrWhiteSpace(prevXPath))
                {
                    // level0 is the index of the last '/'. A node whose parent path is empty never
                    // counts as being in the same location.
                    var level0 = TextNode[i].XPath.LastIndexOf('/');
                    if (TextNode[i].XPath.Substring(0, level0).Length > 0)
                    {
                        var t0 = TextNode[i].XPath.Substring(0, level0);
                        var t1 = prevXPath.Substring(0, prevXPath.LastIndexOf('/'));
                        if (t0 == t1)
                        {
                            sameLocation = true;
                        }
                    }
                }

                // InnerText includes the text of all descendants, so nested markup is flattened at
                // this point.
                text = TextNode[i].InnerText;

                if (TextNode[i].NodeType == HtmlNodeType.Element)
                {
                    // Only element nodes have their line breaks flattened to spaces. Text nodes
                    // keep their own newlines.
                    text = text.Replace("\n", " ").Replace("\r", " ").Replace("<br>", " ").Replace("<br/>", " ");
                }

                // A newline is prefixed to every node except the first and except a sibling of the
                // previous node.
                text = ((sameLocation || i == 0) ? "" : "\n") + text;

                var separateRun = true;

                // These three style values start from defaults for each node and are changed by
                // the tag checks below.
                TextDecorations TextDecorations = TextDecorations.None;
                var textColor = Color.FromHex(TextColorHex);

                // The second test also covers the first and matches a strong tag that has
                // attributes, e.g. <strong class="x">.
                if (TextNode[i].OuterHtml.StartsWith("<strong>", StringComparison.CurrentCulture) || TextNode[i].OuterHtml.StartsWith("<strong", StringComparison.CurrentCulture))
                {
                    fontWeight = FontAttributes.Bold;
                }

                if (TextNode[i].Name == "span")
                {
                    // Span boldness is found by a lower-cased text search of the span's whole
                    // markup for either form of bold styling.
                    if (TextNode[i].OuterHtml.ToLower().Contains("fontweight=\"bold\"") || TextNode[i].OuterHtml.ToLower().Contains("font-weight:bold"))
                    {
                        fontWeight = FontAttributes.Bold;
                    }
                }

                // Links are always drawn blue and underlined. Bold from an enclosing check is
                // cleared.
                if (TextNode[i].Name == "a")
                {
                    TextDecorations = TextDecorations.Underline;
                    fontWeight = FontAttributes.None;
                    textColor = Color.Blue;
                }

                // A list item gets its own "\n• " span first. separateRun = false suppresses the
                // extra newline span that multi-child nodes would otherwise get.
                if (TextNode[i].Name == "li")
                {
                    TextDecorations = TextDecorations.None;
                    fontWeight = FontAttributes.None;
                    textColor = Color.Black;
                    separateRun = false;

                    formattedString.Spans.Add(new Span()
                    {
                        Text = "\n• ",
                        TextColor = textColor,
                        FontSize = FontSize,
                        FontFamily = fontWeight == FontAttributes.Bold ? dataManager.Options.TextFamilyBold : dataManager.Options.TextFamily,
                        TextDecorations = TextDecorations
                    });
                }

                bool tagSpanLoaded = false;

                // An element whose markup contains the newsTagTextColour marker is drawn in the
                // tag colour. It is also flagged, so that AddSpanTapped opens the tag popover for
                // it.
                if (TextNode[i].OuterHtml.Contains("newsTagTextColour"))
                {
                    textColor = Color.FromHex("0075C9");
                    tagSpanLoaded = true;
                }

                // The same marker on a text node's parent span marks the text node itself as a
                // tag.
                if(TextNode[i].Name == "#text" && TextNode[i].ParentNode != null && TextNode[i].ParentNode.Name == "span" && TextNode[i].ParentNode.OuterHtml.Contains("newsTagTextColour"))
                {
                    textColor = Color.FromHex("0075C9");
                    tagSpanLoaded = true;
                }

                // A node with more than one child is split into one span per child, each styled by
                // its own tag. Leaf and single-child nodes become one span from InnerText.
                if (TextNode[i].HasChildNodes && TextNode[i].ChildNodes.Count > 1)
                {
                    if (!sameLocation && separateRun)
                    {
                        formattedString.Spans.Add(new Span()
                        {
                            Text = "\n",
                            TextColor = textColor,
                            FontSize = FontSize,
                            FontFamily = fontWeight == FontAttributes.Bold ? dataManager.Options.TextFamilyBold : dataManager.Options.TextFamily,
                            TextDecorations = TextDecorations
                        });
                    }

                    // Each listed case resets all three style values. A child with an unlisted tag
                    // keeps the style of the child before it.
                    for (var j = 0; j < TextNode[i].ChildNodes.Count(); j++)
                    {
                        // text_ defaults to the child's flattened text. The cases below may
                        // replace it or add to it.
                        var text_ = TextNode[i].ChildNodes[j].InnerText.Replace("\n", " ").Replace("\r", " ").Replace("<br>", " ").Replace("<br/>", " ");
                        switch (TextNode[i].ChildNodes[j].Name)
                        {
                            case "u":
                                TextDecorations = TextDecorations.Underline;
                                fontWeight = FontAttributes.None;
                                textColor = Color.Black;
                                break;
                            case "#text":
                                TextDecorations = TextDecorations.None;
                                fontWeight = FontAttributes.None;
                                textColor = Color.Black;
                                break;
                            case "em":
                                TextDecorations = TextDecorations.None;
                                fontWeight = FontAttributes.Italic;
                                textColor = Color.Black;
                                break;
                            case "strong":
                                TextDecorations = TextDecorations.None;
                                fontWeight = FontAttributes.Bold;
                                textColor = Color.Black;
                                break;
                            case "a":
                                TextDecorations = TextDecorations.Underline;
                                fontWeight = FontAttributes.None;
                                textColor = Color.Blue;
                                break;
                            // A list child is flattened into one string: a leading newline, then a
                            // bullet and the text of each child, each ending with a newline.
                            case "ul":
                            case "ol":
                                { TextDecorations = TextDecorations.None;
                                fontWeight = FontAttributes.None;
                                textColor = Color.Black;
                                text_ = "\n";
                                foreach (var item in TextNode[i].ChildNodes[j].ChildNodes)
                                {
                                    text_ = text_ + "•" + item.InnerText + "\n";
                                }
                                    break;
                                }
                            case "li":
                                {
                                    TextDecorations = TextDecorations.None;
                                    fontWeight = FontAttributes.None;
                                    textColor = Color.Black;
                                    // A direct li child becomes a bulleted line framed by
                                    // newlines.
                                    text_ = "\n• " + TextNode[i].ChildNodes[j].InnerText + "\n";
                                    break;
                                }
                            // A paragraph child is emitted as one span per grandchild, styled by
                            // that grandchild's tag. text_ is cleared so the paragraph text is not
                            // emitted a second time after the loop.
                            case "p":
                                if (TextNode[i].ChildNodes[j].ChildNodes.Count > 0)
                                {
                                    text_ = "";
                                    var r = "";
                                    for (var k = 0; k < TextNode[i].ChildNodes[j].ChildNodes.Count; k++)
                                    {
                                        r = "";
                                        switch (TextNode[i].ChildNodes[j].ChildNodes[k].Name)
                                        {
                                            case "ul":
                                                {
                                                    TextDecorations = TextDecorations.None;
                                                    fontWeight = FontAttributes.None;
                                                    textColor = Color.Black;
                                                    foreach (var item in TextNode[i].ChildNodes[j].ChildNodes[k].ChildNodes)
                                                    {
                                                        // Unordered items are written as "• text" lines,
                                                        // with an extra blank line after the list.
                                                        r = r + "• " + item.InnerText + "\n";
                                                    }
                                                    r = r + "\n";
                                                    break;
                                                }
                                            case "ol":
                                                {
                                                    TextDecorations = TextDecorations.None;
                                                    fontWeight = FontAttributes.None;
                                                    textColor = Color.Black;
                                                    // Ordered items are numbered from 1, e.g. three
                                                    // items give "1. a\n2. b\n3. c\n". Only text_ gets
                                                    // the trailing newline; r does not.
                                                    var itemNumber = 1;
                                                    foreach (var item in TextNode[i].ChildNodes[j].ChildNodes[k].ChildNodes)
                                                    {
                                                        r = r + itemNumber.ToString() + ". " + item.InnerText + "\n";
                                                        itemNumber++;
                                                    }
                                                    text_ = text_ + "\n";
                                                    break;
                                                }
                                            case "span":
                                                TextDecorations = TextDecorations.None;
                                                fontWeight = FontAttributes.None;
                                                textColor = Color.Black;
                                                // Spans and links inside a paragraph end with a
                                                // newline. Plain text and strong do not, so they run
                                                // on into the next piece.
                                                r = r + TextNode[i].ChildNodes[j].ChildNodes[k].InnerText + "\n";
                                                break;

                                            case "#text":
                                                TextDecorations = TextDecorations.None;
                                                fontWeight = FontAttributes.None;
                                                textColor = Color.Black;
                                                r = r + TextNode[i].ChildNodes[j].ChildNodes[k].InnerText;
                                                break;

                                            case "strong":
                                                TextDecorations = TextDecorations.None;
                                                fontWeight = FontAttributes.Bold;
                                                textColor = Color.Black;
                                                r = r + TextNode[i].ChildNodes[j].ChildNodes[k].InnerText;
                                                break;

                                            case "a":
                                                TextDecorations = TextDecorations.Underline;
                                                fontWeight = FontAttributes.None;
                                                textColor = Color.Blue;
                                                r = r + TextNode[i].ChildNodes[j].ChildNodes[k].InnerText + "\n";
                                                break;
                                        }

                                        bool tagSpanLoaded1 = false;

                                        // The tag-colour check runs after the switch, so the tag
                                        // colour overrides whatever colour the tag case chose.
                                        if (TextNode[i].ChildNodes[j].ChildNodes[k].OuterHtml.Contains("newsTagTextColour"))
                                        {
                                            textColor = Color.FromHex("0075C9");
                                            tagSpanLoaded1 = true;
                                        }

                                        var span2 = new Span()
                                        {
                                            Text = r.Replace("&amp;", "&"),
                                            TextColor = textColor,
                                            FontSize = FontSize,
                                            FontFamily = fontWeight == FontAttributes.Bold ? dataManager.Options.TextFamilyBold : dataManager.Options.TextFamily,
                                            TextDecorations = TextDecorations
                                        };

                                        // The grandchild node, not the paragraph, is passed, so
                                        // links and tags inside paragraphs get their own tap
                                        // handlers.
                                        AddSpanTapped(dataManager, span2, TextNode[i].ChildNodes[j].ChildNodes[k], ParentPage, tagSpanLoaded1);


                                        formattedString.Spans.Add(span2);


                                    }
                                }
                                break;
                            case "br":
                                text_ = text_ + "\n";
                                break;

                        }

                        // As with grandchildren, the tag colour applied here overrides the colour
                        // chosen in the switch.
                        bool tagSpanLoaded2 = false;

                        if (TextNode[i].ChildNodes[j].OuterHtml.Contains("newsTagTextColour"))
                        {
                            textColor = Color.FromHex("0075C9");
                            tagSpanLoaded2 = true;
                        }

                        // An empty text_ adds no span, e.g. a paragraph child whose pieces were
                        // already emitted above.
                        if (text_ != "")
                        {
                            var span3 = new Span()
                            {
                                Text = text_.Replace("&amp;", "&"),
                                TextColor = textColor,
                                FontSize = FontSize,
                                FontFamily = fontWeight == FontAttributes.Bold ? dataManager.Options.TextFamilyBold : dataManager.Options.TextFamily,
                                TextDecorations = TextDecorations
                            };

                            // The child node is passed so that a link child opens its own href.
                            AddSpanTapped(dataManager, span3, TextNode[i].ChildNodes[j], ParentPage, tagSpanLoaded2);

                            formattedString.Spans.Add(span3);
                        }
                    }
                }
                else
                {
                    // The single span for a leaf or single-child node uses the style worked out by
                    // the checks above.
                    var span = new Span()
                    {
                        Text = ((sameLocation || i == 0) ? "" : "\n") + text.Replace("&amp;", "&"),
                        TextColor = textColor,
                        FontSize = FontSize,
                        FontFamily = fontWeight == FontAttributes.Bold ? dataManager.Options.TextFamilyBold : dataManager.Options.TextFamily,
                        TextDecorations = TextDecorations
                    };

                    AddSpanTapped(dataManager, span, TextNode[i], ParentPage, tagSpanLoaded);

                    formattedString.Spans.Add(span);
                }

                // The path is remembered for the sibling test on the next node.
                prevXPath = TextNode[i].XPath;
            }

            return formattedString;
        }

        /// <summary>
        /// Adds a tap action only when ParentPage is a NewsListViewItem; for anything else the span
        /// stays inert. The checks are applied in order: a tag opens the news tag popover for the
        /// item, a link opens its URL in a new page, and any other node runs the item's
        /// CaptionClick command.
        /// </summary>
        public static void AddSpanTapped(DataManager dataManager, Span newSpan, HtmlNode node, object ParentPage, bool isTag)
        {
            if (ParentPage is Bravatec.Xamarin.Shell.Controls.NewsListViewItem)
            {
                if (isTag)
                {
                    // The node is copied into a local so that the command captures it for the
                    // popover call.
                    var SelectedNode = node;
                    newSpan.GestureRecognizers.Add(new TapGestureRecognizer()
                    {
                        Command = new Command(() =>
                        {
                            ((NewsListViewItem)ParentPage).newsClass.ShowNewsTagPopover(((NewsListViewItem)ParentPage).NewsItemId, SelectedNode);
                        })
                    });

                    return;
                }

                if (node.Name == "a")
                {
                    try
                    {
                        // "%20" is turned back into a space before GetUrl resolves the address. A
                        // missing href makes Attributes["href"] null, and the resulting exception
                        // sends control to the fallback below.
                        var url = HelperMethods.GetUrl(node.Attributes["href"].Value.Replace("%20", " "));
                        newSpan.GestureRecognizers.Add(new TapGestureRecognizer()
                        {
                            Command = new Command(() =>
                            {
                                HelperMethods.OpenLinkInNewPage(url);
                            })
                        });
                    }
                    catch
                    {
                        try
                        {
                            // The fallback treats the link's visible text as the URL. If that also
                            // fails, the span gets no tap action.
                            var url = HelperMethods.GetUrl(node.InnerText.Replace("%20", " "));
                            newSpan.GestureRecognizers.Add(new TapGestureRecognizer()
                            {
                                Command = new Command(() =>
                                {
                                    HelperMethods.OpenLinkInNewPage(url);
                                })
                            });
                        }

                        catch
                        {

                        }
                    }
                }
                else
                {
                    // Every other node in a list item runs the item's CaptionClick command when
                    // tapped.
                    newSpan.GestureRecognizers.Add(new TapGestureRecognizer()
                    {
                        Command = ((NewsListViewItem)ParentPage).CaptionClick
                    });
                }
            }
        }

        /// <summary>
        /// Retrieves azure url for Azure blob served by azure
        /// </summary>
        /// <param name="s_ContainerName">Name of the Azure Container</param>
        /// <param name="s_FileName">Name of the file in Azure blob</param>
        /// <param name="url">Url to display if something went wrong</param>
        public static void CallApiAzureUrl(DataManager dataManager, string s_ContainerName, string s_FileName, string url)
        {
            // The container and file names are put into the query string as is, and the call is
            // waited on synchronously. Only the first value of the returned dictionary is used;
            // its key is ignored.
            var result = Task.Run(async () => await dataManager.api.CallApiAsync<Dictionary<string, string>>("/v1/news/AzureUrl?ContainerName=" + s_ContainerName + "&Filename=" + s_FileName, RequestMethod.Get)).Result;

            var isSuccess = result.Result;
            var obj = result.Response;
            if (isSuccess && obj != null && obj.Count > 0)
            {
                var azureurl = obj.First().Value;
                // A blank first value or a failed call falls back to url, e.g. a response {"k":
                // ""} opens url.
                HelperMethods.OpenLinkInNewPage(string.IsNullOrWhiteSpace(azureurl) ? url : azureurl);
            }
            else
            {
                HelperMethods.OpenLinkInNewPage(url);
            }
        }

        /// <summary>
        /// Retrieves azure url resources
        /// </summary>
        /// <param name="dataManager">Manages instance of DataManager</param>
        /// <param name="i_ResId">Resource Id</param>       
        public static void CallApiResourceUrl(DataManager dataManager, int i_ResId)
        {
            // The resource is fetched with GetAzureUrl=true so that AzureUrl is filled in. On
            // failure nothing opens and the call returns quietly.
            var result = Task.Run(async () => await dataManager.api.CallApiAsync<Resources>("/v1/bookshelf/ResourceId?Id=" + i_ResId + "&GetAzureUrl=true", RequestMethod.Get)).Result;

            var isSuccess = result.Result;
            var obj = result.Response;
            if (isSuccess)
            {
                HelperMethods.OpenLinkInNewPage(obj.AzureUrl);
            }
        }

        #region News UI New Extensions
        /// <summary>
        /// Removes the HTML code from string.
        /// </summary>
        /// <param name="s">The string input.</param>
        /// <returns>String.</returns>
        public static string RemoveHtmlCodeFromString(string s)
        {
            // &amp; is decoded last so that an escaped entity decodes only one level, e.g.
            // "&amp;lt;" becomes "&lt;", not "<". All three forms of br become newlines. s must
            // not be null.
            s = s.Replace("&#47;", "/");
            s = s.Replace("&#39;", "'");
            s = s.Replace("&lt;", "<");
            s = s.Replace("&gt;", ">");
            s = s.Replace("&quot;", "\"");
            s = s.Replace("&amp;", "&");
            s = s.Replace("<br>", "\n");
            s = s.Replace("<br/>", "\n");
            s = s.Replace("<br />", "\n");

            return s;
        }

        /// <summary>
        /// Gets the string date from date time.
        /// </summary>
        /// <param name="dateTime">The date time.</param>
        /// <returns>String.</returns>
        public static string GetStringDateFromDateTime(DateTime? dateTime)
        {
            // Gives a two-digit month, a two-digit day and a four-digit year with no separators. A
            // null input returns null.
            if (dateTime != null && dateTime.HasValue)
            {
                return dateTime.Value.ToString("MMddyyyy");
            }

            return null;
        }
        #endregion

        /// <summary>
        /// Reports the content.
        /// </summary>
        /// <param name="dataManager">The data manager.</param>
        /// <returns>True if text is successfully reported</returns>
        public static bool ReportContent(DataManager dataManager, int ParentId, int TableId)
        {
            try
            {
                // Posts a GenericBit flag with a fixed KeyId and Active=true for the given parent
                // and table. The method returns the call's success flag. Any exception, including
                // one wrapped by waiting on .Result, gives false.
                var result = Task.Run(async () => await dataManager.api.CallApiAsync<IdObj>("/v1/misc/GenericBit?ParentId=" + ParentId + "&TableId=" + TableId + "&KeyId=1712&Active=true", RequestMethod.Post)).Result;
                if(result.Result)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch(Exception ex)
            {
                return false;
            }
        }

        public static void OnAppLinkRequestReceived(System.Uri uri, Options o_options, ISettingsManager settingsManager)
        {
            // The settingsManager argument is always replaced by the instance from
            // DependencyService, so the value passed in is not used.
            settingsManager = DependencyService.Get<ISettingsManager>();

            // The offline check compares against the exact string "no connection". A missing
            // settings service is treated as offline too.
            if (settingsManager == null || settingsManager.InternetConnectionStatus() == "no connection")
            {
                Application.Current.MainPage.DisplayAlert("Notice", "You must have internet connection to login.", "Close");
                return;
            }

            // Cookies are cleared so that the login started by the link does not reuse an earlier
            // web session.
            DependencyService.Get<IClearCookies>().Clear();

            // A link containing "persistent=true" is treated as a remember-me login.
            var rememberme = uri.PathAndQuery.Contains("persistent=true");

            string token = "";

            if (!rememberme)
            {
                // The token is everything after the first "Token=". For example
                // "/login?Token=abc&persistent=true" gives "abc" once the persistent flag is
                // removed. If "Token=" is missing, IndexOf returns -1 and the substring starts at
                // index 5.
                token = uri.PathAndQuery.Substring(uri.PathAndQuery.IndexOf("Token=", StringComparison.Ordinal) + 6);
            }
            else
            {
                token = uri.PathAndQuery.Substring(uri.PathAndQuery.IndexOf("Token=", StringComparison.Ordinal) + 6).Replace("&persistent=true", "");
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                // sentOnce is shared by every LoginSuccessful call from this login page. Only the
                // first success rebuilds the main page before NavCtr is pushed.
                bool sentOnce = false;

                // rememberme is passed as the string "True" or "False".
                var loginPage = new Login(o_options, rememberme.ToString(), token);
                Application.Current.MainPage = new NavigationPage(loginPage);

                loginPage.LoginSuccessful += (object sender2, LoginSuccessfulEventArgs e2) =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // A new DataManager is built from the login result, with a fresh
                        // DataAccess, and handed to NavCtr.
                        var dataManager = new DataManager(
                            sessionId: e2.SessionId,
                            options: e2.options,
                            multiUser: e2.MultiUserInfo,
                            singleUser: e2.SingleUserInfo,
                            User_Id: e2.User_Id,
                            dataAccess: new DataAccess()
                            );

                        if (!sentOnce)
                        {
                            // The first success replaces the main page with a new Login page, so
                            // the modal NavCtr is pushed over that page rather than over the one
                            // that raised the event.
                            var loginPage2 = new Login(o_options, rememberme.ToString(), token);
                            Application.Current.MainPage = new NavigationPage(loginPage2);
                            sentOnce = true;
                        }

                        // Every success pushes a modal NavCtr. After the first one, no new Login
                        // page is created.
                        Application.Current.MainPage.Navigation.PushModalAsync(new NavCtr(dataManager));
                    });
                };
            });
        }
    }
}
