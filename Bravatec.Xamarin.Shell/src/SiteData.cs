/*
 * Site record: numeric id, company name, first address line, postcode, create and amend
 * timestamps, and a parent site id that is null when none is set.
 */
using System;

namespace Bravatec.Xamarin.Shell
{
    public class SiteData
    {
        public int MultiId { get; set; }
        public string CompanyName { get; set; }
        public string Address1 { get; set; }
        public string Postcode { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime AmendDate { get; set; }
        public int? Parent_MultiId { get; set; }
    }
}
