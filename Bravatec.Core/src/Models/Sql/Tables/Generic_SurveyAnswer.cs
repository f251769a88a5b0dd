using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Sql.Tables
{
    /// <summary>
    /// One answer given to one question within one survey assignment.
    /// </summary>
    public class Generic_SurveyAnswer : NotifyChangedProperty
    {
        private int _id;
        /// <summary>
        /// Unique identifier of the answer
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

        /// <summary>
        /// Identifies the assignment; SurveyQuestionId identifies the question. Together they
        /// locate the answer.
        /// </summary>
        private int _surveyassignid;
        /// <summary>
        /// Id of the surveyassign table link
        /// </summary>        
        [JsonProperty("surveyassignid")]
        public int SurveyAssignId
        {
            get { return _surveyassignid; }
            set
            {
                _surveyassignid = value;
                this.OnPropertyChanged("SurveyAssignId");
            }
        }

        private int _surveyquestionid;
        /// <summary>
        /// Id of the surveyquestion table link
        /// </summary>        
        [JsonProperty("surveyquestionid")]
        public int SurveyQuestionId
        {
            get { return _surveyquestionid; }
            set
            {
                _surveyquestionid = value;
                this.OnPropertyChanged("SurveyQuestionId");
            }
        }

        /// <summary>
        /// Stored as a string whatever the question type. For a selection question it should be one
        /// of the pipe-delimited QuestionParameters values.
        /// </summary>
        private string _answer;
        /// <summary>
        /// Answer to the question set in surveyquestion
        /// </summary>        
        [JsonProperty("answer")]
        public string Answer
        {
            get { return _answer; }
            set
            {
                _answer = value;
                this.OnPropertyChanged("Answer");
            }
        }

        /// <summary>
        /// False covers both archived and deleted rows. A false value alone cannot tell them apart.
        /// </summary>
        private bool _active;
        /// <summary>
        /// Flags whether this is an active record (archived and deleted records have this set to false)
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

        /// <summary>
        /// The audit keys here are camel case ("createId"), while Generic_SurveyAssign uses lower
        /// case ("createid").
        /// </summary>
        private int _createId;
        /// <summary>
        /// ID of the person who created the record
        /// </summary>        
        [JsonProperty("createId")]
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
        [JsonProperty("createDate")]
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
        /// ID of the person who last amended the record
        /// </summary>        
        [JsonProperty("amendId")]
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
        /// The date the record was last amended
        /// </summary>        
        [JsonProperty("amendDate")]
        public DateTime AmendDate
        {
            get { return _amendDate; }
            set
            {
                _amendDate = value;
                this.OnPropertyChanged("AmendDate");
            }
        }
    }
}
