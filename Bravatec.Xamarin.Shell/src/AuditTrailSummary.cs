/*
 * One audited change: its type, the old and new values with their descriptions, and when it
 * happened, keyed by an integer id.
 */
using System;
namespace Bravatec.Xamarin.Shell
{
	public class AuditTrailSummary
	{
        public int Id { get; set; }
        public string ChangeType { get; set; }
        public string Oldvalue   { get; set; }
        public string NewValue   { get; set; }
        public DateTime ChangeDate { get; set; }
        public string OldDescription { get; set; }
        public string NewDescription { get; set; }
    }
}
