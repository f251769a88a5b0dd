/*
 * Builds a horizontally scrolling header bar of tappable titles for the authorisation checklist
 * pages of a carousel: one title for the user's own checklists and one for staff checklists. Which
 * titles appear depends on MultiUser. The staff title is added only for a user with descendants
 * and AuthorisationAdmin set to 1, and the own-checklists title is left out for the account
 * flagged in the constructor. Tapping a title for a page other than the current one asks the
 * carousel to switch through SwitchToPage. After construction, the owner can call
 * DelayedScrollIntoView so the staff title scrolls into sight when staff is the current page.
 */
using System;

using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class AuthorisationsNavButtons : ScrollView
    {
        /// <summary>
        /// Page shown when the bar was built; ScrollIntoView reads it later to decide whether to
        /// scroll.
        /// </summary>
        private AuthsV2Main.AuthorisationsPages sp_CurrentPage;
        private StackLayout sl_Container;

        /// <summary>
        /// Visible width handed to DelayedScrollIntoView and read by ScrollIntoView when the timer
        /// fires.
        /// </summary>
        private double d_DeviceWidth;

        /// <summary>
        /// Full width of the laid-out titles, which can exceed the screen and is what the bar
        /// scrolls across; it only has a real value once layout has run.
        /// </summary>
        internal double AppraisalNavButtonsWidth
        {
            get
            {
                return sl_Container.Width; 
            }
        }

        /// <summary>
        /// AppCarousel is typed object but must be a VisualElement, because the Width cast below
        /// throws otherwise; page switches only happen when it is an AuthsV2Main.
        /// </summary>
        public AuthorisationsNavButtons(DataManager dataManager, object AppCarousel, AuthsV2Main.AuthorisationsPages CurrentPage)
        {
            sp_CurrentPage = CurrentPage;
            var DeviceWidth = Convert.ToInt32(((VisualElement)AppCarousel).Width);
            BackgroundColor = dataManager.Options.PageBackground;
            Padding = 0;
            HeightRequest = 50;
            Orientation = ScrollOrientation.Horizontal;
            AutomationId = "ath_HeadersScroll";

            // The cast assumes MultiUser is the Bravatec.Xamarin.Forms type; any other
            // implementation throws InvalidCastException.
            var userCanOnlyAdmin = dataManager.MultiUser.MultiId == 692; // users of this account only see staff checklists

                // This stack is the scrolled content, with a 20-unit left margin and 10 units
                // between titles.
                sl_Container = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 10,
                    VerticalOptions = LayoutOptions.Center,
                    HeightRequest = 50,
                    Margin = new Thickness(20,0,0,0)
                };
            Content = sl_Container;

            var g_UserAuthorisationsBtn = new Grid
            {
                Padding = new Thickness(0),
                BackgroundColor = dataManager.Options.PageBackground,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            // The current page's title is coloured AltPrimary and the others Secondary; the text
            // comes from UserTitles["MY CHECKLISTS"] when that key exists, else the built-in
            // default.
            var lb_UserAuthorisationsBtn = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                FontSize = dataManager.Options.LargeTextSize,
                TextColor = CurrentPage == AuthsV2Main.AuthorisationsPages.UserAuthorisations ? (dataManager.Options.Primary == dataManager.Options.AltPrimary ? dataManager.Options.Primary : dataManager.Options.AltPrimary) : dataManager.Options.Secondary,
                FontFamily = dataManager.Options.TextFamilyBold,
                AutomationId = "ath_MyAuthsHeader",
                Text = dataManager.Options.UserTitles != null && dataManager.Options.UserTitles.Keys.Contains("MY CHECKLISTS") ? dataManager.Options.UserTitles["MY CHECKLISTS"] : "My Checklists"
            };
            g_UserAuthorisationsBtn.Children.Add(lb_UserAuthorisationsBtn);
            // For the flagged account the own-checklists title never joins the bar.
            if(!userCanOnlyAdmin)
                sl_Container.Children.Add(g_UserAuthorisationsBtn);
            // Only titles for other pages get a tap handler, so tapping the current page's title
            // does nothing.
            if (CurrentPage != AuthsV2Main.AuthorisationsPages.UserAuthorisations)
            {
                g_UserAuthorisationsBtn.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() =>
                    {
                        // Tap feedback drops the title to half opacity and fades it back over 250
                        // ms; the fade is not awaited, so the page switch is queued at once.
                        g_UserAuthorisationsBtn.Opacity = 0.5;
                        g_UserAuthorisationsBtn.FadeTo(1, 250);
                        Device.BeginInvokeOnMainThread(() => SwitchToPage(AppCarousel, AuthsV2Main.AuthorisationsPages.UserAuthorisations));
                    })
                });
            }
            var g_StaffAuthorisationsBtn = new Grid
            {
                Padding = new Thickness(0),
                BackgroundColor = dataManager.Options.PageBackground,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            // The staff grid is always created, but it gets its label only when HasDescendants is
            // true and AuthorisationAdmin is exactly 1; a null in either counts as no.
            if (dataManager.MultiUser.HasDescendants.HasValue)
            {
                if (dataManager.MultiUser.HasDescendants.Value && dataManager.MultiUser.AuthorisationAdmin.HasValue && 
                    dataManager.MultiUser.AuthorisationAdmin.Value == 1)
                {
                    var lb_StaffAuthorisationsBtn = new Label
                    {
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Center,
                        FontSize = dataManager.Options.LargeTextSize,
                        TextColor = CurrentPage == AuthsV2Main.AuthorisationsPages.StaffAuthorisations ? (dataManager.Options.Primary == dataManager.Options.AltPrimary ? dataManager.Options.Primary : dataManager.Options.AltPrimary) : dataManager.Options.Secondary,
                        FontFamily = dataManager.Options.TextFamilyBold,
                        AutomationId = "ath_StaffAuthsHeader",
                        Text = dataManager.Options.StaffTitles != null && dataManager.Options.StaffTitles.Keys.Contains("STAFF CHECKLISTS") ? dataManager.Options.StaffTitles["STAFF CHECKLISTS"] : "Staff Checklists"
                    };
                    g_StaffAuthorisationsBtn.Children.Add(lb_StaffAuthorisationsBtn);
                   
                }
            }

            //we only want to show these buttons if the current user has staff 
            if (dataManager.MultiUser.HasDescendants.HasValue)
            {
                // The same test decides whether the staff title joins the bar.
                if (dataManager.MultiUser.HasDescendants.Value && dataManager.MultiUser.AuthorisationAdmin.HasValue && 
                    dataManager.MultiUser.AuthorisationAdmin.Value == 1)
                {
                    // For the flagged account the bar ends up with no titles, because the
                    // own-checklists grid was never added and so Remove finds nothing; the
                    // carousel is sent straight to the staff page instead.
                    if (userCanOnlyAdmin)
                    {
                        sl_Container.Children.Remove(g_UserAuthorisationsBtn);
                        Device.BeginInvokeOnMainThread(() => SwitchToPage(AppCarousel, AuthsV2Main.AuthorisationsPages.StaffAuthorisations));
                    }
                    else
                    {
                        sl_Container.Children.Add(g_StaffAuthorisationsBtn);
                    }
                    
                }
            }
            // Like the own-checklists title, the staff title is tappable unless staff is the
            // current page.
            if (CurrentPage != AuthsV2Main.AuthorisationsPages.StaffAuthorisations)
            {
                g_StaffAuthorisationsBtn.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(() =>
                    {
                        g_StaffAuthorisationsBtn.Opacity = 0.5;
                        g_StaffAuthorisationsBtn.FadeTo(1, 250);
                        Device.BeginInvokeOnMainThread(() => SwitchToPage(AppCarousel, AuthsV2Main.AuthorisationsPages.StaffAuthorisations));
                    })
                });
            }
            
            // With a page background image, the stack, both grids and the scroll view itself go
            // transparent so the image shows through.
            if(dataManager.Options.PageBackgroundImageSource != null)
            {
                sl_Container.BackgroundColor = Color.Transparent;
                g_UserAuthorisationsBtn.BackgroundColor = Color.Transparent;
                g_StaffAuthorisationsBtn.BackgroundColor = Color.Transparent;
                this.BackgroundColor = Color.Transparent;
            }

        }
        /// <summary>
        /// Stores the width and runs ScrollIntoView once, half a second later, on the Device timer.
        /// </summary>
        internal void DelayedScrollIntoView(double DeviceWidth)
        {
            d_DeviceWidth = DeviceWidth;
            Device.StartTimer(TimeSpan.FromSeconds(.5), ScrollIntoView);
        }
        /// <summary>
        /// Returning false stops Device.StartTimer from repeating this callback. Only on the staff
        /// page, it scrolls so the right end of the titles meets the right edge: container 500 and
        /// width 360 give 140, while container 300 gives -60, which is clamped to 0. The animated
        /// scroll is not awaited.
        /// </summary>
        private Boolean ScrollIntoView()
        {
            if (sp_CurrentPage == AuthsV2Main.AuthorisationsPages.StaffAuthorisations)
            {
                var ScrollPosition = sl_Container.Width - d_DeviceWidth;
                if (ScrollPosition < 0)
                {
                    ScrollPosition = 0;
                }
                ScrollToAsync(ScrollPosition, 0, true);

            }
            return false;
        }

        /// <summary>
        /// A carousel that is not an AuthsV2Main is ignored without error.
        /// </summary>
        private void SwitchToPage(object carousel, AuthsV2Main.AuthorisationsPages pages)
        {
            if (carousel is AuthsV2Main)
            {
                ((AuthsV2Main)carousel).SwitchPage(pages);
            }
        }
    }
}
