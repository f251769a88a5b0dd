/*
 * Builds a horizontal, scrollable strip of tab labels for the appraisals page. The strip always
 * shows "My appraisals", and shows a team tab only when the user has descendants or the
 * staff-button flag is set. The tab for the current page gets the active colour and no tap
 * handler. Every other tab fades and asks the parent page to switch to its page.
 * DelayedScrollIntoView records a width and, half a second later, scrolls the strip so its right
 * end is in view when the current page is staff appraisals.
 */
using System;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// Navigation buttons for the appraisals page
    /// </summary>
    public class AppraisalsNavButtons : ScrollView
    {
        // COMPONENTS ----------------------------
        private AppraisalsPage.AppraisalsPages sp_CurrentPage;
        /// <summary>
        /// Holds the tab grids; its laid-out Width is what AppraisalNavButtonsWidth reports and
        /// what ScrollIntoView measures against.
        /// </summary>
        private StackLayout sl_Container;

        // VALUES --------------------------------
        private double d_DeviceWidth;
        private AppraisalsPage s_ParentPage;

        // PROPERTIES --------------------------------
        internal double AppraisalNavButtonsWidth { get => sl_Container.Width; }
        /// <summary>
        /// Instantiates and populates the page
        /// </summary>
        public AppraisalsNavButtons(DataManager DataManager, AppraisalsPage AppCarousel, AppraisalsPage.AppraisalsPages CurrentPage)
        {
            s_ParentPage = AppCarousel;
            sp_CurrentPage = CurrentPage;
            int DeviceWidth = Convert.ToInt32(AppCarousel.Width);

            // Buttons
            BackgroundColor = Color.Transparent;
            Padding = 0;
            HeightRequest = 50;
            Orientation = ScrollOrientation.Horizontal;
            AutomationId = "apr_HeadersScroll";
            // The 20-unit left margin and 15-unit spacing set the strip's total width, which
            // ScrollIntoView uses to work out how far to scroll.
            sl_Container = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, Spacing = 15, VerticalOptions = LayoutOptions.Center, HeightRequest = 50, Margin = new Thickness(20, 0, 0, 0) };
            Content = sl_Container;
            Grid g_UserAppraisalsBtn = new Grid { Padding = new Thickness(0), BackgroundColor = Color.Transparent, AutomationId = "apr_MyAppraisalsTab" };
            Label l1;
            // The active tab gets AltPrimary, which is the same as Primary when the two match, and
            // inactive tabs get Secondary. The text set here is only a default that the next line
            // may replace.
            g_UserAppraisalsBtn.Children.Add(l1 = new Label { HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, FontSize = DataManager.Options.LargeTextSize, TextColor = CurrentPage == AppraisalsPage.AppraisalsPages.UserAppraisals ? (DataManager.Options.Primary == DataManager.Options.AltPrimary ? DataManager.Options.Primary : DataManager.Options.AltPrimary) : DataManager.Options.Secondary, Text = "My appraisals", FontFamily = DataManager.Options.TextFamilyBold });
            // A "MY APPRAISALS" entry in UserTitles overrides the label; if UserTitles is null or
            // lacks the key, "My appraisals" stays.
            l1.Text = DataManager.Options.UserTitles != null && DataManager.Options.UserTitles.Keys.Contains("MY APPRAISALS") ? DataManager.Options.UserTitles["MY APPRAISALS"] : "My appraisals";
            sl_Container.Children.Add(g_UserAppraisalsBtn);
            // The active tab gets no recognizer, so tapping the page you are already on does
            // nothing.
            if (CurrentPage != AppraisalsPage.AppraisalsPages.UserAppraisals)
            {
                g_UserAppraisalsBtn.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() =>
                    {
                        // BUTTON ANIMATION
                        g_UserAppraisalsBtn.Opacity = 0.5;
                        // FadeTo is not awaited, so SwitchPage runs at once while the tab animates
                        // from 0.5 back to full opacity over 250 ms.
                        g_UserAppraisalsBtn.FadeTo(1.0, 250);

                        AppCarousel.SwitchPage(AppraisalsPage.AppraisalsPages.UserAppraisals);
                    })
                });
            }

            // Staff Appraisals
            Grid g_StaffAppraialsBtn = new Grid { Padding = new Thickness(0), BackgroundColor = Color.Transparent, AutomationId = "apr_TeamAppraisalsTab" };
            Label l2 = new Label { HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, FontSize = DataManager.Options.LargeTextSize, TextColor = CurrentPage == AppraisalsPage.AppraisalsPages.StaffAppraisals ? (DataManager.Options.Primary == DataManager.Options.AltPrimary ? DataManager.Options.Primary : DataManager.Options.AltPrimary) : DataManager.Options.Secondary, FontFamily = DataManager.Options.TextFamilyBold };
            // HasDescendants is nullable: a null or false value hides the team tab unless
            // ShowStaffAppraisalsButton is true.
            if ((DataManager.MultiUser.HasDescendants.HasValue && DataManager.MultiUser.HasDescendants.Value) || DataManager.MultiUser.ShowStaffAppraisalsButton)
            {
                // A "TEAM APPRAISALS" entry in StaffTitles overrides the text; otherwise the label
                // reads "My team".
                l2.Text = DataManager.Options.StaffTitles != null && DataManager.Options.StaffTitles.Keys.Contains("TEAM APPRAISALS") ? DataManager.Options.StaffTitles["TEAM APPRAISALS"] : "My team";
                g_StaffAppraialsBtn.Children.Add(l2);
                sl_Container.Children.Add(g_StaffAppraialsBtn);
            }
            if (CurrentPage != AppraisalsPage.AppraisalsPages.StaffAppraisals)
            {
                g_StaffAppraialsBtn.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() =>
                    {
                        // BUTTON ANIMATION
                        g_StaffAppraialsBtn.Opacity = 0.5;
                        g_StaffAppraialsBtn.FadeTo(1.0, 250);

                        AppCarousel.SwitchPage(AppraisalsPage.AppraisalsPages.StaffAppraisals);
                    })
                });
            }
        }

        /// <summary>
        /// The half-second delay gives sl_Container time to be laid out, so that its Width is real
        /// when ScrollIntoView reads it.
        /// </summary>
        internal void DelayedScrollIntoView(double DeviceWidth) 
        {
            d_DeviceWidth = DeviceWidth;
            // ScrollIntoView returns false, so this timer fires exactly once.
            Device.StartTimer(TimeSpan.FromSeconds(0.5), ScrollIntoView);
        }

        private bool ScrollIntoView()
        {
            if (sp_CurrentPage == AppraisalsPage.AppraisalsPages.StaffAppraisals) { 
                // SCroll to the right place on button tap
                double WidthToScroll = sl_Container.Width - d_DeviceWidth;
                if (WidthToScroll < 0) { WidthToScroll = 0; }
                // The scroll is animated and not awaited; the timer callback returns before it
                // finishes.
                ScrollToAsync(WidthToScroll, 0, true);
            }

            return false;
        }
    }
}
