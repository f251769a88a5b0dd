using System.Collections.Generic;
using Bravatec.Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// The signed-in user's authorisations, their groups and the user's assignments
    /// (/v1/authorisations/GroupsAuthsAndAssigns).
    /// </summary>
    public class GroupsAuthsAndAssigns
    {
        public List<Authorisations> l_Auths { get; set; } = new List<Authorisations>();
        public List<AuthorisationGroups> l_AuthGroups { get; set; } = new List<AuthorisationGroups>();
        public List<AuthorisationAssignV2> l_AuthAssigns { get; set; } = new List<AuthorisationAssignV2>();
    }
}
