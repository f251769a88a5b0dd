/*
 * Survey payload shapes exchanged as JSON through Newtonsoft: Creation bundles details with
 * section and question lists, Assignment ties an employee to a survey with audit dates and a
 * status, Data carries a survey with its live window and child lists, and Section holds one part
 * of a survey that points back to it by SurveyId. Each mapped property stores into its private
 * field and then calls OnPropertyChanged with the property's own name. Most members ignore null or
 * default values, so a partly filled object writes only the keys that hold a value.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using User = Bravatec.Core.Models.Api.User;

namespace Bravatec.Core.Models.Api.Survey
{
    /// <summary>
    /// Groups the pieces for building a survey. Its three auto-properties have no JsonProperty
    /// attributes and never call OnPropertyChanged, so they map by their C# names and assigning
    /// them raises no notification.
    /// </summary>
    public class Creation : NotifyChangedProperty
    {
        public Details Details { get; set; }
        /// <summary>
        /// Sections and questions travel as two separate lists rather than nested; nothing in this
        /// class links a question to its section.
        /// </summary>
        public List<Section> Sections { get; set; }
        public List<Question> Questions { get; set; }
    }

    /// <summary>
    /// One employee's assignment to one survey, carrying the employee's name and site, position and
    /// division objects next to the employee and survey ids, plus audit and submission fields.
    /// </summary>
    public class Assignment : NotifyChangedProperty, IItem
    {
        private long? _id;
        /// <summary>
        /// Id sets no NullValueHandling, so whether a null Id is written follows the serializer's
        /// settings, unlike the members below, which omit null or default values on write.
        /// </summary>
        [JsonProperty("id")]
        public long? Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id"); }
        }
        private long? _employeeid;
        [JsonProperty("employeeid", NullValueHandling = NullValueHandling.Ignore)]
        public long? EmployeeId
        {
            get { return _employeeid; }
            set { _employeeid = value; OnPropertyChanged("EmployeeId"); }
        }
        private string _employeename;
        [JsonProperty("employeename", NullValueHandling = NullValueHandling.Ignore)]
        public string EmployeeName
        {
            get { return _employeename; }
            set { _employeename = value; OnPropertyChanged("EmployeeName"); }
        }
        private User.Company _employeesite;
        /// <summary>
        /// DefaultValueHandling.Ignore drops the key when the object is null, the default for a
        /// reference type; a non-null Company is written as a nested object. Position and Division
        /// below behave the same way.
        /// </summary>
        [JsonProperty("employeesite", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public User.Company EmployeeSite

        {
            get { return _employeesite; }
            set { _employeesite = value; OnPropertyChanged("EmployeeSite"); }
        }
        private User.Position _employeeposition;
        [JsonProperty("employeeposition", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public User.Position EmployeePosition
        {
            get { return _employeeposition; }
            set { _employeeposition = value; OnPropertyChanged("EmployeePosition"); }
        }
        private User.Division _employeedivision;
        [JsonProperty("employeedivision", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public User.Division EmployeeDivision
        {
            get { return _employeedivision; }
            set { _employeedivision = value; OnPropertyChanged("EmployeeDivision"); }
        }
        private long? _surveyId;
        [JsonProperty("surveyid", NullValueHandling = NullValueHandling.Ignore)]
        public long? SurveyId
        {
            get { return _surveyId; }
            set { _surveyId = value; OnPropertyChanged("SurveyId"); }
        }
        private string _surveyName;
        [JsonProperty("surveyname", NullValueHandling = NullValueHandling.Ignore)]
        public string SurveyName
        {
            get { return _surveyName; }
            set { _surveyName = value; OnPropertyChanged("SurveyName"); }
        }
        /// <summary>
        /// Nullable, so there are three states: null omits the key on write and a JSON null is
        /// skipped on read, while true and false are sent as given.
        /// </summary>
        private bool? _active;
        [JsonProperty("active", NullValueHandling = NullValueHandling.Ignore)]
        public bool? Active
        {
            get { return _active; }
            set { _active = value; OnPropertyChanged("Active"); }
        }
        private DateTime? _createDate;
        [JsonProperty("createdate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? CreateDate
        {
            get { return _createDate; }
            set { _createDate = value; OnPropertyChanged("CreateDate"); }
        }
        private DateTime? _amendDate;
        [JsonProperty("amenddate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? AmendDate
        {
            get { return _amendDate; }
            set { _amendDate = value; OnPropertyChanged("AmendDate"); }
        }
        private long? _createdById;
        [JsonProperty("createdbyid", NullValueHandling = NullValueHandling.Ignore)]
        public long? CreatedById
        {
            get { return _createdById; }
            set { _createdById = value; OnPropertyChanged("CreatedById"); }
        }
        private long? _amendedById;
        [JsonProperty("amendedbyid", NullValueHandling = NullValueHandling.Ignore)]
        public long? AmendedById
        {
            get { return _amendedById; }
            set { _amendedById = value; OnPropertyChanged("AmendedById"); }
        }
        /// <summary>
        /// SubmitDate and SubmitId are independent nullable values; while null they are left out of
        /// the JSON entirely.
        /// </summary>
        private DateTime? _submitDate;
        [JsonProperty("submitdate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? SubmitDate
        {
            get { return _submitDate; }
            set { _submitDate = value; OnPropertyChanged("SubmitDate"); }
        }
        private long? _submitId;
        [JsonProperty("submitid", NullValueHandling = NullValueHandling.Ignore)]
        public long? SubmitId
        {
            get { return _submitId; }
            set { _submitId = value; OnPropertyChanged("SubmitId"); }
        }
        /// <summary>
        /// Status is free text; nothing in this class limits which values it may hold.
        /// </summary>
        private string _status;
        [JsonProperty("status", NullValueHandling = NullValueHandling.Ignore)]
        public string Status
        {
            get { return _status; }
            set { _status = value; OnPropertyChanged("Status"); }
        }
    }
    /// <summary>
    /// A survey's own fields together with its sections, questions and answers. The keys here are
    /// camelCase (liveStartDate) while Assignment's are all lowercase (createdate); Newtonsoft
    /// falls back to a case-insensitive match when reading, but writes these exact strings.
    /// </summary>
    public class Data : NotifyChangedProperty
    {
        private int _id;
        /// <summary>
        /// Id is a non-nullable int, so NullValueHandling.Ignore never omits it on write; on read a
        /// JSON null is skipped and Id keeps 0 instead of failing to convert.
        /// </summary>
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public int Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id"); }
        }
        private string _title;
        [JsonProperty("title", NullValueHandling = NullValueHandling.Ignore)]
        public string Title
        {
            get { return _title; }
            set { _title = value; OnPropertyChanged("Title"); }
        }
        private string _description;
        [JsonProperty("description", NullValueHandling = NullValueHandling.Ignore)]
        public string Description
        {
            get { return _description; }
            set { _description = value; OnPropertyChanged("Description"); }
        }
        /// <summary>
        /// LiveStartDate and LiveEndDate are stored independently; no check here keeps the start
        /// before the end, and either may be null.
        /// </summary>
        private DateTime? _liveStartDate;
        [JsonProperty("liveStartDate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? LiveStartDate
        {
            get { return _liveStartDate; }
            set { _liveStartDate = value; OnPropertyChanged("LiveStartDate"); }
        }
        private DateTime? _liveEndDate;
        [JsonProperty("liveEndDate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? LiveEndDate
        {
            get { return _liveEndDate; }
            set { _liveEndDate = value; OnPropertyChanged("LiveEndDate"); }
        }
        /// <summary>
        /// The underscore in display_Type is part of the JSON key, and Display_Type is the exact
        /// string passed to OnPropertyChanged.
        /// </summary>
        private int? _display_Type;
        [JsonProperty("display_Type", NullValueHandling = NullValueHandling.Ignore)]
        public int? Display_Type
        {
            get { return _display_Type; }
            set { _display_Type = value; OnPropertyChanged("Display_Type"); }
        }
        /// <summary>
        /// These three lists are auto-properties without JsonProperty, so they map by C# name,
        /// their setters raise no notification, and they stay null unless the JSON supplies them.
        /// </summary>
        public List<Section> Sections { get; set; }
        public List<Question> Questions { get; set; }
        public List<Answer> Answers { get; set; }
    }
    /// <summary>
    /// One section of a survey, pointing back to its survey through SurveyId.
    /// </summary>
    public class Section : NotifyChangedProperty
    {
        private int _id;
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public int Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id"); }
        }
        private string _Title;
        [JsonProperty("title", NullValueHandling = NullValueHandling.Ignore)]
        public string Title
        {
            get { return _Title; }
            set { _Title = value; OnPropertyChanged("Title"); }
        }
        private string _description;
        [JsonProperty("description", NullValueHandling = NullValueHandling.Ignore)]
        public string Description
        {
            get { return _description; }
            set { _description = value; OnPropertyChanged("Description"); }
        }
        /// <summary>
        /// Order is only stored; nothing here sorts sections by it. Reading "order": null is
        /// ignored, so Order stays 0.
        /// </summary>
        private int _order;
        [JsonProperty("order", NullValueHandling = NullValueHandling.Ignore)]
        public int Order
        {
            get { return _order; }
            set { _order = value; OnPropertyChanged("Order"); }
        }
        private DateTime? _LiveStartDate;
        [JsonProperty("liveStartDate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? LiveStartDate
        {
            get { return _LiveStartDate; }
            set { _LiveStartDate = value; OnPropertyChanged("LiveStartDate"); }
        }
        private DateTime? _LiveEndDate;
        [JsonProperty("liveEndDate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? LiveEndDate
        {
            get { return _LiveEndDate; }
            set { _LiveEndDate = value; OnPropertyChanged("LiveEndDate"); }
        }
        /// <summary>
        /// Active is a plain bool here, unlike the nullable Assignment.Active, so a missing or null
        /// value reads as false.
        /// </summary>
        private bool _Active;
        [JsonProperty("active", NullValueHandling = NullValueHandling.Ignore)]
        public bool Active
        {
            get { return _Active; }
            set { _Active = value; OnPropertyChanged("Active"); }
        }
        /// <summary>
        /// SurveyId is an int while Assignment.SurveyId is a long?, so an id above 2147483647 fits
        /// the latter but would fail to convert into this one.
        /// </summary>
        private int _surveyid;
        [JsonProperty("surveyid", NullValueHandling = NullValueHandling.Ignore)]
        public int SurveyId
        {
            get { return _surveyid; }
            set { _surveyid = value; OnPropertyChanged("SurveyId"); }
        }
    }
}
