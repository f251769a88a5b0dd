using System.Collections.Generic;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// Describes who's appraisals are requested
    /// </summary>
    public class AppraisalRequest
    {
        /// <summary>
        /// appraisal_id, may be set when "requester" loading page is the appraisal reviewer, and not the appraiser and wants to load a specific appraisal
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// the managers 'team' the requestor wants to load
        /// </summary>
        public List<SelectionConfig> Managers { get; set; }

        /// <summary>
        /// the 'team' the requestor wants to load
        /// </summary>
        public List<SelectionConfig> Team { get; set; }

        /// <summary>
        /// A flag to indicate a request for the whole teams active/open appraisals
        /// </summary>
        public bool AllTeam { get; set; }

        /// <summary>
        /// A flag to indicate a request for all unassigned active/open appraisals
        /// </summary>
        public bool AllUnassigned { get; set; }

        /// <summary>
        /// the number of unassigned appraisals the person can access
        /// </summary>
        public long UnassignedCount { get; set; }

        /// <summary>
        /// Used exclusively for the appraisal warning generation
        /// </summary>
        public int? LineManagerId { get; set; }
    }

    /// <summary>
    /// configuration of teams (and sub teams) for the requestor to access
    /// </summary>
    public class SelectionConfig
    {
        /// <summary>
        /// person_id, or requisition_id, or job_team_id
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// 1 = person,
        /// 2 = managerial job,
        /// 3 = team,
        /// 4 = division
        /// </summary>
        public int TypeId { get; set; }
    }
}
