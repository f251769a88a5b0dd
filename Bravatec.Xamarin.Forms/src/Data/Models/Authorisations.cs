using System.Collections.Generic;

namespace Bravatec.Xamarin.Forms
{
    public class AuthorisationAssignToolCount
    {
        public int Number_of_outstanding_authorisation_assigns { get; set; }
    }

    /// <summary>A staff member's checklist assignments and the evidence uploaded for them.</summary>
    public class StaffAssignsEvidence
    {
        public List<AuthorisationAssignV2> l_StaffAssigns { get; set; }
        public List<GenericLink> l_EvidenceUploaded { get; set; }
    }

    /// <summary>An authorisation (checklist item) assignment of the v2 checklists.</summary>
    public class AuthorisationAssignV2 : AuthorisationsAssign_View, Bravatec.Core.Interfaces.Api.IItem
    {
        public long? Id { get; set; }

        /// <summary>The kind of item: 99 is a folder's final sign-off.</summary>
        public int? Allowcomments { get; set; }
        public decimal AuthorisationGroupID { get; set; }
        public int? AuthorisationDisplayOrder { get; set; }
        public string Description { get; set; }
        public string Authoriser_Full_Name { get; set; }
        public bool Manager_Only { get; set; }
        public bool SignedOffTickAll { get; set; }
        public string TopMostRoleId { get; set; }
        public string TopRoleDescription { get; set; }
        /// <summary>The user the item is assigned to.</summary>
        public MultiUserAuthsSummary Assignee { get; set; }
    }
}
