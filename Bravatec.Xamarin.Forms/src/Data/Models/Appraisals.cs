/*
 * Plain data holders for appraisal records: an assigned-appraisal view with employee, manager,
 * line-manager and date details, and an objective record. The new-objective page builds an
 * objective from the view, posts it, and then adds a second copy carrying the returned id to the
 * parent page's list.
 */
using System;

namespace Bravatec.Xamarin.Forms
{
    /// <summary>An appraisal assigned to an employee, with the people and dates involved.</summary>
    public class AppraisalAssignView
    {
        public int AppraisalAssignId { get; set; }
        public int AppraisalId { get; set; }
        public string Title { get; set; }
        public string AppraisalTerm { get; set; }
        public string AppraisalStatus { get; set; }
        public int? AppraisalEnded { get; set; }
        public string Introduction { get; set; }
        public string IntroVideoUrl { get; set; }
        public int? MultiId { get; set; }

        public string Employee { get; set; }
        /// <summary>
        /// Used as the new objective's MultiUserId when it is posted.
        /// </summary>
        public int EmployeeMultiUserId { get; set; }
        public int? EmployeeMultiId { get; set; }
        public int? EmployeeSiteId { get; set; }
        public int? EmployeeDivisionId { get; set; }
        public int? EmployeePositionId { get; set; }

        public string Manager { get; set; }
        public int ManagerMultiUserId { get; set; }
        public int? ManagerPositionId { get; set; }
        /// <summary>Whose answers count as the manager's.</summary>
        public int ManagerAnswerMuid { get; set; }
        public string LineManager { get; set; }
        public int? LineManagerMultiUserId { get; set; }
        public string LineManComments { get; set; }
        public int? HasLineManager { get; set; }

        public DateTime? AssignDate { get; set; }
        public DateTime? CompleteDate { get; set; }
        public DateTime? MeetingDate { get; set; }
        public string MeetingLocation { get; set; }
        public DateTime? ArchivedDate { get; set; }
        public int? ArchivedById { get; set; }
    }

    /// <summary>
    /// One objective; it is posted with AppraisalObjectiveId 0, and the local copy takes its key
    /// from the single id the service returns.
    /// </summary>
    public class AppraisalObjectives
    {
        public int AppraisalObjectiveId { get; set; }
        /// <summary>
        /// Filled from the view's AppraisalAssignId when an objective is created.
        /// </summary>
        public int CreatedOnAppraisalAssignId { get; set; }
        public int MultiUserId { get; set; }
        /// <summary>
        /// Set to the signed-in user's MultiUserId in the posted objective.
        /// </summary>
        public int? AmendId { get; set; }
        /// <summary>
        /// Set to 1 for a newly created objective.
        /// </summary>
        public int Active { get; set; }
        public string ObjectiveTitle { get; set; }
        public string ObjectiveDescription { get; set; }
        /// <summary>
        /// Filled from the question's QuestionParameters; the text typed in the "Type" editor goes
        /// to ObjectiveDescription instead.
        /// </summary>
        public string ObjectiveType { get; set; }
        public string Measure { get; set; }
        public string ActionsPast { get; set; }
        public string ActionsFuture { get; set; }
        public string SupportRequired { get; set; }
        public string Status { get; set; }
        public string CompletionType { get; set; }
        public string EmployeeComments { get; set; }
        public string ManagerComments { get; set; }
        public string EmployeeRating { get; set; }
        public string ManagerRating { get; set; }
        public DateTime? TargetCompletionDate { get; set; }
        public DateTime? ActualCompletionDate { get; set; }
        public DateTime? CompleteDate { get; set; }
    }
}
