/*
 * Shapes for exported data: an ExportData envelope holds column definitions and a list of detail
 * rows typed only as IExportItem. Base carries the person fields shared by the row types, and
 * Appraisal, Resource and Survey extend it with their own results. Appraisal nests question groups
 * of responses, while Survey holds flat question and answer pairs. No attribute here sets
 * DefaultValueHandling, so Newtonsoft writes nulls and zero values explicitly. Each setter stores
 * the value and calls OnPropertyChanged with the C# property name.
 */
using Bravatec.Core.Interfaces.Api;
using Bravatec.Core.Models.Api.User;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Export
{
    /// <summary>
    /// Details is declared against the interface. Newtonsoft can serialize whatever concrete rows
    /// it holds, but it can deserialize the list only when type information or a converter names
    /// the concrete class, because it cannot construct an IExportItem itself.
    /// </summary>
    public class ExportData : NotifyChangedProperty
    {
        private List<Column> _additionalcolumns;
        [JsonProperty("additionalcolumns")]
        public List<Column> AdditionalColumns { get => _additionalcolumns; set { _additionalcolumns = value; OnPropertyChanged("AdditionalColumns"); } }

        private List<IExportItem> _details;
        [JsonProperty("details")]
        public List<IExportItem> Details { get => _details; set { _details = value; OnPropertyChanged("Details"); } }
    }
    /// <summary>
    /// Column description. Order is nullable and written as null when unset, while Id is a plain
    /// long and is always written, 0 included.
    /// </summary>
    public class Column : NotifyChangedProperty
    {
        private long _id;
        [JsonProperty("id")]
        public long Id { get => _id; set { _id = value; OnPropertyChanged("Id"); } }

        private string _name;

        [JsonProperty("name")]
        public string Name { get => _name; set { _name = value; OnPropertyChanged("Name"); } }

        private int? _order;
        [JsonProperty("order")]
        public int? Order { get => _order; set { _order = value; OnPropertyChanged("Order"); } }

        private List<AdditionalInfo> _additionalinformation;
        /// <summary>
        /// This key is written in PascalCase exactly as given, unlike the lowercase keys around it.
        /// </summary>
        [JsonProperty("AdditionalInformation")]
        public List<AdditionalInfo> AdditionalInformation
        {
            get => _additionalinformation; set { _additionalinformation = value; OnPropertyChanged("AdditionalInformation"); }
        }
    }

    /// <summary>
    /// One name/value pair, whose backing members are private auto-properties rather than fields.
    /// The public property AdditionalInformation travels under the JSON key name. Value is typed
    /// object, so after deserialization it holds whatever Newtonsoft produced for the token, such
    /// as a string, a long or a JObject.
    /// </summary>
    public class AdditionalInfo : NotifyChangedProperty
    {
        string _name { get; set; }
        [JsonProperty("name")]
        public string AdditionalInformation { get => _name; set { _name = value; OnPropertyChanged("AdditionalInformation"); } }

        object _value { get; set; }
        [JsonProperty("value")]
        public object Value { get => _value; set { _value = value; OnPropertyChanged("Value"); } }



    }


    /// <summary>
    /// Person fields shared by the export rows. MultiuserId and Active are non-nullable, so a row
    /// always carries them, as 0 and false when unset; Id is nullable and is written as null
    /// instead. Position, Site and Division are nested objects from the user models and are written
    /// as null when absent.
    /// </summary>
    public class Base : NotifyChangedProperty, IExportItem
    {


        private long? _id;
        [JsonProperty("id")]
        public long? Id { get => _id; set { _id = value; OnPropertyChanged("Id"); } }

        private long _multiuserid;
        [JsonProperty("multiuserid")]
        public long MultiuserId { get => _multiuserid; set { _multiuserid = value; OnPropertyChanged("MultiuserId"); } }

        private string _firstname;

        [JsonProperty("first_name")]
        public string First_Name { get => _firstname; set { _firstname = value; OnPropertyChanged("First_Name"); } }

        private string _surname;
        [JsonProperty("surname")]
        public string Surname { get => _surname; set { _surname = value; OnPropertyChanged("Surname"); } }

        private Position _position;
        [JsonProperty("position")]
        public Position Position { get => _position; set { _position = value; OnPropertyChanged("Position"); } }

        /// <summary>
        /// The field spells out the full namespace while the property uses the shorter User.Company
        /// form; both name the same type.
        /// </summary>
        private Bravatec.Core.Models.Api.User.Company _site;
        [JsonProperty("site")]
        public User.Company Site { get => _site; set { _site = value; OnPropertyChanged("Site"); } }

        private Bravatec.Core.Models.Api.User.Division _division;
        [JsonProperty("division")]
        public User.Division Division { get => _division; set { _division = value; OnPropertyChanged("Division"); } }

        private string _external_reference;
        [JsonProperty("external_reference")]
        public string External_Reference { get => _external_reference; set { _external_reference = value; OnPropertyChanged("External_Reference"); } }

        private bool _active;
        [JsonProperty("active")]
        public bool Active { get => _active; set { _active = value; OnPropertyChanged("Active"); } }

    }

    /// <summary>
    /// Appraisal row: a completion date, manager names as plain strings, and per-question results.
    /// Each Responses entry groups several Response values under one question id, and each response
    /// has its own answer, comment and AssignedTo.
    /// </summary>
    public class Appraisal : Base, IExportItem
    {


        private DateTime? _completed;

        [JsonProperty("completed")]
        public DateTime? Completed { get => _completed; set { _completed = value; OnPropertyChanged("Completed"); } }

        private string _manager;

        [JsonProperty("manager")]
        public string Manager { get => _manager; set { _manager = value; OnPropertyChanged("Manager"); } }

        private string _seniormanager;

        [JsonProperty("seniormanager")]
        public string SeniorManager { get => _seniormanager; set { _seniormanager = value; OnPropertyChanged("SeniorManager"); } }

        private List<Responses> _questions;

        [JsonProperty("questions")]
        public List<Responses> Questions { get => _questions; set { _questions = value; OnPropertyChanged("Questions"); } }




    }

    public class Responses : NotifyChangedProperty
    {
        private long _questionid;
        [JsonProperty("questionid")]
        public long Question_Id { get => _questionid; set { _questionid = value; OnPropertyChanged("Question_Id"); } }

        private List<Response> _response;
        [JsonProperty("responses")]
        public List<Response> Response { get => _response; set { _response = value; OnPropertyChanged("Response"); } }

    }

    public class Response : NotifyChangedProperty
    {
        private string _answer;

        [JsonProperty("answer")]
        public string Answer { get => _answer; set { _answer = value; OnPropertyChanged("Answer"); } }

        private string _comment;

        [JsonProperty("comment")]
        public string Comment { get => _comment; set { _comment = value; OnPropertyChanged("Comment"); } }

        /// <summary>
        /// AssignedTo is a non-nullable enum, so a response that never had it set carries the
        /// enum's zero value.
        /// </summary>
        private Enums.Api.Appraisal.AssignedToType _assignedTo;

        [JsonProperty("assignedTo")]
        public Enums.Api.Appraisal.AssignedToType AssignedTo { get => _assignedTo; set { _assignedTo = value; OnPropertyChanged("AssignedTo"); } }



    }

    /// <summary>
    /// Resource row with view totals. LastViewDate is a non-nullable DateTime, so a value that was
    /// never set is written as DateTime.MinValue rather than null.
    /// </summary>
    public class Resource : Base, IExportItem
    {


        private long _totalviews;
        [JsonProperty("totalviews")]
        public long TotalViews { get => _totalviews; set { _totalviews = value; OnPropertyChanged("TotalViews"); } }

        private DateTime _lastviewdate;
        [JsonProperty("lastviewdate")]
        public DateTime LastViewDate { get => _lastviewdate; set { _lastviewdate = value; OnPropertyChanged("LastViewDate"); } }

    }


    /// <summary>
    /// Survey row. It does not list IExportItem itself but inherits it from Base, so it can sit in
    /// ExportData.Details like the other row types.
    /// </summary>
    public class Survey : Base
    {

        private DateTime? _completed;

        [JsonProperty("completed")]
        public DateTime? Completed { get => _completed; set { _completed = value; OnPropertyChanged("Completed"); } }

        private List<QuestionAnswers> _surveyanswers;

        [JsonProperty("surveyanswers")]
        public List<QuestionAnswers> SurveyAnswers { get => _surveyanswers; set { _surveyanswers = value; OnPropertyChanged("SurveyAnswers"); } }
    }

    /// <summary>
    /// Unlike Responses, each entry holds a single answer and repeats the question text next to its
    /// id.
    /// </summary>
    public class QuestionAnswers : NotifyChangedProperty
    {
        private long _questionid;
        [JsonProperty("questionid")]
        public long Question_Id { get => _questionid; set { _questionid = value; OnPropertyChanged("Question_Id"); } }

        private string _question;
        [JsonProperty("question")]
        public string Question { get => _question; set { _question = value; OnPropertyChanged("Question"); } }

        private string _answer;
        [JsonProperty("answer")]
        public string Answer { get => _answer; set { _answer = value; OnPropertyChanged("Answer"); } }

    }
}
