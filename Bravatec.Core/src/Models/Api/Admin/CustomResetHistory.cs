/*
 * Records one reset of a user's custom course: the reset row id, the user's multi-user id, the
 * custom course id and name, and the reset date. It also holds the creator's id and name, a single
 * id, a CourseRenewal integer and the course pass date. Every setter stores its value and then
 * calls OnPropertyChanged with the property name, and every JSON key is the PascalCase property
 * name.
 */
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Api.Admin
{
    public partial class CustomResetHistory : NotifyChangedProperty
    {
        private int _customCourseResetId = default(int);
        private int _multiUserId = default(int);
        /// <summary>
        /// CustomCourseId is an int here. Newtonsoft still converts a numeric JSON string such as
        /// "42", but a non-numeric string fails deserialization.
        /// </summary>
        private int _customCourseId = default(int);
        /// <summary>
        /// ResetDate and CoursePassDate are non-nullable, so either one reads as DateTime.MinValue
        /// when its key is absent. Checking against MinValue tells a real date from an unset one.
        /// </summary>
        private DateTime _resetDate = default(DateTime);
        /// <summary>
        /// CreateId and CreatedBy are separate fields for the creator, one numeric and one text,
        /// and setting one leaves the other untouched.
        /// </summary>
        private int _createId = default(int);
        private int _singleId = default(int);
        /// <summary>
        /// CourseRenewal is stored as received; the code attaches no meaning to its values.
        /// </summary>
        private int _courseRenewal = default(int);
        private DateTime _coursePassDate = default(DateTime);
        private string _courseName = default(string);
        private string _createdBy = default(string);

        [JsonProperty("CustomCourseResetId")]
        public int CustomCourseResetId
        {
            get { return _customCourseResetId; }
            set
            {
                _customCourseResetId = value;
                OnPropertyChanged("CustomCourseResetId");
            }
        }

        [JsonProperty("MultiUserId")]
        public int MultiUserId
        {
            get { return _multiUserId; }
            set
            {
                _multiUserId = value;
                OnPropertyChanged("MultiUserId");
            }
        }

        [JsonProperty("CustomCourseId")]
        public int CustomCourseId
        {
            get { return _customCourseId; }
            set
            {
                _customCourseId = value;
                OnPropertyChanged("CustomCourseId");
            }
        }

        [JsonProperty("ResetDate")]
        public DateTime ResetDate
        {
            get { return _resetDate; }
            set
            {
                _resetDate = value;
                OnPropertyChanged("ResetDate");
            }
        }

        [JsonProperty("CreateId")]
        public int CreateId
        {
            get { return _createId; }
            set
            {
                _createId = value;
                OnPropertyChanged("CreateId");
            }
        }

        [JsonProperty("SingleId")]
        public int SingleId
        {
            get { return _singleId; }
            set
            {
                _singleId = value;
                OnPropertyChanged("SingleId");
            }
        }

        [JsonProperty("CourseRenewal")]
        public int CourseRenewal
        {
            get { return _courseRenewal; }
            set
            {
                _courseRenewal = value;
                OnPropertyChanged("CourseRenewal");
            }
        }

        [JsonProperty("CoursePassDate")]
        public DateTime CoursePassDate
        {
            get { return _coursePassDate; }
            set
            {
                _coursePassDate = value;
                OnPropertyChanged("CoursePassDate");
            }
        }

        [JsonProperty("CourseName")]
        public string CourseName
        {
            get { return _courseName; }
            set
            {
                _courseName = value;
                OnPropertyChanged("CourseName");
            }
        }

        [JsonProperty("CreatedBy")]
        public string CreatedBy
        {
            get { return _createdBy; }
            set
            {
                _createdBy = value;
                OnPropertyChanged("CreatedBy");
            }
        }
    }
}
