using System;

namespace Bravatec.Xamarin.Forms
{
    /// <summary>A certificate a company user earned: a product, custom course or event course passed on PassDate.</summary>
    public class GetMultiUserPassDatesResult
    {
        public int CertId { get; set; }
        public int MultiUserId { get; set; }
        public int ProductId { get; set; }
        public int CustomCourseId { get; set; }
        public int EventCourseId { get; set; }
        /// <summary>1 when the pass was recorded by hand rather than earned in the course.</summary>
        public int FakedPass { get; set; }
        public DateTime PassDate { get; set; }
    }

    /// <summary>A product a single (non-company) user passed on PassDate.</summary>
    public class GetSingleUserPassDatesResult
    {
        public int SingleId { get; set; }
        public int ProductId { get; set; }
        public DateTime PassDate { get; set; }
    }

    /// <summary>Average minutes spent on a course and its exam: by the user, across Bravatec and across the company.</summary>
    public class HTMLConsoleStatsSummary
    {
        public double CourseTime { get; set; }
        public double ExamTime { get; set; }
        public double BravatecCourseTime { get; set; }
        public double BravatecExamTime { get; set; }
        public double CompanyCourseTime { get; set; }
        public double CompanyExamTime { get; set; }
    }

    /// <summary>One question of a course the user answered, with the answer given.</summary>
    public class MultiUsersAnswersQuery
    {
        public string Reference { get; set; }
        public string Question { get; set; }
        public string Value { get; set; }
        public bool IsCorrect { get; set; }
    }

    /// <summary>
    /// A team member's status on one course. RecordType 1 is a product (ProductId), 2 a custom course
    /// (ProductId holds the custom course id). CurrentStatus is "-1" passed, "-2" failed, "-3" not
    /// started, otherwise the percentage done.
    /// </summary>
    public class MIRIVOCombinedDescendantsQuery
    {
        public int MultiUserId { get; set; }
        public int MultiId { get; set; }
        public int ProductId { get; set; }
        public int RecordType { get; set; }
        public string CurrentStatus { get; set; }

        /// <summary>CurrentStatus in words: "Passed", "Failed", "Not Started", or the percentage done.</summary>
        public string CurrentStatusCalc
        {
            get
            {
                switch (CurrentStatus)
                {
                    case "-1": return "Passed";
                    case "-2": return "Failed";
                    case "-3": return "Not Started";
                    default: return CurrentStatus;
                }
            }
        }
    }

    /// <summary>Summary of a manager's team: how many completed or never started, and the most and least used courses.</summary>
    public class MIRIVONextGenDescendantSummary
    {
        public decimal PercentCompliant { get; set; }
        public decimal PercentNotStarted { get; set; }
        /// <summary>Number of courses not started, over the whole team.</summary>
        public int NotStarted { get; set; }
        public string MostAccessed { get; set; }
        public int? MostAccessedProductId { get; set; }
        public string LeastAccessed { get; set; }
        public int? LeastAccessedProductId { get; set; }
    }

    /// <summary>A user of a hierarchy, as sent to ask for counts per user.</summary>
    public class Base_MultiUsersHierarchyInfoLite
    {
        public int MultiUserId { get; set; }
        public string ExternalRef { get; set; }
        public int NodeLevel { get; set; }
    }

    /// <summary>A user directly below another in the hierarchy; HasChildren is 1 when they manage anyone.</summary>
    public class Base_MultiUsersHierarchyInfoLiteExtended
    {
        public int MultiUserId { get; set; }
        public string Firstname { get; set; }
        public string Surname { get; set; }
        public string Position { get; set; }
        public int HasChildren { get; set; }
    }
}
