/*
 * Holds one course's statistics for a single user as the API returns them, and has no behaviour of
 * its own. The nullable members may be absent from a record. MIRIVOMultiUserStatsResult extends
 * it.
 */
namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// One course's statistics for a single (non multi) user (/v1/stats/SingleStatsSummary).
    /// </summary>
    public class MIRIVOSingleUserStatsResult
    {
        /// <summary>
        /// The date fields stay as the strings received and are not parsed here.
        /// </summary>
        public string ActionDate { get; set; }
        public int? Attempts { get; set; }
        public int? Correct { get; set; }
        public double? CourseTime { get; set; }
        public int DaysSinceOnline { get; set; }
        public string Description { get; set; }
        public double? ExamTime { get; set; }
        public string FirstTransactionDate { get; set; }
        public string LastQuestionDate { get; set; }
        public int? PageCount { get; set; }
        public double? PassPercent { get; set; }
        public double? PercentPagesComplete { get; set; }
        public double? PercentQuestionsCorrect { get; set; }
        /// <summary>
        /// For a custom course in the multi user subclass, this holds the custom course's id.
        /// </summary>
        public int ProductId { get; set; }
        public int SingleId { get; set; }
        public int? TotalPages { get; set; }
        public int? TotalQuestions { get; set; }
    }
}
