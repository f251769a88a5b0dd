/*
 * Holds one course's progress row for a user. Most counts, times and percentages are nullable, so
 * each may be absent and anything drawing the row has to allow for null; DaysSinceOnline,
 * CourseReset and the ids are plain ints.
 */
using System;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// One course's progress figures for a user, as the stats pages draw them.
    /// </summary>
    public class CourseStat
    {
        public DateTime? ActionDate { get; set; }
        public int CourseReset { get; set; }
        public string CourseStatus { get; set; }
        public double? CourseTime { get; set; }
        public string CurrentStatus { get; set; }
        public bool CustomCourse { get; set; }
        public int DaysSinceOnline { get; set; }
        public double? ExamTime { get; set; }
        public DateTime? FirstTransaction { get; set; }
        public DateTime? LastQuestion { get; set; }
        public int MultiUserId { get; set; }
        public int? PagesComplete { get; set; }
        public double? PassPercent { get; set; }
        public double? PercentPagesComplete { get; set; }
        public double? PercentQuestionsCorrect { get; set; }
        public string Product { get; set; }
        public string ProductColourHex { get; set; }
        public string ProductIconUrl { get; set; }
        public int ProductId { get; set; }
        public int SingleId { get; set; }
        public int? TotalAttempts { get; set; }
        public int? TotalCorrect { get; set; }
        public int? TotalPages { get; set; }
        public int? TotalQuestions { get; set; }
    }
}
