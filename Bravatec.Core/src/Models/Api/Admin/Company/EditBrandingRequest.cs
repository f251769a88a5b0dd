/*
 * Pairs a Branding object with the URL to update, as plain auto-properties with no change
 * notification or JSON names.
 */
using Bravatec.Core.Models.Api.Campus.Admin;
using Bravatec.Core.Models;

namespace Bravatec.Core.Models.Api.Admin.Company
{
    public class EditBrandingRequest
    {
        public Branding BrandingRequest { get; set; }
        public string UrlToUpdate { get; set; }
    }
}
