using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Sql.Tables
{
    /// <summary>
    /// Assigns a survey to one user and records when, and by whom, it was submitted.
    /// </summary>
    public class Generic_SurveyAssign : NotifyChangedProperty
    {
        private int _id;
        /// <summary>
        /// Unique identifier for the assignment of a survey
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

        private int _surveyid;
        /// <summary>
        /// Link to the generic survey table
        /// </summary>        
        [JsonProperty("surveyid")]
        public int SurveyId
        {
            get { return _surveyid; }
            set
            {
                _surveyid = value;
                this.OnPropertyChanged("SurveyId");
            }
        }

        private int _multiuserid;
        /// <summary>
        /// Link to the generic multi user table
        /// </summary>        
        [JsonProperty("multiuserid")]
        public int MultiUserId
        {
            get { return _multiuserid; }
            set
            {
                _multiuserid = value;
                this.OnPropertyChanged("MultiUserId");
            }
        }

        /// <summary>
        /// Only archived rows are set to false here, unlike answers, where deletion does the same.
        /// </summary>
        private bool _active;
        /// <summary>
        /// Flags whether this is an active record (archived records have this set to false)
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
        /// ID of the person who created the record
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
        /// ID of the person who last amended the record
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
        /// The date the record was last amended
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

        /// <summary>
        /// Null until submitted, so a null Submit_Date means the survey is still open.
        /// </summary>
        private DateTime? _submitdate;
        /// <summary>
        /// Date the record was submitted
        /// </summary>        
        [JsonProperty("submitdate")]
        public DateTime? Submit_Date
        {
            get { return _submitdate; }
            set
            {
                _submitdate = value;
                this.OnPropertyChanged("Submit_Date");
            }
        }

        /// <summary>
        /// A non-nullable int, so an unsubmitted survey reads 0. Check Submit_Date, not this field,
        /// to tell whether it was submitted.
        /// </summary>
        private int _submitid;
        /// <summary>
        /// ID of the person who submitted the survey
        /// </summary>        
        [JsonProperty("submitid")]
        public int Submit_Id
        {
            get { return _submitid; }
            set
            {
                _submitid = value;
                this.OnPropertyChanged("Submit_Id");
            }
        }
    }
}
