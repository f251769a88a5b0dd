using System;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// A points (miles) activity at the user's site (/v1/points/SiteActivity).
    /// </summary>
    public class SiteActivity
    {
        public DateTime Create_Date { get; set; }
        public int MultiUserId { get; set; }
        public string Notes { get; set; }
        public int Parent_Id { get; set; }
        public string Parent_Information { get; set; }
        public string ProfileUrl { get; set; }
        public int Value { get; set; }
    }
}
