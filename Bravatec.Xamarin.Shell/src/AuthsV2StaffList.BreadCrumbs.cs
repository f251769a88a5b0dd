/*
 * Builds the breadcrumb bar for the staff authorisation folder view, picks a status colour for an
 * authorisation's button, and handles a manager's sign-off checkbox. DrawBreadCrumbs reads and
 * rewrites the shared l_Breadcrumbs list, s_ParentGroupId and l_AuthFilters. Its tap handlers
 * clear sl_Authorisations and then reload through GetStaffGroupsAndAssignsAndHitLinks, or through
 * DrawStaffList for the home button. GetStatusButton turns an assign's dates, comments and
 * evidence into a status and styles the button it is given. ManagerAuthToggled runs a chain of
 * checks, calls the sign-off or cancel API, and changes the local assign and the staff member's
 * outstanding count only after the server confirms.
 */
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Controls;
using Bravatec.Xamarin.Forms.Menu;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public partial class AuthsV2StaffList : MenuContainerPage
    {
        /// <summary>
        /// Lays out one row: column 0 holds the home button, then an optional more button, then one
        /// column per visible crumb, in that order, with i_Column tracking the next free column.
        /// </summary>
        private Grid DrawBreadCrumbs(List<AuthorisationAssignV2> l_AuthorisationsList, StackLayout sl_Authorisations)
        {
            int space = 10;
            int arrowSize = 40;
            int itemSize = 150;
            Grid g_BreadCrumb = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = space,
                ColumnSpacing = 0
            };
            // The fixed 50 height matches the 50-high arrow images used in the more button and in
            // each crumb.
            g_BreadCrumb.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(50) });
            g_BreadCrumb.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(arrowSize) });

            Grid g_Home = new Grid
            {
                BackgroundColor = Color.White,
                AutomationId = "ath_Stf_bcHome"
            };
            g_Home.Children.Add(new SvgCachedImage()
            {
                Source = DataManager.Options.SvgFooterProfileUrl,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                DownsampleToViewSize = true,
                HeightRequest = 20,
                WidthRequest = 20
            });

            g_BreadCrumb.Children.Add(g_Home, 0, 0);

            //ADD HOME GESTURE
            g_Home.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() =>
            {
                // Going home resets to the top level: the list and crumbs are emptied, the parent
                // id becomes "Root", search is shown again and the staff list is redrawn from the
                // parent page's descendants.
                sl_Authorisations.Children.Clear();
                l_Breadcrumbs.Clear();
                this.s_ParentGroupId = "Root";
                g_Search.IsVisible = true;
                this.DrawStaffList(s_ParentPage.l_Descendants);
            })});

            bool b_IsMoreBtnPresent = false;
            int i_Column = 1;

            List<AuthorisationGroups> l_ViewingCrumbs = new List<AuthorisationGroups>();

            // Room for crumbs is the page width minus the grid margin on both sides and the home
            // column. For example, a 400-wide page gives 400 - 20 - 40 = 340.
            var i_MaxCrumbSpace = (int)Application.Current.MainPage.Width - (space * 2) - arrowSize;

            //CHECK IF BREADS ON OVERFLOW
            if (i_MaxCrumbSpace >= itemSize * l_Breadcrumbs.Count)
            {
                // Every crumb fits at its fixed 150 width. With 340 of room, two crumbs need 300
                // and fit; three need 450 and fall to the overflow branch.
                l_ViewingCrumbs = l_Breadcrumbs;
            }
            else
            {
                b_IsMoreBtnPresent = true;

                // Integer division gives how many whole crumbs fit; the rest are hidden. With 340
                // of room and 5 crumbs, 340 / 150 = 2 fit, so 3 are hidden.
                int i_HiddenCount = l_Breadcrumbs.Count - (i_MaxCrumbSpace / itemSize);

                // This extra arrow-width column is for the more button.
                g_BreadCrumb.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(arrowSize) });
                // Skip drops the leading crumbs, so the deepest ones, including the current
                // folder, stay visible and the hidden ones are offered by the more button.
                l_ViewingCrumbs = l_Breadcrumbs.Skip(i_HiddenCount).ToList();

                //MORE BUTTON
                Grid g_More = new Grid
                {
                    BackgroundColor = Color.White,
                    AutomationId = "ath_Stf_bcSelect"
                };

                g_More.Children.Add(new CachedImage()
                {
                    Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.MoreIcon.png"),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    DownsampleToViewSize = true,
                    HeightRequest = 20,
                    WidthRequest = 20
                });

                //ARROW THAT SEPARATES MORE BUTTON AND CRUMBS
                g_More.Children.Add(new BoxView
                {
                    WidthRequest = 1,
                    HorizontalOptions = LayoutOptions.Start,
                    Color = Color.FromHex("E2E2E2")
                });

                // The arrow sits at the left edge over the separator line, matching the arrow
                // drawn at the start of each crumb.
                g_More.Children.Add(new SvgCachedImage()
                {
                    Source = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.breadcrumb_arrow.svg"),
                    HorizontalOptions = LayoutOptions.Start,
                    DownsampleToViewSize = true,
                    HeightRequest = 50,
                    WidthRequest = 10
                });

                // The more button takes column 1, so crumbs start at column 2 in this branch.
                g_BreadCrumb.Children.Add(g_More, i_Column, 0);
                i_Column += 1;

                //MORE BUTTON GESTURES
                g_More.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(async () =>
                {
                    // Only the hidden crumbs from this draw are offered. Distinct removes repeated
                    // descriptions because the choice is later matched by description text.
                    string s_Selection = await DisplayActionSheet("Select Folder", "Cancel", null, l_Breadcrumbs.Take(i_HiddenCount).Select(t => t.Description).Distinct().ToArray<string>());

                    if (!string.IsNullOrWhiteSpace(s_Selection) && s_Selection != "Cancel")
                    {
                        // The choice is resolved by description, so when two groups share a
                        // description the first match in DataManager.l_MultiAuthGroups wins.
                        var o_Group = DataManager.l_MultiAuthGroups.FirstOrDefault(t => t.Description == s_Selection);

                        // Filters are cleared for any real choice, whether or not a matching group
                        // is found.
                        l_AuthFilters.Clear();

                        if (o_Group != null)
                        {
                            // TakeWhile cuts the trail just before the chosen group, then the
                            // group is re-added as the last crumb. For example, [Root, A, B, C]
                            // with A chosen becomes [Root] plus A. If the id is not in the trail,
                            // the whole trail is kept and the group is appended.
                            l_Breadcrumbs = l_Breadcrumbs.TakeWhile(t => t.AuthorisationGroupId != o_Group.AuthorisationGroupId).ToList();
                            l_Breadcrumbs.Add(o_Group);
                            sl_Authorisations.Children.Clear();
                            this.s_ParentGroupId = o_Group.AuthorisationGroupId.ToString();
                            this.GetStaffGroupsAndAssignsAndHitLinks(false);
                        }
                        else
                        {
                            // With no matching group, only the first crumb is kept and the view
                            // reloads at "Root".
                            l_Breadcrumbs = l_Breadcrumbs.Take(1).ToList();
                            sl_Authorisations.Children.Clear();
                            this.s_ParentGroupId = "Root";
                            this.GetStaffGroupsAndAssignsAndHitLinks(false);
                        }
                    }
                })});
            }

            //ADD CRUMBS
            foreach (var ag in l_ViewingCrumbs)
            {
                // Beside a more button, crumbs share the remaining width by star sizing. Otherwise
                // each gets the fixed 150 that the overflow check assumed.
                g_BreadCrumb.ColumnDefinitions.Add(new ColumnDefinition { Width = b_IsMoreBtnPresent ? new GridLength(1, GridUnitType.Star) : new GridLength(itemSize) });

                // The last visible crumb is the current folder, so it alone gets the grey
                // background.
                Grid g_Crumb = new Grid
                {
                    BackgroundColor = ag == l_ViewingCrumbs.Last() ? Color.FromHex("F4F4F4") : Color.White,
                    RowSpacing = 0,
                    AutomationId = "ath_Stf_bcBack"
                };

                // Two equal rows: the folder title sits bottom-aligned in the top row, and the
                // counts sit top-aligned in the bottom row.
                g_Crumb.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                g_Crumb.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });

                // The separator and the arrow span both rows, so they run the full height at the
                // crumb's left edge.
                g_Crumb.Children.Add(new BoxView
                {
                    WidthRequest = 1,
                    HorizontalOptions = LayoutOptions.Start,
                    Color = Color.FromHex("E2E2E2")
                }, 0, 1, 0, 2);

                g_Crumb.Children.Add(new SvgCachedImage()
                {
                    Source = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.breadcrumb_arrow.svg"),
                    HorizontalOptions = LayoutOptions.Start,
                    DownsampleToViewSize = true,
                    HeightRequest = 50,
                    WidthRequest = 10
                }, 0, 1, 0, 2);

                //FOLDER TITLE
                int i_Assigns = l_AuthorisationsList.Where(c => c.MultiUserId == i_StaffMuid && c.AuthorisationGroupID == ag.AuthorisationGroupId).Count();
                // A positive id counts distinct child groups whose parent is this group; id 0 or
                // below uses i_FoldersInRoot. i_Assigns counts only this staff member's assigns in
                // this group.
                int i_Folders = ag.AuthorisationGroupId > 0 ? DataManager.l_MultiAuthGroups.Where(c => c.ParentGroupId == ag.AuthorisationGroupId).Select(t => t.AuthorisationGroupId).Distinct().Count() : i_FoldersInRoot;

                g_Crumb.Children.Add(new Label
                {
                    Text = ag.Description,
                    TextColor = Color.Black,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.End,
                    FontFamily = DataManager.Options.TextFamilyBold,
                    MaxLines = 1,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    Margin = new global::Xamarin.Forms.Thickness(10, 0, 10, 0),
                    FontSize = DataManager.Options.PrimaryTextSize
                }, 0, 0);

                // For example, 1 child group and 3 assigns gives "1 Folder, 3 Items". A crumb with
                // id 0 or below shows only the folder part, such as "2 Folders". Items are never
                // made singular.
                g_Crumb.Children.Add(new Label
                {
                    Text = i_Folders + (i_Folders == 1 ? " Folder" : " Folders") + (ag.AuthorisationGroupId > 0 ? ", " + i_Assigns + " Items" : ""),
                    TextColor = DataManager.Options.DarkGrey,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Start,
                    FontFamily = DataManager.Options.TextFamily,
                    MaxLines = 1,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    Margin = new global::Xamarin.Forms.Thickness(5, 0, 5, 0),
                    FontSize = DataManager.Options.SmallTextSize
                }, 0, 1);

                // Each crumb takes the next free column, after home and any more button.
                g_BreadCrumb.Children.Add(g_Crumb, i_Column, 0);
                i_Column += 1;

                //ADD GESTURE TO ALL BUT LAST CRUMBS (last_crumb == current badcrumb)
                if (ag != l_ViewingCrumbs.Last())
                {
                    // Tapping an earlier crumb cuts the trail the same way the more button does,
                    // making that crumb the last one. It uses the captured crumb object itself
                    // rather than a lookup by description.
                    g_Crumb.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() =>
                    {
                        var o_Group = ag;
                        if (o_Group != null)
                        {
                            l_Breadcrumbs = l_Breadcrumbs.TakeWhile(t => t.AuthorisationGroupId != o_Group.AuthorisationGroupId).ToList();
                            l_Breadcrumbs.Add(o_Group);
                            sl_Authorisations.Children.Clear();
                            // A crumb with id 0 reloads at "Root"; any other id is used as the
                            // parent group id.
                            this.s_ParentGroupId = o_Group.AuthorisationGroupId != 0 ? o_Group.AuthorisationGroupId.ToString() : "Root";
                            l_AuthFilters.Clear();
                            this.GetStaffGroupsAndAssignsAndHitLinks(false);
                        }
                    })});
                }
            }
            // The caller is left to place the finished bar.
            return g_BreadCrumb;
        }

        /// <summary>
        /// Status precedence: manager authorised, then self signed off, then started (any comment,
        /// or evidence created by the assign's own user), then not applicable, then not started.
        /// The given button is styled and returned, not copied.
        /// </summary>
        private Button GetStatusButton(AuthorisationAssignV2 aav, Button btn_Status)
        {
            // Comments count toward "Started" whoever wrote them; evidence counts only when
            // created by the assign's user.
            int i_Comments = s_ParentPage.l_StaffAuthComments.Count(c => c.AuthorisationAssignId == aav.AuthorisationAssignId);
            string s_Status = "Not Started";
            if (aav.AuthorisedDate != null)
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
            else if (aav.ShowNAOption != null)
            {
                // NA is checked only when the assign has a ShowNAOption value, and only NA == 1
                // means not applicable.
                if (aav.NA != null)
                {
                    if (aav.NA == 1)
                    {
                        s_Status = "Not Applicable";
                    }
                }
            }
            // Only "Started" and the default set BorderWidth; the filled styles leave any existing
            // width unchanged.
            switch (s_Status)
            {
                case "Authorised":
                    btn_Status.BackgroundColor = Color.FromHex("00A96C");
                    btn_Status.BorderColor = Color.FromHex("00A96C");
                    break;
                case "Awaiting Manager":
                    btn_Status.BackgroundColor = Color.FromHex("FF9200");
                    btn_Status.BorderColor = Color.FromHex("FF9200");
                    break;
                case "Started":
                    btn_Status.BackgroundColor = Color.White;
                    btn_Status.BorderColor = Color.FromHex("00A96C");
                    btn_Status.BorderWidth = 1;
                    break;
                case "Not Applicable":
                    btn_Status.BackgroundColor = Color.FromHex("D2CED9");
                    btn_Status.BorderColor = Color.FromHex("D2CED9");
                    break;
                default:
                    btn_Status.BackgroundColor = Color.White;
                    btn_Status.BorderColor = Color.FromHex("D2CED9");
                    btn_Status.BorderWidth = 1;
                    break;
            }
            return btn_Status;
        }

        /// <summary>
        /// Handles a manager ticking or unticking an assign. The checkbox ClassId carries the
        /// assign id as text, and Single throws if no assign, or more than one, matches it.
        /// </summary>
        private async void ManagerAuthToggled(object sender, EventArgs e)
        {
            Checkbox sw = (Checkbox)sender;
            Grid g_outer = (Grid)sw.Parent;
            var aa_Toggled = this.l_DescendantAssigns.Single(s => s.AuthorisationAssignId.ToString() == sw.ClassId);
            // The assign is recorded as picked before any check, so it stays set even when the
            // toggle is refused.
            aav_Picked = aa_Toggled;

            // For any assign other than the final sign-off (Allowcomments 99), changes are blocked
            // once a final sign-off in the same group has a self sign-off date. The checkbox is
            // flipped back.
            if (!aa_Toggled.Allowcomments.HasValue || aa_Toggled.Allowcomments.Value != 99)
            {
                if (l_Filteredlist.Count(t => t.AuthorisationGroupID == aa_Toggled.AuthorisationGroupID && (t.Allowcomments != null && t.Allowcomments == 99 && t.SelfAuthDate != null)) > 0)
                {
                    Application.Current.MainPage.DisplayAlert("Unable to Change", "The final sign off has been signed off", "OK");
                    sw.IsChecked = !sw.IsChecked;
                    return;
                }
            }

            if (aa_Toggled.Allowcomments.HasValue)
            {
                // From the message, Allowcomments 4 marks an assign only the team member can sign
                // off.
                if (aa_Toggled.Allowcomments.Value == 4)
                {
                    Application.Current.MainPage.DisplayAlert("Unable to Authorise", "This authorisation can only be signed off by the team member", "OK");
                    sw.IsChecked = !sw.IsChecked;
                    return;
                }
            }

            // Not-applicable and not-yet-self-signed assigns are forced unchecked rather than
            // flipped.
            if (aa_Toggled.NA.HasValue)
            {
                if (aa_Toggled.NA.Value == 1)
                {
                    Application.Current.MainPage.DisplayAlert("Unable to authorise", "This authorisation has been marked as Not Applicable", "OK");
                    sw.IsChecked = false;
                    return;
                }
            }

            // Manager-only assigns skip the requirement for the team member's own sign-off first.
            if (aa_Toggled.SelfAuthDate == null && aa_Toggled.Manager_Only == false)
            {
                Application.Current.MainPage.DisplayAlert("Unable to Authorise", "This authorisation has not yet been signed off by this team member", "OK");
                sw.IsChecked = false;
                return;
            }

            //FIRE MANAGER SIGN TO API
            bool b_Saved;
            // The checkbox already shows the new state, so checked calls ManagerSignOff and
            // unchecked calls CancelManagerSignOff, each with the assign id and the current user's
            // id.
            if (sw.IsChecked)
            {
                var (success, s_Final) = await DataManager.api.CallApiAsync<bool>($"/v1/authorisations/ManagerSignOff?AuthorisationAssignId={Convert.ToInt32(aa_Toggled.AuthorisationAssignId)}&ManagerMultiUserId={DataManager.MultiUser.MultiUserId}");
                // A save needs both a successful call and a true result from the server.
                b_Saved = success && s_Final;
            }
            else
            {
                var (success, s_Final) = await DataManager.api.CallApiAsync<bool>($"/v1/authorisations/CancelManagerSignOff?AuthorisationAssignId={Convert.ToInt32(aa_Toggled.AuthorisationAssignId)}&ManagerMultiUserId={DataManager.MultiUser.MultiUserId}");
                b_Saved = success && s_Final;
            }
            // The local status below is only changed once the server has recorded the change;
            // otherwise the checkbox is put back.
            if (!b_Saved)
            {
                // The handler is detached while the box is flipped back, so the revert does not
                // fire a second API call. The timer re-attaches it once after 500 ms because its
                // callback returns false.
                sw.OnCheckChanged -= ManagerAuthToggled;
                sw.IsChecked = !sw.IsChecked;
                Device.StartTimer(TimeSpan.FromMilliseconds(500), () => { sw.OnCheckChanged += ManagerAuthToggled; return false; });
                return;
            }
            // The completion hook runs before the local records are changed.
            ManagerAuthorisationCompleted();

            //CHANGE STATUS OF AUTHORISATION ASSIGN LOCALLY
            AuthorisationAssignV2 aa_Existing = l_DescendantAssigns.FirstOrDefault(f => f.AuthorisationAssignId == aa_Toggled.AuthorisationAssignId);

            if (aa_Existing != null)
            {
                // Signing off sets the authorised date to now, the authoriser id and "Firstname
                // Surname", and lowers the staff member's outstanding count by one. Cancelling
                // clears those fields and raises the count by one.
                var ma_Individualstaffmember = s_ParentPage.l_Descendants.FirstOrDefault(t => t.MultiUserId == aa_Existing.MultiUserId);
                if (sw.IsChecked)
                {
                    aa_Existing.AuthorisedDate = DateTime.Now;
                    aa_Existing.AuthorisedById = DataManager.MultiUser.MultiUserId;
                    aa_Existing.Authoriser_Full_Name = DataManager.MultiUser.Firstname + " " + DataManager.MultiUser.Surname;
                    ma_Individualstaffmember.aat_Count.Number_of_outstanding_authorisation_assigns -= 1;
                }
                else
                {
                    aa_Existing.AuthorisedDate = null;
                    aa_Existing.AuthorisedById = null;
                    aa_Existing.Authoriser_Full_Name = null;
                    ma_Individualstaffmember.aat_Count.Number_of_outstanding_authorisation_assigns += 1;
                }
            }
        }
    }
}
