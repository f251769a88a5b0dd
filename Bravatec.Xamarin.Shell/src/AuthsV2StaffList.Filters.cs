/*
 * Builds and removes a filter overlay for the authorisation list, laid over the Grid that holds
 * g_Filters. DrawFilterList creates a scrollable panel with a close button. It adds a Status
 * section with one checkbox per status plus a show-all checkbox, and for the staff list a site
 * picker. Every checkbox reports to cb_StateChanged, and the picker stores its choice in s_Site.
 * Tapping close calls CloseFilterScreen, which removes the overlay and redraws whichever list is
 * in use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Bravatec.Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public partial class AuthsV2StaffList : Bravatec.Xamarin.Forms.Menu.MenuContainerPage
    {
        /// <summary>
        /// Builds the whole overlay fresh on each call and adds it to the grid that holds
        /// g_Filters, so it sits above the list until CloseFilterScreen removes it. Initial check
        /// states come from b_Outstanding for the staff list and from l_AuthFilters otherwise.
        /// </summary>
        private void DrawFilterList()
        {
            // Any exception is caught and ignored, so a failure part way through leaves whatever
            // was already added in place with no notice to the user.
            try
            {
                //Create page for the filter screen
                Grid g_Main = (Grid)g_Filters.Parent;

                // The panel has a 60-unit header row and a star row, and the ScrollView wraps it
                // so a long option list can scroll.
                Grid g_FilterScreen = new Grid { Margin = 10, BackgroundColor = Color.White };
                ScrollView sv_FilterScreen = new ScrollView();

                //Filter header
                g_FilterScreen.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60, GridUnitType.Absolute) });
                g_FilterScreen.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                sv_FilterScreen.Content = g_FilterScreen;

                // The title and the close button both go in row 0, column 0; Start and End
                // alignment put them at opposite sides of the header.
                g_FilterScreen.Children.Add(new FontLabel { Text = "Filters", TextColor = DataManager.Options.DarkText, FontSize = DataManager.Options.LargeTextSize, FontFamily = DataManager.Options.TextFamilyBold, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Start });

                Frame fr_Close = new Frame { HeightRequest = 40, WidthRequest = 40, IsClippedToBounds = true, BackgroundColor = Color.LightGray, Padding = 0, HorizontalOptions = LayoutOptions.End, Margin = new Thickness(0, 10, 10, 10), AutomationId = "ath_Stf_CloseFilters" };
                Grid g_Close = new Grid();
                g_Close.Children.Add(new CachedImageExtended { Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.CrossGrey.png"), HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Fill, DownsampleToViewSize = true, HeightRequest = 30, Margin = 10 });
                g_Close.Children.Add(new BoxView { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Transparent });
                fr_Close.Content = g_Close;
                g_FilterScreen.Children.Add(fr_Close);

                // The lambda captures this call's ScrollView and main grid, so closing removes
                // exactly the overlay that was added here.
                fr_Close.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => CloseFilterScreen(sv_FilterScreen, g_Main)) });

                StackLayout sl_FilterOptions = new StackLayout { };

                //Create all the options
                sl_FilterOptions.Children.Add(new FontLabel { Text = "Status", TextColor = DataManager.Options.DarkText, FontSize = DataManager.Options.SecondaryTextSize, FontFamily = DataManager.Options.TextFamilyBold, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Start, Margin = new Thickness(5, 10) });

                // The Show All row uses a fixed 50-unit checkbox column and a star label column,
                // matching the first two columns of each status row.
                Grid g_ShowAll = new Grid { ClassId = "All" };
                g_ShowAll.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Absolute) });
                g_ShowAll.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                // Show All starts checked when b_Outstanding is false for the staff list, or when
                // l_AuthFilters is empty otherwise; for example an empty l_AuthFilters gives a
                // checked Show All and every status unchecked.
                var cb_ShowAll = new Bravatec.Xamarin.Forms.Controls.Checkbox { ClassId = "All", IsChecked = b_StaffList ? !b_Outstanding : l_AuthFilters.Count == 0, VerticalOptions = LayoutOptions.Center, WidthRequest = 40, HeightRequest = 40, Margin = new Thickness(0, 0, 0, 0), AutomationId = "ath_Stf_FilterAll" };
                g_ShowAll.Children.Add(cb_ShowAll);
                g_ShowAll.Children.Add(new FontLabel { Text = b_StaffList ? "All Team Members" : "Show All", TextColor = DataManager.Options.DarkText, FontSize = DataManager.Options.PrimaryTextSize, FontFamily = DataManager.Options.TextFamilyLight, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Start, Margin = new Thickness(20, 0, 0, 0) }, 1, 0);
                // The row and its checkbox both carry ClassId "All", the value the removal loop
                // below skips.
                cb_ShowAll.OnCheckChanged += cb_StateChanged;

                if (!g_Main.Children.Contains(sv_FilterScreen))
                {
                    // EditedStatuses is rebuilt from scratch on each open, holding statuses in
                    // order of first appearance.
                    EditedStatuses = new List<string> { };
                    foreach (Grid g in sl_FilterOptions.Children.Where(w => w is Grid && w.ClassId != "All"))
                    {
                        sl_FilterOptions.Children.Remove(g);
                    }

                    if (b_StaffList)
                    {
                        // The staff list offers only this one status option, which gets the
                        // unseen-count badge below.
                        EditedStatuses.Add("To Authorise");
                    }
                    else
                    {
                        //Get list of all statuses
                        List<Bravatec.Xamarin.Forms.AuthorisationAssignV2> l_EditedAssigns = new List<Bravatec.Xamarin.Forms.AuthorisationAssignV2> { };
                        // Keeps only the assigns that belong to the staff member i_StaffMuid.
                        l_EditedAssigns = l_DescendantAssigns.Where(w => w.MultiUserId == i_StaffMuid).ToList();
                        // Only assigns with a row in sl_Authorisations count, matched by the row's
                        // ClassId being the assign id as a string; rows with no matching assign
                        // are skipped.
                        foreach (Grid g in sl_Authorisations.Children.Where(w => w is Grid))
                        {
                            Bravatec.Xamarin.Forms.AuthorisationAssignV2 aav = l_EditedAssigns.FirstOrDefault(f => f.AuthorisationAssignId.ToString() == g.ClassId);
                            if (aav != null)
                            {
                                string s_Status = "Not Started";

                                int i_Comments = s_ParentPage.l_StaffAuthComments.Count(c => c.AuthorisationAssignId == aav.AuthorisationAssignId);


                                //Check to see if NA is okay - total showstopper first, then authorised (AFTER NA as well OR later in the process), self authorised then comments.
                                if (aav.ShowNAOption.HasValue && aav.NA.HasValue && aav.NA == 1)
                                {
                                    s_Status = "Not Applicable";
                                }
                                else if (aav.AuthorisedDate != null)
                                {
                                    s_Status = "Authorised";
                                }
                                else if (aav.SelfAuthDate != null)
                                {
                                    s_Status = "Awaiting Manager";
                                }
                                else if (i_Comments > 0 || s_ParentPage.l_StaffAuthEvidence.Count(c => c.Create_Id == aav.MultiUserId && c.Object_Id == aav.AuthorisationAssignId) > 0)
                                {
                                    s_Status = "Started";
                                }

                                // Duplicates are dropped, so rows with statuses Authorised,
                                // Started, Authorised give two options in that order.
                                if (!EditedStatuses.Contains(s_Status))
                                {
                                    EditedStatuses.Add(s_Status);
                                }
                            }
                        }
                    }

                    for (int i = 0; i < EditedStatuses.Count; i++)
                    {
                        string s_OptionName = EditedStatuses[i];

                        // The option Grid and its checkbox both take the status text as ClassId,
                        // and the AutomationId appends it after a space.
                        Grid g_Option = new Grid { ClassId = s_OptionName, RowSpacing = 20 };
                        // Each status row is 50 units high, with columns for the checkbox, the
                        // label and an auto-sized badge.
                        g_Option.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) });

                        g_Option.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Absolute) });
                        g_Option.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                        g_Option.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });

                        g_Option.Children.Add(new FontLabel { Text = s_OptionName, TextColor = DataManager.Options.DarkText, FontSize = DataManager.Options.PrimaryTextSize, FontFamily = DataManager.Options.TextFamilyLight, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Start, Margin = new Thickness(20, 0, 0, 0) }, 1, 0);
                        // Only the To Authorise option gets the red badge, which shows
                        // i_NumberUnseen in the Auto column.
                        if (s_OptionName == "To Authorise")
                        {
                            Grid g_NumberUnseenHolder = new Grid { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, Margin = 0 };
                            g_NumberUnseenHolder.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });
                            //Add in number pending authorisation as well
                            BoxView bx_NumberUnseenBackground = new BoxView { BackgroundColor = Color.Red, WidthRequest = 50, CornerRadius = 20, VerticalOptions = LayoutOptions.Center };
                            g_NumberUnseenHolder.Children.Add(bx_NumberUnseenBackground, 0, 0);
                            FontLabel fl_NumberUnseen = new FontLabel { Text = i_NumberUnseen.ToString(), FontFamily = DataManager.Options.TextFamily, TextColor = Color.White, FontSize = 12, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, Margin = new Thickness(2, 2, 2, 2) };
                            g_NumberUnseenHolder.Children.Add(fl_NumberUnseen, 0, 0);

                            g_Option.Children.Add(g_NumberUnseenHolder, 2, 0);
                        }
                        // For the staff list the checkbox mirrors b_Outstanding, the opposite of
                        // Show All; otherwise it is checked when l_AuthFilters already holds this
                        // status.
                        var cb_Option = new Bravatec.Xamarin.Forms.Controls.Checkbox { IsChecked = b_StaffList ? b_Outstanding : l_AuthFilters.Contains(s_OptionName), ClassId = s_OptionName, VerticalOptions = LayoutOptions.Center, WidthRequest = 40, HeightRequest = 40, Margin = new Thickness(0, 0, 0, 0), AutomationId = "ath_Stf_Filter " + s_OptionName };
                        g_Option.Children.Add(cb_Option);

                        cb_Option.OnCheckChanged += cb_StateChanged;

                        sl_FilterOptions.Children.Add(g_Option);
                    }
                    g_FilterScreen.Children.Add(sl_FilterOptions, 0, 2);
                    // The overlay spans column 0 and every row of the main grid, from row 0 to
                    // RowDefinitions.Count, so it covers the whole list area.
                    g_Main.Children.Add(sv_FilterScreen, 0, 1, 0, g_Main.RowDefinitions.Count);
                }
                // Show All is added after the status rows, so it appears below them.
                sl_FilterOptions.Children.Add(g_ShowAll);

                //Sites (Staff filter)
                if (b_StaffList)
                {
                    sl_FilterOptions.Children.Add(new FontLabel { Text = "Site Filter", TextColor = DataManager.Options.DarkText, FontSize = DataManager.Options.SecondaryTextSize, FontFamily = DataManager.Options.TextFamilyBold, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Start, Margin = new Thickness(5, 10), BackgroundColor = DataManager.Options.InputBackgroundColor });

                    Bravatec.Xamarin.Forms.PickerExtended picker = new Bravatec.Xamarin.Forms.PickerExtended { Title = "Site Picker" };
                    picker.PlaceholderTextColor = picker.TextColor;

                    // Sorting happens before the placeholder is inserted, so on a later open the
                    // placeholder is already in the list and is sorted along with the site names.
                    // That is why the selection below looks it up with IndexOf instead of assuming
                    // index 0.
                    l_SiteNames = l_SiteNames.OrderBy(o => o).ToList();

                    if (!l_SiteNames.Contains("--Please Select--"))
                    {
                        l_SiteNames.Insert(0, "--Please Select--");
                    }

                    picker.ItemsSource = l_SiteNames;
                    picker.SelectedIndex = l_SiteNames.IndexOf("--Please Select--"); //Makes sure it gets the right index when pulling the text!

                    // Subscribing after setting SelectedIndex means building the screen does not
                    // fire the handler, and s_Site keeps its previous value.
                    picker.SelectedIndexChanged += PickerSites_SelectedIndexChanged;

                    sl_FilterOptions.Children.Add(picker);

                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Stores the chosen site name in s_Site, or an empty string when the placeholder is
        /// chosen; it does not redraw anything itself.
        /// </summary>
        private void PickerSites_SelectedIndexChanged(object sender, EventArgs e)
        {
            var picker = (Bravatec.Xamarin.Forms.PickerExtended)sender;

            s_Site = "";
            s_Site = picker.SelectedItem.ToString();
            if (picker.SelectedItem.ToString() == "--Please Select--")
            {
                s_Site = "";
            }
        }
        /// <summary>
        /// Removes the given overlay if it is still present, then rebuilds the list: DrawStaffList
        /// with the parent page's descendants for the staff list, otherwise
        /// GetStaffGroupsAndAssignsAndHitLinks(false). The Contains check lets a repeated call skip
        /// the removal, but the redraw still runs each time.
        /// </summary>
        private void CloseFilterScreen(ScrollView fr_Filters, Grid g_Main)
        {
            if (g_Main.Children.Contains(fr_Filters))
            {
                g_Main.Children.Remove(fr_Filters);
            }
            if (b_StaffList)
            {
                //Just redraw staff list
                DrawStaffList(s_ParentPage.l_Descendants);
            }
            else
            {
                GetStaffGroupsAndAssignsAndHitLinks(false);
            }

        }
    }
}
