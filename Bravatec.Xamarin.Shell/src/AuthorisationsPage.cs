/*
 * Shows the signed-in user's authorisation groups under a fixed header, starting from the top
 * level or from the group id passed in. The first appearing loads the groups, assigns and evidence
 * settings into the DataManager and into this page's lists. Every appearing then clears the list
 * and has DrawUserAuthsList rebuild it, passing along the page whose evidence lists it should use.
 */
using System.Collections.Generic;
using System.Linq;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// The user's authorisations (v1): the top-level groups, or the group given, drawn by
    /// DrawUserAuthsList. It loads the groups and assigns (/v1/authorisations/GroupsAuthsAndAssigns)
    /// and the evidence settings (/v1/authorisations/Evidence) once, and holds the evidence lists
    /// that the rows of every level read.
    /// </summary>
    public class AuthorisationsPage : MenuContainerPage
    {
        /// <summary>
        /// Set from the evidence call on the first load; the lists stay empty if that call fails.
        /// </summary>
        public List<Generic_Configuration> l_ResourceNeedUpload = new List<Generic_Configuration>();
        public List<GenericLink> l_AuthEvidence = new List<GenericLink>();

        protected DataManager dm;
        /// <summary>The page whose evidence lists the rows use: this page at the top level.</summary>
        protected AuthorisationsPage p_Lists;
        /// <summary>
        /// Both values stay "Root" for the top level; the constructor changes them only for a
        /// positive group id.
        /// </summary>
        protected string s_Parent = "Root", s_GroupId = "Root";
        /// <summary>
        /// Set only after the groups call succeeds, so a failed load is tried again on the next
        /// appearing.
        /// </summary>
        bool b_Loaded;
        readonly StackLayout sl_Authorisations = new StackLayout { Spacing = 1 };
        readonly Label lbl_Name, lbl_NA, lbl_Authorise, lbl_NoAuthorisationsMsg;

        public AuthorisationsPage(DataManager dataManager, int AuthGroupID) : base(false)
        {
            dm = dataManager;
            p_Lists = this;
            if (AuthGroupID > 0)
            {
                s_Parent = "0";
                s_GroupId = AuthGroupID.ToString();
            }
            // Uses the configured title when PageTitles has an "Authorisations" key and falls back
            // to the plain word otherwise.
            Title = dm.Options.PageTitles != null && dm.Options.PageTitles.ContainsKey("Authorisations") ? dm.Options.PageTitles["Authorisations"] : "Authorisations";
            BackgroundColor = dm.Options.PageBackground;

            lbl_Name = new Label { Text = "Authorisation", TextColor = dm.Options.DarkText, FontFamily = dm.Options.TextFamilyBold, Margin = new Thickness(15, 0) };
            lbl_NA = new Label { Text = "N/A", TextColor = dm.Options.DarkText, Opacity = 0, HorizontalTextAlignment = TextAlignment.Center };
            lbl_Authorise = new Label { Text = "Authorise", TextColor = dm.Options.DarkText, Opacity = 0, HorizontalTextAlignment = TextAlignment.Center };
            lbl_NoAuthorisationsMsg = new Label { Text = "You have no authorisations", TextColor = dm.Options.DarkText, IsVisible = false, HorizontalOptions = LayoutOptions.Center, Margin = new Thickness(0, 50, 0, 0) };

            // The star column takes the remaining width after the fixed 60 and 70 columns. The
            // name label spans all three columns (left 0, right 3), while the N/A and Authorise
            // labels sit hidden at opacity 0 in columns 1 and 2.
            var g_Header = new Grid { Padding = new Thickness(0, 10), ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star }, new ColumnDefinition { Width = 60 }, new ColumnDefinition { Width = 70 } } };
            g_Header.Children.Add(lbl_Name, 0, 3, 0, 1);
            g_Header.Children.Add(lbl_NA, 1, 0);
            g_Header.Children.Add(lbl_Authorise, 2, 0);

            Content = new StackLayout { Spacing = 0, Children = { g_Header, lbl_NoAuthorisationsMsg, new ScrollView { Content = sl_Authorisations, VerticalOptions = LayoutOptions.FillAndExpand } } };
        }

        /// <summary>Redrawn on every appearing, so sign-offs made on deeper levels show.</summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Only a page that is its own list holder loads data, and it does so once.
            if (p_Lists == this && !b_Loaded)
            {
                var (ok, groups) = await dm.api.CallApiAsync<GroupsAuthsAndAssigns>("/v1/authorisations/GroupsAuthsAndAssigns");
                if (!ok)
                {
                    await DisplayAlert("Oops", "Your authorisations could not be loaded. Please try again", "OK");
                    // Returns without clearing or drawing the list, so whatever was shown before
                    // stays.
                    return;
                }
                // Stored on the DataManager so that other code reading it sees the same groups and
                // assigns.
                dm.l_MultiAuths = groups.l_Auths;
                dm.l_MultiAuthGroups = groups.l_AuthGroups;
                dm.l_UserAssigns = groups.l_AuthAssigns;

                var (evidenceOk, evidence) = await dm.api.CallApiAsync<AuthEvidence>($"/v1/authorisations/Evidence?MultiUserId={dm.MultiUser.MultiUserId}");
                // A failed evidence call does not stop the load: the earlier values stay, and the
                // page is still marked loaded.
                if (evidenceOk)
                {
                    dm.l_ResourceIdsViewed = evidence.l_ViewedResourceIds;
                    dm.l_MultiAuthResourceConfig = evidence.l_ResourceConfig;
                    l_ResourceNeedUpload = evidence.l_EvidenceConfig;
                    l_AuthEvidence = evidence.l_EvidenceUploaded;
                }
                b_Loaded = true;
            }
            // Cleared first so that redrawing on each appearing replaces the rows instead of
            // adding to them.
            sl_Authorisations.Children.Clear();
            // The assigns are cast to AuthorisationsAssign_View for the drawer, and it starts with
            // an empty dependency list.
            new DrawUserAuthsList(dm, dm.l_UserAssigns.Cast<AuthorisationsAssign_View>().ToList(), s_Parent, s_GroupId, sl_Authorisations,
                lbl_NoAuthorisationsMsg, lbl_Name, lbl_NA, lbl_Authorise, p_Lists, new List<Generic_Dependency>());
        }
    }
}
