/*
 * Defines the appraisal module payload. An Appraisal root holds an assignment, a list of sections
 * and a list of objectives. Each section holds a list of questions, and each question holds a list
 * of answers. Nearly every property in the section, question, answer and objective classes stores
 * its value in a private field and then passes a name to OnPropertyChanged; the root's members and
 * a question's Answers are auto-properties and raise nothing. Json.NET maps each backed property
 * to a lower-case key and, through NullValueHandling.Ignore, leaves nulls out when writing and
 * skips null tokens when reading. Nothing here validates, converts or links the values; they pass
 * unchanged between JSON and any listener.
 */
using Bravatec.Core.Interfaces.Api.Modules;
using Bravatec.Core.Models.Api.Appraisal;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Bravatec.Core.Models.Api.Modules
{
    /// <summary>
    /// Root of the module payload. Its members carry no JsonProperty attributes, so Json.NET writes
    /// them under their C# names as spelled ("MultiId", "assignment", "sections") and writes nulls
    /// instead of omitting them. Being auto-properties, they never call OnPropertyChanged, so
    /// assigning a new list here sends no change notice.
    /// </summary>
    public class Appraisal : NotifyChangedProperty, IModuleData
    {
        /// <summary>
        /// Nullable, so a root that has no identifier reads null rather than 0; a JSON null keeps
        /// it null.
        /// </summary>
        public long? Id { get; set; }
        /// <summary>
        /// Int64 is the same type as long, but unlike Id it cannot be null: a missing key leaves it
        /// at 0.
        /// </summary>
        public Int64 MultiId { get; set; }
        /// <summary>
        /// The lower-case property name is also its JSON key, because no attribute renames it.
        /// </summary>
        public AssignView assignment { get; set; }
        /// <summary>
        /// Collection of custom linked questions, grouped into sections
        /// </summary>
        public List<AppraisalSection> sections { get; set; }
        /// <summary>
        /// Collection of linked objectives
        /// </summary>
        public List<AppraisalObjective> objectives { get; set; }
    }

    /// <summary>
    /// One titled group of questions. Each setter assigns the field first and notifies afterwards,
    /// so a listener that reads the property while handling the notice sees the new value. No
    /// equality check is made, so assigning the same value again still notifies.
    /// </summary>
    public class AppraisalSection : NotifyChangedProperty
    {
        long _sectionid;
        /// <summary>
        /// A long cannot hold null: with NullValueHandling.Ignore a JSON null here is skipped
        /// instead of failing, and the field keeps 0.
        /// </summary>
        [JsonProperty("appraisalsectionid", NullValueHandling = NullValueHandling.Ignore)]
        public long AppraisalSectionId
        {
            get
            {
                return _sectionid;
            }
            set
            {
                _sectionid = value;
                OnPropertyChanged("Id");
            }
        }
        string _title;
        [JsonProperty("title", NullValueHandling = NullValueHandling.Ignore)]
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }
        int? _sectionorder;
        /// <summary>
        /// Nullable, so a section can have no order at all. Code that sorts sections must decide
        /// where a null order goes.
        /// </summary>
        [JsonProperty("sectionorder", NullValueHandling = NullValueHandling.Ignore)]
        public int? SectionOrder
        {
            get
            {
                return _sectionorder;
            }
            set
            {
                _sectionorder = value;
                OnPropertyChanged("Order");
            }
        }
        /// <summary>
        /// Backing field for the Questions property further down, declared here ahead of
        /// Introduction.
        /// </summary>
        List<AppraisalQuestion> _questions;
        string _introduction;
        [JsonProperty("introduction", NullValueHandling = NullValueHandling.Ignore)]
        public string Introduction
        {
            get
            {
                return _introduction;
            }
            set
            {
                _introduction = value;
                OnPropertyChanged("Introduction");
            }
        }
        /// <summary>
        /// Assigning a new list calls OnPropertyChanged("Questions"). Adding to or removing from
        /// the existing List&lt;T&gt; does not, because List&lt;T&gt; raises no change events. A
        /// null list is left out of the written JSON.
        /// </summary>
        [JsonProperty("questions", NullValueHandling = NullValueHandling.Ignore)]
        public List<AppraisalQuestion> Questions
        {
            get
            {
                return _questions;
            }
            set
            {
                _questions = value;
                OnPropertyChanged("Questions");
            }
        }
    }
    

    /// <summary>
    /// An appraisal question
    /// </summary>
    public class AppraisalQuestion : NotifyChangedProperty
    {
        #region ** variables **
        long _appraisalquestionid;
        /// <summary>
        /// Each question property uses the same store-then-notify setter, with the notice name
        /// equal to the property name. The key "appraisalquestionid" is a long, so a missing or
        /// null value leaves 0.
        /// </summary>
        [JsonProperty("appraisalquestionid", NullValueHandling = NullValueHandling.Ignore)]
        public long AppraisalQuestionId
        {
            get
            {
                return _appraisalquestionid;
            }
            set
            {
                _appraisalquestionid = value;
                OnPropertyChanged("AppraisalQuestionId");
            }
        }
        long _appraisalId;
        /// <summary>
        /// Key "appraisalid". Because this is non-nullable, a question sent without it reads 0
        /// rather than null.
        /// </summary>
        [JsonProperty("appraisalid", NullValueHandling = NullValueHandling.Ignore)]
        public long AppraisalId
        {
            get
            {
                return _appraisalId;
            }
            set
            {
                _appraisalId = value;
                OnPropertyChanged("AppraisalId");
            }
        }
        long _appraisalSectionId;
        /// <summary>
        /// Uses the same JSON key as AppraisalSection.AppraisalSectionId, so a question and its
        /// section are written with one field name for the section id.
        /// </summary>
        [JsonProperty("appraisalsectionid", NullValueHandling = NullValueHandling.Ignore)]
        public long AppraisalSectionId
        {
            get
            {
                return _appraisalSectionId;
            }
            set
            {
                _appraisalSectionId = value;
                OnPropertyChanged("AppraisalSectionId");
            }
        }
        string _title;
        [JsonProperty("title", NullValueHandling = NullValueHandling.Ignore)]
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        string _description;
        /// <summary>
        /// Plain text. A null description is omitted on write rather than sent as null.
        /// </summary>
        [JsonProperty("description", NullValueHandling = NullValueHandling.Ignore)]
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }
        string _questionType;
        /// <summary>
        /// Kept as a free string. Nothing in this class limits it to a fixed set of values or
        /// checks it against QuestionParameters.
        /// </summary>
        [JsonProperty("questiontype", NullValueHandling = NullValueHandling.Ignore)]
        public string QuestionType
        {
            get
            {
                return _questionType;
            }
            set
            {
                _questionType = value;
                OnPropertyChanged("QuestionType");
            }
        }
        string _parameters;
        /// <summary>
        /// The key "questionparameters" differs from the field name _parameters. The content is
        /// held as one opaque string and is not parsed here.
        /// </summary>
        [JsonProperty("questionparameters", NullValueHandling = NullValueHandling.Ignore)]
        public string QuestionParameters
        {
            get
            {
                return _parameters;
            }
            set
            {
                _parameters = value;
                OnPropertyChanged("QuestionParameters");
            }
        }
        int? _order;
        /// <summary>
        /// Nullable: null means no order was given, which is different from an explicit 0.
        /// </summary>
        [JsonProperty("questionorder", NullValueHandling = NullValueHandling.Ignore)]
        public int? QuestionOrder
        {
            get
            {
                return _order;
            }
            set
            {
                _order = value;
                OnPropertyChanged("QuestionOrder");
            }
        }
        string _target;
        [JsonProperty("target", NullValueHandling = NullValueHandling.Ignore)]
        public string Target
        {
            get
            {
                return _target;
            }
            set
            {
                _target = value;
                OnPropertyChanged("Target");
            }
        }
        string _mandatory;
        /// <summary>
        /// Held as a string, not a bool, so whatever text the JSON carries is kept as it is.
        /// Nothing here turns it into true or false.
        /// </summary>
        [JsonProperty("mandatory", NullValueHandling = NullValueHandling.Ignore)]
        public string Mandatory
        {
            get
            {
                return _mandatory;
            }
            set
            {
                _mandatory = value;
                OnPropertyChanged("Mandatory");
            }
        }
        long? _linkedQuestionId;
        /// <summary>
        /// Nullable long: null when the question carries no linked id. When present it has the same
        /// width as AppraisalQuestionId.
        /// </summary>
        [JsonProperty("linkedquestionid", NullValueHandling = NullValueHandling.Ignore)]
        public long? LinkedQuestionId
        {
            get
            {
                return _linkedQuestionId;
            }
            set
            {
                _linkedQuestionId = value;
                OnPropertyChanged("LinkedQuestionId");
            }
        }
        /// <summary>
        /// Answers relevant to this question
        /// </summary>
        public List<AppraisalAnswer> Answers { get; set; }

        #endregion
    }
    /// <summary>
    /// An answer to an appraisal question
    /// </summary>
    public class AppraisalAnswer : NotifyChangedProperty
    {
        #region variables
        int _appraisalanswerid;
        /// <summary>
        /// Every answer property follows the same pattern: the setter stores the field, then passes
        /// the property's own name to OnPropertyChanged. An int key like this one reads 0 when the
        /// JSON omits it or sends null.
        /// </summary>
        [JsonProperty("appraisalanswerid", NullValueHandling = NullValueHandling.Ignore)]
        public int AppraisalAnswerId
        {
            get
            {
                return _appraisalanswerid;
            }
            set
            {
                _appraisalanswerid = value;
                OnPropertyChanged("AppraisalAnswerId");
            }
        }
        int _multiuserId;
        /// <summary>
        /// Non-nullable int, so an answer without a "multiuserid" key reads 0.
        /// </summary>
        [JsonProperty("multiuserid", NullValueHandling = NullValueHandling.Ignore)]
        public int MultiUserId
        {
            get
            {
                return _multiuserId;
            }
            set
            {
                _multiuserId = value;
                OnPropertyChanged("MultiUserId");
            }
        }

        int _appraisalQuestionId;
        /// <summary>
        /// Shares the key "appraisalquestionid" with AppraisalQuestion.AppraisalQuestionId. Nothing
        /// in this class checks that the value matches a question in the payload.
        /// </summary>
        [JsonProperty("appraisalquestionid", NullValueHandling = NullValueHandling.Ignore)]
        public int AppraisalQuestionId
        {
            get
            {
                return _appraisalQuestionId;
            }
            set
            {
                _appraisalQuestionId = value;
                OnPropertyChanged("AppraisalQuestionId");
            }
        }
        int? _createId;
        /// <summary>
        /// Nullable here, so an absent creator stays null. AppraisalObjective.CreateId is
        /// non-nullable and would read 0 instead.
        /// </summary>
        [JsonProperty("createid", NullValueHandling = NullValueHandling.Ignore)]
        public int? CreateId
        {
            get
            {
                return _createId;
            }
            set
            {
                _createId = value;
                OnPropertyChanged("CreateId");
            }
        }
        string _answerValue;
        /// <summary>
        /// Stored as text for every question type. No parsing against QuestionType or
        /// QuestionParameters happens here.
        /// </summary>
        [JsonProperty("answervalue", NullValueHandling = NullValueHandling.Ignore)]
        public string AnswerValue
        {
            get
            {
                return _answerValue;
            }
            set
            {
                _answerValue = value;
                OnPropertyChanged("AnswerValue");
            }
        }
        string _comments;
        /// <summary>
        /// Free text. A null value is dropped when the answer is written.
        /// </summary>
        [JsonProperty("comments", NullValueHandling = NullValueHandling.Ignore)]
        public string Comments
        {
            get
            {
                return _comments;
            }
            set
            {
                _comments = value;
                OnPropertyChanged("Comments");
            }
        }
        int? _answerOveridden;
        /// <summary>
        /// Json.NET writes the key exactly as given here, so the spelling "answeroveridden" is what
        /// goes out. Being an int?, an absent value stays distinct from 0.
        /// </summary>
        [JsonProperty("answeroveridden", NullValueHandling = NullValueHandling.Ignore)]
        public int? AnswerOveridden
        {
            get
            {
                return _answerOveridden;
            }
            set
            {
                _answerOveridden = value;
                OnPropertyChanged("AnswerOveridden");
            }
        }
        int _appraisalAssignId;
        /// <summary>
        /// Non-nullable, so a missing key leaves 0. The same key name appears in no other class in
        /// this file.
        /// </summary>
        [JsonProperty("appraisalassignid", NullValueHandling = NullValueHandling.Ignore)]
        public int AppraisalAssignId
        {
            get
            {
                return _appraisalAssignId;
            }
            set
            {
                _appraisalAssignId = value;
                OnPropertyChanged("AppraisalAssignId");
            }
        }
        #endregion
    }




    /// <summary>
    /// An objective set by an employee during an appraisal
    /// </summary>
    public class AppraisalObjective : NotifyChangedProperty
    {
        #region Variables and Properties
        private int _id;
        /// <summary>
        /// Objective properties pack getter and setter onto one line. Each setter assigns the field
        /// and then passes the property's own name to OnPropertyChanged, so the notice name and the
        /// property name always match here.
        /// </summary>
        [JsonProperty("appraisalobjectiveid", NullValueHandling = NullValueHandling.Ignore)]
        public int AppraisalObjectiveId { get { return _id; } set { _id = value; OnPropertyChanged("AppraisalObjectiveId"); } }
        private int _multiUserId;
        [JsonProperty("multiuserid", NullValueHandling = NullValueHandling.Ignore)]
        public int MultiUserId { get { return _multiUserId; } set { _multiUserId = value; OnPropertyChanged("MultiUserId"); } }
        private int _createdOnAppraisalAssignId;
        /// <summary>
        /// Key "createdonappraisalassignid". As an int it reads 0 when the JSON leaves it out.
        /// </summary>
        [JsonProperty("createdonappraisalassignid", NullValueHandling = NullValueHandling.Ignore)]
        public int CreatedOnAppraisalAssignId { get { return _createdOnAppraisalAssignId; } set { _createdOnAppraisalAssignId = value; OnPropertyChanged("CreatedOnAppraisalAssignId"); } }
        private string _title;
        /// <summary>
        /// The JSON keys for title, description and type carry an "objective" prefix that the
        /// backing fields drop.
        /// </summary>
        [JsonProperty("objectivetitle", NullValueHandling = NullValueHandling.Ignore)]
        public string ObjectiveTitle { get { return _title; } set { _title = value; OnPropertyChanged("ObjectiveTitle"); } }
        private string _description;
        [JsonProperty("objectivedescription", NullValueHandling = NullValueHandling.Ignore)]
        public string ObjectiveDescription { get { return _description; } set { _description = value; OnPropertyChanged("ObjectiveDescription"); } }
        private string _type;
        [JsonProperty("objectivetype", NullValueHandling = NullValueHandling.Ignore)]
        public string ObjectiveType { get { return _type; } set { _type = value; OnPropertyChanged("ObjectiveType"); } }
        //
        // Status
        //
        private string _status;
        /// <summary>
        /// Free text. Nothing here restricts it to a fixed list of statuses.
        /// </summary>
        [JsonProperty("status", NullValueHandling = NullValueHandling.Ignore)]
        public string Status { get { return _status; } set { _status = value; OnPropertyChanged("Status"); } }
        private string _actionsPast;
        /// <summary>
        /// ActionsPast and ActionsFuture are independent strings. Either may be null and is then
        /// omitted when writing.
        /// </summary>
        [JsonProperty("actionspast", NullValueHandling = NullValueHandling.Ignore)]
        public string ActionsPast { get { return _actionsPast; } set { _actionsPast = value; OnPropertyChanged("ActionsPast"); } }
        private string _actionsFuture;
        [JsonProperty("actionsfuture", NullValueHandling = NullValueHandling.Ignore)]
        public string ActionsFuture { get { return _actionsFuture; } set { _actionsFuture = value; OnPropertyChanged("ActionsFuture"); } }
        private string _measure;
        [JsonProperty("measure", NullValueHandling = NullValueHandling.Ignore)]
        public string Measure { get { return _measure; } set { _measure = value; OnPropertyChanged("Measure"); } }
        private string _supportrequired;
        [JsonProperty("supportrequired", NullValueHandling = NullValueHandling.Ignore)]
        public string SupportRequired { get { return _supportrequired; } set { _supportrequired = value; OnPropertyChanged("SupportRequired"); } }
        //
        // Progress status
        //
        private int? _EmployeeRating;
        /// <summary>
        /// An int? rating, so "not rated" (null) and a rating of 0 stay distinct. ManagerRating
        /// below follows the same rule.
        /// </summary>
        [JsonProperty("employeerating", NullValueHandling = NullValueHandling.Ignore)]
        public int? EmployeeRating { get { return _EmployeeRating; } set { _EmployeeRating = value; OnPropertyChanged("EmployeeRating"); } }
        private int? _ManagerRating;
        [JsonProperty("managerrating", NullValueHandling = NullValueHandling.Ignore)]
        public int? ManagerRating { get { return _ManagerRating; } set { _ManagerRating = value; OnPropertyChanged("ManagerRating"); } }
        //
        // Completion type and completion dates
        //
        private DateTime? _CompleteDate;
        /// <summary>
        /// Nullable date: null, when no completion date is given, is dropped on write instead of
        /// being sent as a default date.
        /// </summary>
        [JsonProperty("completedate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? CompleteDate { get { return _CompleteDate; } set { _CompleteDate = value; OnPropertyChanged("CompleteDate"); } }
        private string _EmployeeComments;
        [JsonProperty("employeecomments", NullValueHandling = NullValueHandling.Ignore)]
        public string EmployeeComments { get { return _EmployeeComments; } set { _EmployeeComments = value; OnPropertyChanged("EmployeeComments"); } }
        private string _ManagerComments;
        [JsonProperty("managercomments", NullValueHandling = NullValueHandling.Ignore)]
        public string ManagerComments { get { return _ManagerComments; } set { _ManagerComments = value; OnPropertyChanged("ManagerComments"); } }
        private string _CompletionType;
        [JsonProperty("completiontype", NullValueHandling = NullValueHandling.Ignore)]
        public string CompletionType { get { return _CompletionType; } set { _CompletionType = value; OnPropertyChanged("CompletionType"); } }
        private DateTime? _TargetCompletionDate;
        /// <summary>
        /// Target and actual completion dates are separate nullable values. Nothing here compares
        /// them or requires one before the other.
        /// </summary>
        [JsonProperty("targetcompletiondate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? TargetCompletionDate { get { return _TargetCompletionDate; } set { _TargetCompletionDate = value; OnPropertyChanged("TargetCompletionDate"); } }
        private DateTime? _ActualCompletionDate;
        [JsonProperty("actualcompletiondate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? ActualCompletionDate { get { return _ActualCompletionDate; } set { _ActualCompletionDate = value; OnPropertyChanged("ActualCompletionDate"); } }
        //
        // createid, createdate, amendid, amenddate fields
        //
        private int _CreateId;
        /// <summary>
        /// Non-nullable int. Unlike AppraisalAnswer.CreateId it cannot be null, so a missing key
        /// reads 0.
        /// </summary>
        [JsonProperty("createid", NullValueHandling = NullValueHandling.Ignore)]
        public int CreateId { get { return _CreateId; } set { _CreateId = value; OnPropertyChanged("CreateId"); } }
        private DateTime _CreateDate;
        /// <summary>
        /// A non-nullable DateTime: a missing or null key leaves DateTime.MinValue. Because it can
        /// never be null, NullValueHandling never omits it, and it is always written.
        /// </summary>
        [JsonProperty("createdate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime CreateDate { get { return _CreateDate; } set { _CreateDate = value; OnPropertyChanged("CreateDate"); } }
        private int _AmendId;
        /// <summary>
        /// AmendId and AmendDate follow the same non-nullable rules as CreateId and CreateDate,
        /// defaulting to 0 and DateTime.MinValue.
        /// </summary>
        [JsonProperty("amendid", NullValueHandling = NullValueHandling.Ignore)]
        public int AmendId { get { return _AmendId; } set { _AmendId = value; OnPropertyChanged("AmendId"); } }
        private DateTime _AmendDate;
        [JsonProperty("amenddate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime AmendDate { get { return _AmendDate; } set { _AmendDate = value; OnPropertyChanged("AmendDate"); } }
        //
        // Set active
        //
        private int _Active;
        /// <summary>
        /// Held as an int, not a bool. Nothing here limits the range of values it can take.
        /// </summary>
        [JsonProperty("active", NullValueHandling = NullValueHandling.Ignore)]
        public int Active { get { return _Active; } set { _Active = value; OnPropertyChanged("Active"); } }
        #endregion
    }

}
