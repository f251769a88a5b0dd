using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Forms
{
    /// <summary>A user signed in without a company (single) account.</summary>
    public class Single
    {
        public int SingleId { get; set; }
        public string UserName { get; set; }
        public string Firstname { get; set; }
        public string Surname { get; set; }
    }

    /// <summary>
    /// The signed-in company user with what the app works out about them at sign-in: their
    /// configuration, position and site names and what they may see.
    /// </summary>
    public class MultiUserExtended : MultiUser
    {
        /// <summary>Generic configuration that applies to the user at any level (company, site, user).</summary>
        public List<Generic_Configuration> GenericConfigMultiLevel { get; set; } = new List<Generic_Configuration>();
        public string Position { get; set; }
        public string Site { get; set; }
        /// <summary>Whether the user manages anyone; null until known.</summary>
        public bool? HasDescendants { get; set; }
        public bool HasSiteDescendants { get; set; }
        public bool ShowStaffAppraisalsButton { get; set; }
        public bool ShowIncidentsButton { get; set; }
        public bool ManagerOnlyCerts { get; set; }
        public bool IsSocialLearningReviewer { get; set; }
        public string NotificationEmail { get; set; }
        public int EventTrainerId { get; set; }
        public List<Menu.NotificationBubble> NotificationBubbles { get; set; }

        /// <summary>
        /// Looks up where resource resourceId is stored and hands its address to completed; when
        /// there is none, page tells the user.
        /// </summary>
        public async Task GetAzureStorageUrlAsync(decimal resourceId, Page page, Action<string> completed)
        {
            var (found, resource) = await new DataAccess().CallApiAsync<JObject>($"/v1/bookshelf/ResourceId?Id={(int)resourceId}&GetAzureUrl=true", RequestMethod.GET);
            string url = (string)resource?["AzureUrl"];
            if (found && !string.IsNullOrEmpty(url))
                completed(url);
            else
                await page.DisplayAlert("Oops", "This file could not be found.", "OK");
        }
    }

    public class MultiUserSummary
    {
        public int MultiUserId { get; set; }
        public int MultiId { get; set; }
        public string Title { get; set; }
        public string Firstname { get; set; }
        public string Surname { get; set; }
        public string FullName => Firstname + " " + Surname;
        public string Position { get; set; }
        public int PositionId { get; set; }
        public int SiteId { get; set; }
        public string SiteName { get; set; }
        public string Division { get; set; }
        public int? VirtualUser { get; set; }
    }

    /// <summary>A user in the authorisations lists, with their outstanding count.</summary>
    public class MultiUserAuthsSummary : MultiUserSummary
    {
        public int Site { get; set; }
        public AuthorisationAssignToolCount aat_Count { get; set; }
        /// <summary>The user's place in the hierarchy, when known.</summary>
        public HierarchyUser User { get; set; }
    }

    public class HierarchyUser
    {
        public int MultiUserId { get; set; }
        public string Hierarchy_Ref { get; set; }
        public int? NodeLevel { get; set; }
    }

    /// <summary>What a user's profile page shows: the user, their position, bio and picture.</summary>
    public class Profile
    {
        public MultiUser mu_Profile { get; set; }
        public Bravatec.Core.Models.Onboarding.ThirdParty.Position p_Position { get; set; }
        public List<Site_View> l_Sites { get; set; }
        public Generic_Configuration Bio { get; set; }
        public int ProfilePictureId { get; set; }
        public string ProfilePicValue { get; set; }
    }

    public class Roles
    {
        public int RoleId { get; set; }
        public int MultiId { get; set; }
        public string Description { get; set; }
        public string Colour { get; set; }
    }

    /// <summary>One entry of the user's activity feed (or, with Unseen_Count, its summary).</summary>
    public class ActivityView
    {
        public int Id { get; set; }
        public string Text { get; set; }
        public string Detail { get; set; }
        public string Action { get; set; }
        public string Path { get; set; }
        public bool Seen { get; set; }
        public bool Acknowledged { get; set; }
        public int Unseen_Count { get; set; }
        public DateTime UTC_Create_Date { get; set; }
    }
}
