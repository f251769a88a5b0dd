/*
 * Hosts a swipeable carousel holding the user's own appraisals and, when allowed, a staff
 * appraisals list. The constructor takes the title from configurable page titles and always adds
 * the user page. It adds the staff page only when the multi-user has descendants or the staff
 * button is enabled. Size changes and SwitchPage pass the current width to the child pages so they
 * can scroll their navigation buttons into view. Landscape records the orientation from the last
 * size change.
 */
using System.Collections.Generic;

using Bravatec.Xamarin.Forms;

using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class AppraisalsPage : CarouselPage
    {
        private DataManager DataManager;
        public List<AppraisalAssignView> l_Assigns;
        public List<AppraisalAssignView> l_UserAssings;
        public List<AppraisalAssignView> l_StaffAssigns;
        public List<Bravatec.Core.Models.Api.Appraisal.Employee> l_Employees;
        public List<GenericLink> l_SiteLink;
        internal UserAppraisals p_UserApprs;
        internal StaffAppraisalsList p_StaffApprs;
        private double d_DeviceWidth;

        private bool b_Landscape;
        /// <summary>
        /// Set by OnSizeAllocated: true when width is at least height.
        /// </summary>
        internal bool Landscape
        {
            get
            {
                return b_Landscape;
            }
            set
            {
                b_Landscape = value;
            }
        }

        /// <summary>
        /// Replaced by the page title at the end of the constructor, so a custom title also becomes
        /// the term used here.
        /// </summary>
        internal string AppraisalsTerm = "Appraisals";
        internal string AppraisalsTermSingular = "appraisal";

        public enum AppraisalsPages
        {
            UserAppraisals,
            StaffAppraisals
        }

        public AppraisalsPage(DataManager dataManager, int? AppraisalId=null)
        {
            DataManager = dataManager;

            NavigationPage.SetHasNavigationBar(this, dataManager.Options.ShowNavBarMenu);


            BackgroundColor = dataManager.Options.PageBackground;

            // For example, a PageTitles entry mapping "Appraisals" to "Reviews" gives the title
            // "Reviews". A null dictionary or a missing key falls back to "Appraisals".
            Title = DataManager.Options.PageTitles != null && DataManager.Options.PageTitles.Keys.Contains("Appraisals") ? DataManager.Options.PageTitles["Appraisals"] : "Appraisals";
            this.BackgroundColor = DataManager.Options.PageBackground;
            if (this.DataManager.Options.BackgroundImage != null)
            {
                this.BackgroundImageSource = DataManager.Options.BackgroundImage;
            }
            p_UserApprs = new UserAppraisals(DataManager, this, AppraisalId);
            Children.Add(p_UserApprs);
            // The staff page is built whenever a multi-user exists, even if it is not shown.
            // Without a multi-user, p_StaffApprs stays null.
            if (DataManager.MultiUser != null)
            {
                p_StaffApprs = new StaffAppraisalsList(DataManager, this);
                // HasDescendants is nullable, and null is treated as false.
                if ((DataManager.MultiUser.HasDescendants != null && (bool)DataManager.MultiUser.HasDescendants) ||
                         DataManager.MultiUser.ShowStaffAppraisalsButton)
                {
                    Children.Add(p_StaffApprs);
                }
            }
            NavigationPage.SetHasBackButton(this, DataManager.Options.ShowNavbarButtons);
            NavigationPage.SetHasNavigationBar(this, DataManager.Options.ShowNavBarMenu);
            AppraisalsTerm = Title;
            // Drops one trailing "s", e.g. "appraisals" becomes "appraisal".
            if (AppraisalsTermSingular.EndsWith("s"))
            {
                AppraisalsTermSingular = AppraisalsTermSingular.Substring(0, AppraisalsTermSingular.Length - 1);
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            this.d_DeviceWidth = width;
            // A square size counts as landscape. Both branches pass the same width, since
            // d_DeviceWidth was just set to width.
            if (width < height)
            {
                this.b_Landscape = false;
                if (p_UserApprs != null)
                {
                    p_UserApprs.ScrollNavButtonIntoView(width);
                }

            }
            else
            {
                this.b_Landscape = true;
                if (p_UserApprs != null)
                {
                    p_UserApprs.ScrollNavButtonIntoView(this.d_DeviceWidth);
                }
            }
            // Receives the width even when the staff page was built but not added to Children.
            if (p_StaffApprs != null)
            {
                p_StaffApprs.ScrollNavButtonIntoView(this.d_DeviceWidth);
            }
        }
        internal void SwitchPage(AppraisalsPages NewPage)
        {
            // Posted to the main thread so callers on any thread can switch pages safely.
            Device.BeginInvokeOnMainThread(() =>
            {
                switch (NewPage)
                {
                    case AppraisalsPages.UserAppraisals:
                        this.CurrentPage = p_UserApprs;
                        p_UserApprs.ScrollNavButtonIntoView(this.d_DeviceWidth);
                        break;
                    case AppraisalsPages.StaffAppraisals:
                        this.CurrentPage = p_StaffApprs;
                        p_StaffApprs.ScrollNavButtonIntoView(this.d_DeviceWidth);
                        break;
                }
            });


        }
    }
}
