/*
 * Builds a page showing one user's statistics for one course, with two tabs: Stats, drawn by
 * DrawDesignLayout, and Answers, drawn by DrawAnswers. The constructor reads a CourseStat and the
 * shared DataManager and decides whether to offer a course-reset button. It then builds the tab
 * bar and both scroll views, fetches a course time summary and queues DrawDesignLayout on the main
 * thread. Tapping the Answers tab swaps the visible scroll view, fetches the answer list into
 * l_CourseAnswers and queues DrawAnswers. The reset button posts a reset request and, on success,
 * marks the shared CourseStat as reset. State shared between these steps lives in the fields
 * g_Stats, courseSummary, l_CourseAnswers and ai_Loading.
 */
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// Page for a single CourseStat. All views are built in the constructor, in DrawDesignLayout,
    /// which the constructor queues, and in DrawAnswers, which the Answers tab handler queues.
    /// </summary>
    public class StatsIndividualDetail : MenuContainerPage
    {
        /// <summary>
        /// Source of theme options, the API client, the signed-in multi-user record and the
        /// products list. Every colour, font and server call on the page goes through it.
        /// </summary>
        private DataManager DataManager;
        /// <summary>
        /// Spinner for the reset request. It is created only when the reset button is shown and
        /// stays null otherwise; only the reset handlers read it.
        /// </summary>
        private ActivityIndicator ai_Loading;
        /// <summary>
        /// The statistic the page describes. Its ProductId and MultiUserId go into server requests,
        /// and its CourseReset flag is set to 1 after a successful reset.
        /// </summary>
        private CourseStat cs_CourseStat;
        /// <summary>
        /// Horizontal tab strip in row 0 of the main grid, holding the "Stats" and "Answers"
        /// labels.
        /// </summary>
        private StackLayout sl_FilterList;
        /// <summary>
        /// Scroll view for the Stats tab, whose content is g_Stats. It and sv_Answers take turns as
        /// the last child of the main grid, which is what the tab handlers remove.
        /// </summary>
        private ScrollView sv_Stats = new ScrollView();
        /// <summary>
        /// Scroll view for the Answers tab; its content is sl_Answers, which the constructor
        /// replaces before assigning it.
        /// </summary>
        private ScrollView sv_Answers = new ScrollView();
        private StackLayout sl_Answers = new StackLayout();
        /// <summary>
        /// Latest answers fetched for the course. Each Answers tap replaces it, and DrawAnswers
        /// then reduces it to one entry per Reference.
        /// </summary>
        private List<MultiUsersAnswersQuery> l_CourseAnswers = new List<MultiUsersAnswersQuery>();
        /// <summary>
        /// First element of the summary list from the server. It is null when the request failed,
        /// returned null or returned an empty list; DrawDesignLayout then shows empty time labels
        /// and animates no bars.
        /// </summary>
        private HTMLConsoleStatsSummary courseSummary;
        /// <summary>
        /// Grid inside sv_Stats: row 0 holds the time comparison, row 1 the stat list, and row 2
        /// the reset button when it is shown.
        /// </summary>
        private Grid g_Stats;
        /// <summary>
        /// Builds the whole view tree first, then waits for the course summary request before
        /// queuing the Stats drawing.
        /// </summary>
        public StatsIndividualDetail(DataManager dataManager, CourseStat StatInfo, string CurrentName) : base(false)
        {
            DataManager = dataManager;
            cs_CourseStat = StatInfo;
            BackgroundColor = DataManager.Options.PageBackground;

            Title = StatInfo.Product;
            NavigationPage.SetHasNavigationBar(this, dataManager.Options.ShowNavBarMenu);
            NavigationPage.SetHasBackButton(this, dataManager.Options.ShowNavbarButtons);
            // True only when all of these hold: a multi-user is signed in with ResitAdmin equal to
            // 1, the course or current status is exactly "Fail", the stat belongs to another user,
            // and CourseReset is 0. Example: an admin viewing another user's failed, unreset
            // course gets true, while the same admin viewing their own failed course gets false.
            // This flag decides both the extra grid row and the reset button.
            bool awaitingAuthority;
            if (DataManager.MultiUser != null && DataManager.MultiUser.ResitAdmin == 1)
            {
                if (StatInfo.CourseStatus == "Fail" || StatInfo.CurrentStatus == "Fail")
                {
                    // Comparing MultiUserId keeps the reset button off the viewer's own stats.
                    if (StatInfo.MultiUserId != DataManager.MultiUser.MultiUserId)
                        awaitingAuthority = cs_CourseStat.CourseReset == 0;
                    else
                        awaitingAuthority = false;
                }
                else
                    awaitingAuthority = false;
            }
            else awaitingAuthority = false;
            // Main grid: row 0 is the tab bar, and row 1 holds whichever tab's scroll view is
            // active.
            Grid g_Main = new Grid
            {
                BackgroundColor = Color.White
            };
            // Fixed 50-unit height for the tab strip; the star row below takes the remaining
            // space.
            g_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) });
            g_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            sl_FilterList = new StackLayout
            {
                Margin = new Thickness(10, 5),
                Orientation = StackOrientation.Horizontal,
                Spacing = 15
            };
            // Added without a position, so it lands in row 0, column 0.
            g_Main.Children.Add(sl_FilterList);
            // Stats starts as the active tab, so its label starts in the primary colour and the
            // Answers label in the secondary colour.
            var fl_FilterStats = new FontLabel
            {
                Text = "Stats",
                TextColor = DataManager.Options.Primary,
                FontFamily = DataManager.Options.TextFamilyBold,
                FontSize = dataManager.Options.LargeTextSize,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                AutomationId = "sts_ind_StatsTab"
            };
            sl_FilterList.Children.Add(fl_FilterStats);
            sl_FilterList.Children.Add(fl_FilterStats);
            var fl_FilterAnswers = new FontLabel
            {
                Text = "Answers",
                TextColor = DataManager.Options.Secondary,
                FontFamily = DataManager.Options.TextFamilyBold,
                FontSize = dataManager.Options.LargeTextSize,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                AutomationId = "sts_ind_AnswersTab"
            };
            sl_FilterList.Children.Add(fl_FilterAnswers);
            // Switches to Stats: recolours both labels, removes the last child of g_Main and puts
            // sv_Stats in row 1. This depends on the active scroll view always being the last
            // child of g_Main; any child added after it would be removed instead.
            fl_FilterStats.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    fl_FilterAnswers.TextColor = DataManager.Options.Secondary;
                    fl_FilterStats.TextColor = DataManager.Options.Primary;
                    // Removes the currently shown scroll view, whichever tab it belongs to.
                    g_Main.Children.RemoveAt(g_Main.Children.Count - 1);
                    g_Main.Children.Add(sv_Stats, 0, 1);
                })
            });
            // Switches to Answers in the same way, then fetches the answers again on every tap.
            fl_FilterAnswers.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // The swap happens before the fetch, so the tab shows its spinner or earlier
                    // rows while the request runs.
                    g_Main.Children.RemoveAt(g_Main.Children.Count - 1);
                    g_Main.Children.Add(sv_Answers, 0, 1);
                    fl_FilterAnswers.TextColor = DataManager.Options.Primary;
                    fl_FilterStats.TextColor = DataManager.Options.Secondary;
                    try
                    {
                        // The request runs on a worker task, and .Result makes the tap handler
                        // wait for it. The second tuple item holds the deserialized list. If it
                        // throws, the catch shows a fault message and leaves l_CourseAnswers and
                        // the displayed rows as they were.
                        var al_Users = Task.Run(async () => await dataManager.api.CallApiAsync<List<MultiUsersAnswersQuery>>($"/v1/stats/MultiUserCourseAnswers?ProductId={cs_CourseStat.ProductId}")).Result;
                        l_CourseAnswers = al_Users.Item2;
                        // Queued on the main thread, so DrawAnswers runs after this handler
                        // returns.
                        Device.BeginInvokeOnMainThread(() => DrawAnswers());
                    }
                    catch { dataManager.APIFaultMessage("stats/MultiUserCourseAnswers"); }
                })
            });
            sl_FilterList.Children.Add(fl_FilterAnswers);
            // Thin separator added to row 0 and pinned to its bottom edge under the tab labels. It
            // must be added before sv_Stats so that the scroll view stays the last child.
            g_Main.Children.Add(new BoxView { BackgroundColor = Color.LightGray, HeightRequest = 1, VerticalOptions = LayoutOptions.End, HorizontalOptions = LayoutOptions.FillAndExpand, Margin = 0 });
            g_Stats = new Grid
            {
                Padding = new Thickness(10, 5),
                RowSpacing = 10,
            };
            // Two auto-sized rows, one for the time comparison and one for the stat list.
            g_Stats.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_Stats.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            if (awaitingAuthority)
            {
                // Third row, used only by the reset button.
                g_Stats.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            }
            if (awaitingAuthority)
            {
                var btn_ResetCourse = new BackgroundButton
                {
                    IsEnabled = true,
                    FontFamily = this.DataManager.Options.TextFamily,
                    FontSize = this.DataManager.Options.LargeTextSize,
                    Text = "Reset Course",
                    BackgroundColor = this.DataManager.Options.ButtonBackground,
                    TextColor = this.DataManager.Options.ButtonText,
                    FontAttributes = FontAttributes.Bold,
                    CornerRadius = this.DataManager.Options.MainButtonBorders,
                    AutomationId = "sts_inddet_ResetButton"
                };
                // This handler is created before ai_Loading is assigned below. It reads the field
                // only when clicked, by which time the spinner exists.
                btn_ResetCourse.Clicked += async (sender, e) =>
                {
                 // Logs the button press through DataManager before anything else happens.
                 DataManager.RecordActivity((int)ActionType.Other, "Reset - Reset Course Button");
                    // Disabled before the request is sent; nothing in this handler enables it
                    // again.
                    btn_ResetCourse.IsEnabled = false;
                    ai_Loading.IsRunning = true;
                    ai_Loading.IsVisible = true;
                    // The Scorm query flag is true when a used product with the same ProductId has
                    // a non-null SCORM launch URL.
                    var pu_Scorm = DataManager.l_ProductsUsed.FirstOrDefault(f => f.ProductId == StatInfo.ProductId && f.ScormLaunchUrl != null);
                    try
                    {
                        // POST request. Item1 is the request outcome and Item2 is the server's
                        // boolean answer; both must be true for the reset to count as a success.
                        var al_Users = await Task.Run(async () => await DataManager.api.CallApiAsync<bool>($"/v1/stats/ResetFailedCourse?MultiUserId={StatInfo.MultiUserId}&ProductId={StatInfo.ProductId}&Scorm={pu_Scorm != null}&CustomCourse={StatInfo.CustomCourse}", RequestMethod.POST));
                        if (al_Users.Item1 && al_Users.Item2)
                        {
                            // The CourseReset change and the spinner updates are queued on the
                            // main thread, and the alert is not awaited there.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                // Setting the flag on the shared CourseStat object lets other
                                // views holding the same object see that the course was reset.
                                cs_CourseStat.CourseReset = 1;
                                DisplayAlert("Success", "This course has been reset. NB. Stats can take approx 2 hours to update", "OK");
                                ai_Loading.IsRunning = false;
                                ai_Loading.IsVisible = false;
                            });
                        }
                        else
                        {
                            // Any false result ends here. The spinner stops only after the user
                            // closes the alert, because the alert is awaited.
                            await DisplayAlert("Oops", $"Something went wrong", "OK");
                            ai_Loading.IsRunning = false;
                            ai_Loading.IsVisible = false;
                        }
                    }
                    catch { DataManager.APIFaultMessage("Stats/ResetFailedCourse"); ai_Loading.IsRunning = false; ai_Loading.IsVisible = false; }
                };
                // Column 0, row 2: the row added only when the button is shown.
                g_Stats.Children.Add(btn_ResetCourse, 0, 2);


                // Added without a position, so it sits in row 0, column 0, over the time
                // comparison.
                ai_Loading = new ActivityIndicator { Color = this.DataManager.Options.ActivityIndicatorColor, IsVisible = false, IsRunning = false, WidthRequest = 30, HeightRequest = 30, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
                g_Stats.Children.Add(ai_Loading);
            }
            // Stats is the tab shown first, so sv_Stats becomes the last child of g_Main.
            sv_Stats.Content = g_Stats;
            g_Main.Children.Add(sv_Stats, 0, 1);
            // Replaces the StackLayout created by the field initializer before it is placed in
            // sv_Answers.
            sl_Answers = new StackLayout
            {
                Padding = new Thickness(5),
                Spacing = 10
            };
            // Spinner shown on the Answers tab until DrawAnswers clears the stack.
            sl_Answers.Children.Add(new ActivityIndicator
            {
                Color = this.DataManager.Options.ActivityIndicatorColor,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                IsRunning = true,
                Margin = new Thickness(0, 30)
            });
            sv_Answers.Content = sl_Answers;
            // The page shows its tabs before the summary request starts below.
            Content = g_Main;
            // The summary is requested only for a signed-in multi-user and a positive ProductId;
            // otherwise the Stats tab is drawn with no summary.
            if (DataManager.MultiUser != null && cs_CourseStat.ProductId > 0)
            {
                try
                {

                    // Blocks the constructor until the summary request finishes or throws.
                    var al_Users = Task.Run(async () => await DataManager.api.CallApiAsync<List<HTMLConsoleStatsSummary>>($"/v1/stats/CourseSummary?ProductId={cs_CourseStat.ProductId}")).Result;
                    if (al_Users.Item2 != null)
                    {
                        if (al_Users.Item2.Count > 0)
                        {
                            // Only the first summary in the list is used; a null or empty list
                            // leaves courseSummary null.
                            courseSummary = al_Users.Item2[0];
                        }
                    }
                    // This call is inside the try, so if the request throws, the empty catch skips
                    // drawing. The Stats tab then keeps only what the constructor added.
                    DrawDesignLayout();
                }
                catch
                {
                }
            }

            else
            {
                DrawDesignLayout();
            }
        }
        /// <summary>
        /// Builds the Stats tab on the main thread. It adds a 5-column, 4-row grid that compares
        /// user, company-average and world-average course and exam times as labels and bars, then a
        /// list of five stats from cs_CourseStat. Last, it starts a one-shot timer that animates
        /// the bars. It reads courseSummary and cs_CourseStat and adds to g_Stats, so it must run
        /// after all three are set.
        /// </summary>
        private void DrawDesignLayout()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Width available to each side's bars: the page width minus a fixed 240 units,
                // halved because course bars grow left and exam bars grow right. Example: a page
                // 480 wide gives (480 - 240) / 2 = 120.
                var screenWidth = global::Xamarin.Forms.Application.Current.MainPage.Width;
                screenWidth -= 140 + 40 + 40 + 20;
                screenWidth /= 2; //half screen
                // Columns from left to right: course time values, course bars, 70-unit centre
                // labels, exam bars, exam time values. Rows from top to bottom: headers, user,
                // company average, world average.
                var gr_TimeSummary = new Grid
                {
                    IsClippedToBounds = true,
                    Padding = new Thickness(10, 5),
                    RowSpacing = 10,
                };
                gr_TimeSummary.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70, GridUnitType.Auto) });
                gr_TimeSummary.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                gr_TimeSummary.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70, GridUnitType.Absolute) });
                gr_TimeSummary.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                gr_TimeSummary.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70, GridUnitType.Auto) });

                gr_TimeSummary.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) });
                gr_TimeSummary.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) });
                gr_TimeSummary.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) });
                gr_TimeSummary.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) });

                // Largest of the six times; a bar for this value gets the full screenWidth and the
                // others scale against it. It stays 0 when there is no summary, and the timer then
                // skips the animation.
                double maxValue = 0;
                if(courseSummary != null)
                {
                    maxValue = courseSummary.CourseTime;
                    if (courseSummary.ExamTime > maxValue)
                        maxValue = courseSummary.ExamTime;
                    if (courseSummary.BravatecCourseTime > maxValue)
                        maxValue = courseSummary.BravatecCourseTime;
                    if (courseSummary.BravatecExamTime > maxValue)
                        maxValue = courseSummary.BravatecExamTime;
                    if (courseSummary.CompanyCourseTime > maxValue)
                        maxValue = courseSummary.CompanyCourseTime;
                    if (courseSummary.CompanyExamTime > maxValue)
                        maxValue = courseSummary.CompanyExamTime;
                }
                // The header spans columns 0 and 1, because the right index is exclusive, over the
                // course values and bars; "Exam Time" spans columns 3 and 4 in the same way.
                gr_TimeSummary.Children.Add(new FontLabel { Text = "Course Time", TextColor = DataManager.Options.Secondary, FontFamily = DataManager.Options.TextFamilyBold, FontSize = DataManager.Options.SecondaryTextSize, HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center }, 0, 2, 0, 1);
                gr_TimeSummary.Children.Add(new FontLabel { Text = "Exam Time", TextColor = DataManager.Options.Secondary, FontFamily = DataManager.Options.TextFamilyBold, FontSize = DataManager.Options.SecondaryTextSize, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center }, 3, 5, 0, 1);

                // The same conversion is repeated for all six times. The value is rounded to 2
                // places and the digits after the last "." are taken as hundredths of a minute,
                // then scaled to sixtieths. Example: 12.75 becomes "12.75", then 75 * 60 / 100 =
                // 45, giving "12.45". 12.5 becomes "12.50", then 50 * 60 / 100 = 30, giving "12.30".
                // A whole number such as 12 becomes "12.00". When the digits parse to 0, the
                // text is left as it was.
                var courseUserString = "";
                if (courseSummary != null)
                {
                    // Rounding can carry into the whole part: 12.995 becomes "13.00" and keeps
                    // ".00". The largest minute part, ".99", maps to 99 * 60 / 100 = 59.4, rounded
                    // to 59.
                    courseUserString = Math.Round(courseSummary.CourseTime, 2, MidpointRounding.AwayFromZero).ToString("0.00");
                    var decimalPart = courseUserString.Substring(courseUserString.LastIndexOf(".", StringComparison.CurrentCulture) + 1);
                    if (courseUserString.Contains("."))
                    {
                        double decimalAsInt = 0;
                        double.TryParse(decimalPart, out decimalAsInt);
                        double finalDecimal = 0;
                        if(decimalAsInt > 0)
                        {
                            finalDecimal = Math.Round(decimalAsInt * 60 / 100, 0, MidpointRounding.AwayFromZero);
                            courseUserString = courseUserString.Substring(0, courseUserString.LastIndexOf(".", StringComparison.CurrentCulture)) + "." + finalDecimal.ToString("00");
                        }                        
                    }
                    else
                    {
                        courseUserString += ".00";
                    }
                }
                // User course time, in row 1, column 0.
                gr_TimeSummary.Children.Add(new FontLabel { Text = courseUserString, TextColor = DataManager.Options.Secondary, FontFamily = DataManager.Options.TextFamily, FontSize = DataManager.Options.PrimaryTextSize, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center }, 0, 1);
                // Starts 1 unit wide and 30 high at the right edge of column 1; the timer
                // stretches it leftwards.
                var bv_CourseTimeUser = new BoxView { HeightRequest = 30, WidthRequest = 1, HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center, BackgroundColor = DataManager.Options.Primary };
                gr_TimeSummary.Children.Add(bv_CourseTimeUser, 1, 1);
                // The centre column holds the row name for each comparison row.
                gr_TimeSummary.Children.Add(new FontLabel { Text = "User", TextColor = DataManager.Options.Secondary, FontFamily = DataManager.Options.TextFamily, FontSize = DataManager.Options.PrimaryTextSize, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, HorizontalTextAlignment=TextAlignment.Center}, 2, 1);
                // Exam bar at the left edge of column 3; the timer stretches it rightwards.
                var bv_CourseExamUser = new BoxView { HeightRequest = 30, WidthRequest = 1, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center, BackgroundColor = DataManager.Options.Primary };
                gr_TimeSummary.Children.Add(bv_CourseExamUser, 3, 1);
                var courseExamUserString = "";
                if (courseSummary != null)
                {
                    courseExamUserString = Math.Round(courseSummary.ExamTime, 2, MidpointRounding.AwayFromZero).ToString("0.00");
                    var decimalPart = courseExamUserString.Substring(courseExamUserString.LastIndexOf(".", StringComparison.CurrentCulture) + 1);
                    if (courseExamUserString.Contains("."))
                    {
                        double decimalAsInt = 0;
                        double.TryParse(decimalPart, out decimalAsInt);
                        double finalDecimal = 0;
                        if (decimalAsInt > 0)
                        {
                            finalDecimal = Math.Round(decimalAsInt * 60 / 100, 0, MidpointRounding.AwayFromZero);
                            courseExamUserString = courseExamUserString.Substring(0, courseExamUserString.LastIndexOf(".", StringComparison.CurrentCulture)) + "." + finalDecimal.ToString("00");
                        }
                    }
                    else
                    {
                        courseExamUserString += ".00";
                    }
                }
                // User exam time, in row 1, column 4.
                gr_TimeSummary.Children.Add(new FontLabel { Text = courseExamUserString, TextColor = DataManager.Options.Secondary, FontFamily = DataManager.Options.TextFamily, FontSize = DataManager.Options.PrimaryTextSize, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center }, 4, 1);


                var companyCourseString = "";
                if (courseSummary != null)
                {
                    companyCourseString = Math.Round(courseSummary.CompanyCourseTime, 2, MidpointRounding.AwayFromZero).ToString("0.00");
                    var decimalPart = companyCourseString.Substring(companyCourseString.LastIndexOf(".", StringComparison.CurrentCulture) + 1);
                    if (companyCourseString.Contains("."))
                    {
                        double decimalAsInt = 0;
                        double.TryParse(decimalPart, out decimalAsInt);
                        double finalDecimal = 0;
                        if (decimalAsInt > 0)
                        {
                            finalDecimal = Math.Round(decimalAsInt * 60 / 100, 0, MidpointRounding.AwayFromZero);
                            companyCourseString = companyCourseString.Substring(0, companyCourseString.LastIndexOf(".", StringComparison.CurrentCulture)) + "." + finalDecimal.ToString("00");
                        }
                    }
                    else
                    {
                        companyCourseString += ".00";
                    }
                }
                // Company-average course time, in row 2; the company exam value goes in column 4
                // of the same row.
                gr_TimeSummary.Children.Add(new FontLabel { Text = companyCourseString, TextColor = DataManager.Options.Secondary, FontFamily = DataManager.Options.TextFamily, FontSize = DataManager.Options.PrimaryTextSize, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center }, 0, 2);
                var bv_CourseTimeCompany = new BoxView { HeightRequest = 30, WidthRequest = 1, HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center, BackgroundColor = DataManager.Options.Primary };
                gr_TimeSummary.Children.Add(bv_CourseTimeCompany, 1, 2);
                gr_TimeSummary.Children.Add(new FontLabel { Text = "Company Average", TextColor = DataManager.Options.Secondary, FontFamily = DataManager.Options.TextFamily, FontSize = DataManager.Options.PrimaryTextSize, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, HorizontalTextAlignment=TextAlignment.Center }, 2, 2);
                var bv_CourseExamCompany = new BoxView { HeightRequest = 30, WidthRequest = 1, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center, BackgroundColor = DataManager.Options.Primary };
                gr_TimeSummary.Children.Add(bv_CourseExamCompany, 3, 2);
                var companyExamString = "";
                if (courseSummary != null)
                {
                    companyExamString = Math.Round(courseSummary.CompanyExamTime, 2, MidpointRounding.AwayFromZero).ToString("0.00");
                    var decimalPart = companyExamString.Substring(companyExamString.LastIndexOf(".", StringComparison.CurrentCulture) + 1);
                    if (companyExamString.Contains("."))
                    {
                        double decimalAsInt = 0;
                        double.TryParse(decimalPart, out decimalAsInt);
                        double finalDecimal = 0;
                        if (decimalAsInt > 0)
                        {
                            finalDecimal = Math.Round(decimalAsInt * 60 / 100, 0, MidpointRounding.AwayFromZero);
                            companyExamString = companyExamString.Substring(0, companyExamString.LastIndexOf(".", StringComparison.CurrentCulture)) + "." + finalDecimal.ToString("00");
                        }
                    }
                    else
                    {
                        companyExamString += ".00";
                    }
                }
                gr_TimeSummary.Children.Add(new FontLabel { Text = companyExamString, TextColor = DataManager.Options.Secondary, FontFamily = DataManager.Options.TextFamily, FontSize = DataManager.Options.PrimaryTextSize, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center }, 4, 2);

                var worldCourseString = "";
                if (courseSummary != null)
                {
                    worldCourseString = Math.Round(courseSummary.BravatecCourseTime, 2, MidpointRounding.AwayFromZero).ToString("0.00");
                    var decimalPart = worldCourseString.Substring(worldCourseString.LastIndexOf(".", StringComparison.CurrentCulture) + 1);
                    if (worldCourseString.Contains("."))
                    {
                        double decimalAsInt = 0;
                        double.TryParse(decimalPart, out decimalAsInt);
                        double finalDecimal = 0;
                        if (decimalAsInt > 0)
                        {
                            finalDecimal = Math.Round(decimalAsInt * 60 / 100, 0, MidpointRounding.AwayFromZero);
                            worldCourseString = worldCourseString.Substring(0, worldCourseString.LastIndexOf(".", StringComparison.CurrentCulture)) + "." + finalDecimal.ToString("00");
                        }
                    }
                    else
                    {
                        worldCourseString += ".00";
                    }
                }
                // World-average course time, in row 3, built from the summary's world course time.
                gr_TimeSummary.Children.Add(new FontLabel { Text = worldCourseString, TextColor = DataManager.Options.Secondary, FontFamily = DataManager.Options.TextFamily, FontSize = DataManager.Options.PrimaryTextSize, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center }, 0, 3);
                var bv_CourseTimeWorld = new BoxView { HeightRequest = 30, WidthRequest = 1, HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center, BackgroundColor = DataManager.Options.Primary };
                gr_TimeSummary.Children.Add(bv_CourseTimeWorld, 1, 3);
                gr_TimeSummary.Children.Add(new FontLabel { Text = "World Average", TextColor = DataManager.Options.Secondary, FontFamily = DataManager.Options.TextFamily, FontSize = DataManager.Options.PrimaryTextSize, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, HorizontalTextAlignment=TextAlignment.Center }, 2, 3);
                var bv_CourseExamWorld = new BoxView { HeightRequest = 30, WidthRequest = 1, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center, BackgroundColor = DataManager.Options.Primary };
                gr_TimeSummary.Children.Add(bv_CourseExamWorld, 3, 3);
                var worldExamString = "";
                if (courseSummary != null)
                {
                    worldExamString = Math.Round(courseSummary.BravatecExamTime, 2, MidpointRounding.AwayFromZero).ToString("0.00");
                    var decimalPart = worldExamString.Substring(worldExamString.LastIndexOf(".", StringComparison.CurrentCulture) + 1);
                    if (worldExamString.Contains("."))
                    {
                        double decimalAsInt = 0;
                        double.TryParse(decimalPart, out decimalAsInt);
                        double finalDecimal = 0;
                        if (decimalAsInt > 0)
                        {
                            finalDecimal = Math.Round(decimalAsInt * 60 / 100, 0, MidpointRounding.AwayFromZero);
                            worldExamString = worldExamString.Substring(0, worldExamString.LastIndexOf(".", StringComparison.CurrentCulture)) + "." + finalDecimal.ToString("00");
                        }
                    }
                    else
                    {
                        worldExamString += ".00";
                    }
                }
                gr_TimeSummary.Children.Add(new FontLabel { Text = worldExamString, TextColor = DataManager.Options.Secondary, FontFamily = DataManager.Options.TextFamily, FontSize = DataManager.Options.PrimaryTextSize, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center }, 4, 3);

                // Added without a position, so the time grid fills row 0 of g_Stats.
                g_Stats.Children.Add(gr_TimeSummary);
                // Separator pinned to the top of row 1, between the time grid and the stat list.
                g_Stats.Children.Add(new BoxView { BackgroundColor = Color.LightGray, HeightRequest = 1, VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.FillAndExpand, Margin = 0 }, 0, 1);
                // Holds one horizontal row per stat name, laid out as name, "-", value.
                var sl_StatList = new StackLayout
                {
                    Padding = new Thickness(0, 15, 0, 0),
                };



                // Each name picks its value in the switch below; a name with no case shows an
                // empty value.
                List<string> sl_Stats = new List<string>() { "Course Progress", "Last Accessed", "Correct Answers", "Course Time", "Exam Time" };

                foreach (var item in sl_Stats)
                {
                    var gr_Layout = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Padding = 10,
                        Spacing = 10,
                        HorizontalOptions = LayoutOptions.Center
                    };
                    gr_Layout.Children.Add(new FontLabel { Text = item, TextColor = DataManager.Options.DarkText, FontFamily = DataManager.Options.TextFamily, FontSize = DataManager.Options.PrimaryTextSize, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center });
                    gr_Layout.Children.Add(new FontLabel { Text = "-", TextColor = DataManager.Options.DarkText, FontFamily = DataManager.Options.TextFamily, FontSize = DataManager.Options.PrimaryTextSize, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center });
                    var sl_Value = "";
                    switch (item)
                    {
                        case "Course Progress":
                            if (cs_CourseStat.PercentPagesComplete != null)
                            {
                                // Rounded to a whole percent, away from zero: 49.5 shows "50%". A
                                // null value leaves the text empty.
                                sl_Value = Math.Round(cs_CourseStat.PercentPagesComplete.Value, 0, MidpointRounding.AwayFromZero).ToString() + "%";
                            }
                            break;
                        case "Last Accessed":
                            if (cs_CourseStat.ActionDate != null)
                            {
                                // Shown as day/month/two-digit year; a null date shows "N/A"
                                // instead of an empty value.
                                sl_Value = ((DateTime)cs_CourseStat.ActionDate).ToString("dd/MM/yy");
                            }
                            else
                            {
                                sl_Value = "N/A";
                            }
                            break;
                        case "Correct Answers":
                            if (cs_CourseStat.PercentQuestionsCorrect != null)
                            {
                                // Two decimals: 66.666 shows "66.67%".
                                sl_Value = Math.Round(cs_CourseStat.PercentQuestionsCorrect.Value, 2, MidpointRounding.AwayFromZero).ToString() + "%";
                            }
                            break;
                        case "Course Time":
                            if (cs_CourseStat.CourseTime != null)
                            {
                                // Whole minutes, rounded away from zero: 12.5 shows "13 minutes".
                                // Exam Time below follows the same rule.
                                sl_Value = Math.Round(cs_CourseStat.CourseTime.Value, 0, MidpointRounding.AwayFromZero).ToString() + " minutes";
                            }
                            break;
                        case "Exam Time":
                            if (cs_CourseStat.ExamTime != null)
                            {
                                sl_Value = Math.Round(cs_CourseStat.ExamTime.Value, 0, MidpointRounding.AwayFromZero).ToString() + " minutes";
                            }
                            break;
                        default:
                            break;
                    }

                    // Value label, added as the third child after the name and the dash.
                    gr_Layout.Children.Add(new FontLabel { Text = sl_Value, TextColor = DataManager.Options.DarkText, FontFamily = DataManager.Options.TextFamily, FontSize = DataManager.Options.PrimaryTextSize, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center });
                    sl_StatList.Children.Add(gr_Layout);
                    g_Stats.Children.Add(sl_StatList, 0, 1);
                }

                // Runs once, half a second after this layout is queued, because the callback
                // returns false. Bars are animated only when there is a summary and a nonzero
                // maximum.
                Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
                {
                    if(maxValue > 0 && courseSummary != null)
                    {
                        // Target bar width is proportional to the time: screenWidth / maxValue *
                        // time. Example: screenWidth 120, maxValue 60 and CourseTime 30 give 60.
                        var courseTimeUserWidth = screenWidth / maxValue * courseSummary.CourseTime;
                        // RelScaleTo scales both axes, so the height is divided by the width
                        // first. Scaling then widens the 1-unit box toward the target while
                        // bringing the height back to about 30. Example: 30 / 60 gives 0.5 before
                        // scaling.
                        bv_CourseTimeUser.HeightRequest = bv_CourseTimeUser.HeightRequest / courseTimeUserWidth;
                        // Scaling grows the box from its centre. Shifting it left by half the
                        // width keeps it at the column's right edge so the bar extends leftwards;
                        // a width of 60 gives -30.
                        bv_CourseTimeUser.TranslationX = -courseTimeUserWidth / 2;
                        // Adds the width to the current Scale over 500 ms with a cubic ease-out.
                        bv_CourseTimeUser.RelScaleTo(courseTimeUserWidth, 500, Easing.CubicOut);

                        var courseExamUserWidth = screenWidth / maxValue * courseSummary.ExamTime;
                        bv_CourseExamUser.HeightRequest = bv_CourseExamUser.HeightRequest / courseExamUserWidth;
                        // Exam bars are shifted right by half their width so they grow away from
                        // the centre column.
                        bv_CourseExamUser.TranslationX = courseExamUserWidth / 2;
                        bv_CourseExamUser.RelScaleTo(courseExamUserWidth, 500, Easing.CubicOut);

                        var courseTimeCompanyWidth = screenWidth / maxValue * courseSummary.CompanyCourseTime;
                        bv_CourseTimeCompany.HeightRequest = bv_CourseTimeCompany.HeightRequest / courseTimeCompanyWidth;
                        bv_CourseTimeCompany.TranslationX = -courseTimeCompanyWidth / 2;
                        bv_CourseTimeCompany.RelScaleTo(courseTimeCompanyWidth, 500, Easing.CubicOut);

                        var courseExamCompanyWidth = screenWidth / maxValue * courseSummary.CompanyExamTime;
                        bv_CourseExamCompany.HeightRequest = bv_CourseExamCompany.HeightRequest / courseExamCompanyWidth;
                        bv_CourseExamCompany.TranslationX = courseExamCompanyWidth / 2;
                        bv_CourseExamCompany.RelScaleTo(courseExamCompanyWidth, 500, Easing.CubicOut);

                        // World-average bars follow the same steps. On the exam bar the
                        // translation is set before the height change, which gives the same result
                        // because neither value reads the other.
                        var courseTimeWorldWidth = screenWidth / maxValue * courseSummary.BravatecCourseTime;
                        bv_CourseTimeWorld.HeightRequest = bv_CourseTimeWorld.HeightRequest / courseTimeWorldWidth;
                        bv_CourseTimeWorld.TranslationX = -courseTimeWorldWidth / 2;
                        bv_CourseTimeWorld.RelScaleTo(courseTimeWorldWidth, 500, Easing.CubicOut);

                        var courseExamWorldWidth = screenWidth / maxValue * courseSummary.BravatecExamTime;
                        bv_CourseExamWorld.TranslationX = courseExamWorldWidth / 2;
                        bv_CourseExamWorld.HeightRequest = bv_CourseExamWorld.HeightRequest / courseExamWorldWidth;
                        bv_CourseExamWorld.RelScaleTo(courseExamWorldWidth, 500, Easing.CubicOut);
                    }
                    return false;
                });
            });
        }
        /// <summary>
        /// Fills the Answers tab from l_CourseAnswers: one grid per question with a tick or fail
        /// icon, "Reference - Question" on the first line and the recorded answer below, each
        /// followed by a separator. It runs on the main thread, queued by the Answers tab handler
        /// after each fetch.
        /// </summary>
        private void DrawAnswers()
        {
            // Clearing first removes the loading spinner and any rows from an earlier tap.
            sl_Answers.Children.Clear();
            // Keeps one answer per Reference, the last one in list order, and stores the result
            // back in the field. Example: two entries for "Q3" keep the second.
            l_CourseAnswers = l_CourseAnswers.GroupBy(g => g.Reference).Select(s => s.Last()).ToList();
            // Rows are shown sorted by Reference.
            foreach (var item in l_CourseAnswers.OrderBy(o => o.Reference))
            {
                var gr_Answer = new Grid();
                // Column 0 is a fixed 50 units for the icon; column 1 takes the rest for the text.
                gr_Answer.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Absolute) });
                gr_Answer.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                gr_Answer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                gr_Answer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                // Added without a position, so the icon sits in row 0, column 0. IsCorrect selects
                // the tick image; otherwise the failed-course image is shown.
                gr_Answer.Children.Add(new CachedImageExtended
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    DownsampleToViewSize = true,
                    HeightRequest = 30,
                    WidthRequest = 30,
                    Margin = 5,
                    Aspect = Aspect.AspectFit,
                    Source = ((item.IsCorrect) ? ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.tick2.png") : ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.FailedCourseIcon.png"))
                });
                gr_Answer.Children.Add(new FontLabel { Text = item.Reference + " - " + item.Question, TextColor = DataManager.Options.DarkText, FontFamily = DataManager.Options.TextFamily, FontSize = DataManager.Options.PrimaryTextSize, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center }, 1, 0);
                // The recorded answer text, in grey, below the question in row 1.
                gr_Answer.Children.Add(new FontLabel { Text = item.Value, TextColor = DataManager.Options.DarkGrey, FontFamily = DataManager.Options.TextFamily, FontSize = DataManager.Options.PrimaryTextSize, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center }, 1, 1);

                sl_Answers.Children.Add(gr_Answer);
                sl_Answers.Children.Add(new BoxView { BackgroundColor = Color.LightGray, HeightRequest = 1, VerticalOptions = LayoutOptions.End, HorizontalOptions = LayoutOptions.FillAndExpand, Margin = 0 });
            }
            // An empty list leaves no children after the clear, so a "No Answers" message replaces
            // the spinner.
            if (sl_Answers.Children.Count == 0)
            {
                sl_Answers.Children.Add(new FontLabel { Text = "No Answers", TextColor = DataManager.Options.DarkText, FontFamily = DataManager.Options.TextFamily, FontSize = DataManager.Options.SecondaryTextSize, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, Margin = new Thickness(0, 40, 0, 0) });
            }
        }
        /// <summary>
        /// Repeats the success branch of the reset handler in a method with the AsyncCallback
        /// signature. The try covers only the queuing of the work; the queued lambda runs later on
        /// the main thread, outside it. ai_Loading must be non-null, which holds only when the
        /// reset button was shown.
        /// </summary>
        private void CourseResetCompleted(IAsyncResult result)
        {
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    cs_CourseStat.CourseReset = 1;
                    DisplayAlert("Success", "This course has been reset. NB. Stats can take approx 2 hours to update", "OK");
                    ai_Loading.IsRunning = false;
                    ai_Loading.IsVisible = false;
                });
            }
            catch (Exception ex)
            {
                DataManager.GenericFaultHandling(ex);
            }
        }
    }
}
