/*
 * Draws a staff list and derives statuses for authorisation assignments on a partial page.
 * DrawStaffList moves to the main thread, resets the page's filter and list state, drops some
 * users, then builds a header row and one tappable row per remaining staff member. Tapping a row
 * stores that member's id and name in page fields and calls
 * GetStaffGroupsAndAssignsAndHitLinks(true). GetStatuses gives each assignment a status string and
 * removes entries from l_AuthFilters that no assignment has. Both methods share l_AuthFilters, and
 * DrawStaffList reads and then resets s_Site.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Bravatec.Xamarin.Forms;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;

namespace Bravatec.Xamarin.Shell
{

	public partial class AuthsV2StaffList : Bravatec.Xamarin.Forms.Menu.MenuContainerPage
	{
		/// <summary>
		/// Returns before anything is drawn, because the work is queued to the main thread. The
		/// caller's list is filtered inside that queued work.
		/// </summary>
		public void DrawStaffList(List<MultiUserAuthsSummary> l_StaffNames)
		{
			Device.BeginInvokeOnMainThread(() => ThreadSafe());

			// The local function captures l_StaffNames, so reassigning it inside replaces only
			// this call's reference.
			void ThreadSafe()
			{
				b_StaffList = true;
				g_Filters.IsVisible = true;
				l_AuthFilters.Clear();
				sl_Authorisations.Children.Clear();
				s_ParentGroupId = "Root";
				// Removes only the first Button among g's children, if there is one.
				if (g.Children.Where(t => t is Button).Count() > 0)
				{
					View bt_Filter = g.Children.Where(t => t is Button).FirstOrDefault();
					g.Children.Remove(bt_Filter);
				}
				ai_Loading.IsVisible = false;
				ai_Loading.IsRunning = false;
				// If filtering throws, the exception is swallowed and the unfiltered list is
				// drawn.
				try
				{
					// Drops "virtual" users and the signed-in user. A null first name counts as
					// not virtual.
					l_StaffNames = l_StaffNames.Where(w => w.Firstname?.ToLower() != "virtual" && w.MultiUserId != DataManager.MultiUser.MultiUserId).ToList();
				}
				catch (Exception)
				{
				}
				// An empty list after filtering shows only the no-staff message and adds no
				// header.
				if (l_StaffNames.Count > 0)
				{
					lbl_NoStaffAuthorisationsMsg.IsVisible = false;
					// The header uses the same four column widths as each row (60, star, 90, 95),
					// so the headings line up with the row cells. Column 0, above the avatars, has
					// no heading.
					Grid g_Main = new Grid { BackgroundColor = Color.White, Margin = new Thickness(5, 0) };
					g_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) });
					g_Main.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60, GridUnitType.Absolute) });
					g_Main.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
					g_Main.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(90, GridUnitType.Absolute) });
					g_Main.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(95, GridUnitType.Absolute) });
					g_Main.Children.Add(new FontLabel { Text = "Team Member", FontFamily = DataManager.Options.TextFamilyBold, FontSize = DataManager.Options.PrimaryTextSize, HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center, Margin = new Thickness(0, 0), TextColor = Color.FromHex("A09EB2") }, 1, 0);
					g_Main.Children.Add(new FontLabel { Text = "Site", FontFamily = DataManager.Options.TextFamilyBold, FontSize = DataManager.Options.PrimaryTextSize, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, TextColor = Color.FromHex("A09EB2") }, 2, 0);
					g_Main.Children.Add(new FontLabel { Text = "Status", FontFamily = DataManager.Options.TextFamilyBold, FontSize = DataManager.Options.PrimaryTextSize, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, TextColor = Color.FromHex("A09EB2"), LineBreakMode = LineBreakMode.CharacterWrap }, 3, 0);
					sl_Authorisations.Children.Add(g_Main);
					// The list starts hidden and fades in to full opacity over 250 ms once every
					// row is built.
					sl_Authorisations.Opacity = 0;
					// Rows are sorted by first name, then surname, then MultiUserId, so members
					// with the same name keep a stable order.
					foreach (var aav in l_StaffNames.OrderBy(o => o.Firstname).ThenBy(b => b.Surname).ThenBy(t => t.MultiUserId))
					{
						Grid g_App = new Grid { BackgroundColor = Color.White, ColumnSpacing = 10, Padding = new Thickness(0, 10), AutomationId = "ath_Stf_TeamMember" };
						g_App.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60, GridUnitType.Absolute) });
						g_App.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60, GridUnitType.Absolute) });
						g_App.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
						g_App.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(90, GridUnitType.Absolute) });
						g_App.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(95, GridUnitType.Absolute) });
						// The box and the initials label are added without a row or column, so
						// both go into cell 0,0 with the label drawn over the box.
						g_App.Children.Add(new BoxView
						{
							BackgroundColor = Color.FromHex("C9005C"),
							CornerRadius = 20,
							Margin = 5,
							HorizontalOptions = LayoutOptions.Center,
							VerticalOptions = LayoutOptions.Center
						});
						g_App.Children.Add(new Label
						{
							Text = "" + (string.IsNullOrWhiteSpace(aav.Firstname) ? "" : aav.Firstname.ToCharArray()[0].ToString()) + (string.IsNullOrWhiteSpace(aav.Surname) ? "" : aav.Surname.ToCharArray()[0].ToString()),
							BackgroundColor = Color.Transparent,
							TextColor = Color.White,
							VerticalTextAlignment = TextAlignment.Center,
							HorizontalTextAlignment = TextAlignment.Center,
							LineBreakMode = LineBreakMode.WordWrap,
							FontSize = DataManager.Options.PrimaryTextSize,
							FontFamily = DataManager.Options.TextFamily
						});
						// A null count object is treated as zero outstanding assigns.
						int i_OASubmitted = aav.aat_Count != null ? aav.aat_Count.Number_of_outstanding_authorisation_assigns : 0;
						g_App.Children.Add(new FontLabel { VerticalOptions = LayoutOptions.CenterAndExpand, Text = aav.SiteName, FontFamily = DataManager.Options.TextFamilyLight ,FontSize = DataManager.Options.PrimaryTextSize, HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.FromHex("A09EB2") }, 2, 0);
						// The colour and margin depend on whether any assigns are outstanding. In
						// the zero case, the margin is replaced further down.
						Grid g_Status = new Grid { BackgroundColor = i_OASubmitted > 0 ? Color.FromHex("FFE9CC") : Color.FromHex("caede0"), Margin = new Thickness(20, 20, 25, 20) };
						g_Status.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20, GridUnitType.Absolute) });
						g_Status.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Absolute) });
						g_Status.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
						// The branch for a positive count and the branch for zero don't overlap. A
						// negative count adds no content to g_Status.
						if (i_OASubmitted > 0)
						{
							g_Status.Children.Add(new CachedImage { Source = SvgImageSource.FromUri(new Uri("https://resources.example/media/B6826F07_Awaiting.svg"), 0, 0, true, null), Margin = new Thickness(5, 0, 5, 0) }, 0, 0);
							g_Status.Children.Add(new FontLabel { VerticalOptions = LayoutOptions.CenterAndExpand, Text = i_OASubmitted.ToString(), FontFamily = DataManager.Options.TextFamily, FontSize = DataManager.Options.PrimaryTextSize, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, TextColor = i_OASubmitted > 0 ? Color.FromHex("FF9100") : Color.DarkGreen}, 1, 0);
						}
						if (i_OASubmitted == 0)
						{
							g_Status.Margin = new Thickness(0, 20, 6, 20);
							g_Status.Children.Add(new FontLabel { VerticalOptions = LayoutOptions.CenterAndExpand, Text = "Up to date", FontFamily = DataManager.Options.TextFamily, FontSize = DataManager.Options.PrimaryTextSize, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, TextColor = i_OASubmitted > 0 ? Color.FromHex("FF9100") : Color.DarkGreen,MaxLines=2}, 1, 0);
							g_Status.Children.Add(new CachedImage { Source = SvgImageSource.FromUri(new Uri("https://resources.example/media/DC4FB077_tick.svg"), 0, 0, true, null), Margin = new Thickness(5, 0, 5, 0), HorizontalOptions = LayoutOptions.Center }, 0, 0);
						}
						Frame fr_Status = new Frame { CornerRadius = 2, HasShadow = false };
						fr_Status.BackgroundColor = Color.Transparent;
						fr_Status.Padding = 0;
						fr_Status.Content = g_Status;
						g_App.Children.Add(fr_Status, 3, 0);
						FontLabel l_Name = new FontLabel { TextColor = Color.FromHex("3F3D56"), VerticalOptions = LayoutOptions.Center, FontSize = DataManager.Options.PrimaryTextSize, FontFamily = DataManager.Options.TextFamily, HorizontalTextAlignment = TextAlignment.Start, Margin = new Thickness(0, 10), MaxLines = 2 };
						l_Name.Text = aav.Firstname + " " + aav.Surname;
						g_App.Children.Add(l_Name, 1, 0);

						// A row is shown only when s_Site is blank, is the placeholder text, or
						// equals the member's site. Every row is still built and gets its tap
						// handler.
						if (s_Site == "" || s_Site == aav.SiteName || s_Site == "--Please Select--")
							sl_Authorisations.Children.Add(g_App);

						// Each handler captures its own aav and g_App from its own loop pass.
						g_App.GestureRecognizers.Add(new TapGestureRecognizer
						{
							Command = new Command((x) =>
							{
								// The row dims to half opacity and fades back over 250 ms as
								// visual feedback for the tap.
								g_App.Opacity = 0.5;
								g_App.FadeTo(1, 250);
								// The breadcrumb has group id 0 and shows first name plus surname,
								// while s_StaffName below uses FullName.
								var bc = new AuthorisationGroups { AuthorisationGroupId = 0, Description = aav.Firstname + " " + aav.Surname};
								l_Breadcrumbs.Add(bc);
								i_StaffMuid = aav.MultiUserId;
								s_StaffName = aav.FullName;
								// Filters are cleared before the member's data is loaded, so no
								// filter from the previous view carries over.
								l_AuthFilters.Clear();
								GetStaffGroupsAndAssignsAndHitLinks(true);
							})
						});
					}
					// s_Site is cleared after drawing, so a site filter applies to one draw only.
					s_Site = "";
					sl_Authorisations.FadeTo(1, 250);
				}
				else
					lbl_NoStaffAuthorisationsMsg.IsVisible = true;
			}

		}
		/// <summary>
		/// Builds a map from assignment id to status, then prunes l_AuthFilters against the
		/// statuses found.
		/// </summary>
		void GetStatuses(List<AuthorisationAssignV2> l_Auths)
		{
			var l_Statuses = new Dictionary<int, string>();
			foreach (var aa in l_Auths)
			{
				// Assignments with id 0 get no status and are ignored.
				if (aa.AuthorisationAssignId != 0)
				{
					string s_Status = "Not Started";
					int i_CommentCount = s_ParentPage.l_UserAuthComments.Count(c => c.AuthorisationAssignId == aa.AuthorisationAssignId);
					// "Not Applicable" applies only when ShowNAOption has a value and NA equals 1.
					// Otherwise the checks below run in order of precedence: an authorised date
					// wins, then a self-auth date gives "Awaiting Manager".
					if (aa.ShowNAOption.HasValue && aa.NA.HasValue && aa.NA.Value == 1)
						s_Status = "Not Applicable";
					else
					{
						if (aa.AuthorisedDate.HasValue)
							s_Status = "Authorised";
						if (!aa.AuthorisedDate.HasValue && aa.SelfAuthDate.HasValue)
							s_Status = "Awaiting Manager";
						// "Started" needs no dates, plus either a comment on the assignment or
						// evidence created by the assigned user for it. Otherwise the status stays
						// "Not Started".
						if (!aa.AuthorisedDate.HasValue && !aa.SelfAuthDate.HasValue && (i_CommentCount > 0 || s_ParentPage.l_UserAuthEvidence.Count(c => c.Create_Id == aa.MultiUserId && c.Object_Id == aa.AuthorisationAssignId) > 0))
							s_Status = "Started";

					}
					// Add throws if two assignments share an id.
					l_Statuses.Add(Convert.ToInt32(aa.AuthorisationAssignId), s_Status);
				}
			}
			// Enumerable.Reverse buffers a copy, so entries can be removed from l_AuthFilters
			// while looping. For example, filters {"Authorised", "Started"} against statuses that
			// hold only "Authorised" leaves {"Authorised"}.
			foreach (var s_f in l_AuthFilters.AsEnumerable().Reverse())
			{
				if (!l_Statuses.ContainsValue(s_f))
				{
					l_AuthFilters.Remove(s_f);
					continue;
				}
			}
		}
	}
}
