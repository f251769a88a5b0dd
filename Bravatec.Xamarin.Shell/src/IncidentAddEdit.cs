/*
 * Builds the tab strip of the incident add/edit page. BuildTabs empties t_Tabs, then repeats one
 * step for each of fourteen sections: it creates a white vertical StackLayout for the section,
 * wraps it in a vertical ScrollView, adds that as a titled tab and calls the section's Build
 * method. Each layout is created only if its field is still null, so later calls reuse the same
 * layouts, while the ScrollViews are replaced every time. Tab order follows call order, and
 * SelectedTab decides which single tab is flagged.
 */
using Xamarin.Forms;


namespace Bravatec.Xamarin.Shell
{
    public partial class IncidentAddEdit : Bravatec.Xamarin.Forms.CorePage
    {
        /// <summary>
        /// Rebuilds the whole tab set on every call. SelectedTab is compared with each section's
        /// Tabs value, so just one AddTab call gets true when SelectedTab matches one of the
        /// fourteen sections, and none does otherwise.
        /// </summary>
        private void BuildTabs(Tabs SelectedTab)
        {
            // Clearing first stops a repeated call from adding a second copy of every tab. The
            // layout fields are not reset here, so their layouts outlive the clear.
            t_Tabs.ClearTabs();

            // The null check makes creation lazy and one-time. On the first call the layout is
            // made here. On later calls the existing instance is reused, along with any children
            // it already holds.
            if (sl_General == null)
            {
                // Unlike every other section layout, this one is not given IsVisible = false, so
                // it keeps the Xamarin.Forms default of visible.
                sl_General = new StackLayout()
                {
                    BackgroundColor = Color.White,
                    Orientation = StackOrientation.Vertical,
                    Padding = 15d,
                    Spacing = 5d,
                };
            }

            // A new ScrollView is made on each call even when the StackLayout inside it is reused.
            // The padding sits on the layout, so the scroll view's own padding is zero. The last
            // argument is true only when General is the requested tab.
            t_Tabs.AddTab("General", new ScrollView() { Content = sl_General, Orientation = ScrollOrientation.Vertical, Padding = 0d }, SelectedTab == Tabs.General);
            // Runs after AddTab, so the General section is filled while its layout is already
            // attached as that tab's content.
            BuildGeneralTab();

            if (sl_Description == null)
            {
                // Every layout from here on gets the same white background, vertical orientation,
                // 15 padding and 5 spacing, and starts hidden.
                sl_Description = new StackLayout()
                {
                    BackgroundColor = Color.White,
                    IsVisible = false,
                    Orientation = StackOrientation.Vertical,
                    Padding = 15d,
                    Spacing = 5d,
                };
            }

            // Tabs are added in call order, so moving one of these blocks changes the order in
            // which tabs reach t_Tabs.
            t_Tabs.AddTab("Description", new ScrollView() { Content = sl_Description, Orientation = ScrollOrientation.Vertical, Padding = 0d }, SelectedTab == Tabs.Description);
            BuildDescriptionTab();

            if (sl_Details == null)
            {
                sl_Details = new StackLayout()
                {
                    BackgroundColor = Color.White,
                    IsVisible = false,
                    Orientation = StackOrientation.Vertical,
                    Padding = 15d,
                    Spacing = 5d,
                };
            }

            t_Tabs.AddTab("Details", new ScrollView() { Content = sl_Details, Orientation = ScrollOrientation.Vertical, Padding = 0d }, SelectedTab == Tabs.Details);
            BuildDetailsTab();


            // Follows the same create-if-null, add, then build sequence as the sections above. The
            // pattern repeats through the Other tab, and only the field, title, Tabs value and
            // build method change.
            if (sl_VisitDetails == null)
            {
                sl_VisitDetails = new StackLayout()
                {
                    BackgroundColor = Color.White,
                    IsVisible = false,
                    Orientation = StackOrientation.Vertical,
                    Padding = 15d,
                    Spacing = 5d,
                };
            }

            t_Tabs.AddTab("Visit Details", new ScrollView() { Content = sl_VisitDetails, Orientation = ScrollOrientation.Vertical, Padding = 0d }, SelectedTab == Tabs.VisitDetails);
            BuildVisitDetailsTab();


            if (sl_InjuredParty == null)
            {
                sl_InjuredParty = new StackLayout()
                {
                    BackgroundColor = Color.White,
                    IsVisible = false,
                    Orientation = StackOrientation.Vertical,
                    Padding = 15d,
                    Spacing = 5d,
                };
            }

            t_Tabs.AddTab("Injured Party", new ScrollView() { Content = sl_InjuredParty, Orientation = ScrollOrientation.Vertical, Padding = 0d }, SelectedTab == Tabs.InjuredParty);
            BuildInjuredPartyTab();

            if (sl_OffendingParty == null)
            {
                sl_OffendingParty = new StackLayout()
                {
                    BackgroundColor = Color.White,
                    IsVisible = false,
                    Orientation = StackOrientation.Vertical,
                    Padding = 15d,
                    Spacing = 5d,
                };
            }

            t_Tabs.AddTab("Offending Party", new ScrollView() { Content = sl_OffendingParty, Orientation = ScrollOrientation.Vertical, Padding = 0d }, SelectedTab == Tabs.OffendingParty);
            BuildOffendingPartyTab();

            if (sl_Injuries == null)
            {
                sl_Injuries = new StackLayout()
                {
                    BackgroundColor = Color.White,
                    IsVisible = false,
                    Orientation = StackOrientation.Vertical,
                    Padding = 15d,
                    Spacing = 5d,
                };
            }

            t_Tabs.AddTab("Injuries", new ScrollView() { Content = sl_Injuries, Orientation = ScrollOrientation.Vertical, Padding = 0d }, SelectedTab == Tabs.Injuries);
            BuildInjuriesTab();

            if (sl_Witnesses == null)
            {
                sl_Witnesses = new StackLayout()
                {
                    BackgroundColor = Color.White,
                    IsVisible = false,
                    Orientation = StackOrientation.Vertical,
                    Padding = 15d,
                    Spacing = 5d,
                };
            }

            t_Tabs.AddTab("Witnesses", new ScrollView() { Content = sl_Witnesses, Orientation = ScrollOrientation.Vertical, Padding = 0d }, SelectedTab == Tabs.Witnesses);
            BuildWitnessesTab();

            if (sl_ComplaintDetails == null)
            {
                sl_ComplaintDetails = new StackLayout()
                {
                    BackgroundColor = Color.White,
                    IsVisible = false,
                    Orientation = StackOrientation.Vertical,
                    Padding = 15d,
                    Spacing = 5d,
                };
            }

            t_Tabs.AddTab("Complaint Details", new ScrollView() { Content = sl_ComplaintDetails, Orientation = ScrollOrientation.Vertical, Padding = 0d }, SelectedTab == Tabs.ComplaintDetails);
            // The build method's name differs from both the section title and the field, so a
            // search for "ComplaintDetails" alone does not find it.
            BuildComplaintsTab();

            if (sl_Guest == null)
            {
                sl_Guest = new StackLayout()
                {
                    BackgroundColor = Color.White,
                    IsVisible = false,
                    Orientation = StackOrientation.Vertical,
                    Padding = 15d,
                    Spacing = 5d,
                };
            }

            t_Tabs.AddTab("Guest", new ScrollView() { Content = sl_Guest, Orientation = ScrollOrientation.Vertical, Padding = 0d }, SelectedTab == Tabs.Guest);
            BuildGuestTab();

            if (sl_Pub == null)
            {
                sl_Pub = new StackLayout()
                {
                    BackgroundColor = Color.White,
                    IsVisible = false,
                    Orientation = StackOrientation.Vertical,
                    Padding = 15d,
                    Spacing = 5d,
                };
            }

            t_Tabs.AddTab("Pub", new ScrollView() { Content = sl_Pub, Orientation = ScrollOrientation.Vertical, Padding = 0d }, SelectedTab == Tabs.Pub);
            BuildPubTab();

            if (sl_FollowUp == null)
            {
                sl_FollowUp = new StackLayout()
                {
                    BackgroundColor = Color.White,
                    IsVisible = false,
                    Orientation = StackOrientation.Vertical,
                    Padding = 15d,
                    Spacing = 5d,
                };
            }

            t_Tabs.AddTab("Follow-Up", new ScrollView() { Content = sl_FollowUp, Orientation = ScrollOrientation.Vertical, Padding = 0d }, SelectedTab == Tabs.FollowUp);
            BuildFollowUpTab();

            if (sl_Documents == null)
            {
                sl_Documents = new StackLayout()
                {
                    BackgroundColor = Color.White,
                    IsVisible = false,
                    Orientation = StackOrientation.Vertical,
                    Padding = 15d,
                    Spacing = 5d,
                };
            }

            t_Tabs.AddTab("Documents", new ScrollView() { Content = sl_Documents, Orientation = ScrollOrientation.Vertical, Padding = 0d }, SelectedTab == Tabs.Documents);
            BuildDocumentsTab();

            if (sl_Other == null)
            {
                sl_Other = new StackLayout()
                {
                    BackgroundColor = Color.White,
                    IsVisible = false,
                    Orientation = StackOrientation.Vertical,
                    Padding = 15d,
                    Spacing = 5d,
                };
            }

            t_Tabs.AddTab("Other", new ScrollView() { Content = sl_Other, Orientation = ScrollOrientation.Vertical, Padding = 0d }, SelectedTab == Tabs.Other);
            // Other is added last, so it is the final tab registered. After creating the layouts,
            // the method itself never changes any layout's visibility.
            BuildOtherTab();
        }
    }
}
