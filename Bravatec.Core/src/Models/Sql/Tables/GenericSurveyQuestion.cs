using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Sql.Tables
{
    /// <summary>
    /// One question on a survey, with its display order, type, options and an optional dependency
    /// on another question.
    /// </summary>
    public class GenericSurveyQuestion : NotifyChangedProperty
    {
        private int _id;
        /// <summary>
        /// Unique identifier for the question in the survey
        /// </summary>
        [JsonProperty("id")]
        public int Id
        {
            get { return _id; }
            set
            {
                _id = value;
                this.OnPropertyChanged("Id");
            }
        }

        private int _surveyId;
        /// <summary>
        /// Link to the generic survey table with this questions on it
        /// </summary>
        [JsonProperty("surveyid")]
        public int SurveyId
        {
            get { return _surveyId; }
            set
            {
                _surveyId = value;
                this.OnPropertyChanged("SurveyId");
            }
        }

        private int _sectionId;
        /// <summary>
        /// Link to the generic survey section table with the section number that this question is part of in the survey
        /// </summary>
        [JsonProperty("sectionid")]
        public int SectionId
        {
            get { return _sectionId; }
            set
            {
                _sectionId = value;
                this.OnPropertyChanged("SectionId");
            }
        }

        private string _questionDescription;
        /// <summary>
        /// This is the description of the question on the form
        /// </summary>
        [JsonProperty("questiondescription")]
        public string QuestionDescription
        {
            get { return _questionDescription; }
            set
            {
                _questionDescription = value;
                this.OnPropertyChanged("QuestionDescription");
            }
        }

        /// <summary>
        /// Points to the configuration type that says what kind of value the answer holds.
        /// </summary>
        private int _questionTypeId;
        /// <summary>
        /// link to the general configuration type table to describe the value this question holds for example text = 1;
        /// </summary>
        [JsonProperty("questiontypeid")]
        public int QuestionTypeId
        {
            get { return _questionTypeId; }
            set
            {
                _questionTypeId = value;
                this.OnPropertyChanged("QuestionTypeId");
            }
        }

        /// <summary>
        /// Choices are split on '|', so a single option cannot itself contain a pipe. Example:
        /// "pass|fail" gives two options.
        /// </summary>
        private string _questionParameters;
        /// <summary>
        /// This holds the values of selections pipe delimited for example pass|fail
        /// </summary>
        [JsonProperty("questionparameters")]
        public string QuestionParameters
        {
            get { return _questionParameters; }
            set
            {
                _questionParameters = value;
                this.OnPropertyChanged("QuestionParameters");
            }
        }

        /// <summary>
        /// Display order. Nothing here enforces unique values within a survey or section.
        /// </summary>
        private int _questionOrder;
        /// <summary>
        /// The order in whcih to display the questions in
        /// </summary>
        [JsonProperty("questionorder")]
        public int QuestionOrder
        {
            get { return _questionOrder; }
            set
            {
                _questionOrder = value;
                this.OnPropertyChanged("QuestionOrder");
            }
        }

        /// <summary>
        /// A bool, so a JSON true or false (or the text "true" or "false") binds here.
        /// </summary>
        private bool _active;
        /// <summary>
        /// Set to false when this question is not active anymore if someone sets this questions as false
        /// </summary>
        [JsonProperty("active")]
        public bool Active
        {
            get { return _active; }
            set
            {
                _active = value;
                this.OnPropertyChanged("Active");
            }
        }

        private int _createId;
        /// <summary>
        /// Id of the person who created the record
        /// </summary>
        [JsonProperty("createid")]
        public int CreateId
        {
            get { return _createId; }
            set
            {
                _createId = value;
                this.OnPropertyChanged("CreateId");
            }
        }

        private DateTime _createDate;
        /// <summary>
        /// Date the record was created
        /// </summary>
        [JsonProperty("createdate")]
        public DateTime CreateDate
        {
            get { return _createDate; }
            set
            {
                _createDate = value;
                this.OnPropertyChanged("CreateDate");
            }
        }

        private int _amendId;
        /// <summary>
        /// Id of the person who last updated the record
        /// </summary>
        [JsonProperty("amendid")]
        public int AmendId
        {
            get { return _amendId; }
            set
            {
                _amendId = value;
                this.OnPropertyChanged("AmendId");
            }
        }

        private DateTime _amendDate;
        /// <summary>
        /// Date the record was last amended
        /// </summary>
        [JsonProperty("amenddate")]
        public DateTime AmendDate
        {
            get { return _amendDate; }
            set
            {
                _amendDate = value;
                this.OnPropertyChanged("AmendDate");
            }
        }

        private string _information;
        /// <summary>
        /// Information/note about a question that can be shown on the screen (aimed at users to give help/guidance)
        /// </summary>
        [JsonProperty("information")]
        public string Information
        {
            get { return _information; }
            set
            {
                _information = value;
                this.OnPropertyChanged("Information");
            }
        }

        /// <summary>
        /// Also a bool, so a boolean JSON value binds here too.
        /// </summary>
        private bool _mandatory;
        /// <summary>
        /// Denotes whether an answer is mandatory
        /// </summary>
        [JsonProperty("mandatory")]
        public bool Mandatory
        {
            get { return _mandatory; }
            set
            {
                _mandatory = value;
                this.OnPropertyChanged("Mandatory");
            }
        }

        /// <summary>
        /// Null when the question does not depend on another one. Otherwise the question shows when
        /// the parent's answer matches Dependancy_Value.
        /// </summary>
        private int? _dependancy_Id;
        /// <summary>
        /// Question Id that this question is dependent upon 
        /// </summary>
        [JsonProperty("dependancy_id")]
        public int? Dependancy_Id
        {
            get { return _dependancy_Id; }
            set
            {
                _dependancy_Id = value;
                this.OnPropertyChanged("Dependancy_Id");
            }
        }

        /// <summary>
        /// Compared as text against the parent question's answer, so the case and spelling must
        /// match the parent's options.
        /// </summary>
        private string _dependancy_Value;
        /// <summary>
        /// Value of the parent object to which the answer depends
        /// </summary>
        [JsonProperty("dependancy_value")]
        public string Dependancy_Value
        {
            get { return _dependancy_Value; }
            set
            {
                _dependancy_Value = value;
                this.OnPropertyChanged("Dependancy_Value");
            }
        }
    }
}
