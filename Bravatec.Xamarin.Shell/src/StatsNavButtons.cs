/*
 * Builds a horizontal, scrollable strip of stats tabs. "My Stats" and "Timeline" always appear,
 * and "Descendants" and "Employees" appear only when HasDescendants is true. The current page's
 * tab gets the active colour and no tap handler. Each other tab fades, records a button-tap
 * activity, then tells the stats carousel to switch pages. The constructor ends by scheduling a
 * one-off scroll. Later calls to DelayedScrollIntoView with the real device width schedule
 * another, which scrolls the strip's right end into view when Employees or Descendants is current.
 */
using Bravatec.Xamarin.Forms;
using System;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class StatsNavButtons : ScrollView
    {
        // COMPONENTS ----------------------------
        private StatsPage sp_CurrentPage;
        /// <summary>
        /// The tab container; its laid-out Width backs StatNavButtonsWidth and is the basis for the
        /// scroll offset in ScrollIntoView.
        /// </summary>
        private StackLayout sl;
        /// <summary>
        /// Width that ScrollIntoView subtracts from the strip width; it stays 0 until
        /// DelayedScrollIntoView sets it.
        /// </summary>
        private double d_DeviceWidth;
        private Stats s_ParentPage;
        /// <summary>
        /// Kept as a field so that ChangeMyStatsLabel can replace the first tab's text after
        /// construction.
        /// </summary>
        private FontLabel fl_NameLabel;
        internal double StatNavButtonsWidth { get => sl.Width; }

        /// <summary>
        /// Instantiates and populates the page
        /// </summary>
        public StatsNavButtons(DataManager DataManager, Stats StatsCarousel, StatsPage CurrentPage)
        {
            s_ParentPage = StatsCarousel;
            sp_CurrentPage = CurrentPage;

            // Buttons
            BackgroundColor = DataManager.Options.PageBackground;
            Padding = 0;
            HeightRequest = 50;
            Orientation = ScrollOrientation.Horizontal;
            sl = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Start, Margin = new Thickness(10, 5, 5, 5), Spacing = 6 };
            // A page background image overrides the PageBackground colour set above, so the image
            // shows through the strip.
            if (DataManager.Options.PageBackgroundImageSource != null) { BackgroundColor = Color.Transparent; }
            Content = sl;
            Grid g_IndStatsBtn = new Grid { Padding = new Thickness(15, 5), BackgroundColor = Color.Transparent, AutomationId = "sts_IndividualStats" };
            // The active tab uses AltPrimary, which is the same as Primary when the two match.
            // Inactive tabs use Secondary.
            g_IndStatsBtn.Children.Add(fl_NameLabel = new FontLabel { HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, FontSize = DataManager.Options.LargeTextSize, TextColor = CurrentPage == StatsPage.MyStats ? (DataManager.Options.Primary == DataManager.Options.AltPrimary ? DataManager.Options.Primary : DataManager.Options.AltPrimary) : DataManager.Options.Secondary, Text = "My Stats", FontFamily = DataManager.Options.TextFamilyBold });
            // A "My Stats" entry in StatsTitles overrides the label text; if StatsTitles is null
            // or lacks that key, the default stays.
            fl_NameLabel.Text = DataManager.Options.StatsTitles != null && DataManager.Options.StatsTitles.Keys.Contains("My Stats") ? DataManager.Options.StatsTitles["My Stats"] : "My Stats";
            sl.Children.Add(g_IndStatsBtn);
            // The active tab gets no recognizer, so tapping the current page neither logs activity
            // nor switches.
            if (CurrentPage != StatsPage.MyStats)
            {
                g_IndStatsBtn.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() =>
                    {
                        // BUTTON ANIMATION
                        g_IndStatsBtn.Opacity = 0.5;
                        // FadeTo is not awaited, so logging and switching happen right away while
                        // the tab returns from 0.5 to full opacity over 250 ms.
                        g_IndStatsBtn.FadeTo(1.0, 250);

                        // The tap is logged before the switch; the string is the activity's
                        // description.
                        DataManager.RecordActivity(API.Models.User.Activities.ActiveButtonTaps, "Stats - Nav Button - My Stats");
                        StatsCarousel.SwitchPage(StatsPage.MyStats);
                    })
                });
            }

            // Timeline
            Grid g_TrainingRecordBtn = new Grid { Padding = new Thickness(15, 5), BackgroundColor = Color.Transparent, AutomationId = "sts_Timeline"  };
            // Timeline's text is fixed and is not looked up in StatsTitles.
            g_TrainingRecordBtn.Children.Add(new FontLabel { HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, FontSize = DataManager.Options.LargeTextSize, TextColor = CurrentPage == StatsPage.Timeline ? (DataManager.Options.Primary == DataManager.Options.AltPrimary ? DataManager.Options.Primary : DataManager.Options.AltPrimary) : DataManager.Options.Secondary, Text = "Timeline", FontFamily = DataManager.Options.TextFamilyBold });
            sl.Children.Add(g_TrainingRecordBtn);
            if (CurrentPage != StatsPage.Timeline)
            {
                g_TrainingRecordBtn.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() =>
                    {
                        // BUTTON ANIMATION
                        g_TrainingRecordBtn.Opacity = 0.5;
                        g_TrainingRecordBtn.FadeTo(1.0, 250);

                        DataManager.RecordActivity(API.Models.User.Activities.ActiveButtonTaps, "Stats - Nav Button - Timeline");
                        StatsCarousel.SwitchPage(StatsPage.Timeline);
                    })
                });
            }

            // Descendants V2
            if (DataManager.MultiUser.HasDescendants.HasValue) { 
                if (DataManager.MultiUser.HasDescendants.Value) { 
                    Grid g_DescStatsBtn = new Grid { Padding = new Thickness(15, 5), BackgroundColor = Color.Transparent, AutomationId = "sts_DescendantsStatsV2" };
                    g_DescStatsBtn.Children.Add(new FontLabel { HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, FontSize = DataManager.Options.LargeTextSize, TextColor = CurrentPage == StatsPage.DescStats ? (DataManager.Options.Primary == DataManager.Options.AltPrimary ? DataManager.Options.Primary : DataManager.Options.AltPrimary) : DataManager.Options.Secondary, Text = "Descendants", FontFamily = DataManager.Options.TextFamilyBold });
                    // Descendants is added before Employees, so Employees is the rightmost tab,
                    // the one ScrollIntoView brings into view.
                    sl.Children.Add(g_DescStatsBtn);
                    if (CurrentPage != StatsPage.DescStats)
                    {
                        g_DescStatsBtn.GestureRecognizers.Add(new TapGestureRecognizer
                        {
                            Command = new Command(() =>
                            {
                                // BUTTON ANIMATION
                                g_DescStatsBtn.Opacity = 0.5;
                                g_DescStatsBtn.FadeTo(1.0, 250);

                                DataManager.RecordActivity(API.Models.User.Activities.ActiveButtonTaps, "Stats - Nav Button - Desc Stats");
                                StatsCarousel.SwitchPage(StatsPage.DescStats);
                            })
                        });
                    }

                    // Employees
                    Grid g_HierarchyBtn = new Grid { Padding = new Thickness(15, 5), BackgroundColor = Color.Transparent, AutomationId = "sts_Hierarchy" };
                    g_HierarchyBtn.Children.Add(new FontLabel { HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, FontSize = DataManager.Options.LargeTextSize, TextColor = CurrentPage == StatsPage.Employees ? (DataManager.Options.Primary == DataManager.Options.AltPrimary ? DataManager.Options.Primary : DataManager.Options.AltPrimary) : DataManager.Options.Secondary, Text = "Employees", FontFamily = DataManager.Options.TextFamilyBold });
                    sl.Children.Add(g_HierarchyBtn);
                    if (CurrentPage != StatsPage.Employees)
                    {
                        g_HierarchyBtn.GestureRecognizers.Add(new TapGestureRecognizer
                        {
                            Command = new Command(() =>
                            {
                                // BUTTON ANIMATION
                                g_HierarchyBtn.Opacity = 0.5;
                                g_HierarchyBtn.FadeTo(1.0, 250);

                                DataManager.RecordActivity(API.Models.User.Activities.ActiveButtonTaps, "Stats - Nav Button - Employees");
                                StatsCarousel.SwitchPage(StatsPage.Employees);
                            })
                        });
                    }
                }
            }

            // d_DeviceWidth still holds its default of 0 here, so this scroll uses the whole strip
            // width as its offset. That holds unless DelayedScrollIntoView is called again within
            // half a second: that call updates the shared field, and both timers then read the new
            // value.
            DelayedScrollIntoView(d_DeviceWidth);
        }

        /// <summary>
        /// Overwrites whatever title the constructor chose, including one from StatsTitles. Called
        /// with no argument, it restores "My Stats".
        /// </summary>
        internal void ChangeMyStatsLabel(string Name = "My Stats") 
        {
            fl_NameLabel.Text = Name;
        }

        internal void DelayedScrollIntoView(double DeviceWidth)
        {
            // The field is shared, so a timer that is already pending will also use this newer
            // width when it fires.
            d_DeviceWidth = DeviceWidth;
            // The half-second delay lets sl be laid out before its Width is read; ScrollIntoView
            // returns false, so each timer fires once.
            Device.StartTimer(TimeSpan.FromSeconds(0.5), ScrollIntoView);
        }

        private bool ScrollIntoView()
        {
            // For My Stats and Timeline the strip stays where it is, since those tabs sit at its
            // left end.
            if (sp_CurrentPage == StatsPage.Employees || sp_CurrentPage == StatsPage.DescStats)
            {
                // SCroll to the right place on button tap
                double WidthToScroll = sl.Width - d_DeviceWidth;
                // A strip narrower than the device gives a negative value; clamping it to 0 keeps
                // the strip at its start.
                if (WidthToScroll < 0) { WidthToScroll = 0; }
                ScrollToAsync(WidthToScroll - (sp_CurrentPage == StatsPage.Timeline && WidthToScroll > 50 ? 50 : 0), 0, true);
            }

            return false;
        }
    }
}
