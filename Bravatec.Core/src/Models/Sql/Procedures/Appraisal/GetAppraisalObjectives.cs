/*
 * Holds one appraisal objective row for a multi user. It carries the objective's text fields,
 * employee and manager ratings and comments, status, and completion dates. It ends with create and
 * amend audit values and an active flag. Each JsonProperty maps an all-lowercase key to a
 * PascalCase property, and each setter stores the value and then calls OnPropertyChanged with
 * nameof the property. No attribute sets NullValueHandling, so nulls are written as JSON nulls,
 * and a JSON null for any non-nullable field fails deserialization.
 */
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Sql.Procedures.Appraisal
{
    public class GetAppraisalObjectives : NotifyChangedProperty
    {
        /// <summary>
        /// Ids here are Int32, narrower than the long multi ids used by the onboarding and feed
        /// models, so values carried across must fit in 32 bits.
        /// </summary>
        private Int32 _AppraisalObjectiveId;
        private Int32 _MultiUserId;
        private Int32 _CreatedOnAppraisalAssignId;
        private String _ObjectiveTitle;
        private String _ObjectiveDescription;
        private String _ObjectiveType;
        private String _ActionsPast;
        private String _ActionsFuture;
        private String _Measure;
        private String _SupportRequired;
        /// <summary>
        /// Ratings are nullable, so an objective not yet rated by the employee or the manager stays
        /// null instead of reading as 0.
        /// </summary>
        private Int32? _EmployeeRating;
        private Int32? _ManagerRating;
        private String _Status;
        /// <summary>
        /// CompleteDate, TargetCompletionDate and ActualCompletionDate are nullable, so an
        /// objective with no such date set carries null for each.
        /// </summary>
        private DateTime? _CompleteDate;
        private String _EmployeeComments;
        private String _ManagerComments;
        private String _CompletionType;
        private DateTime? _TargetCompletionDate;
        private DateTime? _ActualCompletionDate;
        /// <summary>
        /// Create and amend values are non-nullable, so a row missing those keys yields 0 ids and
        /// DateTime.MinValue dates rather than null.
        /// </summary>
        private Int32 _CreateId;
        private DateTime _CreateDate;
        private Int32 _AmendId;
        private DateTime _AmendDate;
        /// <summary>
        /// Active is an Int32 flag, not a bool, so callers compare it numerically.
        /// </summary>
        private Int32 _Active;

        [JsonProperty("appraisalobjectiveid")]
        public Int32 AppraisalObjectiveId { get { return _AppraisalObjectiveId; } set { _AppraisalObjectiveId = value; OnPropertyChanged(nameof(AppraisalObjectiveId)); } }

        /// <summary>
        /// MultiUserId is non-nullable, so a row without the key deserializes to 0.
        /// </summary>
        [JsonProperty("multiuserid")]
        public Int32 MultiUserId { get { return _MultiUserId; } set { _MultiUserId = value; OnPropertyChanged(nameof(MultiUserId)); } }

        [JsonProperty("createdonappraisalassignid")]
        public Int32 CreatedOnAppraisalAssignId { get { return _CreatedOnAppraisalAssignId; } set { _CreatedOnAppraisalAssignId = value; OnPropertyChanged(nameof(CreatedOnAppraisalAssignId)); } }

        /// <summary>
        /// Title, description, type, actions, measure and support are free text and stay null when
        /// the row has none.
        /// </summary>
        [JsonProperty("objectivetitle")]
        public String ObjectiveTitle { get { return _ObjectiveTitle; } set { _ObjectiveTitle = value; OnPropertyChanged(nameof(ObjectiveTitle)); } }

        [JsonProperty("objectivedescription")]
        public String ObjectiveDescription { get { return _ObjectiveDescription; } set { _ObjectiveDescription = value; OnPropertyChanged(nameof(ObjectiveDescription)); } }

        [JsonProperty("objectivetype")]
        public String ObjectiveType { get { return _ObjectiveType; } set { _ObjectiveType = value; OnPropertyChanged(nameof(ObjectiveType)); } }

        [JsonProperty("actionspast")]
        public String ActionsPast { get { return _ActionsPast; } set { _ActionsPast = value; OnPropertyChanged(nameof(ActionsPast)); } }

        [JsonProperty("actionsfuture")]
        public String ActionsFuture { get { return _ActionsFuture; } set { _ActionsFuture = value; OnPropertyChanged(nameof(ActionsFuture)); } }

        [JsonProperty("measure")]
        public String Measure { get { return _Measure; } set { _Measure = value; OnPropertyChanged(nameof(Measure)); } }

        [JsonProperty("supportrequired")]
        public String SupportRequired { get { return _SupportRequired; } set { _SupportRequired = value; OnPropertyChanged(nameof(SupportRequired)); } }

        [JsonProperty("employeerating")]
        public Int32? EmployeeRating { get { return _EmployeeRating; } set { _EmployeeRating = value; OnPropertyChanged(nameof(EmployeeRating)); } }

        [JsonProperty("managerrating")]
        public Int32? ManagerRating { get { return _ManagerRating; } set { _ManagerRating = value; OnPropertyChanged(nameof(ManagerRating)); } }

        /// <summary>
        /// Status and CompletionType are plain strings, and this class applies no check to their
        /// values.
        /// </summary>
        [JsonProperty("status")]
        public String Status { get { return _Status; } set { _Status = value; OnPropertyChanged(nameof(Status)); } }

        [JsonProperty("completedate")]
        public DateTime? CompleteDate { get { return _CompleteDate; } set { _CompleteDate = value; OnPropertyChanged(nameof(CompleteDate)); } }

        [JsonProperty("employeecomments")]
        public String EmployeeComments { get { return _EmployeeComments; } set { _EmployeeComments = value; OnPropertyChanged(nameof(EmployeeComments)); } }

        [JsonProperty("managercomments")]
        public String ManagerComments { get { return _ManagerComments; } set { _ManagerComments = value; OnPropertyChanged(nameof(ManagerComments)); } }

        [JsonProperty("completiontype")]
        public String CompletionType { get { return _CompletionType; } set { _CompletionType = value; OnPropertyChanged(nameof(CompletionType)); } }

        [JsonProperty("targetcompletiondate")]
        public DateTime? TargetCompletionDate { get { return _TargetCompletionDate; } set { _TargetCompletionDate = value; OnPropertyChanged(nameof(TargetCompletionDate)); } }

        [JsonProperty("actualcompletiondate")]
        public DateTime? ActualCompletionDate { get { return _ActualCompletionDate; } set { _ActualCompletionDate = value; OnPropertyChanged(nameof(ActualCompletionDate)); } }

        /// <summary>
        /// int and Int32 name the same type, so CreateId and AmendId match the Int32 fields behind
        /// them.
        /// </summary>
        [JsonProperty("createid")]
        public int CreateId { get { return _CreateId; } set { _CreateId = value; OnPropertyChanged(nameof(CreateId)); } }

        [JsonProperty("createdate")]
        public DateTime CreateDate { get { return _CreateDate; } set { _CreateDate = value; OnPropertyChanged(nameof(CreateDate)); } }

        [JsonProperty("amendid")]
        public int AmendId { get { return _AmendId; } set { _AmendId = value; OnPropertyChanged(nameof(AmendId)); } }

        [JsonProperty("amenddate")]
        public DateTime AmendDate { get { return _AmendDate; } set { _AmendDate = value; OnPropertyChanged(nameof(AmendDate)); } }

        [JsonProperty("active")]
        public Int32 Active { get { return _Active; } set { _Active = value; OnPropertyChanged(nameof(Active)); } }
    }
}
