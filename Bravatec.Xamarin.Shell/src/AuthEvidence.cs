using System.Collections.Generic;
using Bravatec.Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// The evidence and resource settings, the viewed resources and the uploaded evidence links of a
    /// user's authorisations (/v1/authorisations/Evidence).
    /// </summary>
    public class AuthEvidence
    {
        public List<Generic_Configuration> l_EvidenceConfig { get; set; } = new List<Generic_Configuration>();
        public List<GenericLink> l_EvidenceUploaded { get; set; } = new List<GenericLink>();
        public List<Generic_Configuration> l_ResourceConfig { get; set; } = new List<Generic_Configuration>();
        public List<GetMultiUserResourcesViewedResult> l_ViewedResourceIds { get; set; } = new List<GetMultiUserResourcesViewedResult>();
    }
}
