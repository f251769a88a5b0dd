namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// One course's statistics for a multi user; RecordType "Custom" marks a custom course whose id is in ProductId.
    /// </summary>
    public class MIRIVOMultiUserStatsResult : MIRIVOSingleUserStatsResult
    {
        public string CurrentStatus { get; set; }
        public int MultiUserId { get; set; }
        public string RecordType { get; set; }
    }
}
