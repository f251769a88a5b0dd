/*
 * Holds one survey section's values as mutable properties, each backed by a private field whose
 * setter stores the value and then passes the property's own name to OnPropertyChanged from the
 * NotifyChangedProperty base. The JsonProperty attributes fix the lower-case keys that
 * Newtonsoft.Json reads and writes. Because Newtonsoft.Json fills properties through these same
 * setters, deserializing an object makes one OnPropertyChanged call per key found. Nothing is
 * validated or linked: the id properties are plain numbers, and the empty constructor leaves every
 * field at its type default until a setter runs.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Azure.Data.Tables;
using System.Data.SqlClient;

namespace Bravatec.Core.Models.Sql.Tables
{
    public class GenericSurveySection : NotifyChangedProperty
    {
        private int _id;
        [JsonProperty("id")]
        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                // The field is assigned before the call, so the getter already returns the new
                // value when OnPropertyChanged runs. There is no equality check, so setting the
                // same value again still makes the call.
                _id = value;
                // The name is a plain string that the compiler does not check, so renaming the
                // property does not update it.
                OnPropertyChanged("Id");
            }
        }

        /// <summary>
        /// Nullable, so null stays distinct from 0. A missing or null parent_id key leaves it null.
        /// </summary>
        private int? _parent_Id;
        [JsonProperty("parent_id")]
        public int? Parent_Id
        {
            get
            {
                return _parent_Id;
            }
            set
            {
                _parent_Id = value;
                OnPropertyChanged("Parent_Id");
            }
        }

        private int _surveyId;
        [JsonProperty("surveyid")]
        public int SurveyId
        {
            get
            {
                return _surveyId;
            }
            set
            {
                _surveyId = value;
                OnPropertyChanged("SurveyId");
            }
        }

        private string _title;
        [JsonProperty("title")]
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

        private string _description;
        [JsonProperty("description")]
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

        /// <summary>
        /// A plain int with no check on range or on uniqueness among sections. A payload without an
        /// order key leaves it at 0.
        /// </summary>
        private int _order;
        [JsonProperty("order")]
        public int Order
        {
            get
            {
                return _order;
            }
            set
            {
                _order = value;
                OnPropertyChanged("Order");
            }
        }

        /// <summary>
        /// Three states: true, false and null. A missing key leaves null, which is distinct from
        /// false.
        /// </summary>
        private bool? _active;
        [JsonProperty("active")]
        public bool? Active
        {
            get
            {
                return _active;
            }
            set
            {
                _active = value;
                OnPropertyChanged("Active");
            }
        }

        private int _createId;
        [JsonProperty("createid")]
        public int CreateId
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

        /// <summary>
        /// A non-nullable DateTime, so a payload without createdate leaves DateTime.MinValue rather
        /// than null. The same holds for AmendDate.
        /// </summary>
        private DateTime  _createDate;
        [JsonProperty("createdate")]
        public DateTime  CreateDate
        {
            get
            {
                return _createDate;
            }
            set
            {
                _createDate = value;
                OnPropertyChanged("CreateDate");
            }
        }

        private int _amendId;
        [JsonProperty("amendid")]
        public int AmendId
        {
            get
            {
                return _amendId;
            }
            set
            {
                _amendId = value;
                OnPropertyChanged("AmendId");
            }
        }

        private DateTime  _amendDate;
        [JsonProperty("amenddate")]
        public DateTime  AmendDate
        {
            get
            {
                return _amendDate;
            }
            set
            {
                _amendDate = value;
                OnPropertyChanged("AmendDate");
            }
        }

        /// <summary>
        /// Both live dates are nullable, and nothing here checks that LiveStartDate comes before
        /// LiveEndDate.
        /// </summary>
        private DateTime ? _liveStartDate;
        [JsonProperty("livestartdate")]
        public DateTime ? LiveStartDate
        {
            get
            {
                return _liveStartDate;
            }
            set
            {
                _liveStartDate = value;
                OnPropertyChanged("LiveStartDate");
            }
        }

        private DateTime ? _liveEndDate;
        [JsonProperty("liveenddate")]
        public DateTime ? LiveEndDate
        {
            get
            {
                return _liveEndDate;
            }
            set
            {
                _liveEndDate = value;
                OnPropertyChanged("LiveEndDate");
            }
        }

        public GenericSurveySection()
        { }
    }
}
