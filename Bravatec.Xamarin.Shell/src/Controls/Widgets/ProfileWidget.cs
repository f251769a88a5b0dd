/*
 * Builds a dashboard card that shows the signed-in user's photo, job role, site and time in post,
 * plus a doughnut chart of progress by status. The constructor shows a spinner and starts
 * GetStatsSummary, which may fetch a status breakdown from an endpoint named in the widget's data
 * source. It then always calls CallProfileData, which loads the profile and hands it to
 * DrawStatsFrame on the main thread. DrawStatsFrame lays out the outer grid and calls
 * FinishDrawFrame, which fills in the user details and chart and then swaps the spinner for the
 * grid. CanvasView_PaintSurface draws the doughnut from the statuses that FinishDrawFrame
 * collects.
 */
using Bravatec.Xamarin.Forms;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Position = Bravatec.Core.Models.Onboarding.ThirdParty.Position;

namespace Bravatec.Xamarin.Shell.Controls.Widgets
{
    public class ProfileWidget : CustomFrame
    {
        #region Private Fields
        private DataManager dataManager;
        private bool b_TabletView;
        private string ProfilePhotoUri = "";
        private Site_View si_Site;
        private Position po_Position;
        private MIRIVONextGenStatsSummary mirivo_StatsSummary = new MIRIVONextGenStatsSummary();
        private global::Xamarin.Forms.ActivityIndicator ai_Loading;
        private Bravatec.Xamarin.Forms.ImageCircle img_ProfilePic;
        /// <summary>
        /// Filled by FinishDrawFrame, one entry per legend row, and read by CanvasView_PaintSurface
        /// to draw the doughnut segments in list order.
        /// </summary>
        private List<Status> l_currentSummaryStatus = new List<Status>();
        /// <summary>
        /// Outer layout grid. It is rebuilt by DrawStatsFrame and becomes Content only at the end
        /// of FinishDrawFrame.
        /// </summary>
        private Grid g = new Grid();
        /// <summary>
        /// Holds the user's text lines. DrawStatsFrame creates it with a "Loading..." label, and
        /// FinishDrawFrame clears and refills it.
        /// </summary>
        private StackLayout sl_UserDetails;
        /// <summary>
        /// Widget definition whose Content and DataSource lists tell GetStatsSummary which endpoint
        /// to call for the breakdown.
        /// </summary>
        private Bravatec.Core.Models.Api.Campus.Widget.UserProgress ProgressWidget;
        /// <summary>
        /// Starts empty, with no Breakdown, so the chart and centre figure fall back to zero if
        /// GetStatsSummary never replaces it.
        /// </summary>
        private Bravatec.Core.Models.Api.Campus.Status ProfileStatus = new Bravatec.Core.Models.Api.Campus.Status();
        #endregion

        #region Constructors
        /// <summary>
        /// Returns before any data has loaded. The card shows only the spinner until the async
        /// chain started here reaches FinishDrawFrame.
        /// </summary>
        public ProfileWidget(DataManager dm, Bravatec.Core.Models.Api.Campus.Widget.UserProgress widget)
        {
            dataManager = dm;
            b_TabletView = true;
            ProgressWidget = widget;
            ai_Loading = new global::Xamarin.Forms.ActivityIndicator()
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                IsRunning = true,
                IsVisible = true,
                Color = dm.Options.ActivityIndicatorColor
            };
            // The spinner is the card's only content until FinishDrawFrame assigns the grid.
            Content = ai_Loading;

            // Fire-and-forget async call. Its exceptions are caught inside, so nothing surfaces to
            // the caller.
            GetStatsSummary();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Must run on the main thread because it builds views; CallProfileData dispatches it
        /// through BeginInvokeOnMainThread.
        /// </summary>
        private void DrawStatsFrame(Bravatec.Xamarin.Forms.Profile p_result)
        {
            // The frame draws a shadow only on Android; on other platforms it relies on the border
            // colour.
            HasShadow = Device.RuntimePlatform == "Android";
            BorderColor = dataManager.Options.LightGrey;
            CornerRadius = 3;
            Padding = new Thickness(0, 0);
            IsClippedToBounds = true;
            //Outer Grid
            g.Children.Clear();
            // Rows and columns are cleared as well as the children, so a repeated call does not
            // keep adding definitions to the same grid.
            g.RowDefinitions.Clear();
            g.ColumnDefinitions.Clear();
            // Four rows: a fixed 50-unit header, two equal star rows for the user details and the
            // stats, and a fixed 50-unit row for the account link.
            g.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) });
            g.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            g.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            g.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) });
            // The two outer columns have zero width, so content effectively fills the middle
            // column. Full-width children span all three columns using the left, right, top,
            // bottom overload.
            g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Absolute) });
            g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Absolute) });

            //Label for main profile
            g.Children.Add(new Label
            {
                Text = "Progress",
                TextColor = dataManager.Options.DarkText,
                FontFamily = dataManager.Options.TextFamilyBold,
                FontSize = dataManager.Options.LargeTextSize,
                VerticalTextAlignment = global::Xamarin.Forms.TextAlignment.Center,
                Margin = new Thickness(10, 0)
            }, 1, 0);

            // First bottom line
            g.Children.Add(new BoxView { Color = Color.FromHex("E9E8F1"), HeightRequest = 1, VerticalOptions = LayoutOptions.End }, 0, 3, 0, 1);

            // Nested grid for the user row: a fixed 140-unit column for the photo and a star
            // column for the text details.
            var g_User = new Grid()
            {
                Margin = new Thickness(0, 0)
            };
            g_User.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(140, GridUnitType.Absolute) });
            g_User.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // A placeholder circle is placed in the same cell as img_ProfilePic and is added
            // first, so it sits underneath it.
            g_User.Children.Add(new Bravatec.Xamarin.Forms.ImageCircle
            {
                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.PersonPlaceholder.png"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Aspect = global::Xamarin.Forms.Aspect.AspectFill,
                BorderColor = Color.White,
                BorderWidth = 2,
                WidthRequest = 100,
                HeightRequest = 100,
                DownsampleToViewSize = true
            }, 0, 0);

            img_ProfilePic = new Bravatec.Xamarin.Forms.ImageCircle
            {
                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.PersonPlaceholder.png"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Aspect = global::Xamarin.Forms.Aspect.AspectFill,
                BorderColor = Color.White,
                BorderWidth = 2,
                WidthRequest = 100,
                HeightRequest = 100,
                DownsampleToViewSize = true,
                AutomationId = "Campus Profile Widget User"
            };

            // A blank or whitespace value keeps the bundled placeholder; a value that is not an
            // absolute URI keeps it too.
            if (!string.IsNullOrWhiteSpace(p_result.ProfilePicValue) && Uri.TryCreate(p_result.ProfilePicValue, UriKind.Absolute, out var profilePicUri))
                img_ProfilePic.Source = ImageSource.FromUri(profilePicUri);

            // Tapping the photo records "User Profile" as the footer focus before pushing the
            // profile page, so the footer can reflect the new page.
            img_ProfilePic.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    dataManager.Options.FooterFocus = "User Profile";
                    Application.Current.MainPage.Navigation.PushAsync(new UserProfile(dataManager));
                })
            });

            g_User.Children.Add(img_ProfilePic, 0, 0);

            sl_UserDetails = new StackLayout { VerticalOptions = LayoutOptions.Center };
            sl_UserDetails.Children.Add(new Label
            {
                Text = "Loading...",
                FontFamily = dataManager.Options.TextFamilyBold,
                TextColor = Color.Black,
                FontSize = dataManager.Options.SecondaryTextSize
            });
            g_User.Children.Add(sl_UserDetails, 1, 0);

            // A divider under the user row, spanning both of its columns.
            g_User.Children.Add(new BoxView { Color = Color.FromHex("E9E8F1"), HeightRequest = 1, VerticalOptions = LayoutOptions.End }, 0, 2, 0, 1);
            // The user row occupies outer row 1 across all three columns.
            g.Children.Add(g_User, 0, 3, 1, 2);

            // Bottom row: a "Manage account" label in the star column and a 40-unit column holding
            // an arrow icon.
            var g_ManageAccount = new Grid()
            {
                Margin = new Thickness(0, 0),
                AutomationId = "Campus Profile Widget Account"
            };
            g_ManageAccount.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            g_ManageAccount.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Absolute) });
            g_ManageAccount.Children.Add(new BoxView { Color = Color.FromHex("E9E8F1"), HeightRequest = 1, VerticalOptions = LayoutOptions.Start }, 0, 2, 0, 1);
            g_ManageAccount.Children.Add(new Label
            {
                Text = "Manage account",
                FontSize = dataManager.Options.SecondaryTextSize,
                TextColor = dataManager.Options.DarkText,
                FontFamily = dataManager.Options.TextFamilyBold,
                VerticalTextAlignment = global::Xamarin.Forms.TextAlignment.Center,
                Margin = new Thickness(10, 5)
            });
            g_ManageAccount.Children.Add(new BoxView { Color = Color.FromHex("E9E8F1") }, 1, 0);
            // The arrow image is rotated 180 degrees so it points the other way from the bundled
            // navigation arrow.
            g_ManageAccount.Children.Add(new FFImageLoading.Forms.CachedImage
            {
                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.navigation_arrow_black.png"),
                Rotation = 180,
                DownsampleToViewSize = true,
                Margin = 12,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            }, 1, 0);
            // On tap, this clears the platform cookies, loads the stored API token, and decrypts
            // it with the device id. It then opens the account security page with a URL that
            // carries the token, device id, platform name, and an origin built from the app's
            // bundle identifier.
            g_ManageAccount.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    global::Xamarin.Forms.DependencyService.Get<Bravatec.Xamarin.Forms.Classes.Interfaces.IClearCookies>().Clear();

                    var p_deviceId = Plugin.DeviceInfo.CrossDeviceInfo.Current.Id;
                    var p_deviceType = Device.RuntimePlatform;
                    var p_ApiToken = global::Xamarin.Forms.DependencyService.Get<ISettingsManager>().Load("ApiAuthToken");
                    var p_Token = global::Xamarin.Forms.DependencyService.Get<ISettingsManager>().DecryptToken(p_ApiToken, p_deviceId);
                    var tempUrl = $"{"https://account.example/Security?Token=" + p_Token}&DeviceId={p_deviceId}&DeviceType={p_deviceType}&OriginUrl=http%3A%2F%2F{(global::Xamarin.Forms.DependencyService.Get<Bravatec.Xamarin.Forms.Classes.Interfaces.IDeviceInfo>().GetBundleIdentifier())}-Account/Access&DeviceId={p_deviceId}";
                    Application.Current.MainPage.Navigation.PushAsync(new AccountsSecurity(tempUrl));
                    GC.Collect();
                })
            });
            // The account row occupies outer row 3, the last one.
            g.Children.Add(g_ManageAccount, 0, 3, 3, 4);

            // The user-detail labels and the stats grid are built in a separate step; the spinner
            // stays visible until that step assigns Content.
            FinishDrawFrame();
        }

        /// <summary>
        /// Turns a start date into elapsed years and months. A null date gives an empty label.
        /// </summary>
        private string StartedDateFormat(DateTime? dt)
        {
            if (!dt.HasValue) return "";

            string t = "";
            try
            {
                // Elapsed time becomes a DateTime counted from year 1, month 1, so subtracting 1
                // from Year and Month gives whole elapsed years and leftover months. Example: 400
                // days elapsed gives 0002-02-05, so the result is "1 year, 1 month". A start date
                // in the future gives negative ticks, which the DateTime constructor rejects; the
                // catch turns that into "New starter".
                var startDate = new DateTime((DateTime.Now - dt.Value).Ticks);
                var Year = startDate.Year - 1;
                var PluYear = (Year == 1) ? "year" : "years";
                var Month = startDate.Month - 1;
                var PluMonth = (Month == 1) ? "month" : "months";
                t = $"{Year} {PluYear}, {Month} {PluMonth}";
                // Under one month of service, the text is replaced with "New starter" rather than
                // showing zero values.
                if (t == "0 years, 0 months")
                {
                    t = "New starter";
                }

                return t;
            }
            catch
            {
                return "New starter";
            }
        }

        /// <summary>
        /// Reads po_Position, si_Site and ProfileStatus, so CallProfileData and GetStatsSummary
        /// must have set them before this runs. Null position or site fall back to fixed text.
        /// </summary>
        private void FinishDrawFrame()
        {
            sl_UserDetails.Children.Clear();
            sl_UserDetails.Children.Add(new Label
            {
                Text = po_Position?.Description ?? "Job role not set",
                FontFamily = dataManager.Options.TextFamilyBold,
                TextColor = dataManager.Options.DarkText,
                FontSize = dataManager.Options.SecondaryTextSize
            });
            sl_UserDetails.Children.Add(new Label
            {
                Text = si_Site?.SiteName ?? "Head Office",
                FontFamily = dataManager.Options.TextFamily,
                TextColor = dataManager.Options.DarkText,
                FontSize = dataManager.Options.SecondaryTextSize
            });
            sl_UserDetails.Children.Add(new Label
            {
                Text = StartedDateFormat(dataManager.MultiUser.StartDate),
                FontFamily = dataManager.Options.TextFamily,
                TextColor = dataManager.Options.DarkText,
                FontSize = dataManager.Options.SecondaryTextSize
            });

            // Stats Column (Start)

            var g_Stats = new Grid()
            {
                Margin = new Thickness(0, 0)
            };
            // The chart column is 140 units wide on iOS and 130 on other platforms. The legend
            // takes the remaining star column.
            g_Stats.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(Device.RuntimePlatform == "iOS" ? 140 : 130, GridUnitType.Absolute) });
            g_Stats.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            var sl_Legend = new StackLayout { VerticalOptions = LayoutOptions.Center };

            // The legend order is also the order in which the doughnut segments are drawn
            // clockwise, starting from the top.
            var list = new List<KeyValuePair<string, Color>>();
            list.Add(new KeyValuePair<string, Color>("Complete", Color.FromHex("#45C7B3")));
            list.Add(new KeyValuePair<string, Color>("Failed", Color.FromHex("#FE5C6A")));
            list.Add(new KeyValuePair<string, Color>("In Progress", Color.FromHex("#9F85F5")));
            list.Add(new KeyValuePair<string, Color>("Not Started", Color.FromHex("#F0F0F0")));

            // Each status is treated as a percentage of 100, so a Breakdown percentage of 25
            // becomes a quarter of the ring.
            var total = 100;

            foreach (var i in list)
            {
                sl_Legend.Children.Add(new StackLayout
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                        new BoxView
                        {
                            HeightRequest = 10,
                            CornerRadius = 5,
                            WidthRequest = 10,
                            VerticalOptions = LayoutOptions.Center,
                            HorizontalOptions = LayoutOptions.Center,
                            BackgroundColor = i.Value
                        },
                        new FontLabel
                        {
                            Text = i.Key,
                            TextColor = dataManager.Options.DarkText,
                            FontFamily = dataManager.Options.TextFamilyLight,
                            FontSize = dataManager.Options.PrimaryTextSize
                        }
                    },
                    VerticalOptions = LayoutOptions.Center
                });
                var status = new Status()
                {
                    Title = i.Key,
                    Colour = i.Value,
                    Total = total
                };

                // Maps each legend label to the Ref value used in ProfileStatus.Breakdown.
                var StatusRef = "";
                switch (i.Key)
                {
                    case "Complete":
                        StatusRef = "complete";
                        break;
                    case "Failed":
                        StatusRef = "fail";
                        break;
                    case "In Progress":
                        StatusRef = "part complete";
                        break;
                    case "Not Started":
                        StatusRef = "not started";
                        break;
                }
                // If there is no Breakdown, or no item with a matching Ref, the status value is 0,
                // so that segment sweeps no angle.
                var itm = ProfileStatus.Breakdown?.FirstOrDefault(t => t.Ref == StatusRef);
                status.Value = itm != null ? (float)itm.Percentage : 0;
                l_currentSummaryStatus.Add(status);
            }
            g_Stats.Children.Add(sl_Legend, 1, 0);
            // The canvas is added to cell (0,0) of the stats grid; its drawing happens later,
            // whenever the view raises PaintSurface.
            var c = new SkiaSharp.Views.Forms.SKCanvasView()
            {
                Margin = new Thickness(0, 10)
            };
            c.PaintSurface += CanvasView_PaintSurface;
            c.IgnorePixelScaling = false;
            g_Stats.Children.Add(c);
            // A transparent overlay added last to cell (0,0). It sits above the chart and centre
            // label, so taps anywhere on the doughnut open the stats page.
            var ViewStatistics = new BoxView()
            {
                Color = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                AutomationId = "Campus Profile Widget Stats"
            };
            ViewStatistics.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    dataManager.Options.FooterFocus = "Stats";
                    Application.Current.MainPage.Navigation.PushAsync(new Stats(dataManager));
                })
            });
            var progressSection = ProfileStatus.Percentage;
            int centrePercent = 0;
            if (total > 0)
            {
                // Convert.ToInt32 rounds a fractional percentage to the nearest whole number, with
                // halves going to the even neighbour, so 62.5 shows as 62.
                centrePercent = Convert.ToInt32(progressSection);
            }
            g_Stats.Children.Add(new FontLabel
            {
                FormattedText = new FormattedString
                {
                    Spans =
                        {
                            new Span
                            {
                                Text = $"{centrePercent}%\n",
                                FontSize = 16
                            },
                            new Span
                            {
                                Text = "complete",
                                FontSize = 11
                            }
                        }
                },
                TextColor = dataManager.Options.DarkText,
                FontFamily = dataManager.Options.TextFamilyLight,
                FontSize = dataManager.Options.PrimaryTextSize,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                VerticalTextAlignment = global::Xamarin.Forms.TextAlignment.Center,
                HorizontalTextAlignment = global::Xamarin.Forms.TextAlignment.Center,
                Margin = new Thickness(12, 0, 0, 0)
            });
            g_Stats.Children.Add(ViewStatistics);
            g.Children.Add(g_Stats, 0, 3, 2, 3);
            // Stats Column (End)
            ai_Loading.IsRunning = false;
            ai_Loading.IsVisible = false;
            Content = g;
        }

        /// <summary>
        /// Draws one stroked arc per collected status, each starting where the previous one ended.
        /// </summary>
        void CanvasView_PaintSurface(object sender, SkiaSharp.Views.Forms.SKPaintSurfaceEventArgs e)
        {
            SKSurface surface = e.Surface;
            SKCanvas canvas = surface.Canvas;

            // Clearing first stops earlier frames from showing through when the surface is
            // redrawn.
            canvas.Clear();

            SKRect rectangle;
            var verticalInset = Device.RuntimePlatform == "iOS" ? 20 : 20;
            var leftInset = Device.RuntimePlatform == "iOS" ? 50 : 45;
            // The arc box is inset 20 pixels top and bottom. On the left it is inset 50 on iOS or
            // 45 elsewhere, and on the right by 10 less than that. Example on iOS with a 300 by
            // 200 surface: (50, 20, 260, 180).
            rectangle = new SKRect(leftInset, verticalInset, e.Info.Width - (leftInset - 10), e.Info.Height - verticalInset);
            // In Skia, 0 degrees points right and angles grow clockwise, so -90 starts the first
            // segment at the top.
            var startAngle = -90f;
            foreach (var status in l_currentSummaryStatus)
            {
                var currentStart = startAngle;
                // Sweep is the status's share of a full turn. Example: Value 25 with Total 100
                // gives 0.25 × 360 = 90 degrees, and the next segment starts at 0.
                var currentSweep = (360f * (status.Value / status.Total));
                var sweepAngle = currentSweep;
                startAngle += currentSweep;

                var paint = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    Color = status.Colour.ToSKColor(),
                    StrokeWidth = 30,
                };
                // The path is disposed after each draw. Every segment uses a 30-pixel stroke
                // centred on the arc.
                using (var path = new SKPath())
                {
                    path.AddArc(rectangle, currentStart, sweepAngle);
                    canvas.DrawPath(path, paint);
                }
            }

            #region Circle with no data
            // A full light-grey ring with a thinner 20-pixel stroke is drawn when the summed Total
            // of every collected status is zero.
            if (l_currentSummaryStatus.Sum(s => s.Total) == 0)
            {
                var paint = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    Color = Color.LightGray.ToSKColor(),
                    StrokeWidth = 20,
                };
                using (var path = new SKPath())
                {
                    path.AddArc(rectangle, -90, 360);
                    canvas.DrawPath(path, paint);
                }
            }
            #endregion
        }

        /// <summary>
        /// Finds the "doughnutchart" content item, resolves its data source, and posts to that
        /// source's endpoint to get the status breakdown. Whatever happens, it continues with
        /// CallProfileData.
        /// </summary>
        private async void GetStatsSummary()
        {
            try
            {
                var content = ProgressWidget.Content?.FirstOrDefault(t => t.Ref == "doughnutchart");
                if (content != null)
                {
                    // The content value is stripped of "$$" and of anything from the first "["
                    // onward to get the data source id. Example: "$$abc[0]" becomes "abc".
                    var DataSourceId = content.Value.ToString().Replace("$$", "");
                    if (DataSourceId.Contains("["))
                    {
                        DataSourceId = DataSourceId.Substring(0, DataSourceId.IndexOf('['));
                    }
                    var datasource = ProgressWidget.DataSource.Where(w => w.Id == DataSourceId).FirstOrDefault();
                    if (datasource != null)
                    {
                        if (datasource.Properties.Exists(a => a.Ref == "endpoint"))
                        {
                            var endpoint = datasource.Properties.Where(w => w.Ref == "endpoint").First().Value.ToString();
                            // The endpoint is appended to "/v1/" and called with POST. Only a
                            // non-null result replaces ProfileStatus; the success flag is not
                            // checked.
                            var (p_success, result) = await dataManager.api.CallApiAsync<Bravatec.Core.Models.Api.Campus.Status>("/v1/" + endpoint, RequestMethod.Post);
                            if (result != null)
                            {
                                ProfileStatus = result;
                            }
                        }

                    }
                }
                // Called only after the awaited breakdown request, so ProfileStatus is already set
                // when the frame is drawn.
                CallProfileData();

            }
            catch (Exception)
            {
                // An exception anywhere in the lookup or request skips the breakdown, but the
                // profile still loads and the chart draws from the default ProfileStatus.
                CallProfileData();
            }
        }

        /// <summary>
        /// Loads the current user's profile including position. On success it stores position and
        /// site and schedules drawing; on failure it shows an alert. Exceptions are swallowed,
        /// which leaves the spinner showing.
        /// </summary>
        private async void CallProfileData()
        {
            try
            {
                var resp = await dataManager.api.CallApiAsync<Profile>(string.Format("/v1/profile/ProfileData?MultiUserId={0}&Position=true", dataManager.MultiUser.MultiUserId));
                if (resp.Item1)
                {
                    var p_result = resp.Item2;
                    var mu = p_result.mu_Profile;
                    // The position is taken from the response even when mu_Profile is null, so the
                    // job role can still show.
                    po_Position = p_result.p_Position;
                    if (mu != null)
                    {
                        if (mu.SiteId != null)
                        {
                            // The site is looked up in the response's site list by the profile's
                            // SiteId. No match leaves si_Site null, which shows as "Head Office".
                            si_Site = p_result.l_Sites.FirstOrDefault(f => f.SiteId == mu.SiteId);
                        }

                    }
                    // The response may complete off the UI thread, so view construction is
                    // marshalled to the main thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DrawStatsFrame(p_result);
                    });
                }
                else
                {
                    // A failed request leaves the card on its spinner, with only this alert shown.
                    await Application.Current.MainPage.DisplayAlert("Oops", "Something went wrong", "OK");
                }
            }
            catch
            {
            }
        }
        #endregion
    }
}
